/*
 * Wraps HttpWebRequest for one server. Each instance holds a server URL, used as the cookie
 * domain, and a request URL that every call targets. GetResponse and GetResponseQueue build a
 * request, attach cookies from the shared SeldaTra.Constants.COOKIE, set process-wide certificate
 * handling, send the body and read a reply that may be gzip-compressed; a login reply read while
 * COOKIE is empty fills COOKIE and SESSION_ID for all later requests. GetResponseStream hands back
 * the raw reply stream plus a version number taken from the final URL, and HttpUploadFile streams
 * a file as multipart form data with progress sent to a BackgroundWorker. Error bodies go back
 * through out, ref or requestData fields before the WebException is rethrown.
 */
#region Namespaces

using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.IO.Compression;
using SeldaTra;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.ComponentModel;
using FenroDorCommons;

#endregion

namespace DorteVan
{
    public class SoldaFen
    {
        #region MEMBERS
        /// <summary>
        /// Method names are compared with == against the caller's string, so matching is
        /// case-sensitive: "post" is not treated as POST, and "get" is not GET, so it would send a
        /// body.
        /// </summary>
        private const string GET_METHOD = "GET";
        private const string POST_METHOD = "POST";
        private const string PROPFIND_METHOD = "PROPFIND";
        /// <summary>
        /// Response header that ReadCookie splits on ';' to find the session cookie.
        /// </summary>
        private const string COOKIE_HEADER = "Set-Cookie";

        /// <summary>
        /// Optional. When set, each GetResponse and GetResponseQueue call writes into its
        /// errorMessage the reply's status description or the WebException message.
        /// </summary>
        public FenroDorJsonConnector mobjConnector;

        // request information
        public RequestData requestData { get; set; }
        #endregion
        /// <summary>
        /// Cookie domain: SetCookie binds every cookie to this URL, so it must be an absolute URI
        /// or no cookies are attached.
        /// </summary>
        private string mstrServerURL;
        /// <summary>
        /// Target of every request made by this instance; the checks for "/api/", ".xml" and the
        /// login endpoints are all made against this string.
        /// </summary>
        private string mstrRequestURL;


        /// <summary>
        /// Win32 reachability check. After a failure, HttpUploadFile uses it to decide whether to
        /// report a network error instead of the original exception.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetCheckConnection(String url, int flag, int ReservedValue);


        /// <summary>
        /// Stores both URLs and the connector; nothing is contacted until a request method is
        /// called.
        /// </summary>
        public SoldaFen(string pstrServerURL, string pstrRequestURL, FenroDorJsonConnector mobjConnector)
        {
            this.ServerURL = pstrServerURL;
            this.RequestURL = pstrRequestURL;
            this.mobjConnector = mobjConnector;
        }

        public string ServerURL
        {
            get
            {
                return mstrServerURL;
            }
            set
            {
                mstrServerURL = value;
            }
        }

        //request url
        public string RequestURL
        {
            get
            {
                return mstrRequestURL;
            }
            set
            {
                mstrRequestURL = value;
            }
        }

        #region METHODS
        /// <summary>
        /// Sets the Certificate validation callback
        /// </summary>
        private static void SetCertificateValidationCallback(bool NoCheak = false)
        {
            // ServicePointManager is process-wide, so the choice made here applies to every HTTP
            // request in the process, not only this instance's. The idle time is cut to 5 seconds
            // so pooled connections are dropped quickly.
            try
            {
                ServicePointManager.MaxServicePointIdleTime = 5 * 1000; // milli seconds
                {
                    // When the user configuration disallows untrusted networks, the validation
                    // callback replaces any earlier handler and revocation lists are checked.
                    // Otherwise an always-true handler is added with +=; a multicast delegate
                    // returns the result of its last handler, so that handler decides while it is
                    // last.
                    if (SeldaTra.DocUserConfig.document.AllowUntrustNetwork == false && !NoCheak)
                    {
                        ServicePointManager.CheckCertificateRevocationList = true;
                        ServicePointManager.ServerCertificateValidationCallback = CertificateValidationCallback;
                    }
                    else
                    {
                        ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
                        {

                            return true;
                        };
                    }
                }
            }
            catch
            {
                // If reading the configuration throws, the stricter validation callback is
                // installed as the fallback.
                ServicePointManager.ServerCertificateValidationCallback = CertificateValidationCallback;
            }
        }

        /// <summary>
        /// Validates the certificate policy, accepting self-signed certificates with an untrusted root
        /// </summary>
        private static Boolean CertificateValidationCallback(
            Object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // If the certificate is a valid, signed certificate, return true.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            else
            {
                // Only chain errors get a closer look. Other policy errors without chain errors,
                // such as a host name mismatch, take the else branch and are rejected.
                if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
                {
                    if (chain != null && chain.ChainStatus != null)
                    {
                        foreach (X509ChainStatus status in chain.ChainStatus)
                        {
                            // Each chain status is checked. UntrustedRoot is skipped only when the
                            // certificate is self-signed (Subject equals Issuer), and any other
                            // status besides NoError rejects the certificate. Example: a
                            // self-signed certificate with statuses [UntrustedRoot] is accepted,
                            // but [UntrustedRoot, NotTimeValid] is rejected on the second entry.
                            if ((certificate.Subject == certificate.Issuer) && (status.Status == X509ChainStatusFlags.UntrustedRoot))
                            {
                                // Self-signed certificates with an untrusted root are valid.
                                continue;
                            }
                            else
                            {
                                if (status.Status != X509ChainStatusFlags.NoError)
                                {
                                    return false;
                                }
                            }
                        }
                    }

                    // When processing reaches this line, the only errors in the certificate chain are
                    // untrusted root errors for self-signed certificates, so return true.
                    return true;
                }
                else
                {
                    // In all other cases, return false.
                    return false;
                }
            }
        }

        /// <summary>
        /// GetResponse - default get and post functions 
        /// </summary>
        public void GetResponse(string pstrRequestMethod, string pstrRequestText, out string pstrResponse, out bool isError)
        {
            // Minimal variant with no cookies, content type, certificate setup or gzip handling; a
            // body is written only for POST with non-null text. Every failure is swallowed and
            // reported only through isError, with pstrResponse left empty. This includes HTTP
            // error statuses, which HttpWebRequest raises as WebException.
            pstrResponse = string.Empty;
            isError = false;
            try
            {
                // Uses the backing field directly, which is the same value RequestURL returns.
                HttpWebRequest lobjRequest = (HttpWebRequest)WebRequest.Create(mstrRequestURL);

                // Proxy Setting of the Request
                lobjRequest.Proxy = Helper.CreateProxyFromSettings();
                // Request Method - GET, POST
                lobjRequest.Method = pstrRequestMethod;

                if (pstrRequestMethod == POST_METHOD && pstrRequestText != null)
                {
                    byte[] lobjBytes = System.Text.Encoding.UTF8.GetBytes(pstrRequestText);
                    // ContentLength is the UTF-8 byte count, not the character count, so non-ASCII
                    // text still matches the bytes written.
                    lobjRequest.ContentLength = lobjBytes.Length;
                    using (Stream lobjSendStream = lobjRequest.GetRequestStream())
                    {
                        lobjSendStream.Write(lobjBytes, 0, lobjBytes.Length);
                    }
                }

                using (HttpWebResponse lobjResponse = (HttpWebResponse)lobjRequest.GetResponse())
                {
                    if (lobjResponse != null)
                    {
                        // StreamReader detects a BOM and otherwise reads UTF-8; compressed replies
                        // are not inflated here.
                        using (StreamReader lobjStreamReader = new StreamReader(lobjResponse.GetResponseStream()))
                        {
                            pstrResponse = lobjStreamReader.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
                isError = true;
            }
        }


        /// <summary>
        /// Full request path. The reply body is the return value. pstrResponse carries the error
        /// body only when a WebException is rethrown, and is set to empty on success. A null
        /// pstrRequestText throws, since the body is encoded before the method is checked.
        /// </summary>
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, out string pstrResponse, string pstrContentType = "application/x-www-form-urlencoded")
        {
            string result = string.Empty;

            // Create the Request with the given URL
            // can't use using
            HttpWebRequest lobjRequest = (HttpWebRequest)WebRequest.Create(RequestURL);

            lobjRequest.KeepAlive = true;
            lobjRequest.Timeout = 50000; // 50 seconds
            // Request Method - GET, POST
            lobjRequest.Method = pstrRequestMethod;

            // Proxy Setting of the Request
            lobjRequest.Proxy = Helper.CreateProxyFromSettings();

            // JSON is forced for any "/api/" URL that is not an ".xml" resource, whatever type the
            // caller passed, unless that type is empty; PROPFIND later overrides this with
            // text/xml. Example: ".../api/files.json" with the default form type is sent as
            // application/json.
            if (pstrContentType != string.Empty && RequestURL.Contains("/api/") == true && RequestURL.Contains(".xml") == false)
            {
                lobjRequest.ContentType = "application/json";
            }
            else
            {
                lobjRequest.ContentType = pstrContentType;
            }

            Stream lobjStream;
            Stream lobjSendStream;
            bool logincrOn = false;
            // Starts from the shared session cookie. The two login endpoints also carry
            // user_link_id with the computer's sync id: an empty COOKIE becomes
            // "user_link_id=<id>", and "a=1" becomes "a=1;user_link_id=<id>".
            string lstrCookie = SeldaTra.Constants.COOKIE;
            if (RequestURL.EndsWith("/api/login.json") == true || RequestURL.EndsWith("/api/post_login.json") == true)
            {
                if (lstrCookie == string.Empty)
                {
                    lstrCookie = "user_link_id=" + SeldaTra.Constants.SYNC_COMPUTER_UNIQUE_ID;
                }
                else
                {
                    lstrCookie = lstrCookie + ";user_link_id=" + SeldaTra.Constants.SYNC_COMPUTER_UNIQUE_ID;
                }
                logincrOn = true;
            }
            //if for auto upgarde webclient 
            if (lstrCookie != string.Empty)
            {
                SetCookie(lobjRequest, lstrCookie);
            }
            // For login calls the cookie string is cleared after it has been attached, so the
            // PROPFIND block below does not rebuild it.
            if (logincrOn == true)
            {
                lstrCookie = string.Empty;
            }
            // ff/ie/chrome error with IsHttpsConformant
            lobjRequest.ProtocolVersion = HttpVersion.Version10;

            SetCertificateValidationCallback(false);
            // Advertises gzip and deflate, but only a gzip Content-Encoding is inflated below; any
            // other encoding is read as plain text.
            lobjRequest.Headers.Add("Accept-Encoding", "gzip,deflate");

            // Request Text, //URL for POST request
            byte[] lobjBytes = System.Text.Encoding.UTF8.GetBytes(pstrRequestText);

            // ContentLength is set here only for POST and PROPFIND, from the UTF-8 byte count of
            // the text.
            if (pstrRequestMethod == POST_METHOD || pstrRequestMethod == PROPFIND_METHOD)
            {
                lobjRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(pstrRequestText);
            }

            if (PROPFIND_METHOD == pstrRequestMethod)
            {
                // Depth 1 asks the WebDAV server for the collection and its immediate members
                // only.
                lobjRequest.Headers.Add("Depth", "1");
                lobjRequest.Headers.Add("is_folder", "true");
                lobjRequest.ContentType = "text/xml";

                // For a non-login PROPFIND with a session cookie, the cookie is rebuilt with
                // user_link_id and clientversion and SetCookie runs again. SetCookie makes a new
                // container, so this replaces the cookies attached above.
                if (lstrCookie != string.Empty)
                {
                    lstrCookie = lstrCookie + ";user_link_id=" + SeldaTra.Constants.SYNC_COMPUTER_UNIQUE_ID + ";clientversion=" + SeldaTra.Constants.APPLICATION_VERSION + "";
                    SetCookie(lobjRequest, lstrCookie);
                }
            }

            // Every method except GET, compared case-sensitively, writes the encoded body, even
            // when it is empty.
            if (pstrRequestMethod != GET_METHOD)
            {
                // send the request with HTTPs POST message body
                using (StreamWriter lobjRequestWriter = null)
                {
                    // A WebException while writing copies the server's error body, or the
                    // exception text, into pstrResponse and rethrows. Any other exception is
                    // ignored, and the code still asks for the response.
                    try
                    {
                        lobjSendStream = lobjRequest.GetRequestStream();
                        lobjSendStream.Write(lobjBytes, 0, lobjBytes.Length);
                        lobjSendStream.Close();
                        lobjSendStream.Dispose();
                    }
                    catch (WebException ex)
                    {
                        if (ex.Response != null)
                        {
                            StreamReader lobjStreamReader = new StreamReader(ex.Response.GetResponseStream());
                            pstrResponse = lobjStreamReader.ReadToEnd();
                        }
                        else
                        {
                            pstrResponse = ex.ToString();
                        }
                        throw;

                    }
                    catch (Exception ex)
                    {
                        // do nothing
                    }
                    finally
                    {
                        // close ALL the streams
                        if (lobjRequestWriter != null)
                        {
                            lobjRequestWriter.Flush();
                            lobjRequestWriter.Close();
                        }
                    }
                }
            }

            // initialize the response object
            try
            {
                // Redirects are not followed, so a 301 or 302 from the login endpoint reaches the
                // check below instead of being replaced by the target page.
                lobjRequest.AllowAutoRedirect = false;
                HttpWebResponse lobjResponse = (HttpWebResponse)lobjRequest.GetResponse();
                if (lobjRequest != null && lobjRequest.HaveResponse == true && lobjResponse != null)  // check the HaveResponse property is true or not
                {
                    bool lblnRedirected = false;
                    // Only login.json redirects are reported: result becomes "Redirect‡" followed
                    // by the trimmed Location header, and both body and cookie handling are
                    // skipped. A redirect from any other URL falls through, and its body is read
                    // like any reply.
                    if (RequestURL.EndsWith("/api/login.json"))
                    {
                        if ((lobjResponse.StatusCode == HttpStatusCode.Found) || (lobjResponse.StatusCode == HttpStatusCode.MovedPermanently))
                        {
                            WebHeaderCollection lobjAllHeaders = lobjResponse.Headers;
                            string lstrURL = "";
                            lstrURL = lobjAllHeaders["Location"];
                            lstrURL = lstrURL.Trim();
                            result = "Redirect‡" + lstrURL;
                            lblnRedirected = true;
                        }
                    }
                    if (lblnRedirected == false)
                    {
                        // The shared cookie is filled only while it is empty. The first reply
                        // whose cookie ReadCookie accepts therefore fixes COOKIE and SESSION_ID
                        // for every instance until it is cleared. SESSION_ID is the text between
                        // the first and second '=': "name=abc123" gives "abc123".
                        if (SeldaTra.Constants.COOKIE == string.Empty)
                        {
                            SeldaTra.Constants.COOKIE = ReadCookie(lobjResponse);
                            if (string.IsNullOrEmpty(SeldaTra.Constants.COOKIE) == false)
                            {
                                if (SeldaTra.Constants.COOKIE.Contains("="))
                                {
                                    SeldaTra.Constants.SESSION_ID = SeldaTra.Constants.COOKIE.Split('=')[1];
                                }
                            }
                        }

                        // read the response object
                        // content encoding for gzip content processing
                        if (lobjResponse.ContentEncoding == "gzip")
                        {
                            lobjStream = lobjResponse.GetResponseStream();
                            result = DecompressStream(lobjStream);
                            lobjStream.Close();
                            lobjStream.Dispose();
                        }
                        else
                        {
                            Stream lobjResponseStream = lobjResponse.GetResponseStream();
                            StreamReader lobjStreamReader = new StreamReader(lobjResponseStream);
                            result = lobjStreamReader.ReadToEnd();
                            lobjResponseStream.Close();
                            lobjStreamReader.Close();
                        }
                    }

                    // An empty or whitespace-only body is replaced by the status description, so a
                    // successful call without a body still returns text such as "OK".
                    if (result.Trim() == string.Empty)
                    {
                        result = lobjResponse.StatusDescription;
                    }
                }
                // errorMessage is written on success too, so it holds the status text of the last
                // reply, not only of failures.
                if (mobjConnector != null)
                    mobjConnector.errorMessage = lobjResponse.StatusDescription;

                // close the response

                if (lobjResponse != null)
                {
                    lobjResponse.Close();
                    lobjResponse.Dispose();
                }
            }
            catch (WebException ex)
            {
                // HTTP error statuses such as 4xx and 5xx arrive here as WebException. The error
                // body goes to pstrResponse before the rethrow, so callers must read the out value
                // in their catch.
                if (ex.Response != null)
                {
                    StreamReader lobjStreamReader = new StreamReader(ex.Response.GetResponseStream());
                    pstrResponse = lobjStreamReader.ReadToEnd();
                }
                else
                {
                    pstrResponse = ex.ToString();
                }

                if (mobjConnector != null)
                    mobjConnector.errorMessage = ex.Message;
                throw;
            }


            // On success the out value is cleared, and the reply travels only in the return value.
            pstrResponse = string.Empty;
            return result;

        }




        /// <summary>
        /// Same request flow as GetResponse, for callers that set requestData. Replies and error
        /// bodies are stored in requestData.strResponse, and login steps are written to the log.
        /// pstrResponse is a by-value parameter here, so the text reaches the caller through
        /// requestData.
        /// </summary>
        public string GetResponseQueue(string pstrRequestMethod, string pstrRequestText, string pstrResponse, string pstrContentType = "application/x-www-form-urlencoded")
        {
            string result = string.Empty;

            // Create the Request with the given URL
            // can't use using
            HttpWebRequest lobjRequest = (HttpWebRequest)WebRequest.Create(RequestURL);

            lobjRequest.KeepAlive = true;
            lobjRequest.Timeout = 50000; // 50 seconds
            // Request Method - GET, POST
            lobjRequest.Method = pstrRequestMethod;

            // Proxy Setting of the Request
            lobjRequest.Proxy = Helper.CreateProxyFromSettings();

            if (pstrContentType != string.Empty && RequestURL.Contains("/api/") == true && RequestURL.Contains(".xml") == false)
            {
                lobjRequest.ContentType = "application/json";
            }
            else
            {
                lobjRequest.ContentType = pstrContentType;
            }

            Stream lobjStream;
            Stream lobjSendStream;
            bool logincrOn = false;
            string lstrCookie = SeldaTra.Constants.COOKIE;
            // Login requests get the same user_link_id cookie as in GetResponse, and the start of
            // the login is logged.
            if (RequestURL.EndsWith("/api/login.json") == true || RequestURL.EndsWith("/api/post_login.json") == true)
            {
                if (lstrCookie == string.Empty)
                {
                    lstrCookie = "user_link_id=" + SeldaTra.Constants.SYNC_COMPUTER_UNIQUE_ID;
                }
                else
                {
                    lstrCookie = lstrCookie + ";user_link_id=" + SeldaTra.Constants.SYNC_COMPUTER_UNIQUE_ID;
                }
                Helper.WriteToLogFile("SoldaFen - Login---start", LoggingLevel.Comment);
                logincrOn = true;
            }
            //if for auto upgarde webclient 
            if (lstrCookie != string.Empty)
            {
                SetCookie(lobjRequest, lstrCookie);
            }
            if (logincrOn == true)
            {
                lstrCookie = string.Empty;
            }

            // ff/ie/chrome error with IsHttpsConformant
            lobjRequest.ProtocolVersion = HttpVersion.Version10;

            SetCertificateValidationCallback(false);
            lobjRequest.Headers.Add("Accept-Encoding", "gzip,deflate");

            // Unlike GetResponse, only POST gets an explicit ContentLength, and PROPFIND gets no
            // Depth header or XML content type here.
            if (pstrRequestMethod == POST_METHOD)
            {
                lobjRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(pstrRequestText);
            }

            byte[] lobjBytes = System.Text.Encoding.UTF8.GetBytes(pstrRequestText);
            if (pstrRequestMethod != GET_METHOD)
            {
                // send the request with HTTPs POST message body
                using (StreamWriter lobjRequestWriter = null)
                {
                    try
                    {
                        lobjSendStream = lobjRequest.GetRequestStream();
                        lobjSendStream.Write(lobjBytes, 0, lobjBytes.Length);
                        lobjSendStream.Close();
                        lobjSendStream.Dispose();
                    }
                    catch (WebException ex)
                    {
                        // The error body is copied into requestData.strResponse when requestData
                        // is set, since pstrResponse does not reach the caller.
                        if (ex.Response != null)
                        {
                            StreamReader lobjStreamReader = new StreamReader(ex.Response.GetResponseStream());
                            pstrResponse = lobjStreamReader.ReadToEnd();
                            if (requestData != null)
                            {
                                requestData.strResponse = pstrResponse;
                            }
                        }
                        else
                        {
                            pstrResponse = ex.ToString();
                            if (requestData != null)
                            {
                                requestData.strResponse = pstrResponse;
                            }
                        }
                        throw;

                    }
                    catch (Exception ex)
                    {
                        // do nothing
                    }
                    finally
                    {
                        // close ALL the streams
                        if (lobjRequestWriter != null)
                        {
                            lobjRequestWriter.Flush();
                            lobjRequestWriter.Close();
                        }
                    }
                }
            }

            // initialize the response object
            try
            {
                lobjRequest.AllowAutoRedirect = false;
                HttpWebResponse lobjResponse = (HttpWebResponse)lobjRequest.GetResponse();
                if (lobjRequest != null && lobjRequest.HaveResponse == true && lobjResponse != null)  // check the HaveResponse property is true or not
                {
                    bool lblnRedirected = false;
                    if (RequestURL.EndsWith("/api/login.json"))
                    {
                        if ((lobjResponse.StatusCode == HttpStatusCode.Found) || (lobjResponse.StatusCode == HttpStatusCode.MovedPermanently))
                        {
                            WebHeaderCollection lobjAllHeaders = lobjResponse.Headers;
                            string lstrURL = "";
                            lstrURL = lobjAllHeaders["Location"];
                            lstrURL = lstrURL.Trim();
                            // A login.json redirect stores "Redirect‡" plus the trimmed Location
                            // in pstrResponse, and the step at the end copies it into requestData.
                            pstrResponse = "Redirect‡" + lstrURL;
                            lblnRedirected = true;
                        }
                    }
                    if (lblnRedirected == false)
                    {
                        if (SeldaTra.Constants.COOKIE == string.Empty)
                        {
                            SeldaTra.Constants.COOKIE = ReadCookie(lobjResponse);
                            if (string.IsNullOrEmpty(SeldaTra.Constants.COOKIE) == false)
                            {
                                if (SeldaTra.Constants.COOKIE.Contains("="))
                                {
                                    SeldaTra.Constants.SESSION_ID = SeldaTra.Constants.COOKIE.Split('=')[1];
                                }
                            }
                            // Logged whenever COOKIE was empty before a login.json reply, even if
                            // ReadCookie found no session cookie in it.
                            if (RequestURL.EndsWith("/api/login.json"))
                            {
                                Helper.WriteToLogFile("SoldaFen - Login---Session received", LoggingLevel.Comment);
                            }
                        }

                        // read the response object
                        // content encoding for gzip content processing
                        if (lobjResponse.ContentEncoding == "gzip")
                        {
                            lobjStream = lobjResponse.GetResponseStream();

                            pstrResponse = DecompressStream(lobjStream);
                            lobjStream.Close();
                            lobjStream.Dispose();
                            if (requestData != null)
                            {
                                requestData.strResponse = pstrResponse;
                            }
                            if (RequestURL.EndsWith("/api/login.json"))
                            {
                                Helper.WriteToLogFile("SoldaFen - Login---End", LoggingLevel.Comment);
                            }
                        }
                        else
                        {
                            Stream lobjResponseStream = lobjResponse.GetResponseStream();
                            StreamReader lobjStreamReader = new StreamReader(lobjResponseStream);
                            pstrResponse = lobjStreamReader.ReadToEnd();
                            if (requestData != null)
                            {
                                requestData.strResponse = pstrResponse;
                            }
                            lobjResponseStream.Close();
                            lobjStreamReader.Close();
                        }
                    }
                    // The empty-body fallback runs before the final copy, so requestData ends up
                    // with the text the caller should see, overwriting the copies made above.
                    if (pstrResponse.Trim() == string.Empty)
                    {
                        pstrResponse = lobjResponse.StatusDescription;
                    }
                    if (requestData != null)
                    {
                        requestData.strResponse = pstrResponse;
                    }
                }
                if (mobjConnector != null)
                    mobjConnector.errorMessage = lobjResponse.StatusDescription;

                // close the response

                if (lobjResponse != null)
                {
                    lobjResponse.Close();
                    lobjResponse.Dispose();
                }
            }
            catch (WebException ex)
            {
                // Each failure path stores the error body or exception text in requestData; for
                // login.json it also logs it with a distinct marker.
                if (ex.Response != null)
                {
                    StreamReader lobjStreamReader = new StreamReader(ex.Response.GetResponseStream());
                    pstrResponse = lobjStreamReader.ReadToEnd();
                    if (requestData != null)
                    {
                        requestData.strResponse = pstrResponse;
                    }
                    if (RequestURL.EndsWith("/api/login.json"))
                    {
                        Helper.WriteToLogFile("SoldaFen - Login---End--1---Exception ::" + pstrResponse, LoggingLevel.Comment);
                    }
                }
                else
                {
                    pstrResponse = ex.ToString();
                    if (requestData != null)
                    {
                        requestData.strResponse = pstrResponse;
                    }
                    if (RequestURL.EndsWith("/api/login.json"))
                    {
                        Helper.WriteToLogFile("SoldaFen - Login---End--2---Exception ::" + pstrResponse, LoggingLevel.Comment);
                    }
                }

                if (mobjConnector != null)
                    mobjConnector.errorMessage = ex.Message;
                // Logs the message just placed in errorMessage when a login.json request fails.
                if (RequestURL.EndsWith("/api/login.json") && mobjConnector != null)
                {
                    Helper.WriteToLogFile("SoldaFen - Login---End--3---Exception ::" + mobjConnector.errorMessage, LoggingLevel.Comment);
                }
                throw;
            }


            // The reply has already been stored in requestData.strResponse, which is where callers
            // read it.
            pstrResponse = string.Empty;
            return result;
        }

        /// <summary>
        /// Inflates a gzip stream into memory in 4096-byte reads and decodes the whole result as
        /// UTF-8. The input stream is closed in every case. If inflation throws, for example on
        /// data that is not gzip, the error is logged and an empty string is returned rather than
        /// partial text.
        /// </summary>
        private string DecompressStream(Stream pobjResponseStream)
        {
            string results = string.Empty;
            try
            {
                //copy the source stream as a decompress stream and feeds the extracted data to a memoty stream.
                using (Stream GZipStreamDecompressed = new GZipStream(pobjResponseStream, CompressionMode.Decompress))
                {
                    const int size = 4096;  // 64*64 length of mempry block
                    byte[] buffer = new byte[size];
                    using (MemoryStream memFile = new MemoryStream())
                    {
                        //after stream copied we write to memory string with utf8 encoding - just a simple read and write call, nothing fancy
                        int count = 0;
                        do
                        {
                            // Read returns 0 only at the end of the inflated data, which ends the
                            // loop; a short read is written as it is.
                            count = GZipStreamDecompressed.Read(buffer, 0, size);
                            if (count > 0)
                            {
                                memFile.Write(buffer, 0, count);
                            }
                        }
                        while (count > 0);
                        // Decoding once over the whole buffer keeps a multi-byte UTF-8 character
                        // intact even when it was split between two reads.
                        results = System.Text.Encoding.UTF8.GetString(memFile.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DecompressStream::" + ex.Message, LoggingLevel.Comment, null, true);
            }
            finally
            {
                pobjResponseStream.Close();

            }
            return results;
        }

        //gets response stream
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, out int pintStatus, ref string pstrResponse, out long plngContentLength)
        {
            // Convenience overload that discards the version number parsed from the reply URL.
            int lintCurrentVersion;
            return GetResponseStream(pstrRequestMethod, pstrRequestText, out pintStatus, out lintCurrentVersion, ref pstrResponse, out plngContentLength);
        }

        /// <summary>
        /// Returns the live response stream, which the caller must read and close. pintStatus is 0
        /// for 200 OK, 1 for any other status that reaches this point, and -1 on failure or when no
        /// response exists, in which case null is returned. Unlike the string calls, this applies
        /// no content type, certificate setup or login cookie; only the shared COOKIE is attached.
        /// </summary>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, out int pintStatus, out int pintCurrentVersion, ref string pstrResponse, out long plngtContentLength)
        {

            HttpWebRequest lobjRequest;
            StreamWriter sw = null;

            lobjRequest = (HttpWebRequest)WebRequest.Create(RequestURL);
            // Request Method - GET, POST

            lobjRequest.Method = pstrRequestMethod;
            // pstrRequestText must not be null, since its UTF-8 byte count becomes ContentLength.
            lobjRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(pstrRequestText);
            HttpWebResponse lobjResponse;
            DateTime dtStart = new DateTime();
            DateTime dtStop = new DateTime();

            lobjRequest.Proxy = Helper.CreateProxyFromSettings();
            // Int32.MaxValue milliseconds is about 24.8 days, so long transfers are not cut off by
            // the request timeout.
            lobjRequest.Timeout = System.Int32.MaxValue;
            if (SeldaTra.Constants.COOKIE != string.Empty)
            {
                SetCookie(lobjRequest, SeldaTra.Constants.COOKIE);
            }

            if (pstrRequestMethod != GET_METHOD)
            {
                // send the request with HTTPs POST message body
                try
                {
                    // StreamWriter encodes as UTF-8 without a BOM by default, so the bytes written
                    // match the ContentLength computed above; the Flush and Close in finally send
                    // them.
                    sw = new StreamWriter(lobjRequest.GetRequestStream());
                    if (sw != null)
                    {
                        sw.Write(pstrRequestText);
                    }
                }
                catch (WebException ex)
                {
                    // A WebException while writing sets status and version to -1, puts the error
                    // body in pstrResponse and rethrows. Other exceptions only zero the length,
                    // and the request still continues.
                    pintStatus = -1;
                    pintCurrentVersion = -1;

                    if (ex.Response != null)
                    {
                        StreamReader objReader = new StreamReader(ex.Response.GetResponseStream());
                        pstrResponse = objReader.ReadToEnd();
                    }
                    else
                    {
                        pstrResponse = ex.ToString();
                    }
                    plngtContentLength = 0;
                    throw;

                }
                catch (Exception ex)
                {
                    plngtContentLength = 0;

                    // do nothing
                }
                finally
                {
                    // close ALL the streams
                    if (sw != null)
                    {
                        sw.Flush();
                        sw.Close();
                    }
                }
            }

            // initialize the response object
            try
            {
                if (lobjRequest != null)
                {
                    // The logged difference covers only the wait for the response headers; the
                    // body is read later by the caller.
                    dtStart = System.DateTime.Now;
                    // Request Response to Server
                    lobjResponse = (HttpWebResponse)lobjRequest.GetResponse();
                    dtStop = System.DateTime.Now;

                    Helper.WriteToLogFile("Time Difference := " + Convert.ToString(dtStop - dtStart), LoggingLevel.Comment);

                    if (lobjRequest.HaveResponse == true && lobjResponse != null)  // check the HaveResponse property is true or not
                    {
                        if (lobjResponse.StatusCode == HttpStatusCode.OK)
                        {
                            pintStatus = 0;
                            pintCurrentVersion = -1;
                            // The version comes from the final response URI split on '?' and '&'.
                            // Example: ".../get?id=4&file_version_no=12" gives ".../get", "id=4"
                            // and "file_version_no=12", so pintCurrentVersion is 12. Without that
                            // parameter it stays -1; a non-numeric value throws FormatException,
                            // which the general catch turns into a null return with status -1.
                            string[] arrResponseURL = lobjResponse.ResponseUri.ToString().Trim().Split('?', '&');
                            for (int i = 0; i < arrResponseURL.Length; i++)
                            {
                                if (arrResponseURL[i].ToString().Contains("file_version_no="))
                                {
                                    pintCurrentVersion = Convert.ToInt32(arrResponseURL[i].ToString().Replace("file_version_no=", ""));
                                    break;
                                }
                            }
                        }
                        else
                        {
                            pintStatus = 1;
                            pintCurrentVersion = 0;
                        }

                        // HttpWebResponse reports -1 here when the server sends no Content-Length
                        // header.
                        plngtContentLength = lobjResponse.ContentLength;
                        pstrResponse = string.Empty;

                        return lobjResponse.GetResponseStream();
                    }


                }
            }
            catch (WebException ex)
            {
                // HTTP error statuses also land here. The error body goes to pstrResponse, and the
                // exception is rethrown.
                pintStatus = -1;
                pintCurrentVersion = -1;

                if (ex.Response != null)
                {
                    StreamReader objReader = new StreamReader(ex.Response.GetResponseStream());
                    pstrResponse = objReader.ReadToEnd();
                }
                else
                {
                    pstrResponse = ex.ToString();
                }
                plngtContentLength = 0;
                throw;
            }
            catch (Exception ex)
            {
                // Other exceptions are not rethrown: the message goes to pstrResponse and null is
                // returned.
                pintStatus = -1;
                pintCurrentVersion = -1;
                pstrResponse = ex.Message;

                plngtContentLength = 0;
                return null;
            }
            // Reached when HaveResponse is false or no response object was produced.
            pintCurrentVersion = -1;
            pintStatus = -1;
            plngtContentLength = 0;
            return null;
        }

        /// <summary>
        /// Http the upload file.
        /// </summary>
        /// <param name="file">File.</param>
        /// <param name="pstrHeaderFileName">Pstr header file name.</param>
        /// <param name="paramName">Param name.</param>
        /// <param name="contentType">Content type.</param>
        /// <param name="pstrResponse">Pstr response.</param>
        /// <param name="pobjBackgroundWorker">Pobj background worker.</param>
        public string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType, ref string pstrResponse, ref BackgroundWorker pobjBackgroundWorker)
        {
            // Uploads a file as multipart/form-data in one streamed POST: a fixed text field, then
            // the file part with the given field name, file name and type, then the closing
            // boundary. The reply body is returned. On failure pstrResponse gets the error body,
            // the WebException status name or the exception message. The exception is then
            // rethrown, or replaced by a network WebException when wininet reports no connection.
            FileStream lobjFileStream = null;
            Stream lobjRequestStream = null;
            HttpWebRequest lobjRequest = null;
            WebResponse lobjResponse = null;
            string lstrResult = string.Empty;
            bool lblnNetOn = true;
            long lintBytesRead = 0;
            long llngContentLength = 0;
            // Progress payload for the worker: index 0 is the total request length, index 1 the
            // file bytes sent so far.
            long[] longArray = new long[2];
            try
            {
                long requestStreamLength = 0L;

                string lstrboundary = "---------------------------" + DateTime.Now.Ticks.ToString("domainAvailabilityResponse"); // boundary string

                // Every part starts with CRLF, two dashes and the boundary; the trailer adds two
                // more dashes after it to end the body.
                byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + lstrboundary + "\r\n");

                // A fixed form field named "abc" with value "abc-val" is sent before the file
                // part.
                string strChunk = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                string actualChunk = String.Format(strChunk, "abc", "abc-val");
                byte[] dataChunk = System.Text.Encoding.UTF8.GetBytes(actualChunk);

                string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
                string fileFieldHeader = string.Format(formdataTemplate, paramName, pstrHeaderFileName, contentType);
                byte[] fileHeaderbytes = System.Text.Encoding.UTF8.GetBytes(fileFieldHeader);

                byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + lstrboundary + "--\r\n");


                lobjFileStream = new FileStream(file, FileMode.Open, FileAccess.Read);

                // size of intermediate bytes
                requestStreamLength += (boundarybytes.Length);
                // size of dataChunk
                requestStreamLength += (dataChunk.Length);
                // size of boundarybytes
                requestStreamLength += boundarybytes.Length;
                // size of
                requestStreamLength += fileHeaderbytes.Length;
                // size of streamwriter
                requestStreamLength += lobjFileStream.Length;
                // trailer bytes
                requestStreamLength += trailer.Length;

                lobjRequest = (HttpWebRequest)WebRequest.Create(RequestURL);

                // With buffering off, HttpWebRequest needs ContentLength before GetRequestStream
                // and sends the body as it is written, so a large file is not held in memory.
                lobjRequest.AllowWriteStreamBuffering = false;


                lobjRequest.ContentType = "multipart/form-data; boundary=" + lstrboundary;
                lobjRequest.ContentLength = requestStreamLength;

                lobjRequest.Method = POST_METHOD;
                lobjRequest.KeepAlive = true;
                lobjRequest.Proxy = Helper.CreateProxyFromSettings();
                lobjRequest.Timeout = System.Int32.MaxValue;

                if (SeldaTra.Constants.COOKIE != string.Empty)
                {
                    SetCookie(lobjRequest, SeldaTra.Constants.COOKIE);
                }

                lobjRequestStream = lobjRequest.GetRequestStream();
                lobjRequestStream.WriteTimeout = System.Int32.MaxValue;

                // paste
                lobjRequestStream.Write(boundarybytes, 0, boundarybytes.Length);
                //write the first chunk 
                lobjRequestStream.Write(dataChunk, 0, dataChunk.Length);

                //paste 
                lobjRequestStream.Write(boundarybytes, 0, boundarybytes.Length);
                //write the file header chunk
                lobjRequestStream.Write(fileHeaderbytes, 0, fileHeaderbytes.Length);

                int read = 0;
                byte[] buffer = new byte[SeldaTra.Constants.UPLOAD_PACKET_SIZE];
                // llngContentLength is the whole request length, headers included, while
                // lintBytesRead counts file bytes only, so progress stays below 100 until the
                // final report. Example: 9,800 file bytes in a 10,000-byte request report 98 after
                // the last packet, then 100 after the loop.
                llngContentLength = lobjRequest.ContentLength;
                longArray[0] = llngContentLength;

                while ((read = lobjFileStream.Read(buffer, 0, buffer.Length)) != 0)
                {

                    lintBytesRead += (int)read;
                    lobjRequestStream.Write(buffer, 0, read);
                    // The clamp keeps the sent count at or below the total, so the percentage
                    // never exceeds 100.
                    if (lintBytesRead > llngContentLength)
                    {
                        lintBytesRead = llngContentLength;
                    }

                    longArray[1] = lintBytesRead;

                    // Cancellation is checked after each packet. The file is closed and an
                    // exception is thrown; the general catch records its message in pstrResponse
                    // and rethrows it, unless the connection check fails.
                    if (pobjBackgroundWorker != null)
                    {
                        if (!pobjBackgroundWorker.CancellationPending)
                        {
                            if (pobjBackgroundWorker.WorkerReportsProgress)
                            {
                                pobjBackgroundWorker.ReportProgress(Convert.ToInt32(100L * lintBytesRead / llngContentLength), longArray);
                            }
                        }
                        else
                        {
                            if (lobjFileStream != null)
                            {
                                lobjFileStream.Close();
                                lobjFileStream = null;
                            }
                            throw new Exception("Operation Cancelled");
                        }
                    }
                }
                if ((pobjBackgroundWorker != null) && (!pobjBackgroundWorker.CancellationPending))
                {
                    if (pobjBackgroundWorker.WorkerReportsProgress)
                    {
                        pobjBackgroundWorker.ReportProgress(100, longArray);
                    }
                }

                lobjFileStream.Close();

                // do the net check before writing the last byte
                // check for net and write the last chunk
                if (lblnNetOn == true)
                {
                    // The trailer ends the multipart body, and closing the request stream
                    // completes the upload before the response is requested.
                    lobjRequestStream.Write(trailer, 0, trailer.Length);
                    lobjRequestStream.Close();
                }
                else
                {
                    throw new WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }
            }
            catch (WebException webEx)
            {
                if (webEx.Response != null)
                {
                    StreamReader objReader = new StreamReader(webEx.Response.GetResponseStream());
                    pstrResponse = objReader.ReadToEnd();
                }
                else
                {
                    pstrResponse = webEx.Status.ToString();
                }
                // After a failure the request URL is checked through wininet. If it is
                // unreachable, a WebException with message "Network Error" and status
                // NameResolutionFailure replaces the original; otherwise the original is rethrown.
                lblnNetOn = InternetCheckConnection(this.mstrRequestURL, 1, 0);

                if (!lblnNetOn)
                {
                    throw new WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }
                throw;
            }

            catch (Exception ex)
            {
                pstrResponse = ex.Message.ToString();

                lblnNetOn = InternetCheckConnection(this.mstrRequestURL, 1, 0);

                if (!lblnNetOn)
                {
                    throw new WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }
                throw;
            }
            finally
            {
                // Both streams are closed on every path, including after a cancellation that
                // already released the file.
                if (lobjFileStream != null)
                {
                    lobjFileStream.Close();
                }
                if (lobjRequestStream != null)
                {
                    lobjRequestStream.Flush();
                    lobjRequestStream.Close();
                }
            }

            try
            {

                // The response is requested only after the whole body has been sent; a successful
                // reply body becomes the return value.
                lobjResponse = (HttpWebResponse)lobjRequest.GetResponse();
                if (lobjRequest != null && lobjRequest.HaveResponse == true && lobjResponse != null)  // check the HaveResponse property is true or not
                {
                    using (var reader = new StreamReader(lobjResponse.GetResponseStream()))
                    {
                        lstrResult = reader.ReadToEnd();
                        reader.Close();
                    }
                }
            }
            catch (WebException webEx)
            {
                // Unlike the upload phase, a WebException here is rethrown without the connection
                // check; only other exceptions go through that check.
                if (webEx.Response != null)
                {
                    StreamReader objReader = new StreamReader(webEx.Response.GetResponseStream());
                    pstrResponse = objReader.ReadToEnd();
                }
                else
                {
                    pstrResponse = webEx.Status.ToString();
                }
                throw;
            }
            catch (Exception ex)
            {
                lblnNetOn = InternetCheckConnection(this.mstrRequestURL, 1, 0);

                if (!lblnNetOn)
                {
                    throw new WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }
                throw;
            }
            finally
            {

                // The response is closed so its connection can return to the pool; the nulled
                // references are not used again.
                if (lobjResponse != null)
                {
                    lobjResponse.Close();
                    lobjResponse = null;
                }
                lobjRequest = null;
            }
            return lstrResult;
        }

        /// <summary>
        /// Parses a "name=value;name=value" string into a new CookieContainer scoped to ServerURL
        /// and assigns it to the request, replacing any container set earlier. Each piece is split
        /// at its first '=': "a=1;user_link_id=X=Y" gives a="1" and user_link_id="X=Y". A piece
        /// without '=' or an invalid ServerURL throws inside the try; the error is swallowed, and
        /// the request keeps its previous container.
        /// </summary>
        private void SetCookie(HttpWebRequest pobjRequest, string pstrCookie)
        {
            try
            {
                CookieContainer lobjCookie = new CookieContainer();
                if (pstrCookie.Contains(";"))
                {
                    string[] arrArgs = pstrCookie.Split(';');
                    for (int intIndex = 0; intIndex <= arrArgs.Length - 1; intIndex++)
                    {
                        string lstrCookie = arrArgs[intIndex];
                        lobjCookie.Add(new Uri(this.ServerURL), new Cookie(lstrCookie.Substring(0, lstrCookie.IndexOf("=")), lstrCookie.Substring(lstrCookie.IndexOf("=") + 1)));
                    }
                }
                else
                {
                    lobjCookie.Add(new Uri(this.ServerURL), new Cookie(pstrCookie.Substring(0, pstrCookie.IndexOf("=")), pstrCookie.Substring(pstrCookie.IndexOf("=") + 1)));
                }
                pobjRequest.CookieContainer = lobjCookie;
            }
            catch (Exception ex) {
                // do nothing
            }
        }

        /// <summary>
        /// Returns the session cookie only for login and relogin transactions in requestData;
        /// otherwise, or when requestData is null, the result is empty. The Set-Cookie header is
        /// split on ';', and the first segment containing the session-id name is returned from that
        /// name onward: "x=1; &lt;name&gt;=abc; path=/" yields "&lt;name&gt;=abc". A missing header
        /// throws on Trim and is caught, giving an empty string.
        /// </summary>
        private string ReadCookie(HttpWebResponse pobjResponse)
        {
            try
            {
                string lstrCookie = string.Empty;

                if (requestData != null)
                {
                    if (requestData.transactionType == TransactionType.ETransLogin || requestData.transactionType == TransactionType.ETransReLogin)
                    {
                        string[] arrCookie = pobjResponse.Headers[COOKIE_HEADER].Trim().Split(';');

                        foreach (string lCookie in arrCookie)
                        {
                            if (lCookie.Contains("_felix_session_id="))
                            {
                                lstrCookie = lCookie.Substring(lCookie.IndexOf("_felix_session_id")).Trim();
                                break;
                            }
                        }
                    }
                }
                return lstrCookie;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This functions nullifies the SoldaFen object's ...
        /// ... requestData object & the object itself.
        /// The call to this function is embedded in 3 functions :
        /// 1] logon
        /// 2] silentlogon
        /// 3] postlogon
        /// These are the functions that use try{}catch{} & not try{}finally{}
        /// in which the objects need to be reset manually.
        /// </summary>
        public void nullifySoldaFenDataObject(SoldaFen pobjRequest)
        {
            // Clears requestData on the given instance, so later GetResponseQueue and ReadCookie
            // calls on it see no transaction data.
            pobjRequest.requestData = null;
            pobjRequest = null;
        }
        #endregion METHODS
    }
}
