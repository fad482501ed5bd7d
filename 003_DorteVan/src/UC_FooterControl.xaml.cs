/*
 * Runs the footer of the main frame: a search box that starts a search in whichever tab is
 * selected, the sign-out sequence, and docking of the main window to the right screen edge. Every
 * handler goes through MainFrameControl, so it must be assigned before the first event. Typing
 * restarts the half-second searchTimer, and searchProcessStarted lets at most one search run until
 * the next key press or cancel. A local sign-out goes mnuLogout_Click, StartLogout, LogoutProcess,
 * then LogOutCeanUp, whose queued cleanup ends in StartLogouUiChanges. A server sign-out goes
 * doLogout, then OnLogoutResponse, which also calls LogoutProcess.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Hardcodet.Wpf.TaskbarNotification;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Dynamic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Speech.Recognition;
using System.Speech.Synthesis;
using System.Reflection.Emit;
using SeldaTra;



namespace DorteVan
{
    public partial class UC_FooterControl : UserControl
    {
        /// <summary>
        /// Subscribers are raised at most once per LogoutProcess call: LogoutProcess raises it and
        /// sets ysnLogoutRaised, and StartLogouUiChanges raises it only if that flag is still
        /// false.
        /// </summary>
        public event Logout _logout;

        /// <summary>
        /// Backing field for MainFrameControl. Nearly every method here dereferences it without a
        /// null check, so the owner has to set it before the control receives input.
        /// </summary>
        private MainFrame mobjMainFrameControl;
        /// <summary>
        /// Created on the first key press in txtSearch, with a 0.5 second interval. Each tick runs
        /// searchTimer_Tick and then stops, so it fires once per pause in typing.
        /// </summary>
        public DispatcherTimer searchTimer;
        /// <summary>
        /// True from the moment a search starts until the next typed key, CancelSearch or a new
        /// search. While true, neither Return nor the timer tick starts another search.
        /// </summary>
        public bool searchProcessStarted = false;
        public bool isNextCharacterType = false;
        Thread lthrThread;
        private bool ysnLogoutRaised = false;

        /// <summary>
        /// Main frame that hosts this footer. It is used to reach the tab controls, windows and
        /// flags that search and sign-out act on.
        /// </summary>
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        /// <summary>
        /// Shared resource bundle from GetInstance. StartLogout reads the product name string from
        /// it.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        public UC_FooterControl()
        {

            InitializeComponent();
            // Runs after InitializeComponent because it sets brdFooter, which exists only once the
            // XAML has been loaded.
            refreshResourceBundleUI();

        }

        /// <summary>
        /// Swaps the placeholder label for the real text box when the box gets focus.
        /// txtSearch_LostFocus_1 reverses the swap.
        /// </summary>
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            MainFrameControl.footerUserControl.txtSearch.Visibility = Visibility.Visible;
            lblSearchText.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clicking the placeholder label shows the text box and moves focus to it, so the user can
        /// type at once.
        /// </summary>
        private void lblSearchText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainFrameControl.footerUserControl.txtSearch.Visibility = Visibility.Visible;
            lblSearchText.Visibility = Visibility.Collapsed;
            txtSearch.Focus();
        }

        /// <summary>
        /// Shows the placeholder again only when the box is left empty. Any typed text keeps the
        /// text box visible.
        /// </summary>
        private void txtSearch_LostFocus_1(object sender, RoutedEventArgs e)
        {
            if (txtSearch.Text == string.Empty)
            {
                MainFrameControl.footerUserControl.txtSearch.Visibility = Visibility.Collapsed;
                lblSearchText.Visibility = Visibility.Visible;
                txtSearch.Text = string.Empty;
            }
        }

        /// <summary>
        /// Runs StartLogout as a task on the MainFrame.Current scheduler, not inline in the click
        /// handler.
        /// </summary>
        public void mnuLogout_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                StartLogout();
            }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
        }

        internal void StartLogout()
        {
            try
            {
                string lstrCaption = string.Empty;
                string lstrMessage = " is in Progress.Are you sure you want to Sign Out ?";
                bool ysnFileTransferInProgress = false;
                bool ysnFileSyncInProgress = false;

                // Stops the upgrade sign-out timer first so it cannot start a second sign-out
                // while this one runs.
                if (MainFrame.mobjClientUpgradeLogoutTimer != null)
                {
                    MainFrame.mobjClientUpgradeLogoutTimer.Stop();
                }

                if (ysnFileTransferInProgress || ysnFileSyncInProgress)
                {
                    lstrCaption = string.Format("Warning", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    lstrMessage = string.Format(lstrMessage, resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    // Shows a Yes/No question box. The answer is read back from
                    // ConnectorHelper.mstrResult, and only "YES" (case-insensitive through
                    // ToUpper) goes on to sign out.
                    ConnectorHelper.ShowMessage(lstrMessage, lstrCaption, "YesNo", "Question", MainFrameControl.mainApplicationWindowObject, "", false, false, false);

                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {

                        Helper.WriteToLogFile("calling LogoutProcess() from mnuLogout_click----");
                        LogoutProcess();

                    }
                }
                else
                {    
                    Helper.WriteToLogFile("calling LogoutProcess() from mnuLogout_click--1--");
                    LogoutProcess();
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the sign-out attempt here and is only written to the log
                // file.
                Helper.WriteToLogFile("UC_Footer mnuLogout_Click " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }


        /// <summary>
        /// Starts a sign-out. It hides the header tabs and the footer grid, updates the UI with
        /// "OK", starts the show animation, queues the cleanup and tells the plugin through the
        /// pipe. Finally it raises _logout and sets ysnLogoutRaised so that StartLogouUiChanges
        /// does not raise the event again.
        /// </summary>
        public void LogoutProcess()
        {
            try
            {
                // Set here and cleared again at the end of the queued cleanup in LogOutCeanUp, or
                // in OnLogoutResponse.
                MainFrameControl.isInLogoutProcess = true;
                // Reset for each sign-out, so a value left over from an earlier one cannot
                // suppress the event.
                ysnLogoutRaised = false;
                MainFrameControl.gridHeaderTabs.Visibility = Visibility.Collapsed;
                MainFrameControl.LogoutUI("OK");
                MainFrameControl.gridFooter.Visibility = Visibility.Collapsed;
                MainFrameControl.showAnimationTimer.Start();
                // Returns at once. The real cleanup runs later on the dispatcher, after this
                // method has raised _logout.
                LogOutCeanUp();

                // Sends the plugin the literal message "SOCKET_LOGOUT" through PipeClient.
                PipeClient.SendMessageToPlugin("SOCKET_LOGOUT");

                // With no subscriber attached, ysnLogoutRaised stays false, and
                // StartLogouUiChanges raises the event later if a handler has been added by then.
                if (_logout != null)
                {
                    _logout();
                    ysnLogoutRaised = true;
                }
            }
            catch (Exception ex)
            {
                // Even when a step above throws, chat history is saved and the conversation and
                // image caches are cleared before the error is logged.
                MainFrame.SaveChatHistoryConfigfile();
                ConversationRepository.ResetConversationList();
                FileUtilities.FenrodorImages_Cache.Clear();
                FileUtilities.FenrodorUniqueChatID.Clear();
                ChatManager.conversationList.Clear();

                Helper.WriteToLogFile("UC_Footer LogoutProcess " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }


        /// <summary>
        /// Cleanup runs in two hops. A new STA thread waits 100 ms and then queues the work on
        /// MainFrameControl's dispatcher at Background priority, so the work runs on the UI thread
        /// after the caller and any pending higher-priority UI work have finished.
        /// </summary>
        void LogOutCeanUp()
        {
            try
            {
                // The delegate only sleeps and queues work. All UI access happens inside the
                // BeginInvoke callback on the dispatcher thread.
                ThreadStart mobjthreadstarts = delegate
                {
                    Thread.Sleep(100);
                    MainFrameControl.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        try
                        {
                            // Order matters: search threads and the colleague list are stopped and
                            // cleared, and the windows are closed, before any state is saved or
                            // reset.
                            SendSocketDisconnect();

                            StopThread_Search();
                            CleanColleaguesList();

                            CloseWindows();

                            // Chat history and the image dictionary are saved before the
                            // conversation repository, caches and conversation list are reset or
                            // cleared below.
                            MainFrame.SaveChatHistoryConfigfile();
                            MainFrame.SaveImageFileDictionary();
                            ConversationRepository.ResetConversationList();
                            FileUtilities.FenrodorImages_Cache.Clear();
                            FileUtilities.FenrodorUniqueChatID.Clear();
                            
                            // Saves the main window position while the window object is still
                            // reachable through MainFrameControl.
                            MainFrameControl.mainApplicationWindowObject.SaveMainwindowPos();
                            ChatManager.conversationList.Clear();

                            // Writes the logged-out state and may raise _logout. After that,
                            // isInLogoutProcess goes back to false and the team health page is
                            // shown.
                            StartLogouUiChanges();
                            MainFrameControl.isInLogoutProcess = false;
							MainFrameControl.TeamHealthPage();
                        }
                        catch (Exception ex)
                        {
                            // Any exception in the queued cleanup stops the remaining steps and is
                            // only logged.
                            Helper.WriteToLogFile("LogoutProcess LogOutCeanUp Ex_::" + ex.Message, LoggingLevel.Debug, null, true);
                        }
                    }));
                };
                Thread lthreadstarts = new Thread(mobjthreadstarts);
                // The thread is marked STA before Start, which is the only point where the
                // apartment state can still be set.
                lthreadstarts.SetApartmentState(ApartmentState.STA);
                lthreadstarts.Start();
            }
            catch (Exception ex)
            {
                // Runs only if creating or starting the thread throws. It does the same
                // save-and-clear steps as the catch in LogoutProcess.
                MainFrame.SaveChatHistoryConfigfile();
                ConversationRepository.ResetConversationList();
                FileUtilities.FenrodorImages_Cache.Clear();
                FileUtilities.FenrodorUniqueChatID.Clear();
                ChatManager.conversationList.Clear();
                Helper.WriteToLogFile("UC_Footer LogoutProcess " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// This records the logged-out state in memory and in the saved user config, then raises
        /// _logout unless LogoutProcess has already raised it for this sign-out.
        /// </summary>
        void StartLogouUiChanges()
        {
            try
            {
                // Passes the fixed response "OK" to the main frame's logout UI. OnLogoutResponse
                // passes the server's text instead.
                MainFrameControl.UpdateLogoutUI("OK");
                GoogleAnalyticsLogger.LogEvent("Account Management", "Logout", "Success - " + "", null);
                // The state is written both in memory and in the user document. Then the last
                // message receive time is reset to the constant, and the document is saved to
                // disk.
                Constants.loggedInState = 0;//LoggedOut = 0; LoggedIn =1
                DocUserConfig.document.LoggedInState = 0;//LoggedOut = 0; LoggedIn =1
                DocUserConfig.document.lastMessageReceiveTime = Constants.LAST_MESSAGE_RECEIVE_TIME;
                DocUserConfig.SaveUserDocumentConfig();

                // The tray icon is disposed and its handle set to null, so a later sign-out skips
                // this block.
                if (MainFrameControl.SyncTaskBarIconHandle != null)
                {
                    MainFrameControl.SyncTaskBarIconHandle.MyNotifyIconSync.Dispose();
                    MainFrameControl.SyncTaskBarIconHandle = null;
                }

                // Raises the event only if LogoutProcess did not already raise it for this
                // sign-out.
                if (_logout != null && !ysnLogoutRaised)
                {
                    _logout();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("LogoutProcess StartLogouUiChanges::" + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// Closes the secondary windows that belong to the session. The profile window references
        /// are also set to null, so later null checks treat them as gone.
        /// </summary>
        void CloseWindows()
        {
            // All closes share one try, so an exception from one Close skips the rest of them, and
            // the exception is only logged.
            try
            {
                if (MainFrameControl.headertabUserControl.composewindow != null)
                { MainFrameControl.headertabUserControl.composewindow.Close(); }

                if (MainFrameControl.chatAddMenuBar.invitecall != null)
                { MainFrameControl.chatAddMenuBar.invitecall.Close(); }

                if (MainFrameControl.OtherUserProfileWindow != null)
                {
                    MainFrameControl.OtherUserProfileWindow.Close();
                    MainFrameControl.OtherUserProfileWindow = null;
                }

                if (MainFrameControl.LoggedInUserProfileWindow != null)
                {
                    MainFrameControl.LoggedInUserProfileWindow.Close();
                    MainFrameControl.LoggedInUserProfileWindow = null;
                }

                // Turns the notification flag off on the push socket before closing its popup.
                if (MainFrameControl.mainFrame_Push_Socket != null)
                {
                    MainFrameControl.mainFrame_Push_Socket.SetQNotificationvalue(false);
                    MainFrameControl.mainFrame_Push_Socket.ClosenotificatioPopup();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("LogoutProcess CloseWindows::" + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// Empties the colleague data. The working list is cleared and then set to null, while the
        /// master list is only cleared and keeps its instance.
        /// </summary>
        void CleanColleaguesList()
        {
            try
            {
                if (MainFrameControl.chatColleaguesListControl != null)
                {
                    try
                    {
                        if (MainFrameControl.chatColleaguesListControl.chatColleagueList != null)
                        {
                            MainFrameControl.chatColleaguesListControl.chatColleagueList.Clear();
                            MainFrameControl.chatColleaguesListControl.chatColleagueList = null;
                        }
                        // Changes_People_Team_Table runs while the master list still holds its
                        // entries, before the Clear that empties it.
                        if (MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                        {
                            MainFrameControl.chatColleaguesListControl.Changes_People_Team_Table();
                            MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The inner catch logs failures while clearing the lists. The outer catch
                        // logs anything else.
                        Helper.WriteToLogFile("LogoutProcess chatColleagueList.Rows.Clear::" + ex.Message, LoggingLevel.Debug, null, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Footer CleanColleaguesList " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// Stops the image refresh thread, leaves search mode, hides unread counters and closes the
        /// tab chat screen. It then resets the search UI on the footer and on every header or list
        /// control that exists.
        /// </summary>
        void StopThread_Search()
        {
            try
            {
                // Called without a null check, so a missing colleague list control throws, and the
                // rest of this method is skipped and logged.
                MainFrameControl.chatColleaguesListControl.stopRefreshImageThread();

                // CancelSearch also resets the text box and the inbox search.
                if (MainFrameControl.isInSearchMode)
                {
                    MainFrameControl.footerUserControl.CancelSearch();
                }

                MainFrameControl.NotificationControl.IsReadUnreadNotification = true;

                MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = Visibility.Hidden;

                if (MainFrameControl.tabchatscreen != null)
                {
                    // logoutProcessStarted is set before Close, so it is already true when the tab
                    // chat screen's closing code runs.
                    MainFrameControl.tabchatscreen.logoutProcessStarted = true; MainFrameControl.tabchatscreen.Close();
                }

                // Each control below is checked for null because it may not have been created in
                // this session.
                if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
                {
                    ClearSearchUI();

                    if (MainFrameControl.notificationheaderControl != null)
                    {
                        MainFrameControl.notificationheaderControl.ClearSearchUI();
                    }

                    if (MainFrameControl.NotificationControlMessage != null)
                    {
                        MainFrameControl.NotificationControlMessage.ClearSearchUI();
                    }

                    if (MainFrameControl.InboxControl != null)
                    {
                        MainFrameControl.InboxControl.ClearSearchUI();
                    }

                    if (MainFrameControl.chatAddMenuBar != null)
                    {
                        MainFrameControl.chatAddMenuBar.ClearSearchUI();
                    }
                    if (MainFrameControl.FileSyncHeader != null)
                    {
                        MainFrameControl.FileSyncHeader.ClearSearchUI();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Footer StopThread_Search " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        void SendSocketDisconnect()
        {
        }

        /// <summary>
        /// Handler for the connector's LogoutResponseEvent, which doLogout subscribes. The work is
        /// queued on the main frame's dispatcher at Background priority, so it runs on the UI
        /// thread whatever thread raised the event.
        /// </summary>
        public void OnLogoutResponse(object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    SoldaFen lobjSoldaFen = (SoldaFen)sender;
                    // Unsubscribes first, so each subscription made by doLogout handles one
                    // response.
                    lobjSoldaFen.mobjConnector.LogoutResponseEvent -= OnLogoutResponse;
                    string lstrLogoutResponse = lobjSoldaFen.requestData.strResponse;

                    // Parses the raw JSON response into a DataSet. If it has an "error" table, the
                    // "message" of the first row replaces the raw response as the text shown. An
                    // empty message keeps the raw response, and an error table with no rows throws
                    // into the catch below.
                    DataSet lobjLogoutDataSet = lobjSoldaFen.mobjConnector.GetDataSetFromJSON(lstrLogoutResponse);
                    if (lobjLogoutDataSet != null && lobjLogoutDataSet.Tables.Contains("error"))
                    {
                        DataTable mobjDataTable = lobjLogoutDataSet.Tables["error"];
                        string lstrErrorMessage = mobjDataTable.Rows[0]["message"].ToString();
                        if (lstrErrorMessage != string.Empty)
                            lstrLogoutResponse = lstrErrorMessage;
                    }
                    // Runs the full local sign-out before showing the server's text, so the UI
                    // ends with the server message rather than "OK".
                    LogoutProcess();
                    MainFrameControl.UpdateLogoutUI(lstrLogoutResponse);
                    GoogleAnalyticsLogger.LogEvent("Account Management", "Logout", "Success - " + lstrLogoutResponse, null);

                    Constants.loggedInState = 0;//LoggedOut = 0; LoggedIn =1
                    DocUserConfig.document.LoggedInState = 0;//LoggedOut = 0; LoggedIn =1
                    DocUserConfig.document.lastMessageReceiveTime = Constants.LAST_MESSAGE_RECEIVE_TIME;
                    DocUserConfig.SaveUserDocumentConfig();

                    // Same tray icon disposal as in StartLogouUiChanges. The null check keeps a
                    // second pass from touching the disposed icon.
                    if (MainFrameControl.SyncTaskBarIconHandle != null)
                    {
                        MainFrameControl.SyncTaskBarIconHandle.MyNotifyIconSync.Dispose();
                        MainFrameControl.SyncTaskBarIconHandle = null;
                    }

                    // Passes the SoldaFen object to its own nullify method once its response has
                    // been read.
                    lobjSoldaFen.nullifySoldaFenDataObject(lobjSoldaFen);
                    MainFrameControl.isInLogoutProcess = false;
                }

                catch (Exception ex)
                {
                    // This catch passes false as the last logging argument, unlike the sign-out
                    // paths above, which pass true.
                    Helper.WriteToLogFile("UC_FooterControl.cs  OnLogoutResponse Ex_" + ex.Message, LoggingLevel.Debug, null, false);
                }
            }));

        }

        private delegate void DoLogoutDelegate();
        /// <summary>
        /// Asks the server to end the session when the user document says logged in (1). Otherwise
        /// it only queues the logout UI update with an empty message.
        /// </summary>
        public void doLogout()
        {
            try
            {
                string lstrLogoutResponse = String.Empty;

                if (DocUserConfig.document.LoggedInState == 1)//LoggedOut = 0; LoggedIn =1
                {
                    // If no current site is set, nothing is sent and no UI update is queued.
                    if (MainFrameControl.CurrentSite != null)
                    {
                        FenroDorJsonConnector lobjFenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                        // Subscribing before LogoutSession ensures the handler is attached before
                        // the connector can raise its response.
                        lobjFenroDorJsonConnector.LogoutResponseEvent += OnLogoutResponse;
                        // The endpoint is the current site URL with "/api/logout.json" appended.
                        lstrLogoutResponse = lobjFenroDorJsonConnector.LogoutSession(MainFrameControl.CurrentSite.URL + "/api/logout.json", false);
                    }
                }
                else
                {
                    // Queued through DoUpdateUIDelegate with the still-empty response string as
                    // its single argument.
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoUpdateUIDelegate(MainFrameControl.UpdateLogoutUI), lstrLogoutResponse);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Footer doLogout " + ex.Message, LoggingLevel.Debug, null, true);
                // A failure is recorded as a "Failed - " analytics event carrying the exception
                // message.
                GoogleAnalyticsLogger.LogEvent("Account Management", "Logout", "Failed - " + ex.Message, null);
            }
        }

       
        private delegate void UpdateUIDelegate();
        /// <summary>
        /// Signature that lets UpdateLogoutUI be queued through Dispatcher.BeginInvoke in doLogout.
        /// </summary>
        private delegate void DoUpdateUIDelegate(string errorMessage);

        /// <summary>
        /// Delegate types used by searchTimer_Tick to run a search method asynchronously through
        /// BeginInvoke.
        /// </summary>
        private delegate void DoWorkTwoArgDelegate(string psearchString, bool Team);
        private delegate void DoWorkOneArgDelegate(string psearchString);

        /// <summary>
        /// Parameterless delegate type of the _logout event.
        /// </summary>
        public delegate void Logout();

        /// <summary>
        /// Docks the main window as an app bar on the right screen edge. It swaps the dock and
        /// undock icons, hides the window from the taskbar and shows its left border.
        /// </summary>
        public void imgDock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A docked tab chat screen is undocked first, before the main window registers on the
            // right edge.
            if (MainFrameControl.tabchatscreen != null && MainFrameControl.tabchatscreen.IsinDockState)
            {
                MainFrameControl.tabchatscreen.imgUnDock_MouseLeftButtonDown(null, null);
            }

            AppBarFunctions.SetAppBar(MainFrameControl.mainApplicationWindowObject, ABEdge.ABE_RIGHT);
            imgDock.Visibility = Visibility.Collapsed;
            imgUnDock.Visibility = Visibility.Visible;
            MainFrameControl.mainApplicationWindowObject.ShowInTaskbar = false;
            MainFrameControl.mainApplicationWindowObject.FrameLeftBorder.Visibility = Visibility.Visible;
            MainWindow.isInDockState = true;
            MainFrameControl.mainApplicationWindowObject.mnuDockUndock.Header = "Undock window";
            Window win = MainFrameControl.mainApplicationWindowObject;
            // Setting the state to Normal restores the window if it was minimized or maximized
            // when docked.
            win.WindowState = WindowState.Normal;

            GoogleAnalyticsLogger.LogEvent("Global Actions", "Dock", null, null);
        }

        /// <summary>
        /// Reverses imgDock_MouseLeftButtonDown. ABE_NONE removes the app bar registration, and the
        /// taskbar button, icons, border and menu text are restored.
        /// </summary>
        public void imgUnDock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                AppBarFunctions.SetAppBar(MainFrameControl.mainApplicationWindowObject, ABEdge.ABE_NONE);
                imgDock.Visibility = Visibility.Visible;
                imgUnDock.Visibility = Visibility.Collapsed;
                MainFrameControl.mainApplicationWindowObject.ShowInTaskbar = true;
                MainFrameControl.mainApplicationWindowObject.FrameLeftBorder.Visibility = Visibility.Collapsed;

                MainWindow.isInDockState = false;
                MainFrameControl.mainApplicationWindowObject.mnuDockUndock.Header = "Dock window to right";

                Window win = MainFrameControl.mainApplicationWindowObject;
                // Maximizing is turned off again for the undocked window.
                WindowCustomizer.WindowHelper.DisableMaximize(win);

                GoogleAnalyticsLogger.LogEvent("Global Actions", "UnDock", null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer imgUnDock_MouseLeftButtonDown Ex_" + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// Closes the last popup menu when the mouse enters the footer, unless the popup was opened
        /// by a click (IspopupClick).
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!UC_NotificationFeedsList.IspopupClick && MainFrame.lastPopupMenu != null)
            {
                MainFrame.lastPopupMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Return starts the selected tab's search at once. Any other key, except Tab, restarts the
        /// half-second timer, whose tick then searches with the updated text. PreviewKeyDown fires
        /// before the key changes the text, so the text read here lacks the character being typed.
        /// </summary>
        public void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Snapshot of the text before this key is applied. It is used only to decide below
            // whether to stop the running timer.
            string textSearch = txtSearch.Text;

            if (lblSearchText.Visibility == Visibility.Visible) { lblSearchText.Visibility = Visibility.Collapsed; }
            // Tabs 2 and 4 search colleagues, with Team false and true. Tab 3 searches the inbox,
            // tab 0 the notification control, tab 1 file sync and tab 5 the message control.
            if (MainFrameControl.selectedTab == 2)
            {
                textSearch = txtSearch.Text;
                // For tabs 2, 4 and 3, Return with an empty box does nothing. Tabs 0, 1 and 5
                // search even when the box is empty.
                if (e.Key == Key.Return && txtSearch.Text != string.Empty)
                {
                    // Skipped while a search is already marked as started, so repeated Return
                    // presses do not stack searches.
                    if (!searchProcessStarted)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        Start_Tabchat_Search(false);
                        btnSearch.Visibility = Visibility.Collapsed;
                    }
                }

                else if (e.Key != Key.Tab && (gridDock.Visibility == Visibility.Visible))
                {
                    // The first character key hides the dock grid and shows the cancel icon in its
                    // place. Tab is excluded so moving focus does not change the footer.
                    gridDock.Visibility = Visibility.Collapsed;
                    imgCancelSearch.Visibility = Visibility.Visible;
                }
            }
            else if (MainFrameControl.selectedTab == 4)
            {
                textSearch = txtSearch.Text;
                if (e.Key == Key.Return && txtSearch.Text != string.Empty)
                {
                    if (!searchProcessStarted)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        Start_Tabchat_Search(true);
                        btnSearch.Visibility = Visibility.Collapsed;
                    }
                }

                else if (e.Key != Key.Tab && (gridDock.Visibility == Visibility.Visible))
                {
                    gridDock.Visibility = Visibility.Collapsed;
                    imgCancelSearch.Visibility = Visibility.Visible;
                }
            }
            else if (MainFrameControl.selectedTab == 3 && MainFrameControl.InboxControl != null)
            {
                // The inbox branch is taken only when InboxControl exists. Otherwise no tab branch
                // runs and only the timer handling below applies.
                textSearch = txtSearch.Text;
                if (e.Key == Key.Return && txtSearch.Text != string.Empty)
                {
                    if (!searchProcessStarted)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        Start_Tabinbox_Search();
                        btnSearch.Visibility = Visibility.Collapsed;
                    }
                }

                else if (e.Key != Key.Tab && (gridDock.Visibility == Visibility.Visible))
                {
                    gridDock.Visibility = Visibility.Collapsed;
                    imgCancelSearch.Visibility = Visibility.Visible;
                }
            }
            else if (MainFrameControl.selectedTab == 0)
            {
                textSearch = txtSearch.Text;
                if (e.Key == Key.Return)
                {
                    if (!searchProcessStarted)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        Start_Tabupdate_Search();
                        btnSearch.Visibility = Visibility.Collapsed;
                    }
                }

                else if (e.Key != Key.Tab && (gridDock.Visibility == Visibility.Visible))
                {
                    gridDock.Visibility = Visibility.Collapsed;
                    imgCancelSearch.Visibility = Visibility.Visible;
                }
            }
            else if (MainFrameControl.selectedTab == 1)
            {
                textSearch = txtSearch.Text;
                if (e.Key == Key.Return)
                {
                    if (!searchProcessStarted)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        Start_TabFile_Search();
                        btnSearch.Visibility = Visibility.Collapsed;
                    }
                }

                else if (e.Key != Key.Tab && (gridDock.Visibility == Visibility.Visible))
                {
                    gridDock.Visibility = Visibility.Collapsed;
                    imgCancelSearch.Visibility = Visibility.Visible;
                }
            }
            else if (MainFrameControl.selectedTab == 5)
            {
                textSearch = txtSearch.Text;
                if (e.Key == Key.Return)
                {
                    if (!searchProcessStarted)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        Start_TabMessag_Search();
                        btnSearch.Visibility = Visibility.Collapsed;
                    }
                }

                else if (e.Key != Key.Tab && (gridDock.Visibility == Visibility.Visible))
                {
                    gridDock.Visibility = Visibility.Collapsed;
                    imgCancelSearch.Visibility = Visibility.Visible;
                }
            }
            // Created lazily on the first key, so no timer exists until the user types.
            if (searchTimer == null)
            {
                searchTimer = new DispatcherTimer();
                searchTimer.Tick += searchTimer_Tick;
                searchTimer.Interval = TimeSpan.FromSeconds(0.5);
            }
            // Return and Tab never touch the timer. Return has already started its search above.
            if (e.Key != Key.Return && e.Key != Key.Tab)
            {
                if (!searchProcessStarted)
                {
                    // Stopping before Start below makes the half-second wait count from this key.
                    // Example: keys at 0.0 s and 0.3 s give a single tick near 0.8 s, not one at
                    // 0.5 s.
                    if ((textSearch != string.Empty) && searchTimer.IsEnabled)
                    {
                        searchTimer.Stop();
                        searchTimer.IsEnabled = false;
                    }
                }
                else
                {
                    // A key typed after a search has started clears the flag, so the next tick can
                    // search with the new text.
                    searchProcessStarted = false;
                }
                searchTimer.Start();
                searchTimer.IsEnabled = true;
            }

        }

        /// <summary>
        /// Immediate search for tab 5 on Return. Like the other Start_ methods, it marks the search
        /// started, clears the shared search string and calls the tab's Search on the calling
        /// thread.
        /// </summary>
        public void Start_TabMessag_Search()
        {
            try
            {
                searchProcessStarted = true;
                Constants.SEARCH_TEXTBOX_STRING = "";
                MainFrameControl.NotificationControlMessage.Search(txtSearch.Text);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer Start_TabFile_Search Ex_" + ex.Message, LoggingLevel.Debug, null, true);
            }
        }
        /// <summary>
        /// Immediate file sync search on Return. The search button is also hidden here, before
        /// Search runs.
        /// </summary>
        public void Start_TabFile_Search()
        {
            try
            {
                searchProcessStarted = true;
                Constants.SEARCH_TEXTBOX_STRING = "";
                btnSearch.Visibility = Visibility.Collapsed;
                MainFrameControl.fileSyncControl.Search(txtSearch.Text);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer Start_TabFile_Search Ex_" + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        public void Start_Tabupdate_Search()
        {
            try
            {
                searchProcessStarted = true;
                Constants.SEARCH_TEXTBOX_STRING = "";
                MainFrameControl.NotificationControl.Search(txtSearch.Text);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer Start_Tabupdate_Search Ex_" + ex.Message, LoggingLevel.Debug, null, true);
            }

        }
        public void Start_Tabinbox_Search()
        {
            try
            {
                searchProcessStarted = true;
                Constants.SEARCH_TEXTBOX_STRING = "";
                MainFrameControl.InboxControl.Search(txtSearch.Text);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer Start_Tabinbox_Search Ex_" + ex.Message, LoggingLevel.Debug, null, true);
            }

        }
        /// <summary>
        /// Team picks between the two colleague searches: false from tab 2, true from tab 4.
        /// </summary>
        public void Start_Tabchat_Search(bool Team)
        {
            try
            {
                searchProcessStarted = true;
                Constants.SEARCH_TEXTBOX_STRING = "";
                MainFrameControl.chatColleaguesListControl.searchColleague(txtSearch.Text, Team);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer Start_Tabchat_Search Ex_" + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// Fired after half a second without key presses. With a non-empty box it starts the
        /// selected tab's search in the background and enters search mode. With an empty box it
        /// cancels the search and restores that tab's normal list. The timer is stopped at the end
        /// in every case.
        /// </summary>
        public void searchTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside searchTimer_Tick 1----");
            // If a search is already running, nothing starts, and only the Stop at the end runs.
            if (!searchProcessStarted)
            {
                string textSearch = txtSearch.Text;
                if (MainFrameControl.selectedTab == 2)
                {
                    if (txtSearch.Text != string.Empty)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        MainFrameControl.footerUserControl.lblSearchText.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Collapsed;
                        searchProcessStarted = true;
                        MainFrameControl.isInSearchMode = true;
                        DoWorkTwoArgDelegate dowork = new DoWorkTwoArgDelegate(searchColleague);
                        // Delegate BeginInvoke runs searchColleague on a thread-pool thread, so
                        // the tick returns without waiting for the search.
                        dowork.BeginInvoke(txtSearch.Text, false, null, null);
                    }
                    else
                    {
                        // An empty box here means the user deleted the text. The footer is reset
                        // and the colleague list view goes back to its unfiltered source.
                        SearchProgressBar.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Visible;
                        CancelSearch();
                        MainFrameControl.chatColleaguesListControl.setDataContextToListView(false);
                    }
                }
                else if (MainFrameControl.selectedTab == 4)
                {
                    if (txtSearch.Text != string.Empty)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        MainFrameControl.footerUserControl.lblSearchText.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Collapsed;
                        searchProcessStarted = true;
                        MainFrameControl.isInSearchMode = true;
                        DoWorkTwoArgDelegate dowork = new DoWorkTwoArgDelegate(searchColleague);
                        dowork.BeginInvoke(txtSearch.Text, true, null, null);
                    }
                    else
                    {
                        SearchProgressBar.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Visible;
                        CancelSearch();
                        MainFrameControl.chatColleaguesListControl.setDataContextToListView(false);
                    }
                }
                else if (MainFrameControl.selectedTab == 3)
                {
                    if (txtSearch.Text != string.Empty)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        MainFrameControl.footerUserControl.lblSearchText.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Collapsed;
                        searchProcessStarted = true;
                        MainFrameControl.isInSearchMode = true;
                        DoWorkOneArgDelegate dowork = new DoWorkOneArgDelegate(SearchInboxVM);
                        dowork.BeginInvoke(txtSearch.Text, null, null);
                    }
                    else
                    {
                        SearchProgressBar.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Visible;
                        // For the inbox, an empty-text search still runs before CancelSearch, so
                        // the inbox is queried with "" as well as being reset.
                        DoWorkOneArgDelegate dowork = new DoWorkOneArgDelegate(SearchInboxVM);
                        dowork.BeginInvoke(txtSearch.Text, null, null);
                        CancelSearch();
                        MainFrameControl.chatColleaguesListControl.setDataContextToListView(false);
                    }
                }
                else if (MainFrameControl.selectedTab == 0)
                {
                    if (txtSearch.Text != string.Empty)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        MainFrameControl.footerUserControl.lblSearchText.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Collapsed;
                        searchProcessStarted = true;
                        MainFrameControl.isInSearchMode = true;
                        DoWorkOneArgDelegate dowork = new DoWorkOneArgDelegate(SearchNotification);
                        dowork.BeginInvoke(txtSearch.Text, null, null);
                    }
                    else
                    {
                        SearchProgressBar.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Visible;
                        // Same pattern for notifications: an empty search runs, then CancelSearch,
                        // and then the item source is reloaded on the dispatcher, but only while
                        // the network is available.
                        DoWorkOneArgDelegate dowork = new DoWorkOneArgDelegate(SearchNotification);
                        dowork.BeginInvoke(txtSearch.Text, null, null);
                        CancelSearch();
                        MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                if (MainFrameControl.isNetworkAvailable)
                                {
                                    MainFrameControl.NotificationControl.setItemSource();
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("UC_FooterControl.cs  searchTimer_Tick Ex_" + ex.Message, LoggingLevel.Debug, null, false);
                            }
                        }));
                    }
                }
                else if (MainFrameControl.selectedTab == 5)
                {
                    if (txtSearch.Text != string.Empty)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        MainFrameControl.footerUserControl.lblSearchText.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Collapsed;
                        searchProcessStarted = true;
                        MainFrameControl.isInSearchMode = true;
                        DoWorkOneArgDelegate dowork = new DoWorkOneArgDelegate(SearchMessage);
                        dowork.BeginInvoke(txtSearch.Text, null, null);
                    }
                    else
                    {
                        SearchProgressBar.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Visible;
                        DoWorkOneArgDelegate dowork = new DoWorkOneArgDelegate(SearchMessage);
                        dowork.BeginInvoke(txtSearch.Text, null, null);
                        CancelSearch();
                        // Reloading the message list is queued, not run inline, and is skipped
                        // when the network is unavailable.
                        MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                if (MainFrameControl.isNetworkAvailable)
                                {
                                    MainFrameControl.NotificationControlMessage.SetItemSource();
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("UC_FooterControl.cs  searchTimer_Tick Ex_" + ex.Message, LoggingLevel.Debug, null, false);
                            }
                        }));
                    }
                }

                else if (MainFrameControl.selectedTab == 1)
                {
                    if (txtSearch.Text != string.Empty)
                    {
                        SearchProgressBar.Visibility = Visibility.Visible;
                        MainFrameControl.footerUserControl.lblSearchText.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Collapsed;
                        searchProcessStarted = true;
                        MainFrameControl.isInSearchMode = true;
                        DoWorkOneArgDelegate dowork = new DoWorkOneArgDelegate(SearchSync);
                        dowork.BeginInvoke(txtSearch.Text, null, null);
                    }
                    else
                    {
                        // Emptying the box on the file sync tab cancels the search and resets the
                        // colleague list view, not the file sync list.
                        SearchProgressBar.Visibility = Visibility.Collapsed;
                        btnSearch.Visibility = Visibility.Visible;
                        CancelSearch();
                        MainFrameControl.chatColleaguesListControl.setDataContextToListView(false);
                    }
                }
            }
            // Stopped here so the timer does not tick again until the next key press starts it.
            searchTimer.Stop();
        }

        /// <summary>
        /// Runs on a thread-pool thread but does all its work inside Dispatcher.Invoke, so the UI
        /// changes happen on the UI thread while the caller blocks until they finish. It sets wait
        /// cursors and the progress bar, runs the search, then restores the arrow cursors and the
        /// search button.
        /// </summary>
        void SearchSync(string searchText)
        {
            this.Dispatcher.Invoke(() => {
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Wait;
                MainFrameControl.Cursor = Cursors.Wait;
                Cursor = Cursors.Wait;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Visible;
                MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Collapsed;
                MainFrameControl.fileSyncControl.Search(searchText);
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Arrow;
                MainFrameControl.Cursor = Cursors.Arrow;
                Cursor = Cursors.Arrow;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Collapsed;
                MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Same wrapper as SearchSync around the notification control's Search. With an empty
        /// string it is the reload step taken when the box is emptied on tab 0.
        /// </summary>
        void SearchNotification(string searchText)
        {
            this.Dispatcher.Invoke(() =>
            {
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Wait;
                MainFrameControl.Cursor = Cursors.Wait;
                Cursor = Cursors.Wait;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Visible;
                MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Collapsed;
                MainFrameControl.NotificationControl.Search(searchText);
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Arrow;
                MainFrameControl.Cursor = Cursors.Arrow;
                Cursor = Cursors.Arrow;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Collapsed;
                MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Visible;
            });
        }
        /// <summary>
        /// Same wrapper around the message control's Search, used for tab 5.
        /// </summary>
        void SearchMessage(string searchText)
        {
            this.Dispatcher.Invoke(() =>
            {
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Wait;
                MainFrameControl.Cursor = Cursors.Wait;
                Cursor = Cursors.Wait;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Visible;
                MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Collapsed;
                MainFrameControl.NotificationControlMessage.Search(searchText);
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Arrow;
                MainFrameControl.Cursor = Cursors.Arrow;
                Cursor = Cursors.Arrow;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Collapsed;
                MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Visible;
            });
        }
        void SearchInboxVM(string psearchstring)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Returns before touching cursors when the frame or inbox control is missing, so
                // nothing is left in the wait state.
                if (MainFrameControl == null || MainFrameControl.InboxControl == null) { return; }
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Wait;
                MainFrameControl.Cursor = Cursors.Wait;
                Cursor = Cursors.Wait;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Visible;
                MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Collapsed;
                MainFrameControl.InboxControl.Search(psearchstring);
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Arrow;
                MainFrameControl.Cursor = Cursors.Arrow;
                Cursor = Cursors.Arrow;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Collapsed;
                MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Visible;
            });
        }
        /// <summary>
        /// Target of DoWorkTwoArgDelegate. It forwards the text and the Team flag to the colleague
        /// list control's search.
        /// </summary>
        public void searchColleague(string psearchString, bool Team)
        {
            MainFrameControl.chatColleaguesListControl.searchColleague(psearchString, Team);
        }

        /// <summary>
        /// Puts the footer back into its idle look: progress bar hidden, search button and chat
        /// header shown, and the label reset to "Search". It then clears the text box and the
        /// shared search string.
        /// </summary>
        public void setChatHeader()
        {
            SearchProgressBar.Visibility = Visibility.Collapsed;
            btnSearch.Visibility = Visibility.Visible;
            MainFrameControl.footerUserControl.lblSearchText.Content = "Search";
            MainFrameControl.footerUserControl.lblSearchText.ToolTip = "Search";
            MainFrameControl.chatAddMenuBar.gridChatHeader.Visibility = Visibility.Visible;
            // Checked before the text is cleared below. Only a box that held text queues the
            // colleague list reset, and the reset runs only with the network available.
            if (txtSearch.Text != string.Empty)
            {
                {
                    MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            if (MainFrameControl.isNetworkAvailable)
                            {
                                MainFrameControl.chatColleaguesListControl.setDataContextToListView(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UC_FooterControl.cs  setChatHeader Ex_" + ex.Message, LoggingLevel.Debug, null, false);
                        }
                    }));
                }
            }
            txtSearch.Text = string.Empty;
            Constants.SEARCH_TEXTBOX_STRING = string.Empty;
        }

        /// <summary>
        /// Clicking the cancel icon goes back to the placeholder label and cancels the search.
        /// Handled is set so the click does not travel further up the tree. The null check allows
        /// calls with no event arguments.
        /// </summary>
        public void imgCancelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainFrameControl.footerUserControl.txtSearch.Visibility = Visibility.Collapsed;
            lblSearchText.Visibility = Visibility.Visible;
            CancelSearch();
            if (e != null)
            { e.Handled = true; }
        }

        /// <summary>
        /// Leaves search mode fully. The cancel icon is hidden, setChatHeader resets the footer,
        /// and the inbox, when present, is searched with empty text to restore its list.
        /// searchProcessStarted is cleared last so the next tick or Return can search again.
        /// </summary>
        public void CancelSearch()
        {
            imgCancelSearch.Visibility = Visibility.Collapsed;
            Constants.SEARCH_TEXTBOX_STRING = "";
            MainFrameControl.isInSearchMode = false;
            // setChatHeader reads txtSearch.Text before clearing it, so it has to run before the
            // text is emptied below.
            setChatHeader();
            if (MainFrameControl.InboxControl != null)
            {
                MainFrameControl.isInSearchMode = false;
                SearchProgressBar.Visibility = Visibility.Collapsed;
                btnSearch.Visibility = Visibility.Visible;
                txtSearch.Text = string.Empty;
                // txtSearch.Text was just set to empty, so this always asks the inbox for an empty
                // search.
                MainFrameControl.InboxControl.Search(txtSearch.Text);
            }

            txtSearch.Text = string.Empty;
            searchProcessStarted = false;
        }
        /// <summary>
        /// Resets only the footer's search state and the notification header's search UI. Unlike
        /// CancelSearch, it neither touches the chat header nor reloads any list, and it leaves
        /// searchProcessStarted unchanged.
        /// </summary>
        public void ClearSearchUI()
        {
            try
            {
                imgCancelSearch.Visibility = Visibility.Collapsed;
                Constants.SEARCH_TEXTBOX_STRING = "";
                MainFrameControl.isInSearchMode = false;
                SearchProgressBar.Visibility = Visibility.Collapsed;
                btnSearch.Visibility = Visibility.Visible;
                txtSearch.Text = string.Empty;
                // A missing notification header control makes this throw into the catch, after the
                // footer itself has been reset.
                MainFrameControl.notificationheaderControl.ClearSearchUI();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FooterControl.cs  ClearSearchUI Ex_" + ex.Message, LoggingLevel.Debug, null, false);
            }
        }

        /// <summary>
        /// Greys the search area while it is disabled and restores it when enabled. Enabled gives a
        /// white background, button opacity 1 and label opacity 0.7. Disabled gives WhiteSmoke, 0.4
        /// and 0.1.
        /// </summary>
        private void SearchGrid_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Returns at once if the frame or its footer is not wired yet, for example when the
            // property changes during loading.
            if (MainFrameControl == null || MainFrameControl.footerUserControl == null || MainFrameControl.footerUserControl.SearchGrid == null) { return; };
            if (e.OldValue != e.NewValue)
            {
                bool isEnabled = (bool)e.NewValue;
                if (isEnabled)
                {
                    MainFrameControl.footerUserControl.SearchGrid.Background = new SolidColorBrush(Colors.White);
                    MainFrameControl.footerUserControl.btnSearch.Opacity = 1;
                    MainFrameControl.footerUserControl.lblSearchText.Opacity = 0.7;
                }
                else
                {
                    MainFrameControl.footerUserControl.SearchGrid.Background = new SolidColorBrush(Colors.WhiteSmoke);
                    MainFrameControl.footerUserControl.btnSearch.Opacity = 0.4;
                    MainFrameControl.footerUserControl.lblSearchText.Opacity = 0.1;
                }

            }
        }

        /// <summary>
        /// Called from the constructor. It sets the footer border to the colour parsed by
        /// Helper.returnBrushColor from the "#FFBBBBBB" ARGB string.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            brdFooter.BorderBrush = new SolidColorBrush(Helper.returnBrushColor("#FFBBBBBB"));
        }
    }


}
