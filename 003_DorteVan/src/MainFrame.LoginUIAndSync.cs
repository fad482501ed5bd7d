/*
 * Gathers MainFrame members for the chat colleague table, problem reports by Outlook mail,
 * rewriting the stored account document with its 25th value forced to "False", custom presence
 * status, a dot-cycling loading label, the broadcast timer, the thumbnail thread, chat tab and
 * profile menus, and login and sync UI. Most login and sync methods only forward to
 * updateUI_Login_Logout or mainFrameSync, and do nothing while that field is null. Row removal and
 * thumbnail updates run their DataTable and control edits through Dispatcher.Invoke, so those
 * edits happen on the control's thread. ReportAProblem and UpdateReportAProblemUI share the
 * errorInAttachingLogFile flag, and the second runs as a dispatcher callback queued by the first.
 * The profile-date response handler unsubscribes itself, checks for a suspended domain or
 * deactivated user, and otherwise starts FenroDor sync.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Speech.Synthesis;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Outlook = Microsoft.Office.Interop.Outlook;
using SeldaTra;
using DorteVan.HelperClasses;
using DorteVan.Data;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.IO.Compression;
using System.Timers;
namespace DorteVan
{
    /// <summary>
    /// Interaction logic for MainFrame.xaml
    /// </summary>
    public partial class MainFrame : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Empties chatColleagueMasterList by removing its rows on the dispatcher thread. It does
        /// nothing when the list control or its table is null. The lock on the table is held for
        /// the whole synchronous Invoke, so other code that locks the same table waits until the
        /// removal has finished.
        /// </summary>
        public void RemoverowsfromChatCollMasterList()
        {
            if(chatColleaguesListControl != null && chatColleaguesListControl.chatColleagueMasterList != null)
            {
                lock(chatColleaguesListControl.chatColleagueMasterList)
                {
                    // datarow is declared outside the lambda, but it is only filled and read
                    // inside it, on the dispatcher thread.
                    DataRow[] datarow = null;
                    UpdateDelegate removeRows = (() =>
                        {
                            try
                            {
                                // Select() with no filter returns an array holding every row.
                                // Removing rows from the Rows collection while looping over that
                                // separate array does not disturb the loop.
                                datarow = chatColleaguesListControl.chatColleagueMasterList.Select();
                                foreach (DataRow row in datarow)
                                {
                                    chatColleaguesListControl.chatColleagueMasterList.Rows.Remove(row);
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception stops the loop partway. Rows already removed stay
                                // removed, and the error is only logged.
                                SeldaTra.Helper.WriteToLogFile("RemoverowsfromChatCollMasterList chatColleagueMasterList.Rows.Remove Lock::" + ex.Message, LoggingLevel.Error);
                            }
                        });
                    // Invoke blocks until the delegate has run, so the table is already emptied
                    // (or partly emptied after an error) when this method returns.
                    this.Dispatcher.Invoke(removeRows);
                }
            }
        }
        /// <summary>
        /// Report a Problem
        /// </summary>
        /// 
        public void ReportAProblem(string pstrDomain, string pstrUserID)
        {
            // Builds an Outlook mail to Constants.SupportEmail, with the app title from the
            // resource bundle in the subject and the text from getEnvironmentVariableValue as the
            // body. The mail is then displayed for the user to send, not sent from here.
            try
            {
                // Creating the Outlook Application object needs Outlook on the machine. A failure
                // here, or anywhere later in the block, goes to the catch.
                Outlook.Application outlookApp = new Outlook.Application();
                Outlook.MailItem mailItem = (Outlook.MailItem)outlookApp.CreateItem(Outlook.OlItemType.olMailItem);
                mailItem.To = Constants.SupportEmail;
                mailItem.Subject = string.Format("Report a {0} For Windows Problem", resBundle.GetString("CommonResourceBundle", "appTitle"));
                string strEnvironmentVariable = getEnvironmentVariableValue(pstrDomain, pstrUserID);
                mailItem.Body = strEnvironmentVariable;
                ((Outlook._MailItem)mailItem).Display(Type.Missing);

                // The analytics event is recorded only after Display has returned without an
                // exception.
                GoogleAnalyticsLogger.LogEvent("Global Actions", "Report a Problem", "Outlook send mail displayed");
                // On success the flag stays 0, so the queued UpdateReportAProblemUI only hides
                // gridMessage.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoLogWork(UpdateReportAProblemUI));
            }
            catch (Exception)
            {
                // Sets the flag that UpdateReportAProblemUI reads. The exception itself is
                // discarded and not logged, and the same UI update is then queued as on success.
                errorInAttachingLogFile = 1;
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoLogWork(UpdateReportAProblemUI));
            }
        }

        /// <summary>
        /// Runs on the dispatcher after ReportAProblem. It hides gridMessage in every case. When
        /// errorInAttachingLogFile is 1, it also shows a modal error box owned by
        /// mainApplicationWindowObject and logs an analytics event.
        /// </summary>
        public void UpdateReportAProblemUI()
        {
            gridMessage.Visibility = Visibility.Collapsed;
            if (errorInAttachingLogFile == 1)
            {
                string strSyncLogDir = Helper.GetBelveTecApplicationDataPath() + LOG_FOLDER;

                // The box asks the user to close any open Outlook dialog, because a dialog already
                // open in Outlook is one way the mail creation above can fail.
                ConnectorHelper.ShowMessage("Unable to mail at this time. Please check if any Outlook dialog box is open or not. If open, please close it and try again..", resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                    "OK", "Error", mainApplicationWindowObject, "", false);

                GoogleAnalyticsLogger.LogEvent("Global Actions", "Report a Problem", "Error in attaching log file");
            }
            // The flag is reset to 0 in both cases, so each failure is reported once and the next
            // report starts from a clean state.
            errorInAttachingLogFile = 0;
        }


        /// <summary>
        /// Rewrites the stored account document through accConfig.Add. Each value is copied from
        /// the loaded document, except the cookie and session ID, which come from Constants, and
        /// the 25th argument, which is the literal "False".
        /// </summary>
        public void SaveImageDataToAccount()
        {
            // Only the in-memory CurrentSite is changed here. Unlike
            // setHasDefaultPhotoFlagToFalse, this method does not rebuild CurrentSite from the
            // document afterwards.
            CurrentSite.has_default_photo = "False";

            AccountConfiguration accConfig = new AccountConfiguration();
            AccountDocument document = accConfig.GetDocumentDetails();
            if (accConfig != null)
            {
                // The arguments are positional and must follow Add's parameter order exactly. For
                // example, argument 13 is Constants.COOKIE, argument 18 is Constants.SESSION_ID
                // and argument 25 is "False". Moving one argument would save a value into the
                // wrong field.
                accConfig.Add(
                document.pstrName,
                document.pstrURL,
                document.pstrUserID,
                document.pstrPassword,
                document.pstrDomain,
                document.pstrAuthenticationKey,
                document.pintRank,
                document.pblnStatus,
                document.pblnisAD,
                document.pblnIsInviteSetting,
                document.pblnemployeeInvitFlag,
                document.pblnemployeeModeratorFlag,
                Constants.COOKIE,
                document.pblnisFenroDorite,
                document.puserPhoto,
                document.pUserName,
                document.pUserPrimaryID,
                Constants.SESSION_ID,
                document.ppushURL,
                document.EmailID,
                document.userType,
                document.domain_email_name,
                document.domain_plan,
                document.domainenable_sync,
                "False",
                document.userenable_sync,
                document.psecondaryPushUrl,
                document.lastSuccessPushURL,
                document.ISPremiumAccount,
               document.pstrUsersDomainURLS,
               document.domain_setting_delete_chat,
                document.domain_setting_delete_team,
                document.domain_enable_messages,
                document.domain_enable_poll,
                document.domain_enable_question,
                document.enable_status_update,
                document.profile_label_singular,
                document.profile_label_plural,
                document.msg_settings,
                document.huddle_enabled,
                document.storage_location,
                document.user_logged_into_box,
                document.user_date_format,
                document.user_time_format,
                document.DomainStarttrial,
                document.DomainEndtrial
                );
            }

        }

        /// <summary>
        /// Sends the trimmed status text over mainFrame_Push_Socket, together with the user's
        /// primary ID, session ID, user name and the presence computed from Constants.AppPresence.
        /// Any exception, including the one from Trim when strNewStatus is null, is logged and
        /// swallowed. isValid is never assigned after it is declared, so the method returns false
        /// whether or not the send succeeded.
        /// </summary>
        public bool SetCustomStatus(string strNewStatus)
        {
            bool isValid = false;
            try
            {
                mainFrame_Push_Socket.SetPresenceStatus(CurrentSite.UserPrimaryID, CurrentSite.SessionID, CurrentSite.UserName, GetPresence(Constants.AppPresence), Constants.AppPresence, strNewStatus.Trim());
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetCustomStatusfromHeaderTab" + ex.Message, LoggingLevel.Error);
            }
            return isValid;
        }

        /// <summary>
        /// Set HasDefaultPhotoFlag to False.
        /// </summary>
        public void setHasDefaultPhotoFlagToFalse()
        {
            // The header switches from the placeholder to the real profile image before storage is
            // touched, so the UI changes even when the stored flag is already False.
            headertabUserControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
            headertabUserControl.gridProfileImage.Visibility = Visibility.Visible;
            headertabUserControl.has_default_photo = "False";
            AccountConfiguration accConfig = new AccountConfiguration();
            AccountDocument document = accConfig.GetDocumentDetails();
            // The document is rewritten only when its stored has_default_photo is "true" in any
            // letter case. When the flag is already False, the write is skipped.
            if (document.has_default_photo.ToUpper() == "TRUE")
            {
                if (document != null)
                {
                    // Same field-by-field copy as in SaveImageDataToAccount, with "False" again as
                    // the 25th argument.
                    accConfig.Add(
                    document.pstrName,
                    document.pstrURL,
                    document.pstrUserID,
                    document.pstrPassword,
                    document.pstrDomain,
                    document.pstrAuthenticationKey,
                    document.pintRank,
                    document.pblnStatus,
                    document.pblnisAD,
                    document.pblnIsInviteSetting,
                    document.pblnemployeeInvitFlag,
                    document.pblnemployeeModeratorFlag,
                    Constants.COOKIE,
                    document.pblnisFenroDorite,
                    document.puserPhoto,
                    document.pUserName,
                    document.pUserPrimaryID,
                    Constants.SESSION_ID,
                    document.ppushURL,
                    document.EmailID,
                    document.userType,
                    document.domain_email_name,
                    document.domain_plan,
                    document.domainenable_sync,
                    "False",
                    document.userenable_sync,
                    document.psecondaryPushUrl,
                    document.lastSuccessPushURL,
                    document.ISPremiumAccount,
                   document.pstrUsersDomainURLS,
                   document.domain_setting_delete_chat,
                    document.domain_setting_delete_team,
                    document.domain_enable_messages,
                    document.domain_enable_poll,
                    document.domain_enable_question,
                    document.enable_status_update,
                    document.profile_label_singular,
                    document.profile_label_plural,
                    document.msg_settings,
                    document.huddle_enabled,
                    document.storage_location,
                    document.user_logged_into_box,
                    document.user_date_format,
                    document.user_time_format,
                    document.DomainStarttrial,
                    document.DomainEndtrial
                    );
                }
                // Rebuilds CurrentSite through GetSite from the document object loaded before the
                // write, so the in-memory site matches what was just saved.
                CurrentSite = GetSite(document);
            }
        }
        /// <summary>
        /// Timer tick that animates a label as "Loading." followed by zero to six extra dots. Only
        /// the label for the selected tab changes: lblWaitProgressBar for tab 0 and
        /// lblChatWaitProgressBar for tab 2. Any other tab index leaves both labels as they are.
        /// </summary>
        public void showAnimationTimerFetchingWait_Tick(object sender, EventArgs e)
        {
            try
            {
                if (selectedTab == 0)
                {
                    // Removing "Loading." leaves only the extra dots, so the count is their
                    // number. Example: "Loading...." leaves "...", which gives 3. The count then
                    // becomes 4, and the label becomes "Loading....." with four extra dots.
                    int count = lblWaitProgressBar.Content.ToString().Replace("Loading.", string.Empty).Length;

                    // At six extra dots the count wraps to zero, so the label cycles through seven
                    // states: "Loading." up to "Loading." plus six dots.
                    if (count < 6)
                    {
                        count = count + 1;
                    }
                    else
                    {
                        count = 0;
                    }

                    // PadRight pads to a total length of 8 + count with '.', which appends exactly
                    // count dots to the 8-character "Loading.".
                    lblWaitProgressBar.Content = "Loading.".PadRight("Loading.".Length + count, '.');
                }
                else if (selectedTab == 2)
                {
                    // Same cycle for the chat tab label. A label that does not start with
                    // "Loading." would have its full text length counted as dots.
                    int count = lblChatWaitProgressBar.Content.ToString().Replace("Loading.", string.Empty).Length;

                    if (count < 6)
                    {
                        count = count + 1;
                    }
                    else
                    {
                        count = 0;
                    }

                    lblChatWaitProgressBar.Content = "Loading.".PadRight("Loading.".Length + count, '.');
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the tick ends without updating either label. The timer's
                // next tick simply tries again.
                SeldaTra.Helper.WriteToLogFile("showAnimationTimerFetchingWait_Tick" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Set FenroDor Setting
        /// </summary>
        public void SetFenroDorSetting()
        {

            // Hands the proxy settings, the upload and download bandwidth options and limits, and
            // the log level from DocUserConfig.document to
            // fenrodorsyncHandler.SendFenroDorSync_CFG_File. Only isProxyRequiresPassword is
            // converted to a string before it is passed.
            fenrodorsyncHandler.SendFenroDorSync_CFG_File(DocUserConfig.document.isNoProxySelected,
                                                                           DocUserConfig.document.proxyServerURL,
                                                                           DocUserConfig.document.proxyServerPort,
                                                                           DocUserConfig.document.isProxyRequiresPassword.ToString(),
                                                                            DocUserConfig.document.proxyUserName,
                                                                            DocUserConfig.document.proxyUserPassword,
                                                                            DocUserConfig.document.syncdownloadbandwidthoption,
                                                                            DocUserConfig.document.syncuploadbandwidthoption,
                                                                            DocUserConfig.document.syncdonwloadlimitvalue,
                                                                            DocUserConfig.document.syncuploadlimitvalue,
                                                                            DocUserConfig.document.LogLevel
                                                                            );
        }

        /// <summary>
        /// Show the Comment Screen for a feed.
        /// </summary>
        /// <param name="feedURL"></param>
        public void ShowCommentScreen(string feedURL)
        {
            string strFeedURL = feedURL;
            // "?" is added regardless of what feedURL contains, so feedURL is expected to carry no
            // query string yet. The session token and the user's primary ID are appended as plain
            // query values.
            feedURL = strFeedURL + "?authToken=" + Constants.SESSION_ID + "&user_id=" + CurrentSite.UserPrimaryID + "&api_key=RalvoLiaForWindows";
            CommentScreen commentScreen = new CommentScreen(feedURL, this);
            // Topmost keeps the comment window above other windows. Show returns at once, so this
            // method does not wait for the window to close.
            commentScreen.Topmost = true;
            commentScreen.Show();
        }

        /// <summary>
        /// Show a Notification
        /// </summary>
        /// <param name="pMsgObject"></param>
        public void ShowNotifyIcon(MessageData pMsgObject)
        {
            // The message reaches the tray icon only when mainFrame_NotificationIcon exists.
            // Otherwise it is dropped without a trace.
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.ShowNotifyIcon(pMsgObject);
            }
        }
        /// <summary>
        ///  Show Notification to the User.
        /// </summary>
        /// <param name="GetAddedFile"></param>
        /// <param name="GetDeleteFile"></param>
        /// <param name="GetRenameFile"></param>
        public void ShowNotification(DataRow[] GetAddedFile, DataRow[] GetDeleteFile, DataRow[] GetRenameFile)
        {
            // The added, deleted and renamed row arrays are passed on unchanged, and only when the
            // notification icon exists.
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.ShowNotification(GetAddedFile, GetDeleteFile, GetRenameFile);
            }
        }
        /// <summary>
        /// Set Notification Icon.
        /// </summary>
        /// <param name="message"></param>
        public void SetNotificationIcon(string message)
        {
            // The icon update is skipped when mainFrame_NotificationIcon has not been created.
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.SetNotificationIcon(message);
            }
        }

        /// <summary>
        /// Start Broadcast Timer.
        /// </summary>
        /// <param name="pTimeInSeconds"></param>
		public void startBroadCastTimerJob(int pTimeInSeconds)
		{
			try
			{
                // The previous timer is stopped before it is replaced, so two timers never raise
                // mBroadcastTimer_Elapsed at the same moment because of this method.
                if(mBroadcastTimer != null)
                {
                    mBroadcastTimer.Stop();
                    mBroadcastTimer.Enabled = false;
                    mBroadcastTimer = null;
                }
                 
				// System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by
				// default. The handler therefore runs off the UI thread every interval until the
				// timer is stopped.
				mBroadcastTimer = new System.Timers.Timer();
				mBroadcastTimer.Elapsed += new ElapsedEventHandler(mBroadcastTimer_Elapsed);
				// The seconds are turned into milliseconds; for example, 30 gives an Interval of
				// 30000. Zero or a negative value makes the Interval setter throw
				// ArgumentException. The catch logs it, and mBroadcastTimer is left set but not
				// started.
				mBroadcastTimer.Interval = 1000 * pTimeInSeconds;
				mBroadcastTimer.Start();


			}
			catch (Exception ex)
			{
				SeldaTra.Helper.WriteToLogFile("startBroadCastTimerJob" + ex.Message, LoggingLevel.Error);
			}
		}



        /// <summary>
        /// Show Tab Chat Screen.
        /// </summary>
        /// <param name="pchatScreen"></param>
        /// <param name="IsFocused"></param>
        public void showTabChatScreen(ChatScreen pchatScreen, bool IsFocused, bool psetFocusToNewTab = false)
        {
            // With a chat screen, this creates the tab window on first use, brings it forward when
            // it is not active, and adds the screen as a tab. IsFocused is forced to true when the
            // window is inactive or minimized, so AddChatScreen is told to focus the new tab.
            if (pchatScreen != null)
            {
                if (tabchatscreen == null)
                {
                    tabchatscreen = new TabChatScreen(this);
                }
                if (!tabchatscreen.IsActive || tabchatscreen.WindowState == WindowState.Minimized)
                {
                    IsFocused = true;
                }

                if (!tabchatscreen.IsActive)
                {
                    // Show, Activate and setting WindowState to Normal together bring a hidden,
                    // background or minimized window to the front before the tab is added.
                    tabchatscreen.Show();
                    tabchatscreen.Activate();
                    tabchatscreen.WindowState = System.Windows.WindowState.Normal;
                }
                tabchatscreen.AddChatScreen(pchatScreen, IsFocused);
            }
            else if (!psetFocusToNewTab)
            {
                // This branch runs with no chat screen and psetFocusToNewTab false. It asks the
                // existing window to add its default tab, and it does not create tabchatscreen, so
                // the window must already exist on this path.
                tabchatscreen.checkAndAddDefaultTabItem();
            }
            // A null removeIDs is not equal to string.Empty, so it is still passed to
            // setMenuBaseOnRemoveIDs.
            if (pchatScreen != null && pchatScreen.removeIDs != string.Empty)
            {
                pchatScreen.setMenuBaseOnRemoveIDs(pchatScreen.removeIDs);
            }
        }

        /// <summary>
        /// Show Upgrade to Enterprise Version Message.
        /// </summary>
        /// <param name="windowObject"></param>
        /// <param name="option"></param>
        public void showUpgradeToEnterpriserVersionMessage(object windowObject, int option)
        {
            // option picks the dialog to show. 1 is the Enterprise upgrade prompt, 2 is the
            // guest-user sync notice, 3 is the sync-disabled notice, and 4 is the Business upgrade
            // prompt. Any other value shows nothing.
            try
            {
                string message = string.Empty;
                switch (option)
                {
                    case 1:
                        message = string.Format("\nThis feature is only available on the '{0}' subscription plan. Please upgrade your {1} subscription plan to access it.\n\nWould you like to upgrade your account now?", "Enterprise", resBundle.GetString("CommonResourceBundle", "appTitle"), String.Format("The {0} Enterprise plan lets you use features like Sync, Multiple Organization support, Advanced Security, Additional Storage per user and more.", resBundle.GetString("CommonResourceBundle", "appTitle")));
                        // windowObject is cast directly to Window, so it must be a Window or null.
                        // Any other type throws InvalidCastException, which the catch logs.
                        ConnectorHelper.ShowMessage(message, string.Format("Upgrade your {0} subscription", resBundle.GetString("CommonResourceBundle", "appTitle")), "UpgradeClose", "OfficeChat", (Window)windowObject, string.Format("Upgrade your {0} subscription", resBundle.GetString("CommonResourceBundle", "appTitle")), false);
                        // ConnectorHelper.mstrResult holds the button chosen in the modal box just
                        // closed. YES calls the upgrade API, closing the window does nothing more,
                        // and any other answer opens the pricing page.
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            callUpgradeToEnterpriseAPI(windowObject);
                        }
                        else if (ConnectorHelper.mstrResult.ToUpper() != "WindowClosed".ToUpper())
                        {
                            launchFenroDorPricingPage();
                        }
                        break;
                    case 2:
                        // The guest and sync-disabled notices are OK-only boxes, so their result
                        // is not checked.
                        ConnectorHelper.ShowMessage("You are logged in as a Guest User on this domain. The Sync feature can only be used by valid network users.", this.resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                       "OK", "Exclamation", (Window)windowObject, string.Empty, false);
                        break;
                    case 3:
                        ConnectorHelper.ShowMessage(String.Format("Sync is presently not enabled for your account. Please contact your {0} network administrator to enable Sync.", resBundle.GetString("CommonResourceBundle", "appTitle")), resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                       "OK", "Exclamation", (Window)windowObject, string.Empty, false);
                        break;
                    case 4:
                        message = string.Format("\nThis feature is only available on the '{0}' subscription plan. Please upgrade your {1} subscription plan to access it.\n\nWould you like to upgrade your account now?", "Business", resBundle.GetString("CommonResourceBundle", "appTitle"));
                        ConnectorHelper.ShowMessage(message, string.Format("Upgrade your {0} subscription", resBundle.GetString("CommonResourceBundle", "appTitle")), "UpgradeClose", "", (Window)windowObject, string.Format("Upgrade your {0} subscription", resBundle.GetString("CommonResourceBundle", "appTitle")), false);
                        // Same answers as option 1, except that an answer other than YES or
                        // window-closed opens the premium feature window instead of the pricing
                        // page.
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            callUpgradeToEnterpriseAPI(windowObject);
                        }
                        else if (ConnectorHelper.mstrResult.ToUpper() != "WindowClosed".ToUpper())
                        {
                            OpenPremiumFeatureWindow("");
                        }
                        break;
                    default:
                        break;
                }



            }
            catch (Exception ex)
            {
                // Errors from any option, such as a failed resource lookup or a failed cast, are
                // logged, and no dialog follows.
                SeldaTra.Helper.WriteToLogFile("showUpgradeToEnterpriserVersionMessage" + ex.Message, LoggingLevel.Error);
            }
        }
        
        /// <summary>
        /// Passes the login error text to updateUI_Login_Logout. The call is skipped while that
        /// helper is null.
        /// </summary>
        public void UpdateLoginUI(string errorMessage)
        {
            if (updateUI_Login_Logout != null)
            {
                updateUI_Login_Logout.UpdateLoginUI(errorMessage);
            }
        }

        /// <summary>
        /// Enables or disables the pause/resume item in the FileSyncHeader sync summary menu.
        /// </summary>
        public void setPauseResumeSyncMenuStatus(bool pisEnable)
        {
            this.FileSyncHeader.mnuSyncSummary_Pause_Resume.IsEnabled = pisEnable;
        }
        public void setSyncSummaryMenuStatus(bool pisEnable)
        {
        }

        /// <summary>
        /// Enables or disables the force-sync item in the FileSyncHeader menu.
        /// </summary>
        public void setForceSyncMenuStatus(bool pisEnable)
        {
            this.FileSyncHeader.mnuForceSync.IsEnabled = pisEnable;
        }

        /// <summary>
        /// Update any logout indication into the UI
        /// </summary>
        /// <param name="pstrErrorMessage"></param>
        public void UpdateLogoutUI(string pstrErrorMessage)
        {
            // The logout indication reaches the UI only when updateUI_Login_Logout exists.
            if (updateUI_Login_Logout != null)
            {
                updateUI_Login_Logout.UpdateLogoutUI(pstrErrorMessage);
            }
        }

        /// <summary>
        /// Update a logout.
        /// </summary>
        /// <param name="pstrErrorMessage"></param>
        public void LogoutUI(string pstrErrorMessage)
        {
            // Calls UpdateLogout, not UpdateLogoutUI, with the same error text.
            if (updateUI_Login_Logout != null)
            {
                updateUI_Login_Logout.UpdateLogout(pstrErrorMessage);
            }
        }

        /// <summary>
        /// Update on successful Login
        /// </summary>
        public void UpdateSuccessfullLoginUI()
        {
            // Unlike the other login forwarders, this one catches and logs exceptions from the
            // helper, so a failure in the success UI does not reach the caller.
            try
            {
                if (updateUI_Login_Logout != null)
                {
                    updateUI_Login_Logout.UpdateSuccessfullLoginUI();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UpdateSuccessfullLoginUI MainFram.cs ex::" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Set FenroDor Configured.
        /// </summary>
        public void SetFenroDorConfigured()
        {
            // This and the sync methods below forward to mainFrameSync. Each one does nothing
            // while mainFrameSync is null.
            if (mainFrameSync != null)
            {
                mainFrameSync.SetFenroDorConfigured();
            }
        }

        /// <summary>
        /// Set FenroDor Sync Configured Flag.
        /// </summary>
        public void setFenroDorSyncConfiguredFlag()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.setFenroDorSyncConfiguredFlag();
            }
        }

        /// <summary>
        /// Set Syc Summary -Screen.
        /// </summary>
        public void setSyncSymmaryScreen()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.setSyncSymmaryScreen();
            }
        }

        /// <summary>
        /// Unlink Sync.
        /// </summary>
        /// <param name="windowObject"></param>
        public void unlinkSync(object windowObject)
        {
            // windowObject is passed through unchanged, for the sync helper to use as the owner of
            // any dialog it shows.
            if (mainFrameSync != null)
            {
                mainFrameSync.UnlinkSync(windowObject);
            }
        }

        /// <summary>
        /// Remove all the Previous Sync History.
        /// </summary>
        public void CheckAndClearPreviousSyncHistoryIfAny()
        {
            // The clearing happens only when mainFrameSync exists. Before that, no history is
            // removed.
            if (mainFrameSync != null)
            {
                mainFrameSync.CheckAndClearPreviousSyncHistoryIfAny();
            }
        }

        /// <summary>
        /// Save UserName and Sync flag to DocumentConfig.
        /// </summary>
        public void saveUserNameAndSyncFlagToDocumentConfig()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.saveUserNameAndSyncFlagToDocumentConfig();
            }
        }

        /// <summary>
        /// Clear the Sync Folder List.
        /// </summary>
        public void ClearSyncFolderListCompletely()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ClearSyncFolderListCompletely();
            }
        }

        /// <summary>
        /// Unlink the Sync Folder.
        /// </summary>
        public void unlinkSyncFolder()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.unlinkSyncFolder();
            }
        }

        /// <summary>
        /// Show Low Sync Space Dialogue.
        /// </summary>
        public void ShowLowSyncSpaceDialogue()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ShowLowSyncSpaceDialogue();
            }
        }

        /// <summary>
        /// Set fenroDorSync Folder Empty Flag.
        /// </summary>
        public void setFenroDorSyncFolderEmptyFlag()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.setFenroDorSyncFolderEmptyFlag();
            }
        }

        /// <summary>
        /// Start Sync Animation.
        /// </summary>
        public void StartSyncAnimation()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.StartSyncAnimation();
            }
        }

        /// <summary>
        /// Start Sync
        /// </summary>
        public void StartSync()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.StartSync();
            }
        }

        /// <summary>
        /// Start FenroDor Sync.
        /// </summary>
        public void StartFenroDorSync()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.StartFenroDorSync();
            }
        }

        /// <summary>
        /// Stop Sync
        /// </summary>
        /// <param name="pause"></param>
        /// <param name="updateSelectiveSync"></param>
        /// <param name="IsSyncSummaryCheckClose"></param>
        /// <returns></returns>
        public bool StopSync(bool pause = false, bool updateSelectiveSync = false, bool IsSyncSummaryCheckClose = true)
        {
            // Returns false when mainFrameSync is null, and otherwise whatever its StopSync
            // reports. By default it stops without pausing, does not update selective sync, and
            // keeps the summary-close check on.
            bool isParentStopSync = false;
            if (mainFrameSync != null)
            {
                isParentStopSync = mainFrameSync.StopSync(pause, updateSelectiveSync, IsSyncSummaryCheckClose);
            }
            return isParentStopSync;
        }
        
     
        #region Getting profile
        /// <summary>
        /// Handles the profile-date response of a SoldaFen request. When the parsed JSON has an
        /// "error" table that shows a suspended domain or a deactivated user, it logs the user out
        /// and shows the error. In all other cases, including an empty response, it checks config
        /// properties, starts the summary save timer, clears the rename folder list and starts
        /// FenroDor sync.
        /// </summary>
        public void OnGetProfileDateResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            // Detaching first means a later response on the same connector is not handled here
            // unless the handler is subscribed again.
            request.mobjConnector.GetProfileDateResponseEvent -= (OnGetProfileDateResponse);
            string strResponse = request.requestData.strResponse;
            if (strResponse != string.Empty)
            {
                DataSet tempDataSet = request.mobjConnector.GetDataSetFromJSON(strResponse);
                // Only an "error" table that checkDomainSuspendedOrUserDeActivated accepts stops
                // the flow. Any other error falls through, and sync still starts.
                if (tempDataSet.Tables["error"] != null)
                {
                    bool isDomainSuspendedOrUserDeActivated = checkDomainSuspendedOrUserDeActivated(tempDataSet);
                    if (isDomainSuspendedOrUserDeActivated)
                    {
                        // The logout is started through the delegate's BeginInvoke, which runs it
                        // on a pool thread. The error message is then built right away on the UI
                        // thread, without waiting for the logout to finish.
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            UpdateNotificationUIDelegate del = new UpdateNotificationUIDelegate(footerUserControl.doLogout);
                            del.BeginInvoke(null, null);
                            //Below code is used to show the Error message box.
                            getErrorMessageString(tempDataSet);
                        }));
                        // Returning here skips sync startup and also skips
                        // nullifySoldaFenDataObject for this request.
                        return;
                    }
                }
            }

            CheckConfigFileProp();
            // The summary save timer and the cleared rename list are set up before sync starts, so
            // the new sync run begins without any old rename entries.
            SyncSummarySaveTimer.Start();
            FileUtilities.FenrodorRenameFolderList.Clear();
            SeldaTra.Helper.StartFenroDorSync(CurrentSite.URL, CurrentSite.SessionID, DocUserConfig.document.LogLevel);
            // restarting is cleared and selective sync is re-enabled only after the sync start
            // call returns.
            restarting = false;
            FileSyncHeader.SelectiveSyncGrid.IsEnabled = true;
            // The request's data is released only on this path.
            request.nullifySoldaFenDataObject(request);
        }
        #endregion
        #region THUMBNAIL refreshing
        public void StartRefreshImageThumbnail_TeamsThread(DataTable prefresh_previewURL_dataTable, bool ISSearchCall)
        {
            // Aborts any live team-thumbnail thread and builds a new STA thread that runs
            // RefreshImageThumbnail_Teams on the given table. The new thread starts only when
            // Constants.loggedInState is 1. Otherwise TeamThread keeps an unstarted thread, and no
            // refresh runs.
            try
            {
                if (TeamThread != null)
                {
                    if (TeamThread.IsAlive)
                    {
                        // Abort raises ThreadAbortException inside the old thread, so only the
                        // most recent request keeps running.
                        TeamThread.Abort();
                    }                    
                }
                TeamThread = new Thread(() =>
                {
                    // The table is checked inside the thread. A null table gives a thread that
                    // ends at once.
                    if (prefresh_previewURL_dataTable != null)
                    {
                        RefreshImageThumbnail_Teams(prefresh_previewURL_dataTable, ISSearchCall);
                    }
                });
                // The apartment state can only be set before Start, which is why it is set here
                // and not in the lambda.
                TeamThread.SetApartmentState(ApartmentState.STA);
                if (Constants.loggedInState == 1)
                {
                    TeamThread.Start();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("StartRefreshImageThumbnailThread" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// For each row given, and on the dispatcher thread, this stores URL in chatPhoto. When
        /// has_default_photo is "FALSE", it switches the row's visibility columns to show the photo
        /// and, for search calls, updates the compose window's team autocomplete. It also sets the
        /// icon of the matching item in three header team menus.
        /// </summary>
        public void UpdateImageToMasterList_Teams(DataRow[] datarowparam, string URL, bool IsSearchCall)
        {
            // datarow is shared by every lambda. Dispatcher.Invoke runs each lambda before the
            // next loop pass reassigns it, so each lambda sees its own row.
            DataRow datarow = null;
            // An empty array does nothing. A null array throws here, before the try is reached.
            if (datarowparam.Length > 0)
            {
                try
                {
                    foreach (DataRow drow in datarowparam)
                    {
                        datarow = drow;
                        if (datarow != null)
                        {
                            UpdateDelegate updateImage = (() =>
                            {
                                // chatPhoto is set whatever the flag says. Only the visibility
                                // columns depend on has_default_photo.
                                datarow["chatPhoto"] = URL;
                                string userid = datarow["chatColleagueID"].ToString();
                                try
                                {
                                    if (datarow["has_default_photo"].ToString().ToUpper() == "FALSE")
                                    {
                                        datarow["gridProfileImageVisibility"] = "Visible";
                                        datarow["gridProfilePlaceHolderVisibility"] = "Collapsed";
                                        
                                        // Only search calls push the image to the compose window,
                                        // keyed by the row's chatColleagueID. Errors in that step
                                        // are ignored.
                                        if (IsSearchCall)
                                        {
                                            try
                                            {
                                                if (headertabUserControl != null && headertabUserControl.composewindow != null)
                                                {
                                                    headertabUserControl.composewindow.SetImageSourcetoTeamMemberAutocomple(URL, userid);
                                                }
                                            }
                                            catch (Exception) { }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                }


                                //For updatinf Upadate Team context Menu
                                foreach (var context in headertabUserControl.mnuUpdateTeam.Items)
                                {
                                    try
                                    {
                                        MenuItem item = context as MenuItem;
                                        // Menu Tags are split on '#' into team id and team name.
                                        // The id is lowercased before it is compared with
                                        // chatColleagueID, which is not lowercased, so a match
                                        // needs that ID to be lower case already. An item with no
                                        // Tag or no '#' throws and is skipped by the empty catch.
                                        string strtag = item.Tag.ToString();
                                        string[] tag = strtag.Split('#');
                                        string teamname = tag[1];
                                        string Teamid = tag[0].ToLower();
                                        if (Teamid == userid)
                                        {
                                            BitmapImage bitmap = null;
            
                                            try
                                            {
                                                // When URL cannot be loaded as a bitmap, the
                                                // packaged default group image is used instead.
                                                bitmap = SeldaTra.Helper.GetBitmapImage(URL, UriKind.RelativeOrAbsolute);
                                            }
                                            catch (Exception ex)
                                            {
                                                bitmap = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultgroup.png", UriKind.RelativeOrAbsolute);
                                            }

                                            
                                            item.Icon = new Image() { Source = bitmap, Width = 30, Height = 30, Stretch = System.Windows.Media.Stretch.UniformToFill };
                                            // The loop stops at the first matching item, so each
                                            // menu gives the icon to at most one item.
                                            break;

                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                }

                                //For updatinf Ask Question to team
                                foreach (var context in headertabUserControl.mnuAskQuestionToTeam.Items)
                                {
                                    try
                                    {
                                        // Same tag matching and icon fallback as above, for the
                                        // ask-question menu.
                                        MenuItem item = context as MenuItem;
                                        string strtag = item.Tag.ToString();
                                        string[] tag = strtag.Split('#');
                                        string teamname = tag[1];
                                        string Teamid = tag[0].ToLower();
                                        if (Teamid == userid)
                                        {
                                            BitmapImage bitmap = null;

                                            try
                                            {
                                                bitmap = SeldaTra.Helper.GetBitmapImage(URL, UriKind.RelativeOrAbsolute);
                                            }
                                            catch (Exception ex)
                                            {
                                                bitmap = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultgroup.png", UriKind.RelativeOrAbsolute);
                                            }


                                            item.Icon = new Image() { Source = bitmap, Width = 30, Height = 30, Stretch = System.Windows.Media.Stretch.UniformToFill };
                                            break;

                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                }

                                //For updatinf Create Poll in Team
                                foreach (var context in headertabUserControl.mnuCreatePollInTeam.Items)
                                {
                                    try
                                    {
                                        // Same tag matching and icon fallback, for the create-poll
                                        // menu.
                                        MenuItem item = context as MenuItem;
                                        string strtag = item.Tag.ToString();
                                        string[] tag = strtag.Split('#');
                                        string teamname = tag[1];
                                        string Teamid = tag[0].ToLower();
                                        if (Teamid == userid)
                                        {
                                            BitmapImage bitmap = null;

                                            try
                                            {
                                                bitmap = SeldaTra.Helper.GetBitmapImage(URL, UriKind.RelativeOrAbsolute);
                                            }
                                            catch (Exception ex)
                                            {
                                                bitmap = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultgroup.png", UriKind.RelativeOrAbsolute);
                                            }


                                            item.Icon = new Image() { Source = bitmap, Width = 30, Height = 30, Stretch = System.Windows.Media.Stretch.UniformToFill };
                                            break;

                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                }
                            });
                            // Invoke waits for each update, so rows are handled one after another
                            // in array order.
                            this.Dispatcher.Invoke(updateImage);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The URL is logged with the error. An exception thrown out of one row's
                    // update ends the loop, and the remaining rows are not updated.
                    SeldaTra.Helper.WriteToLogFile("UpdateImageToMasterList_Teams" + URL + "::" + ex.Message, LoggingLevel.Error);
                }
            }
        }
        #endregion
        /// <summary>
        /// Finds the first chat tab whose conversation is of type "chat" with strUserID and updates
        /// its follow menu. After a follow, Follow is hidden and create-group becomes the bottom
        /// item. After an unfollow, create-group becomes a simple item, and Follow becomes the
        /// bottom item and is shown.
        /// </summary>
        public void updateChatWindowMenu( string strUserID, bool isFollow)
        {
            if (tabchatscreen != null)
            {
                ChatScreen myChatScreen = null;
                for (int i = 0; i < tabchatscreen.ChatTabControl.Items.Count; i++)
                {
                    TabItem item = tabchatscreen.ChatTabControl.Items[i] as TabItem;
                    // Tabs whose DataContext is null or "#NEW#" are skipped. Every other tab is
                    // expected to hold a ChatScreen.
                    if (item.DataContext != null && item.DataContext.ToString() != "#NEW#")
                    {
                        myChatScreen = item.Content as ChatScreen;
                        // Only conversations of type "chat" with a matching userID qualify. Other
                        // conversation types with the same user ID are left unchanged.
                        if (myChatScreen.conversation != null && myChatScreen.conversation.type == "chat" && myChatScreen.conversation.userID == strUserID)
                        {
                            if (isFollow)
                            {
                                myChatScreen.mnuFollow.Visibility = Visibility.Collapsed;
                                myChatScreen.SetBottomMenuItem(myChatScreen._mnuCreateGroupConversation);
                            }
                            else
                            {
                                myChatScreen.SetSimpleMenuItem(myChatScreen._mnuCreateGroupConversation);
                                myChatScreen.SetBottomMenuItem(myChatScreen.mnuFollow);
                                myChatScreen.mnuFollow.Visibility = Visibility.Visible;
                            }

                            break;
                        }
                    }
                }
            }
        }

        public void updateProfileWindowMenu(string strUserID, bool isFollow)
        {
            // Acts only when the open profile window shows strUserID. Its follow item is
            // relabelled "Unfollow" after a follow and "Follow" after an unfollow.
            if (OtherUserProfileWindow != null && OtherUserProfileWindow._userid == strUserID)
            {
                string strLabel = string.Empty;
                if (CurrentSite != null && !String.IsNullOrEmpty(CurrentSite.profile_label_singular))
                {
                    strLabel = CurrentSite.profile_label_singular;
                }

                if (isFollow)
                {
                    OtherUserProfileWindow.mnuFollow.Header = "Unfollow";
                }
                else
                {
                    OtherUserProfileWindow.mnuFollow.Header = "Follow";
                }
            }
        }

        /// <summary>
        /// Enables or disables the send button on every chat tab whose content is a ChatScreen.
        /// When disabling, each screen's pending upload list is replaced with a new empty list, so
        /// files queued for upload are dropped.
        /// </summary>
        public void setbtnSendMessageState(bool pflag)
        {
            if (tabchatscreen != null)
            {
                for (int i = 0; i < tabchatscreen.ChatTabControl.Items.Count; i++)
                {
                    TabItem item = tabchatscreen.ChatTabControl.Items[i] as TabItem;
                    Object obj = item.Header;
                    ChatScreen myChatScreen = item.Content as ChatScreen;
                    if (myChatScreen != null)
                    {
                        if (!pflag)
                        {
                            // The list is replaced rather than cleared, so code still holding the
                            // old list keeps its entries.
                            myChatScreen.listFileToUpload = new List<string>();
                        }
                        myChatScreen.btnSendMessage.IsEnabled = pflag;
                    }
                }
            }
        }

    }
}
