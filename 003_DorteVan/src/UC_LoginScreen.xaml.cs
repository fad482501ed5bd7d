/*
 * Runs the client's sign-in screen and carries a login from the request through to the logged-in
 * state. Username and password logins go doLogin, then the connector's Authenticate, then
 * LoginResponseEvent, then OnLoggedIn. Cookie-based Google logins go
 * LoginWithGoogleAuthentication, then doLoginWithGoogleAPI, then GoogleAuthLoginResponseEvent,
 * then OnGoogleAuthLoggedIn. Both callbacks check the server response, clear stored per-account
 * data when the URL or user changes, save the account and fill MainFrameControl.CurrentSite before
 * switching the UI. The sign-up wizard started from two hyperlinks reports back through the
 * MvvmLight Messenger, and its LoginDataModel fills the fields and starts one login, guarded by a
 * static flag and a lock. Most handlers dereference MainFrameControl and share static Constants
 * and DocUserConfig.document, so the frame must be assigned before any login starts.
 */
using GalaSoft.MvvmLight.Messaging;
using FenroDorCommons.Interfaces;
using FenroDorCommons.Model;
using DrareTo;
using SeldaTra;
using Unity;
using Unity.Lifetime;
using Unity.Injection;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_LoginScreen.xaml
    /// </summary>
    public partial class UC_LoginScreen : UserControl
    {
        /// <summary>
        /// Created and hosted in gridOC by OfficeChatSettings during UserControl_Loaded. It stays
        /// null until then, which is why the invalid-session forwarder checks it before calling
        /// into it.
        /// </summary>
        public OC_UC_Login oC_UC_Login;

        /// <summary>
        /// Backing field for MainFrameControl, assigned from outside this control. Nearly every
        /// handler here reaches the main window, menus, timers and CurrentSite through it. If it is
        /// unset, those calls throw, and most of them are caught and only logged.
        /// </summary>
        private MainFrame mobjMainFrameControl;

        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }
        /// <summary>
        /// Set to "false" by both login callbacks when the user-details table has a
        /// user_already_logged_in cell equal to the exact text "false". Nothing in this control
        /// resets it to empty.
        /// </summary>
        public string FirstTimeLogin = string.Empty;
        public string first_time = string.Empty;

        /// <summary>
        /// Created and started only in LoginWithGoogleAuthentication, ticking
        /// showAnimationTimer_Tick. The first-login branch checks it for null and IsEnabled before
        /// stopping it. The redirect, reset and no-network paths call Stop on it directly.
        /// </summary>
        public DispatcherTimer showAnimationTimer;
        private int count;

        public delegate void AuthenticateDelegate(string url, string username, string password);
        /// <summary>
        /// Used with Dispatcher.BeginInvoke to queue MainFrameControl.UpdateSuccessfullLoginUI,
        /// which takes no arguments, onto the UI thread.
        /// </summary>
        private delegate void DoUpdateUIDelegate();
        /// <summary>
        /// Lets MainFrameControl.UpdateLoginUI be queued through Dispatcher.BeginInvoke with the
        /// error or response text as its single argument.
        /// </summary>
        private delegate void DoUpdateUIDelegate1(string errorMessage);
        private delegate void DoWorkDownLoadImage(string pstrURL, Image pimgControl, string pstrFileName);
        /// <summary>
        /// LoginWithGoogleAuthentication wraps doLoginWithGoogleAPI in this delegate so it can
        /// start it with delegate BeginInvoke and keep the network call off the calling thread.
        /// </summary>
        public delegate void GoogleAuthenticateDelegate(string url);
        /// <summary>
        /// Shared resource bundle instance. It supplies the foreground colour key used by
        /// refreshResourceBundleUI and the product name placed in the forced-update message.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// Static, so every instance of this control shares it. A sign-up hyperlink click sets it
        /// to false, and the first LoginDataModel that CallLogin acts on sets it to true, so
        /// repeated messages do not start a second login. It is volatile so the unlocked check in
        /// CallLogin reads the latest value.
        /// </summary>
        private static volatile bool _loginAfterSignupHandled;
        /// <summary>
        /// Guards the check-and-set of the static flag inside the dispatched part of CallLogin.
        /// Together with the unlocked early return it forms a double-checked pattern: messages
        /// queued before the flag flips still find it set once they run.
        /// </summary>
        private object _loginAfterSignupLocker = new object();

        /// <summary>
        /// Only loads the XAML. Layout selection, checkbox sync and colour setup happen later in
        /// UserControl_Loaded.
        /// </summary>
        public UC_LoginScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the default login grid with a hosted OC_UC_Login: gridMFW is collapsed, gridOC
        /// is shown, and a new child is built with this control as its owner. It is called from
        /// UserControl_Loaded, which WPF raises again whenever the control is reloaded into the
        /// tree. Each call adds another child and replaces the oC_UC_Login reference.
        /// </summary>
        private void OfficeChatSettings()
        {
            gridMFW.Visibility = System.Windows.Visibility.Collapsed;
            gridOC.Visibility = System.Windows.Visibility.Visible;
            oC_UC_Login = new OC_UC_Login(this);

            gridOC.Children.Add(oC_UC_Login);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the login ID box only when login data is not remembered. The
            // remember flag is read from DocUserConfig.document, which chkboxRemember's handlers
            // write.
            if (!DocUserConfig.document.RemenberLoginData)
            {
                txtLoginID.Focus();
            }
            // Applies the resource-bundle colour before the layout is switched, so the labels,
            // links and progress text in the normal grid get it even while that grid is hidden.
            refreshResourceBundleUI();
            if (DocUserConfig.document.RemenberLoginData)
            {
                // Setting IsChecked raises chkboxRemember_Checked or chkboxRemember_Unchecked only
                // when the value changes. That handler writes the same value back through
                // SaveRememberData, so the stored flag is left unchanged.
                chkboxRemember.IsChecked = true;
            }
            else
            {
                chkboxRemember.IsChecked = false;
            }

            // From here on the visible sign-in UI is the hosted OC_UC_Login, because gridMFW is
            // collapsed inside OfficeChatSettings.
            OfficeChatSettings();

            if (DocUserConfig.document.RemenberLoginData)
            {

                chkboxRemember.IsChecked = true;
            }
            else
            {

                chkboxRemember.IsChecked = false;
            }
        }

        /// <summary>
        /// Opens the sign-up wizard. It builds a fresh Unity container that maps IMangoDataService
        /// to FenroDorJsonConnector with a fixed service address, and registers this control for
        /// the wizard's two Messenger messages. It then points SIGNUP_URL_Selected at the default
        /// domain URL, minimizes the main window and shows the first wizard window.
        /// Hyperlink1_Click repeats these steps for a second link.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                UnityContainer container = new UnityContainer();
                // ContainerControlledLifetimeManager makes the container hand out a single
                // connector instance for the container's lifetime. InjectionConstructor fixes the
                // string argument that instance is built with.
                container.RegisterType<IMangoDataService, FenroDorJsonConnector>(new ContainerControlledLifetimeManager(), new InjectionConstructor("https://ms.teamtalk.example"));

                // Reset before registering, so the first LoginDataModel from this run of the
                // wizard is acted on even if an earlier run already logged in.
                _loginAfterSignupHandled = false;
                // Both registrations use this control as the recipient. A LoginDataModel message
                // goes to CallLogin, and a SignupController message, sent when the wizard closes,
                // goes to SignupModuleExit.
                Messenger.Default.Register<LoginDataModel>(this, new Action<LoginDataModel>(CallLogin));
                Messenger.Default.Register<SignupController>(this, new Action<SignupController>(SignupModuleExit));

                // The wizard's service is the site URL's, so one setting points both at a server.
                Constants.SIGNUP_URL_Selected = Constants.OC_DEFAULT_DOMAINURL;
                SignupController modalController = new SignupController(container);

                // The main window is minimized so the wizard shows in front. SignupModuleExit
                // later shows, restores and activates it.
                this.mobjMainFrameControl.mainApplicationWindowObject.WindowState = WindowState.Minimized;
                modalController.ShowInitialSignupWindow();

            }
            catch (Exception ex)
            {
                // Only the message is logged. If the failure happens after the minimize step, the
                // main window stays minimized until something restores it.
                Helper.WriteToLogFile("Hyperlink_Click" + ex.Message);
            }
        }



        /// <summary>
        /// Same steps as Hyperlink_Click for a second sign-up link, including its log prefix. A
        /// change to the container registration, Messenger subscriptions or window handling in one
        /// should be made in both.
        /// </summary>
        private void Hyperlink1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UnityContainer container = new UnityContainer();

                container.RegisterType<IMangoDataService, FenroDorJsonConnector>(new ContainerControlledLifetimeManager(), new InjectionConstructor("https://ms.teamtalk.example"));

                _loginAfterSignupHandled = false;
                Messenger.Default.Register<LoginDataModel>(this, new Action<LoginDataModel>(CallLogin));
                Messenger.Default.Register<SignupController>(this, new Action<SignupController>(SignupModuleExit));


                // The wizard's service is the site URL's, so one setting points both at a server.
                Constants.SIGNUP_URL_Selected = Constants.OC_DEFAULT_DOMAINURL;
                SignupController modalController = new SignupController(container);

                this.mobjMainFrameControl.mainApplicationWindowObject.WindowState = WindowState.Minimized;
                modalController.ShowInitialSignupWindow();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Hyperlink_Click" + ex.Message);
            }
        }

        /// <summary>
        /// Runs on whatever thread the Messenger sends on. The unlocked check skips dispatching
        /// once a login has been handled. The real work is queued on the application dispatcher,
        /// copies the wizard's domain URL, email and password into the fields, and starts a login
        /// only when all three are non-empty. Otherwise it focuses the first empty field in the
        /// order login ID, password, domain URL. For example, with a URL and password but no email,
        /// the login ID box gets focus.
        /// </summary>
        private void CallLogin(LoginDataModel loginData)
        {
            if (_loginAfterSignupHandled)
                return;

            // Text boxes may only be touched on their UI thread, so the field updates are queued
            // on Application.Current.Dispatcher rather than run on the sender's thread.
            Dispatcher dispatcher = Application.Current.Dispatcher;
            dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    lock (_loginAfterSignupLocker)
                    {
                        // Second check inside the lock: two messages that passed the outer check
                        // before either ran are both queued, and only the first one to get here
                        // sets the flag and fills the fields.
                        if (_loginAfterSignupHandled)
                            return;

                        _loginAfterSignupHandled = true;
                        txtDomainURL.Text = loginData.DomainUrl;
                        txtLoginID.Text = loginData.LoginEmailId;
                        txtPassword.Password = loginData.Password;

                        if (!string.IsNullOrEmpty(txtDomainURL.Text) && !string.IsNullOrEmpty(txtLoginID.Text) && !string.IsNullOrEmpty(txtPassword.Password))
                        {
                            // Hands off to the login button handler with null sender and event
                            // args, the same way the redirect and Enter-key paths call it.
                            btnLogin_Click(null, null);
                        }
                        else if (string.IsNullOrEmpty(txtLoginID.Text))
                        {
                            txtLoginID.Focus();
                        }
                        else if (string.IsNullOrEmpty(txtPassword.Password))
                        {
                            txtPassword.Focus();
                        }
                        else if (string.IsNullOrEmpty(txtDomainURL.Text))
                        {
                            txtDomainURL.Focus();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_LoginScreeb.cs  CallLogin Ex_" + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Brings the main window back once the wizard reports its exit. The window is shown if
        /// hidden, restored if minimized, then activated and focused. The order matters: activation
        /// has no effect on a hidden or minimized window. The Messenger registrations made by the
        /// hyperlinks stay in place.
        /// </summary>
        private void SignupModuleExit(SignupController signupController)
        {
            if (!MainFrameControl.mainApplicationWindowObject.IsVisible)
            {
                MainFrameControl.mainApplicationWindowObject.Show();
            }

            if (MainFrameControl.mainApplicationWindowObject.WindowState == WindowState.Minimized)
            {
                MainFrameControl.mainApplicationWindowObject.WindowState = WindowState.Normal;
            }

            MainFrameControl.mainApplicationWindowObject.Activate();
            // Setting Topmost to true and then straight back to false lifts the window above
            // others once, without leaving it always on top.
            MainFrameControl.mainApplicationWindowObject.Topmost = true;
            MainFrameControl.mainApplicationWindowObject.Topmost = false;
            MainFrameControl.mainApplicationWindowObject.Focus();


        }

        /// <summary>
        /// Opens the forgot-password window modally over the main frame. Helper.CreateModalDialog
        /// prepares the window before ShowDialog blocks until it closes. Any failure is logged and
        /// otherwise ignored.
        /// </summary>
        public void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                Forgot_Password forgt = new Forgot_Password(MainFrameControl);
                Helper.CreateModalDialog(forgt);
                forgt.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Hyperlink_Click_1" + ex.Message);
            }
        }

        public void btnLogin_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Forwards an invalid-session push to the hosted OC_UC_Login. The null check covers pushes
        /// that arrive before UserControl_Loaded has created it.
        /// </summary>
        private void mobjMainFrameControl__invalidSessionReceivedonPush()
        {
            try
            {
                if (oC_UC_Login != null)
                {
                    oC_UC_Login.mobjMainFrameControl__invalidSessionReceivedonPush();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mobjMainFrameControl__invalidSessionReceivedonPush" + ex.Message);
            }
        }

        /// <summary>
        /// Wipes per-account local state when a different account logs in. It calls each Helper
        /// config getter with true, reinitializes the document configuration with defaults, clears
        /// the special-event dictionary, deletes the temp folder, blanks the last-message time,
        /// resets the upload prompt text, deletes the sync config file and unlinks the sync folder.
        /// All steps share one outer catch, so an exception in any step outside the inner try skips
        /// the ones after it.
        /// </summary>
        private void clearAccountRelatedData()
        {
            try
            {
                Helper.GetSitesConfigFile(true);
                Helper.GetOutlookDocumentConfigFile(true);
                OutlookDocumentConfiguration outlookDocumentConfiguration = new OutlookDocumentConfiguration();
                outlookDocumentConfiguration.InitializeOutlookDocUserConfig_WithDefaultValues();
                Helper.GetSitesDictionaryImageConfigFile(true);
                Helper.GetConversationChatUniqueConfigFile(true);
                Helper.GetChatHistoryConfigFile(true);
                Helper.GetSitesDictionaryConfigFile(true);
                Helper.GetMangoAppsCustomStatusList(true);


                Helper.GetWordSitesDictionaryConfigFile(true);
                Helper.GetExcelSitesDictionaryConfigFile(true);
                Helper.GetPowerPointSitesDictionaryConfigFile(true);
                Helper.GetOutlookTreeViewCacheFile(true);
                Helper.GetSpeicalEventDateFile(true);
                MainFrameControl.mstrSpeicalEventDateDictionary.Clear();

                // Kept in its own silent try so that a temp folder that cannot be deleted, for
                // example one holding a locked file, does not stop the remaining cleanup.
                try
                {
                    if (Directory.Exists(Helper.GetTempPath()))
                    {
                        Directory.Delete(Helper.GetTempPath(), true);
                    }
                }
                catch (Exception)
                {

                }
                Constants.LAST_MESSAGE_RECEIVE_TIME = string.Empty;
                MainFrameControl.uploadDefaultPath = "Select location to upload:";
                // The sync configuration file is deleted before unlinkSyncFolder runs, so the
                // unlink starts with no saved sync configuration on disk.
                if (File.Exists(Constants.MANGOAPPSSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg"))
                {
                    File.Delete(Constants.MANGOAPPSSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg");
                }
                MainFrameControl.unlinkSyncFolder();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("clearAccountRelatedData ex_::" + ex.Message);
            }
        }

        /// <summary>
        /// Handler for the connector's LoginResponseEvent. The sender must be the SoldaFen request.
        /// The whole body runs synchronously on MainFrame's dispatcher through Invoke, so the
        /// thread that raised the event waits until it finishes. It handles four outcomes in turn:
        /// plain failure, trust failure, tenant redirect and parsed response. The request data is
        /// released at the end of every path that does not throw.
        /// </summary>
        public void OnLoggedIn(object sender)
        {
            MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    // The cast needs a SoldaFen sender. Any other type throws
                    // InvalidCastException, which the outer catch logs, ending the callback.
                    SoldaFen request = (SoldaFen)sender;
                    // Unsubscribes before anything else, so a later response on the same connector
                    // does not run this callback again.
                    request.mobjConnector.LoginResponseEvent -= new FenroDorJsonConnector.NotifyLoginResponseEvent(OnLoggedIn);
                    string purl = request.requestData.domainURL;
                    string pusername = request.requestData.userID;
                    string ppassword = request.requestData.password;
                    bool pmsg_settings = false;
                    // COOKIE is read once here. The value later decides whether SESSION_ID is
                    // replaced, and it is stored with the account and on CurrentSite.
                    string lstrCookies = Constants.COOKIE;

                    MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                    DataTable dt = new DataTable();
                    string strResponse = request.requestData.strResponse;
                    // The comparison trims and lower-cases both sides, so a response such as "
                    // LOGIN FAILED " counts as a failure. It matches only when the whole response
                    // is that text.
                    if (strResponse.Trim().ToLower() == "Login Failed".ToLower())
                    {
                        request.mobjConnector.FormName = string.Empty;
                        // BeginInvoke is used even though the callback is already on the
                        // dispatcher. It queues UpdateLoginUI to run after the current callback
                        // returns.
                        MainFrameControl.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoUpdateUIDelegate1(MainFrameControl.UpdateLoginUI), strResponse);
                    }
                    else if (request.requestData.strServerError.ToUpper().Contains("TRUSTFAILURE"))
                    {
                        // strServerError is upper-cased before the Contains check, so TRUSTFAILURE
                        // matches in any casing. The trust-error handler is told about it first,
                        // then the login UI receives the raw response text.
                        MainFrameControl.InboxHelper__TrustErrorConnection(true);
                        MainFrameControl.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoUpdateUIDelegate1(MainFrameControl.UpdateLoginUI), strResponse);

                    }
                    else
                    {
                        bool blnRedirectOnPrimary = false;
                        #region "Tenant Logic"


                        if (strResponse.StartsWith("Redirect‡"))
                        {
                            blnRedirectOnPrimary = true;
                            string actualResponse = strResponse;
                            string strSplit = actualResponse.Split('‡')[1].ToString();
                            Uri uri = new Uri(strSplit);
                            strSplit = uri.GetLeftPart(UriPartial.Authority);
                            // The progress animation is stopped before the login handler is
                            // invoked for the redirected address.
                            showAnimationTimer.Stop();
                            this.txtDomainURL.Text = strSplit;
                            btnLogin_Click(null, null);
                        }
                        else
                        {
                            blnRedirectOnPrimary = false;
                            // Parses the user-details table used by the 2FA check and every field
                            // read below. On the redirect path dt stays an empty table and none of
                            // that code runs.
                            dt = request.mobjConnector.GetLoginDetails(strResponse);
                        }

                        #endregion "Tenant Logic"
                        // A redirect skips all remaining parsing. Only the release of the request
                        // data at the end of the callback still runs.
                        if (!blnRedirectOnPrimary)
                        {
                            string puserenable_sync = "N";
                            bool pblnemployeeModeratorFlag = false;
                            string has_default_photo = "false";
                            bool blnLogin = false;
                            // The same response is also parsed as a data set that includes the
                            // configurations table. Three cases follow. MS_ERRORS with ERROR shows
                            // the error table's first message. MS_ERRORS with ACCESS runs
                            // DeviceWipeOut and shows the access message. Any other set stores the
                            // configurations and marks the login as usable. A null data set leaves
                            // blnLogin false, which leads to the UI reset in the final else.
                            DataSet myDataSet = FenroDorJsonConnector.GetDataSetFromJSON(strResponse, DataTableName.CONFIGURATIONS);
                            if (myDataSet != null)
                            {
                                if (myDataSet.Tables.Contains(DataTableName.MS_ERRORS) && myDataSet.Tables.Contains(DataTableName.ERROR))
                                {
                                    blnLogin = false;
                                    request.mobjConnector.FormName = string.Empty;
                                    // Reads the first row of the table named "error" and needs at
                                    // least one row. An empty table throws into the outer catch
                                    // and ends the callback.
                                    string strMessage = myDataSet.Tables["error"].Rows[0]["message"].ToString();
                                    MainFrameControl.UpdateLoginUI(strMessage);
                                }
                                else if (myDataSet.Tables.Contains(DataTableName.MS_ERRORS) && myDataSet.Tables.Contains(DataTableName.ACCESS))
                                {
                                    try
                                    {
                                        // The first access row's status is upper-cased and
                                        // compared with the DP and WP constants. Those two
                                        // statuses pass their message to DeviceWipeOut, and any
                                        // other status passes an empty message. Every exception in
                                        // this block is swallowed, so a missing row or column
                                        // silently skips both the wipe and the message.
                                        if (myDataSet.Tables[DataTableName.ACCESS].Rows[0]["status"].ToString().ToUpper().Equals(UpdateUI_Login_Logout.Status.DP) || myDataSet.Tables[DataTableName.ACCESS].Rows[0]["status"].ToString().ToUpper().Equals(UpdateUI_Login_Logout.Status.WP))
                                        {
                                            MainFrameControl.updateUI_Login_Logout.DeviceWipeOut(myDataSet.Tables[DataTableName.ACCESS].Rows[0]["message"].ToString(), myDataSet.Tables[DataTableName.ACCESS].Rows[0]["status"].ToString(), request.requestData.domainURL, request.requestData.userID);
                                        }
                                        else
                                        {
                                            MainFrameControl.updateUI_Login_Logout.DeviceWipeOut(string.Empty, myDataSet.Tables[DataTableName.ACCESS].Rows[0]["status"].ToString(), request.requestData.domainURL, request.requestData.userID);
                                        }
                                        MainFrameControl.UpdateLoginUI(myDataSet.Tables[DataTableName.ACCESS].Rows[0]["message"].ToString());
                                    }
                                    catch
                                    {

                                    }
                                }
                                else
                                {
                                    // Being true only means no error or access tables came back.
                                    // The user-details table is still checked for a row and for
                                    // failure text before the login goes ahead.
                                    blnLogin = true;
                                    MainFrameControl.AuthenticationConfigurations = myDataSet.Tables[DataTableName.CONFIGURATIONS];
                                    if (MainFrameControl.AuthenticationConfigurations != null)
                                    {
                                        if (MainFrameControl.AuthenticationConfigurations != null)
                                        {
                                            var configurations = MainFrameControl.AuthenticationConfigurations.AsEnumerable();

                                            // Only the first configuration row is used. Its
                                            // password length and complexity values are copied as
                                            // strings into DocUserConfig, and a table with no rows
                                            // leaves the stored values as they were.
                                            var configuration = configurations.FirstOrDefault();
                                            if (configuration != null)
                                            {
                                                DocUserConfig.document.MinPasswordLength = configuration.Field<string>(MangoAppsJSONFields.DomainFields.MIN_PASSWORD_LENGTH);
                                                DocUserConfig.document.PasswordComplexity = configuration.Field<string>(MangoAppsJSONFields.DomainFields.PASSWORD_COMPLEXITY);
                                            }
                                        }
                                        if (MainFrameControl.AuthenticationConfigurations.Columns.Contains(MangoAppsJSONFields.DomainFields.MSG_SETTINGS))
                                        {
                                            // Convert.ToBoolean accepts a boolean cell or text
                                            // such as "true" or "False". When the MSG_SETTINGS
                                            // column is absent, pmsg_settings keeps its false
                                            // default.
                                            pmsg_settings = Convert.ToBoolean(MainFrameControl.AuthenticationConfigurations.Rows[0][MangoAppsJSONFields.DomainFields.MSG_SETTINGS]);
                                        }
                                    }
                                }
                            }

                            // Verify2Fa may block on a modal browser window. Setup continues only
                            // when the configurations were usable and the second factor passed. If
                            // either check fails, the final else resets the progress UI without
                            // showing a message.
                            if (blnLogin && Verify2Fa(dt))
                            {

                                // The user-details table needs at least one row whose first cell
                                // is not the exact text "Login Failed". Otherwise the raw response
                                // is shown through UpdateLoginUI.
                                if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0].ToString() != "Login Failed")
                                {

                                    #region "ThreadDefinition"

                                    ThreadStart mThreadStart = null;
                                    #endregion

                                    {
                                        string strUserID = string.Empty;
                                        // The first row's "id" column becomes the user's primary
                                        // ID. It is stored in the Constants when the account
                                        // changes, and later on CurrentSite and LOGGED_IN_USER_ID.
                                        strUserID = dt.Rows[0]["id"].ToString();
                                        try
                                        {

                                            String strCurrentUrlWithoutHttps = Constants.CURRENT_URL;
                                            strCurrentUrlWithoutHttps = strCurrentUrlWithoutHttps.Contains("https://") ? strCurrentUrlWithoutHttps.Replace("https://", string.Empty) : strCurrentUrlWithoutHttps;
                                            String strpurlWithoutHttps = purl;
                                            strpurlWithoutHttps = strpurlWithoutHttps.Contains("https://") ? strpurlWithoutHttps.Replace("https://", string.Empty) : strpurlWithoutHttps;
                                            // A change of either site or user ID, compared
                                            // ignoring case and surrounding whitespace, is treated
                                            // as a new account. The branch updates the stored
                                            // credentials and wipes the per-account data.
                                            if (!strCurrentUrlWithoutHttps.Trim().ToLower().Equals(strpurlWithoutHttps.Trim().ToLower()) || !Constants.CURRENT_USERID.Trim().ToLower().Equals(pusername.Trim().ToLower()))
                                            {
                                                // Clear the already saved folder mapping data and all
                                                if (MainFrame.isFenroDorSyncConfigured)
                                                {
                                                    // When sync was configured, the username and sync
                                                    // flag are saved to the document config before the
                                                    // flag is cleared below.
                                                    MainFrameControl.saveUserNameAndSyncFlagToDocumentConfig();
                                                }
                                                MainFrame.isFenroDorSyncConfigured = false;
                                                Helper.WriteToLogFile("Calling clearAccountRelatedData-----");
                                                // The current-account Constants are updated before
                                                // clearAccountRelatedData runs, so that cleanup and
                                                // everything after it already see the new account.
                                                Constants.CURRENT_USER_PRIMARY_ID = strUserID;
                                                Constants.CURRENT_URL = purl;
                                                Constants.CURRENT_USERID = pusername;
                                                Constants.CURRENT_PASSWORD = ppassword;
                                                clearAccountRelatedData();
                                                SeldaTra.DocUserConfig.document.uploadLocation = string.Empty; //Set the userspecific uploadlocation
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            // If the account comparison or cleanup throws, the
                                            // sign-out menu items are re-enabled and the login
                                            // carries on with the data already read.
                                            MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                                            MainFrameControl.headertabUserControl.mnuSignout.IsEnabled = true;

                                        }

                                        // Read without a column check, so the IS_FIRST_LOGIN
                                        // column must be present. The value is later compared
                                        // case-insensitively with "Y" to choose the
                                        // change-password flow.
                                        string intFirstLogin = dt.Rows[0][DataTableName.USERDetails.IS_FIRST_LOGIN].ToString();

                                        // this contains if the other user is logged in with the user credentials then flag is set to False, indicating
                                        // the user is wither senidng invitation or not.
                                        if (dt.Columns.Contains(DataTableName.USERDetails.USER_ALREADY_LOGGED_IN) && dt.Rows[0][DataTableName.USERDetails.USER_ALREADY_LOGGED_IN].ToString() == "false")
                                        {
                                            FirstTimeLogin = "false";
                                        }

                                        if (dt.Columns.Contains(DataTableName.USERDetails.ENABLE_SYNC))
                                        {
                                            // Keeps the default "N" when the user-details table
                                            // has no ENABLE_SYNC column.
                                            puserenable_sync = dt.Rows[0][DataTableName.USERDetails.ENABLE_SYNC].ToString();
                                        }

                                        bool ISPremiumAccount = false;
                                        if (dt.Columns.Contains(DataTableName.USERDetails.HAS_PREMIUM_ACCOUNT) && dt.Rows[0][DataTableName.USERDetails.HAS_PREMIUM_ACCOUNT] != null)
                                        {
                                            try
                                            {
                                                // A value that cannot be converted is logged and
                                                // leaves ISPremiumAccount false. The account is
                                                // still added.
                                                ISPremiumAccount = Convert.ToBoolean(dt.Rows[0][DataTableName.USERDetails.HAS_PREMIUM_ACCOUNT]);
                                            }
                                            catch (Exception ex)
                                            {
                                                Helper.WriteToLogFile("UC_LoginScreen---doLogin 2::" + ex.ToString());
                                            }
                                        }


                                        // These columns are read without a Contains check. If one
                                        // is missing, DataRow throws ArgumentException, the outer
                                        // catch logs it, and the rest of the login setup is
                                        // skipped.
                                        has_default_photo = dt.Rows[0][DataTableName.USERDetails.HAS_DEFAULT_PHOTO].ToString();
                                        string strUserImgSourceFile = dt.Rows[0]["image_url"].ToString();
                                        string strUserName = dt.Rows[0]["name"].ToString();
                                        string emailid = dt.Rows[0]["email"].ToString();
                                        string strUserType = dt.Rows[0]["user_type"].ToString();
                                        string strpush_url = string.Empty;
                                        string secondaryPushUrl = string.Empty;
                                        string strSessionID = string.Empty;
                                        // The push URL and session ID are read only together, when
                                        // the push_url column exists. Without it both stay empty,
                                        // and no socket connection is started later.
                                        if (dt.Columns.Contains("push_url"))
                                        {
                                            strpush_url = dt.Rows[0]["push_url"].ToString();
                                            strSessionID = dt.Rows[0]["session_id"].ToString();
                                        }

                                        if (dt.Columns.Contains(DataTableName.USERDetails.PUSH_SECONDARY_URL))
                                        {
                                            secondaryPushUrl = dt.Rows[0][DataTableName.USERDetails.PUSH_SECONDARY_URL].ToString();
                                        }

                                        if (lstrCookies != string.Empty)
                                        {
                                            // SESSION_ID is replaced only when a cookie string was
                                            // captured. With an empty COOKIE the previous session
                                            // ID is kept.
                                            Constants.SESSION_ID = strSessionID;
                                        }

                                        // Defaults to "true" when the column is absent. The
                                        // case-insensitive comparison then turns the secondary
                                        // feed on, and desktop push follows its own column, which
                                        // defaults to off. Any text other than "true" turns both
                                        // flags off on the notification control and in the
                                        // document config.
                                        string strPushSecondaryFeed = "true";
                                        if (dt.Columns.Contains("push_secondary_feed"))
                                        {
                                            strPushSecondaryFeed = dt.Rows[0]["push_secondary_feed"].ToString();
                                        }

                                        if (!string.IsNullOrEmpty(strPushSecondaryFeed) && strPushSecondaryFeed.ToLower().Equals("true"))
                                        {
                                            MainFrameControl.NotificationControl.bln_push_secondary_feed = true;
                                            DocUserConfig.document.push_secondary_feed = true;

                                            string strPushOnDesktop = string.Empty;
                                            if (dt.Columns.Contains("push_on_desktop"))
                                            {
                                                strPushOnDesktop = dt.Rows[0]["push_on_desktop"].ToString();
                                            }

                                            if (!string.IsNullOrEmpty(strPushOnDesktop) && strPushOnDesktop.ToLower().Equals("true"))
                                            {
                                                MainFrameControl.NotificationControl.bln_push_on_desktop = true;
                                                DocUserConfig.document.push_on_desktop = true;
                                            }
                                            else
                                            {
                                                MainFrameControl.NotificationControl.bln_push_on_desktop = false;
                                                DocUserConfig.document.push_on_desktop = false;
                                            }
                                        }
                                        else
                                        {
                                            MainFrameControl.NotificationControl.bln_push_secondary_feed = false;
                                            DocUserConfig.document.push_secondary_feed = false;
                                            MainFrameControl.NotificationControl.bln_push_on_desktop = false;
                                            DocUserConfig.document.push_on_desktop = false;
                                        }

                                        bool blnisAdDomain = false;
                                        string pdomain_email_name = string.Empty;
                                        bool blnDomainPreferences = false;
                                        bool pblnemployeeInvitationFlag = false;

                                        string domainId = string.Empty;
                                        string pdomain_plan = string.Empty;
                                        string pdomain_setting_delete_chat = string.Empty;
                                        string pdomain_setting_delete_team = string.Empty;
                                        string pdomainenable_sync = string.Empty;
                                        string access = string.Empty;
                                        string pprofile_label_singular = string.Empty;
                                        string pprofile_label_plural = string.Empty;
                                        bool pdomain_enable_messages = true;
                                        bool pdomain_enable_poll = true;
                                        bool pdomain_enable_question = true;
                                        bool penable_status_update = true;


                                        bool phuddle_enabled = true;
                                        string pstorage_location = string.Empty;
                                        string puser_logged_into_box = string.Empty;
                                        string puser_date_format = string.Empty;
                                        string puser_time_format = string.Empty;
                                        string pDomainStarttrial = string.Empty;
                                        string pDomainEndtrial = string.Empty;

                                        // Fetches the domain-level settings for purl through out
                                        // parameters. The local defaults above are always
                                        // overwritten, because an out argument must be assigned by
                                        // the callee.
                                        MainFrameControl.getDomainInformation(purl, out blnisAdDomain, out blnDomainPreferences, out pblnemployeeInvitationFlag, out pblnemployeeModeratorFlag, out domainId, out pdomain_email_name, out pdomain_plan, out pdomainenable_sync, out access, out pdomain_setting_delete_chat, out pdomain_setting_delete_team, out pdomain_enable_messages, out pdomain_enable_poll, out pdomain_enable_question, out penable_status_update, out pprofile_label_singular, out pprofile_label_plural, out phuddle_enabled, out pstorage_location, out puser_logged_into_box, out puser_date_format, out puser_time_format, out pDomainStarttrial, out pDomainEndtrial);



                                        // When the domain's access value equals IA in any case,
                                        // the client logs out and offers to open the site in the
                                        // browser instead. The account is not added, and
                                        // CurrentSite is not filled.
                                        if (access.ToUpper() == "IA")
                                        {

                                            // The session ID is captured before LogoutProcess
                                            // runs. The browser link uses the value held when this
                                            // login was processed.
                                            string str_utl_session_id = Constants.SESSION_ID;
                                            MainFrameControl.footerUserControl.LogoutProcess();
                                            // string.Format gets purl, but the format text has no
                                            // placeholder, so the message is shown exactly as
                                            // written.
                                            string strmessage = string.Format("Please login to your Social Intranet using the browser to get the best experience.", purl);
                                            SeldaTra.ConnectorHelper.ShowMessage(strmessage, SeldaTra.Constants.STR_OFFICECHAT, SeldaTra.Constants.GOTO_INTRANET, SeldaTra.Constants.STR_ERROR, MainFrameControl.mainApplicationWindowObject, string.Empty, false, true, false);
                                            // ShowMessage reports the user's choice through the
                                            // static mstrResult. Only "YES", in any case, opens
                                            // the browser.
                                            if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
                                            {
                                                try
                                                {
                                                    string strpurl = purl;
                                                    if (!strpurl.StartsWith("http"))
                                                    {
                                                        strpurl = "https://" + strpurl;
                                                    }
                                                    else if (!strpurl.StartsWith("https"))
                                                    {
                                                        strpurl = strpurl.Replace("http://", "https://");
                                                    }

                                                    ProcessStartInfo sInfo = new ProcessStartInfo();

                                                    // The site's home page URL carries the captured
                                                    // session ID as a query value. Passing the URL as
                                                    // FileName relies on shell execution to open it with
                                                    // the default browser.
                                                    sInfo.FileName = String.Format("{0}/sites/home?felix_session_id={1}", strpurl, str_utl_session_id);
                                                    try
                                                    {
                                                        System.Diagnostics.Process.Start(sInfo);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Helper.WriteToLogFile("OnLoggedIn ex_1::" + ex.Message);
                                                    }

                                                }

                                                catch (Exception ex)
                                                {
                                                    Helper.WriteToLogFile("mnuHome_Click" + ex.Message);
                                                }
                                            }
                                           
                                        }
                                        else
                                        {

                                            // The account record is written on a separate thread,
                                            // so the UI thread can fill CurrentSite and update the
                                            // screen straight away. The thread runs alongside the
                                            // rest of this callback, so its own CurrentSite
                                            // assignment may land before or after the one made
                                            // below.
                                            if (mThreadStart == null)
                                            {
                                                mThreadStart = () =>
                                                {
                                                    try
                                                    {
                                                        SeldaTra.AccountConfiguration accountConfig = new SeldaTra.AccountConfiguration(false);
                                                        AccountDocument doc = accountConfig.GetDocumentDetails();
                                                        string tenantName = string.Empty;
                                                        if (doc != null)
                                                        {
                                                            // The tenant name saved with the account is taken
                                                            // from the existing stored account. It stays empty
                                                            // on the first login on this machine.
                                                            tenantName = doc.pstrUsersDomainURLS;
                                                        }

                                                        // Adds or updates the stored account with the
                                                        // password-login values gathered above, including
                                                        // the cookie, push URLs, domain settings and premium
                                                        // flag.
                                                        accountConfig.Add("MangoApps", purl, pusername, ppassword, string.Empty, string.Empty, 0, true, blnisAdDomain, blnDomainPreferences, pblnemployeeInvitationFlag, pblnemployeeModeratorFlag, lstrCookies, true, strUserImgSourceFile, strUserName, strUserID, strSessionID, strpush_url, emailid, strUserType, pdomain_email_name, pdomain_plan, pdomainenable_sync, has_default_photo, puserenable_sync, secondaryPushUrl, 0, ISPremiumAccount, tenantName, pdomain_setting_delete_chat, pdomain_setting_delete_team, pdomain_enable_messages, pdomain_enable_poll, pdomain_enable_question, penable_status_update, pprofile_label_singular, pprofile_label_plural, pmsg_settings, phuddle_enabled, pstorage_location, puser_logged_into_box, puser_date_format, puser_time_format, pDomainStarttrial, pDomainEndtrial);
                                                        if (doc == null)
                                                        {
                                                            // On a first login there was no stored document
                                                            // before Add, so it is read again to build the site
                                                            // from the record just written.
                                                            doc = accountConfig.GetDocumentDetails();
                                                        }
                                                        MainFrameControl.CurrentSite = MainFrameControl.GetSite(doc);
                                                    }
                                                    catch (Exception)
                                                    {
                                                        // Failures inside the thread are logged at info
                                                        // level without the exception details and do not
                                                        // reach the UI.
                                                        Helper.WriteToLogFile("lthrThread UC_LOGIN MainFrameControl.GetSite :", LoggingLevel.Info);
                                                    }
                                                };
                                            }
                                            Thread lthrThread = new Thread(mThreadStart);
                                            // The apartment state must be set before Start,
                                            // because a thread's apartment cannot be changed once
                                            // it is running.
                                            lthrThread.SetApartmentState(ApartmentState.STA);
                                            lthrThread.Start();
                                            MainFrameControl.domainID = domainId;
                                            
                                            // CurrentSite is filled straight from the values
                                            // parsed on the UI thread. AuthenticationKey and
                                            // Domain are blanked, Rank and lastSuccessfullPort are
                                            // set to 0, and Status is set to true.
                                            MainFrameControl.CurrentSite = MainFrameControl.GetSite();

                                            MainFrameControl.CurrentSite.URL = purl;
                                            MainFrameControl.CurrentSite.AuthenticationKey = string.Empty;
                                            MainFrameControl.CurrentSite.Cookies = lstrCookies;
                                            MainFrameControl.CurrentSite.CurrentSiteNavigationPath = purl;
                                            MainFrameControl.CurrentSite.Domain = string.Empty;
                                            MainFrameControl.CurrentSite.isADDomain = blnisAdDomain;
                                            MainFrameControl.CurrentSite.isblnemployeeInvitationFlag = pblnemployeeInvitationFlag;
                                            MainFrameControl.CurrentSite.isblnemployeeModeratorFlag = pblnemployeeModeratorFlag;
                                            MainFrameControl.CurrentSite.isInviteSetting = blnDomainPreferences;
                                            MainFrameControl.CurrentSite.isMangoAppSite = true;
                                            MainFrameControl.CurrentSite.Name = "MangoApps";
                                            MainFrameControl.CurrentSite.Password = ppassword;
                                            MainFrameControl.CurrentSite.pushURL = strpush_url;
                                            MainFrameControl.CurrentSite.secondaryPushUrl = secondaryPushUrl;
                                            MainFrameControl.CurrentSite.Rank = 0;
                                            MainFrameControl.CurrentSite.SessionID = strSessionID;
                                            MainFrameControl.CurrentSite.Status = true;
                                            MainFrameControl.CurrentSite.UserID = pusername;
                                            MainFrameControl.CurrentSite.UserName = strUserName;
                                            MainFrameControl.CurrentSite.UserPhoto = strUserImgSourceFile;
                                            MainFrameControl.CurrentSite.UserPrimaryID = strUserID;
                                            MainFrameControl.CurrentSite.EmailID = emailid;
                                            MainFrameControl.CurrentSite.userType = strUserType;
                                            MainFrameControl.CurrentSite.domain_email_name = pdomain_email_name;
                                            MainFrameControl.CurrentSite.domain_plan = pdomain_plan;
                                            MainFrameControl.CurrentSite.has_default_photo = has_default_photo;
                                            MainFrameControl.CurrentSite.userenable_sync = puserenable_sync;
                                            MainFrameControl.CurrentSite.lastSuccessfullPort = 0;
                                            MainFrameControl.CurrentSite.domain_enable_messages = pdomain_enable_messages;
                                            MainFrameControl.CurrentSite.profile_label_singular = pprofile_label_singular;
                                            MainFrameControl.CurrentSite.profile_label_plural = pprofile_label_plural;
                                            MainFrameControl.CurrentSite.domain_enable_poll = pdomain_enable_poll;
                                            MainFrameControl.CurrentSite.domain_enable_question = pdomain_enable_question;
                                            MainFrameControl.CurrentSite.enable_status_update = penable_status_update;
                                            MainFrameControl.CurrentSite.msg_settings = pmsg_settings;

                                            // Called after the singular and plural profile labels
                                            // have been stored on CurrentSite.
                                            MainFrameControl.setProfileLableAsPerDomainSettings();

                                            // Maps the domain plan to a security label by
                                            // case-insensitive substring, checked in the order
                                            // enterprise, basic, premium, and the first match
                                            // wins. For example, "Premium Enterprise" becomes
                                            // "Very High". A plan matching none of the three
                                            // leaves security_level unchanged.
                                            if (MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper()))
                                            {
                                                MainFrameControl.CurrentSite.security_level = "Very High";

                                            }
                                            else if (MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("basic".ToUpper()))
                                            {
                                                MainFrameControl.CurrentSite.security_level = "Standard";

                                            }
                                            else if (MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("premium".ToUpper()))
                                            {
                                                MainFrameControl.CurrentSite.security_level = "High";
                                            }



                                            // The logged-in user ID and name are published through
                                            // the SeldaTra Constants before either branch below
                                            // runs.
                                            SeldaTra.Constants.LOGGED_IN_USER_ID = strUserID;
                                            SeldaTra.Constants.LOGGED_IN_USER_NAME = strUserName;
                                            MainFrameControl.headertabUserControl.has_default_photo = has_default_photo;
                                            // A first login, "Y" in any case, stops here. The
                                            // request data is released early, the animation stops
                                            // and the change-password flow is shown. The logged-in
                                            // state is not set and no socket is opened.
                                            if (intFirstLogin.ToUpper().Equals("Y"))
                                            {
                                                count++;
                                                request.nullifySoldaFenDataObject(request);
                                                if (showAnimationTimer != null && showAnimationTimer.IsEnabled)
                                                {
                                                    showAnimationTimer.Stop();

                                                }

                                                MainFrameControl.ChangePasswordFlowUI(false);

                                            }
                                            else
                                            {
                                                int notificationCount = 0;
                                                // The logged-in state is written to the document
                                                // config and to both Constants classes, so code
                                                // reading either one sees the login. LoggedInUser is
                                                // set to 0.
                                                SeldaTra.DocUserConfig.document.LoggedInState = (int)MangoUtilConstants.LoggedInState.Loggedin;
                                                SeldaTra.DocUserConfig.document.LoggedInUser = notificationCount;
                                                SeldaTra.Constants.loggedInState = (int)MangoUtilConstants.LoggedInState.Loggedin;
                                                Constants.loggedInState = (int)MangoUtilConstants.LoggedInState.Loggedin;


                                                if (strpush_url != string.Empty)
                                                {
                                                    // The push socket is started only when the
                                                    // user-details table supplied a non-empty push URL.
                                                    InitializeSocketConnection(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl);
                                                }
                                                MainFrameControl.UpdateSuccessfullLoginUI();

                                            }

                                            // Logs an analytics success event. The event is sent
                                            // for first logins as well as normal ones.
                                            SeldaTra.GoogleAnalyticsLogger.LogEvent("Account Management", "Login", "Success");
                                        }
                                    }
                                }
                                else
                                {

                                    // The user-details table was empty, or its first cell was the
                                    // exact text "Login Failed". The raw response text is shown
                                    // through UpdateLoginUI.
                                    request.mobjConnector.FormName = string.Empty;

                                    MainFrameControl.UpdateLoginUI(strResponse);
                                }
                            }
                            else
                            {


                                // Reached when the configuration check failed or the second factor
                                // did not pass. It hides the message and dim grids, stops both
                                // timers, re-enables the sign-out menus and puts the login label
                                // back in place of the progress text. Any error message was
                                // already shown in the data-set checks above.
                                MainFrameControl.gridMessage.Visibility = Visibility.Collapsed;
                                MainFrameControl.gridDim.Visibility = Visibility.Collapsed;
                                MainFrameControl.MessageGridHideTimer.Stop();
                                MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                                MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                                MainFrameControl.headertabUserControl.mnuSignout.IsEnabled = true;
                                MainFrameControl.loginUserControl.lblProgress.Visibility = Visibility.Collapsed;
                                MainFrameControl.loginUserControl.lblLogin.Visibility = Visibility.Visible;


                            }
                        }
                    }
                    if (request != null)
                    {
                        // Releases the request data for every path that reaches this point without
                        // an exception. On the first-login path this is the second release of the
                        // same request.
                        request.nullifySoldaFenDataObject(request);
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("OnLoggedIn" + ex.Message);
                }
            }));
        }


        /// <summary>
        /// Starts a username and password login. It records the direct login method and checks that
        /// some network interface is up. It then creates a connector for purl, subscribes
        /// OnLoggedIn and calls Authenticate on the site URL joined with the login API path. The
        /// result arrives later through LoginResponseEvent. With no network, or if setup throws,
        /// the progress UI is reset on the UI thread and an error message is shown.
        /// </summary>
        public void doLogin(string purl, string pusername, string ppassword)
        {
            SeldaTra.Constants.LOGIN_METHOD = (int)LoginMethodForAuthentication.DirectWithUserNameAndPassword;
            // GetIsNetworkAvailable is true when any interface other than loopback or tunnel is
            // up. It does not show that the server can be reached, and a server failure instead
            // comes back through the response event.
            bool bln = NetworkInterface.GetIsNetworkAvailable();
            try
            {
                if (bln)
                {
                    string strResponse = string.Empty;
                    FenroDorJsonConnector mangoAppsJsonConnector = new FenroDorJsonConnector(purl);
                    mangoAppsJsonConnector.FormName = "AddAccount";
                    mangoAppsJsonConnector.LoginResponseEvent += OnLoggedIn;
                    // The handler is subscribed before Authenticate is called, so a response
                    // raised during the call still reaches OnLoggedIn, which unsubscribes itself.
                    mangoAppsJsonConnector.Authenticate(purl + ServiceAPIs.LoginAPI.URL, pusername, ppassword, MangoAppsJSONFields.LoginFields.LOGIN_METHOD_NORMALLOGIN, false, null, true);
                }
                else
                {
                    // Queued on MainFrame's dispatcher, so the controls are updated on the UI
                    // thread whichever thread called doLogin.
                    MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            MainFrameControl.gridMessage.Visibility = Visibility.Collapsed;
                            MainFrameControl.gridDim.Visibility = Visibility.Collapsed;
                            MainFrameControl.MessageGridHideTimer.Stop();
                            MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                            MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                            MainFrameControl.headertabUserControl.mnuSignout.IsEnabled = true;
                            MainFrameControl.loginUserControl.lblProgress.Visibility = System.Windows.Visibility.Collapsed;
                            MainFrameControl.loginUserControl.lblLogin.Visibility = System.Windows.Visibility.Visible;
                            SeldaTra.ConnectorHelper.ShowMessage("No network available!!! Try again.", "Unable To Connect", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false, false);


                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UC_LoginScreeb.cs  doLogin Ex_" + ex.Message);
                        }
                    }));

                }
            }


            catch (Exception)
            {

                // Setup errors are not logged here. The UI is reset and the generic
                // unexpected-error text is shown.
                MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                {
                    try
                    {
                        MainFrameControl.gridMessage.Visibility = Visibility.Collapsed;
                        MainFrameControl.MessageGridHideTimer.Stop();
                        MainFrameControl.gridDim.Visibility = Visibility.Collapsed;

                        MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                        MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                        MainFrameControl.headertabUserControl.IsEnabled = true;
                        MainFrameControl.loginUserControl.lblProgress.Visibility = System.Windows.Visibility.Collapsed;
                        SeldaTra.ConnectorHelper.ShowMessage(Constants.STR_UNEXPECTED_ERROR, "Unable To Connect", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false, false);
                    }
                    catch (Exception ex1)
                    {
                        Helper.WriteToLogFile("UC_LoginScreeb.cs  doLogin Ex1_" + ex1.Message);
                    }
                }));

            }
        }

        /// <summary>
        /// verifies the 2fa flow if the organization has enabled the Security level High
        /// </summary>
        /// <param name="ldtUserDetails"></param>
        /// <returns></returns>
        public bool Verify2Fa(DataTable ldtUserDetails)
        {
            // Returns true, meaning no extra check is needed, unless every one of these holds: the
            // configurations table has all four columns, its first row's plan contains lowercase
            // "enterprise" (case-sensitive), TwoFactorAuth is non-empty, and AuthStillValid equals
            // "FALSE" in any case. Then the result is false unless an auth URL exists and the
            // browser window reports success. For example, a plan written "Enterprise" fails the
            // Contains check, so the method returns true.
            bool isUserAuthenticated = true;
            if (MainFrameControl != null && MainFrameControl.AuthenticationConfigurations != null && MainFrameControl.AuthenticationConfigurations.Columns.Contains(MangoAppsJSONFields.DomainFields.DomainPlan) &&
                MainFrameControl.AuthenticationConfigurations.Columns.Contains(MangoAppsJSONFields.DomainFields.TwoFactorAuth) && MainFrameControl.AuthenticationConfigurations.Columns.Contains(MangoAppsJSONFields.DomainFields.AuthStillValid)
                 && MainFrameControl.AuthenticationConfigurations.Columns.Contains(MangoAppsJSONFields.DomainFields.AuthUrl))
            {

                #region "Action Definitions"
                Action lActionShowWebbrowser = null;
                #endregion

                {
                    var authConfigs = MainFrameControl.AuthenticationConfigurations.AsEnumerable();
                    var authConfig = authConfigs.FirstOrDefault();
                    if (authConfig != null && authConfig.Field<string>(MangoAppsJSONFields.DomainFields.DomainPlan).Contains("enterprise") &&
                        !string.IsNullOrEmpty(authConfig.Field<string>(MangoAppsJSONFields.DomainFields.TwoFactorAuth)))
                    {
                        // false.ToString() gives "False", and both sides are upper-cased, so
                        // "false", "FALSE" and "False" all mean the earlier authentication has
                        // lapsed.
                        if (false.ToString().ToUpper().Equals(authConfig.Field<string>(MangoAppsJSONFields.DomainFields.AuthStillValid).ToUpper()))
                        {
                            isUserAuthenticated = false;
                            // With no auth URL the result stays false. The caller then resets the
                            // login UI without starting the app session.
                            if (!string.IsNullOrEmpty(authConfig.Field<string>(MangoAppsJSONFields.DomainFields.AuthUrl)))
                            {
                                // Invoke runs the window code synchronously on the UI dispatcher.
                                // When called from OnLoggedIn it is already on that thread, so it
                                // runs inline and the result is set before the method returns.
                                mobjMainFrameControl.Dispatcher.Invoke(lActionShowWebbrowser = () =>
                                {
                                    try
                                    {
                                        // The browser window gets the auth URL and the session ID
                                        // from the first user-details row, so that table must have
                                        // a row with a session_id column. The dialog is shown only
                                        // if the window does not already report success. Its
                                        // IsSuccess after closing becomes the result. An exception
                                        // is logged and leaves the result false.
                                        MangoWebBrowser showAuthenticationWebBrowser = new MangoWebBrowser(authConfig.Field<string>(MangoAppsJSONFields.DomainFields.AuthUrl), ldtUserDetails.Rows[0]["session_id"].ToString());
                                        if (!showAuthenticationWebBrowser.IsSuccess)
                                        {
                                            showAuthenticationWebBrowser.ShowDialog();
                                        }
                                        isUserAuthenticated = showAuthenticationWebBrowser.IsSuccess;
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("UC_LoginScreeb.cs  Verify2Fa Ex_" + ex.Message);
                                    }
                                });
                            }
                        }
                    }
                }
            }
            return isUserAuthenticated;
        }

        /// <summary>
        /// Logs the call and passes all push and identity values unchanged to MainFrame, which owns
        /// the socket connection.
        /// </summary>
        public void InitializeSocketConnection(string strpush_url, string strUserID, string strUserName, string strUserImgSourceFile, string strSessionID, string secondaryPushUrl)
        {
            Helper.WriteToLogFile("inside UC_LOGIN InitializeSocketConnection calling StartClient", LoggingLevel.Info);
            MainFrameControl.InitializeSocketConnection(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl);
        }

        /// <summary>
        /// Animates the progress label by counting the dots after the "Logging in." prefix and
        /// adding one, wrapping after six. For example, "Logging in." followed by 3 dots gives 3,
        /// which becomes 4, and PadRight to the prefix length plus 4 gives the prefix and 4 dots.
        /// At 6 the count returns to 0. With the 100 ms interval a full cycle takes seven ticks,
        /// and every tick also writes an info log line.
        /// </summary>
        public void showAnimationTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside showAnimationTimer_Tick ----LoginScreen", LoggingLevel.Info);
            // Replace removes the prefix wherever it occurs. If the content does not start with
            // the prefix, the whole text length is counted, which resets the animation to the bare
            // prefix once it is more than 6.
            int p_int_Index = lblProgress.Content.ToString().Replace("Logging in.", string.Empty).Length;

            if (p_int_Index < 6)
            {
                p_int_Index++;
            }
            else
            {
                p_int_Index = 0;
            }

            lblProgress.Content = "Logging in.".PadRight("Logging in.".Length + p_int_Index, '.');
        }

        private void lblLogin_MouseEnter_1(object sender, MouseEventArgs e)
        {
            // Hover turns the login label's text black, and MouseLeave turns it white again. Its
            // background comes from refreshResourceBundleUI.
            lblLogin.Foreground = Brushes.Black;

        }

        private void lblLogin_MouseLeave_1(object sender, MouseEventArgs e)
        {
            lblLogin.Foreground = Brushes.White;

        }

        private void txtDomainURL_KeyDown(object sender, KeyEventArgs e)
        {
            string purlTemp = txtDomainURL.Text;
            // Pressing Return in the domain box starts the login handler, the same way the button
            // does.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btnLogin_Click(null, null);
            }
        }


        /// <summary>
        /// Opens the help page through shell execution with a fixed URL. The inner catch logs a
        /// failure to start the browser, and the outer catch logs failures while preparing it.
        /// </summary>
        private void imgInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ProcessStartInfo sInfo = new ProcessStartInfo();
                sInfo.FileName = "http://teamtalk.example/help/";
                try
                {
                    Process.Start(sInfo);

                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("imgInfo_MouseLeftButtonDown ex_1::" + ex.Message);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("imgInfo_MouseLeftButtonDown" + ex.Message);
            }
        }

        private void chkboxRemember_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked share this body. Each reads the checkbox's current state and
            // stores it, so the stored flag always follows the checkbox.
            bool saveRemember = (bool)chkboxRemember.IsChecked;
            SaveRememberData(saveRemember);
        }

        private void SaveRememberData(bool check)
        {

            // Only the in-memory document is changed. This method does not call
            // DocUserConfig.SaveUserDocumentConfig itself.
            DocUserConfig.document.RemenberLoginData = check;
        }

        private void chkboxRemember_Unchecked(object sender, RoutedEventArgs e)
        {
            bool saveRemember = (bool)chkboxRemember.IsChecked;
            SaveRememberData(saveRemember);
        }
        #region "Login Methods"
        /// <summary>
        /// Starts a cookie-based login. It stores the numeric login method, swaps the login label
        /// for the animated progress text and starts a new 100 ms animation timer. It then disables
        /// both sign-out menus, dims the frame and starts doLoginWithGoogleAPI on a thread-pool
        /// thread through delegate BeginInvoke. Each call creates and starts another timer and
        /// assigns it to showAnimationTimer.
        /// </summary>
        public void LoginWithGoogleAuthentication(string purl, int loginMethod)
        {


            Constants.LOGIN_METHOD = loginMethod;
            lblLogin.Visibility = System.Windows.Visibility.Hidden;
            lblProgress.Visibility = System.Windows.Visibility.Visible;

            showAnimationTimer = new DispatcherTimer();
            showAnimationTimer.Interval = TimeSpan.FromMilliseconds(100);
            this.showAnimationTimer.Tick += new EventHandler(showAnimationTimer_Tick);
            this.showAnimationTimer.Start();
            MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = false;
            MainFrameControl.headertabUserControl.mnuSignout.IsEnabled = false;
            MainFrameControl.gridDim.Visibility = System.Windows.Visibility.Visible;

            GoogleAuthenticateDelegate autheDelegate = new GoogleAuthenticateDelegate(doLoginWithGoogleAPI);
            // No callback or EndInvoke is used. The outcome is reported only through the
            // connector's GoogleAuthLoginResponseEvent, or through the no-network message.
            autheDelegate.BeginInvoke(purl, null, null);

        }

        /// <summary>
        /// login event fired for google authentication method once the user succesffully logs in 
        /// </summary>
        /// <param name="sender"></param>
        public void OnGoogleAuthLoggedIn(object sender)
        {
            // The body is not wrapped in a dispatcher Invoke or a top-level try, so it runs on the
            // thread that raised the event. UpdateLoginUI and UpdateSuccessfullLoginUI are queued
            // through BeginInvoke. The out variables below are overwritten by
            // getDomainInformation, and the remaining defaults are used only on paths that never
            // reach it.
            DataTable dt = new DataTable();
            string cookies = Constants.COOKIE;
            bool blnisAdDomain = false;
            string domainEmailDisplayName = string.Empty;
            bool blnDomainPreferences = false;
            bool pblnemployeeInvitationFlag = false;
            string domainId = string.Empty;
            string domainPlan = string.Empty;
            string pdomain_setting_delete_chat = string.Empty;
            string pdomain_setting_delete_team = string.Empty;
            string pdomainenable_sync = string.Empty;
            string puserenable_sync = "N";
            bool pblnemployeeModeratorFlag = false;
            string has_default_photo = "false";
            string intFirstLogin = "false";
            string access = string.Empty;

            string pprofile_label_singular = string.Empty;
            string pprofile_label_plural = string.Empty;

            bool pdomain_enable_messages = true;
            bool pdomain_enable_poll = true;
            bool pdomain_enable_question = true;

            bool penable_status_update = true;

            bool phuddle_enabled = false;
            string pstorage_location = string.Empty;
            string puser_logged_into_box = string.Empty;
            string puser_date_format = string.Empty;
            string puser_time_format = string.Empty;
            string pDomainStarttrial = string.Empty;
            string pDomainEndtrial = string.Empty;

            SoldaFen request = (SoldaFen)sender;
            // Unsubscribes first, so a later response on the same connector does not run this
            // handler again.
            request.mobjConnector.GoogleAuthLoginResponseEvent -= new FenroDorJsonConnector.NotifyGoogleAuthLoginResponseEvent(OnGoogleAuthLoggedIn);
            string purl = request.requestData.domainURL;
            MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
            string strResponse = request.requestData.strResponse;
            // Same trimmed, case-insensitive check for a whole-response "Login Failed" as in
            // OnLoggedIn. On a match the message is queued for the login UI and the request is
            // released at the end.
            if (strResponse.Trim().ToLower() == "Login Failed".ToLower())
            {
                request.mobjConnector.FormName = string.Empty;
                MainFrameControl.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoUpdateUIDelegate1(MainFrameControl.UpdateLoginUI), strResponse);
            }
            else
            {
                dt = request.mobjConnector.GetLoginDetails(strResponse);

                string pusername = string.Empty;
                // These stay empty on this path. Any stored account with a URL other than purl, or
                // a non-empty user ID or password, therefore counts as a different account and
                // triggers clearAccountRelatedData.
                string pppassword = string.Empty;
                if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0].ToString() != "Login Failed")
                {
                    // A user-details table with both status and message columns is treated as an
                    // error. The message is queued for the login UI, the request is released and
                    // the handler returns before any state changes.
                    if (dt.Columns.Contains("status") && dt.Columns.Contains("message"))
                    {
                        request.mobjConnector.FormName = string.Empty;
                        string strMessage = dt.Rows[0]["message"].ToString();
                        request.mobjConnector.FormName = string.Empty;
                        MainFrameControl.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoUpdateUIDelegate1(MainFrameControl.UpdateLoginUI), strMessage);
                        request.nullifySoldaFenDataObject(request);
                        return;
                    }


                    string strUserID = string.Empty;
                    try
                    {
                        AccountConfiguration accounts = new AccountConfiguration(false);
                        if (accounts != null)
                        {
                            AccountDocument account = accounts.GetDocumentDetails();
                            if (account != null)
                            {
                                if (!account.pstrURL.Equals(purl) || !account.pstrUserID.Equals(pusername) || !account.pstrPassword.Equals(pppassword))
                                {
                                    clearAccountRelatedData();
                                    SeldaTra.DocUserConfig.document.uploadLocation = string.Empty; //Set the userspecific uploadlocation
                                }
                            }
                            else
                            {
                                // When no account is stored yet, local account data is also
                                // cleared before the new one is written.
                                clearAccountRelatedData();
                                SeldaTra.DocUserConfig.document.uploadLocation = string.Empty; //Set the userspecific uploadlocation
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // If reading or clearing the stored account throws, the sign-out menus are
                        // re-enabled on the UI thread and the login carries on.
                        MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                        {
                            try
                            {
                                MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                                MainFrameControl.headertabUserControl.mnuSignout.IsEnabled = true;                              
                            }
                            catch (Exception ex2)
                            {
                                Helper.WriteToLogFile("UC_LoginScreeb.cs  OnGoogleAuthLoggedIn Ex_" + ex2.Message);
                            }
                        }));
                    }
                    // Read without a column check, so IS_FIRST_LOGIN must be present. On this path
                    // the value is only stored and does not select a change-password flow.
                    intFirstLogin = dt.Rows[0][DataTableName.USERDetails.IS_FIRST_LOGIN].ToString();

                    // this contains if the other user is logged in with the user credentials then flag is set to False, indicating
                    // the user is wither senidng invitation or not.
                    if (dt.Columns.Contains(DataTableName.USERDetails.USER_ALREADY_LOGGED_IN) && dt.Rows[0][DataTableName.USERDetails.USER_ALREADY_LOGGED_IN].ToString() == "false")
                    {
                        FirstTimeLogin = "false";
                    }

                    if (dt.Columns.Contains(DataTableName.USERDetails.ENABLE_SYNC))
                    {
                        puserenable_sync = dt.Rows[0][DataTableName.USERDetails.ENABLE_SYNC].ToString();
                    }
                    // These columns are read without a Contains check and must exist. Unlike
                    // OnLoggedIn there is no catch here, so a missing column throws back to
                    // whoever raised the event.
                    has_default_photo = dt.Rows[0][DataTableName.USERDetails.HAS_DEFAULT_PHOTO].ToString();
                    string strUserImgSourceFile = dt.Rows[0][DataTableName.USERDetails.IMAGE_URL].ToString();
                    string strUserName = dt.Rows[0]["name"].ToString();
                    string emailid = dt.Rows[0]["email"].ToString();
                    string strUserType = dt.Rows[0]["user_type"].ToString();
                    string strpush_url = string.Empty;
                    string strSessionID = string.Empty;
                    string secondaryPushUrl = string.Empty;
                    if (dt.Columns.Contains("push_url"))
                    {
                        strpush_url = dt.Rows[0]["push_url"].ToString();
                        strUserID = dt.Rows[0]["id"].ToString();
                        // The session ID is the text between the first and second '=' in the
                        // cookie string. "sid=abc" gives "abc", and "a=b=c" gives "b". The cookie
                        // must contain '=' for index 1 to exist. strUserID is also set only inside
                        // this block, so it stays empty when push_url is absent.
                        strSessionID = cookies.Split('=')[1];
                    }

                    bool ISPremiumAccount = false;
                    if (dt.Columns.Contains(DataTableName.USERDetails.HAS_PREMIUM_ACCOUNT) && dt.Rows[0][DataTableName.USERDetails.HAS_PREMIUM_ACCOUNT] != null)
                    {
                        try
                        {
                            // A value that cannot be converted is logged and leaves
                            // ISPremiumAccount false.
                            ISPremiumAccount = Convert.ToBoolean(dt.Rows[0][DataTableName.USERDetails.HAS_PREMIUM_ACCOUNT]);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UC_LoginScreen---doLogin 2::" + ex.ToString());
                        }
                    }

                    if (dt.Columns.Contains(DataTableName.USERDetails.PUSH_SECONDARY_URL))
                    {
                        secondaryPushUrl = dt.Rows[0][DataTableName.USERDetails.PUSH_SECONDARY_URL].ToString();
                    }


                    // With a non-empty cookie the same cookie is written back to COOKIE, and
                    // SESSION_ID takes the value cut from it.
                    if (cookies != string.Empty)
                    {
                        Constants.COOKIE = cookies;
                        Constants.SESSION_ID = strSessionID;
                    }

                    SeldaTra.Constants.LOGGED_IN_USER_ID = strUserID;
                    SeldaTra.Constants.LOGGED_IN_USER_NAME = strUserName;
                    MainFrameControl.getDomainInformation(purl, out blnisAdDomain, out blnDomainPreferences, out pblnemployeeInvitationFlag, out pblnemployeeModeratorFlag, out domainId, out domainEmailDisplayName, out domainPlan, out pdomainenable_sync, out access, out pdomain_setting_delete_chat, out pdomain_setting_delete_team, out pdomain_enable_messages, out pdomain_enable_poll, out pdomain_enable_question, out penable_status_update, out pprofile_label_singular, out pprofile_label_plural,out phuddle_enabled,out pstorage_location,out puser_logged_into_box,out puser_date_format,out puser_time_format,out pDomainStarttrial,out pDomainEndtrial);

                    // Same IA handling as the password path, compared in any case: log out,
                    // explain, and on "YES" open the site home page with an https URL and the
                    // captured session ID.
                    if (access.ToUpper() == "IA")
                    {

                        string str_utl_session_id = Constants.SESSION_ID;
                        MainFrameControl.footerUserControl.LogoutProcess();
                        string strmessage = string.Format("Please login to your Social Intranet using the browser to get the best experience.", purl);
                        SeldaTra.ConnectorHelper.ShowMessage(strmessage, SeldaTra.Constants.STR_OFFICECHAT, SeldaTra.Constants.GOTO_INTRANET, SeldaTra.Constants.STR_ERROR, MainFrameControl.mainApplicationWindowObject, string.Empty, false, true, false);
                        if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            try
                            {
                                string strpurl = purl;
                                if (!strpurl.StartsWith("http"))
                                {
                                    strpurl = "https://" + strpurl;
                                }
                                else if (!strpurl.StartsWith("https"))
                                {
                                    strpurl = strpurl.Replace("http://", "https://");
                                }

                                ProcessStartInfo sInfo = new ProcessStartInfo();

                                sInfo.FileName = String.Format("{0}/sites/home?felix_session_id={1}", strpurl, str_utl_session_id);
                                try
                                {
                                    System.Diagnostics.Process.Start(sInfo);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("OnGoogleAuthLoggedIn ex_1::" + ex.Message);
                                }

                            }

                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("mnuHome_Click" + ex.Message);
                            }
                        }

                    }
                    else
                    {
                        AccountConfiguration accountConfig = new AccountConfiguration(false);
                        accountConfig.GetDocumentDetails();
                        // The login-method marker is the Google API constant, followed by the
                        // numeric LOGIN_METHOD when it is not 0. For example, method 2 appends
                        // "2".
                        string strLoginMethod = SeldaTra.Constants.LOGIN_METHOD_GOOGLE_API;
                        if (SeldaTra.Constants.LOGIN_METHOD != 0)
                        {
                            strLoginMethod = strLoginMethod + SeldaTra.Constants.LOGIN_METHOD;
                        }
                        // The account is stored without a username or password, and the marker
                        // built above is passed as the sixth argument. The tenant name and both
                        // delete settings are empty, and msg_settings is false.
                        accountConfig.Add("MangoApps", purl, string.Empty, string.Empty, string.Empty, strLoginMethod, 0, true, blnisAdDomain, blnDomainPreferences, pblnemployeeInvitationFlag, pblnemployeeModeratorFlag, cookies, true, strUserImgSourceFile, strUserName, strUserID, strSessionID, strpush_url, emailid, strUserType, domainEmailDisplayName, domainPlan, pdomainenable_sync, has_default_photo, puserenable_sync, secondaryPushUrl, 0, ISPremiumAccount, "", "", "", pdomain_enable_messages, pdomain_enable_poll, pdomain_enable_question, penable_status_update, pprofile_label_singular, pprofile_label_plural,false,phuddle_enabled, pstorage_location,puser_logged_into_box,puser_date_format,puser_time_format,pDomainStarttrial,pDomainEndtrial);
                        AccountDocument doc = accountConfig.GetDocumentDetails();
                        // Unlike the password path, the account is written and CurrentSite is
                        // built from the saved document synchronously, before the login state is
                        // set.
                        MainFrameControl.CurrentSite = MainFrameControl.GetSite(doc);
                        SeldaTra.Constants.LOGGED_IN_USER_ID = MainFrameControl.CurrentSite.UserPrimaryID;
                        MainFrameControl.headertabUserControl.has_default_photo = has_default_photo;
                        int notificationCount = 0;
                        DocUserConfig.document.LoggedInUser = notificationCount;
                        // The logged-in state, LoggedInUser 0 and the domain ID are saved to disk
                        // with SaveUserDocumentConfig before the in-memory Constants are updated.
                        DocUserConfig.document.LoggedInState = 1;
                        DocUserConfig.document.domainID = domainId;
                        DocUserConfig.SaveUserDocumentConfig();
                        Constants.loggedInState = (int)MangoUtilConstants.LoggedInState.Loggedin;
                        SeldaTra.Constants.loggedInState = (int)MangoUtilConstants.LoggedInState.Loggedin;
                        MainFrameControl.domainID = domainId;
                        if (strpush_url != string.Empty)
                        {
                            InitializeSocketConnection(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl);
                        }
                        // The success UI is queued on this control's dispatcher after the socket
                        // setup has been started.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoUpdateUIDelegate(MainFrameControl.UpdateSuccessfullLoginUI));
                    }
                }
                else
                {
                    request.mobjConnector.FormName = string.Empty;

                    MainFrameControl.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoUpdateUIDelegate1(MainFrameControl.UpdateLoginUI), strResponse);
                }
            }
            // Releases the request data for every path except the error-column path, which
            // released it already before returning.
            request.nullifySoldaFenDataObject(request);
        }

        /// <summary>
        /// Runs on a pool thread from LoginWithGoogleAuthentication. It uses MainFrame's
        /// isNetworkAvailable flag instead of querying the interfaces, then authenticates against
        /// the login API using the stored cookie. The response arrives through
        /// GoogleAuthLoginResponseEvent, handled by OnGoogleAuthLoggedIn. Each successful start
        /// also adds a handler to the static invalidGoogleSessionEvent, so after n attempts one
        /// event runs the handler n times.
        /// </summary>
        public void doLoginWithGoogleAPI(string purl)
        {
            bool bln = MainFrameControl.isNetworkAvailable;
            if (bln)
            {
                String strResponse = string.Empty;
                FenroDorJsonConnector mangoAppsJsonConnector = new FenroDorJsonConnector(purl);
                // strResponse is empty at this point, so FormName is exactly "AddAccount", the
                // same name doLogin uses.
                mangoAppsJsonConnector.FormName = "AddAccount" + strResponse;
                mangoAppsJsonConnector.GoogleAuthLoginResponseEvent += OnGoogleAuthLoggedIn;
                mangoAppsJsonConnector.AuthenticateUsingCookie(purl + ServiceAPIs.LoginAPI.URL, true);
                InvalidSessionHandler.invalidGoogleSessionEvent += new InvalidSessionHandler.NotifyInvalidGoogleSessionEvent(InvalidSessionHandler_invalidGoogleSessionEvent);
            }
            else
            {
                // With no network, the progress UI is reset on the UI thread and the retry message
                // is shown. The dim grid is left as it is on this path.
                MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                {
                    try
                    {
                        MainFrameControl.gridMessage.Visibility = Visibility.Collapsed;
                        MainFrameControl.MessageGridHideTimer.Stop();
                        MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                        MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                        MainFrameControl.headertabUserControl.mnuSignout.IsEnabled = true;
                        MainFrameControl.loginUserControl.lblProgress.Visibility = System.Windows.Visibility.Collapsed;
                        MainFrameControl.loginUserControl.lblLogin.Visibility = System.Windows.Visibility.Visible;
                        SeldaTra.ConnectorHelper.ShowMessage("No network available!!! Try again.", "Unable To Connect", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false, false);


                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UC_LoginScreeb.cs  doLoginWithGoogleAPI Ex_" + ex.Message);
                    }
                }));

            }
        }
        #endregion
        private void txtLoginID_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void txtLoginID_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void txtLoginID_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // Trailing spaces are trimmed first, so a domain box holding only spaces counts as
                // empty.
                this.txtDomainURL.Text = this.txtDomainURL.Text.TrimEnd();
                if (this.txtDomainURL.Visibility == Visibility.Collapsed || (this.txtDomainURL.Visibility == Visibility.Visible && txtDomainURL.Text.Length == 0))
                {
                    txtLoginID.Text = txtLoginID.Text.TrimStart();
                    txtLoginID.Text = txtLoginID.Text.TrimEnd();

                    if (Regex.IsMatch(txtLoginID.Text, @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$"))
                    {
                        //Valid email format
                        string[] strComponents = txtLoginID.Text.Split('@');
                        String[] DomainComponents = strComponents[1].Split('.');
                        if (DomainComponents.Length > 2)
                        {
                            txtDomainURL.Text = DomainComponents[0];
                            // Appends every label except the first and last, so a three-label
                            // domain adds one "-" segment and a four-label domain adds two.
                            for (int i = 1; i < DomainComponents.Length - 1; i++)
                            {
                                txtDomainURL.Text += "-" + DomainComponents[i];
                            }
                        }
                        else
                        {
                            txtDomainURL.Text = DomainComponents[0];
                        }
                        string url = "https://" + txtDomainURL.Text + ".teamtalk.example";
                        txtDomainURL.Text = url;
                    }
                }
            }
            catch
            {
            }
        }


        #region "Resource Bundle Methods"

        /// <summary>
        /// Reads the same foreground colour key from the resource bundle for every control. It is
        /// used as the login label's background and as the text colour of the other labels,
        /// checkbox, progress text and links.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            lblLoginID.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            lblPassword.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            lblDomainURL.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            chkboxRemember.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            lblLogin.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            lblProgress.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            hplnkSignup.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            lnkForgotPassword.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));

        }

        /// <summary>
        /// Switches to the alternative employee-login layout. It shows the header image, hides both
        /// sign-up grids, sets the info tooltip and the alternative-login caption, and swaps the
        /// normal grid for gridOctaLogin. It hands this control to gridOcta and hides that grid's
        /// progress label. Errors are logged.
        /// </summary>
        private void ValdeVelChanges()
        {
            try
            {
                imgHeader.Visibility = System.Windows.Visibility.Visible;
                signupGrid.Visibility = Visibility.Collapsed;
                signupGrid1.Visibility = Visibility.Collapsed;
                imgInfo.ToolTip = "e.g. portal.clinicnet.example";
                txtLoginOtherMethod.Text = "ValdeVel Employee Login";
                gridNormalLogin.Visibility = Visibility.Collapsed;
                gridOctaLogin.Visibility = Visibility.Visible;
                gridOcta.UcLogin = this;
                gridOcta.lblProgress.Visibility = Visibility.Collapsed;
                
                // Min and max are set equal to the size, so the main window is fixed at 400 by 700
                // and cannot be resized by the user.
                MainFrameControl.mainApplicationWindowObject.MaxWidth = 400;
                MainFrameControl.mainApplicationWindowObject.MaxHeight = 700;
                MainFrameControl.mainApplicationWindowObject.MinWidth = 400;
                MainFrameControl.mainApplicationWindowObject.MinHeight = 700;
                MainFrameControl.mainApplicationWindowObject.Width = 400;
                MainFrameControl.mainApplicationWindowObject.Height = 700;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_LoginScreeb.cs  ValdeVelChanges Ex_" + ex.Message);
            }
        }
        /// <summary>
        /// will be called when the token gets expired
        /// </summary>
        public void InvalidSessionHandler_invalidGoogleSessionEvent(object sender)
        {
            // Queued on the UI dispatcher and ignored unless the client is in the logged-in state.
            // A stored direct login is reinterpreted from the last character of the stored
            // account's authentication key: "1" selects Google, "2" selects SSO, anything else
            // stays direct. The current tab is marked for refresh. Google and SSO each open their
            // window modally, prefilled with the stored URL and set to auto-login. A direct login
            // is logged out with a server-unreachable message.
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (SeldaTra.Constants.loggedInState == (int)SeldaTra.MangoUtilConstants.LoggedInState.Loggedin)
                    {
                        AccountConfiguration accountConfig = new AccountConfiguration(false);
                        // The stored account must exist, since its authentication key and URL are
                        // read without a null check. A missing account ends in the catch below.
                        AccountDocument account = accountConfig.GetDocumentDetails();
                        if (SeldaTra.Constants.LOGIN_METHOD == (int)SeldaTra.LoginMethodForAuthentication.DirectWithUserNameAndPassword)
                        {
                            if (account.pstrAuthenticationKey.EndsWith("1"))
                            {
                                SeldaTra.Constants.LOGIN_METHOD = (int)SeldaTra.LoginMethodForAuthentication.GoogleAuth;
                            }
                            else if (account.pstrAuthenticationKey.EndsWith("2")) //SSO
                            {
                                SeldaTra.Constants.LOGIN_METHOD = (int)SeldaTra.LoginMethodForAuthentication.SSO;
                            }
                            else
                            {
                                SeldaTra.Constants.LOGIN_METHOD = (int)SeldaTra.LoginMethodForAuthentication.DirectWithUserNameAndPassword;
                            }
                        }
                        SeldaTra.Constants.refreshCurrentTab = true;
                        if (SeldaTra.Constants.LOGIN_METHOD == (int)SeldaTra.LoginMethodForAuthentication.GoogleAuth)
                        {
                            GoogleAppAuthenticationWindow googleAppAuthentication = new GoogleAppAuthenticationWindow();
                            googleAppAuthentication.Owner = MainFrameControl.mainApplicationWindowObject;
                            googleAppAuthentication.loginScreenControl = this;
                            var converter = new System.Windows.Media.BrushConverter();
                            // The prefilled domain text gets a fixed purple colour before the
                            // window is shown.
                            googleAppAuthentication.txtDomainURL.Foreground = converter.ConvertFromString("#FF420584") as Brush;
                            googleAppAuthentication.txtDomainURL.Text = account.pstrURL;
                            googleAppAuthentication.txtDomainURL.Focusable = true;
                            googleAppAuthentication.txtDomainURL.Focus();
                            googleAppAuthentication.autoLogin = true;
                            googleAppAuthentication.ShowDialog();
                        }
                        else if (SeldaTra.Constants.LOGIN_METHOD == (int)SeldaTra.LoginMethodForAuthentication.SSO)
                        {
                            SSOAuthenticationWindow ssoAuthentication = new SSOAuthenticationWindow();
                            ssoAuthentication.Owner = MainFrameControl.mainApplicationWindowObject;
                            ssoAuthentication.loginScreenControl = this;
                            var converter = new System.Windows.Media.BrushConverter();
                            ssoAuthentication.txtDomainURL.Foreground = converter.ConvertFromString("#FF420584") as Brush;
                            ssoAuthentication.txtDomainURL.Text = account.pstrURL;
                            ssoAuthentication.txtDomainURL.Focusable = true;
                            ssoAuthentication.txtDomainURL.Focus();
                            ssoAuthentication.autoLogin = true;
                            ssoAuthentication.ShowDialog();
                        }
                        else
                        {
                            // Direct logins cannot re-authenticate from here, so the user is
                            // logged out first and then shown the checklist message.
                            MainFrameControl.footerUserControl.LogoutProcess();
                            string message = "We were unable to reach the server or it did not properly respond.\n\n" +
                               " Kindly verify the following and try again:" + "\n1. Your Domain URL is correct (e.g. https://demo.teamtalk.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                            SeldaTra.ConnectorHelper.ShowMessage(message, SeldaTra.Constants.OFFICE_CHAT, SeldaTra.Constants.STR_OK, SeldaTra.Constants.STR_ERROR, MainFrameControl.mainApplicationWindowObject, "", false, false, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_LoginScreeb.cs  InvalidSessionHandler_invalidGoogleSessionEvent Ex_" + ex.Message);
                }
            }));
        }
        #endregion
        private void buttonSSO_Click(object sender, RoutedEventArgs e)
        {
        }

        private void buttonGoogleAuth_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void buttonGoogleAuth_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void buttonSSO_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void buttonSSO_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void buttonGoogleAuth_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            try
            {
                // The forced-update gate needs all four conditions, checked left to right:
                // forceUpdate is set, a downloaded build path is stored, the version comparison
                // between the client and the downloaded build succeeds, and the file exists.
                // Because && short-circuits, File.Exists runs only when the first three pass. When
                // the gate holds, the Google window is not opened.
                if (SeldaTra.DocUserConfig.document.forceUpdate && SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded != string.Empty && Helper.GetCompareVerionNumber(MainFrameControl.clientVersion, SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded) && File.Exists(SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded))
                {

                    string caption = string.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    string messagestr = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1}.\n\nYou will be unable to sign in until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded);
                    SeldaTra.ConnectorHelper.ShowMessage(messagestr, caption, "Install now", "Exclamation", MainFrameControl.mainApplicationWindowObject, "", false, false, false);
                    if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        try
                        {
                            // Starts the downloaded installer. Any failure to start it is ignored
                            // without logging.
                            Helper.StartProcess(SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded, string.Empty, false, false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    // Opens the Google sign-in window modally over the main window. When it
                    // closes, the button's focus visual is cleared and keyboard focus returns to
                    // the domain box.
                    GoogleAppAuthenticationWindow googleAppAuthentication = new GoogleAppAuthenticationWindow();
                    googleAppAuthentication.Owner = this.mobjMainFrameControl.mainApplicationWindowObject;
                    googleAppAuthentication.loginScreenControl = this;
                    googleAppAuthentication.txtDomainURL.Focusable = true;
                    googleAppAuthentication.txtDomainURL.Focus();
                    googleAppAuthentication.ShowDialog();

                    buttonGoogleAuth.FocusVisualStyle = null;
                    txtDomainURL.Focusable = true;
                    txtDomainURL.Focus();
                }
                // SpecialLogin is set and saved whichever branch ran, including when only the
                // update prompt was shown.
                SeldaTra.DocUserConfig.document.SpecialLogin = true;
                SeldaTra.DocUserConfig.SaveUserDocumentConfig();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("buttonGoogleAuth_MouseLeftButtonDown" + ex.Message);
            }
        }

        private void buttonSSO_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            try
            {
                // Same forced-update gate as the Google button. A mandatory downloaded upgrade is
                // offered instead of opening the SSO window.
                if (SeldaTra.DocUserConfig.document.forceUpdate && SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded != string.Empty && Helper.GetCompareVerionNumber(MainFrameControl.clientVersion, SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded) && File.Exists(SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded))
                {

                    string caption = string.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    string messagestr = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1}.\n\nYou will be unable to sign in until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded);
                    SeldaTra.ConnectorHelper.ShowMessage(messagestr, caption, "Install now", "Exclamation", MainFrameControl.mainApplicationWindowObject, "", false, false, false);
                    if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        try
                        {
                            Helper.StartProcess(SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded, string.Empty, false, false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    // Opens the SSO window modally over the main window, then clears that window's
                    // focus visual and returns keyboard focus to the domain box.
                    SSOAuthenticationWindow googleAppAuthentication = new SSOAuthenticationWindow();
                    googleAppAuthentication.Owner = this.mobjMainFrameControl.mainApplicationWindowObject;
                    googleAppAuthentication.loginScreenControl = this;
                    googleAppAuthentication.txtDomainURL.Focusable = true;
                    googleAppAuthentication.txtDomainURL.Focus();
                    googleAppAuthentication.ShowDialog();
                    googleAppAuthentication.FocusVisualStyle = null;
                    txtDomainURL.Focusable = true;
                    txtDomainURL.Focus();
                }
                // As with the Google button, SpecialLogin is set and saved whether the SSO window
                // or the update prompt was shown.
                SeldaTra.DocUserConfig.document.SpecialLogin = true;
                SeldaTra.DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("buttonSSO_MouseLeftButtonDown" + ex.Message);
            }
        }

        public void btnLoginOtherMethods_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Switches from the username and password grid to the alternative login-methods grid.
            // btnLoginUserIDPassword_MouseLeftButtonDown switches back.
            gridMFW.Visibility = Visibility.Collapsed;
            gridLoginOtherMethods.Visibility = Visibility.Visible;
        }

        private void btnLoginUserIDPassword_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Restores the username and password grid and hides the alternative login-methods
            // grid, reversing btnLoginOtherMethods_MouseLeftButtonDown.
            gridMFW.Visibility = Visibility.Visible;
            gridLoginOtherMethods.Visibility = Visibility.Collapsed;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void BackToValdeVel(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reapplies the alternative employee-login layout, including the fixed 400 by 700
                // window size.
                ValdeVelChanges();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("BackToValdeVel" + ex.Message);
            }
        }
        internal void CheckBrandingChanges()
        {
        }

        private void lblProgress_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

    }
}
