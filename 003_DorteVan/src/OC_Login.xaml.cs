/*
 * Runs the sign-in panel. It checks the typed email and password, picks the server URL to
 * authenticate against, and starts the network login off the UI thread. When the server answers,
 * it turns the JSON response into stored account data, configuration and session state. A login
 * click passes through CheckTest, ForceUpdate and CheckAldap, then StartLogin runs asynchronously
 * against either the default domain URL or strdomainURL. OnLoggedIn moves back to the main frame's
 * dispatcher and goes through ReDirect, CheckMultiDomain, ConfigrationSettings and
 * RetriveUserData, which fill the shared fields and then copy them into Constants, CurrentSite and
 * the accounts file in a fixed order. A separate path looks up an email's domains when focus
 * changes, and the Google sign-in uses a cookie login that feeds the same result handling.
 */
namespace DorteVan
{
    using SeldaTra;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for OC_Login.xaml
    /// </summary>
    public partial class OC_Login : UserControl
    {
        #region Global Variables
        /// <summary>
        /// Parent login container. Nearly every method reaches the main window, resource bundle and
        /// main frame through its uC_LoginScreen member, so it must be assigned before any handler
        /// or login callback runs. btnSignUp_Click is the only handler that tests it for null.
        /// </summary>
        public OC_UC_Login oC_UC_Login;
        /// <summary>
        /// Domain URL the next login targets. When it is empty, btnLogin_Click logs in against
        /// Constants.OC_DEFAULT_DOMAINURL. It is set by typing in the domain box, by a checked
        /// domain radio button, by ReDirect and by the domain lookup. ClearDomianUrls and ClearData
        /// empty it.
        /// </summary>
        public string strdomainURL = string.Empty;
        /// <summary>
        /// Resource bundle read for the localized product title in btnGoogleLogin_Click; other
        /// methods read the bundle through uC_LoginScreen instead.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// To specify wether has default photo or not
        /// </summary>
        private string has_default_photo = "false";

        /// <summary>
        /// To store users profile photo
        /// </summary>
        private string strUserImgSourceFile = string.Empty;

        /// <summary>
        /// To store user name
        /// </summary>
        private string strUserName = string.Empty;

        /// <summary>
        /// To store email id
        /// </summary>
        private string emailid = string.Empty;

        /// <summary>
        /// To store user type
        /// </summary>
        private string strUserType = string.Empty;

        /// <summary>
        /// To store Push URL
        /// </summary>
        private string strpush_url = string.Empty;

        /// <summary>
        /// To store secondary Push URL
        /// </summary>
        private string secondaryPushUrl = string.Empty;

        /// <summary>
        /// To store session ID
        /// </summary>
        private string strSessionID = string.Empty;

        /// <summary>
        /// To store Cookies
        /// </summary>
        private string lstrCookies = Constants.COOKIE;

        /// <summary>
        /// Set only by CheckPremium when the response carries has_premium_account. Otherwise it
        /// keeps whatever value an earlier login left, and StoreDataInConfigFile writes it into the
        /// account record either way.
        /// </summary>
        private bool ISPremiumAccount;
        /// <summary>
        /// Passed as it stands into the account record and into CurrentSite.userenable_sync.
        /// </summary>
        private string puserenable_sync = "N";
        /// <summary>
        /// Starts as "true" and is overwritten only when the response has a push_secondary_feed
        /// column. A response without that column therefore keeps the earlier value, and
        /// Checkpush_secondary_feed acts on it.
        /// </summary>
        private string push_secondary_feed = "true";
        /// <summary>
        /// These flags and the domain strings below are filled by getDomainInformation through out
        /// parameters in StoreDataInConfigFile. SetDataToMainFramControl and the account record
        /// then read them.
        /// </summary>
        private bool pblnemployeeModeratorFlag;
        private bool blnisAdDomain;
        private bool blnDomainPreferences;
        private bool pblnemployeeInvitationFlag;
        private bool huddle_enabled;
        /// <summary>
        /// URL, login id and password of the current login, set by RetriveUserData from the
        /// response and the request data.
        /// </summary>
        private string purl;
        private string pusername;
        private string ppassword;
        private string strUserID;
        /// <summary>
        /// Read from the response by CheckFirstTimeLogin. FirstTimeLoginFlow calls ToUpper on it,
        /// so it has to be assigned before that step runs.
        /// </summary>
        private string is_first_login;
        private bool requestSended;
        /// <summary>
        /// Filled from the msg_settings column of the configurations table in ConfigrationSettings,
        /// then copied to CurrentSite and the account record.
        /// </summary>
        private bool pmsg_settings;
        /// <summary>
        /// Becomes true after a login opens the change-password dialog. A later normal login in the
        /// same control instance then opens the chat tab.
        /// </summary>
        private bool firstTime;
        private string pdomain_email_name = string.Empty;
        private string pdomainID = string.Empty;
        private string pdomain_plan = string.Empty;
        private string pdomain_app_type = string.Empty;
        private string pdomainenable_sync = string.Empty;
        private string pdomain_setting_delete_chat = string.Empty;
        private string pdomain_setting_delete_team = string.Empty;
        private string pstorage_location = string.Empty;
        private string puser_logged_into_box = string.Empty;
        private string puser_date_format = string.Empty;
        private string puser_time_format = string.Empty;
        private string pDomainStarttrial = string.Empty;
        private string pDomainEndtrial = string.Empty;
        private bool pdomain_enable_message = true;
        private bool pdomain_enable_poll = true;
        private bool pdomain_enable_question = true;
        private bool penable_status_update = true;
        private string pprofile_label_singular = string.Empty;
        private string pprofile_label_plural = string.Empty;
        /// <summary>
        /// Comma-joined list of the domain URLs shown as radio buttons, built by
        /// AddToAllDomainString and stored in the account record.
        /// </summary>
        private string allDomains = string.Empty;
        #endregion

        /// <summary>
        /// Raised by RetriveDate with true and the raw JSON after user data is processed. It is
        /// raised with false when the user table is empty or its first cell reads "Login Failed".
        /// </summary>
        public event LoginEventHandler LoginEvent;
        /// <summary>
        /// Used with BeginInvoke so StartLogin runs off the UI thread; results arrive only through
        /// the connector's response event.
        /// </summary>
        public delegate void AuthenticateDelegate(string url, string username, string password);
        public delegate void GoogleAuthenticate(string url);
        public delegate void LoginEventHandler(bool result, string responce);

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public OC_Login()
        {
            InitializeComponent();
        }
        #endregion

        #region Events
        /// <summary>
        ///  To show signup user control
        /// </summary> 
        /// <param name="sender">Object parameter</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnSignUp_Click(object sender, RoutedEventArgs e)
        {
            // Sign-up is shown only when the parent container has been assigned.
            if (oC_UC_Login != null)
            {
                oC_UC_Login.ShowSignUp();
            }
        }


        /// <summary>
        /// To handle login button click
        /// </summary>
        /// <param name="sender">Object parameter</param>
        /// <param name="e">RoutedEventArgs</param>
        public void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Each of CheckTest, ForceUpdate and CheckAldap returns true when it has handled the
            // click itself: an environment switch, an upgrade start, or the branch for ids without
            // '@'. A normal login starts only when all three return false.
            if (!CheckTest())
            {
                if (!ForceUpdate())
                {
                    if (!CheckAldap())
                    {

                        // An empty target means the default domain URL is used. Otherwise the
                        // login goes to the domain chosen from the list, the box or a redirect.
                        if (strdomainURL == string.Empty)
                            Login_WithOutDomainURL();
                        else
                            Login_WithDomainURL();
                    }
                }
            }

        }
        #endregion

        #region Methods

        /// <summary>
        /// To Decide wether user is test user or not
        /// </summary>
        private bool CheckTest()
        {
            // Both fields are upper-cased before comparing, so "qa"/"Qa" matches as well. A match
            // only changes Constants.OC_DEFAULT_DOMAINURL, which later default-URL logins and
            // domain lookups use, and returning true keeps btnLogin_Click from logging in.
            if (txtboxEmailId.Text.ToUpper() == "QA" && txtboxPassword.Password.ToUpper() == "QA")
            {
                Constants.OC_DEFAULT_DOMAINURL = "https://qa.example";
                return true;
            }
            else if (txtboxEmailId.Text.ToUpper() == "STAGING" && txtboxPassword.Password.ToUpper() == "STAGING")
            {
                Constants.OC_DEFAULT_DOMAINURL = "https://staging.example";
                return true;
            }
            else if (txtboxEmailId.Text.ToUpper() == "PRODUCTION" && txtboxPassword.Password.ToUpper() == "PRODUCTION")
            {
                Constants.OC_DEFAULT_DOMAINURL = "https://production.example";
                return true;
            }
            // Any other credentials fall through to the normal login checks.
            return false;
        }


        /// <summary>
        /// To ecide wether user is ALDAP user or not
        /// </summary>
        private bool CheckAldap()
        {
            // Any identifier without '@' is handled here as a login that needs an explicit domain
            // URL. The first call only shows the domain box and focuses it. Once the box is
            // visible, the typed URL is checked and used to log in. The method returns true for
            // every such id, even when it only shows an error message, so btnLogin_Click never
            // falls back to the default URL for them. An exception makes it return false.
            try
            {
                if (IsAldapId(txtboxEmailId.Text.Trim()))
                {
                    //show the domain url test box
                    if (griddomainURL.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (txtboxDomainURL.Text.Length > 0)
                        {                                                     
                            // The text must split into more than two dot-separated parts: three
                            // parts such as "x.y.z" pass, while two parts such as "y.z" show the
                            // error. Nothing else about the URL is checked.
                            string[] domainURL = txtboxDomainURL.Text.Split('.');
                            if (domainURL.Length > 2)
                            {
                                strdomainURL = txtboxDomainURL.Text;
                                // strdomainURL is set first because the parameterless
                                // Login_WithDomainURL passes that field, not the textbox, to the
                                // login.
                                Login_WithDomainURL();
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage("Please enter a valid domain URL.", "Unable To Connect", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                            }
                        }
                        else
                            ConnectorHelper.ShowMessage("Please enter valid Domain URL.", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    }
                    else
                    {
                        griddomainURL.Visibility = System.Windows.Visibility.Visible;
                        txtAdvance.Visibility = System.Windows.Visibility.Collapsed;
                        txtboxDomainURL.Focus();
                    }


                    return true;
                }                   
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login CheckAldap" + ex.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// To decide wether user is aldap user or not
        /// </summary>
        /// <param name="emailID"></param>
        /// <returns></returns>
        private bool IsAldapId(string emailID)
        {
            // True only when the text has no '@', so an empty string also counts as true. A null
            // argument throws inside the try block, is logged, and gives false.
            try
            {
                if (!emailID.Contains("@"))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login IsAldapId" + ex.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// To login user without domain url
        /// </summary>
        private void Login_WithOutDomainURL()
        {
            // Credentials_IsEmpty shows its own message, so nothing else happens on empty input.
            // The form is blocked before the asynchronous call. OnLoggedIn or Network unblocks it
            // later, and the catch here unblocks it if the start itself fails.
            try
            {
                if (!Credentials_IsEmpty())
                {
                    BlockUI();
                    // The connector's retry counter is set back to 1 before every fresh login
                    // request.
                    FenroDorJsonConnector.loginRequestRetryCounter = 1;
                    AuthenticateDelegate authenticateHandler = new AuthenticateDelegate(StartLogin);
                    // StartLogin runs on a thread-pool thread with no completion callback. The
                    // email is trimmed, but the password is sent exactly as typed.
                    authenticateHandler.BeginInvoke(Constants.OC_DEFAULT_DOMAINURL, txtboxEmailId.Text.Trim(), txtboxPassword.Password, null, null);
                }
            }
            catch (Exception ex)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_Login Login_WithOutDomainURL" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// To login user with Domain URL
        /// </summary>
        private void Login_WithDomainURL()
        {
            // Also reached from OnLoggedIn and OnGoogleAuthLoggedIn after a redirect. The
            // credentials always come from the textboxes, not from the response.
            try
            {
                if (!Credentials_IsEmpty())
                {
                    BlockUI();
                    Login_WithDomainURL(strdomainURL, txtboxEmailId.Text.Trim(), txtboxPassword.Password);
                }
            }
            catch (Exception ex)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_Login Login_WithOutDomainURL" + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// Login with domain Url
        /// </summary>
        /// <param name="strdomainURL"></param>
        /// <param name="emailId"></param>
        /// <param name="password"></param>
        public void Login_WithDomainURL(string strdomainURL, string emailId, string password)
        {
            // The parameter hides the field, so this.strdomainURL is needed to store the target.
            // The values are written back into the textboxes so that a later redirect or domain
            // change logs in with the same credentials. Unlike the parameterless overload, this
            // one neither checks for empty credentials nor blocks the form.
            this.strdomainURL = strdomainURL;
            txtboxEmailId.Text = emailId.Trim();
            txtboxPassword.Password = password;
            FenroDorJsonConnector.loginRequestRetryCounter = 1;
            AuthenticateDelegate authenticateHandler = new AuthenticateDelegate(StartLogin);
            authenticateHandler.BeginInvoke(strdomainURL, emailId, password, null, null);
        }


        /// <summary>
        /// To handle Invalid Session ID
        /// </summary>
        internal void InvalidSessionID()
        {
            // Re-authenticates from the stored account document after a session is reported
            // invalid. If the stored authentication key contains "GoogleAPI", the Google
            // invalid-session event is raised instead. Otherwise StartLogin is started with the
            // stored URL, user id and password, and its answer goes through OnLoggedIn like a
            // manual login. The form is not blocked on this path.
            try
            {
                AccountConfiguration accounts = new AccountConfiguration(false);
                if (accounts != null)
                {
                    AccountDocument oAccount = accounts.GetDocumentDetails();
                    if (oAccount != null)
                    {
                        if (oAccount.pstrAuthenticationKey.Contains("GoogleAPI"))
                        {
                            Helper.WriteToLogFile("Inside OC_Login mobjMainFrameControl__invalidSessionReceivedonPush() Calling  RaiseInvalidGoogleSessionEvent----", LoggingLevel.Error, null, false);
                            InvalidSessionHandler.RaiseInvalidGoogleSessionEvent();
                        }
                        else
                        {
                            Helper.WriteToLogFile("Inside OC_Login mobjMainFrameControl__invalidSessionReceivedonPush() Calling  Authenticate----", LoggingLevel.Error, null, false);
                            AuthenticateDelegate authenticateHandler = new AuthenticateDelegate(StartLogin);
                            authenticateHandler.BeginInvoke(oAccount.pstrURL, oAccount.pstrUserID, oAccount.pstrPassword, null, null);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login mobjMainFrameControl__invalidSessionReceivedonPush" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Runs on the background thread. When Network reports no interface, no request is made and
        /// Network posts the message itself. OnLoggedIn is attached before Authenticate is called,
        /// so a response raised during the call is still delivered. The endpoint is the domain URL
        /// with "/api/login.json" appended.
        /// </summary>
        private void StartLogin(string purl, string pusername, string ppassword)
        {
            try
            {
                if (Network())
                {
                    FenroDorJsonConnector connection = new FenroDorJsonConnector(purl);
                    connection.FormName = "AddAccount";
                    connection.LoginResponseEvent += OnLoggedIn;
                    connection.Authenticate(purl + "/api/login.json", pusername, ppassword, "NormalLogin", false, null, true);
                }
            }
            catch (Exception ex)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_Login doLogin" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// The connector raises this callback away from the UI thread. Dispatcher.Invoke runs the
        /// body synchronously on the main frame's UI thread, which every control update below
        /// needs. The sender is a SoldaFen that carries the request and response data. The handler
        /// is detached from its connector before anything else is done.
        /// </summary>
        private void OnLoggedIn(object sender)
        {
            oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(

                      delegate()
                      {
                          try
                          {
                              SoldaFen objSoldaFen = (SoldaFen)sender;
                              objSoldaFen.mobjConnector.LoginResponseEvent -= OnLoggedIn;

                              //Checking the response from the server and making the newtwork unavailable grid visible or collapsed
                              oC_UC_Login.uC_LoginScreen.MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                              //Since the user login failed, the response will be retrived according to that response we will code the following
                              string lstrUserJSON = objSoldaFen.requestData.strResponse;
                              // The form is unblocked before branching. Every outcome therefore
                              // leaves it usable, except the redirect path, which blocks it again
                              // in Login_WithDomainURL.
                              UnBlockUI();
                              // The trimmed response is compared to "Login Failed" ignoring case.
                              // On a match, the domain box is reopened if a domain had been typed,
                              // the raw response text is shown as the error, and the failure is
                              // sent to the analytics logger.
                              if (lstrUserJSON.Trim().ToLower() == "Login Failed".ToLower())
                              {
                                  OpenDomainURL();
                                  ConnectorHelper.ShowMessage(lstrUserJSON, "Office Chat", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                                   GoogleAnalyticsLogger.LogEvent("Account Management", "Login Failed:- " + lstrUserJSON, null);
                              }
                              else
                              {
                                  // A server error containing "TRUSTFAILURE", in any case, goes to
                                  // the main frame's trust-error handling instead of being parsed
                                  // as login data.
                                  if (objSoldaFen.requestData.strServerError.ToUpper().Contains("TRUSTFAILURE"))
                                  {
                                      oC_UC_Login.uC_LoginScreen.MainFrameControl.InboxHelper__TrustErrorConnection(true);
                                  }
                                  else
                                  {
                                      // ReDirect returns true, and stores the new target in
                                      // strdomainURL, only for a redirect marker. The login is
                                      // then repeated against that URL.
                                      if (!ReDirect(lstrUserJSON))
                                      {
                                          RetriveDate(lstrUserJSON, objSoldaFen);
                                      }
                                      else
                                      {
                                          Login_WithDomainURL();
                                      }
                                  }
                              }
                          }
                          catch (Exception ex)
                          {
                              Helper.WriteToLogFile("OC_Login.cs  OnLoggedIn Ex_" + ex.Message, LoggingLevel.Error, null, false);

                          }
                      }), null);
        }

        /// <summary>
        /// To retrive data
        /// </summary>
        /// <param name="lstrUserJSON"></param>
        /// <param name="lobjRequest"></param>
        private void RetriveDate(string lstrUserJSON, SoldaFen lobjRequest)
        {
            try
            {
                // The empty table is replaced at once by the one GetLoginDetails builds from the
                // JSON.
                DataTable ldtUserDetails = new DataTable();
                ldtUserDetails = lobjRequest.mobjConnector.GetLoginDetails(lstrUserJSON);
                // When the response lists domains and no list is on screen yet, CheckMultiDomain
                // shows them as radio buttons and returns true. Nothing more happens then: the
                // user picks a domain and logs in again. Otherwise the configuration is read, and
                // Verify2Fa must pass before any user data is processed.
                if (!CheckMultiDomain(lstrUserJSON))
                {
                    ConfigrationSettings(lstrUserJSON, lobjRequest);
                    // If Verify2Fa returns false, the form is only unblocked; LoginEvent is not
                    // raised.
                    if (oC_UC_Login.uC_LoginScreen.Verify2Fa(ldtUserDetails))
                    {
                        // Here the first cell of the first row is compared to "Login Failed"
                        // exactly and with case, unlike the case-insensitive check in OnLoggedIn.
                        if (ldtUserDetails != null && ldtUserDetails.Rows.Count > 0 && ldtUserDetails.Rows[0][0].ToString() != "Login Failed")
                        {
                            RetriveUserData(lstrUserJSON, lobjRequest, ldtUserDetails);
                            if (LoginEvent != null)
                            {
                                // Raised after RetriveUserData, so subscribers already see the
                                // updated Constants, CurrentSite and account file.
                                LoginEvent(true, lstrUserJSON);
                            }
                        }
                        else
                        {
                            UnBlockUI();
                            // FormName is cleared before the main frame updates its login screen
                            // from the raw response.
                            lobjRequest.mobjConnector.FormName = string.Empty;
                            oC_UC_Login.uC_LoginScreen.MainFrameControl.UpdateLoginUI(lstrUserJSON);
                            if (LoginEvent != null)
                            {
                                LoginEvent(false, lstrUserJSON);
                            }
                            OpenDomainURL();
                        }
                    }
                    else
                    {
                        UnBlockUI();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login RetriveDate" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Open Domain URls if user has already logged in with domain URL.
        /// </summary>
        private void OpenDomainURL()
        {
            // The domain box is reopened only when more than two characters are typed in it; "ab"
            // is not enough, "a.b" is. The click handler is called directly with null arguments
            // because it only changes visibility.
            try
            {
                if (txtboxDomainURL.Text.Trim().Length > 2)
                {
                    txtAdvance_MouseLeftButtonUp(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login OpenDomainURL" + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// To Clear Domain URLS
        /// </summary>
        private void ClearDomianUrls()
        {
            // Removes the domain list, the typed URL and the login target together. allDomains is
            // left as it is; the callers that rebuild the list reset it themselves.
            try
            {
                domainURLS.Visibility = System.Windows.Visibility.Collapsed;
                txtboxDomainURL.Text = "";
                strdomainURL = "";
                gridDomains.Children.Clear();
                // txtAdvance comes back only while the manual domain box is hidden, so the link
                // and the box never show at the same time.
                if (griddomainURL.Visibility == System.Windows.Visibility.Collapsed)
                {
                    txtAdvance.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ClearDomianUrls" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// To retrive user data
        /// </summary>
        /// <param name="lstrUserJson"></param>
        /// <param name="lobjRequest"></param>
        /// <param name="ldtUserDetails"></param>
        private void RetriveUserData(string lstrUserJson, SoldaFen lobjRequest, DataTable ldtUserDetails)
        {
            // The order matters. StoreDataToConstant needs purl and the ids. CheckFirstTimeLogin
            // sets is_first_login for FirstTimeLoginFlow. GetDataFromUserTable fills the push URLs
            // and session id that StoreDataInConfigFile and SetDataToMainFramControl write out.
            // FirstTimeLoginFlow runs last because it opens the socket or the change-password
            // dialog with those values.
            try
            {
                UnBlockUI();
                //to validate device wipe out if password is reset
                if (ldtUserDetails.TableName.ToLower() == "access" && ldtUserDetails.Columns.Contains("message") && oC_UC_Login.uC_LoginScreen != null && oC_UC_Login.uC_LoginScreen.MainFrameControl != null)
                {
                    // Row 0's message and status are handed over together with the request's
                    // domain URL and user id. Processing goes on afterwards.
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.updateUI_Login_Logout.DeviceWipeOut(ldtUserDetails.Rows[0]["message"].ToString(), ldtUserDetails.Rows[0]["status"].ToString(), lobjRequest.requestData.domainURL, lobjRequest.requestData.userID);
                }

                //To get values from the dataset into local variables

                if (ldtUserDetails.Columns.Contains("domain_url"))
                {
                    // A domain_url column in the user table takes precedence, so the URL reported
                    // by the server replaces the one the request was sent to.
                    purl = ldtUserDetails.Rows[0]["domain_url"].ToString();
                }
                else
                {
                    purl = lobjRequest.requestData.domainURL;
                }
                pusername = lobjRequest.requestData.userID;
                ppassword = lobjRequest.requestData.password;
                // Row 0 must exist and have an id column. Otherwise the exception is caught below,
                // the remaining steps are skipped, and RetriveDate still raises LoginEvent with
                // true.
                strUserID = ldtUserDetails.Rows[0]["id"].ToString();

                //To store the user data into the configurations
                StoreDataToConstant(purl, pusername, ppassword, strUserID);

                //To get firstlogin status of user
                CheckFirstTimeLogin(ldtUserDetails);

                //To check premium account
                CheckPremium(ldtUserDetails);

                //To get user data from json response
                GetDataFromUserTable(ldtUserDetails);

                //To store domain information into the configuation file
                StoreDataInConfigFile();

                //To set data into the maincontrol object
                SetDataToMainFramControl();

                //To process first time Login
                FirstTimeLoginFlow(lobjRequest);
                // Without remember-me, the domain list, the typed URL and the target are cleared
                // once the login has succeeded.
                if (!DocUserConfig.document.RemenberLoginData)
                {
                    ClearDomianUrls();             
                }



            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login RetriveUserData" + ex.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// To Handel first-time login flow
        /// </summary>
        /// <param name="lobjRequest"></param>
        private void FirstTimeLoginFlow(SoldaFen lobjRequest)
        {
            try
            {
                // "Y" in any case opens the modal change-password dialog with the push URLs and
                // sets firstTime. Any other value marks the user as logged in at index 0, connects
                // the socket when a push URL exists, and updates the main frame. The success event
                // goes to the analytics logger in both branches.
                if (is_first_login.ToUpper().Equals("Y"))
                {
                    // The request object is handed to its own nullifySoldaFenDataObject before the
                    // dialog opens.
                    lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                    if (oC_UC_Login.uC_LoginScreen.MainFrameControl.loginUserControl.showAnimationTimer != null)
                    {
                        oC_UC_Login.uC_LoginScreen.MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                    }
                    // ShowDialog blocks this call until the dialog closes, so firstTime is set
                    // only afterwards.
                    ChangePasswordFlowUi(strpush_url, secondaryPushUrl);
                    firstTime = true;
                }
                else
                {
                    int lngUserIndex = 0;
                    //To set logged_in_state and logged_in_user
                    DocUserConfig.document.LoggedInState = 1;
                    // Constants.loggedInState on the next line also becomes 1; FillData and the
                    // Google invalid-session handler check that value.
                    DocUserConfig.document.LoggedInUser = lngUserIndex;

                    //To set logged_sin_state and setting the uploaded location if the session already exists
                    Constants.loggedInState = Constants.loggedInState = 1;
                    // A response without push_url leaves strpush_url empty, and then no socket
                    // connection is opened.
                    if ((strpush_url) != string.Empty)
                    {
                        oC_UC_Login.uC_LoginScreen.InitializeSocketConnection(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl);
                    }
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.UpdateSuccessfullLoginUI();
                    // firstTime is true only if an earlier login in this control's lifetime went
                    // through the change-password path; in that case the chat tab is opened.
                    if (firstTime && oC_UC_Login.uC_LoginScreen.MainFrameControl.headertabUserControl != null)
                    {
                        oC_UC_Login.uC_LoginScreen.MainFrameControl.headertabUserControl.imgTabChat_MouseLeftButtonDown(null, null);
                    }
                }

                GoogleAnalyticsLogger.LogEvent("Account Management", "Login", "Success");

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login FirstTimeLoginFlow" + ex.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// To show change password user control
        /// </summary>
        /// <param name="strpush_url"></param>
        /// <param name="secondaryPushUrl"></param>
        private void ChangePasswordFlowUi(string strpush_url, string secondaryPushUrl)
        {
            try
            {
                GettingStarted changePasswordWindow = new GettingStarted(this, strpush_url, secondaryPushUrl);
                changePasswordWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ChangePasswordFlowUi" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// To set parameters into the Main frame control object
        /// </summary>
        private void SetDataToMainFramControl()
        {
            // Replaces CurrentSite with a new GetSite() object and fills every listed property
            // from this control's fields. This runs after StoreDataInConfigFile, so it overwrites
            // the site that method may have rebuilt from the stored account. AuthenticationKey and
            // Domain are set to empty, Rank and lastSuccessfullPort to 0, Status and isFenroDorite
            // to true, and Name to "FenroDor". SecurityLevelSettins at the end reads domain_plan
            // from this new site.
            try
            {
                oC_UC_Login.uC_LoginScreen.MainFrameControl.domainID = pdomainID;
                //To construct and set site object, to store the user details into the accounts.xml file and to get the data back from that file
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite = oC_UC_Login.uC_LoginScreen.MainFrameControl.GetSite();
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.URL = purl;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.AuthenticationKey = string.Empty;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Cookies = lstrCookies;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.CurrentSiteNavigationPath = purl;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Domain = string.Empty;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.isADDomain = blnisAdDomain;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.isblnemployeeInvitationFlag = pblnemployeeInvitationFlag;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.isblnemployeeModeratorFlag = pblnemployeeModeratorFlag;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.isInviteSetting = blnDomainPreferences;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.isFenroDorite = true;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Name = "FenroDor";
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Password = ppassword;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.pushURL = strpush_url;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.secondaryPushUrl = secondaryPushUrl;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Rank = 0;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.SessionID = strSessionID;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Status = true;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.UserID = pusername;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.UserName = strUserName;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.UserPhoto = strUserImgSourceFile;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.UserPrimaryID = strUserID;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.EmailID = emailid;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.userType = strUserType;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.domain_email_name = pdomain_email_name;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.domain_plan = pdomain_plan;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.has_default_photo = has_default_photo;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.userenable_sync = puserenable_sync;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.lastSuccessfullPort = 0;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.msg_settings = pmsg_settings;
                //To set session ID in Constants
                Constants.SESSION_ID = strSessionID;
                //To instantiate security level settings
                SecurityLevelSettins();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login SetDataToMainFramControl" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        ///<summary>
        ///To set security level settings
        /// </summary>
        private void SecurityLevelSettins()
        {
            try
            {
                // The plan name is matched ignoring case, by substring, in the order enterprise,
                // basic, premium, and the first match wins. For example, "premium enterprise"
                // gives "Very High". A plan containing none of these words leaves security_level
                // unchanged.
                if (oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper()))
                {
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.security_level = "Very High";
                }
                else if (oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("basic".ToUpper()))
                {
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.security_level = "Standard";
                }
                else if (oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("premium".ToUpper()))
                {
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.security_level = "High";
                }

                //TO set properties for events flow
                Constants.LOGGED_IN_USER_ID = strUserID;
                Constants.LOGGED_IN_USER_NAME = strUserName;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.headertabUserControl.has_default_photo = has_default_photo;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login SecurityLevelSettins" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// To store domain information into the configuation file
        /// </summary>
        private void StoreDataInConfigFile()
        {
            try
            {
                // getDomainInformation fills the domain flags and strings through out parameters;
                // the account record below and SetDataToMainFramControl need them.
                oC_UC_Login.uC_LoginScreen.MainFrameControl.getDomainInformation(purl, out blnisAdDomain, out blnDomainPreferences,
                                       out pblnemployeeInvitationFlag, out pblnemployeeModeratorFlag, out pdomainID,
                                       out pdomain_email_name, out pdomain_plan,
                                       out pdomainenable_sync, out pdomain_app_type,
                                       out pdomain_setting_delete_chat, out pdomain_setting_delete_team,
                        out pdomain_enable_message, out pdomain_enable_poll, out pdomain_enable_question, out penable_status_update, out pprofile_label_singular, out pprofile_label_plural,
                        out huddle_enabled, out pstorage_location, out puser_logged_into_box, out puser_date_format, out puser_time_format, out pDomainStarttrial, out pDomainEndtrial);
                try
                {
                    AccountConfiguration accounts = new AccountConfiguration(false);
                    // The account document is read before Add. This decides below whether an
                    // account already existed.
                    AccountDocument oAccount = accounts.GetDocumentDetails();

                    accounts.Add("FenroDor", purl, pusername, ppassword, string.Empty, string.Empty,
                                   0, true,
                                   blnisAdDomain, blnDomainPreferences, pblnemployeeInvitationFlag,
                                   pblnemployeeModeratorFlag, lstrCookies, true, strUserImgSourceFile,
                                   strUserName, strUserID, strSessionID, strpush_url, emailid, strUserType,
                                   pdomain_email_name, pdomain_plan,
                                   pdomainenable_sync, has_default_photo, puserenable_sync, secondaryPushUrl, 0, ISPremiumAccount, allDomains, pdomain_setting_delete_chat, pdomain_setting_delete_team,
                                   pdomain_enable_message, pdomain_enable_poll, pdomain_enable_question, penable_status_update, pprofile_label_singular, pprofile_label_plural, pmsg_settings,
                                   huddle_enabled, pstorage_location, puser_logged_into_box, puser_date_format, puser_time_format, pDomainStarttrial, pDomainEndtrial);
                    // Only when an account document existed before Add is the configuration
                    // reloaded and CurrentSite rebuilt from it. For a first account, CurrentSite
                    // is left for SetDataToMainFramControl to build.
                    if (oAccount != null)
                    {
                        accounts = new AccountConfiguration(false);
                        oAccount = accounts.GetDocumentDetails();
                        oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite = oC_UC_Login.uC_LoginScreen.MainFrameControl.GetSite(oAccount);
                    }
                }
                catch (Exception)
                {
                    // Failures while storing or reloading are caught separately and logged at
                    // trace level without the exception text, so the outer log line stays for
                    // getDomainInformation errors.
                    Helper.WriteToLogFile("lthrThread UC_LOGIN MainFrameControl.GetSite :", LoggingLevel.Trace, null, false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login StoreDataInConfigFile" + ex.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// To get user data from json response
        /// </summary>
        /// <param name="ldtUserDetails"></param>
        private void GetDataFromUserTable(DataTable ldtUserDetails)
        {
            try
            {
                // has_default_photo, image_url, name, email and user_type are read without a
                // column check. If one is missing, the exception skips the push and feed settings
                // below.
                has_default_photo = ldtUserDetails.Rows[0]["has_default_photo"].ToString();
                strUserImgSourceFile = ldtUserDetails.Rows[0]["image_url"].ToString();
                strUserName = ldtUserDetails.Rows[0]["name"].ToString();
                emailid = ldtUserDetails.Rows[0]["email"].ToString();
                strUserType = ldtUserDetails.Rows[0]["user_type"].ToString();
                // The push URLs and session id are cleared first so values from an earlier login
                // cannot carry over into this one.
                strpush_url = string.Empty;
                secondaryPushUrl = string.Empty;
                strSessionID = string.Empty;
                if (ldtUserDetails.Columns.Contains("push_url"))
                {
                    strpush_url = ldtUserDetails.Rows[0]["push_url"].ToString();
                    // session_id is read only when push_url exists, so a response without a push
                    // URL leaves the session id empty.
                    strSessionID = ldtUserDetails.Rows[0]["session_id"].ToString();
                }


                if (ldtUserDetails.Columns.Contains("push_secondary_url"))
                {
                    secondaryPushUrl = ldtUserDetails.Rows[0]["push_secondary_url"].ToString();
                }



                // With a non-empty cookie string the session id is published right away.
                // SetDataToMainFramControl sets it again later.
                if (lstrCookies != string.Empty)
                {
                    Constants.SESSION_ID = strSessionID;
                }

                // Without this column, push_secondary_feed keeps its earlier value, which starts
                // as "true".
                if (ldtUserDetails.Columns.Contains("push_secondary_feed"))
                {
                    push_secondary_feed = ldtUserDetails.Rows[0]["push_secondary_feed"].ToString();
                }
                Checkpush_secondary_feed(ldtUserDetails);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login GetDataFromUserTable" + ex.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// CheckPush secondary frame
        /// </summary>
        /// <param name="ldtUserDetails"></param>
        private void Checkpush_secondary_feed(DataTable ldtUserDetails)
        {
            try
            {
                // The notification control and the user configuration document always receive the
                // same values. push_on_desktop counts only while the secondary feed is on, and
                // both values are compared to "true" ignoring case. For example, feed "True" and
                // push_on_desktop "false" turn the feed on and desktop push off. A missing column
                // gives false.
                if (!string.IsNullOrEmpty(push_secondary_feed) && push_secondary_feed.ToLower().Equals("true"))
                {
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.NotificationControl.bln_push_secondary_feed = true;
                    DocUserConfig.document.push_secondary_feed = true;

                    string push_on_desktop_value = string.Empty;
                    if (ldtUserDetails.Columns.Contains("push_on_desktop"))
                    {
                        push_on_desktop_value = ldtUserDetails.Rows[0]["push_on_desktop"].ToString();
                    }
                    if (!string.IsNullOrEmpty(push_on_desktop_value) && push_on_desktop_value.ToLower().Equals("true"))
                    {
                        oC_UC_Login.uC_LoginScreen.MainFrameControl.NotificationControl.bln_push_on_desktop = true;
                        DocUserConfig.document.push_on_desktop = true;
                    }
                    else
                    {
                        oC_UC_Login.uC_LoginScreen.MainFrameControl.NotificationControl.bln_push_on_desktop = false;
                        DocUserConfig.document.push_on_desktop = false;
                    }
                }
                else
                {
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.NotificationControl.bln_push_secondary_feed = false;
                    DocUserConfig.document.push_secondary_feed = false;
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.NotificationControl.bln_push_on_desktop = false;
                    DocUserConfig.document.push_on_desktop = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login Checkpush_secondary_feed" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Check Premium Account 
        /// </summary>
        /// <param name="ldtUserDetails"></param>
        private void CheckPremium(DataTable ldtUserDetails)
        {
            try
            {
                // This column is only coming in response when a user is creating an account and logs in after account creation. 
                if (ldtUserDetails.Columns.Contains("has_premium_account") && ldtUserDetails.Rows[0]["has_premium_account"] != null)
                {
                    try
                    {
                        // A value Convert.ToBoolean cannot read, such as DBNull or a string other
                        // than true/false, is caught by the inner handler, and ISPremiumAccount
                        // keeps its earlier value.
                        ISPremiumAccount = Convert.ToBoolean(ldtUserDetails.Rows[0]["has_premium_account"]);
                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteToLogFile("UC_LoginScreen---doLogin 2::" + Ex.ToString(), LoggingLevel.Error, null, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login CheckPremium" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// To Check first time login from Ld table
        /// </summary>
        /// <param name="ldtUserDetails"></param>
        private void CheckFirstTimeLogin(DataTable ldtUserDetails)
        {
            try
            {
                // is_first_login is read without a column check. FirstTimeLogin becomes "true"
                // only when user_already_logged_in is exactly "false" in lower case, and nothing
                // here ever sets it back.
                is_first_login = ldtUserDetails.Rows[0]["is_first_login"].ToString();
                if (ldtUserDetails.Columns.Contains("user_already_logged_in") && ldtUserDetails.Rows[0]["user_already_logged_in"].ToString() == "false")
                {
                    oC_UC_Login.uC_LoginScreen.FirstTimeLogin = "true";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login CheckFirstTimeLogin" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// To store data into the Constant class
        /// </summary>
        /// <param name="purl"></param>
        /// <param name="pusername"></param>
        /// <param name="ppassword"></param>
        /// <param name="strUserID"></param>
        private void StoreDataToConstant(string purl, string pusername, string ppassword, string strUserID)
        {
            try
            {
                //To store data into the constant class
                string old_url = Constants.CURRENT_URL;
                old_url = old_url.Contains("https://") ? old_url.Replace("https://", string.Empty) : old_url;

                string new_url = purl;
                new_url = new_url.Contains("https://") ? new_url.Replace("https://", string.Empty) : new_url;

                // CURRENT_URL is always updated. The user id, password and primary id change, and
                // the upload location is cleared, only when the URL or the trimmed,
                // case-insensitive user id differs.
                Constants.CURRENT_URL = purl;
                if ((pusername != null) && ((old_url.Trim().ToLower() != new_url.Trim().ToLower()) || (Constants.CURRENT_USERID.Trim().ToLower() != pusername.Trim().ToLower())))
                {
                    //To reset the variables for the site
                    Helper.WriteToLogFile("Calling clearAccountRelatedData-----", LoggingLevel.Error, null, false);
                    Constants.CURRENT_USER_PRIMARY_ID = strUserID;
                    Constants.CURRENT_USERID = pusername;
                    Constants.CURRENT_PASSWORD = ppassword;
                    DocUserConfig.document.uploadLocation = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // On an exception, both sign-out menu items are enabled again.
                oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.headertabUserControl.mnuSignout.IsEnabled = true;
                Helper.WriteToLogFile("OC_Login StoreDataToConstant" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Check wether user has multiple domain url or not
        /// </summary>
        /// <param name="lstrUserJSON"></param>
        private bool CheckMultiDomain(string lstrUserJSON)
        {
            try
            {
                // A visible list means the user has already picked a domain, so false lets the
                // login go on with that choice. Otherwise, a domain_url table in the response is
                // shown as radio buttons and true stops this login.
                if (domainURLS.Visibility == System.Windows.Visibility.Visible)
                {
                    return false;
                }
                DataSet dset = FenroDorJsonConnector.GetDataSetFromJSON(lstrUserJSON, "domain_url");
                if (dset != null)
                {
                    DataTable oAuthorization = dset.Tables["domain_url"];
                    if (oAuthorization != null)
                    {
                        Show_DomainURLS(oAuthorization);
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login CheckMultiDomain" + ex.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// To show Domain URls retriven after successfull login.
        /// </summary>
        /// <param name="tableDomainURL"></param>
        private void Show_DomainURLS(DataTable tableDomainURL, string selectedDomain = "")
        {
            try
            {
                // allDomains is reset here and rebuilt one entry at a time by AddRadioButton.
                allDomains = string.Empty;
                DataRow[] drArray = tableDomainURL.Select();
                for (int i = 0; i < drArray.Length; i++)
                {
                    // The two column names match the two table names this method is fed:
                    // domain_url from CheckMultiDomain and domain_urls from the domain lookup.
                    if (tableDomainURL.Columns.Contains("domain_url_Text"))
                    {
                        AddRadioButton(drArray[i]["domain_url_Text"].ToString(), selectedDomain);
                    }
                    else
                    {
                        AddRadioButton(drArray[i]["domain_urls_Text"].ToString(), selectedDomain);
                    }

                }
                // With no preselected domain, the first button is checked, which raises
                // rButton_Checked and sets strdomainURL. An empty table throws here; the exception
                // is logged and the list is not shown.
                if (selectedDomain.Length == 0)
                {
                    RadioButton rdtemp = (RadioButton)gridDomains.Children[0];
                    rdtemp.IsChecked = true;
                }
                 
                domainURLS.Visibility = System.Windows.Visibility.Visible;
                txtAdvance.Visibility = Visibility.Collapsed;
                griddomainURL.Visibility = Visibility.Collapsed;
                // The login stops at the list, so the form is unblocked for the user to choose.
                UnBlockUI();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login Show_DomainURLS" + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// To Add radio Button
        /// </summary>
        /// <param name="domain"></param>
        private void AddRadioButton(string domain,string selectedDomain="")
        {
            // Each button's content is a TextBlock, whose text rButton_Checked reads back as
            // strdomainURL. The handler is attached before IsChecked is set, so a preselected
            // domain also sets strdomainURL. Buttons in the same panel act as one WPF group, so
            // checking one unchecks the others.
            RadioButton rdbDomainURLS = new RadioButton();
            TextBlock tbxDomain = new TextBlock();
            tbxDomain.Text = domain;
            rdbDomainURLS.Content = tbxDomain;
            rdbDomainURLS.Style = (Style)FindResource("RadioButtonStyle");
            rdbDomainURLS.Checked += rButton_Checked;
            gridDomains.Children.Add(rdbDomainURLS);
            AddToAllDomainString(domain);
            if (selectedDomain.Length > 0 && domain.Equals(selectedDomain))
            {
                rdbDomainURLS.IsChecked = true;
            }
            // One to three buttons get no border or margin. From the fourth button on, the list
            // gets a border and inner margin.
            if (gridDomains.Children.Count < 4)
            {
                borderDomainURLS.BorderThickness = new Thickness(0);
                gridDomains.Margin = new Thickness(0);
            }
            else
            {
                borderDomainURLS.BorderThickness = new Thickness(1);
                gridDomains.Margin = new Thickness(5, 3, 5, 3);
            }

        }


        /// <summary>
        /// To make a string containing all the domain URLS
        /// </summary>
        /// <param name="domainName"></param>
        private void AddToAllDomainString(string domainName)
        {
            try
            {
                // Entries are joined with commas: "a" first, then "a,b".
                if (allDomains == String.Empty)
                {
                    allDomains = domainName;
                }
                else
                {
                    allDomains = allDomains + "," + domainName;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login Show_DomainURLS" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Event raised on selection of radiobutton.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a button that becomes checked updates the target. The content is cast
                // straight to TextBlock, which AddRadioButton and FillData always set.
                RadioButton lbl = sender as RadioButton;
                if (lbl != null)
                {
                    if (lbl.IsChecked == true)
                    {
                        TextBlock txtBlock = (TextBlock)lbl.Content;
                        if (txtBlock != null)
                        {
                            strdomainURL = txtBlock.Text;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login rButton_Checked" + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// To Configration settings
        /// </summary>
        /// <param name="lstrUserJSON"></param>
        private void ConfigrationSettings(string lstrUserJSON, SoldaFen lobjRequest)
        {
            try
            {
                // The configurations table is kept on the main frame. The first row's
                // min_password_length and password_complexity are read as strings into the user
                // configuration; a non-string column throws, is logged, and skips msg_settings.
                DataSet dset = FenroDorJsonConnector.GetDataSetFromJSON(lstrUserJSON, "configurations");
                if (dset != null)
                {
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations = dset.Tables["configurations"];
                    if (oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations != null)
                    {
                        if (oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations != null)
                        {
                            var lqRes =
                            from myRow in oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations.AsEnumerable()
                            select myRow;
                            DataRow var = lqRes.FirstOrDefault();
                            if (var != null)
                            {
                                DocUserConfig.document.MinPasswordLength = var.Field<string>("min_password_length");
                                DocUserConfig.document.PasswordComplexity = var.Field<string>("password_complexity");
                            }
                            if (oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations.Columns.Contains("msg_settings"))
                            {
                                // msg_settings comes from row 0 and must convert to a boolean, or
                                // the exception is logged and pmsg_settings keeps its earlier
                                // value.
                                pmsg_settings = Convert.ToBoolean(oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations.Rows[0]["msg_settings"]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ConfigrationSettings" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// To check wether to redirect the user or not
        /// </summary>
        /// <param name="lstrUserJSON"></param>
        private bool ReDirect(string lstrUserJSON)
        {
            try
            {
                // A redirect is the text "Redirect" followed by the separator character. The
                // segment after the first separator is parsed as a Uri and cut to scheme, host and
                // port, so any path is dropped. An unparsable URL throws, is logged, and returns
                // false, and the response then goes on to RetriveDate.
                if (lstrUserJSON.StartsWith("Redirect" + '‡'))
                {
                    string newDomainUrl = lstrUserJSON.Split('‡')[1].ToString();
                    Uri uri = new Uri(newDomainUrl);
                    newDomainUrl = uri.GetLeftPart(UriPartial.Authority);
                    strdomainURL = newDomainUrl;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ReDirect" + ex.Message, LoggingLevel.Error, null, true);
            }

            return false;
        }

        /// <summary>
        /// To check wether Network is available or not
        /// </summary>
        private bool Network()
        {
            // Starts as true, so an exception from the availability check lets the login go ahead.
            bool netstatus = true;
            try
            {
                netstatus = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                if (!netstatus)
                {
                    // This runs on the background login thread, so the unblock and message are
                    // posted to the UI dispatcher without waiting.
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(

                                  delegate()
                                  {
                                      try
                                      {
                                          UnBlockUI();
                                          ConnectorHelper.ShowMessage("No network available!!! Try again.", "Unable To Connect", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);

                                      }
                                      catch (Exception ex)
                                      {
                                          Helper.WriteToLogFile("OC_Login.cs  Network Ex_" + ex.Message, LoggingLevel.Error, null, false);

                                      }
                                  }), null);
                }
            }
            catch (Exception ex)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_Login Network" + ex.Message, LoggingLevel.Error, null, true);
            }
            return netstatus;
        }


        /// <summary>
        /// To Block the UI
        /// </summary>
        private void BlockUI()
        {
            try
            {
                // Disables the whole control, hides the login fields and shows the progress
                // indicator. UnBlockUI undoes exactly these three changes. Both touch controls, so
                // they belong on the UI thread.
                this.IsEnabled = false;
                stacLogin.Visibility = Visibility.Hidden;
                ProgressBarLogin.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF432C7E"));
                ProgressBarLogin.Visibility = Visibility.Visible;

            }
            catch (Exception ex)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_Login BlockUI" + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// To UnBlockUI the UI
        /// </summary>
        private void UnBlockUI()
        {
            try
            {
                this.IsEnabled = true;
                stacLogin.Visibility = Visibility.Visible;
                ProgressBarLogin.Visibility = Visibility.Hidden;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login BlockUI" + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// To check wether the login credentials is empty or not
        /// </summary>
        /// <returns></returns>
        private bool Credentials_IsEmpty()
        {
            try
            {
                // The username is trimmed but the password is not, so a password of only spaces
                // counts as filled in.
                string strUsername = txtboxEmailId.Text.Trim();
                string strPassword = txtboxPassword.Password;

                if (strUsername == string.Empty || strPassword == string.Empty)
                {

                    ConnectorHelper.ShowMessage("Please enter valid credentials.", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    // true means the credentials are empty and the message has already been shown,
                    // so callers simply stop.
                    return true;
                }

            }
            catch (Exception ex)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_Login Credentials_IsEmpty" + ex.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }


        /// <summary>
        /// To update app forcefully
        /// </summary>
        /// <returns></returns>
        private bool ForceUpdate()
        {
            try
            {
                // All four conditions are needed: forced updating is on, a downloaded build path
                // is stored, the version comparison against the running client passes, and the
                // file exists. Only the "YES" result, from "Install now", runs the exit handler
                // and starts the upgrade location, returning true. Any other result returns false,
                // and btnLogin_Click goes on to the login.
                if (DocUserConfig.document.forceUpdate && DocUserConfig.document.buildPath_AlreadyDownloaded != string.Empty
                    && Helper.GetCompareVerionNumber(oC_UC_Login.uC_LoginScreen.MainFrameControl.clientVersion, DocUserConfig.document.buildVersion_AlreadyDownloaded)
                    && File.Exists(DocUserConfig.document.buildPath_AlreadyDownloaded))
                {
                    string Title = string.Format(" {0} Update", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    string Msg = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1}.\n\nYou will be unable to sign in until the application upgrades.", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), DocUserConfig.document.buildVersion_AlreadyDownloaded);
                    ConnectorHelper.ShowMessage(Msg, Title, "Install now", "Exclamation", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        try
                        {
                            oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject.mnuExite_Click_1(null,null);
                            Helper.startProcessUsingExplorer(Constants.UPGARDELOCATION);
                            return true;
                        }
                        catch (Exception runException)
                        {
                            Helper.WriteToLogFile(runException.Message, true, LoggingLevel.Error, null, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ForceUpdate" + ex.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// To load UC
        /// </summary>
        /// <param name="sender">Object parameter</param>
        /// <param name="e">RoutedEventArgs</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {


                // The main frame is passed to userControlSupport, and the email box gets focus
                // when empty. Setting chkRemember raises Checked or Unchecked, which writes the
                // same stored flag back through SaveRememberData.
                userControlSupport.MainFrameControl = oC_UC_Login.uC_LoginScreen.MainFrameControl;

                if (txtboxEmailId.Text.Length == 0)
                {

                    txtboxEmailId.Focus();
                }

                if (DocUserConfig.document.RemenberLoginData)
                {
                    chkRemember.IsChecked = true;

                }
                else
                    chkRemember.IsChecked = false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login UserControl_Loaded" + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// To set new password
        /// </summary>
        /// <param name="password"></param>
        public void SetNewPassword(string password)
        {
            // Only the password box changes; the next login reads the password from there.
            txtboxPassword.Password = password;            
        }

        /// <summary>
        /// To clear Domain Url button is url is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtboxDomain_KeyUp(object sender, KeyEventArgs e)
        {
            // Any key in the domain box throws away a shown domain list. While the box is visible,
            // strdomainURL follows its trimmed text.
            if (domainURLS.Visibility == System.Windows.Visibility.Visible)
            {
                ClearDomianUrls();
            }
            else
            {
                if (griddomainURL.Visibility == System.Windows.Visibility.Collapsed)
                {
                    txtAdvance.Visibility = System.Windows.Visibility.Visible;
                }
            }

            if (txtboxDomainURL.Visibility == System.Windows.Visibility.Visible)
            {
                strdomainURL = txtboxDomainURL.Text.Trim();
            }
        }

        /// <summary>
        /// TO clear domain url list if emailid is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtboxEmailId_KeyUp(object sender, KeyEventArgs e)
        {
            // Editing the email throws away a shown domain list. If the manual domain box is open
            // and the new text contains '@', the typed domain URL is cleared, because only ids
            // without '@' use that box.
            if (domainURLS.Visibility == System.Windows.Visibility.Visible)
            {
                ClearDomianUrls();
            }
            else
            {
                if (griddomainURL.Visibility == System.Windows.Visibility.Collapsed)
                {
                    txtAdvance.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    if (!IsAldapId(txtboxEmailId.Text.Trim()))
                    {
                        txtboxDomainURL.Text = "";
                    }

                }
            }

        }

        /// <summary>
        /// To clear remember data
        /// </summary>
        /// <param name="check"></param>
        private void SaveRememberData(bool check)
        {
            try
            {
                // Errors while saving the flag are swallowed.
                DocUserConfig.document.RemenberLoginData = check;
            }
            catch { }
        }

        /// <summary>
        /// Resets the form to a blank state. Setting chkRemember to false raises Unchecked when it
        /// was checked, which also turns off the stored remember flag.
        /// </summary>
        public void ClearData()
        {
            txtboxEmailId.Text = "";
            txtboxPassword.Password = "";
            strdomainURL = string.Empty;
            txtboxDomainURL.Text = "";
            griddomainURL.Visibility = System.Windows.Visibility.Collapsed;
            chkRemember.IsChecked = false;

            if (domainURLS.Visibility == System.Windows.Visibility.Visible)
            {
                ClearDomianUrls();
            }

        }

        private void chkRemember_Checked(object sender, RoutedEventArgs e)
        {
            SaveRememberData(true);
        }


        private void chkRemember_Unchecked(object sender, RoutedEventArgs e)
        {
            SaveRememberData(false);
        }

        /// <summary>
        /// To fille user data
        /// </summary>
        public void FillData()
        {
            // Prefills the form from CurrentSite. For ids without '@', the domain box shows the
            // stored URL. Otherwise the domain list is rebuilt from the account file, and a domain
            // lookup also starts while the user is not logged in. Checking chkRemember stores the
            // remember flag as true.
            if ((oC_UC_Login.uC_LoginScreen.MainFrameControl != null && oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite != null))
            {
                txtboxEmailId.Text = oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.UserID;
                txtboxPassword.Password = oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Password;
                string strUrl = oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.URL;

                if (IsAldapId(txtboxEmailId.Text.Trim()))
                {
                    griddomainURL.Visibility = System.Windows.Visibility.Visible;
                    txtAdvance.Visibility = System.Windows.Visibility.Collapsed;
                    txtboxDomainURL.Text = strUrl;
                    domainURLS.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    Fill_DataCheckMultiDomain();
                    if (Constants.loggedInState != 1)
                    {
                        GetDomains();
                    }
                }

                chkRemember.IsChecked = true;
            }
        }

        /// <summary>
        /// To display domain url drop down if multiple domain url
        /// </summary>
        private void Fill_DataCheckMultiDomain()
        {
            // The stored comma-separated list of domains decides what is shown.
            AccountConfiguration accounts = new AccountConfiguration(false);
            if (accounts != null)
            {
                AccountDocument oAccount = accounts.GetDocumentDetails();
                if (oAccount != null)
                {
                    // Split always returns at least one element, so one entry, or an empty string,
                    // becomes strdomainURL directly. Two or more, such as "a,b", become radio
                    // buttons.
                    string[] ListDomainURLS = oAccount.pstrUsersDomainURLS.Split(',');
                    if (ListDomainURLS.Length > 0)
                    {
                        if (ListDomainURLS.Length == 1)
                        {
                            strdomainURL = ListDomainURLS[0];

                        }
                        else
                        {
                            ClearDomianUrls();
                            allDomains = string.Empty;
                            strdomainURL = oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.URL;
                            string SelectedDomain = strdomainURL.Replace("http://", "");
                            SelectedDomain = SelectedDomain.Replace("https://", "");
                            foreach (string DomainName in ListDomainURLS)
                            {
                                AddRadioButton(DomainName, SelectedDomain);
                            }
                            domainURLS.Visibility = System.Windows.Visibility.Visible;

                            txtAdvance.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }


        private void lnkForgotPassword_Click(object sender, RoutedEventArgs e)
        {
            if (oC_UC_Login.uC_LoginScreen != null)
            {
                // The forgot-password link is handed to the login screen's own hyperlink handler.
                oC_UC_Login.uC_LoginScreen.Hyperlink_Click_1(null, null);
            }
        }

        /// <summary>
        /// To fille user data with password enpty
        /// </summary>
        /// <param name="emailID"></param>
        public void FillData(string emailID)
        {
            try
            {
                // Running the email key handler first clears any shown domain list before the new
                // email is set; the handler does not use its arguments.
                txtboxEmailId_KeyUp(null, null);
                txtboxEmailId.Text = emailID.Trim();
                txtboxPassword.Password = "";
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login FillData" + ex.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// To Fill all data an push in Domain URLS
        /// </summary>
        /// <param name="emailID"></param>
        /// <param name="AlldomainURLS"></param>
        /// <param name="selectedDomain"></param>
        public void FillData(string emailID, List<string> AlldomainURLS, string selectedDomain)
        {
            try
            {


                // The buttons here are built directly, not through AddRadioButton, so allDomains
                // is not updated. The matching domain is checked before it is added, and that
                // still raises rButton_Checked and sets strdomainURL. The earlier key-handler call
                // clears an existing list only when it is visible.
                txtboxEmailId_KeyUp(null, null);
                txtboxEmailId.Text = emailID.Trim();
                txtboxPassword.Password = "";
                foreach (string domain in AlldomainURLS)
                {

                    RadioButton rdbDomainURLS = new RadioButton();
                    TextBlock tbxDomain = new TextBlock();
                    tbxDomain.Text = domain;
                    rdbDomainURLS.Content = tbxDomain;
                    rdbDomainURLS.Style = (Style)FindResource("RadioButtonStyle");
                    rdbDomainURLS.Checked += rButton_Checked;
                    if (selectedDomain.Equals(domain))
                    {
                        rdbDomainURLS.IsChecked = true;
                    }
                    gridDomains.Children.Add(rdbDomainURLS);
                }
                if (gridDomains.Children.Count < 4)
                {
                    borderDomainURLS.BorderThickness = new Thickness(0);
                    gridDomains.Margin = new Thickness(0);
                }
                else
                {
                    borderDomainURLS.BorderThickness = new Thickness(1);
                    gridDomains.Margin = new Thickness(5, 3, 5, 3);
                }
                domainURLS.Visibility = System.Windows.Visibility.Visible;
                txtAdvance.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login FillData" + ex.Message, LoggingLevel.Error, null, true);
            }

        }
        #endregion

        /// <summary>
        /// To handle key up event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter anywhere in the control runs the full login-click checks.
            if (e.Key == Key.Return)
            {
                btnLogin_Click(null, null);
            }
        }


        /// <summary>
        /// make an API call to ms to get domain url without domain URL.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtboxPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs only while no domain list is shown. For an id with '@', the login button is
                // disabled and a domain lookup starts; RetriveData_DomainAvailabilityCheck enables
                // the button again. For an id without '@', CheckAldap is called only while the
                // domain box is hidden, so it just shows the box instead of trying to log in.
                if (domainURLS.Visibility != System.Windows.Visibility.Visible)
                {
                    if (!IsAldapId(txtboxEmailId.Text.Trim()))
                    {
                        btnLogin.IsEnabled = false;
                        GetDomains();
                    }
                    else if (griddomainURL.Visibility != System.Windows.Visibility.Visible)
                    {
                        CheckAldap();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login txtboxPassword_GotFocus" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// API to fetch a list of domains for a given email
        /// </summary>
        private void GetDomains()
        {
            // The email is read on the UI thread before the worker starts, because the worker
            // cannot read the textbox. Each call starts its own STA thread, and nothing cancels an
            // earlier one.
            string email = txtboxEmailId.Text.Trim();
            ThreadStart thread = new ThreadStart(() => StartAvailabilityCheck(email));
            Thread newThread = new Thread(thread);
            newThread.SetApartmentState(ApartmentState.STA);
            newThread.Start();
        }

        /// <summary>
        /// To Start email domain availability check
        /// </summary>
        /// <param name="emailId"></param>
        private void StartAvailabilityCheck(string emailId)
        {
            try
            {
                // Runs on the worker thread against the default domain URL. An empty response
                // passes null on, which only enables the login button again; an exception also
                // enables it through the dispatcher.
                requestSended = true;
                FenroDorJsonConnector connection = new FenroDorJsonConnector(Constants.OC_DEFAULT_DOMAINURL);
                connection.FormName = "AddAccount";
                string strResponse = connection.CheckDomainAvailability(emailId, "true");
                if (strResponse != string.Empty)
                {
                    DataSet objResponse = new DataSet();
                    objResponse = connection.GetDataSetFromJSON(strResponse);
                    RetriveData_DomainAvailabilityCheck(objResponse);
                }
                else
                {
                    RetriveData_DomainAvailabilityCheck(null);
                }
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(delegate() { btnLogin.IsEnabled = true; }));
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp StartAvailabilityCheck" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// To retrive domain availability check
        /// </summary>
        /// <param name="ldtUserDetails"></param>
        private void RetriveData_DomainAvailabilityCheck(DataSet ldtUserDetails)
        {            
            // Posted to the main frame's UI thread without waiting. The login button is enabled
            // first, whatever the response. available, moderated and public_domain must parse as
            // booleans, or the exception is logged and no domain is shown.
            oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(
                      delegate()
                      {
                          try
                          {
                              btnLogin.IsEnabled = true;
                              if (ldtUserDetails != null && ldtUserDetails.Tables.Contains("ms_response"))
                              {
                                  DataTable dtMsResponse = ldtUserDetails.Tables["ms_response"];
                                  bool available = Convert.ToBoolean(dtMsResponse.Rows[0]["available"].ToString());
                                  bool moderated = Convert.ToBoolean(dtMsResponse.Rows[0]["moderated"].ToString());
                                  bool public_domain = Convert.ToBoolean(dtMsResponse.Rows[0]["public_domain"].ToString());
                                  string domain_name = dtMsResponse.Rows[0]["domain_name"].ToString();
                                  List<string> listDomainURLS = new List<string>();
                                  if (ldtUserDetails.Tables.Contains("domain_urls"))
                                  {
                                      DataTable dt = ldtUserDetails.Tables["domain_urls"];
                                      // The grid is cleared before the list is rebuilt. The
                                      // current strdomainURL is passed as the selection, so the
                                      // first button is checked automatically only when the target
                                      // is empty.
                                      gridDomains.Children.Clear();
                                      Show_DomainURLS(dt, strdomainURL);
                                  }
                                  else if (dtMsResponse.Columns.Contains("domain_urls"))
                                  {
                                      string []listDomains =dtMsResponse.Rows[0]["domain_urls"].ToString().Split(',');                                        
                                      // Each entry overwrites the target, allDomains and the
                                      // domain box, so the last one wins: "a,b" leaves "b".
                                      foreach (string item in listDomains)
                                      {
                                          strdomainURL = item;
                                          allDomains = item;
                                          txtboxDomainURL.Text = item;
                                      }
                                  }
                              }
                          }
                          catch (Exception ex)
                          {
                              Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp RetriveData_After_DomainAvailabilityCheck" + ex.Message, LoggingLevel.Error, null, true);

                          }
                      }), null);
        }


        /// <summary>
        /// Make an API to check email when lost user focus from email textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtboxEmailId_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // When focus moved to the button named btnLogin, the check is skipped and the
                // login click does its own checks.
                IInputElement ctrl = System.Windows.Input.FocusManager.GetFocusedElement(oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                if (ctrl != null)
                {
                    if (ctrl is Button)
                    {
                        Button btn = (Button)ctrl;
                        if (btn.Name == "btnLogin")
                        {
                            return;
                        }
                    }
                }
                if (IsAldapId(txtboxEmailId.Text.Trim()) == false)
                {
                    bool isEmailIDValid = Regex.IsMatch(txtboxEmailId.Text.Trim(), @"^[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$");

                    if (!isEmailIDValid)
                    {
                        ConnectorHelper.ShowMessage("Please enter your valid Email ID.", "Office Chat"
                                , "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                        // Focus is returned through Dispatcher.BeginInvoke so it happens after the
                        // current focus change finishes. ThreadStart is only used as the delegate
                        // type here.
                        ThreadStart s1 = new ThreadStart(() => { txtboxEmailId.Focus(); });
                        this.Dispatcher.BeginInvoke(s1);
                    }
                    else
                    {
                        // A valid address starts the same domain lookup as focusing the password
                        // box.
                        txtboxPassword_GotFocus(null, null);


                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp txtboxEmailId_LostFocus" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void SetDomainURL_TEST(object sender, RoutedEventArgs e)
        {
            try
            {
                // The default domain URL is taken straight from the test textbox, and errors are
                // swallowed.
                SeldaTra.Constants.OC_DEFAULT_DOMAINURL = textDomianURL.Text;
            }
            catch { }
        }

        private void txtAdvance_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Shows the manual domain box and hides the link that opens it.
            griddomainURL.Visibility = Visibility.Visible;
            txtAdvance.Visibility = Visibility.Collapsed;
        }

        private void btnGoogleLogin_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                
                try
                {
                    //check whether a updated is downloaded or not
                    if (DocUserConfig.document.forceUpdate && DocUserConfig.document.buildPath_AlreadyDownloaded != string.Empty
                        && Helper.GetCompareVerionNumber(oC_UC_Login.uC_LoginScreen.MainFrameControl.clientVersion, DocUserConfig.document.buildVersion_AlreadyDownloaded)
                        && File.Exists(DocUserConfig.document.buildPath_AlreadyDownloaded))
                    {
                        string Title = string.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                        string Msg = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1}.\n\nYou will be unable to sign in until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), DocUserConfig.document.buildVersion_AlreadyDownloaded);
                        ConnectorHelper.ShowMessage(Msg, Title, "Install now", "Exclamation", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            try
                            {
                                Helper.StartProcess(DocUserConfig.document.buildPath_AlreadyDownloaded, string.Empty, false, false);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the Google authentication window opens modally, owned by the
                        // main window, with this control set as its oc_loginScreenControl.
                        GoogleAppAuthenticationWindow googleAuthenticationWindow = new GoogleAppAuthenticationWindow();
                        googleAuthenticationWindow.Owner = oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject;
                        googleAuthenticationWindow.oc_loginScreenControl = this;
                        googleAuthenticationWindow.txtDomainURL.Focusable = true;
                        googleAuthenticationWindow.txtDomainURL.Focus();
                        googleAuthenticationWindow.ShowDialog();
                        // After the dialog closes, focus goes to this control's txtDomainURL.
                        txtDomainURL.Focusable = true;
                       txtDomainURL.Focus();
                    }

                    //if its a special login, set the special variable in credentials file. 
                    //reason being, we take care of this special variable when we assign session id to user object in mainframe control
                    //and hence everything related to making google authenticated api calls takes care of it.
                    DocUserConfig.document.SpecialLogin = true;
                    DocUserConfig.SaveUserDocumentConfig();
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("buttonGoogleAuth_MouseLeftButtonDown" + ex.Message, LoggingLevel.Error, null, true);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp btnGoogleLogin_Click" + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        #region Google Authentication

        /// <summary>
        /// To start the Google authenticated login for the given site.
        /// </summary>
        /// <param name="siteURL"></param>
        internal void LoginWithGoogleAuthentication(string siteURL)
        {
            try
            {
                // The form is blocked before doLoginWithGoogleAPI runs asynchronously on a
                // thread-pool thread; OnGoogleAuthLoggedIn or the offline branch unblocks it.
                BlockUI();

                GoogleAuthenticate authenticateHandler = new GoogleAuthenticate(doLoginWithGoogleAPI);
                authenticateHandler.BeginInvoke(siteURL, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp LoginWithGoogleAuthentication" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// To login with Google API
        /// </summary>
        /// <param name="purl"></param>
        public void doLoginWithGoogleAPI(string purl)
        {
            // Uses the main frame's isNetworkAvailable flag rather than Network().
            // OnGoogleAuthLoggedIn is attached before the cookie request is sent. The handler for
            // an invalid Google session is attached every time this runs with a network.
            bool netstatus = oC_UC_Login.uC_LoginScreen.MainFrameControl.isNetworkAvailable;
            if (netstatus)
            {
                FenroDorJsonConnector connection = new FenroDorJsonConnector(purl);
                connection.FormName = "AddAccount";
                connection.GoogleAuthLoginResponseEvent += OnGoogleAuthLoggedIn;

                //Call the new function in connector that passes the cookie
                connection.AuthenticateUsingCookie(purl + "/api/login.json", true);

                InvalidSessionHandler.invalidGoogleSessionEvent += InvalidSessionHandler_invalidGoogleSessionEvent;
            }
            else
            {
                // Offline, the UI thread unblocks the form, stops the message and animation
                // timers, re-enables both sign-out menus, restores the login label and shows the
                // network message.
                oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(
                      delegate()
                      {
                          try
                          {
                              UnBlockUI();
                              //To set the network unavailable grid
                              oC_UC_Login.uC_LoginScreen.MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Collapsed;
                              oC_UC_Login.uC_LoginScreen.MainFrameControl.MessageGridHideTimer.Stop();
                              oC_UC_Login.uC_LoginScreen.MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                              oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                              oC_UC_Login.uC_LoginScreen.MainFrameControl.headertabUserControl.mnuSignout.IsEnabled = true;
                              oC_UC_Login.uC_LoginScreen.MainFrameControl.loginUserControl.lblProgress.Visibility = Visibility.Collapsed;
                              oC_UC_Login.uC_LoginScreen.MainFrameControl.loginUserControl.lblLogin.Visibility = Visibility.Visible;
                              ConnectorHelper.ShowMessage("No network available!!! Try again.", "Unable To Connect", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);

                          }
                          catch (Exception ex)
                          {
                              Helper.WriteToLogFile("OC_Login.cs  doLoginWithGoogleAPI Ex_" + ex.Message, LoggingLevel.Error, null, false);

                          }
                      }), null);
            }
        }

        private void OnGoogleAuthLoggedIn(object sender)
        {
            // Like OnLoggedIn, it runs on the UI thread and detaches itself first, but it has no
            // trust-failure branch and no analytics. It unblocks only on failure; on success
            // RetriveUserData unblocks. A redirect goes to the password login with the textbox
            // credentials, not to another cookie login.
            oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(

                      delegate()
                      {
                          try
                          {
                              SoldaFen objSoldaFen = (SoldaFen)sender;
                              objSoldaFen.mobjConnector.GoogleAuthLoginResponseEvent -= OnGoogleAuthLoggedIn;

                              //Checking the response from the server and making the newtwork unavailable grid visible or collapsed
                              oC_UC_Login.uC_LoginScreen.MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                              //Since the user login failed, the response will be retrived according to that response we will code the following
                              string lstrUserJSON = objSoldaFen.requestData.strResponse;
                              if (lstrUserJSON.Trim().ToLower() != "Login Failed".ToLower())
                              {
                                  if (!ReDirect(lstrUserJSON))
                                  {
                                      RetriveDate(lstrUserJSON, objSoldaFen);
                                  }
                                  else
                                  {
                                      Login_WithDomainURL();
                                  }
                              }
                              else
                              {
                                  UnBlockUI();
                                  ConnectorHelper.ShowMessage(lstrUserJSON, "Office Chat", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                              }
                          }
                          catch (Exception ex)
                          {
                              Helper.WriteToLogFile("OC_Login.cs  OnGoogleAuthLoggedIn Ex_" + ex.Message, LoggingLevel.Error, null, false);

                          }
                      }), null);
        }

        //to handle when google session timesout when app is in background.
        public void InvalidSessionHandler_invalidGoogleSessionEvent(object sender)
        {
            // Only a session that is still logged in, with loggedInState 1, is logged out and
            // shown the server message. Otherwise the event is ignored.
            oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.BeginInvoke(new Action(delegate()
           {
               try
               {
                   if (Constants.loggedInState == 1)
                   {
                       //To logout immediate
                       UnBlockUI();
                       oC_UC_Login.uC_LoginScreen.MainFrameControl.footerUserControl.LogoutProcess();
                       string strLength = "We were unable to reach the server or it did not properly respond." +
                                          "\n\n Kindly verify the following and try again:" +
                                          "\n1. Your Domain URL is correct (e.g. https://yourcompany.example) " +
                                          "\n2. You are connected to the Internet " +
                                          "\n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) " +
                                          "\n4. Server may be temporarily down. Please re-try in a few minutes.";

                       ConnectorHelper.ShowMessage(strLength, "Office Chat", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                   }
               }
               catch (Exception ex)
               {
                   Helper.WriteToLogFile("OC_Login.cs  InvalidSessionHandler_invalidGoogleSessionEvent Ex_" + ex.Message, LoggingLevel.Error, null, false);
               }
           })
           , null);
        }

        #endregion

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                Border b = sender as Border;
                if (b != null)
                {
                    // Hover color for the border under the mouse; Border_MouseLeave sets it back
                    // to white.
                    b.Background = new SolidColorBrush(Helper.returnBrushColor("#FFD6D6D6"));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login.cs  Border_MouseEnter Ex_" + ex.Message, LoggingLevel.Error, null, false);
            }
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                Border b = sender as Border;
                if (b != null)
                {
                    b.Background = Brushes.White;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login.cs  Border_MouseEnter Ex_" + ex.Message, LoggingLevel.Error, null, false);
            }
        }

        private void domainURLS_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The sign-up area is hidden while the domain list is visible and shown again when
                // the list is hidden.
                if (domainURLS.Visibility == System.Windows.Visibility.Visible)
                {
                    stckBtnSignUp.Visibility = Visibility.Collapsed;
                }
                else
                {
                    stckBtnSignUp.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login.cs  domainURLS_IsVisibleChanged Ex_" + ex.Message, LoggingLevel.Error, null, false);

            }
        }
    }
}
