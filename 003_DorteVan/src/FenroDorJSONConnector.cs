/*
 * Connects the client to a JSON web server: it builds request URLs and login payloads, sends them
 * through SoldaFenWrapper, and turns the JSON replies into DataSet and DataTable objects via
 * Newtonsoft's JSON-to-XML conversion. Data calls use the blocking GetResponse, while logins go
 * through GetResponseUsingQueue, so their results arrive later through events rather than as
 * return values. Session state lives in the static Constants.COOKIE and Constants.SESSION_ID:
 * Authenticate and ReAuthenticate clear them, and OnReLoggedIn restores them from a relogin reply,
 * saves them to the account configuration and restarts the push engine. ReAuthenticate must
 * subscribe OnReLoggedIn before it calls Authenticate, and a static 15-second lock timer shared by
 * all instances throttles repeated re-authentication.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Xml;
using FenroDorCommons.Interfaces;
using DorteVan.Properties;
using SeldaTra;
using Newtonsoft.Json;

namespace DorteVan
{
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        #region Public variables

        /// <summary>
        /// P/Invoke binding to the Windows Internet API connection check, taking a URL, a flag and
        /// a reserved value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll")]
        private extern static bool InternetCheckConnection(string url, int flag, int ReservedValue);

        public const string OUTPUT_TYPE_DATASET = "DATASET";
        public const string OUTPUT_TYPE_STRING = "STRING";
        public string errorMessage = string.Empty;
        /// <summary>
        /// Receives the error text from the out parameter of each blocking GetResponse call here;
        /// OnReLoggedIn also stores the raw relogin reply in it when that reply carries an
        /// error_code.
        /// </summary>
        public string serverError = string.Empty;
        #endregion

        #region Web service connectivity
        private const string GET_METHOD = "GET";
        private const string POST_METHOD = "POST";
        private const string PUT_METHOD = "PUT";
        private const string DELETE = "DELETE";
        private const string PROPFIND = "PROPFIND";
        private const string EMPTY_FOLDER_JSON = "{\"MS_RESPONSE\":{\"TRANSACTION_ID\":NULL,\"FOLDERS\":[]}}";
        private const string EMPTY_FILES_JSON = "{\"MS_RESPONSE\":{\"FILES\":[],\"TRANSACTION_ID\":NULL,\"TOTAL_COUNT\":0}}";      
        #endregion

        #region Variable declaration
        private string mstrServerURL;
        private string mstrCurrentID = string.Empty;
        private string mstrRelativeFolderPath = string.Empty;
        DataTable mdtFinalList;
        private string mstrLastFolderIDFromArray = string.Empty;
        private string mstrSearchText = string.Empty;
        public DateTime mdtEnd = new DateTime();
        /// <summary>
        /// Passed to each SoldaFenWrapper.GetInstance call here and set to false by the
        /// constructor.
        /// </summary>
        private bool mblnIsTimerRequest = false;
        public string FormName = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// Normalises the scheme so that every request goes over https, then records network
        /// availability both on this connector and on the static SoldaFenWrapper flags.
        /// </summary>
        public FenroDorJsonConnector(string pstrServerURL)
        {
            serverError = string.Empty;

            string URL = pstrServerURL;
            bool isHttp = true;

            if (!(URL.ToLower().StartsWith("http://")))
            {
                if (!(URL.ToLower().StartsWith("https://")))
                {
                    isHttp = false;
                }
            }
            else
            {
                isHttp = true;
                if (URL.ToLower().StartsWith("http://"))
                    URL = "https://" + URL.Substring("http://".Length);
            }
            if (isHttp == false)
                URL = "https://" + pstrServerURL;
            mstrServerURL = URL;
            mblnIsTimerRequest = false;

            // If the network query throws, the connector and the wrapper are both marked offline,
            // so later code sees no network and online mode switched off.
            try
            {
                mblnIsNetWorkConnected = NetworkInterface.GetIsNetworkAvailable();
                SoldaFenWrapper.mblnIsNetWorkConnected = NetworkInterface.GetIsNetworkAvailable();
                SoldaFenWrapper.mblnIsOnlineMode = true;
            }
            catch (Exception ex)
            {
                mblnIsNetWorkConnected = false;
                SoldaFenWrapper.mblnIsNetWorkConnected = false;
                SoldaFenWrapper.mblnIsOnlineMode = false;
            }
        }

        /// <summary>
        /// Sends a blocking POST with an empty body to the trimmed URL plus /api/post_login.json
        /// and returns the raw reply. Errors go to serverError through the out parameter, and an
        /// exception is logged and gives an empty string.
        /// </summary>
        public string GetServerResponseForAuthenticate(string pstrServerURL)
        {
            string response = string.Empty;
            string status = string.Empty;

            try
            {
                SoldaFenWrapper mobjRequest = new SoldaFenWrapper(false, pstrServerURL, (pstrServerURL.Trim() + "/api/post_login.json"));
                response = mobjRequest.GetResponse(POST_METHOD, string.Empty, out serverError,false);
                return response;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Helper.cs -  GetServerResponseForAuthenticate " + ex.Message, LoggingLevel.Error, null, true);
            }
            return response;
        }
        /// <summary>
        /// Raised with two flags: (true, false) once the retry counter reaches 3, (true, true) when
        /// no password is stored, and (false, false) when a relogin leaves no cookie.
        /// </summary>
        public static event ReAuthnticationFail _ReAuthnticationFail;
        /// <summary>
        /// Starts a queued login and does not return its result: status is never assigned, so the
        /// caller gets an empty string either way. The reply is handled through the queue; for
        /// relogins, ReAuthenticate has already subscribed OnReLoggedIn.
        /// </summary>
        public string Authenticate(string pstrRequestURL, string pstrUserName, string pstrPassword, string screenName, bool praiseInvalidSessionEvent, object requestObject, bool isRetry = false)
        {
            // The old cookie and session id are cleared before the request, so nothing sent in the
            // meantime carries a stale session.
            Constants.COOKIE = string.Empty;
            Constants.SESSION_ID = string.Empty;
            string jsonData = string.Empty;
            string status = string.Empty;
            try
            {
                // The password is sent as the Base64 of its UTF-8 bytes, and the payload is built
                // by plain string concatenation with no JSON escaping of the user name.
                jsonData = @"{""ms_request"":{""user"":{""api_key"":""OfficeChat"",""password"":""" + Convert.ToBase64String(Encoding.UTF8.GetBytes(pstrPassword)) + @""",""current_version"":""" + Constants.APPLICATION_VERSION + @""",""client_id"":""windows"",""device_id"":""" + Constants.SYNC_COMPUTER_UNIQUE_ID + @""",""username"":""" + pstrUserName + @"""}}}";

                SoldaFenWrapper mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                mobjRequest.userID = pstrUserName;
                mobjRequest.password = pstrPassword;
                mobjRequest.mstrFormName = this.FormName;
                TransactionType Transaction = TransactionType.ETransLogin;
                // Only the exact, case-sensitive screen name "ReLogin" selects the relogin
                // transaction; a null screenName throws here and ends in the catch that returns an
                // empty string.
                if (screenName.Equals("ReLogin"))
                {
                    Transaction = TransactionType.ETransReLogin;
                }
                mobjRequest.updateUI = praiseInvalidSessionEvent;
                if (requestObject != null)
                {
                    // The request that failed is attached here, so that OnReLoggedIn can later
                    // tell which request set off the relogin.
                    mobjRequest.associateObject = requestObject;
                }
                mobjRequest.GetResponseUsingQueue(POST_METHOD, jsonData, serverError, Transaction,isRetry);
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
            return status;
        }

        /// <summary>
        /// Same payload shape as Authenticate, but with an empty user name and password, the
        /// ETransGoogleLogin transaction, and isRetry always true; the isRetry parameter is
        /// ignored.
        /// </summary>
        public string AuthenticateUsingCookie(string pstrRequestURL, bool isRetry = false)
        {
            string jsonData = string.Empty;
            string status = string.Empty;
            try
            {
                jsonData = @"{""ms_request"":{""user"":{""api_key"":""OfficeChat"",""password"":""" + string.Empty + @""",""current_version"":""" + Constants.APPLICATION_VERSION + @""",""client_id"":""windows"",""device_id"":""" + Constants.SYNC_COMPUTER_UNIQUE_ID + @""",""username"":""" + string.Empty + @"""}}}";

                SoldaFenWrapper mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                mobjRequest.mstrFormName = this.FormName;
                TransactionType Transaction = TransactionType.ETransGoogleLogin;
                mobjRequest.GetResponseUsingQueue(POST_METHOD, jsonData, serverError, Transaction, true);
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
            return status;
        }
        /// <summary>
        /// Returns the table chosen by GetDataFromJSON. It gives null both when the JSON converts
        /// to nothing and when parsing throws.
        /// </summary>
        public DataTable GetLoginDetails(string pstrUserJSON)
        {
            DataTable dt = new DataTable();
            try
            {
                dt = GetDataFromJSON(pstrUserJSON);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("JSONConnector.cs -  GetLoginDetails " + ex.Message, LoggingLevel.Error, null, true);
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Static, so a single throttle window covers every connector instance in the process.
        /// </summary>
        private static System.Timers.Timer LockTimer;

        /// <summary>
        /// True while a lock window is running. An exception while reading the timer drops it, and
        /// the method reports false.
        /// </summary>
        private bool CheckLockTimer()
        {
            try
            {
                if (LockTimer != null && LockTimer.Enabled)
                {
                    SeldaTra.Helper.WriteToLogFile("ReAuthenticate. LockTimer = True", LoggingLevel.Info);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LockTimer = null;
                SeldaTra.Helper.WriteToLogFile("ReAuthenticate CheckLockTimer = " + ex.Message, LoggingLevel.Error);
            }
            SeldaTra.Helper.WriteToLogFile("ReAuthenticate LockTimer = false", LoggingLevel.Info);
            return false;
        }

        /// <summary>
        /// Opens a new 15-second window, stopping any earlier timer first. Removing the handler
        /// before adding it keeps a single Elapsed subscription.
        /// </summary>
        private void RunLockTimer()
        {
            try
            {
                SeldaTra.Helper.WriteToLogFile("ReAuthenticate()Inside = RunLockTimer", LoggingLevel.Info);

                if (LockTimer != null)
                {
                    LockTimer.Enabled = false;
                    LockTimer.Stop();
                }

                LockTimer = new System.Timers.Timer();
                LockTimer.Enabled = true;
                LockTimer.Interval = 15000;
                LockTimer.Elapsed -= new System.Timers.ElapsedEventHandler(DisposeLockTimerEvent);
                LockTimer.Elapsed += new System.Timers.ElapsedEventHandler(DisposeLockTimerEvent);
                LockTimer.Start();
            }
            catch (Exception ex)
            {
                LockTimer = null;
                SeldaTra.Helper.WriteToLogFile("ReAuthenticate() RunLockTimer = " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Ends the window at its first tick. After Stop, Enabled is false, so CheckLockTimer lets
        /// the next ReAuthenticate through; the field keeps the disposed timer until the next
        /// RunLockTimer replaces it.
        /// </summary>
        private void DisposeLockTimerEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (LockTimer != null)
                {
                    SeldaTra.Helper.WriteToLogFile("ReAuthenticate() OnLockTimerEvent = Stop Lock Method Timer", LoggingLevel.Info);
                    LockTimer.Enabled = false;
                    LockTimer.Stop();
                    LockTimer.Dispose();
                }
            }
            catch (Exception ex)
            {
                LockTimer = null;
                SeldaTra.Helper.WriteToLogFile("ReAuthenticate() RunLockTimer = " + ex.Message, LoggingLevel.Error);
            }
        }
        
        /// <summary>
        /// Throttled relogin: within 15 seconds of the last attempt a call only logs. Otherwise it
        /// clears the session, counts the attempt and relogs with the stored account details.
        /// </summary>
        public void ReAuthenticate(SoldaFen requestObject = null, bool raiseInvalidSessionEvent = false)
        {
            if (!CheckLockTimer())
            {
                RunLockTimer();

                Helper.WriteToLogFile("Inside ReAuthenticate()----1::", LoggingLevel.Error);
                SocketEngineStatus.SetStatus(false, true);
                Constants.COOKIE = string.Empty;
                Constants.SESSION_ID = string.Empty;
                // The counter is set to 1 after a successful relogin, so the attempts after that
                // make it 2, then 3. At 3 the fail event is raised and the counter returns to 0,
                // and the login is still tried.
                loginRequestRetryCounter++;

                if (loginRequestRetryCounter >= 3)
                {
                    SeldaTra.Helper.WriteToLogFile("Inside ReAuthenticate() loginRequestRetryCounter >= 4----", LoggingLevel.Error);
                    loginRequestRetryCounter = 0;
                    if (_ReAuthnticationFail != null)
                        _ReAuthnticationFail(true,false); 
                }

                try
                {
                    AccountConfiguration objConfig = new AccountConfiguration(false);
                    if (objConfig != null)
                    {
                        AccountDocument objDoc = objConfig.GetDocumentDetails();
                        if (objDoc != null)
                        {
                            // An authentication key containing GoogleAPI cannot be replayed from
                            // stored credentials, so only the invalid Google session event is
                            // raised.
                            if (objDoc.pstrAuthenticationKey.Contains("GoogleAPI"))
                            {
                                Helper.WriteToLogFile("Inside ReAuthenticate() Calling  RaiseInvalidGoogleSessionEvent----", LoggingLevel.Info);
                                InvalidSessionHandler.RaiseInvalidGoogleSessionEvent();
                            }
                            else
                            {
                                Helper.WriteToLogFile("Inside ReAuthenticate() Calling  Authenticate----", LoggingLevel.Info);
                                if (!string.IsNullOrEmpty(objDoc.pstrPassword))
                                {
                                    // Subscribing before Authenticate means the handler is
                                    // attached before the queued reply can arrive. OnReLoggedIn
                                    // removes itself, so each subscription handles a single reply.
                                    ReLoginResponseEvent += OnReLoggedIn;
                                    Authenticate(objDoc.pstrURL + "/api/login.json", objDoc.pstrUserID, objDoc.pstrPassword, "ReLogin", raiseInvalidSessionEvent, requestObject);
                                }
                                else
                                {
                                    // With no stored password there is nothing to resend, so the
                                    // failure is raised with both flags true.
                                    if (_ReAuthnticationFail != null)
                                        _ReAuthnticationFail(true, true);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("ReAuthenticate--- Ex_::" + ex.Message, LoggingLevel.Error, null, true);
                }
            }
            else
            {
                SeldaTra.Helper.WriteToLogFile("########## ReAuthenticate--- Timer Running", LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Expects sender to be a SoldaFen. The cookie is read from Constants.COOKIE at entry,
        /// so it must already be set when this event is raised.
        /// </summary>
        public void OnReLoggedIn(object sender)
        {
            Helper.WriteToLogFile("Inside OnReLoggedIn() new cookie----::", LoggingLevel.Error);
            SoldaFen mobjRequest = (SoldaFen)sender;
            mobjRequest.mobjConnector.ReLoginResponseEvent -= OnReLoggedIn;

            // Read before any parsing, so whatever the login transport stored in Constants.COOKIE
            // is what gets saved and split.
            string cookie = Constants.COOKIE;
            bool updateUI = mobjRequest.requestData.updateUI;
            SoldaFen associateObject = null;
            DataSet ds = null;
            if (mobjRequest.requestData.strResponse.Trim().ToLower() != "Login Failed".ToLower())
            {
                try
                {
                    ds = mobjRequest.mobjConnector.GetDataSetFromJSON(mobjRequest.requestData.strResponse);
                    // An error table without an error_code column does not end the method;
                    // processing goes on as if no error table were present.
                    if (ds != null && ds.Tables.Contains("error"))
                    {
                        DataTable dtError = ds.Tables["error"];
                        string errorCode = string.Empty;
                        if (dtError.Columns.Contains("error_code"))
                        {
                            try
                            {
                                if (dtError.Rows.Count > 0)
                                {
                                    errorCode = dtError.Rows[0]["error_code"].ToString();
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("Inside OnReLoggedIn() error ", LoggingLevel.Info);
                            }                        
                            serverError = mobjRequest.requestData.strResponse;
                            mobjRequest.nullifySoldaFenDataObject(mobjRequest);
                            // This path returns early, after clearing the request object, without
                            // raising _ReAuthnticationFail or restarting the push engine.
                            InvalidSessionHandler.RaiseInvalidUsernamePasswordEvent();
                            GoogleAnalyticsLogger.LogEvent("Account Management", "Auto Login", "Failed : " + errorCode);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("Inside OnReLoggedIn() error -- 1 - Ex_" + ex.Message, LoggingLevel.Info);
                }

                if (mobjRequest.requestData.associateObject != null)
                {
                    associateObject = (SoldaFen)mobjRequest.requestData.associateObject;
                }
            }
            else
            {
                Constants.COOKIE = string.Empty;
                Constants.SESSION_ID = string.Empty;
                cookie = string.Empty;
            }
            if (cookie != string.Empty)
            {

                // Without a user table an empty table is used, whose missing columns leave both
                // push URLs empty.
                DataTable dtUser = new DataTable();
                if (ds != null && ds.Tables.Contains("user"))
                    dtUser = ds.Tables["user"];
                string strPublicPushChannelURL = string.Empty;
                string strClientID = string.Empty;
                string lastSuccessPushURL = string.Empty;


                if (dtUser.Columns.Contains("push_url"))
                {
                    strPublicPushChannelURL = dtUser.Rows[0]["push_url"].ToString();
                }
                if (dtUser.Columns.Contains("push_secondary_url"))
                {
                    lastSuccessPushURL = dtUser.Rows[0]["push_secondary_url"].ToString();
                }
                Helper.WriteToLogFile("Inside ReAuthenticate---new cookie::", LoggingLevel.Info);
                Constants.COOKIE = cookie;
                // The session id is the text after the first '=' and before any second one: for
                // example "sid=abc123" gives "abc123".
                Constants.SESSION_ID = cookie.Split('=')[1];
                Constants.LAST_LOGIN_REQUEST_TIME = DateTime.Now;

                AccountConfiguration objConfig = new AccountConfiguration(false);
                AccountDocument objDoc = objConfig.GetDocumentDetails();
                if (objDoc != null)
                {
                    // Every field read from the stored account is passed back unchanged, together
                    // with the new cookie, the session id and the push URLs from the reply.
                    objConfig.Add(objDoc.pstrName, objDoc.pstrURL, objDoc.pstrUserID, objDoc.pstrPassword, objDoc.pstrDomain, objDoc.pstrAuthenticationKey, objDoc.pintRank, objDoc.pblnStatus, objDoc.pblnisAD, objDoc.pblnIsInviteSetting, objDoc.pblnemployeeInvitFlag, objDoc.pblnemployeeModeratorFlag, Constants.COOKIE, objDoc.pblnisFenroDorite, objDoc.puserPhoto, objDoc.pUserName, objDoc.pUserPrimaryID, Constants.SESSION_ID, strPublicPushChannelURL, objDoc.EmailID, objDoc.userType, objDoc.domain_email_name, objDoc.domain_plan, objDoc.domainenable_sync, objDoc.has_default_photo, objDoc.userenable_sync, lastSuccessPushURL, objDoc.lastSuccessPushURL, objDoc.ISPremiumAccount, objDoc.pstrUsersDomainURLS, objDoc.domain_setting_delete_chat, objDoc.domain_setting_delete_team, objDoc.domain_enable_messages, objDoc.domain_enable_poll, objDoc.domain_enable_question, objDoc.enable_status_update, objDoc.profile_label_singular, objDoc.profile_label_plural, objDoc.msg_settings, objDoc.huddle_enabled, objDoc.storage_location, objDoc.user_logged_into_box, objDoc.user_date_format, objDoc.user_time_format, objDoc.DomainStarttrial, objDoc.DomainEndtrial);
                }
                startPushChannelAfterReAuthenticate();
                // Resets the counter to 1, so two more failed relogins are allowed before the
                // counter reaches 3 again.
                loginRequestRetryCounter = 1;

                // If the request that set off the relogin was a conversations query, the inbox tab
                // is told so that it can reissue it.
                if (associateObject != null && associateObject.RequestURL.Contains("/api/conversations.json"))
                {
                    InvalidSessionHandler.RaiseInvalidSessionEventInboxTab();
                }
            }
            else
            {
                if (_ReAuthnticationFail != null)
                    _ReAuthnticationFail(false, false);
            }
            // Both the success and failure paths end here, clearing the data of the request
            // object.
            mobjRequest.nullifySoldaFenDataObject(mobjRequest);
        }

        void startPushChannelAfterReAuthenticate()
        {
            SeldaTra.Helper.WriteToLogFile("Inside ReAuthenticate---raising startPushChannelAfterReAuthenticate::", LoggingLevel.Error);

            InvalidSessionHandler.RestartPushEngine();
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// API to return DataTable object from a JSON string
        /// </summary>
        /// <param name="pstrJSON">JSON string response from server</param>
        /// <returns>Data will be returned in the form of DataTable</returns>
        public DataTable GetDataFromJSON(string pstrJSON)
        {
            // Uses no root element name, so the JSON must supply its own single root property.
            return GetDataFromJSON(pstrJSON, string.Empty);
        }

        /// <summary>
        /// Converts JSON to XML, reads it into a DataSet and returns the second inferred table if
        /// there is one, else the first, else null. For {"ms_response":{"users":[…]}} ReadXml
        /// infers ms_response then users, so users is returned.
        /// </summary>
        public static DataTable GetDataFromJSON(string pstrJSON, string pstrRootElement)
        {
            DataTable dtFinalData = null;
            DataSet ds = new DataSet();

            XmlDocument xdoc = FenroDorJsonConnector.GetXMLFromJSON(pstrJSON, pstrRootElement);
            // GetXMLFromJSON gives null for empty markers, zero totals and parse failures; each of
            // these returns null here.
            if (xdoc == null)
                return dtFinalData;
            ds.ReadXml(FenroDorJsonConnector.GetXmlString(xdoc));
            if (ds.Tables.Count > 1)
            {
                dtFinalData = ds.Tables[1];
            }
            else if (ds.Tables.Count > 0)
            {
                dtFinalData = ds.Tables[0];
            }
            return dtFinalData;
        }

        public DataSet GetDataSetFromJSON(string pstrJSON)
        {
            return GetDataSetFromJSON(pstrJSON, string.Empty);
        }

        /// <summary>
        /// Same conversion as GetDataFromJSON, but returns every inferred table. An empty DataSet
        /// stands for a reply that converts to nothing.
        /// </summary>
        public static DataSet GetDataSetFromJSON(string pstrJSON, string pstrRootElement)
        {
            DataSet ds = new DataSet();

            XmlDocument xdoc = FenroDorJsonConnector.GetXMLFromJSON(pstrJSON, pstrRootElement);
            if (xdoc == null)
                return ds;
            ds.ReadXml(FenroDorJsonConnector.GetXmlString(xdoc));
            return ds;
        }

        public XmlDocument GetXMLFromJSON(string pstrJSON)
        {
            return GetXMLFromJSON(pstrJSON, string.Empty);
        }

        /// <summary>
        /// Converts JSON to an XmlDocument with Newtonsoft, or gives null when the reply means "no
        /// data" or cannot be parsed. The DataSet here is used only to check for an empty total.
        /// </summary>
        public static XmlDocument GetXMLFromJSON(string pstrJSON, string pstrRootElement)
        {
            XmlDocument xdoc = new XmlDocument();
            DataSet ds = new DataSet();
            DataTable dtDetail = null;

            try
            {
                //check if response content is empty
                if (pstrJSON.Trim().ToUpper() == FenroDorJsonConnector.EMPTY_FOLDER_JSON.Replace("\\", "") || pstrJSON.ToUpper() == "OK" || (pstrJSON.ToUpper() == "Error".ToUpper()))
                    return null;
                xdoc = JsonConvert.DeserializeXmlNode(pstrJSON, pstrRootElement);
                if (xdoc == null)
                    return null;
                ds.ReadXml(GetXmlString(xdoc));
                // Only one shape is tested: a single inferred table, found by name
                // case-insensitively. For example {"ms_response":{"total_count":0}} gives one
                // ms_response row with total_count "0", so null is returned.
                if (ds != null && ds.Tables.Count == 1)
                {
                    dtDetail = ds.Tables["ms_response"];
                    if (dtDetail != null && dtDetail.Rows.Count > 0 && dtDetail.Columns.Contains("total_count") && dtDetail.Rows[0]["total_count"].ToString().Trim() == "0")
                        return null;
                }
                return xdoc;
            }
            catch (Exception ex)
            {
                // The whole input JSON is written to the log along with the message.
                SeldaTra.Helper.WriteToLogFile("GetXMLFromJSON - ex__" + ex.Message + "::" + pstrJSON, LoggingLevel.Error, null, true);
                return null;
            }
            
        }

        /// <summary>
        /// Serialises the document, indented, into a string and wraps it in a new reader. A reader
        /// can be read only once, which is why each ReadXml call gets its own.
        /// </summary>
        public static StringReader GetXmlString(XmlDocument xmlDoc)
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            xw.Formatting = System.Xml.Formatting.Indented;
            xmlDoc.WriteTo(xw);
            StringReader sr = new StringReader(sw.ToString());
            return sr;
        }

        /// <summary>
        /// Picks the members endpoint from subType: G groups, D departments, O opportunities, U and
        /// NA projects, and ADHOC or any other value conversations. It then issues a blocking GET.
        /// </summary>
        public string GetMembersData(string conversationID, string type, string subType)
        {
            string strPostURL = mstrServerURL;
            SoldaFenWrapper mobjRequest;
            switch (subType)
            {
                case "G":
                    strPostURL += string.Format("/api/groups/{0}/members.json", conversationID);
                    break;
                case "D":
                    strPostURL += string.Format("/api/departments/members.json?department_id={0}", conversationID);
                    break;
                case "O":
                    strPostURL += string.Format("/api/opportunities/members.json?opportunity_id={0}", conversationID);
                    break;
                case "U":
                case "NA":
                    strPostURL += string.Format("/api/projects/{0}/members.json", conversationID);
                    break;
                case "ADHOC":
                    strPostURL += string.Format("/api/conversations/{0}/members.json", conversationID);
                    break;
                default:
                    strPostURL += string.Format("/api/conversations/{0}/members.json", conversationID);
                    break;
            }
            mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strPostURL);
            return mobjRequest.GetResponse(GET_METHOD, string.Empty, out serverError, false);
        }

        /// <summary>
        /// POSTs chatID as the raw request body to /api/chats.json and returns the reply text.
        /// </summary>
        public string GetConversationData(string chatID)
        {
            string strPostURL = mstrServerURL + "/api/chats.json";
            SoldaFenWrapper mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strPostURL);
            return mobjRequest.GetResponse(POST_METHOD, chatID, out serverError ,false);
        }

        /// <summary>
        /// The server limit is sent negative. With offSet 20 and no createdAt it is -20; with
        /// createdAt it is -40, together with created_at and show_curr=N.
        /// </summary>
        public string GetConversationMessages(string conversationID,int offSet, string createdAt)
        {
            // Both comparisons test the empty string; a null createdAt takes the else branch.
            if (createdAt == string.Empty || createdAt == "")
            {
                offSet *= -1;
            }
            else
            {
                offSet *= -2;
            }

            string strPostURL = mstrServerURL + string.Format("/api/chats/get_history.json?conversation_id={0}&limit={1}", conversationID, offSet.ToString());
            if (createdAt != string.Empty)
            {
                strPostURL += string.Format("&created_at={0}&show_curr=N", createdAt);
            }
            SoldaFenWrapper mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strPostURL);
            return mobjRequest.GetResponse(GET_METHOD, string.Empty, out serverError, false);
        }

        #endregion
    }
}
