/*
 * Moves the WPF main window between signed-in and signed-out states, and carries out
 * server-ordered device disable, wipe and log-upload commands. Every method works through the
 * shared mainFrame reference, switching controls and menus and setting static Constants and
 * DocUserConfig fields. On a failed login, UpdateLoginUI parses the error text and picks a
 * message. On success, UpdateSuccessfullLoginUI runs a fixed sequence of setup steps and then
 * queues the account and domain work on the dispatcher. UpdateLogoutUI tears the session down
 * through ordered helpers that close windows, clear cached data and the cookie and session values,
 * and check for a silent upgrade. A system power-mode handler runs the same upgrade check on
 * suspend and after long suspensions.
 */
namespace DorteVan
{
    #region Namespaces
    using DorteVan.HelperClasses;
    using SeldaTra;
    using Microsoft.Win32;
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Net.NetworkInformation;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    #endregion

    /// <summary>
    /// Holds one MainFrame and applies every login, logout and device-command change to it. Most
    /// methods touch WPF controls directly, and WPF allows that only on the dispatcher thread that
    /// owns them. The thread-sensitive work is therefore pushed through mainFrame.Dispatcher where
    /// it is shown.
    /// </summary>
    public class UpdateUI_Login_Logout
    {
        #region Constructor
        /// <summary>
        /// Stores the frame and subscribes OnPowerChange to the static
        /// SystemEvents.PowerModeChanged event. A static event keeps a reference to this instance
        /// for as long as the subscription exists, and each construction adds another handler.
        /// </summary>
        public UpdateUI_Login_Logout(MainFrame mainFrame)
        {

            this.mainFrame = mainFrame;
            /* Resuming or suspending the pc will still trigger power broadcast messages */
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(OnPowerChange);
        }
        #endregion

        #region Global Variables
        /// <summary>
        /// Access status codes of a server reply that order a device disable (DP) or wipe (WP).
        /// </summary>
        public static class Status
        {
            /// <summary>
            /// DeviceWipeOut upper-cases the incoming type before matching. "DP" leads to
            /// SendDeviceDisable, and "WP" leads to SendDeviceWipeOut.
            /// </summary>
            public const string DP = "DP";
            public const string WP = "WP";
        }

        /// <summary>
        /// Shared by every method here. Almost all of them dereference it without a null test, so
        /// it must be set before any call; the constructor is the only place this class assigns it.
        /// </summary>
        public MainFrame mainFrame;
        /// <summary>
        /// Stays at default(DateTime) until the first Suspend event. A Resume seen before any
        /// Suspend therefore measures an interval of roughly two thousand years, which passes the
        /// three-hour test.
        /// </summary>
        DateTime suspendTime;
        #endregion 

        #region Methods
       
        /// <summary>
        /// Get Login UI Changes
        /// </summary>
        internal void CheckLogInState()
        {
            // Any exception in either branch is logged at Level2 and swallowed. The caller cannot
            // tell whether the UI was updated.
            try
            {
                // When launchFormOutlook is true, the whole check is skipped and the current UI is
                // left as it is.
                if (mainFrame != null && mainFrame.launchFormOutlook == false)
                {
                    // The decision uses the persisted DocUserConfig document, not
                    // Constants.loggedInState. The two are kept equal by the logout paths, which
                    // write both.
                    if (DocUserConfig.document.LoggedInState == (int)Constants.LoggedInStatus.LoggedOut)
                    {
                        // Stops the login progress animation before its label is hidden, so the
                        // timer cannot show it again.
                        if (mainFrame.loginUserControl.showAnimationTimer != null)
                            mainFrame.loginUserControl.showAnimationTimer.Stop();

                        mainFrame.loginUserControl.lblProgress.Visibility = Visibility.Hidden;

                        // Fields are prefilled only when a site is known. Otherwise the text boxes
                        // keep whatever they already hold.
                        if (mainFrame.CurrentSite != null)
                        {
                            mainFrame.loginUserControl.txtLoginID.Text = mainFrame.CurrentSite.UserID;
                            mainFrame.loginUserControl.txtPassword.Password = mainFrame.CurrentSite.Password;
                            mainFrame.loginUserControl.txtDomainURL.Text = mainFrame.CurrentSite.URL;
                        }

                        // Both the main window menu and the header tab menu switch to Sign In, so
                        // the same item now starts a login instead of a logout.
                        mainFrame.mainApplicationWindowObject.mnuSignOut.Header = "Sign In";
                        mainFrame.headertabUserControl.mnuSignout.Header = " Sign In";
                        mainFrame.gridLoginControl.Visibility = Visibility.Visible;

                        // Clearing COOKIE and SESSION_ID here means the previous session's values
                        // are not left in Constants while signed out.
                        Constants.COOKIE = string.Empty;
                        Constants.SESSION_ID = string.Empty;
                    }
                    else
                    {
                        // In this branch CurrentSite must be non-null. A null site throws here,
                        // and the catch below only writes a log line. Without a secondary push
                        // URL, the signed-in state is not restored and a logout is forced instead.
                        if (!string.IsNullOrEmpty(mainFrame.CurrentSite.secondaryPushUrl))
                        {
                            mainFrame.headertabUserControl.has_default_photo = mainFrame.CurrentSite.has_default_photo;
                            // Passes the session from Constants.SESSION_ID together with the
                            // site's primary and secondary push URLs, so the socket opens with the
                            // session already held in memory.
                            mainFrame.InitializeSocketConnection(mainFrame.CurrentSite.pushURL, mainFrame.CurrentSite.UserPrimaryID, mainFrame.CurrentSite.UserName, mainFrame.CurrentSite.UserPhoto, Constants.SESSION_ID, mainFrame.CurrentSite.secondaryPushUrl);
                            // Reapplies the notification control's currently selected filter. The
                            // false argument is passed through as given.
                            mainFrame.setNotificationFilterOption(mainFrame.NotificationControl.selectedFilter, false);
                            mainFrame.UpdateSuccessfullLoginUI();
                        }
                        else
                        {
                            // The log text names MainFrame_Loaded as the caller context. The
                            // logout is driven through the footer menu handler with null sender
                            // and arguments, as if the user had clicked it.
                            Helper.WriteToLogFile("calling mnuLogout_Click() from MainFrame_Loaded----", LoggingLevel.Level2);
                            mainFrame.footerUserControl.mnuLogout_Click(null, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs CheckLogInState= " + ex.Message, LoggingLevel.Level2);
            }
        }

        /// <summary>
        /// Update Login UI
        /// </summary>
        /// <param name="errorMessage"></param>
        internal void UpdateLoginUI(string errorMessage)
        {
            // Every failure inside, including a null errorMessage reaching Contains, is logged at
            // Level2 and swallowed.
            try
            {
                if (mainFrame != null)
                { 
                // The login grid is shown, and any message overlay and dim layer are hidden.
                // MessageGridHideTimer is stopped so it does not fire later against the hidden
                // message grid.
                mainFrame.gridLoginControl.Visibility = Visibility.Visible;
                mainFrame.gridMessage.Visibility = Visibility.Hidden;
                mainFrame.gridDim.Visibility = Visibility.Hidden;
                mainFrame.MessageGridHideTimer.Stop();

                Helper.WriteToLogFile("UpdateLoginUI----errorMessage: " + errorMessage, LoggingLevel.Level4);


                // Without a separator, the code and the displayed text are both the whole message.
                // For example, "AUTHENTICATION_ERROR" on its own selects the authentication branch
                // and shows the default text, because displayMessage then equals the code.
                string displayMessage = errorMessage;
                string serverResponseCode = errorMessage;
                string textMsg = string.Empty;

                // A server reply of the form code‡text is split at the separator. For example,
                // "AUTHENTICATION_ERROR‡Wrong password" gives the code "AUTHENTICATION_ERROR" and
                // the text "Wrong password".
                if (errorMessage.Contains("‡"))
                {
                    string[] arrMssage;
                    string seperator = "‡";
                    // The separator has no special meaning as a regular expression, so Regex.Split
                    // behaves like a plain split here. Parts after the second are ignored. A
                    // message ending in the separator yields an empty display text, which later
                    // branches treat as empty.
                    arrMssage = Regex.Split(displayMessage, "" + seperator + "");
                    serverResponseCode = arrMssage[0];
                    displayMessage = arrMssage[1];
                }
                // The branches are tested in order, and only the first match shows a dialog. The
                // code is compared to the Constants values exactly, so case matters.
                if (serverResponseCode == Constants.ACCOUNT_SUSPENDED_MESSAGE)
                {
                    // The suspended-account screen is created only when none exists. A second
                    // suspended reply while one is open shows nothing new.
                    if (mainFrame.suspendedAccountScreen == null)
                    {
                        mainFrame.suspendedAccountScreen = new SuspendedAccountScreen(mainFrame);
                        // ShowDialog blocks until the screen closes. LoginUiChanges and the
                        // analytics event below run only afterwards.
                        mainFrame.suspendedAccountScreen.ShowDialog();
                    }
                }
                else if (serverResponseCode == Constants.ACCOUNT_DEACTIVATED_MESSAGE)
                {
                    // For a deactivated account, the server's own text is shown unchanged under
                    // the "Unable To Connect" title.
                    ConnectorHelper.ShowMessage(displayMessage, "Unable To Connect", "OK", "Error", (Window)mainFrame.mainApplicationWindowObject, "", false, false, false);
                }
                else if (serverResponseCode == "AUTHENTICATION_ERROR")
                {
                    // An authentication error with no server text falls back to the fixed
                    // login-failed wording.
                    if (!string.IsNullOrEmpty(displayMessage))
                    textMsg = displayMessage;
                    else
                    textMsg = "Login failed. Please verify that the Login ID and Password have been entered correctly.";

                    ConnectorHelper.ShowMessage(textMsg, "Unable To Connect", "OK", "Error", (Window)mainFrame.mainApplicationWindowObject, "", false, false, false);
                    }
                else if ("Login Failed. Please check the URL you have entered." == displayMessage)
                {
                    // Matches this exact sentence only. Any variation in wording falls through to
                    // the later branches.
                    ConnectorHelper.ShowMessage(displayMessage, "Unable To Connect", "OK", "Error", (Window)mainFrame.mainApplicationWindowObject, "", false, false, false);
                }
                else if (displayMessage.Contains(mainFrame.loginUserControl.txtDomainURL.Text))
                {
                        textMsg = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                        ConnectorHelper.ShowMessage(textMsg, "Unable To Connect", "OK", "Error", (Window)mainFrame.mainApplicationWindowObject, "", false, false, false);
                    }
                    else if (!displayMessage.Equals("Change Password action canceled"))
                {
                    // Reached for any other message except the exact "Change Password action
                    // canceled" text, which gets no dialog at all. An empty message, or one
                    // containing "webexception" in any letter case, is replaced by the generic
                    // unreachable-server checklist.
                    if (!string.IsNullOrEmpty(displayMessage)
                        && !displayMessage.ToLower().Contains("webexception"))
                        textMsg = displayMessage;
                    else
                        textMsg = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";

                    ConnectorHelper.ShowMessage(textMsg, "Unable To Connect", "OK", "Error", (Window)mainFrame.mainApplicationWindowObject, "", false, false, false);
                }

                // Runs for every branch, including the canceled change-password case, so the login
                // form always returns to its idle state.
                LoginUiChanges();
                // The event carries the raw errorMessage, including any code and separator, not
                // the trimmed display text.
                GoogleAnalyticsLogger.LogEvent("Account Management", "Login", "Failed - " + errorMessage);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs UpdateLoginUI= " + ex.Message, LoggingLevel.Level2);
            }
        }


        /// <summary>
        /// Returns the login form to idle after a failed attempt. It stops the progress animation,
        /// shows the Login label again, and re-enables the invite, private message and follower
        /// menu items at full opacity.
        /// </summary>
        private void LoginUiChanges()
        {
            if (mainFrame.loginUserControl.showAnimationTimer != null)
                mainFrame.loginUserControl.showAnimationTimer.Stop();

            mainFrame.loginUserControl.lblProgress.Visibility = Visibility.Hidden;
            mainFrame.loginUserControl.lblLogin.Visibility = Visibility.Visible;
            mainFrame.chatAddMenuBar.mnuInviteColleagues.IsEnabled = true;
            mainFrame.chatAddMenuBar.mnuInviteColleagues.Opacity = 1;
            mainFrame.headertabUserControl.gridnviteColleagues.IsEnabled = true;
            mainFrame.headertabUserControl.gridnviteColleagues.Opacity = 1;

            mainFrame.headertabUserControl.mnuPrivateMessage.IsEnabled = true;
            mainFrame.headertabUserControl.mnuPrivateMessage.Opacity = 1;

            mainFrame.headertabUserControl.mnuUpdateFollowers.IsEnabled = true;
            mainFrame.headertabUserControl.mnuUpdateFollowers.Opacity = 1;

            // Refreshes the shown domain URL from the preference setting. firstTimeLaunch is then
            // set back to true, as the logout path also does.
            mainFrame.DisplayDomainUrlAsPerPreferanceSetting();
            mainFrame.firstTimeLaunch = true;

        }

        /// <summary>
        /// Tears down a session in a fixed order. Each helper except StopPushChanel and the first
        /// part of ClearList_Tabs has its own catch, so one failing step normally does not stop the
        /// rest. Nothing happens inside the try when mainFrame is null.
        /// </summary>
        internal void UpdateLogoutUI(string pstrErrorMessage)
        {
            try
            {

                if (mainFrame != null)
                {
                    // Runs first so open chat and huddle windows close and any suspension or error
                    // message shows before session state is cleared.
                    UpdateUILogout(pstrErrorMessage);
                    // Must run before LogoutClearData. It needs CurrentSite, which LogoutClearData
                    // may set to null. Run in the other order, it would refill login boxes that
                    // LogoutClearData is meant to blank.
                    UpdateConstantChanges();
                    UiChanges();
                    // A throw here, or from the Google or LinkedIn table clearing in
                    // ClearList_Tabs, skips all later steps and goes straight to the catch below.
                    StopPushChanel();
                    UpdateImages();
                    LogoutClearData();
                    ClearList_Tabs();
                    // Clears COOKIE and SESSION_ID and starts the background ClearMentionsData
                    // thread, so that thread records the already emptied values.
                    LogoutUiChanges();
                    CloseRemider();

                    Helper.WriteToLogFile("UpdateLogoutUI CheckSilentUpgrade", LoggingLevel.Level2);

                    // The upgrade check runs only after the session is fully torn down.
                    CheckSilentUpgrade();

                    // Removes the default download folder as the last step of a successful
                    // teardown.
                    Helper.DeleteDownloadFolder(Constants.STR_DEFAULT_DOWNLOAD_LOCATION);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs UpdateLogoutUI= " + ex.Message, LoggingLevel.Level2);
            }
            finally
            {
                // The finally block runs after success and after a logged failure alike, so the
                // dim layer is always hidden and the retry counter always reset.
                mainFrame.gridDim.Visibility = Visibility.Hidden;
                mainFrame.firstTimeLaunch = true;
                FenroDorJsonConnector.loginRequestRetryCounter = 1;//Reintialize counter as we strted decreasing for each logout.
                if (Application.Current != null)
                {
                    // ApplicationIdle priority lets callGC run only after pending input and
                    // rendering work on the dispatcher has been processed. It is skipped when
                    // there is no current WPF Application.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
                    {
                        mainFrame.callGC(); //Optimize manage Memory Mgmt
                    }));
                }
            }
        }
  
        /// <summary>
        /// Closes every open reminder through reminderHelper when one exists. Failures are logged,
        /// not thrown.
        /// </summary>
        private void CloseRemider() 
        {
            try
            {
                if (mainFrame.reminderHelper != null)
                    mainFrame.reminderHelper.CloseAllReminder();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs CloseRemider= " + ex.Message, LoggingLevel.Level2);
            }
        }

        /// <summary>
        /// Empties and drops the cached Google and LinkedIn contact tables and the colleague master
        /// list, so the next session starts with no contacts in memory.
        /// </summary>
        private void ClearList_Tabs()
        {
            if (mainFrame.chatColleaguesListControl.GoogleContatctTable != null)
            {
                mainFrame.chatColleaguesListControl.GoogleContatctTable.Rows.Clear();
                mainFrame.chatColleaguesListControl.GoogleContatctTable = null;
            }

            if (mainFrame.chatColleaguesListControl.LinkedinContatctTable != null)
            {
                mainFrame.chatColleaguesListControl.LinkedinContatctTable.Rows.Clear();
                mainFrame.chatColleaguesListControl.LinkedinContatctTable = null;
            }

            if (mainFrame.chatColleaguesListControl.chatColleagueMasterList != null)
            {
                // Dispatcher.Invoke waits for the lambda to finish on the UI thread, so the list
                // is cleared before the caller moves on.
                mainFrame.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                {
                    try
                    {
                        // Checked again inside the dispatched call, because the outer check ran
                        // before the UI thread executed this code.
                        if (mainFrame.chatColleaguesListControl.chatColleagueMasterList != null)
                        {
                            // Called while the master list still holds its rows. The rows are
                            // cleared and the reference dropped only after it returns.
                            mainFrame.chatColleaguesListControl.Changes_People_Team_Table();
                            mainFrame.chatColleaguesListControl.chatColleagueMasterList.Rows.Clear();
                            mainFrame.chatColleaguesListControl.chatColleagueMasterList = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UpdateLogoutUI chatColleagueMasterList.Rows.Clear::" + ex.Message, LoggingLevel.Level2, null, true);
                    }
                }));
            }
        } 

        /// <summary>
        /// Resets sign-in data. Login details are wiped only when RemenberLoginData is false, while
        /// presence, cursor, logged-in state and message collections are reset on every logout.
        /// </summary>
        private void LogoutClearData()
        {
            try
            {
                mainFrame.adhocHuddleWindow = null;
                if (!DocUserConfig.document.RemenberLoginData)
                {
                    // Passed true when the login data is not to be remembered, before the login
                    // boxes are blanked.
                    Helper.GetAccountPublishingConfigFile(true);

                    if (mainFrame.loginUserControl != null)
                    {
                        mainFrame.loginUserControl.txtDomainURL.Text = "";
                        mainFrame.loginUserControl.txtLoginID.Text = "";
                        mainFrame.loginUserControl.txtLoginID.Focus();
                        mainFrame.loginUserControl.txtPassword.Password = "";
                        // With CurrentSite null, later code that reads the site must handle its
                        // absence until a new login sets it again.
                        mainFrame.CurrentSite = null;
                        if (mainFrame.loginUserControl.oC_UC_Login != null)
                        {
                            mainFrame.loginUserControl.oC_UC_Login.ClearLoginData();
                        }
                    }
                }
                // Presence goes to "Offline" and the header image returns to the bundled default
                // user picture, whatever the remember setting.
                Constants.AppPresence = "Offline";
                   mainFrame.headertabUserControl.imgUser.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/user.png", UriKind.Absolute);
                mainFrame.Cursor = Cursors.Arrow;
                mainFrame.mainApplicationWindowObject.Cursor = Cursors.Arrow;
                // Sets the logged-out value in both the runtime constant and the persisted
                // document, which CheckLogInState later reads.
                Constants.loggedInState = (int)Constants.LoggedInStatus.LoggedOut;
                DocUserConfig.document.LoggedInState = Constants.loggedInState;

                // When the collection is null, MessageCount is left as it was.
                if (mainFrame.MessageControlCollection != null)
                {
                    mainFrame.MessageControlCollection.Clear();
                    mainFrame.MessageCount = 0;
                }         
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateLogoutUI LogoutClearData::" + ex.Message, LoggingLevel.Level2, null, true);
            }
        }
        /// <summary>
        /// Shows the signed-out tray balloon once, closes both profile windows, clears the image
        /// cache and forgets the last popup menu.
        /// </summary>
        private void UpdateImages()
        {

            try
            {
                if (mainFrame.showSystemTrayNotification)
                {
                    // The flag is cleared before the balloon is shown, so a failure while showing
                    // it still prevents a repeat on the next logout.
                    mainFrame.showSystemTrayNotification = false;
                    mainFrame.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(//Info balloon for user sign out when account gets changed
                        mainFrame.resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                        "You are no longer signed in. Please sign in again to continue.",
                          Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                }
                // Each window is closed and then set to null, so the next session creates fresh
                // ones instead of reusing closed windows.
                if (mainFrame.OtherUserProfileWindow != null)
                {
                    mainFrame.OtherUserProfileWindow.Close();
                    mainFrame.OtherUserProfileWindow = null;
                }
                if (mainFrame.LoggedInUserProfileWindow != null)
                {
                    mainFrame.LoggedInUserProfileWindow.Close();
                    mainFrame.LoggedInUserProfileWindow = null;
                }
                // Emptying FileUtilities.FenrodorImages_Cache keeps the next user from seeing
                // images cached for this one.
                FileUtilities.FenrodorImages_Cache.Clear();
                MainFrame.lastPopupMenu = null;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateLogoutUI UpdateImages::" + ex.Message, LoggingLevel.Level2, null, true);
            }
        }
        /// <summary>
        /// Marks the socket engine as stopped with SetStatus(false, false), disables the footer
        /// search, and switches the header search grid to tab 0. It has no try of its own.
        /// </summary>
        private void StopPushChanel()
        {
            SocketEngineStatus.SetStatus(false, false);

            mainFrame.footerUserControl.SearchGrid.IsEnabled = false;
            mainFrame.headertabUserControl.setSearchGridAsPerTab(0);
        }
        /// <summary>
        /// Resets the idle flag, custom status text, thumbnail job and feed timestamp, and turns
        /// both sign-out menu items back into enabled Sign In items.
        /// </summary>
        private void UiChanges()
        {
            try
            {
                MainWindow.IsAlreadyUpdatedIdle = false;
                Constants.STR_CUSTOMSTATUS_TEXT = string.Empty;
                // Cancels the pending thumbnail job so it does not keep filling images after
                // logout.
                mainFrame.NotificationControl.cancelImageThumbnailJob();

                mainFrame.gridLogOutAnimation.Visibility = Visibility.Hidden;
                mainFrame.lblProgress.Visibility = Visibility.Hidden;
                mainFrame.loginUserControl.lblLogin.Visibility = Visibility.Visible;
                // An empty lastFeed_updated_at makes the next session's feed start with no
                // remembered timestamp.
                mainFrame.NotificationControl.lastFeed_updated_at = string.Empty;
                if (mainFrame.showAnimationTimer != null)
                    mainFrame.showAnimationTimer.Stop();

                mainFrame.mainApplicationWindowObject.mnuSignOut.Header = "Sign In";
                mainFrame.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                mainFrame.headertabUserControl.mnuSignout.Header = "Sign In";
                mainFrame.headertabUserControl.mnuSignout.IsEnabled = true;
                mainFrame.mstrBreadCrumbFolder = string.Empty;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateLogoutUI UiChanges.Rows.Clear::" + ex.Message, LoggingLevel.Level2, null, true);
            }
        }
        /// <summary>
        /// Prefills the login boxes for the next sign-in. Each non-empty Constants.CURRENT_* value
        /// wins over the stored site value. For example, an empty CURRENT_USERID with
        /// CurrentSite.UserID "jdoe" puts "jdoe" in the box.
        /// </summary>
        private void UpdateConstantChanges()
        {
            try
            {
                // Without a current site, the three boxes are left unchanged even if the CURRENT_*
                // values are set.
                if (mainFrame.CurrentSite != null)
                {
                    if (!string.IsNullOrEmpty(Constants.CURRENT_USERID))
                    {
                        mainFrame.loginUserControl.txtLoginID.Text = Constants.CURRENT_USERID;
                    }
                    else
                    {
                        mainFrame.loginUserControl.txtLoginID.Text = mainFrame.CurrentSite.UserID;
                    }

                    if (!string.IsNullOrEmpty(Constants.CURRENT_PASSWORD))
                    {
                        mainFrame.loginUserControl.txtPassword.Password = Constants.CURRENT_PASSWORD;
                    }
                    else
                    {
                        mainFrame.loginUserControl.txtPassword.Password = mainFrame.CurrentSite.Password;
                    }

                    if (!string.IsNullOrEmpty(Constants.CURRENT_URL))
                    {
                        mainFrame.loginUserControl.txtDomainURL.Text = Constants.CURRENT_URL;
                    }
                    else
                    {
                        mainFrame.loginUserControl.txtDomainURL.Text = mainFrame.CurrentSite.URL;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateLogoutUI UpdateConstantChanges::" + ex.Message, LoggingLevel.Level2, null, true);
            }
        }

        /// <summary>
        /// Switches the window to the login screen and hides every signed-in panel. It also resets
        /// tab selection, retry timer, socket interval and tab backgrounds, then calls AfterLogout
        /// on the main window. pstrErrorMessage is not read.
        /// </summary>
        public void UpdateLogout(string pstrErrorMessage)
        {
            try
            {

                // selectedTab is set to -1 here and again just before AfterLogout, so it is -1
                // when that call runs.
                mainFrame.selectedTab = -1;
                Constants.loggedInState = (int)Constants.LoggedInStatus.LoggedOut;
                DocUserConfig.document.LoggedInState = Constants.loggedInState;

                mainFrame.gridLoginControl.Visibility = Visibility.Visible;             
                // The login control reapplies its branding as soon as it becomes visible.
                mainFrame.loginUserControl.CheckBrandingChanges();

                mainFrame.gridChatTab.Visibility = Visibility.Hidden;

                mainFrame.isInSearchMode = false;
                mainFrame.gridHeaderTabs.Visibility = Visibility.Hidden;

                mainFrame.gridFooter.Visibility = Visibility.Hidden;
                mainFrame.gridNotification.Visibility = Visibility.Hidden;
                mainFrame.gridFileSync.Visibility = Visibility.Hidden;
                // The file sync panel's data is cleared while the panel is hidden.
                mainFrame.fileSyncControl.ClearData();
                mainFrame.notificationheaderControl.Visibility = Visibility.Hidden;
                mainFrame.NotificationControl.Visibility = Visibility.Hidden;
                mainFrame.gridFetchWaitingAnimation.Visibility = Visibility.Hidden;
                mainFrame.gridNotificationmessage.Visibility = Visibility.Hidden;
                mainFrame.GridInboxTab.Visibility = Visibility.Hidden;
                

                // Resetting retryConnectionTimer and SERVER_ACTION_SOCKET_INTERVAL clears the
                // connection retry state. Default_LoginUI resets the same two values on sign-in.
                mainFrame.retryConnectionTimer = 0;
                Helper.WriteToLogFile("setting setOfflineLogo---UpdateLogoutUI()", LoggingLevel.Level2);
                
                mainFrame.setOfflineLogo();
                
                Constants.SERVER_ACTION_SOCKET_INTERVAL = string.Empty;

                mainFrame.griduploadStatusBar.Visibility = Visibility.Hidden;
                mainFrame.loginUserControl.lblProgress.Visibility = Visibility.Hidden;

                // The Updates tab gets the white selected background and the Inbox and Sync tabs
                // go transparent, so the header looks reset for the next session.
                mainFrame.headertabUserControl.gridTabUpdates.Background = Brushes.White;
                mainFrame.headertabUserControl.GridTabInbox.Background = Brushes.Transparent;
                mainFrame.headertabUserControl.gridTabSync.Background = Brushes.Transparent;
                mainFrame.selectedTab = -1;
                // Runs last, after all panels are hidden and state is reset.
                mainFrame.mainApplicationWindowObject.AfterLogout();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateLogoutUI UpdateLogout::" + ex.Message, LoggingLevel.Level2, null, true);
            }
        }
        /// <summary>
        /// Closes session windows and reports why the logout happened. A suspended account opens
        /// the suspension screen. Any other non-empty text except "OK" shows the generic
        /// unexpected-error dialog, not the raw text.
        /// </summary>
        public void UpdateUILogout(string pstrErrorMessage)
        {
            try
            {
                // tabchatscreen is checked again after Close before Dispose is called, and the
                // field is cleared either way.
                if (mainFrame.tabchatscreen != null)
                {
                    mainFrame.tabchatscreen.Close();
                    if (mainFrame.tabchatscreen != null)
                    {
                        mainFrame.tabchatscreen.Dispose();
                    }
                    mainFrame.tabchatscreen = null;
                }

                // The huddle window is only closed here. LogoutClearData drops the reference later
                // in the teardown.
                if (mainFrame.adhocHuddleWindow != null)
                {
                    mainFrame.adhocHuddleWindow.Close();
                }
                // The suspension screen is chosen either by the message or by the ISACCOUNTSUSPENT
                // flag. It is not shown again while one already exists.
                if (pstrErrorMessage == Constants.ACCOUNT_SUSPENDED_MESSAGE || Constants.ISACCOUNTSUSPENT)
                {
                    pstrErrorMessage = "OK";
                    // The flag is cleared before the dialog opens, so a later logout does not show
                    // the suspension screen again without a new signal.
                    Constants.ISACCOUNTSUSPENT = false;
                    if (mainFrame.suspendedAccountScreen == null)
                    {
                        mainFrame.suspendedAccountScreen = new SuspendedAccountScreen(mainFrame);
                        mainFrame.suspendedAccountScreen.ShowDialog();
                    }
                }
                else if (pstrErrorMessage.Trim() != string.Empty && pstrErrorMessage != "OK")
                {
                    ConnectorHelper.ShowMessage(Constants.STR_UNEXPECTED_ERROR, "Unable To Connect", "OK", "Error", (Window)mainFrame.mainApplicationWindowObject, "", false, false, false);
                }
                // Any open push notification popup is closed so it does not outlive the session.
                if (mainFrame.mainFrame_Push_Socket != null)
                {
                    mainFrame.mainFrame_Push_Socket.ClosenotificatioPopup();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateLogoutUI UpdateUILogout::" + ex.Message, LoggingLevel.Level2, null, true);
            }
        }
        /// <summary>
        /// Releases the signed-in controls and data. It disposes the colleague list and
        /// notification control, stops sync, resets menus and proxy, clears cookie and session,
        /// cleans up the inbox, and clears mention data on a separate thread.
        /// </summary>
        private void LogoutUiChanges()
        {
            try
            {
                if (mainFrame.chatColleaguesListControl != null)
                {
                    mainFrame.chatColleaguesListControl.Dispose();
                }
                mainFrame.NotificationControl.NotificationRequestRetryTimer = 0;
                if (mainFrame.NotificationControl != null)
                {
                    mainFrame.NotificationControl.Dispose();
                }
                if (MainFrame.muteConvo != null)
                {
                    MainFrame.muteConvo.Close();
                    MainFrame.muteConvo = null;
                }

                // Stops sync with the arguments (false, false, true). The status and the
                // pause/resume and force-sync menus are then updated to match the stopped state.
                mainFrame.StopSync( false , false , true);
                mainFrame.updateSyncStatus();
                mainFrame.setPauseResumeSyncMenuStatus(false);
                mainFrame.setForceSyncMenuStatus(false);
                FileUtilities.FenrodorSyncedDeleteFolderList.Clear();
                // Network availability is sampled again so the signed-out frame holds a current
                // value.
                mainFrame.isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
                
                mainFrame.chatAddMenuBar.mnuInviteColleagues.IsEnabled = true;
                mainFrame.chatAddMenuBar.mnuInviteColleagues.Opacity = 1;
                mainFrame.headertabUserControl.gridnviteColleagues.IsEnabled = true;
                mainFrame.headertabUserControl.gridnviteColleagues.Opacity = 1;
                mainFrame.headertabUserControl.mnuPrivateMessage.IsEnabled = true;
                mainFrame.headertabUserControl.mnuPrivateMessage.Opacity = 1;

                mainFrame.headertabUserControl.mnuUpdateFollowers.IsEnabled = true;
                mainFrame.headertabUserControl.mnuUpdateFollowers.Opacity = 1;
                mainFrame.headertabUserControl.mnuCreatePollFollowers.IsEnabled = true;
                mainFrame.headertabUserControl.mnuCreatePollFollowers.Opacity = 1;
                mainFrame.headertabUserControl.mnuAskQuestionToFollowers.IsEnabled = true;
                mainFrame.headertabUserControl.mnuAskQuestionToFollowers.Opacity = 1;

                // Called with true, then the proxy setting is reset and the dirty conversation
                // list emptied, so none of this carries into the next account.
                Helper.GetChatHistoryConfigFile(true);
                    Helper.resetProxySetting();

                    FileUtilities.FenrodorDirtyConversationList.Clear();

                // COOKIE and SESSION_ID are emptied before the ClearMentionsData thread starts.
                // The account document that thread rewrites therefore stores empty cookie and
                // session values.
                Constants.COOKIE = string.Empty;
                Constants.SESSION_ID = string.Empty;
                mainFrame.NotificationControl.MyFeedsCount = 0;
                mainFrame.NotificationControl.lintFinalRowCount = 0;
                mainFrame.DisplayDomainUrlAsPerPreferanceSetting();
                if (mainFrame.InboxControl != null)
                {
                    mainFrame.InboxControl.Cleanup();
                }

                // A new STA thread runs ClearMentionsData, so reloading and rewriting the account
                // file does not wait on the rest of logout.
                Thread mentionDataClearThread = new Thread(ClearMentionsData);
                mentionDataClearThread.SetApartmentState(ApartmentState.STA);
                mentionDataClearThread.Start();

                // Logged after clearing, so the cookie value in this log line is empty.
                Helper.WriteToLogFile("UpdateLogoutUI----End cookie value: " + Constants.COOKIE, LoggingLevel.Level2);

                // The team submenus for updates, questions and polls are emptied, so the next
                // session does not show the previous session's teams.
                mainFrame.headertabUserControl.mnuUpdateTeam.Items.Clear();

                mainFrame.headertabUserControl.mnuAskQuestionToTeam.Items.Clear();

                mainFrame.headertabUserControl.mnuCreatePollInTeam.Items.Clear();

                if (mainFrame.NotificationCollectionPopup != null)
                {
                    mainFrame.NotificationCollectionPopup.Clear();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateLogoutUI LogoutUiChanges::" + ex.Message, LoggingLevel.Level2, null, true);
            }
        }

        /// <summary>
        /// Rewrites the stored account with the current Constants.COOKIE and SESSION_ID in place of
        /// the stored ones, rebuilds CurrentSite from it, and releases both mention tables. On
        /// logout it runs on its own thread after those constants are emptied.
        /// </summary>
        internal void ClearMentionsData()
        {
            try
            {
            // The constructor is given false, as in the other places in this class that read the
            // stored account.
            AccountConfiguration accountConfiguration = new AccountConfiguration(false);
            AccountDocument address = accountConfiguration.GetDocumentDetails();
            if (address != null)
            {
                // Every stored field is passed back unchanged except cookie and session, which
                // come from Constants. After a logout, the saved account keeps its login details
                // but no live session.
                accountConfiguration.Add(address.pstrName, address.pstrURL, address.pstrUserID, address.pstrPassword,
                       address.pstrDomain, address.pstrAuthenticationKey, address.pintRank, address.pblnStatus,
                       address.pblnisAD, address.pblnIsInviteSetting, address.pblnemployeeInvitFlag, address.pblnemployeeModeratorFlag,
                       Constants.COOKIE, address.pblnisFenroDorite, address.puserPhoto, address.pUserName, address.pUserPrimaryID,
                       Constants.SESSION_ID, address.ppushURL, address.EmailID, address.userType, address.domain_email_name, address.domain_plan,
                       address.domainenable_sync, address.has_default_photo, address.userenable_sync, address.psecondaryPushUrl, address.lastSuccessPushURL,
                       address.ISPremiumAccount,//IsPremium accout flag
                       address.pstrUsersDomainURLS,
                       address.domain_setting_delete_chat, address.domain_setting_delete_team,
                       address.domain_enable_messages, address.domain_enable_poll, address.domain_enable_question,
                       address.enable_status_update, address.profile_label_singular, address.profile_label_plural, address.msg_settings, address.huddle_enabled,
                    //Box Integration
                       address.storage_location, address.user_logged_into_box,
                    //Domain Preferences
                       address.user_date_format, address.user_time_format,
                    //self subscription
                       address.DomainStarttrial, address.DomainEndtrial);
            }
            // CurrentSite is rebuilt from the document read above even when that read returned
            // null. What GetSite gives for null is decided by MainFrame.
            mainFrame.CurrentSite = mainFrame.GetSite(address);

            if (mainFrame.MentionTagsFromNotifications != null)
            {
                // Rows are cleared, the table is cleared, and then the reference is dropped, so
                // nothing still holding the old table sees stale mention data.
                mainFrame.MentionTagsFromNotifications.Rows.Clear();
                mainFrame.MentionTagsFromNotifications.Clear();
                mainFrame.MentionTagsFromNotifications = null;
            }
            if (mainFrame.MentionTags != null)
            {
                mainFrame.MentionTags.Rows.Clear();
                mainFrame.MentionTags.Clear();
                mainFrame.MentionTags = null;
            }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs ClearMentionsData= " + ex.Message, LoggingLevel.Level2);
            }
        }

        #endregion
        /// <summary>
        /// Applies a successful login in a fixed order: base UI and caches, header profile,
        /// defaults, sync state, session-event handlers. The rest is then queued on the dispatcher.
        /// Nothing happens when mainFrame is null, and any failure is logged.
        /// </summary>
        internal void UpdateSuccessfullLoginUI()
        {
            try
            {
                if (mainFrame != null)
                {                    
                    // Records the time of this login in Constants.LAST_LOGIN_REQUEST_TIME before
                    // any UI work begins.
                    Constants.LAST_LOGIN_REQUEST_TIME = DateTime.Now;
                    UIChanges();
                    Header_Profile_Changes();
                    Default_LoginUI();
                    SyncUIChanges();
                    GoogleApiHandlers();

                    // Must be set before the queued step below and before the inbox is used.
                    mainFrame.InboxControl.MainFrameControl = mainFrame; //Required to initialize InboxControl                    
                    // Queued last, so it runs after every synchronous step above has finished.
                    callLoggedInUIInSeparateThread();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs UpdateSuccessfullLoginUI= " + ex.Message, LoggingLevel.Level2);
            }
        }
        /// <summary>
        /// Runs the version check and the upgrade check in that order. A failure in either is
        /// logged, and the second is skipped if the first throws.
        /// </summary>
        public void CallsAfterOneMin()
        {
            try
            {
                Helper.WriteToLogFile("####### CallsAfterOneMin", LoggingLevel.Level2);
                mainFrame.chkversionforfenrodor(null, null, false);
                mainFrame.ChkUpgrade();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs CallsAfterOneMin= " + ex.Message, LoggingLevel.Level2);
            }
        }
        /// <summary>
        /// Opens the inbox tab. The inbox is linked to the frame and marked dirty, then the inbox
        /// tab's click handler is invoked with null arguments, as if the tab had been clicked.
        /// </summary>
        public void OfficeChatLoadInbox()
        {
            try
            {
                Helper.WriteToLogFile("OfficeChatLoadInbox", LoggingLevel.Level2);
                mainFrame.InboxControl.MainFrameControl = mainFrame; //Required to initialize InboxControl
                // IsDirty is set before the tab handler runs, so the handler sees the inbox as
                // needing a reload.
                mainFrame.InboxControl.IsDirty = true;
                mainFrame.headertabUserControl.gridTabInbox_MouseLeftButtonDown(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Level2);
            }
        }

        #region Handle Google Login Events  - Mail Notification
        /// <summary>
        /// Hooks the invalid-session events after login. The invalid-Google-session event is
        /// subscribed only for sites whose AuthenticationKey contains "GoogleAPI", while the inbox
        /// invalid-session event is subscribed for every site.
        /// </summary>
        private void GoogleApiHandlers()
        {
            try
            {
                if (mainFrame != null)
                {
                    if (mainFrame.CurrentSite != null)
                    {
                        // A null AuthenticationKey throws here. The catch below logs it, and the
                        // inbox event is then not subscribed.
                        if (mainFrame.CurrentSite.AuthenticationKey.Contains("GoogleAPI")) //Google Login Check
                        {
                            InvalidSessionHandler.invalidGoogleSessionEvent += new InvalidSessionHandler.NotifyInvalidGoogleSessionEvent(mainFrame.loginUserControl.InvalidSessionHandler_invalidGoogleSessionEvent);
                        }

                        InvalidSessionHandler.invalidSessionEventInboxTab += new InvalidSessionHandler.NotifyInvalidSessionEventInboxTab(mainFrame.InvalidSessionHandler_invalidSessionEventInboxTab);                        
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Level2);
            }
        }
        #endregion

        #region Initialization UI

        /// <summary>
        /// Loads the image, chat ID, chat history and shared-image caches, then swaps the login
        /// grid for the header, notification header and notification panels.
        /// </summary>
        private void UIChanges()
        {
            try
            {
                // The caches are loaded before the panels appear, so the notification and chat
                // views have them when first shown.
                mainFrame.loadImagesFileCache();
                mainFrame.loadChatIDFileCache();
                mainFrame.loadChatHistoryFileconfig();
                mainFrame.loadChatShareImagesCache();//Image shared chat
                if (mainFrame.loginUserControl.showAnimationTimer != null)
                    mainFrame.loginUserControl.showAnimationTimer.Stop();
                mainFrame.loginUserControl.lblProgress.Visibility = Visibility.Hidden;
                mainFrame.gridLoginControl.Visibility = Visibility.Hidden;
                mainFrame.gridHeaderTabs.Visibility = Visibility.Visible;
                mainFrame.gridNotification.Visibility = Visibility.Visible;
                mainFrame.notificationheaderControl.Visibility = Visibility.Visible;
                mainFrame.NotificationControl.Visibility = Visibility.Visible;
                mainFrame.gridFetchWaitingAnimation.Visibility = Visibility.Hidden;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Level2);
            }
        }

        /// <summary>
        /// Sets profile labels and the header profile picture. If has_default_photo is "TRUE" in
        /// any letter case, a coloured placeholder with the user's name is shown; otherwise the
        /// photo is loaded as a thumbnail in the background. The method ends by selecting chat
        /// screen 1 and hiding file sync.
        /// </summary>
        public void Header_Profile_Changes()
        {
            try
            {
                mainFrame.setProfileLableAsPerDomainSettings();
                // The thumbnail list and entry are created up front but filled and used only in
                // the real-photo branch.
                System.Collections.Generic.List<ImageThumbnailList> Thumbnaillist = new System.Collections.Generic.List<ImageThumbnailList>();
                ImageThumbnailList imgThumbnaildetails = new ImageThumbnailList();
                mainFrame.gridDim.Visibility = Visibility.Hidden;
                // Sites with enable_status_update false hide the update-followers menu. Nothing
                // here shows it again when the flag is true.
                if (!mainFrame.CurrentSite.enable_status_update)
                {
                    mainFrame.headertabUserControl.mnuUpdateFollowers.Visibility = Visibility.Hidden;
                }
                // A null has_default_photo throws at ToUpper. The catch then skips the remaining
                // steps, including setting selectedChatScreen.
                if (mainFrame.headertabUserControl.has_default_photo.ToUpper() == "TRUE")
                {
                    // The value from SeldaTra.Helper.getSumOfDigits for the logged-in user ID is
                    // converted to Int16 and appended to the resource key. A result of 5 looks up
                    // "profilePlaceHolderGridColor5". FindResource throws when no resource has
                    // that key, which ends in the catch below.
                    long digits = SeldaTra.Helper.getSumOfDigits(Convert.ToInt64(Constants.LOGGED_IN_USER_ID));
                    mainFrame.headertabUserControl.gridProfileImage.Visibility = Visibility.Hidden;
                    mainFrame.headertabUserControl.gridProfilePlaceHolder.Visibility = Visibility.Visible;
                    mainFrame.headertabUserControl.gridProfilePlaceHolder.Background = (System.Windows.Media.SolidColorBrush)mainFrame.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(digits));
                    string mstrPlaceHolderName = Helper.GetUserNameForPlaceHolder(Constants.LOGGED_IN_USER_NAME, "chat");
                    mainFrame.headertabUserControl.profilePlaceHolderName.Text = mstrPlaceHolderName;
                }
                else
                {
                    mainFrame.headertabUserControl.gridProfileImage.Visibility = Visibility.Visible;
                    mainFrame.headertabUserControl.gridProfilePlaceHolder.Visibility = Visibility.Hidden;
                    imgThumbnaildetails.ImageControl = mainFrame.headertabUserControl.imgUser;
                    imgThumbnaildetails.SenderUserId = Constants.LOGGED_IN_USER_ID;
                    imgThumbnaildetails.SenderUserProfileImageURL = mainFrame.CurrentSite.UserPhoto;
                    Thumbnaillist.Add(imgThumbnaildetails);
                    // The thumbnail is fetched by CallBacgroundThredtoSetThumbnail, and the result
                    // is later applied to the header image control recorded in the list.
                    ImageThumbnail mImageThumbnail = new ImageThumbnail(Thumbnaillist, mainFrame);
                    mImageThumbnail.CallBacgroundThredtoSetThumbnail();
                    // With no photo URL, the header image is also set from an empty string right
                    // after the thumbnail request is started.
                    if (string.IsNullOrEmpty(mainFrame.CurrentSite.UserPhoto))
                    {
                        mainFrame.headertabUserControl.setHearderProfileImage(string.Empty);
                    }
                }
                mainFrame.selectedChatScreen = 1;
                mainFrame.gridFileSync.Visibility = Visibility.Hidden;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Level2);
            }
        }

        /// <summary>
        /// Shows or hides the private message, poll and question menu items from the site's domain
        /// flags. The followers poll and followers question items need both their feature flag and
        /// enable_status_update. With polls enabled and status updates off, for example, Create
        /// Poll and team poll are visible and followers poll is hidden.
        /// </summary>
        private void Header_Profile_MA_UIChanges()
        {
            if (mainFrame.CurrentSite.domain_enable_messages)
            {
                mainFrame.headertabUserControl.mnuPrivateMessage.Visibility = Visibility.Visible;
                mainFrame.headertabUserControl.thirdSeparator.Visibility = Visibility.Visible;
            }
            else
            {
                mainFrame.headertabUserControl.mnuPrivateMessage.Visibility = Visibility.Hidden;
                mainFrame.headertabUserControl.thirdSeparator.Visibility = Visibility.Hidden;
            }
            if (!mainFrame.CurrentSite.domain_enable_poll)
            {
                mainFrame.headertabUserControl.mnuCreatePoll.Visibility = Visibility.Hidden;
                mainFrame.headertabUserControl.mnuCreatePollInTeam.Visibility = Visibility.Hidden;
                mainFrame.headertabUserControl.mnuCreatePollFollowers.Visibility = Visibility.Hidden;
            }
            else
            {
                mainFrame.headertabUserControl.mnuCreatePoll.Visibility = Visibility.Visible;
                mainFrame.headertabUserControl.mnuCreatePollInTeam.Visibility = Visibility.Visible;
                if (!mainFrame.CurrentSite.enable_status_update)
                {
                    mainFrame.headertabUserControl.mnuCreatePollFollowers.Visibility = Visibility.Hidden;
                }
                else
                {
                    mainFrame.headertabUserControl.mnuCreatePollFollowers.Visibility = Visibility.Visible;
                }
            }
            if (!mainFrame.CurrentSite.domain_enable_question)
            {
                mainFrame.headertabUserControl.mnuAskAQuestion.Visibility = Visibility.Hidden;
                mainFrame.headertabUserControl.mnuAskQuestionToTeam.Visibility = Visibility.Hidden;
                mainFrame.headertabUserControl.mnuAskQuestionToFollowers.Visibility = Visibility.Hidden;
                mainFrame.headertabUserControl.secondSeparator.Visibility = Visibility.Hidden;
            }
            else
            {
                mainFrame.headertabUserControl.mnuAskAQuestion.Visibility = Visibility.Visible;
                mainFrame.headertabUserControl.mnuAskQuestionToTeam.Visibility = Visibility.Visible;
                if (!mainFrame.CurrentSite.enable_status_update)
                {
                    mainFrame.headertabUserControl.mnuAskQuestionToFollowers.Visibility = Visibility.Hidden;
                }
                else
                {
                    mainFrame.headertabUserControl.mnuAskQuestionToFollowers.Visibility = Visibility.Visible;
                }
                // The second separator is visible exactly when the question items are, so the menu
                // never shows a separator with nothing after it.
                mainFrame.headertabUserControl.secondSeparator.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Resets connection retry state, re-login flag and menus for a fresh session. It also
        /// records that the first login is done and builds a new colleague master table.
        /// </summary>
        private void Default_LoginUI()
        {
            try
            {
                mainFrame.retryConnectionTimer = 0;
                Constants.SERVER_ACTION_SOCKET_INTERVAL = string.Empty;
                Constants.SERVER_ACTION_RELOGIN_FLAG = false;
                mainFrame.mainApplicationWindowObject.mnuSignOut.Header = "Sign Out";
                mainFrame.headertabUserControl.mnuSignout.Header = "Sign Out";

                // The first successful login turns FirstTimeLogin from "false" to "true" and
                // first_time to "N". Later logins leave both values as they are.
                if (mainFrame.loginUserControl.FirstTimeLogin == "false")
                {
                    mainFrame.loginUserControl.first_time = "N";
                    mainFrame.loginUserControl.FirstTimeLogin = "true";
                }

                mainFrame.Cursor = Cursors.Arrow;
                mainFrame.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                mainFrame.headertabUserControl.mnuSignout.IsEnabled = true;
                // A fresh DataTable is passed to InitializeDatatable_listview, and whatever table
                // it returns becomes chattEAMMasterList.
                mainFrame.chattEAMMasterList = new DataTable();
                mainFrame.chattEAMMasterList = mainFrame.chatColleaguesListControl.InitializeDatatable_listview(mainFrame.chattEAMMasterList);

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Level2);
            }
        }

        /// <summary>
        /// The work is queued with Dispatcher.BeginInvoke, so it runs later on the frame's
        /// dispatcher thread, after the current call returns. An exception inside it is logged as
        /// Ex_1 and skips all remaining steps of the block.
        /// </summary>
        private void callLoggedInUIInSeparateThread()
        {
            try
            {
                mainFrame.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        // A missing site is rebuilt from the stored account document before
                        // Login_OC_UI, which reads CurrentSite without a null test.
                        if (mainFrame.CurrentSite == null)
                        {
                            AccountConfiguration accountConfiguration = new AccountConfiguration(false);
                            AccountDocument address = accountConfiguration.GetDocumentDetails();
                            mainFrame.CurrentSite = mainFrame.GetSite(address);
                        }
                        Login_OC_UI();

                        // UpdateDoConfig may replace CurrentSite, so the AD, guest and premium
                        // checks below read the refreshed site.
                        UpdateDoConfig();

                        // AD-domain accounts get no Change Password item; all others get it
                        // visible.
                        if (mainFrame.CurrentSite.isADDomain)
                        {
                            mainFrame.headertabUserControl.MnuChangePassword.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            mainFrame.headertabUserControl.MnuChangePassword.Visibility = Visibility.Visible;
                        }
                        mainFrame.SetPremiumFeatureMenu();
                        //Guest User Check
                        if (mainFrame.CurrentSite.userType == "G")
                        {
                            GuestUserUIChnages();
                        }
                        else
                        {
                            mainFrame.chatAddMenuBar.mnuInviteColleagues.IsEnabled = true;
                            mainFrame.chatAddMenuBar.mnuInviteColleagues.Opacity = 1;
                            mainFrame.headertabUserControl.mnuAddUsers.Visibility = Visibility.Visible;
                            mainFrame.headertabUserControl.mnuConversation.IsEnabled = true;
                            mainFrame.headertabUserControl.mnuConversation.Opacity = 1;

                        }

                        // The frame's domainID is copied into the user document and saved, so it
                        // is persisted at the end of each successful login.
                        DocUserConfig.document.domainID = mainFrame.domainID;
                        DocUserConfig.SaveUserDocumentConfig();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("callLoggedInUIInSeparateThread Ex_1::" + ex.Message, true, LoggingLevel.Level2);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("callLoggedInUIInSeparateThread Ex_2::" + ex.Message, true, LoggingLevel.Level2);
            }
        }

        #region Sync UIChanges
        /// <summary>
        /// Sets the sync menus and tab for the account type and sync configuration. Guests ("G")
        /// get all three sync menus disabled. Other users start or pause sync according to the
        /// saved pause flag, and the sync tab is shown only when sync is configured.
        /// </summary>
        public void SyncUIChanges()
        {
            if (mainFrame.CurrentSite.userType == "G")
            {
                mainFrame.setForceSyncMenuStatus(false);
                mainFrame.setPauseResumeSyncMenuStatus(false);
                mainFrame.setSyncSummaryMenuStatus(false);
            }
            else
            {
                // The taskbar sync icon follows isFenroDorSyncConfigured for every non-guest user.
                mainFrame.SetSyncTaskBarIconVisible(MainFrame.isFenroDorSyncConfigured);
                if (MainFrame.isFenroDorSyncConfigured)
                {
                    // An unpaused configuration starts sync at once and disables the pause/resume
                    // menu item.
                    if (!DocUserConfig.document.pause)
                    {
                        Helper.WriteToLogFile("UpdateSuccessfullLoginUI", LoggingLevel.Level2);
                        mainFrame.setPauseResumeSyncMenuStatus(false);
                        mainFrame.StartSync();
                    }
                    else if (DocUserConfig.document.pause == true)
                    {
                        // A saved pause sets the paused state in the window, sync status, tray
                        // icon, pause checkbox and menus, and enables only the resume item.
                        mainFrame.mainApplicationWindowObject.pause = true;
                        mainFrame.StopFenroDorSync("pause");
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Paused";
                        mainFrame.SetNotificationIcon("Sync Paused");
                        mainFrame.FileSyncStatusActivity.ChkPauseButton.IsChecked = true;
                        mainFrame.FileSyncStatusActivity.ChkPauseButton.Visibility = Visibility.Visible;
                        mainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Resume Sync";
                        mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = false;
                        mainFrame.setPauseResumeSyncMenuStatus(true);
                        mainFrame.setForceSyncMenuStatus(false);

                    }
                    mainFrame.headertabUserControl.gridTabSync.Visibility = Visibility.Visible;
                }
                else
                {
                    // Without a sync configuration, the pause flag is cleared in both the window
                    // and the saved document, so a later setup does not begin paused.
                    mainFrame.mainApplicationWindowObject.pause = false;

                    mainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Pause Sync";
                    DocUserConfig.document.pause = false;

                    mainFrame.setForceSyncMenuStatus(false);
                    mainFrame.headertabUserControl.gridTabSync.Visibility = Visibility.Hidden;

                }
                // Non-guests always get the sync summary menu enabled, configured or not.
                mainFrame.setSyncSummaryMenuStatus(true);
            }
        }
        #endregion

        /// <summary>
        /// Greys out and disables the invite, follower update, follower question and follower poll
        /// items at half opacity, and hides Add Users.
        /// </summary>
        private void GuestUserUIChnages()
        {
            mainFrame.chatAddMenuBar.mnuInviteColleagues.IsEnabled = false;
            mainFrame.chatAddMenuBar.mnuInviteColleagues.Opacity = 0.5;

            mainFrame.headertabUserControl.mnuAddUsers.Visibility = Visibility.Hidden;
            mainFrame.headertabUserControl.mnuUpdateFollowers.IsEnabled = false;
            mainFrame.headertabUserControl.mnuUpdateFollowers.Opacity = 0.5;
            mainFrame.headertabUserControl.mnuAskQuestionToFollowers.IsEnabled = false;
            mainFrame.headertabUserControl.mnuAskQuestionToFollowers.Opacity = 0.5;
            mainFrame.headertabUserControl.mnuCreatePollFollowers.IsEnabled = false;
            mainFrame.headertabUserControl.mnuCreatePollFollowers.Opacity = 0.5;
        }
        /// <summary>
        /// Refreshes domain settings from the server only when no domain plan is known or the
        /// document module flag has never been set. The settings are saved to the account document
        /// and CurrentSite and the logged-in user ID are rebuilt from it. It has no catch, so
        /// exceptions go to the caller's dispatched block.
        /// </summary>
        private void UpdateDoConfig()
        {
            if (string.IsNullOrEmpty(Constants.CURRENT_DOMAIN_PLAN) || !DocUserConfig.document.IsDocumentModuleEnabled.HasValue)
            {
                bool isADDomain = false;
                string userType = string.Empty;
                bool domainEnableSync = false;
                bool User_enable_sync = false;
                string domainName = string.Empty;
                string Profile_label_singular = string.Empty;
                string Profile_label_plural = string.Empty;
                string AccessUrlPath = string.Empty;
                string CompanyName = string.Empty;
                string Security_level = string.Empty;
                bool huddle_enabled = false;
                string Domain_Ad_Url = string.Empty;
                // Messages, polls, questions and status updates default to enabled. These defaults
                // reach the saved account only if getDomainInformation returns without assigning
                // them.
                bool domain_enable_messages = true;
                bool domain_enable_poll = true;
                bool domain_enable_question = true;
                bool enable_status_update = true;
                bool domainHuddleEnabled = false;
                string UserEmailId = string.Empty;
                string UserPhoto = string.Empty;
                string storageLocation = string.Empty, dateFormat = string.Empty, timeFormat = string.Empty, startTrial=null , endTrial=null;

                // The current site's URL takes precedence over Constants.CURRENT_URL, which is
                // used only when no site exists.
                string url = Constants.CURRENT_URL;
                if (mainFrame.CurrentSite != null)
                {
                    url = mainFrame.CurrentSite.URL;
                }

                // All domain settings come back through out parameters. Only some of them are
                // written to the account below; companyName, AccessUrlPath, Security_level and
                // userType are not saved.
                mainFrame.getDomainInformation(url, out isADDomain, out domainEnableSync, out User_enable_sync, out huddle_enabled, out domainName, out userType,
                    out Profile_label_singular, out Profile_label_plural, out Security_level, out AccessUrlPath, out CompanyName,
                    out domain_enable_messages, out domain_enable_poll, out domain_enable_question, out enable_status_update,
                    out Domain_Ad_Url, out UserEmailId, out domainHuddleEnabled, out UserPhoto,
                    out storageLocation, out dateFormat, out timeFormat, out startTrial,out endTrial);

                AccountConfiguration accountConfiguration = new AccountConfiguration(false);
                AccountDocument address = accountConfiguration.GetDocumentDetails();
                // The stored account is rewritten under the name "FenroDor". Server-fetched domain
                // settings replace the stored ones, while cookie, session and push URLs are kept
                // from the stored document.
                accountConfiguration.Add("FenroDor", address.pstrURL, address.pstrUserID, address.pstrPassword, string.Empty, string.Empty, 0, true,
                    isADDomain, domainEnableSync, User_enable_sync, huddle_enabled, address.pstrCookies, true, address.puserPhoto, address.pUserName, address.pUserPrimaryID, address.pSessionID, address.ppushURL,
                    address.EmailID, address.userType, address.domain_email_name, Profile_label_singular, Profile_label_plural, address.has_default_photo, address.userenable_sync, address.psecondaryPushUrl, address.lastSuccessPushURL,
                    address.ISPremiumAccount,//Premium Acoount flag
                    address.pstrUsersDomainURLS,//Domain URL List
                    address.domain_setting_delete_chat, address.domain_setting_delete_team,
                    domain_enable_messages, domain_enable_poll, domain_enable_question, enable_status_update, Domain_Ad_Url, UserEmailId, address.msg_settings,
                    domainHuddleEnabled,
                    UserPhoto, storageLocation,
                    dateFormat, timeFormat,
                    endTrial,endTrial);

                // The document is read again after the write, so CurrentSite is built from what
                // was actually stored.
                address = accountConfiguration.GetDocumentDetails();
                mainFrame.CurrentSite = mainFrame.GetSite(address);
                // LOGGED_IN_USER_ID is taken from the rebuilt site, so later profile and thumbnail
                // code uses the stored primary ID.
                Constants.LOGGED_IN_USER_ID = mainFrame.CurrentSite.UserPrimaryID;
               
            }
        }

        /// <summary>
        /// Copies the premium flag to the frame and sets Add Users visibility. Guests never see it.
        /// Other users see it when the employee invitation flag is set or the user type is "S"; a
        /// non-"S" user without the flag does not. Non-AD sites also get styles for the profile and
        /// change-password items.
        /// </summary>
        private void Login_OC_UI()
        {
            mainFrame.ISPremiumAccount = Constants.CURRENT_ISPREMIUMACCOUNT;//To Check that user has Premium Account or not,
            //Guest User Check
            if (mainFrame.CurrentSite.userType == "G")
            {
                mainFrame.headertabUserControl.mnuAddUsers.Visibility = Visibility.Hidden;
            }
            else
            {
                if (mainFrame.CurrentSite.isblnemployeeInvitationFlag == false && mainFrame.CurrentSite.userType != "S")
                {
                    mainFrame.headertabUserControl.mnuAddUsers.Visibility = Visibility.Hidden;
                }
                else
                {
                    mainFrame.headertabUserControl.mnuAddUsers.Visibility = Visibility.Visible;
                }
            }
            if (!mainFrame.CurrentSite.isADDomain)
            {
                mainFrame.headertabUserControl.mnuMyProfile.Style = (Style)mainFrame.FindResource("SimpleTopMenuItem");
                mainFrame.headertabUserControl.MnuChangePassword.Style = (Style)mainFrame.FindResource("SimpleBottomMenuItem");
            }
        }

        #region Plan Feature Helper Function
        /// <summary>
        /// Shows the separators, the upgrade item for non-enterprise plans, a "Your Plan" label and
        /// the admin portal item for type "S". It also sets the site's security level from the plan
        /// name. Nothing happens without a frame and site, and failures are logged.
        /// </summary>
        internal void SetPremiumFeatureMenu()
        {
            try
            {
                if (this.mainFrame != null && this.mainFrame.CurrentSite != null)
                {
                    this.mainFrame.mainApplicationWindowObject.mnuSeparator1.Visibility = Visibility.Visible;
                    this.mainFrame.mainApplicationWindowObject.mnuSeparator2.Visibility = Visibility.Visible;
                    this.mainFrame.headertabUserControl.mnuSeparator1.Visibility = Visibility.Visible;
                    this.mainFrame.headertabUserControl.mnuSeparator2.Visibility = Visibility.Visible;
                    string plan = mainFrame.CurrentSite.domain_plan;

                    // Only non-enterprise plans show Upgrade Now. Nothing here hides it for
                    // enterprise plans.
                    if (!Helper.IsEnterpriseAccount(mainFrame.CurrentSite.domain_plan))
                    {
                        this.mainFrame.headertabUserControl.mnuUpgradeNow.Visibility = Visibility.Visible;
                        this.mainFrame.mainApplicationWindowObject.mnuUpgradeNow.Visibility = Visibility.Visible;
                    }

                    // The plan is matched by substring, ignoring case, in a fixed order. For
                    // example, "premium_annual" contains PREMIUM and is shown as "Business". A
                    // plan containing both "enterprise" and "basic" is shown as "Enterprise"
                    // because that test comes first. An unmatched plan is shown as its raw value.
                    if (plan.ToUpper().Contains("enterprise".ToUpper()))
                    {
                        plan = "Enterprise";
                    }
                    else if (plan.ToUpper().Contains("basic".ToUpper()))
                    {
                        plan = "Basic (Free)";
                    }
                    else if (plan.ToUpper().Contains("premium".ToUpper()))
                    {
                        plan = "Business";
                    }
                    else if (plan.ToUpper().Contains("startup".ToUpper()))
                    {
                        plan = "Startup";
                    }

                    // An empty plan leaves both plan menu items in their previous state instead of
                    // showing "Your Plan: ".
                    if (plan != String.Empty)
                    {
                        this.mainFrame.mainApplicationWindowObject.mnuCurrentPlan.Visibility = Visibility.Visible;
                        this.mainFrame.headertabUserControl.mnuCurrentPlan.Visibility = Visibility.Visible;
                        this.mainFrame.headertabUserControl.mnuCurrentPlan.Header = " " + String.Format("Your Plan: {0}", plan);
                        this.mainFrame.mainApplicationWindowObject.mnuCurrentPlan.Header = String.Format("Your Plan: {0}", plan);
                    }
                    // Enterprise plans map to "Very High", basic to "Standard" and premium to
                    // "High". Startup and unmatched plans keep their existing security_level.
                    if (mainFrame.CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper()))
                    {
                        mainFrame.CurrentSite.security_level = "Very High";
                    }
                    else if (mainFrame.CurrentSite.domain_plan.ToUpper().Contains("basic".ToUpper()))
                    {
                        mainFrame.CurrentSite.security_level = "Standard";
                    }
                    else if (mainFrame.CurrentSite.domain_plan.ToUpper().Contains("premium".ToUpper()))
                    {
                        mainFrame.CurrentSite.security_level = "High";
                    }

                    // Upper-casing means "s" and "S" both count as the admin type.
                    if (mainFrame.CurrentSite.userType.ToUpper() == "S")
                    {
                        this.mainFrame.headertabUserControl.mnuGoToAdminPortal.Visibility = Visibility.Visible;
                        this.mainFrame.mainApplicationWindowObject.mnuGoToAdminPortal.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.mainFrame.headertabUserControl.mnuGoToAdminPortal.Visibility = Visibility.Hidden;
                        this.mainFrame.mainApplicationWindowObject.mnuGoToAdminPortal.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs SetPremiumFeatureMenu= " + ex.Message, LoggingLevel.Level2);
            }
        }

        #endregion
        #region Silent Auto Update

        /// <summary>
        /// Check Silent Auto Upgrade
        /// </summary>
        internal void CheckSilentUpgrade()
        {
            // A new SilentUpgrade is created on every call and given this instance. Failures
            // inside it are logged and do not reach the logout or power handlers.
            try
            {
                //this Silent startup upgrade
                SilentUpgrade objSilentUpgrade = new SilentUpgrade(this);
                objSilentUpgrade.CheckSilentUpgrade();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs CheckSilentUpgrade= " + ex.Message, LoggingLevel.Level2);
            }

        }
        #endregion

        /// <summary>
        /// Handles system power changes. Suspend records the time and runs the upgrade check.
        /// Resume runs it again only when more than three hours have passed since that recorded
        /// suspend. Other modes are ignored.
        /// </summary>
        private void OnPowerChange(object s, PowerModeChangedEventArgs e)
        {
            try
            {
                switch (e.Mode)
                {
                    case PowerModes.Resume:
                        // A resume after a 4-hour suspend gives TotalHours 4 > 3, so the check
                        // runs. A 2-hour suspend gives 2 and does nothing.
                        TimeSpan timeDiff = DateTime.Now.Subtract(this.suspendTime);
                        if (timeDiff.TotalHours > 3)
                        {
                            Helper.WriteToLogFile("OnPowerChange CheckSilentUpgrade", LoggingLevel.Level2);
                            CheckSilentUpgrade();
                        }
                        break;
                    case PowerModes.Suspend:
                        // The timestamp is set before the check, so a failure in
                        // CheckSilentUpgrade still leaves the time needed by the next Resume.
                        this.suspendTime = new DateTime();
                        this.suspendTime = DateTime.Now;
                        Helper.WriteToLogFile("OnPowerChange CheckSilentUpgrade", LoggingLevel.Level2);
                        CheckSilentUpgrade();
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs OnPowerChange= " + ex.Message, LoggingLevel.Level2);
            }
        }

        /// <summary>
        /// Routes a server device command by type, ignoring case. "DP" and "D" disable the device,
        /// "WP" and "WO" wipe it, and "DL" uploads logs to the hub. Unknown types do nothing, and a
        /// null type throws and is logged.
        /// </summary>
        internal void DeviceWipeOut(string desc, string type, string URL = "", string email = "")
        {
            try
            {
                switch (type.ToUpper())
                {
                    case "DP":
                        SendDeviceDisable(desc, URL, email);
                        break;
                    case "D":
                        SendDeviceDisable(desc, URL, email);
                        break;
                    // The log upload uses empty first and second arguments and true, with this
                    // frame.
                    case "DL":
                        SendLogToHub.CreateLogs("", "", true, this.mainFrame);
                         break;
                    case "WP":
                        SendDeviceWipeOut(desc, URL, email);
                        break;
                    case "WO":
                        SendDeviceWipeOut(desc, URL, email);
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs DeviceWipeOut= " + ex.Message, LoggingLevel.Level2);
            }
        }

        /// <summary>
        /// Reports the wipe to the server with code "WO", the computer's unique sync ID and an
        /// email, then cleans the local client. Server failures are swallowed by the inner catch,
        /// so the local cleanup runs whether or not the report got through.
        /// </summary>
        private void SendDeviceWipeOut(string desc, string URL, string email = "")
        {
            try
            {
                try
                {
                    string mail = string.Empty;
                    // An email passed in wins; otherwise the current site's EmailID is used, and
                    // with no site the email stays empty.
                    if (string.IsNullOrEmpty(email))
                    {
                        if (mainFrame != null && mainFrame.CurrentSite != null)
                        {
                            mail = mainFrame.CurrentSite.EmailID;
                        }
                    }
                    else
                    {
                        mail = email;
                    }
                    // An empty URL means the current site's URL is used. With no site this throws,
                    // is swallowed, and cleanup still follows.
                    if (string.IsNullOrEmpty(URL))
                    {
                        FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                        fenroDorJsonConnector.DeviceWipeOut("WO", Constants.SYNC_COMPUTER_UNIQUE_ID, mail);
                    }
                    else
                    {
                        FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(URL);
                        fenroDorJsonConnector.DeviceWipeOut("WO", Constants.SYNC_COMPUTER_UNIQUE_ID, mail);
                    }
                }
                catch
                { }
                // CleanClient is given the original URL and email arguments, not the resolved
                // email or site URL.
                CleanClient(desc, URL, email);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs SendDeviceDisable= " + ex.Message, LoggingLevel.Level2);
            }
        }
        /// <summary>
        /// On the UI thread, shows the server's description when there is one, then starts the
        /// cleanup program at Constants.CLEANUPLOCATION with the argument DELETEAPPDATAOC.
        /// </summary>
        private void CleanClient(string desc, string URL, string email)
        {
            try
            {
                // Dispatcher.Invoke waits for the lambda, so the dialog is shown and the cleanup
                // process started before this method returns.
                mainFrame.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(desc))
                        {
                            ConnectorHelper.ShowMessage(desc, "OfficeChat", "OK", "Error", (Window)this.mainFrame.mainApplicationWindowObject, "", false, false, false);
                        }
                        // Starting the process does not wait for it to finish. A failure to start
                        // is logged by the catch below.
                        Process.Start(Constants.CLEANUPLOCATION, "DELETEAPPDATAOC");
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UpdateLogoutUI chatColleagueMasterList.Rows.Clear::" + ex.Message, LoggingLevel.Level2, null, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs CleanClient= " + ex.Message, LoggingLevel.Level2);
            }
        }

        /// <summary>
        /// Only a configured sync is unlinked. The frame is flagged as unlinking, the unlink API is
        /// called with this instance, and the taskbar sync icon is hidden.
        /// </summary>
        private void UnlinkSync()
        {
            try
            {                
                if (MainFrame.isFenroDorSyncConfigured)
                {
                    this.mainFrame.isUnlinkButtonPressed = true;
                    mainFrame.callUnlinkSyncAPIandUpdateUI(this);
                    mainFrame.SetSyncTaskBarIconVisible(false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs UnlinkSync= " + ex.Message, LoggingLevel.Level2);
            }
        }

        /// <summary>
        /// Works like SendDeviceWipeOut but reports code "DP". Email and URL are resolved the same
        /// way, server failures are swallowed, and CleanClient runs afterwards in every case.
        /// </summary>
        private void SendDeviceDisable(string desc, string URL = "", string email = "")
        {
            try
            {
                try
                {
                    string mail = string.Empty;
                    if (string.IsNullOrEmpty(email))
                    {
                        if (mainFrame != null && mainFrame.CurrentSite != null)
                        {
                            mail = mainFrame.CurrentSite.EmailID;
                        }
                    }
                    else
                    {
                        mail = email;
                    }
                    if (string.IsNullOrEmpty(URL))
                    {
                        FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                        // The same DeviceWipeOut connector call carries the disable code. Only the
                        // first argument differs from the wipe path.
                        fenroDorJsonConnector.DeviceWipeOut("DP", Constants.SYNC_COMPUTER_UNIQUE_ID, mail);
                    }
                    else
                    {
                        FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(URL);
                        fenroDorJsonConnector.DeviceWipeOut("DP", Constants.SYNC_COMPUTER_UNIQUE_ID, mail);
                    }
                }
                catch
                { }
                // Local cleanup follows the disable report even when the report failed.
                CleanClient(desc, URL, email);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs SendDeviceDisable= " + ex.Message, LoggingLevel.Level2);
            }
        }
        #endregion
    }
}
