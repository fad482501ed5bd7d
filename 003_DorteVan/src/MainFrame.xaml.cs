/*
 * Holds the shared state of the main client control in public fields and runs its startup in two
 * stages. The constructor builds the XAML tree, captures a task scheduler, creates helper objects
 * that each get a reference to this control, derives install-relative paths (applying any pending
 * upgrade zip) and sets up timers without starting them. Mainframe_Loaded then runs a long chain
 * of setup calls that read persisted user config and sync history, inside one try block, so an
 * exception in any step skips every step after it. Helpers such as mainFrameSync and
 * updateUI_Login_Logout exist only after Init_Subclasses, so the wrappers here check them for null
 * first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using DorteVan.WPFWindow;
using SeldaTra;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Polenter.Serialization;

namespace DorteVan
{
    public partial class MainFrame : UserControl, System.ComponentModel.INotifyPropertyChanged, System.IDisposable
    {
        /// <summary>
        /// The backslash at each end lets this be joined directly between a base directory string
        /// and a file name by plain concatenation.
        /// </summary>
        const string LOG_FOLDER = "\\LOGS\\";

        public AdhocHuddleWindow adhocHuddleWindow;
        public DataTable AuthenticationConfigurations { get; set; }
        public static ChangePasswordWindow ChangePasswordWindowObj;
        public bool ChatSoundEnable;
        public bool ChatTeamSoundEnable;
        public bool PresenceSoundEnable;
        public int chatSortOrder { get; set; }
        public int chatSortType { get; set; }
        public string clientVersion { get; set; }
        private SeldaTra.Site _currentSite;
        /// <summary>
        /// The setter only stores the value and raises no PropertyChanged, so bindings to
        /// CurrentSite do not refresh when it is reassigned; Mainframe_Loaded reads
        /// CurrentSite.domain_plan from it.
        /// </summary>
        public SeldaTra.Site CurrentSite
        {
            get { return this._currentSite; }
            set
            {
                this._currentSite = value;
            }
        }

        public string TwiloIdentity = string.Empty;
        public string TwiloToken = string.Empty;
        public string domainID { get; set; }
        public string downloadDefaultPath { get; set; }
        public bool firstTimeLaunch = true;
        public bool IsColleaguesMentionDataMerged { get; set; }
        public bool IsSyncIdReLinkAlreadyVisited { get; set; }
        public bool IsDisplayDomainURL { get; set; }
        public bool isInLogoutProcess;
        public bool showFirstTimeHelpText;
        public bool isNetworkAvailable { get; set; }
        public bool isNewWindow;
        public bool isOnSyncView { get; set; }
        public bool isOutgoingMail;
        public bool isSelectSaveLocationEnable { get; set; }
        public bool isSelectiveSyncLaunchFromFolderTab;
        public bool isSelectiveSyncLaunchFromSyncSetupWindow;
        public bool isSocketAvailable { get; set; }
        public bool isZeroFollowers { get; set; }
        public bool isshowCheckBoxInFileView;
        public bool ISSyncDiskSpaceLimitCheck;
        public bool isUpgradeProcessStarted;
        public bool pvtchatpopupEnable;
        public bool teamchatpopupEnable;
        public bool presencepopupEnable;
        public bool fetchOutlookContactsFlag;
        public bool isInSearchMode;
        public static bool isFenroDorSyncConfigured;
        public bool launchFormOutlook;
        public bool launchFromSystemTrayMenu;
        public int lintPopUpitemcount;
        public InviteColleagues_Email inviteColleagues;
        public MainWindow mainApplicationWindowObject { get; set; }
        public ProfileWindow LoggedInUserProfileWindow;
        public DorteVan.HelperClasses.FenroDorSyncHandler fenrodorsyncHandler;
        public FenroDorJsonConnector mobjConnector;
        public static DorteVan.WPFWindow.MuteConvo muteConvo;

        public System.Windows.Threading.DispatcherTimer MessageComposeGridHideTimer;
        public ObservableCollection<DorteVan.Data.MessageData> MessageControlCollection;
        public int MessageCount;
        public System.Windows.Threading.DispatcherTimer MessageGridHideTimer;
        public System.Windows.Threading.DispatcherTimer MessageImportContactscollGridHideTimer;

        public System.Windows.Threading.DispatcherTimer SyncSummarySaveTimer;
        public System.Windows.Threading.DispatcherTimer MessageInvitecollGridHideTimer;
        public int NetworkRetryTimer { get; set; }
        public bool notificationpopupEnable;
        public bool notificationSoundEnable;
        public ProfileWindow OtherUserProfileWindow;
        public DorteVan.WPFWindow.IPremiumFeatures PremiumFeaturesWindow { get; set; }
        public string Linkedin_AccessToken = "";
        public string Linkedin_CompanyName = "";
        public string Google_AccessToken = "";
        public string Google_RefreshToken = "";
        public bool onSuccessConfirmation = true;
        public bool refreshFolderMenuClicked;
        public bool removeAddTab;
        public bool replaceAttachmentWithLink;
        public IRibbonUI ribbon;
        public System.Windows.Threading.DispatcherTimer showAnimationTimer;
        public bool showSystemTrayNotification;
        public int SearchsortOrder { get; set; }
        public int SearchsortType { get; set; }
        public SecurityLevelInfo SecurityLevelInfoWindow { get; set; }
        public int selectedChatScreen { get; set; }

        public int selectedTab { get; set; }
        public int sortOrder { get; set; }
        public int sortType { get; set; }
        public DorteVan.WPFWindow.FenroDorSyncSetupWindow syncSetupWindow;
        public string mstrBreadCrumbFolder = string.Empty;
        public int syncOpenFolder { get; set; }
        public int syncSortOrder { get; set; }
        public int syncSortType { get; set; }
        public DorteVan.HelperClasses.FenroDorSyncTaskBarIconHandler SyncTaskBarIconHandle;
        public TabChatScreen tabchatscreen;
        public string uploadDefaultPath { get; set; }
        public System.Windows.Visibility WebSocketIconVisibility;
        public int retryConnectionTimer;
        public StringBuilder strerrorMessage = new StringBuilder();
        public bool ISPremiumAccount;
        public bool restarting;
        /// <summary>
        /// Taken from the shared ResourceBundle instance when the field initializers run, before
        /// the constructor body.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        public bool showModificationPopupOnChange;
        public bool showConfirmationPopupOnChange;
        public System.Threading.Thread TeamThread;
        public bool SocketConnectedThreadRunning;
        /// <summary>
        /// Starts empty; Mainframe_Loaded calls loadSpeicalEventDateDictionary right after
        /// CheckFirstTimeValue.
        /// </summary>
        public Dictionary<string, bool> mstrSpeicalEventDateDictionary = new Dictionary<string, bool>();
        public bool pauseVoiceNotificationFlag;
        public string previousCookie = string.Empty;
        /// <summary>
        /// Backing value for the read-only SocketConnectionStatus property; code that changes the
        /// status must assign this field directly, and no change notification follows.
        /// </summary>
        public string _socketConnectionStatus = "SOCKET_DISCONNECTED";
        private bool processSync = true;
        private System.Timers.Timer timer;
        public double SyncDiskSpaceLimit = 5;
        public SuspendedAccountScreen suspendedAccountScreen;

        public string syncDownloadBandwidthSelectedOption = "1";
        public string syncDownloadLimitValue = string.Empty;
        public string syncUploadBandwidthSelectedOption = "1";
        public string syncUploadLimitValue = string.Empty;
        public string AddFolders_IDs = string.Empty;
        public string RemoveFolders_IDs = string.Empty;

        /// <summary>
        /// Created by its initializer; the constructor attaches dispatcherTimer_Tick and a 500 ms
        /// interval but does not start it.
        /// </summary>
        public DispatcherTimer SyncdispatcherTimer = new DispatcherTimer();
        public bool customStatusFlag = true;

        public MainFrameSync mainFrameSync;
        public UpdateUI_Login_Logout updateUI_Login_Logout;
        public MainFrame_Notification mainFrame_NotificationIcon;
        public MainFrame_Push_Socket mainFrame_Push_Socket;
        public MainFrame_ChangePswd mainFrame_ChangePswd;
        public MainFrame_OfficePlugin mainFrame_OfficePlugin;
        public ReminderHelper reminderHelper;
        public Mainframe_NetworkChange mainframe_NetworkChange;
        public bool IsTeamSearchTeamFailed;
        private System.Threading.Thread Officepluginthread;
        private DorteVan.WPFWindow.RoundedAppIcon roundedAppIconObj;
        public bool isUnlinkButtonPressed;

        /// <summary>
        /// Created with no columns or rows, so readers must handle an empty table until it is
        /// filled.
        /// </summary>
        public DataTable chattEAMMasterList = new DataTable();

        public List<string> disbaleFolderList = new System.Collections.Generic.List<string>();
        public bool hyperRealTimeChat = true;

        public bool isDisableSyncCheckBoxSelected = true;

        /// <summary>
        /// Static timers and lists are shared by every MainFrame instance; smileyMapping and
        /// syncedDirList stay null until something assigns them.
        /// </summary>
        public static System.Timers.Timer mBroadcastTimer;

        public System.Collections.ObjectModel.ObservableCollection<Object> NotificationCollectionPopup;

        public static System.Timers.Timer mobjKillFenroDorSyncTimer;

        public static System.Collections.Generic.List<string> smileyMapping;

        public static System.Collections.Generic.List<string> syncedDirList;

        public event ALLChatTeamCompletedHandler ALLTeamCompleted;

        /// <summary>
        /// Each helper gets this control in its constructor, so they all read and write the same
        /// public fields declared here. For the static InvalidSessionHandler events, each handler
        /// is removed before it is added, so repeated calls on the same instance leave one
        /// subscription, not two. A static event also holds a reference to this instance, keeping
        /// it alive until the handler is removed.
        /// </summary>
        private void Init_Subclasses()
        {
            mainFrameSync = new MainFrameSync(this);
            updateUI_Login_Logout = new UpdateUI_Login_Logout(this);
            mainFrame_NotificationIcon = new MainFrame_Notification(this);
            mainFrame_Push_Socket = new MainFrame_Push_Socket(this);
            mainFrame_ChangePswd = new MainFrame_ChangePswd(this);
            mainFrame_OfficePlugin = new MainFrame_OfficePlugin(this);
            reminderHelper = new ReminderHelper(this);
            fenrodorsyncHandler = new HelperClasses.FenroDorSyncHandler(this);
            mainframe_NetworkChange = new Mainframe_NetworkChange(this);
            InvalidSessionHandler.restartPushEngine -= new InvalidSessionHandler.NotifyInvalidSessionEvent(InvalidSessionHandler_restartPushEngine);
            InvalidSessionHandler.restartPushEngine += new InvalidSessionHandler.NotifyInvalidSessionEvent(InvalidSessionHandler_restartPushEngine);

            InvalidSessionHandler.invalidUsernamePasswordEvent -= new InvalidSessionHandler.NotifyInvalidUsernamePasswordEvent(InvalidSessionHandler_invalidUsernamePasswordEvent);
            InvalidSessionHandler.invalidUsernamePasswordEvent += new InvalidSessionHandler.NotifyInvalidUsernamePasswordEvent(InvalidSessionHandler_invalidUsernamePasswordEvent);

        }
        /// <summary>
        /// The order matters: Initialize must run before anything schedules work on Current,
        /// InitPaths must set STR_LAUNCH_APPLICATION_PATH before RegisterTaskForUpgrade uses it,
        /// and IsDisplayDomainURL must be read from config before
        /// DisplayDomainUrlAsPerPreferanceSetting applies it.
        /// </summary>
        public MainFrame()
        {
            // ReceiveChatMessageControl reads this brush from Resources directly, which does not
            // search the application's resources.
            Resources["DefaultMSForegroundColor"] = Application.Current.FindResource("DefaultMSForegroundColor");
            InitializeComponent();
            // Static and idempotent: a second MainFrame returns early and keeps the scheduler
            // captured by the first.
            Initialize();
            Init_Subclasses();
            StartPipeServer();
            InitPaths();
            InitUI_AsPerApplication();
            this.headertabUserControl.mnuEmailSyncLogs.Header = "Email Problem Report to OfficeChat Team";
            refreshResourceBundleUI();
            selectedTab = -1;
            SeldaTra.Constants.loggedInState = 0;
            selectedChatScreen = 1;
            Timer();
            IsDisplayDomainURL = DocUserConfig.document.IsDisplayDomainURL;
            DisplayDomainUrlAsPerPreferanceSetting();
            // An empty result is taken to mean Outlook was not found; in that case
            // isOutlookInstalled and MSOFFICE_VERSION are left unchanged.
            string _fenrodorsynclocation = SeldaTra.Helper.GetComponentPath("outlook.exe");
            
            if (_fenrodorsynclocation != string.Empty)
            {
                isOutlookInstalled = true;
                var major1 = SeldaTra.Helper.GetMajorVersion(_fenrodorsynclocation);
                SeldaTra.Constants.MSOFFICE_VERSION = major1;
            }
            SyncdispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            SyncdispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            SeldaTra.Helper.setwriteToLogFileJobTimer(30);
            SeldaTra.Helper.RegisterTaskForUpgrade(SeldaTra.Constants.STR_LAUNCH_APPLICATION_PATH);
            // Bindings in the XAML, such as those on ConfiguredFontSize, resolve against this
            // control's own properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Collapses the updates, sync and messages tabs, several menu items and both separators,
        /// and shows mnuAdvanceSetting. Mainframe_Loaded can make the separators visible again for
        /// business plans. FindResource throws when the key is missing; that exception is caught
        /// and logged here, but the items already collapsed stay collapsed.
        /// </summary>
        private void InitUI_AsPerApplication()
        {

            try
            {

                this.headertabUserControl.gridTabUpdates.Visibility = Visibility.Collapsed;
                this.headertabUserControl.gridTabSync.Visibility = Visibility.Collapsed;
                this.headertabUserControl.mnuNotificationPopup.Visibility = Visibility.Collapsed;
                this.headertabUserControl.mnuSeparator1.Visibility = Visibility.Collapsed;
                this.headertabUserControl.mnuSeparator2.Visibility = Visibility.Collapsed;
                this.headertabUserControl.gridTabMesages.Visibility = Visibility.Collapsed;
                this.headertabUserControl.mnuAdvanceSetting1.Visibility = Visibility.Collapsed;
                this.headertabUserControl.mnuAdvanceSetting.Visibility = Visibility.Visible;
                headertabUserControl.mnuNotificationPopup.Style = this.FindResource("SimpleTopMenuItem") as Style;

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("InitUI_AsPerApplication.cs  :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Critical, null, true);
            }


        }

        /// <summary>
        /// Every step shares one try block, so if one throws, all later steps are skipped and the
        /// failure is only logged as Critical. InitLocalVariables runs before the config readers so
        /// fields hold defaults even when no settings file exists. FolderExist is computed early
        /// and passed to SetSyncTaskbarConfigure.
        /// </summary>
        public void Mainframe_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SeldaTra.Helper.WriteToLogFile("---------------Mainframe_Loaded Started----------------", SeldaTra.LoggingLevel.Verbose);

                loadSmileyList();
                Check_Outlook_OS_Settings();
                InitConstants();
                CheckFirstTimeValue();
                loadSpeicalEventDateDictionary();
                SetOfficePluginValueAtStartup();

                InitLocalVariables(); // variables initilization null setting even when settings file not available

                bool FolderExist = CheckAndSetSyncFolderPathIfNotExist(); // check and populate sync folder path even if it does not exit

                InitFromDocUserConfig();
                InitFfromCurrentSite();
                InitFromDocUserConfig_Sound_Notification_Settings();
                InitFromDocUserConfig_DefaultPath_ChatSortOrder();
                InitMenuSettings();
                ConfigureSync();
                SetSyncTaskbarConfigure(FolderExist);
                InitTimer();
                SetPremiumFeatureMenu();

                // Copies the push flags into static fields of NotificationControl, so that control
                // reads them without a reference to this instance.
                NotificationControl.bln_push_secondary_feed = DocUserConfig.document.push_secondary_feed;
                NotificationControl.bln_push_on_desktop = DocUserConfig.document.push_on_desktop;

                FileSyncHeader.SetSyncMenuDetail();
                   CheckLogInState();
                CheckDiskSpace();
                Constants.LAST_MESSAGE_RECEIVE_TIME = SeldaTra.DocUserConfig.document.lastMessageReceiveTime;
                Helper.CheckAllRegisteryHandlers(this.clientVersion);


                // AcceptChanges marks every loaded row as Unchanged, so only rows added or edited
                // afterwards count as changes in the table.
                Constants.FENRODORSYNC_ACTIVITY = DataTable_ExportImport.GetDataSourceFromFile(Helper.GetMangoSyncSummaryPath(false));
                Constants.FENRODORSYNC_ACTIVITY.AcceptChanges();
                // The first and last rows give the oldest and newest entries; with three rows,
                // times come from rows 0 and 2, and with one row both fields get the same value.
                // With no rows or no "time" column, both static fields keep their earlier values.
                if (Constants.FENRODORSYNC_ACTIVITY.Rows.Count > 0 && Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("time"))
                {

                    MainFrame.firstSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[0]["time"].ToString();
                    MainFrame.lastSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[Constants.FENRODORSYNC_ACTIVITY.Rows.Count - 1]["time"].ToString();
                }

                NetworkRetryTimer = getNetworkTimerBasedOnLastMessageActivityTime(null);


                // Case-insensitive substring match: "Business" lowers to "business", so a plan
                // such as "Small Business Pro" qualifies. mainApplicationWindowObject must be set
                // before this runs, or the NullReferenceException skips the rest of the load
                // steps.
                if (CurrentSite != null && CurrentSite.domain_plan.ToLower().Contains("Business".ToLower()))
                {
                    this.mainApplicationWindowObject.mnuSeparator1.Visibility = Visibility.Visible;
                    this.mainApplicationWindowObject.mnuSeparator2.Visibility = Visibility.Visible;
                    this.headertabUserControl.mnuSeparator1.Visibility = Visibility.Visible;
                    this.headertabUserControl.mnuSeparator2.Visibility = Visibility.Visible;

                }

                
                 loadSoundFiles();
                 loadEmojis();
                ShowUpdateMessgae();
                loadFenroDorDateAndTimeFormat();
                loadZiraAsDefaultVoice();
                SeldaTra.Helper.WriteToLogFile("---------------Mainframe_Loaded Completed----------------", SeldaTra.LoggingLevel.Verbose);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe_Loaded.cs  :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Critical, null, true);
            }
        }

        /// <summary>
        /// Delegates to the login/logout helper when it exists; any exception is logged and not
        /// rethrown to the caller.
        /// </summary>
        public void CheckSilentUpgrade()
        {
            try
            {
                if (updateUI_Login_Logout != null)
                {
                    SeldaTra.Helper.WriteToLogFile("MainFrame CheckSilentUpgrade", LoggingLevel.Critical);
                    updateUI_Login_Logout.CheckSilentUpgrade();
                }
            }

            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MainWindow CheckSilentUpgrade" + ex.Message, LoggingLevel.Critical, null, true);
            }
        }
        #region Paths ----------------------------------------------------------------
        /// <summary>
        /// Each path comes from ordinal, case-sensitive string replacement on the executing
        /// assembly's full path. For "C:\App\Office Chat.exe", the launch path becomes
        /// "C:\App\Launch Application.exe" and the ignore list "C:\App\ignorefilelist.txt". If the
        /// assembly file has a different name, no replacement matches and the derived paths equal
        /// the assembly path itself.
        /// </summary>
        void InitPaths()
        {

            Constants.STR_LAUNCH_APPLICATION_PATH = System.Reflection.Assembly.GetExecutingAssembly().Location;
            Constants.STR_LAUNCH_APPLICATION_PATH = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Office Chat.exe", "Launch Application.exe");
            Constants.STR_IGNORE_ITEM_FILE = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "ignorefilelist.txt");
            Constants.STR_IGNORE_ITEM_FILE = Constants.STR_IGNORE_ITEM_FILE.Replace("Office Chat.exe", "ignorefilelist.txt");
            Constants.STR_GETTING_STARTED_FILE_PATH = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "Getting started with Sync.pdf");
            Constants.STR_MAINFOLDER_ICON_PATH = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "MainFolder.ico");
            Constants.STR_APPLICATION_ICON_PATH = System.Reflection.Assembly.GetExecutingAssembly().Location;
            Constants.STR_FENRODOR_APPLICATION_PATH = System.Reflection.Assembly.GetExecutingAssembly().Location;
            Constants.STR_FENRODORSYNC_APPLICATION_PATH = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "FenroDorSync\\FenroDorSync.exe");
            SeldaTra.DocUserConfig.document.launchApplicationPath = Constants.STR_LAUNCH_APPLICATION_PATH;
            SeldaTra.DocUserConfig.document.fenroDorApplicationPath = Constants.STR_FENRODOR_APPLICATION_PATH;

            Constants.UPGARDELOCATION = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "Upgrade.exe");
            Constants.UPGARDELOCATIONZIP = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "Upgrade.zip");
            Constants.CLEANUPLOCATION = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "zCleanUp.exe");
            Constants.MAPREREGISTRY = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "maregistry.exe");

                // Must come after UPGARDELOCATION and UPGARDELOCATIONZIP are assigned above, since
                // it reads both.
                CheckUpgradeFileReplace(Constants.UPGARDELOCATIONZIP, Constants.UPGARDELOCATION);
        }
        /// <summary>
        /// Applies a pending upgrade by unpacking the zip into an "extractloc" folder under the
        /// base directory and copying the Upgrade.exe found there over exe. The zip and folder are
        /// removed only after a successful copy. When the zip has no Upgrade.exe, or KillUpgradeExe
        /// returns false, both stay on disk and the next start tries again. Any IO failure is
        /// logged at Verbose level only.
        /// </summary>
        private void CheckUpgradeFileReplace(string zip,string exe)
        {
            try
            {
                if (System.IO.File.Exists(zip))
                {
                    string destinationPath = System.IO.Path.Combine(
                               System.AppDomain.CurrentDomain.BaseDirectory, "extractloc");
                    // ExtractToDirectory throws when a target file already exists, so a folder
                    // left by an earlier failed attempt is deleted first.
                    if (System.IO.Directory.Exists(destinationPath))
                    {
                        System.IO.Directory.Delete(destinationPath, true);
                    }
                    System.IO.Compression.ZipFile.ExtractToDirectory(zip, destinationPath);

                    if (System.IO.Directory.Exists(destinationPath))
                    {
                        string upgrdexepath = System.IO.Path.Combine(destinationPath, "Upgrade.exe");
                        if (System.IO.File.Exists(upgrdexepath))
                        {
                            bool Closed = KillUpgradeExe();
                            if (Closed == true)
                            {
                                // The overwrite flag lets the copy replace the existing
                                // Upgrade.exe; this runs only after the running Upgrade process
                                // was killed, since a running executable cannot be overwritten.
                                System.IO.File.Copy(upgrdexepath, exe, true);
                                System.IO.Directory.Delete(destinationPath, true);
                                System.IO.File.Delete(zip);
                            }
                            
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("calling CheckUpgradeFileReplace----2"+ex.Message, SeldaTra.LoggingLevel.Verbose);
            }
        }
        /// <summary>
        /// Kills only the first process named "Upgrade", if any, then sleeps 100 ms because Kill
        /// returns before the process has fully exited. It returns true even when no such process
        /// was running, and false only when enumerating or killing throws.
        /// </summary>
        bool KillUpgradeExe()
        {
            try
            {
                Process[] UprExe = Process.GetProcessesByName("Upgrade");

                if (UprExe.Count()>0)
                {
                    UprExe[0].Kill();
                }
                System.Threading.Thread.Sleep(100);
                return true;
            }
            catch(Exception)
            {
                SeldaTra.Helper.WriteToLogFile("calling KillUpgradeExe----2", SeldaTra.LoggingLevel.Verbose);
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Each DispatcherTimer is created on the constructing thread, so its Tick runs on that
        /// dispatcher; none is started here. Intervals: 100 ms for the animation, 5 s for the
        /// message, compose and invite hides, 8 s for the import-contacts hide, and 3 minutes for
        /// saving the sync summary.
        /// </summary>
        void Timer()
        {

            try
            {

                showAnimationTimer = new System.Windows.Threading.DispatcherTimer();
                showAnimationTimer.Interval = System.TimeSpan.FromMilliseconds(100);
                showAnimationTimer.Tick += new EventHandler(showAnimationTimerFetchingWait_Tick);

                MessageGridHideTimer = new System.Windows.Threading.DispatcherTimer();
                MessageGridHideTimer.Interval = System.TimeSpan.FromMilliseconds(5000);
                MessageGridHideTimer.Tick += new EventHandler(MessageGridHideTimer_Tick);

                MessageImportContactscollGridHideTimer = new System.Windows.Threading.DispatcherTimer();
                MessageImportContactscollGridHideTimer.Interval = System.TimeSpan.FromMilliseconds(8000);
                MessageImportContactscollGridHideTimer.Tick += new EventHandler(MessageImportContactscollGridHideTimer_Tick);

                MessageComposeGridHideTimer = new System.Windows.Threading.DispatcherTimer();
                MessageComposeGridHideTimer.Interval = System.TimeSpan.FromMilliseconds(5000);
                MessageComposeGridHideTimer.Tick += new EventHandler(MessageComposeGridHideTimer_Tick);

                SyncSummarySaveTimer = new System.Windows.Threading.DispatcherTimer();
                SyncSummarySaveTimer.Interval = System.TimeSpan.FromMinutes(3);
                SyncSummarySaveTimer.Tick += new EventHandler(SyncSummarySaveTimer_Tick);

                MessageInvitecollGridHideTimer = new System.Windows.Threading.DispatcherTimer();
                MessageInvitecollGridHideTimer.Interval = System.TimeSpan.FromMilliseconds(5000);
                MessageInvitecollGridHideTimer.Tick += new EventHandler(MessageInvitecollGridHideTimer_Tick);
            }
            catch (Exception)
            {
                SeldaTra.Helper.WriteToLogFile("calling Timer----2", SeldaTra.LoggingLevel.Verbose);
            }

        }

        /// <summary>
        /// Collapsed, unlike Hidden, also frees the grid's layout space. This method is public, so
        /// it can re-apply the setting after IsDisplayDomainURL changes.
        /// </summary>
        public void DisplayDomainUrlAsPerPreferanceSetting()
        {
            if (IsDisplayDomainURL == true)
            {
                loginUserControl.GrdDomainURL.Visibility = Visibility.Visible;
            }
            else
            {
                loginUserControl.GrdDomainURL.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Catching here means a failed save is logged instead of reaching the dispatcher as an
        /// unhandled exception.
        /// </summary>
        private void SyncSummarySaveTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                SeldaTra.Helper.WriteToLogFile("calling SaveMangoSyncSummary----2", SeldaTra.LoggingLevel.Verbose);
                // After 3 min if there is any modification that will be updated
                SaveMangoSyncSummary();

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SyncSummarySaveTimer_Tick" + ex.Message, LoggingLevel.Critical, null, true);
            }
        }

        /// <summary>
        /// Does nothing until Init_Subclasses has created mainFrameSync.
        /// </summary>
        public void SaveMangoSyncSummary()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.SaveMangoSyncSummary();
            }
        }

        /// <summary>
        /// Shared by all instances; set once by Initialize and never reset in this file.
        /// </summary>
        private static System.Threading.Tasks.TaskScheduler m_Current;

        public static System.Threading.Tasks.TaskScheduler Current
        {
            get { return m_Current; }
            private set { m_Current = value; }
        }

        /// <summary>
        /// If the calling thread has no synchronization context, a base SynchronizationContext is
        /// installed; a scheduler built from it posts work to the thread pool, not to a particular
        /// thread. When a WPF dispatcher context is already present, tasks scheduled on Current run
        /// on that UI thread.
        /// </summary>
        public static void Initialize()
        {
            if (Current != null)
                return;

            if (System.Threading.SynchronizationContext.Current == null)
                System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());



            Current = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();
        }
        /// <summary>
        /// Returns the SocketEngine singleton on each access; nothing is cached in this class.
        /// </summary>
        public static SocketEngine MySocketEngine
        {
            get { return SocketEngine.GetInstance(); }
        }

        public string SocketConnectionStatus
        {
            get { return this._socketConnectionStatus; }
        }

        /// <summary>
        /// The field initializer reads DocUserConfig.document before the constructor body runs, so
        /// that document must already be loaded when a MainFrame is created.
        /// </summary>
        private int _configuredFontSize = DocUserConfig.document.ConfiguredFontSize;
        public int ConfiguredFontSize
        {
            get { return this._configuredFontSize; }
            set
            {
                // Returning on an equal value keeps PropertyChanged from firing, so bindings do
                // not refresh when nothing changed.
                if (this._configuredFontSize == value)
                    return;
                this._configuredFontSize = value;
                OnPropertyChanged("ConfiguredFontSize");
            }
        }

        private System.Collections.Generic.List<UploadFilesorFolderList> filepaths;
        public UploadFiles up;

        private bool ShowSamalPage = false;


    }
}
