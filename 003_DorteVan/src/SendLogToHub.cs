/*
 * Packages the application logs into a zip and posts them to a support hub as a team feed, with
 * the zip attached. CreateLogs stores the background flag and the main frame in static fields, and
 * createEMailwithLogs then builds the message body. In foreground mode CheckIsBackground opens
 * WindowsSendLogTohub, and the send resumes from that window's _SendLogs event; in background mode
 * it starts at once. StartSending logs in (GetLogin, then SendPostLogin, which stores the session
 * cookie), uploads the zip through HttpUploadFile and posts the feed through
 * SendFeedWithAttachment. Outcomes are handled by Error and Success, which run on
 * MainFrame.Current, log out and raise _SendLogsStatus.
 */
using SeldaTra;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Path = System.IO.Path;

namespace DorteVan
{
    /// <summary>
    /// Sends the application logs to the support hub
    /// </summary>
    public static class SendLogToHub
    {
        #region Properties

        private const string LOG_FOLDER = @"\LOGS\";
        /// <summary>
        /// Set by CreateLogs. createEMailwithLogs treats null as a failure, and Error uses it to
        /// own its message box, so CreateLogs has to run before either of them.
        /// </summary>
        private static MainFrame MainFrameControl;
        /// <summary>
        /// Describes the zip from the most recent StartSending call.
        /// </summary>
        private static FileInfo logFileInfo;
        // The report hub: the one setting the addresses below are made from, so a run can point it elsewhere.
        internal static string Destination_URL = "https://reports.example";
        static string Destination_Team = "459576";

        private static string Destination_User = "log-uploader";
        private static string Destination_UserID = "899126";
        private static string Destination_Password = "<PASSWORD>";

        static string Destination_API_Feed => Destination_URL + "/api/feeds.json";
        static string Destination_API_Login => Destination_URL + "/api/login.json";
        static string Destination_API_Logout => Destination_URL + "/api/logout.json";
        static string Destination_API_PostLogin => Destination_URL + "/api/post_login.json";
        /// <summary>
        /// Empty until SendPostLogin gets HTTP 200; after that it holds one name=value pair that
        /// SetCookie splits. The upload, the feed post and SendLogout all reuse it, and
        /// StartSending sends nothing while it is empty.
        /// </summary>
        static string Destination_SessionCookie = string.Empty;
        static string Destination_URL_UPLOADFILE => Destination_URL + "/fu?attachment_type=FA&felix_id=899126";
        /// <summary>
        /// When true, the send skips the confirmation window and its failures skip Error, except
        /// failures raised inside SendPostLogin and SetCookie, which call Error unconditionally.
        /// </summary>
        static bool BackGround { get; set; } = false;
        public delegate void SendLogsStatus(bool Send);
        /// <summary>
        /// Success raises it with true and Error with false; Error raises it only when a handler is
        /// attached.
        /// </summary>
        public static event SendLogsStatus _SendLogsStatus;

        #endregion Properties

        #region SendLogsMethods

        /// <summary>
        /// Creating Logs
        /// </summary>
        /// <param name="strDomainURL"></param>
        /// <param name="strUserID"></param>
        internal static void CreateLogs(string strDomainURL, string strUserID, bool backGround, MainFrame Control)
        {
            try
            {
                // Both values are stored before the send starts because CheckIsBackground and
                // Error read these fields, not the arguments.
                BackGround = backGround;
                MainFrameControl = Control;
                // A foreground run goes to the thread pool, so the caller returns at once. A
                // background run blocks the caller until the whole login, upload and post sequence
                // ends.
                if (!backGround)
                    Task.Run(() => createEMailwithLogs(strDomainURL, strUserID, backGround));
                else
                    createEMailwithLogs(strDomainURL, strUserID, backGround);
            }
            catch (Exception ex)
            {
                // Unlike the later steps, this path calls Error whatever the background flag is.
                Error();
                Helper.WriteToLogFile("SendLogToHub.cs  CreateLogs Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Builds the message body from the main frame's environment values for the given domain
        /// and user, then either sends it now or hands it to the confirmation window.
        /// </summary>
        public static void createEMailwithLogs(string pstrDomain, string pstrUserID, bool backGround)
        {
            string strLogFile = Constants.STR_DEFAULT_DOWNLOAD_LOCATION + LOG_FOLDER;
            DirectoryInfo directoryInfo = new DirectoryInfo(strLogFile);
            try
            {
                if (MainFrameControl != null)
                {
                    string strBody = string.Empty;
                    strBody += MainFrameControl.getEnvironmentVariableValue(pstrDomain, pstrUserID);
                    // False means the window was opened and the send will come from its event, so
                    // nothing is sent here. An exception while opening the window returns true,
                    // which falls back to sending at once.
                    bool bbackGround = CheckIsBackground(strBody, pstrUserID);
                    try
                    {
                        if (bbackGround)
                            StartSending(strBody, false, backGround);
                    }
                    catch (Exception ex)
                    {
                        if (!backGround)
                            Error();
                        Helper.WriteToLogFile("MainFrame createEMailwithLogs--1 =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
                    }
                }
                else
                {
                    if (!backGround)
                        Error();
                }
            }
            catch (Exception ex)
            {
                if (!backGround)
                    Error();
                Helper.WriteToLogFile("Main Frame createEMailwithLogs =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }
        }

        private static void StartSending(string strBody, bool Support = false, bool backGround = false)
        {
            try
            {
                // The zip is built from the log folder together with the body text, and its path
                // is also published on MainFrame.
                string strEmailLogFileName = Helper.createLogFolderAsZIP(strBody);

                MainFrame.emailLogFilePath = strEmailLogFileName;

                // A missing zip ends the send before any network call is made.
                if (File.Exists(strEmailLogFileName))
                {
                    logFileInfo = new FileInfo(strEmailLogFileName);

                    long length = logFileInfo.Length;

                    if (logFileInfo != null)
                    {
                        // Login has to succeed and leave a cookie, because both the upload and the
                        // feed post carry it.
                        bool IsLogin = GetLogin();

                        if (IsLogin && Destination_SessionCookie != string.Empty)
                        {
                            string FileId = GetUploadFileId(logFileInfo);
                            // If the upload returns no id, the feed is still posted, with an empty
                            // attachment list, so the report text arrives even without the zip.
                            if (!string.IsNullOrEmpty(FileId))
                                SendFeedWithAttachment(FileId, strBody, backGround);
                            else
                                SendFeedWithAttachment(string.Empty, strBody, backGround);
                        }
                        else
                        {
                            if (!backGround)
                                Error();
                        }
                    }
                    else
                    {
                        if (!backGround)
                            Error();
                    }
                }
                else
                {
                    if (!backGround)
                        Error();
                }
            }
            catch (Exception ex)
            {
                if (!backGround)
                    Error();
                Helper.WriteToLogFile("Main Frame StartSending =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }
        }

        private static bool CheckIsBackground(string strBody, string email)
        {
            try
            {
                // Reads the static BackGround field that CreateLogs set.
                if (!BackGround)
                {
                    TaskFactory factory = Task.Factory;
                    // The StartNew overload with MainFrame.Current runs the lambda on that
                    // scheduler rather than on the calling worker. This method returns false
                    // before the window is shown.
                    factory.StartNew(() =>
                    {
                        WindowsSendLogTohub window = new WindowsSendLogTohub(strBody, email);
                        // Removing the handler before adding it keeps one subscription to the
                        // static event when the window is opened more than once, so one
                        // confirmation starts one send.
                        WindowsSendLogTohub._SendLogs -= WindowsSendLogTohub__SendLogs;
                        WindowsSendLogTohub._SendLogs += WindowsSendLogTohub__SendLogs;
                        window.Topmost = true;
                        window.Show();
                    }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Main Frame createEMailwithLogs =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }

            // Reached only after an exception, and it makes the caller send immediately.
            return true;
        }

        /// <summary>
        /// Handles the window's static _SendLogs event; a false Send does nothing. StartSending
        /// runs on the thread pool with background false, so any failure shows the error message.
        /// </summary>
        public static void WindowsSendLogTohub__SendLogs(bool Send, string body, bool Support = false)
        {
            try
            {
                if (Send)
                    Task.Run(() => StartSending(body,Support));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Main Frame WindowsSendLogTohub__SendLogs =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }
        }

        private static void SendFeedWithAttachment(string FileId, string strBody, bool backGround = false)
        {
            try
            {
                // The body goes into hand-built JSON. Backslashes are escaped, double quotes become
                // &#34;, CRLF pairs and lone \n become a literal \n, lone \r a literal \r and tabs a
                // literal \t, so a"b CRLF c becomes a&#34;b\nc.
                strBody = strBody.Replace("\\", "\\\\");
                strBody = strBody.Replace("\"", "&#34;");
                strBody = strBody.Replace("\r\n", "\\n");
                strBody = strBody.Replace("\n", "\\n");
                strBody = strBody.Replace("\r", "\\r");
                strBody = strBody.Replace("\t", "\\t");
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Destination_API_Feed);
                request.Headers = new WebHeaderCollection();
                request.KeepAlive = true;
                // 50000 ms, that is 50 seconds, for the whole request.
                request.Timeout = 50000;
                request.Method = "POST";

                request.Proxy = Helper.CreateProxyFromSettings();

                request.ProtocolVersion = HttpVersion.Version10;
                request.Headers.Add("Accept-Encoding", "gzip,deflate");
                // Registered before the connection opens, so the handler judges the hub's
                // certificate.
                SetCertificateValidationCallback();

                // Turns a comma-separated id list into JSON strings: a,b becomes "a","b", which
                // fills the array as ["a","b"]. An empty id leaves the attachments array as [].
                if (FileId != string.Empty)
                {
                    FileId = "\"" + FileId + "\"";
                    FileId = FileId.Replace(",", "\",\"");
                }

                // The payload is {"ms_request":{"feed":{...}}}, assembled by concatenation, which
                // is why strBody had to be escaped above.
                string body = "{\"ms_request\":" +
                       "{\"feed\":" +
                           "{\"body\":\"" + strBody + "\"" +
                           ",\"feed_type\":\"team\",\"platform\":\"W\",\"is_ack\":\"false\",\"visibility\":\"DEFAULT\",\"team_id\":\"" + Destination_Team + "\"" +
                           ",\"attachments\":[" + FileId + "]}" +
                       "}" +
                   "}";

                // Uses the UTF-8 byte count, not the string length, so non-ASCII characters in the
                // body (two to four bytes each) match the bytes written below.
                request.ContentLength = Encoding.UTF8.GetBytes(body).Length;
                request.ContentType = "application/json";
                SetCookie(request, Destination_SessionCookie);

                byte[] data = Encoding.UTF8.GetBytes(body);
                Stream stream = request.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();
                stream.Dispose();

                // Only HTTP 200 counts as success, and Success runs even in background mode; other
                // statuses that don't throw call Error unless in background.
                using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                if (resp.StatusCode == HttpStatusCode.OK)
                {
                    Success();
                }
                else
                {
                    if (!backGround)
                        Error();
                }
            }
            catch (Exception ex)
            {
                if (!backGround)
                    Error();
                Helper.WriteToLogFile("Main Frame SendFeedWithAttachment =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }
        }

        /// <summary>
        /// Each call adds one more handler to the process-wide ServicePointManager callback, so it
        /// affects every HTTPS request in the process. Each handler accepts a certificate only when
        /// the standard checks report no error; because all the handlers return the same answer,
        /// the delegate's combined result does not change.
        /// </summary>
        private static void SetCertificateValidationCallback()
        {
            ServicePointManager.ServerCertificateValidationCallback +=
            (
                sender,
                certificate,
                chain,
                sslPolicyErrors
            ) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
        }

        /// <summary>
        /// Uploads the zip and reads the id from the info table of the parsed response. Any
        /// exception, including the HTTP errors that HttpUploadFile rethrows, is logged and becomes
        /// an empty id.
        /// </summary>
        private static string GetUploadFileId(FileInfo logFileInfo)
        {
            try
            {
                string strUploadResponseString = HttpUploadFile(logFileInfo.FullName, logFileInfo.Name, @"file", "image/jpeg");

                if (strUploadResponseString != null && strUploadResponseString != string.Empty)
                {
                    var dsFileUploadInfo = FenroDorJsonConnector.GetDataSetFromJSON(strUploadResponseString, "info");
                    if (dsFileUploadInfo != null && dsFileUploadInfo.Tables.Contains("info"))
                    {
                        string strFileId = Convert.ToString(dsFileUploadInfo.Tables["info"].Rows[1]["id"]);

                        return strFileId;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Main Frame GetUploadFileId =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }
            return string.Empty;
        }

        private static bool GetLogin()
        {
            try
            {
                // The password is sent as the Base64 of its UTF-8 bytes, along with the username,
                // a fixed api_key and the application version.
                string strData = "{\"ms_request\":{\"user\":{\"api_key\":\"OfficeChat\",\"password\":\""+ Convert.ToBase64String(Encoding.UTF8.GetBytes(Destination_Password)) + "\",\"current_version\":\"" + Constants.APPLICATION_VERSION + "\",\"username\":\"" + Destination_User + "\"}}}";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Destination_API_Login);
                request.Method = "POST";

                UTF8Encoding encoding = new UTF8Encoding();
                byte[] bytes = encoding.GetBytes(strData);

                request.ContentLength = bytes.Length;
                request.ContentType = "application/json";

                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }

                try
                {
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            StreamReader reader = new StreamReader(stream);

                            string responseString = reader.ReadToEnd();

                            // A reply without a user table, or a WebException such as an error
                            // status, makes the method return false.
                            var userCredentials = FenroDorJsonConnector.GetDataSetFromJSON(responseString, string.Empty);

                            if (userCredentials != null && userCredentials.Tables.Contains("user"))
                            {
                                DataTable UserTable = userCredentials.Tables["user"];
                                if (UserTable != null)
                                {
                                    // The login counts only once SendPostLogin confirms the
                                    // session, which is also where the cookie is stored.
                                    bool PostProsend = SendPostLogin(UserTable);
                                    return PostProsend;
                                }
                            }
                        }
                    }
                }
                catch (WebException ex)
                {
                    Helper.WriteToLogFile("Main Frame GetLogin 1 =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Main Frame GetLogin =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }
            return false;
        }

        private static bool SendPostLogin(DataTable UserTable)
        {
            try
            {
                // The session_id from the first row becomes the cookie; for example, session_id
                // abc gives _felix_session_id=abc.
                string Cookie = "_felix_session_id=" + UserTable.Rows[0]["session_id"].ToString();

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Destination_API_PostLogin);
                request.Method = "POST";

                UTF8Encoding encoding = new UTF8Encoding();
                // An empty body, so ContentLength is 0 and the write below sends nothing.
                byte[] bytes = encoding.GetBytes("");

                request.Headers = new WebHeaderCollection();
                request.ContentLength = bytes.Length;
                request.ContentType = "application/json";
                SetCookie(request, Cookie);

                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // Stored only on HTTP 200; the upload, the feed post and the logout all
                        // read it afterwards.
                        Destination_SessionCookie = Cookie;
                        return true;
                    }
                    else
                    {
                        // Called here without checking the background flag.
                        Error();
                    }
                }
            }
            catch (Exception ex)
            {
                Error();
                Helper.WriteToLogFile("SendPostLoginn =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }
            return false;
        }

        private static void SetCookie(HttpWebRequest pobjRequest, string pstrCookie)
        {
            try
            {
                CookieContainer cookieContainer = new CookieContainer();
                // For example, "a=1;b=2" gives cookies a=1 and b=2, each split at its first '='. A
                // piece without '=' makes Substring throw, and the catch below reports that
                // through Error.
                if (pstrCookie.Contains(";"))
                {
                    string[] strArraycookie = pstrCookie.Split(';');

                    for (int i = 0; i <= strArraycookie.Length - 1; i++)
                    {
                        string strCookie = strArraycookie[i];

                        // Cookies are scoped to Destination_URL, so they go only to requests for
                        // that host.
                        cookieContainer.Add(new Uri(Destination_URL), new Cookie(strCookie.Substring(0, strCookie.IndexOf("=")), strCookie.Substring(strCookie.IndexOf("=") + 1)));
                    }
                }
                else
                {
                    cookieContainer.Add(new Uri(Destination_URL), new Cookie(pstrCookie.Substring(0, pstrCookie.IndexOf("=")), pstrCookie.Substring(pstrCookie.IndexOf("=") + 1)));
                }

                pobjRequest.CookieContainer = cookieContainer;
            }
            catch (Exception )
            {
                Error();
            }
        }

        private static void Error()
        {
            try
            {
                // The message and the follow-up run on the MainFrame.Current scheduler, not on the
                // calling worker.
                Task.Factory.StartNew(() =>
                {
                    SeldaTra.ConnectorHelper.ShowMessage("Unable to send Report. Please try again later. If it continues to fail, email us at " + Constants.SupportEmail, "OfficeChat", "OK", "Error", MainFrameControl.mainApplicationWindowObject);

                    // Without a listener only the message is shown; the logout and the false
                    // status happen only when someone is subscribed.
                    if (_SendLogsStatus != null)
                    {
                        SendLogout();
                        _SendLogsStatus(false);
                    }
                }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sendlogs Error =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }
        }

        private static void Success()
        {
            try
            {
                // Runs on the same scheduler as Error, and logs out before raising the true
                // status.
                Task.Factory.StartNew(() =>
                {
                    SendLogout();
                    _SendLogsStatus(true);
                }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sendlogs Success =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }
        }

        /// <summary>
        /// Ends the hub session and closes its reply. Sends nothing when no session cookie is held.
        /// The result is always false.
        /// </summary>
        private static bool SendLogout()
        {
            try
            {
                string Cookie = string.Empty;
                if (Destination_SessionCookie != string.Empty)
                {
                    Cookie = Destination_SessionCookie;

                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Destination_API_Logout);
                    request.Method = "POST";

                    UTF8Encoding encoding = new UTF8Encoding();
                    byte[] bytes = encoding.GetBytes("");

                    request.Headers = new WebHeaderCollection();
                    request.ContentLength = bytes.Length;
                    request.ContentType = "application/json";
                    SetCookie(request, Cookie);

                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(bytes, 0, bytes.Length);
                    }
                    // Closing the response releases the connection; its content is not read.
                    request.GetResponse().Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendPostLoginn =" + ex.Message, LoggingLevel.Error, useLogFileCache: true);
            }
            return false;
        }

        /// <summary>
        /// Streams the file to the upload address as a hand-built multipart/form-data body and
        /// returns the response text. HTTP and other errors are rethrown to the caller after the
        /// response text is read.
        /// </summary>
        public static string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType)
        {
            FileStream fileStream = null;
            Stream requestStream = null;
            HttpWebRequest httpWebRequest = null;
            WebResponse response = null;
            string strResponseString = string.Empty;
            bool bIsOnLine = true;
            long iBytesSent = 0;
            long iTotalBytesToSend = 0;
            long[] sentBytesArray = new long[2];
            long contentLength;
            string formDataBoundary;
            byte[] formDataBoundaryBytes;
            string headerTemplate;
            byte[] formItemBytes;
            string headerTemplateFile;
            byte[] fileHeaderBytes;
            byte[] trailerBytes;
            try
            {
                contentLength = 0;
                // The boundary is a fixed dash prefix plus the current tick count in hex, so each
                // upload gets its own boundary.
                formDataBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                // Each separator is CRLF, then -- and the boundary, then CRLF; the same bytes
                // precede the text field and the file part.
                formDataBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "\r\n");
                headerTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";

                // A fixed text field named abc, with value abc-val, goes before the file part.
                string header2 = string.Format(headerTemplate, "abc", "abc-val");
                formItemBytes = Encoding.UTF8.GetBytes(header2);


                headerTemplateFile = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
                string headerFile = string.Format(headerTemplateFile, paramName, pstrHeaderFileName, contentType);
                fileHeaderBytes = Encoding.UTF8.GetBytes(headerFile);

                // The closing marker adds -- after the boundary to end the multipart body.
                trailerBytes = Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "--\r\n");

                fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);

                SetCertificateValidationCallback();

                // The exact body size is summed before the request is created, in the same order
                // the parts are written below. With AllowWriteStreamBuffering false, the body
                // streams against this declared ContentLength, so any mismatch makes the request
                // fail. Example: 60-byte separators, a 50-byte field, a 100-byte header, a
                // 1000-byte file and a 62-byte trailer give 60+50+60+100+1000+62 = 1332.
                contentLength += formDataBoundaryBytes.Length;
                contentLength += formItemBytes.Length;
                contentLength += formDataBoundaryBytes.Length;
                contentLength += fileHeaderBytes.Length;
                contentLength += fileStream.Length;
                contentLength += trailerBytes.Length;

                httpWebRequest = (HttpWebRequest)WebRequest.Create(Destination_URL_UPLOADFILE);

                httpWebRequest.AllowWriteStreamBuffering = false;
                httpWebRequest.ContentType = "multipart/form-data; boundary=" + formDataBoundary;
                httpWebRequest.ContentLength = contentLength;
                httpWebRequest.Method = "POST";
                httpWebRequest.KeepAlive = true;

                httpWebRequest.Proxy = Helper.CreateProxyFromSettings();


                SetCertificateValidationCallback();

                // Int32.MaxValue milliseconds is about 24.8 days, which in practice removes the
                // limit for large uploads; the write timeout below does the same.
                httpWebRequest.Timeout = Int32.MaxValue;

                // The session cookie is attached only when a login has stored one.
                if (Destination_SessionCookie != string.Empty)
                    SetCookie(httpWebRequest, Destination_SessionCookie);

                requestStream = httpWebRequest.GetRequestStream();
                requestStream.WriteTimeout = Int32.MaxValue;

                requestStream.Write(formDataBoundaryBytes, 0, formDataBoundaryBytes.Length);
                requestStream.Write(formItemBytes, 0, formItemBytes.Length);
                requestStream.Write(formDataBoundaryBytes, 0, formDataBoundaryBytes.Length);

                requestStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);
                int bytesRead = 0;
                // The file is copied in chunks of Constants.UPLOAD_PACKET_SIZE bytes, so the whole
                // zip is never held in memory.
                byte[] buffer = new byte[Constants.UPLOAD_PACKET_SIZE];

                iTotalBytesToSend = httpWebRequest.ContentLength;
                // Index 0 holds the total body size and index 1 the file bytes sent so far,
                // clamped to that total.
                sentBytesArray[0] = iTotalBytesToSend;
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    iBytesSent += bytesRead;
                    requestStream.Write(buffer, 0, bytesRead);
                    if (iBytesSent > iTotalBytesToSend)
                        iBytesSent = iTotalBytesToSend;
                    sentBytesArray[1] = iBytesSent;
                }
                fileStream.Close();

                if (bIsOnLine)
                {
                    // The trailer completes the declared body; the stream is closed before
                    // GetResponse is requested below.
                    requestStream.Write(trailerBytes, 0, trailerBytes.Length);
                    requestStream.Close();
                }
                else
                    throw new WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
            }
            catch (WebException webException)
            {
                // The response text is read into a local before the rethrow, so callers receive
                // the exception, not the text.
                if (webException.Response != null)
                {
                    var responseReader = new StreamReader(webException.Response.GetResponseStream());
                    strResponseString = responseReader.ReadToEnd();
                }
                else
                    strResponseString = webException.Status.ToString();

                if (!bIsOnLine)
                    throw new WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                else
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                strResponseString = ex.Message.ToString();

                if (!bIsOnLine)
                    throw new WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                else
                {
                    throw;
                }
            }
            finally
            {
                // Runs on every path; closing an already closed FileStream does nothing.
                if (fileStream != null)
                    fileStream.Close();

                if (requestStream != null)
                {
                    requestStream.Flush();
                    requestStream.Close();
                }
            }

            try
            {
                // Reached only when the upload phase finished without an exception.
                response = (HttpWebResponse)httpWebRequest.GetResponse();

                if (httpWebRequest != null && httpWebRequest.HaveResponse && response != null)
                {
                    using (StreamReader responseReader = new StreamReader(response.GetResponseStream()))
                    {
                        strResponseString = responseReader.ReadToEnd();
                        responseReader.Close();
                    }
                }
            }
            catch (WebException webExp)
            {
                if (webExp.Response != null)
                {
                    var responseReader = new StreamReader(webExp.Response.GetResponseStream());
                    strResponseString = responseReader.ReadToEnd();
                }
                else
                    strResponseString = webExp.Status.ToString();

                // The error body is read first, then the exception goes on to GetUploadFileId,
                // which logs it.
                throw;
            }
            catch (Exception)
            {
                if (!bIsOnLine)
                    throw new WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                else
                {
                    throw;
                }
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (httpWebRequest != null)
                    httpWebRequest = null;
            }
            return strResponseString;
        }
        #endregion SendLogsMethods
    }
}
