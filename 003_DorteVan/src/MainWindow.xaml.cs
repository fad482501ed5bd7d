/*
 * Runs the application's main window, which mostly lives in the system tray and hosts the
 * MainFrame control. The constructor moves an old settings folder, patches old config files and
 * loads the user document before it wires timers, mouse hooks and events. On Loaded it sizes the
 * window, hooks its messages, prepares the database and may start the tour. Presence moves between
 * two DispatcherTimers, the online timer and the idle timer, together with session lock and
 * unlock, all sharing flags in Constants and IsAlreadyUpdatedIdle. Closing only hides the window
 * to the tray unless SaveRuntimeData has set exitClicked first.
 */
using DorteVan.Data;
using DorteVan.HelperClasses;
using DorteVan.WPFWindow;
using DrareTo;
using SeldaTra;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Timer = System.Windows.Threading.DispatcherTimer;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Tick period of IdleTimer in seconds; while the user shows as Idle, input is polled once
        /// a second.
        /// </summary>
        private int IdleTimerIntervalsec = 1;
        /// <summary>
        /// Tick period of OnlineTimer in minutes. With 2, the Idle report arrives at the first tick
        /// after the six-minute threshold, between minute 6 and minute 8 of no input.
        /// </summary>
        private int OnlinetimerIntervalmin = 2;
        /// <summary>
        /// Minutes without keyboard or mouse input before the online timer reports Idle; the idle
        /// timer uses the same limit to tell that input has resumed.
        /// </summary>
        private int IdleTimerRequestToBeSend = 6;
        public DispatcherTimer IdleTimer;
        public DispatcherTimer OnlineTimer;

        /// <summary>
        /// Window-side copy of the paused state; the pause handler saves it into
        /// DocUserConfig.document.pause after each toggle.
        /// </summary>
        public bool pause = false;

        /// <summary>
        /// Set on session lock and cleared on unlock; while true, the idle timer skips its Online
        /// check.
        /// </summary>
        private bool IsSystemLoked;
        /// <summary>
        /// Window bounds captured when a left-border drag starts, so every move computes the new
        /// size from the original bounds.
        /// </summary>
        private Rect OrigRect;
        private DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// Set by SaveRuntimeData just before Close; Window_Closing lets the window close only when
        /// it is true.
        /// </summary>
        public bool exitClicked;
        private InterceptMouse interceptmouse;
        private InterceptMouse_Popup interceptmouse_popup;
        /// <summary>
        /// Source of the last user input time for both presence timers.
        /// </summary>
        private AllInputSources lastInput;
        /// <summary>
        /// A three-second timer created in FenroDorSettings and started by the resume path; it
        /// stops itself on its first tick.
        /// </summary>
        public DispatcherTimer _syncStatusDispatcherTimer;

        /// <summary>
        /// The "/../" steps out of the assembly file name, so the sound file is taken from the
        /// Resources folder beside the executable. For example,
        /// C:\App\DorteVan.exe/../Resources/media/Windows0.wav resolves to
        /// C:\App\Resources\media\Windows0.wav.
        /// </summary>
        public AudioPlayer m_AudioPlayerDefault = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);
        /// <summary>
        /// Every notification player loads the same sound file; each setting keeps its own player
        /// instance.
        /// </summary>
        public AudioPlayer m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);
        public AudioPlayer m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);
        public AudioPlayer m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);
        public AudioPlayer m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);
        public AudioPlayer m_AudioPlayerReminder = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);

        #region Constructor
        /// <summary>
        /// Order matters here. The temp folder is moved and an old config patched before
        /// DocUserConfig reads the file, and the MainFrame's window reference is set only after
        /// InitializeComponent has created ucMainFrame. Any exception shows a bug report form and
        /// closes the window.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // Moves a leftover application-data folder to its final name before any settings
                // are read from it.
                CheckAppDataTemp("\\OfficeChattemp","\\Office Chat");
                Assembly assembly = Assembly.GetExecutingAssembly();
                var assemblyName = assembly.GetName();
                Version clientVersion = assemblyName.Version;
                // Must run before InitializeDocUserConfig, so an old config file is rewritten
                // before it is parsed.
                CheckPreViousVersion(clientVersion);
                DocUserConfig document = new DocUserConfig();
                // Creates a DocUserConfig and initializes it from the publishing config file; from
                // here on, this class reads settings through the static DocUserConfig.document.
                document.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());

                ((App)Application.Current).mMainWindow = this;
                // Creates ucMainFrame and the other named elements that the following lines use.
                InitializeComponent();

                refreshResourceBundleUI();
                // Starts with the offline tray icon until a login changes it.
                MyNotifyIcon.Icon = DorteVan.Properties.Resources.FenroDor_Offline;
                // Sets the folder that the exit menu and the auto-delete timer later delete.
                DefaultDownloadLocation();
                InitString();
                // At application shutdown, Current_Exit saves chat history, logs, sync status, the
                // sync folder list and the image dictionary.
                Application.Current.Exit += new ExitEventHandler(Current_Exit);
                ChatEngine.MessageRecieveEvent += new ChatEngine.NotifyMessageRecieveEvent(ChatEngine_messageRecieveEvent);

                ucMainFrame.mainApplicationWindowObject = this;

                ucMainFrame.clientVersion = clientVersion.ToString();
                Constants.APPLICATION_VERSION = ucMainFrame.clientVersion;
                OrigRect = new Rect();

                interceptmouse = new InterceptMouse(ucMainFrame);// mouse hook event for clearing rich text box self.checked

                interceptmouse_popup = new InterceptMouse_Popup(ucMainFrame); 

                lastInput = new AllInputSources(); // called to get last input by user   or last activity 
                // Both presence timers are created, but only the online timer starts; the idle
                // timer runs only after an Idle report.
                InitIdelTimer();
                InitOnlineTimer(); 
                StartonlineTimer();

                //to detect if system is lock or user is sign out or switch other user
                SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);

                //Log screen view
                GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
                mnuEmailSyncLogs.Header = "Email Problem Report to OfficeChat Team";
                ucMainFrame.CheckSilentUpgrade();
            }
            catch (Exception ex)
            {
                // Logs first, then shows the bug report and closes this window, so a failure here
                // leaves no main window.
                Helper.WriteToLogFile("Mainwindow Constructor" + ex.Message, LoggingLevel.Level_Error);
                new BugReportForm(ex, null, null).Show();
                Close();
            }
        }

        /// <summary>
        /// Both arguments are appended directly to the roaming application-data path, so each must
        /// start with a backslash. If the source exists, it is copied recursively to the target and
        /// then deleted. A failure in either step is logged, and the source may remain.
        /// </summary>
        private void CheckAppDataTemp(string fromPath,string toPath)
        {
            try
            {
                string targetLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + toPath;
                string sourceLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + fromPath;

                if (Directory.Exists(sourceLocation))
                {
                    Helper.DirectoryCopy(sourceLocation, targetLocation, true);
                    Directory.Delete(sourceLocation, true);
                }
            }
            catch (Exception EX_)
            {
                Helper.WriteToLogFile("Ex_ MainWindow CheckAppDataTemp ::" + EX_.StackTrace, LoggingLevel.Level_Error);
            }
        }

        #region Presence
        /// <summary>
        /// Creates the timer without starting it; StartonlineTimer and the presence handlers start
        /// it.
        /// </summary>
        void InitOnlineTimer()
        {
            OnlineTimer = new DispatcherTimer();
            OnlineTimer.Interval = TimeSpan.FromMinutes(OnlinetimerIntervalmin);
            OnlineTimer.Tick += new EventHandler(timeronline_Tick);
        }
        /// <summary>
        /// Creates the one-second timer without starting it; it starts only after an Idle report or
        /// through ResetPresenceTimer.
        /// </summary>
        void InitIdelTimer()
        {
            IdleTimer = new DispatcherTimer();
            IdleTimer.Interval = TimeSpan.FromSeconds(IdleTimerIntervalsec);
            IdleTimer.Tick += new EventHandler(IdleTimer_Tick);
        }

        #endregion Presence

        #endregion Constructor
        #region Methods

        /// <summary>
        /// Runs from Loaded. The database is loaded, its tables created and then closed while
        /// _DBLock is held. Monitor.Enter with the ref flag lets finally release the lock only if
        /// it was actually taken, even if Enter itself fails.
        /// </summary>
        private void FenroDorSettings()
        {
            try
            {
                mnuNotificationpopup.Visibility = System.Windows.Visibility.Hidden;
                mnuPauseSound.Visibility = Visibility.Visible;
                bool _DBLockTaken = false;
                try
                {
                    Monitor.Enter(_DBLock, ref _DBLockTaken);

                    DatabaseManager.LoadDataBase();
                    DatabaseManager.CreateTable();
                    DatabaseManager.CloseDataBase();
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("MainWindow _DBLock exception Lock" + ex.Message, LoggingLevel.Level_Error);
                }
                finally
                {
                    if (_DBLockTaken) Monitor.Exit(_DBLock);
                }

                // Three-second timer: the resume branch of the pause handler starts it, and its
                // first tick hides the pause checkbox if that is unchecked, then stops it.
                _syncStatusDispatcherTimer = new DispatcherTimer(); _syncStatusDispatcherTimer.Interval = new TimeSpan(0, 0, 3);
                _syncStatusDispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Ex_ MainWindow FenroDorSettings ::" + ex.StackTrace, LoggingLevel.Level_Error);
            }
        }

        private void DefaultDownloadLocation()
        {
            try
            {
                Constants.STR_DEFAULT_DOWNLOAD_LOCATION = "C:\\OfficeChat";
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Ex_ MainWindow DefaultDownloadLocation ::" + ex.StackTrace, LoggingLevel.Level_Error);

            }
        }

        /// <summary>
        /// Sets the window's minimum and starting width to 420. If a saved account has a user name
        /// longer than one character it returns; otherwise, if showTour is set, it shows the single
        /// tour window, or brings it forward, and minimizes this one.
        /// </summary>
        private void OfficeChatSettings()
        {
            try
            {
                this.MinWidth = 420;
                this.Width = 420;
                mnuNotificationpopup.Visibility = System.Windows.Visibility.Hidden;

                AccountConfiguration accountConfiguration = new AccountConfiguration(false);
                AccountDocument accountXmlDoc = accountConfiguration.GetDocumentDetails();

                // Because the test is Length > 1, a one-character user name counts as no saved
                // account. A null pUserName throws, and the catch only logs it.
                if (accountXmlDoc != null && accountXmlDoc.pUserName.Length > 1)
                {
                    return;
                }
                else
                {
                    if (DocUserConfig.document.showTour)
                    {
                        OC_TakeATour _objOC_TakeATour  = OC_TakeATour.Instance;
                        _objOC_TakeATour.MainControl = this;
                        if (_objOC_TakeATour.Visibility != System.Windows.Visibility.Visible)
                        {
                            _objOC_TakeATour.Show();
                        }
                        else
                        {
                            _objOC_TakeATour.Activate();
                        }
                        WindowState = System.Windows.WindowState.Minimized; 
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Ex_ MainWindow OfficeChatSettings ::" + ex.StackTrace, LoggingLevel.Level_Error);

            }
        }

        /// <summary>
        /// Hides both admin grids and passes an empty count to NotificationTaskbarCount.
        /// </summary>
        internal void AfterLogout()
        {
            try
            {
                gridAdmin.Visibility = System.Windows.Visibility.Hidden;
                _gridAdmin.Visibility = System.Windows.Visibility.Hidden;
                NotificationTaskbarCount(string.Empty);
            }
            catch (Exception e1)
            {
                Helper.WriteToLogFile("Ex_ MainWindow AfterLogout ::" + e1.StackTrace, LoggingLevel.Level_Error);
            }

        }
        /// <summary>
        /// Only versions whose text starts with 1.5 get the config rewrite. The text test also
        /// matches versions such as 1.50.2.0.
        /// </summary>
        private void CheckPreViousVersion(Version ver)
        {
            try
            {
                if (ver.ToString().StartsWith("1.5"))
                {
                    checkAndSetTheproxySelectedValueParameter();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Ex_ MainWindow checkAndSetTheproxySelectedValueParameter ::" + ex.StackTrace, LoggingLevel.Level_Error);
            }
        }
        /// <summary>
        /// Line-based rewrite of the XML config file. The first line containing
        /// &lt;isNoProxySelected&gt; is blanked, then every occurrence of proxySelectedValue in the
        /// first line containing &lt;proxySelectedValue&gt; is renamed. For example,
        /// &lt;proxySelectedValue&gt;true&lt;/proxySelectedValue&gt; becomes
        /// &lt;isNoProxySelected&gt;true&lt;/isNoProxySelected&gt;. Without a proxySelectedValue
        /// line nothing is written, so running it again changes nothing.
        /// </summary>
        private void checkAndSetTheproxySelectedValueParameter()
        {
            try
            {
                string docConfigfilepath = Helper.GetDocumentPublishingConfigFile();
                if (File.Exists(docConfigfilepath))
                {
                    List<string> oldtext = new List<string>(File.ReadAllLines(docConfigfilepath));
                    int LineNumber = oldtext.FindIndex(line => line.Contains("<proxySelectedValue>"));
                    if (LineNumber != -1)
                    {
                        int _isNoProxySelectedLineNumber = oldtext.FindIndex(line => line.Contains("<isNoProxySelected>"));
                        if (_isNoProxySelectedLineNumber != -1)
                        {
                            oldtext[_isNoProxySelectedLineNumber] = string.Empty;
                        }
                        oldtext[LineNumber] = oldtext[LineNumber].Replace("proxySelectedValue", "isNoProxySelected");
                        File.WriteAllLines(docConfigfilepath, oldtext);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Ex_ checkAndSetTheproxySelectedValueParameter ::" + ex.StackTrace, LoggingLevel.Level_Error);

            }
        }
        #region variables
        /// <summary>
        /// Static, so shared by every window instance. When true, opening from the tray neither
        /// shows nor restores the window, and its size is not saved.
        /// </summary>
        public static bool isInDockState { get; set; }
        /// <summary>
        /// Backing field of MainFrameControl. It stays null until assigned, and several handlers
        /// below use it without a check, so it must be set before they run.
        /// </summary>
        public MainFrame MobjMainFrameControl = null;
        public MainFrame MainFrameControl
        {
            get
            {
                return MobjMainFrameControl;
            }
            set
            {
                MobjMainFrameControl = value;
            }
        }
        /// <summary>
        /// Static lock that FenroDorSettings holds around database setup.
        /// </summary>
        public static object _DBLock = new object();
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// True from an Idle report until the idle timer reports Online again or the session
        /// unlocks. Both timers check it so the same report is not sent twice.
        /// </summary>
        public static volatile bool IsAlreadyUpdatedIdle = false; 
        #endregion variables 

        #region Button Menu Click
        //Main window Right click Menu exit option clicked
        public void mnuExite_Click_1(object sender, RoutedEventArgs e)
        {
            // Exits only when SaveRuntimeData returns true, and by then it has already closed the
            // window with exitClicked set. The download folder is then deleted for auto-delete
            // accounts and the application shuts down. If anything throws, Close is called, which
            // only hides the window unless exitClicked was already set.
            try
            {
                if (SaveRuntimeData())
                {

                    Helper.WriteToLogFile("Inside mnuExite_Click_1", LoggingLevel.Level_Error);
                    if (DocUserConfig.document.IsAutoDestructAccount == true)
                    {
                        Helper.DeleteDownloadFolder(Constants.STR_DEFAULT_DOWNLOAD_LOCATION);
                    }
                    Application.Current.Shutdown();
                }
            }
            catch (Exception Ex_)
            {
                Helper.WriteToLogFile("mnuExite_Click_1" + Ex_.Message, LoggingLevel.Level_Error);
                this.Close();
            }
        }

        //Right click menu open option clicked
        public void mnuOpen_Click_1(object sender, RoutedEventArgs e)
        {
            // When not docked, it shows, restores and activates the window; in dock state the
            // window is left as it is. It then logs an analytics event for the selected tab: 0
            // notifications, 1 files, 2 chat. Other tabs log nothing.
            try
            {
                if (MainFrameControl != null)
                {
                    if (!isInDockState)
                    {
                        this.Show();
                        if (this.WindowState != WindowState.Normal)
                            this.WindowState = WindowState.Normal;

                        this.ShowInTaskbar = true;
                        this.Activate();
                    }

                    if (MainFrameControl.selectedTab == 0)
                    {
                        GoogleAnalyticsLogger.LogEvent("Context Menu Open", "UC_NotificationFeedsList");
                    }
                    else if (MainFrameControl.selectedTab == 2)
                    {
                        GoogleAnalyticsLogger.LogEvent("Context Menu Open", "UC_ChatColleaguesList");
                    }
                    else if (MainFrameControl.selectedTab == 1)
                    {
                        GoogleAnalyticsLogger.LogEvent("Context Menu Open", "UC_FileList");
                    }
                }
            }
            catch (Exception Ex_)
            {
                Helper.WriteToLogFile("mnuOpen_Click_1 Mainwindow" + Ex_.Message, LoggingLevel.Level_Error);
            }
        }

        /// <summary>
        /// Flips the notification popup setting and copies it into MainFrame, the header menu and
        /// this menu before saving, so all three show the same state.
        /// </summary>
        public void mnupopup_Click(object sender, RoutedEventArgs e)
        {
            bool _popup = DocUserConfig.document.notificationpopup;
            _popup = !_popup;
            DocUserConfig.document.notificationpopup = _popup;
            ucMainFrame.notificationpopupEnable = DocUserConfig.document.notificationpopup;
            ucMainFrame.headertabUserControl.mnuNotificationPopup.IsChecked = DocUserConfig.document.notificationpopup;
            mnuNotificationpopup.IsChecked = DocUserConfig.document.notificationpopup;
            DocUserConfig.SaveUserDocumentConfig();

        }

        /// <summary>
        /// Runs only when the sync socket is available. It clears sync data and the summary, starts
        /// sync, clears sync data again and sets the status text.
        /// </summary>
        public void mnuRestart_Sync_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("mnuRestart_Sync_Click", LoggingLevel.Level_Error);
                if (MainFrameControl.isSocketAvailable)
                {
                    MainFrameControl.ClearSyncData();

                    MainFrameControl.fileSyncControl.ClearData();
                    MainFrameControl.StartSync();
                    MainFrameControl.ClearSyncData();
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Restarting...";
                    GoogleAnalyticsLogger.LogEvent("Sync", "Resume Sync");
                }
            }
            catch (Exception Ex_)
            {
                Helper.WriteToLogFile("mnuRestart_Sync_Click " + Ex_.Message, LoggingLevel.Level_Error);
            }
        }

        /// <summary>
        /// Calls the header tab's sync image handler with null arguments, the same as clicking that
        /// image.
        /// </summary>
        public void mnuSyncSummary_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.headertabUserControl.imgTabSync_MouseLeftButtonDown(null, null);
        }

        //Action pause and resume sync 
        public void mnuSyncSummary_Pause_Resume_Click(object sender, RoutedEventArgs e)
        {
            // The menu header text holds the state: " Pause Sync", with a leading space, triggers
            // a pause, " Resume Sync" triggers a resume, and any other header does nothing. The
            // work runs synchronously on MainFrame's dispatcher, and pause is saved only after it
            // returns.
            try
            {
                MainFrameControl.Dispatcher.Invoke((Action)(() =>
                {
                    try
                    {

                        if (ucMainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header.ToString().Contains(" Pause Sync") == true)
                        {
                            pause = true;
                            // The sync process is told over the socket to pause before the UI is
                            // updated.
                            SocketEngine.Send("mfwtosync=pause");
                            Helper.WriteToLogFile("pause", LoggingLevel.Level_Error);
                            MainFrameControl.fileSyncControl.ClearData();
                            MainFrameControl.ClearSyncData();
                            ucMainFrame.setForceSyncMenuStatus(false);
                            MainFrameControl.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Resume Sync";
                            //disable the other menu for sync
                            MainFrameControl.FileSyncHeader.SelectiveSyncGrid.IsEnabled = false;
                            Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Paused";
                            // Stored as the tick count written in decimal, not as a formatted
                            // time.
                            MainFrame.pauseSyncTime = DateTime.Now.Ticks.ToString();
                            MainFrameControl.SetNotificationIcon("Sync Paused");
                            GoogleAnalyticsLogger.LogEvent("Sync", "Pause Sync");
                            MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked = pause;
                            MainFrameControl.FileSyncStatusActivity.ChkPauseButton.Visibility = System.Windows.Visibility.Visible;


                            if (MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled)
                            {
                                MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;

                            }
                        }
                        else if (ucMainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header.ToString().Contains(" Resume Sync") == true)
                        {
                            // Resume proceeds when no disk-space check is set or the free sync
                            // space is at least SyncDiskSpaceLimit. Otherwise the low-space dialog
                            // shows and the header keeps saying Resume Sync. The Resume Sync
                            // analytics event is logged in both cases.
                            if (MainFrameControl.ISSyncDiskSpaceLimitCheck == false || MainFrameControl.GetFenroDorFileLocalDriveSyncSpace() >= MainFrameControl.SyncDiskSpaceLimit)
                            {
                            SocketEngine.Send("mfwtosync=resume");
                            Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Resuming";
                            MainFrameControl.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Pause Sync";
                            MainFrameControl.SetNotificationIcon("Sync Resuming");
                            DocUserConfig.document.pause = false;
                            pause = false;
                            ucMainFrame.setForceSyncMenuStatus(true);

                            Helper.WriteToLogFile("resume", LoggingLevel.Level_Error);
                            ucMainFrame.setPauseResumeSyncMenuStatus(true);
                            MainFrameControl.ClearSyncData();

                            MainFrameControl.fileSyncControl.StartTimer();
                            MainFrameControl.SetFenroDorConfigured();

                            MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked = pause;
                            MainFrameControl.FileSyncStatusActivity.ChkPauseButton.Visibility = System.Windows.Visibility.Visible;
                            // Starts the three-second timer that later hides the pause checkbox if
                            // it stays unchecked.
                            _syncStatusDispatcherTimer.Start();
                            // If the sync process is not running it is started; otherwise the
                            // selective sync controls are re-enabled here, and they are enabled
                            // again a few lines below either way.
                            if (!Helper.IsFenroDorSyncRunning())
                            {
                                MainFrameControl.StartSync();
                            }
                            else
                            {
                                MainFrameControl.FileSyncHeader.SelectiveSyncGrid.IsEnabled = true;
                            }
                            if (!MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled)
                            {
                                MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = true;

                            }



                            MainFrameControl.FileSyncHeader.SelectiveSyncGrid.IsEnabled = true;
                            }
                            else
                            {
                                MainFrameControl.ShowLowSyncSpaceDialogue();
                            }
                            GoogleAnalyticsLogger.LogEvent("Sync", "Resume Sync");
                        }
                    }
                    catch (Exception EX_)
                    {
                        Helper.WriteToLogFile("MainWindow.cs  mnuSyncSummary_Pause_Resume_Click Ex_" + EX_.Message, LoggingLevel.Level_Error);
                    }
                }));

                // Runs after Invoke returns, so it saves the state chosen above. When the
                // low-space branch was taken, pause keeps its earlier value.
                DocUserConfig.document.pause = pause;
                DocUserConfig.SaveUserDocumentConfig();



            }
            catch (Exception Ex_)
            {
                // After an outer failure, the tray icon is reset to its Normal state.
                MainFrameControl.SetNotificationIcon("Normal");

                Helper.WriteToLogFile("mnuSyncSummary_Pause_Resume_Click Mainwindow" + Ex_.Message, LoggingLevel.Level_Error);
            }
        }

        /// <summary>
        /// One-shot: hides the pause checkbox when it is unchecked, then stops the timer. An
        /// indeterminate IsChecked (null) is not equal to false, so the checkbox then stays
        /// visible.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked == false)
                {
                    MainFrameControl.FileSyncStatusActivity.ChkPauseButton.Visibility = System.Windows.Visibility.Hidden;
                }
                _syncStatusDispatcherTimer.Stop();

            }
            catch (Exception Ex_)
            {

                Helper.WriteToLogFile("dispatcherTimer_Tick Mainwindow" + Ex_.Message, LoggingLevel.Level_Error);

            }
        }

        /// <summary>
        /// Forwards to the header tab's upgrade handler with null arguments.
        /// </summary>
        public void mnuUpgradeNow_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.headertabUserControl.mnuUpgradeNow_Click(null, null);
        }

        #endregion Button Menu Click


        #region Utilities
        /// <summary>
        /// Refreshes the GUI if the Language has been changed
        /// </summary>
        public void refreshResourceBundleUI()
        {
            // Sets the left border color, the title and the tray tooltip from the resource bundle;
            // an exception at any step skips the assignments after it.
            try
            {
                FrameLeftBorder.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
                this.Title = resBundle.GetString("CommonResourceBundle", "appTitle");
                MyNotifyIcon.ToolTipText = resBundle.GetString("CommonResourceBundle", "str_dortevan");
            }
            catch (Exception Ex_)
            {

                Helper.WriteToLogFile("MainWindow refreshResourceBundleUI" + Ex_.Message, LoggingLevel.Level_Error);

            }
        }


        public void NotificationTaskbarCount(string count)
        {
        }

        #endregion

        //Save window position location for next launch 
        public void SaveMainwindowPos()
        {
            // Stores "height,width" with invariant culture, such as 700,300, unless the window is
            // docked or its size equals the default exactly, which is 70% of the virtual screen
            // height and 15% of its width. Nothing is written to disk here; SaveRuntimeData saves
            // the document after calling this.
            try
            {
                if (!isInDockState)
                {
                    if ((this.ActualHeight != ((double)70 / 100) * SystemParameters.VirtualScreenHeight)
                   || (this.ActualWidth != ((double)15 / 100) * SystemParameters.VirtualScreenWidth))
                    {
                        string MainWindowPos = this.ActualHeight.ToString(CultureInfo.InvariantCulture) + "," + this.ActualWidth.ToString(CultureInfo.InvariantCulture);

                        DocUserConfig.document.MainWindowPos = MainWindowPos;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SaveMainwindowPos Mainwindow" + ex.Message, LoggingLevel.Level_Error);
            }
        }

        //Save while closing the application
        //for dock and undock
        public bool SaveRuntimeData()
        {
            // Captures the size, closes the profile window and saves login state plus the last
            // message id. It then stops background work, clears credentials when login is not
            // remembered, resets the port, stops sync, sets exitClicked and closes the window.
            // exitClicked must be true before Close, or Window_Closing cancels the close and hides
            // the window. Returns true only when everything ran; any exception is logged and false
            // is returned.
            try
            {
                SaveMainwindowPos();

                if (MainFrameControl.LoggedInUserProfileWindow != null)
                {
                    MainFrameControl.LoggedInUserProfileWindow.Close();
                }
                DocUserConfig.document.LoggedInState = Constants.loggedInState;
                DocUserConfig.document.lastMessageReceiveTime = Constants.LAST_MESSAGE_RECEIVE_TIME;
                DocUserConfig.SaveUserDocumentConfig();
                MainFrame.SaveChatHistoryConfigfile();

                //cancel background sync thread
                if (MainFrameControl != null)
                {
                    MainFrameControl.fileSyncControl.ClearData();
                    MainFrameControl.chatColleaguesListControl.stopRefreshImageThread();
                    if (MainFrameControl.tabchatscreen != null)
                    {
                        MainFrameControl.tabchatscreen.stopCreateChatListThread();
                    }
                }
                // Without remember-login, it resets the account config, clears the login fields
                // and current site, and forces the saved login state to 0.
                if (DocUserConfig.document.RemenberLoginData == false)
                {
                    Helper.GetAccountPublishingConfigFile(true);
                    if (MainFrameControl != null && MainFrameControl.loginUserControl != null)
                    {
                        MainFrameControl.loginUserControl.txtDomainURL.Text = "";
                        MainFrameControl.loginUserControl.txtLoginID.Text = "";
                        MainFrameControl.loginUserControl.txtPassword.Password = "";
                        MainFrameControl.CurrentSite = null;
                        if (MainFrameControl.loginUserControl.oC_UC_Login != null)
                        {
                            MainFrameControl.loginUserControl.oC_UC_Login.ClearLoginData();

                        }
                        
                    }

                    DocUserConfig.document.LoggedInState = 0;
                    DocUserConfig.SaveUserDocumentConfig();
                }
                MainFrameControl.saveLastSuccessFullPort(0);
                exitClicked = true;
                MainFrameControl.StopSync(false, false, true);
                this.Close();

                return true;
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("SaveRuntimeData " + e.Message, LoggingLevel.Level_Error);
            }

            return false;
        }

        /// <summary>
        /// Reads "height,width" from MainWindowPos and applies it only when both parts are non-zero
        /// text and smaller than the virtual screen; otherwise it uses 70% of the height and 15% of
        /// the width. On a virtual screen 1080 high and 1920 wide, the default is 756 by 288. Text
        /// that cannot be parsed throws and is logged, leaving the size set in XAML.
        /// </summary>
        public void SetCacheOrDefaultPos()
        {
            try
            {
                string sMainWindowPos = "0,0";

                sMainWindowPos = DocUserConfig.document.MainWindowPos;

                string[] MainWidowPos = sMainWindowPos.Split(',');

                double currentHeight = SystemParameters.VirtualScreenHeight;
                double currentWidth = SystemParameters.VirtualScreenWidth;

                // A value with fewer than two parts gives 0 for both, which fails the check below
                // and forces the default size.
                double prevHeight = MainWidowPos.Length >= 2 ? Convert.ToDouble(MainWidowPos[0], CultureInfo.InvariantCulture) : 0;
                double prevWidth = MainWidowPos.Length >= 2 ? Convert.ToDouble(MainWidowPos[1], CultureInfo.InvariantCulture) : 0;


                if (MainWidowPos.Length >= 2 && MainWidowPos[0] != "0" && MainWidowPos[1] != "0"
                   && prevHeight < currentHeight && prevWidth < currentWidth)
                {

                    Height = prevHeight; ;
                    this.Width = prevWidth;
                }
                else
                {
                    double targetHeight = ((double)70 / 100) * SystemParameters.VirtualScreenHeight;
                    double targetWidth = ((double)15 / 100) * SystemParameters.VirtualScreenWidth;

                    Height = targetHeight;
                    this.Width = targetWidth;
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("SetCacheOrDefaultPos Mainwindow" + e.Message, LoggingLevel.Level_Error);
            }
        }

        /// <summary>
        /// Matches the timers to Constants.AppPresence: Idle runs only the idle timer, Online runs
        /// only the online timer, and any other value stops both.
        /// </summary>
        public void ResetPresenceTimer()
        {
            try
            {
                if (Constants.AppPresence == "Idle")
                {
                    Stoponlinetimer();
                    startIdlePresenceTimer();

                }
                else if (Constants.AppPresence == "Online")
                {
                    stopIdlePresenceTimer();
                    StartonlineTimer();

                }
                else
                {
                    stopIdlePresenceTimer();
                    Stoponlinetimer();
                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("ResetPresenceTimer ex_:: " + ex.Message.ToString(), LoggingLevel.Level_Error);
            }
        }



        public void startIdlePresenceTimer()
        {
            IdleTimer.Start();
        }
        public void StartonlineTimer()
        {
            OnlineTimer.Start();
        }

        public void stopIdlePresenceTimer()
        {
            IdleTimer.Stop();
        }
        public void Stoponlinetimer()
        {
            OnlineTimer.Stop();
        }
        #region Timer

        /// <summary>
        /// Runs each second while Idle. If the session is unlocked, input came within the last six
        /// minutes, presence is Idle, no presence request is pending and an Idle report was sent,
        /// it reports Online with code 3. It then clears IsAlreadyUpdatedIdle and switches back to
        /// the online timer. For example, if Idle was reported at minute 7 and a key is then
        /// pressed, the next tick sees less than six minutes since input and sends Online.
        /// </summary>
        private void IdleTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (IsSystemLoked == false)
                {
                    if ((((DateTime.Now - lastInput.GetLastInputTime()).TotalMinutes) < IdleTimerRequestToBeSend) && Constants.AppPresence == "Idle" && Constants.InProcessPresence == false)
                    {
                        if (IsAlreadyUpdatedIdle)
                        {
                            // InProcessPresence is set here and not cleared on success, so
                            // presence changes gated on it wait until it is false again; only the
                            // catch resets it in this class.
                            Constants.InProcessPresence = true;
                            if (MainFrameControl.mainFrame_Push_Socket != null)
                            {
                                // With no push socket nothing is sent, but the flag and timers
                                // still switch as if the report had gone out.
                                MainFrameControl.mainFrame_Push_Socket.SetPresenceStatus(MainFrameControl.CurrentSite.UserPrimaryID,
                                                MainFrameControl.CurrentSite.SessionID, MainFrameControl.CurrentSite.UserName, "3", "Online", Constants.STR_CUSTOMSTATUS_TEXT);
                            }
                            Helper.WriteToLogFile("IdleTimer_Tick---SetPresenceStatus presence for self  ::Online::3", LoggingLevel.Level_Debugging);
                            IsAlreadyUpdatedIdle = false;
                            IdleTimer.Stop();
                            OnlineTimer.Start();
                        }


                    }
                }
            }
            catch (Exception Ex)
            {
                Constants.InProcessPresence = false;
                Helper.WriteToLogFile("IdleTimer_Tick ex_:: " + Ex.Message, LoggingLevel.Level_Error);
            }
        }
        #region session switch/lock/ eventhandler
        /// <summary>
        /// Makes the lock-time reset of IsAlreadyUpdatedIdle happen once per lock; each unlock sets
        /// it back to 0.
        /// </summary>
        int systemLockedIdleCounter = 0;
        /// <summary>
        /// Acts only while logged in (loggedInState 1). A lock while Online and not pending marks
        /// the system locked, resets IsAlreadyUpdatedIdle once and runs the online timer, so the
        /// usual six-minute Idle report can follow. An unlock clears the lock flag and, if presence
        /// is Idle, restores the previous presence over the push socket. Other switch reasons are
        /// ignored.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            //0 => Not Logged In
            //1 => Logged In
            //2 => Logged Out Screen is open
            
            try
            {
                if (Constants.loggedInState == 1)
                {
                    switch (e.Reason)
                    {
                        case SessionSwitchReason.SessionLock:
                            {
                                IsSystemLoked = true;
                                if (Constants.AppPresence == "Online" && Constants.InProcessPresence == false)
                                {
                                    Helper.WriteToLogFile("calling SystemEvents_SessionSwitch  SessionLock ----:: ", LoggingLevel.Level_Debugging);


                                    if (IsSystemLoked == true && systemLockedIdleCounter == 0)
                                    {
                                        Helper.WriteToLogFile("Indside ResetPresenceTimer:: setting IsAlreadyUpdatedIdle = false;", LoggingLevel.Level_Error);
                                        IsAlreadyUpdatedIdle = false;
                                        systemLockedIdleCounter++;
                                    }

                                    stopIdlePresenceTimer();
                                    StartonlineTimer();
                                }
                                break;
                            }
                        case SessionSwitchReason.SessionUnlock:
                            {
                                IsSystemLoked = false;

                                if (Constants.InProcessPresence == false && Constants.AppPresence == "Idle" )
                                {
                                    Helper.WriteToLogFile("calling SystemEvents_SessionSwitch  SessionUnlock ----:: ", LoggingLevel.Level_Debugging);

                                    Constants.InProcessPresence = true;

                                    // When no earlier presence was recorded, Online is restored.
                                    if (string.IsNullOrEmpty(Constants.ApppPreviousPresence))
                                    {
                                        Constants.ApppPreviousPresence = "Online";
                                    }
                                
                                    if (MainFrameControl.mainFrame_Push_Socket != null)
                                    {
                                        MainFrameControl.mainFrame_Push_Socket.SetPresenceStatus(MainFrameControl.CurrentSite.UserPrimaryID,
                                               MainFrameControl.CurrentSite.SessionID, MainFrameControl.CurrentSite.UserName, MainFrameControl.GetPresence(Constants.ApppPreviousPresence), Constants.ApppPreviousPresence,Constants.STR_CUSTOMSTATUS_TEXT);
                                    }
                                }
                                // Cleared on every unlock, even when no presence was sent.
                                IsAlreadyUpdatedIdle = false;
                                systemLockedIdleCounter = 0;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // Clears the pending flag so that a failed attempt does not block later presence
                // changes.
                Constants.InProcessPresence = false;
                Helper.WriteToLogFile("SystemEvents_SessionSwitch Presence ex_:: " + ex.Message.ToString(), LoggingLevel.Level_Error);
            }
        }
        #endregion session switch/lock/ eventhandler
        #endregion Timer

        /// <summary>
        /// Runs every two minutes. Once input has been absent for six minutes or more while logged
        /// in and Online, with no Idle report out, it saves Online as the previous presence and
        /// reports Idle with code 6. It then sets IsAlreadyUpdatedIdle and switches to the
        /// one-second idle timer. Unlike the idle timer it ignores the lock flag, which lets a
        /// locked session turn Idle. For example, with the last input at minute 0, the ticks at
        /// minutes 2 and 4 do nothing and the tick at minute 6 sends Idle.
        /// </summary>
        private void timeronline_Tick(object sender, EventArgs e)
        {
            try
            {
                if ((((DateTime.Now - lastInput.GetLastInputTime()).TotalMinutes) >= IdleTimerRequestToBeSend) && Constants.loggedInState == 1 && Constants.AppPresence == "Online"
                    && !IsAlreadyUpdatedIdle)
                {
                    Helper.WriteToLogFile("calling SetPresenceStatus IDLE TimerTick----:: ", LoggingLevel.Level_Debugging);
                    Constants.ApppPreviousPresence = Constants.AppPresence;

                    if (MainFrameControl.mainFrame_Push_Socket != null)
                    {
                        MainFrameControl.mainFrame_Push_Socket.SetPresenceStatus(MainFrameControl.CurrentSite.UserPrimaryID,
                                   MainFrameControl.CurrentSite.SessionID,MainFrameControl.CurrentSite.UserName, "6", "Idle", Constants.STR_CUSTOMSTATUS_TEXT);
                    }
                    Helper.WriteToLogFile("timeronline_Tick---SetPresenceStatus presence for self  ::Idle::6", LoggingLevel.Level_Debugging);

                    IsAlreadyUpdatedIdle = true;
                    OnlineTimer.Stop();
                    IdleTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("timeronline_Tick ex_:: " + ex.Message.ToString(), LoggingLevel.Level_Error);

            }
        }
        #endregion Utilities


        #region EventHandler
        /// <summary>
        /// Sizing comes first. The window handle exists by Loaded, so the message hook is added
        /// here rather than in the constructor, and the database and tour steps follow.
        /// </summary>
        private void ApplicationMainWindowObject_Loaded(object sender, RoutedEventArgs e)
        {
            SetCacheOrDefaultPos();

            var handle = new WindowInteropHelper(this).Handle;
            var source = HwndSource.FromHwnd(handle);
            // The hook sees every message sent to this window; WndProc acts only on WM_COPYDATA.
            source.AddHook(new HwndSourceHook(WndProc));

            FenroDorSettings();
            OfficeChatSettings();
        }

        private void ApplicationMainWindowObject_LocationChanged(object sender, EventArgs e)
        {
        }
        private void ApplicationMainWindowObject_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        // to update the user info panel i.e user name and deptmentname
        private void ChatEngine_messageRecieveEvent(object sender, MessageNotificationEventArgs updateInformation)
        {
            try
            {
                // Returns for empty bodies and for RRM messages sent by this user, before the
                // last-received marker is touched.
                if (updateInformation.message.body == string.Empty || (updateInformation.message.subType == "RRM" && updateInformation.message.from == MainFrameControl.CurrentSite.UserPrimaryID))
                {
                    return;
                }

                //save the last message receive time so that we can skip those messages next time we start
                Constants.LAST_MESSAGE_RECEIVE_TIME = updateInformation.message.msgID;

                // The rest runs later on MainFrame's dispatcher through BeginInvoke, so
                // conversations and controls are touched on the UI thread; it has its own
                // try/catch.
                MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        ChatScreen tabChatScreen = null;
                        // try get conversation data from existing list
                        ConversationData conversationData = ConversationRepository.GetConversation(updateInformation.message.to);

                        // UUN messages skip all conversation, sound, notification and chat-screen
                        // handling below.
                        if (updateInformation.message.subType != "UUN")
                        {
                            // create a new one when conversation not find and never
                            // recreate the one for add/remove
                            if (conversationData == null)
                            {
                                // A new conversation starts muted for UMC, unmuted for UUC, and
                                // with its default mute state for any other sub-type.
                                conversationData = new ConversationData(updateInformation.message.to);
                                if (updateInformation.message.subType == "UMC")
                                {
                                    conversationData.mute = true;

                                }
                                else if (updateInformation.message.subType == "UUC")
                                {
                                    conversationData.mute = false;
                                }
                                conversationData.type = updateInformation.message.type;
                                // sub_type defaults to ADHOC; a matching group chat row in the
                                // colleague list replaces type and sub_type, and a stored "A" is
                                // turned back into ADHOC.
                                conversationData.sub_type = "ADHOC";

                                if (MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                                {
                                    // Looks up the conversation id as a groupchat row in the
                                    // colleague master list.
                                    DataRow[] drTmp = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + updateInformation.message.to + "' and chatconversation_type='groupchat'");
                                    if (drTmp.Count() > 0)
                                    {

                                        conversationData.type = drTmp[0]["chatconversation_type"].ToString();
                                        conversationData.sub_type = drTmp[0]["conv_sub_type"].ToString();
                                    }

                                }

                                if (conversationData.sub_type == "A")
                                {
                                    conversationData.sub_type = "ADHOC";
                                }

                                // For messages this user sent, the conversation is tied to the
                                // other participant; for all others, to the sender.
                                if (MainFrameControl.CurrentSite != null && MainFrameControl.CurrentSite.UserPrimaryID == updateInformation.message.from)
                                {

                                    conversationData.userID = updateInformation.message.otherUserId;

                                    conversationData.userName = updateInformation.message.otherUserName;
                                }
                                else
                                {
                                    conversationData.userID = updateInformation.message.from;
                                    conversationData.userName = updateInformation.message.userName;


                                }

                                // A non-empty conversation name replaces the user name for HIR and
                                // UJH messages, or when no user name is known.
                                if (updateInformation.message.convName != string.Empty)
                                {
                                    if (updateInformation.message.subType == "HIR" ||
                                        updateInformation.message.subType == "UJH" || conversationData.userName == string.Empty)
                                    {
                                        conversationData.userName = updateInformation.message.convName;

                                    }



                                }


                                if (MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                                {
                                    DataRow[] drChatMasterTmp = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + updateInformation.message.to + "' and chatconversation_type='" + updateInformation.message.type + "'");
                                    if (drChatMasterTmp.Length > 0)
                                    {
                                        conversationData.creator_id = drChatMasterTmp[0]["creator_id"].ToString();

                                    }
                                    else
                                    {
                                        // With no master list row, only an ACM message sets the
                                        // creator, to its sender.
                                        if(updateInformation.message.subType == "ACM")
                                        {
                                            conversationData.creator_id = updateInformation.message.from;
                                        }
                                        //older groupchats do not have a creator field
                                    }

                                }
                              

                                // An ACM message is not stored when the new conversation holds no
                                // messages yet, but the conversation is still added to the
                                // repository.
                                if (!(updateInformation.message.subType == "ACM" && conversationData.messageListDictionary.Count == 0))//skip adding the message in case of other party side adding users
                                {
                                    conversationData.AddMessage(updateInformation.message);

                                }
                                ConversationRepository.AddConversation(conversationData);

                                // Group chats and huddles always take the latest non-empty
                                // conversation name.
                                if (updateInformation.message.type == "groupchat" || updateInformation.message.type == "huddle")
                                {
                                    if (updateInformation.message.convName != string.Empty && conversationData.userName != updateInformation.message.convName)
                                    {
                                      
                                        conversationData.userName = updateInformation.message.convName;
                                       
                                        
                                    }


                                }

                                // A sound plays only for chat or groupchat messages from someone
                                // else, and only when the matching sound setting is on.
                                if (updateInformation.message.type == "chat" && MainFrameControl.ChatSoundEnable && updateInformation.message.from != MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    MainFrameControl.TogglePlayback("chat");
                                }
                                if (updateInformation.message.type == "groupchat" && MainFrameControl.ChatTeamSoundEnable && updateInformation.message.from != MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    MainFrameControl.TogglePlayback("groupchat");
                                }
                            }
                            else
                            {
                                //check whether conversation is existed
                                if (!ChatManager.conversationList.Contains(conversationData.id))
                                {
                                    // An existing conversation is updated here only when
                                    // ChatManager.conversationList lacks its id; it then gets the
                                    // mute change, the message and the sound.
                                    if (updateInformation.message.subType == "UMC")
                                    {
                                        conversationData.mute = true;

                                    }
                                    else if (updateInformation.message.subType == "UUC")
                                    {
                                        conversationData.mute = false;
                                    }
                                    conversationData.AddMessage(updateInformation.message);

                                    if (updateInformation.message.type == "chat" && MainFrameControl.ChatSoundEnable && updateInformation.message.from != MainFrameControl.CurrentSite.UserPrimaryID)
                                    {
                                        MainFrameControl.TogglePlayback("chat");
                                    }
                                    if (updateInformation.message.type == "groupchat" && MainFrameControl.ChatTeamSoundEnable && updateInformation.message.from != MainFrameControl.CurrentSite.UserPrimaryID)
                                    {
                                        MainFrameControl.TogglePlayback("groupchat");
                                    }

                                }
                            }


                            // The tray notice appears only for messages from other users.
                            if (updateInformation.message.from != MainFrameControl.CurrentSite.UserPrimaryID)
                            {
                                MainFrameControl.ShowNotifyIcon(updateInformation.message);

                            }

                            //create chat window if not open.
                            if (DocUserConfig.document.ChatScreenAutoOpenOnMessage)
                            {
                                // With auto-open on, a chat screen is created and shown when none
                                // exists or the current one is not open for this conversation.
                                // tabChatScreen is always null when this block starts, so each
                                // pass through this branch creates a new ChatScreen.
                                if (MainFrameControl.tabchatscreen == null || (MainFrameControl.tabchatscreen).IsChatScreenOpenForMessageId(conversationData.id) == false)
                                {
                                    if (tabChatScreen == null)
                                    {
                                        tabChatScreen = new ChatScreen(conversationData, MainFrameControl, updateInformation);
                                        conversationData.removeIDs = updateInformation.message.removedUserIds;  
                                    }
                                    MainFrameControl.showTabChatScreen(tabChatScreen, false, false);

                                }
                            }

                            // Only a screen created in this pass is renamed. The comparison
                            // ignores case, so Team and TEAM count as the same name and nothing
                            // changes.
                            if (updateInformation.message.convName != string.Empty)
                            {
                                if (tabChatScreen != null)
                                {
                                    string txtConversationName = tabChatScreen.txtChatUserName.Text;
                                    if (txtConversationName.ToUpper() != updateInformation.message.convName.ToUpper())
                                    {
                                        tabChatScreen.txtChatUserName.Text = Helper.GetSpecialCharactersFromString(updateInformation.message.convName);
                                        tabChatScreen.txtChatUserName.ToolTip = Helper.GetSpecialCharactersFromString(updateInformation.message.convName);
                                        tabChatScreen.SetToolTipForTabItem(updateInformation.message);

                                    }
                                }



                            }

                        }
                    }
                    catch (Exception ex)
                {
                       Helper.WriteToLogFile("ChatEngine_messageRecieveEvent Mainwindow inside EX_- " + ex.Message, LoggingLevel.Level_Error);
                }
                }));


            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatEngine_messageRecieveEvent Mainwindow" + ex.Message, LoggingLevel.Level_Error);
            }

        }

        /// <summary>
        /// Copies the menu's checked state into the document, the header menu and MainFrame's flag,
        /// then saves.
        /// </summary>
        private void ChatSound_Click(object sender, RoutedEventArgs e)
        {
            DocUserConfig.document.ChatSound =mnuChatSound.IsChecked;
            ucMainFrame.headertabUserControl.mnuChatSound.IsChecked = mnuChatSound.IsChecked;
            ucMainFrame.ChatSoundEnable = DocUserConfig.document.ChatSound;

            DocUserConfig.SaveUserDocumentConfig();
        }


        /// <summary>
        /// Runs on Application.Exit and saves chat history, the log, sync status, the sync folder
        /// list and the image dictionary in that order. An exception in one step skips the steps
        /// after it.
        /// </summary>
        private void Current_Exit(object sender, ExitEventArgs e)
        {
            Helper.WriteToLogFile("Inside Current_Exit", LoggingLevel.Level_Error);
            Helper.GetChatHistoryConfigFile(true);
            Helper.saveWriteToLogFileOnExit();
            ucMainFrame.updateSyncStatus();
            FileUtilities.saveFenroDorSyncFolderList();
            
            MainFrame.SaveImageFileDictionary();
            if (MainFrameControl != null)
            {
                MainFrameControl.ResetSyncMenuProcess();
            }
        }


        private void DoResize(Rect rect)
        {
            this.Width = rect.Width;
            this.Height = rect.Height;
            this.Top = rect.Top;
            this.Left = rect.Left;
        }

        /// <summary>
        /// Starts a left-border drag. It records the mouse position relative to the header's user
        /// image, captures the mouse so moves outside the border still arrive, and saves the window
        /// bounds.
        /// </summary>
        private void FrameLeftBorder_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            this.mouseDown = true;
            this.mouseDownPos = e.GetPosition(this.ucMainFrame.headertabUserControl.imgUser);
            this.FrameLeftBorder.CaptureMouse();
            this.OrigRect.X = this.Left;
            this.OrigRect.Y = this.Top;
            this.OrigRect.Width = this.Width;
            this.OrigRect.Height = this.Height;
        }

        private void FrameLeftBorder_MouseMove_1(object sender, MouseEventArgs e)
        {
            if (this.mouseDown)
            {
                Point mousePos = e.GetPosition(this.ucMainFrame.headertabUserControl.imgUser);

                // figure out how far the mouse moved in X direction
                double deltaX = mouseDownPos.X - mousePos.X;

                // adjust the width based on the change and constrain to window min/max width
                double width = this.OrigRect.Width + deltaX;
                // Clamped to MinWidth and MaxWidth, and OfficeChatSettings sets MinWidth to 420.
                // For example, with an original width of 420 at left 1500 and the mouse moved 100
                // px left: deltaX is 100, the width 520 and the left 1400, so the right edge stays
                // at 1920.
                if (width < this.MinWidth)
                    width = this.MinWidth;
                else if (width > this.MaxWidth)
                    width = this.MaxWidth;

                // adjust the tile bounds based on the new rapidly calculated size 
                // this will keep the right side of the window anchored to the right side of the screen
                Rect rect = new Rect(this.OrigRect.Left + (this.OrigRect.Width - width), this.Top, width, this.Height);
                DoResize(rect);
            }
        } 
        


        /// <summary>
        /// On release, capture is freed and AppBarFunctions.SetAppBar is called with the right-edge
        /// value for the new width; moves after this are ignored because mouseDown is false.
        /// </summary>
        private void FrameLeftBorder_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            if (this.mouseDown)
            {
                this.mouseDown = false;
                this.FrameLeftBorder.ReleaseMouseCapture();

                AppBarFunctions.SetAppBar(this, ABEdge.ABE_RIGHT);
            }
        }

        private bool mouseDown;
        private Point mouseDownPos;

        /// <summary>
        /// Sets launchFromSystemTrayMenu before the header's handler runs, so the flag is already
        /// true inside it.
        /// </summary>
        private void mnuAdvancedSettings_Click(object sender, RoutedEventArgs e)
        {
            ucMainFrame.launchFromSystemTrayMenu = true;
            ucMainFrame.headertabUserControl.mnuAdvanceSetting_Click(null, null);
        }

        /// <summary>
        /// Toggles the state by calling the footer's undock handler when docked, otherwise its dock
        /// handler.
        /// </summary>
        private void mnuDockUndock_Click(object sender, RoutedEventArgs e)
        {
            if (isInDockState)
            {
                ucMainFrame.footerUserControl.imgUnDock_MouseLeftButtonDown(null, null);
            }
            else
            {
                ucMainFrame.footerUserControl.imgDock_MouseLeftButtonDown(null, null);
            }
        }

        private void mnuEmailSyncLogs_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.headertabUserControl.mnuEmailSyncLogs_Click(null, null);
        }

        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            Helper.LaunchURLInDefaultBrowser("http://docs.example/help/");
        }

        private void mnuNotificationSound_Click(object sender, RoutedEventArgs e)
        {
            DocUserConfig.document.notificationSound = mnuNotificationSound.IsChecked;
            DocUserConfig.SaveUserDocumentConfig();
            ucMainFrame.headertabUserControl.mnuNotificationSound.IsChecked = mnuNotificationSound.IsChecked;
            ucMainFrame.notificationSoundEnable = DocUserConfig.document.notificationSound;
        }

        private void mnuOnlineHelp_Click(object sender, RoutedEventArgs e)
        {
            Helper.LaunchURLInDefaultBrowser("http://docs.example/help/");
        }

        private void mnuOnWindowsStartup_Click(object sender, RoutedEventArgs e)
        {
        }

        private void mnuReportaproblem_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.headertabUserControl.mnuReportAProblem_Click(null, null);
        }

        /// <summary>
        /// LoggedInState 1 means signed in, so the item logs out; any other state runs the login
        /// button handler instead.
        /// </summary>
        private void mnuSignOut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DocUserConfig.document.LoggedInState == 1)
                {
                    Helper.WriteToLogFile("calling mnuLogout_Click() from mnuSignOut_Click----", LoggingLevel.Level_Error);
                    ucMainFrame.footerUserControl.mnuLogout_Click(null, null);
                }
                else
                {
                    ucMainFrame.loginUserControl.btnLogin_Click(null, null);
                }
            }
            catch (Exception Ex_)
            {
                Helper.WriteToLogFile("mnuSignOut_Click" + Ex_.Message, LoggingLevel.Level_Error);
            }
        }

        private void MyNotifyIcon_TrayLeftMouseDown_1(object sender, RoutedEventArgs e)
        {
            mnuOpen_Click_1(sender, e);
        }

        private void MyNotifyIcon_TrayMouseDoubleClick_1(object sender, RoutedEventArgs e)
        {
            mnuOpen_Click_1(sender, e);
        }

        /// <summary>
        /// Only sets the tray status text. When sync is configured and the user is logged in, the
        /// existing text is left unchanged. Exceptions are swallowed.
        /// </summary>
        private void MyNotifyIcon_TrayMouseMove(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainFrame.isFenroDorSyncConfigured)
                {
                    if (Constants.loggedInState == 0)
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = string.Format("Please login to link this computer to {0} Sync.", "OfficeChat");

                    }
                }
                else
                {
                    if (Constants.loggedInState == 0)
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = string.Format("Please login to link this computer to {0} Sync.", "OfficeChat");
                    }
                    else
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Configure Sync to start syncing";
                    }
                }

            }
            catch (Exception)
            {

            }

        }
        private void syncSummary_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// If minimizing switched the window to a bordered style, it is set back to None at
        /// ApplicationIdle priority, after pending input and rendering have run.
        /// </summary>
        private void Window_Activated_1(object sender, EventArgs e)
        {
            try
            {
                InterceptMouse.StopIntercepting();
                if (WindowStyle != System.Windows.WindowStyle.None)
                {

                    this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (DispatcherOperationCallback)delegate
                    {
                        this.WindowStyle = WindowStyle.None;
                        return null;
                    }, null);
                }              
            }
            catch (Exception ex)
            {
				Helper.WriteToLogFile("MainWindow Window_Activated_1" + ex.Message, LoggingLevel.Level_Error);
			}
        }

        /// <summary>
        /// Reached only when the close was not cancelled, that is after exitClicked was set. It
        /// closes the chat screen, disposes both tray icons and stops the mouse hooks. With a null
        /// MainFrameControl, nothing is released.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (MainFrameControl != null)
            {
                if (this.MainFrameControl.tabchatscreen != null)
                {
                    this.MainFrameControl.tabchatscreen.Close();
                }
                if (this.MainFrameControl.SyncTaskBarIconHandle != null)
                {
                    this.MainFrameControl.SyncTaskBarIconHandle.MyNotifyIconSync.Dispose();
                }
                this.MyNotifyIcon.Dispose();

                InterceptMouse.StopIntercepting();
                UC_NotificationFeedsList.StopIntercepting();
            }
        }

        /// <summary>
        /// Unless exitClicked is set, the close is cancelled and the window is minimized, removed
        /// from the taskbar and hidden, so the app keeps running in the tray. The first such close
        /// shows one balloon tip, using the site's plural people label or Co-workers when there is
        /// none.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (exitClicked == false)
                {
                    if (MainFrameControl != null && MainFrameControl.showFirstTimeHelpText == true)
                    {
                        string peoplelabel = string.Empty;
                        if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_plural))
                        {
                            peoplelabel = "Co-workers";
                        }
                        else
                        {
                            peoplelabel = MainFrameControl.CurrentSite.profile_label_plural;
                        }
                        MainFrameControl.showFirstTimeHelpText = false;
                        if (MainFrameControl.mainApplicationWindowObject != null)
                        {
                            MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(resBundle.GetString("CommonResourceBundle", "str_dortevan"), string.Format("You will continue to receive notifications from your {0} on {1}. To quit, right click the icon and choose Exit.", peoplelabel, "OfficeChat"), Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                        }
                    }

                    e.Cancel = true;
                    WindowState = WindowState.Minimized;
                    ShowInTaskbar = false;
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closing Mainwindow" + ex.Message, LoggingLevel.Level_Error);
            }



        }

        private void Window_Deactivated_1(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Windows message number of WM_COPYDATA.
        /// </summary>
        private const int WM_COPYDATA = 0x4A;

        /// <summary>
        /// Handles only WM_COPYDATA: a wParam of 0 opens the settings window, and any other value
        /// is just marked handled. lParam is not read. Exceptions are swallowed so none reach the
        /// message loop, and the return value is always zero.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_COPYDATA)
            {
                try
                {
                    // Converting an IntPtr to int throws OverflowException on a 64-bit process
                    // when the value is outside int range; the empty catch absorbs it.
                    int parameter = (int)wParam;
                    
                    if (parameter == 0)
                    { 
                        ucMainFrame.CallSettingswindowfromOfficeplugin();
                    }

                    handled = true;
                }
                catch { }
            }
            return IntPtr.Zero;
        }

        public struct COPYDATASTRUCT
        {
            public int cbData;

            public IntPtr dwData;

            /// <summary>
            /// lpData marshals as a null-terminated ANSI string.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        /// <summary>
        /// Saves the menu's state first, then mirrors the saved value into the header menu.
        /// </summary>
        private void mnuAutoOpenChatWindow_Click(object sender, RoutedEventArgs e)
        {
            DocUserConfig.document.ChatScreenAutoOpenOnMessage = mnuAutoOpenChatWindow.IsChecked;
            DocUserConfig.SaveUserDocumentConfig();
            ucMainFrame.headertabUserControl.mnuAutoOpenChatWindow.IsChecked = DocUserConfig.document.ChatScreenAutoOpenOnMessage;
        }

        #endregion EventHandler


        /// <summary>
        /// Shows one product header and hides the other; any exception is silently ignored.
        /// </summary>
        private void InitString()
        {
            try
            {
                txtProductName.Text = "Office Chat";
                txtProductNameMA.Text = "Office Chat";
               
                headerMA.Visibility = System.Windows.Visibility.Hidden;
                headerOC.Visibility = System.Windows.Visibility.Visible;

            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Switches to a bordered style before minimizing; Window_Activated_1 restores the None
        /// style on the next activation.
        /// </summary>
        private void grid_minimize_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
               WindowState = WindowState.Minimized;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Close goes through Window_Closing, so unless exitClicked is set this only hides the
        /// window to the tray.
        /// </summary>
        private void grid_close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception)
            {
            }
            
        }

        private void mnuPauseSound_Click(object sender, RoutedEventArgs e)
        {

        }
        #region methods to view Admin Portal

        public void mnuAdminPortal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    if (MainFrameControl != null && MainFrameControl.CurrentSite != null)
                    {
                        string adminPortalUrl = MainFrameControl.CurrentSite.URL + "/ce/pulse/admin/home";
                        bool hasScheme;
                        if (adminPortalUrl.ToLower().StartsWith("http://"))
                        {
                            hasScheme = true;
                            adminPortalUrl = "https://" + adminPortalUrl.Substring("http://".Length);
                        }
                        else
                        {
                            hasScheme = adminPortalUrl.ToLower().StartsWith("https://");
                        }
                        if (!hasScheme)
                        {
                            adminPortalUrl = "https://" + adminPortalUrl;
                        }
                        Process.Start(adminPortalUrl + "?&request_token=" + Constants.SESSION_ID);
                    }
                }
                catch (Exception Ex_)
                {
                    Helper.WriteToLogFile("Footer mnuAdminPortal_Click Ex_" + Ex_.Message, LoggingLevel.Level_Error);
                }
            }
            catch (Exception Ex_)
            {
                Helper.WriteToLogFile("mnuAdminPortal_Click" + Ex_.Message, LoggingLevel.Level_Error);
            }
        }
        #endregion methods to view Admin Portal

        /// <summary>
        /// DragMove throws when the left button is no longer pressed; the empty catch absorbs that.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    this.DragMove();
                }
            }
            catch
            {

            }
        }
        private void OC_UpgradeAccount(object sender, MouseButtonEventArgs e)
        {
            try
            {
                mnuUpgradeNow_Click(null, null);
            }
            catch(Exception Ex_)
            {
                
                    Helper.WriteToLogFile("OC_UpgradeAccount" + Ex_.Message, LoggingLevel.Level_Error);
            }
            

        }

        /// <summary>
        /// All three parameters are ignored; it refreshes the admin items and then the trial text
        /// from DocUserConfig.document.TrialEndDate.
        /// </summary>
        internal void CheckPlan_UpgradeMenuChanges(bool istrial, string domainPlan, string trialDays = "7")
        {
            try
            {
                CheckAdmin();
                SetTrialDate(DocUserConfig.document.TrialEndDate); 
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OnChanged CheckPlan_UpgradeMenuChanges:: " + ex.Message + ex.StackTrace, LoggingLevel.Level_Error);
            }

        }

        /// <summary>
        /// A user of type S sees the admin items with a 35 px header and font size 9 for the trial
        /// text; anyone else has them hidden, with a 40 px header and size 11. A null CurrentSite
        /// or userType throws and is only logged.
        /// </summary>
        public void CheckAdmin()
        {
            try
            {
                if (MainFrameControl.CurrentSite.userType.ToUpper() == "S")
                {
                    gridAdmin.Visibility = System.Windows.Visibility.Visible;
                    _gridAdmin.Visibility = System.Windows.Visibility.Visible;
                    gridMAMainHeader.Height = 35;
                    txtAdmin.Visibility = System.Windows.Visibility.Visible;
                    txtMangaeUser.Visibility = System.Windows.Visibility.Visible;
                    txttrial.FontSize = 9;
                }
                else
                {
                    gridAdmin.Visibility = System.Windows.Visibility.Hidden;
                    _gridAdmin.Visibility = System.Windows.Visibility.Hidden;
                    gridMAMainHeader.Height = 40;
                    txtAdmin.Visibility = System.Windows.Visibility.Hidden;
                    txtMangaeUser.Visibility = System.Windows.Visibility.Hidden;
                    txttrial.FontSize = 11;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OnChanged CheckAdmin:: " + ex.Message + ex.StackTrace, LoggingLevel.Level_Error);
            }
        }

        private void OC_AdminPortal(object sender, MouseButtonEventArgs e)
            {
            try
            {
                mnuAdminPortal_Click(null, null);
            }
            catch (Exception Ex_)
            {

                Helper.WriteToLogFile("OC_UpgradeAccount" + Ex_.Message, LoggingLevel.Level_Error);
            }


        }

        internal void SetTrialDate(string DomainEndtrial)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(DomainEndtrial))
                    {
                        // The text is read as milliseconds after 1970-01-01 with the current
                        // culture. Non-numeric text throws and is logged before any control
                        // changes.
                        double milliseconds = Convert.ToDouble(DomainEndtrial);
                        TimeSpan time = TimeSpan.FromMilliseconds(milliseconds);
                        DateTime endTime = new DateTime(1970, 1, 1) + time;

                        gridAdmin.Visibility = System.Windows.Visibility.Visible;
                        txttrial.Visibility = System.Windows.Visibility.Visible;                        
                        txtDaystrial.Text = "";
                        TimeSpan daystillEnd = endTime.Subtract(DateTime.Now);
                        // With D whole days left and D > 0, it shows D + 1, so 2 days 5 hours
                        // shows 3 days. Zero days with at least one hour shows that the trial ends
                        // today. Anything else, including under one hour left, shows expired.
                        if (daystillEnd.Days > 0)
                            {
                            int diffDays = daystillEnd.Days + 1;
                            txtDaystrial.Text = "Your trial ends in " + diffDays.ToString() + " days";
                            }
                        else if (daystillEnd.Days == 0 && daystillEnd.Hours > 0)
                        {
                            txtDaystrial.Text = "Your trial ends today.";
                        }
                        else
                        {
                            txtDaystrial.Text = "Your trial has expired.";
                    }
                        
                    }
                    else
                    {
                        // Without an end date, the trial text is hidden and the admin layout is
                        // applied again.
                        txttrial.Visibility = System.Windows.Visibility.Hidden;
                        CheckAdmin();                                               
                }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("SetTrialDate" + ex.Message, LoggingLevel.Level_Error);
                }
            }));

        }
     }
}
