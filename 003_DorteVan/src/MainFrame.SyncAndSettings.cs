/*
 * Keeps stored account settings in step with server responses and runs sync-folder setup,
 * notification sounds and a few dialogs for the main frame. Settings methods read the stored
 * account document through AccountConfiguration, write it back through Add with one or two
 * arguments replaced, then rebuild CurrentSite through GetSite from the document they read. Most
 * public methods forward to mainFrameSync, mainFrame_Push_Socket or mainFrame_NotificationIcon and
 * do nothing while that helper is null. Server responses and timer ticks can arrive off the UI
 * thread, so work that touches controls goes through the Dispatcher. A timer job ends running
 * processes by name and then stops itself, and a small dictionary of special-event feed IDs is
 * saved to and loaded from a file with SharpSerializer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenroDorCommons.Model.Inbox;
using SeldaTra;
using Microsoft.Win32;
using Polenter.Serialization;
namespace DorteVan
{
    public partial class MainFrame : UserControl, INotifyPropertyChanged, IDisposable

    {

        /// <summary>
        /// Applies the domain plan and premium flag from an inbox response. It writes anything only
        /// when either value differs from the current state, so a response that repeats the known
        /// values leaves the stored document untouched.
        /// </summary>
        internal void SetDomainPlanAndPremuiumAccount(RootObject inboxDataRootObject)
        {
            string id = inboxDataRootObject.ms_response.domain_plan;
            string hasPremium = inboxDataRootObject.ms_response.has_premium_account;
            // Only a case-insensitive "false" gives false. "False" gives false, while "0", "no" or
            // "" all give true. A null string throws at ToLower before any state changes.
            bool hasPremiumAccount = hasPremium.ToLower() == "false" ? false : true;

            // The plan is compared ignoring case under the current culture, so "Team" against
            // "team" counts as unchanged. A change in the premium flag alone is enough to enter
            // the block.
            if (!string.Equals(id, CurrentSite.domain_plan, StringComparison.CurrentCultureIgnoreCase) || hasPremiumAccount != ISPremiumAccount)
            {
                // The in-memory flag and plan are updated first, so they hold the new values even
                // when no stored document exists to rewrite.
                ISPremiumAccount = hasPremiumAccount;
                this.CurrentSite.domain_plan = id;

                // The rewrite copies every stored field unchanged, except that id goes into the
                // domain-plan argument and hasPremiumAccount into the premium argument. The cookie
                // and session ID are taken from the current Constants values, not from the stored
                // document.
                AccountConfiguration objAccountConfiguration = new AccountConfiguration(false);
                AccountDocument oldAccountDoc = objAccountConfiguration.GetDocumentDetails();

                // With no stored document, nothing is written, but the feature refresh and the
                // CurrentSite rebuild below still run.
                if (oldAccountDoc != null)
                {

                    objAccountConfiguration.Add(oldAccountDoc.pstrName, oldAccountDoc.pstrURL,
                       oldAccountDoc.pstrUserID, oldAccountDoc.pstrPassword, oldAccountDoc.pstrDomain,
                       oldAccountDoc.pstrAuthenticationKey, oldAccountDoc.pintRank, oldAccountDoc.pblnStatus,
                       oldAccountDoc.pblnisAD, oldAccountDoc.pblnIsInviteSetting, oldAccountDoc.pblnemployeeInvitFlag,
                       oldAccountDoc.pblnemployeeModeratorFlag, Constants.COOKIE, oldAccountDoc.pblnisFenroDorite,
                       oldAccountDoc.puserPhoto, oldAccountDoc.pUserName, oldAccountDoc.pUserPrimaryID,
                       Constants.SESSION_ID, oldAccountDoc.ppushURL, oldAccountDoc.EmailID,
                       oldAccountDoc.userType, oldAccountDoc.domain_email_name, id, oldAccountDoc.domainenable_sync,
                       oldAccountDoc.has_default_photo, oldAccountDoc.userenable_sync, oldAccountDoc.psecondaryPushUrl, oldAccountDoc.lastSuccessPushURL, hasPremiumAccount, oldAccountDoc.pstrUsersDomainURLS, oldAccountDoc.domain_setting_delete_chat, oldAccountDoc.domain_setting_delete_team,
                       oldAccountDoc.domain_enable_messages, oldAccountDoc.domain_enable_poll,
                       oldAccountDoc.domain_enable_question, oldAccountDoc.enable_status_update, oldAccountDoc.profile_label_singular, oldAccountDoc.profile_label_plural,
                       oldAccountDoc.msg_settings, oldAccountDoc.huddle_enabled, oldAccountDoc.storage_location, oldAccountDoc.user_logged_into_box,
                       oldAccountDoc.user_date_format, oldAccountDoc.user_time_format, oldAccountDoc.DomainStarttrial,
                       oldAccountDoc.DomainEndtrial);
                }

                // BeginInvoke queues the premium-feature refresh on the UI thread and returns at
                // once, so the refresh runs after this method and its caller have moved on.
                this.Dispatcher.BeginInvoke(new UpdateDelegate(setPremiumAccountFeaturesOnDomainPlanChange));

                // CurrentSite is replaced with a site built from the document read before the
                // write. When no document exists, GetSite receives null.
                CurrentSite = this.GetSite(oldAccountDoc);


            }
        }

        /// <summary>
        /// Returns true when no sync helper exists. Otherwise it returns the helper's own answer,
        /// so callers cannot tell "no helper" from "helper reported success".
        /// </summary>
        public bool CheckAndSetSyncFolderPathIfNotExist()
        {
            bool result = true;
            if (mainFrameSync != null)
            {
                result = mainFrameSync.CheckAndSetSyncFolderPathIfNotExist();
            }
            return result;
        }


        /// <summary>
        /// Not assigned in this part of the class. Kept separately from MentionTags, which
        /// onGetHashTagList fills.
        /// </summary>
        public DataTable MentionTagsFromNotifications { get; set; }

        /// <summary>
        /// Holds the "tags" table from the last hash-tag response that contained one. A response
        /// without that table leaves the previous value in place.
        /// </summary>
        public DataTable MentionTags { get; set; }

        /// <summary>
        /// Forwards to the push socket helper. The setting is silently dropped while that helper is
        /// null.
        /// </summary>
        public void setPushOnDesktopFeedNotificationSetting(bool flag)
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.setPushOnDesktopFeedNotificationSetting(flag);
            }
        }

        /// <summary>
        /// Response callback for the push-on-desktop request. It is passed to the push socket
        /// helper, which reads the sender.
        /// </summary>
        public void OnSetPushOnDesktopAPIResponse(object sender)
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.OnSetPushOnDesktopAPIResponse(sender);
            }
        }

        /// <summary>
        /// Passes folders requested from the web to the sync helper. Nothing is queued while the
        /// helper is null, so the table is lost in that case.
        /// </summary>
        public void AddFolderToSyncFromWeb(string pSyncParameter, DataTable pendingFoldersFromWeb)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.AddFolderToSyncFromWeb(pSyncParameter, pendingFoldersFromWeb);
            }
        }
        /// <summary>
        /// Forwards all four arguments unchanged to the sync helper's update routine.
        /// </summary>
        public void StartUpdate(bool onSuccessConfirmation, bool rooFolderSelected, string pSyncParameter, DataTable pendingFoldersFromWeb)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.StartUpdate(onSuccessConfirmation, rooFolderSelected, pSyncParameter, pendingFoldersFromWeb);
            }
        }

        /// <summary>
        /// Callback for the mark-folder-synced request, handed to the sync helper to process.
        /// </summary>
        public void OnMarkFolderSynchedResponse(object sender)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.OnMarkFolderSynchedResponse(sender);
            }
        }

        /// <summary>
        /// Opens the sync folder through the sync helper. It has no effect before that helper
        /// exists.
        /// </summary>
        public void doOpenFenroDorSyncfolderActivity()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.doOpenFenroDorSyncfolderActivity();
            }

        }

        /// <summary>
        /// Asks the server whether sync setup succeeded for this computer. It sends the machine's
        /// sync unique ID with the action "SyncSetup", and the reply comes back through
        /// OnCallLinkSyncApiSyncSetupResponse.
        /// </summary>
        public void checkedSyncSuccessfullorNot()
        {
            // A new connector is made per call and bound to the current site's URL, so CurrentSite
            // must be set before this runs.
            FenroDorJsonConnector mobjConnector = new FenroDorJsonConnector(this.CurrentSite.URL);
            // The handler is attached before CallLinkSyncApi, so the response event already has a
            // listener when it fires.
            mobjConnector.CallLinkSyncApiSyncSetupResponseEvent
                += new FenroDorJsonConnector.NotifyCallLinkSyncApiSyncSetupResponseEvent(this.OnCallLinkSyncApiSyncSetupResponse);
            mobjConnector.CallLinkSyncApi(SeldaTra.Constants.SYNC_COMPUTER_UNIQUE_ID, "SyncSetup");
        }

        /// <summary>
        /// Receives the SyncSetup reply from the connector and passes it to the sync helper, which
        /// decides what follows.
        /// </summary>
        public void OnCallLinkSyncApiSyncSetupResponse(object sender)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.OnCallLinkSyncApiSyncSetupResponse(sender);
            }
        }

        /// <summary>
        /// Finishes sync setup after a server reply. Only the exact, case-sensitive string
        /// "success" continues; any other text, including an empty string, is shown to the user as
        /// an error message.
        /// </summary>
        public void UpdateUI(String pstrErrorMessage)
        {
            if (pstrErrorMessage == "success")
            {
                // The global status string and the tray icon both switch to the resuming state
                // before any folder work starts.
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Resuming";
                SetNotificationIcon("Sync Resuming");
                this.isDisableSyncCheckBoxSelected = false;
                // The flag is cleared on the line above, so this block runs on every success path.
                if (this.isDisableSyncCheckBoxSelected != true)
                {
                    // The sync folder is created when missing. If creation throws, the sync
                    // helper's folder check runs instead, and its result is not used here.
                    if (!System.IO.Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(Constants.FENRODORSYNCFOLDERPATH);
                        }
                        catch (Exception ex)
                        {
                            CheckAndSetSyncFolderPathIfNotExist();
                        }


                    }

                    try
                    {
                        // Copies the getting-started PDF into the sync folder. A missing target is
                        // copied, and an existing one is overwritten only when the byte lengths
                        // differ. For example, a 120000-byte source over a 118000-byte target is
                        // replaced, while equal lengths leave the target alone even if the
                        // contents differ.
                        if (System.IO.File.Exists(Constants.STR_GETTING_STARTED_FILE_PATH))
                        {
                            string sDest = Constants.FENRODORSYNCFOLDERPATH + @"\" + "Getting started with Sync.pdf";
                            if (!System.IO.File.Exists(sDest))
                            {
                                System.IO.File.Copy(Constants.STR_GETTING_STARTED_FILE_PATH, sDest);
                            }
                            else
                            {
                                FileInfo sourceFile = new FileInfo(Constants.STR_GETTING_STARTED_FILE_PATH);
                                FileInfo dstFile = new FileInfo(sDest);
                                if (sourceFile.Length != dstFile.Length)
                                {
                                    System.IO.File.Copy(Constants.STR_GETTING_STARTED_FILE_PATH, sDest, true);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        // A failed copy is logged as critical. Setup continues, because the guide
                        // is not needed for syncing.
                        Helper.WriteToLogFile("FenroDorSync ex_" + ex.Message, LoggingLevel.Critical, null, true);
                    }
                    // The exclude list lives in the config folder and is created only when absent,
                    // so an existing list is never rewritten. The config folder itself is created
                    // first if needed.
                    string str = Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\" + "sync-exclude.lst";
                    if (!System.IO.File.Exists(str))
                    {
                        if (!System.IO.Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                        {
                            System.IO.Directory.CreateDirectory(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH);
                        }
                        // The new list gets one line: a ']' followed by the readme file name.
                        using (StreamWriter writer = System.IO.File.CreateText(str))
                        {
                            writer.WriteLine("]" + "Sync-Readme.pdf");
                            writer.Flush();
                            writer.Dispose();
                        }
                    }

                    // After the files are in place, the sync folder is opened and the state is
                    // marked configured. This is followed, in this order, by a refresh, the sync
                    // summary, and showing the taskbar icon.
                    Helper.StartProcess(Constants.FENRODORSYNCFOLDERPATH, "", false, false);
                    isFenroDorSyncConfigured = true;
                    refreshAfterSyncOpration(false);
                    OpensyncSummary();
                    SetSyncTaskBarIconVisible(true);
                }
            }
            else
            {
                // The error text from the caller becomes the message body, with the main
                // application window as owner of the dialog.
                ConnectorHelper.ShowMessage(pstrErrorMessage, "Office Chat", "OK", "Error", this.mainApplicationWindowObject);
            }
        }

        /// <summary>
        /// Starts the after-login fetch of pending sync folders through the sync helper. The reply
        /// arrives at onGetPendingSyncFoldersList.
        /// </summary>
        public void FetchPendingSyncFoldersAfterLogin()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.FetchPendingSyncFoldersAfterLogin();
            }
        }

        /// <summary>
        /// Passes the pending-folder reply to the sync helper.
        /// </summary>
        public void onGetPendingSyncFoldersList(object sender)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.onGetPendingSyncFoldersList(sender);
            }
        }

        /// <summary>
        /// Saves the new password after password change
        /// </summary>
        /// <param name="password"></param>
        public void saveNewPassword(string password)
        {
            // Same read-modify-write as the other settings methods: only the password argument is
            // replaced, and every other stored field is copied back with the current cookie and
            // session ID.
            AccountConfiguration objAccountConfiguration = new AccountConfiguration(false);
            AccountDocument oldAccountDoc = objAccountConfiguration.GetDocumentDetails();

            if (oldAccountDoc != null)
            {

                objAccountConfiguration.Add(oldAccountDoc.pstrName, oldAccountDoc.pstrURL,
                   oldAccountDoc.pstrUserID, password, oldAccountDoc.pstrDomain,
                   oldAccountDoc.pstrAuthenticationKey, oldAccountDoc.pintRank, oldAccountDoc.pblnStatus,
                   oldAccountDoc.pblnisAD, oldAccountDoc.pblnIsInviteSetting, oldAccountDoc.pblnemployeeInvitFlag,
                   oldAccountDoc.pblnemployeeModeratorFlag, Constants.COOKIE, oldAccountDoc.pblnisFenroDorite,
                   oldAccountDoc.puserPhoto, oldAccountDoc.pUserName, oldAccountDoc.pUserPrimaryID,
                   Constants.SESSION_ID, oldAccountDoc.ppushURL, oldAccountDoc.EmailID,
                   oldAccountDoc.userType, oldAccountDoc.domain_email_name, oldAccountDoc.domain_plan, oldAccountDoc.domainenable_sync,
                   oldAccountDoc.has_default_photo, oldAccountDoc.userenable_sync, oldAccountDoc.psecondaryPushUrl,
                   oldAccountDoc.lastSuccessPushURL, oldAccountDoc.ISPremiumAccount, oldAccountDoc.pstrUsersDomainURLS,
                   oldAccountDoc.domain_setting_delete_chat, oldAccountDoc.domain_setting_delete_team,
                   oldAccountDoc.domain_enable_messages, oldAccountDoc.domain_enable_poll,
                   oldAccountDoc.domain_enable_question, oldAccountDoc.enable_status_update,
                   oldAccountDoc.profile_label_singular, oldAccountDoc.profile_label_plural,
                   oldAccountDoc.msg_settings, oldAccountDoc.huddle_enabled, oldAccountDoc.storage_location,
                   oldAccountDoc.user_logged_into_box, oldAccountDoc.user_date_format, oldAccountDoc.user_time_format,
                   oldAccountDoc.DomainStarttrial,
                   oldAccountDoc.DomainEndtrial);
            }

            // CurrentSite is rebuilt even when no document was stored, in which case GetSite
            // receives null.
            CurrentSite = this.GetSite(oldAccountDoc);

            // The login control's inner control receives the new password only when it exists, so
            // a later login can use it.
            if (loginUserControl.oC_UC_Login != null)
            {
                loginUserControl.oC_UC_Login.SetNewPassword(password);
            }

        }

        /// <summary>
        /// Starts a repeating 10-second timer that ends the sync process. A second call while a
        /// timer exists does nothing, so at most one timer is active.
        /// </summary>
        public void StartKillFenroDorSyncJob()
        {
            try
            {
                if (mobjKillFenroDorSyncTimer == null)
                {
                    mobjKillFenroDorSyncTimer = new System.Timers.Timer();
                    // The handler is attached before Start, so the first tick already has a
                    // listener. System.Timers.Timer raises Elapsed on a thread-pool thread, not
                    // the UI thread.
                    mobjKillFenroDorSyncTimer.Elapsed += mobjKillFenroDorSyncTimer_Tick;
                    mobjKillFenroDorSyncTimer.Interval = 10000;
                    mobjKillFenroDorSyncTimer.Start();
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartKillFenroDorSyncJob ex_" + ex.Message, LoggingLevel.Critical, null, true);
            }
        }

        /// <summary>
        /// Stops and drops the timer, then empties the shared sync event list. It is called both
        /// from outside and from the tick handler.
        /// </summary>
        public void StopKillFenroDorSyncsJob()
        {
            if (mobjKillFenroDorSyncTimer != null)
            {
                mobjKillFenroDorSyncTimer.Enabled = false;
                mobjKillFenroDorSyncTimer.Stop();
            }

            // Clearing the field lets a later StartKillFenroDorSyncJob create a fresh timer.
            mobjKillFenroDorSyncTimer = null;

            try
            {
                // The list is locked on itself, so threads that lock the same object do not see it
                // mid-clear. Any exception here is swallowed.
                lock (Constants.FenroDorSync_Events)
                {
                    Constants.FenroDorSync_Events.Clear();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// On each tick, finds processes with the sync process name and ends them one by one.
        /// Because finally always calls StopKillFenroDorSyncsJob, the job runs for at most one
        /// tick.
        /// </summary>
        private void mobjKillFenroDorSyncTimer_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // GetProcessesByName returns an empty array when none are running; the loop then
                // does nothing and the job still stops.
                System.Diagnostics.Process[] processList = System.Diagnostics.Process.GetProcessesByName("FenroDorSync");

                foreach (System.Diagnostics.Process process in processList)
                {
                    if (process.ProcessName == "FenroDorSync")
                    {
                        //Kill the process
                        Thread.Sleep(3000);
                        // The 3-second wait is taken before each kill and blocks the pool thread.
                        // With two matching processes, the tick therefore lasts at least six
                        // seconds.
                        process.Kill();
                        Helper.WriteToLogFile("Sent quit to Kill FenroDorSync.exe - mobjKillFenroDorSyncTimer_Tick", LoggingLevel.Informational, null, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the job is stopped here and again in finally. The second call
                // finds the timer already null and only clears the event list again.
                StopKillFenroDorSyncsJob();
            }
            finally
            {
                StopKillFenroDorSyncsJob();
            }
        }

        /// <summary>
        /// Requests the hash-tag list for mention suggestions, and onGetHashTagList receives the
        /// reply.
        /// </summary>
        public void FetchHashTagList()
        {
            try
            {
                string SiteUrl = String.Empty;
                // The URL comes from CurrentSite when it is set, and otherwise from
                // Constants.CURRENT_URL. When neither is available, no request is sent.
                if (this.CurrentSite != null)
                {
                    SiteUrl = this.CurrentSite.URL;
                }
                else if (!string.IsNullOrEmpty(Constants.CURRENT_URL))
                {
                    SiteUrl = Constants.CURRENT_URL;
                }

                if (!string.IsNullOrEmpty(SiteUrl))
                {
                    FenroDorJsonConnector mobjConnector = null;
                    mobjConnector = new FenroDorJsonConnector(SiteUrl);
                    // A new connector is made per request, with the handler attached before
                    // GetHashTagList so the reply is not missed.
                    mobjConnector.HashTagResponseEvent +=
                        new FenroDorJsonConnector.NotifyHashTagResponseEvent(this.onGetHashTagList);
                    mobjConnector.GetHashTagList();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FetchPendingSyncFoldersAfterLogin Ex_" + ex.Message.ToString(), LoggingLevel.Critical, null, true);
            }
        }
        /// <summary>
        /// Handles the hash-tag reply on the UI thread. It parses the JSON response into a DataSet
        /// and stores its "tags" table in MentionTags.
        /// </summary>
        public void onGetHashTagList(object sender)
        {
            this.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                try
                {
                    SoldaFen objsoldaFen = (SoldaFen)sender;
                    objsoldaFen.mobjConnector.PendingSyncFoldersResponseEvent -=
                        new FenroDorJsonConnector.NotifyPendingSyncFoldersResponseEvent(this.onGetPendingSyncFoldersList);

                    string credentialsResponse = objsoldaFen.requestData.strResponse;
                    DataSet objDataSet = objsoldaFen.mobjConnector.GetDataSetFromJSON(credentialsResponse);
                    bool containsDataSet = objDataSet.Tables.Contains("tags");
                    // A reply without a "tags" table leaves MentionTags unchanged, so earlier tags
                    // stay in use.
                    if (containsDataSet)
                    {
                        MentionTags = objDataSet.Tables["tags"];
                    }
                    // The response object is released only after the table has been taken. An
                    // exception earlier in the block skips this step, and the error is logged
                    // instead.
                    objsoldaFen.nullifySoldaFenDataObject(objsoldaFen);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("onGetPendingSyncFoldersList Ex2_" + ex.Message.ToString(), LoggingLevel.Critical, null, true);

                    //Error handled
                }
            }));
        }

        public void StopSyncOnRequest()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.StopSyncOnRequest();
            }

        }
        /// <summary>
        /// Adds one to the unread count shown in the inbox header. It runs on the UI thread because
        /// it reads and writes a control's text.
        /// </summary>
        internal void SetInboxHeaderIncreaseCount()
        {
            this.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                try
                {
                    int unreadMessagesCount = 0;
                    // An empty header counts as 0, so "" becomes "1" and "4" becomes "5". Text
                    // that is not a number throws in Convert.ToInt32; the catch logs it and the
                    // count stays unchanged.
                    if (headertabUserControl.UnreadMessagesCount.Text != string.Empty)
                    {
                        unreadMessagesCount = Convert.ToInt32(headertabUserControl.UnreadMessagesCount.Text);
                    }
                    unreadMessagesCount++;
                    SetInboxHeaderUnreadMessagesCount(unreadMessagesCount + "");
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("SetInboxHeaderIncreaseCount Ex3_" + ex.Message.ToString(), LoggingLevel.Critical, null, true);
                }
            }));
        }
        /// <summary>
        /// Stores the private and team chat settings from the first row of a server table, and
        /// separately passes the invitation-privacy value to the header.
        /// </summary>
        public void SetMessageSettings(DataTable ms_response)
        {
            try
            {
                string privateChatSetting = string.Empty;

                string teamChatSetting = string.Empty;
                // Both chat columns must be present. If either is missing, the stored document is
                // not touched, but invitation privacy below is still handled.
                if (ms_response.Columns.Contains("private_chat_setting") && ms_response.Columns.Contains("team_chat_setting"))
                {
                    privateChatSetting = ms_response.Rows[0]["private_chat_setting"].ToString();

                    teamChatSetting = ms_response.Rows[0]["team_chat_setting"].ToString();

                    AccountConfiguration objAccountConfiguration = new AccountConfiguration(false);
                    AccountDocument oldAccountDoc = objAccountConfiguration.GetDocumentDetails();
                    // The two chat settings go into the argument positions that the other rewrites
                    // fill from domain_setting_delete_chat and domain_setting_delete_team. A
                    // missing document or an empty table throws, and the catch logs it with
                    // nothing saved.
                    objAccountConfiguration.Add(oldAccountDoc.pstrName, oldAccountDoc.pstrURL,
                        oldAccountDoc.pstrUserID, oldAccountDoc.pstrPassword, oldAccountDoc.pstrDomain,
                        oldAccountDoc.pstrAuthenticationKey, oldAccountDoc.pintRank, oldAccountDoc.pblnStatus,
                        oldAccountDoc.pblnisAD, oldAccountDoc.pblnIsInviteSetting, oldAccountDoc.pblnemployeeInvitFlag,
                        oldAccountDoc.pblnemployeeModeratorFlag, Constants.COOKIE, oldAccountDoc.pblnisFenroDorite,
                        oldAccountDoc.puserPhoto, oldAccountDoc.pUserName, oldAccountDoc.pUserPrimaryID,
                        Constants.SESSION_ID, oldAccountDoc.ppushURL, oldAccountDoc.EmailID,
                        oldAccountDoc.userType, oldAccountDoc.domain_email_name, oldAccountDoc.domain_plan, oldAccountDoc.domainenable_sync,
                        oldAccountDoc.has_default_photo, oldAccountDoc.userenable_sync, oldAccountDoc.psecondaryPushUrl,
                        oldAccountDoc.lastSuccessPushURL, oldAccountDoc.ISPremiumAccount, oldAccountDoc.pstrUsersDomainURLS,
                        privateChatSetting, teamChatSetting,
                        oldAccountDoc.domain_enable_messages, oldAccountDoc.domain_enable_poll,
                        oldAccountDoc.domain_enable_question, oldAccountDoc.enable_status_update,
                        oldAccountDoc.profile_label_singular, oldAccountDoc.profile_label_plural,
                        oldAccountDoc.msg_settings, oldAccountDoc.huddle_enabled, oldAccountDoc.storage_location,
                        oldAccountDoc.user_logged_into_box, oldAccountDoc.user_date_format, oldAccountDoc.user_time_format,
                        oldAccountDoc.DomainStarttrial,
                        oldAccountDoc.DomainEndtrial);

                    CurrentSite = this.GetSite(oldAccountDoc);
                }

                // Handled independently of the chat columns, and only while the header control
                // exists.
                if (ms_response.Columns.Contains("invitation_privacy"))
                {
                    if (headertabUserControl != null)
                    {
                        headertabUserControl.UpdateInvitePricacy(ms_response.Rows[0]["invitation_privacy"].ToString());
                    }
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetMessageSettings Ex_" + ex.Message.ToString(), LoggingLevel.Critical, null, true);

            }
        }

        /// <summary>
        /// Plays the sound set for the notification <paramref name="type"/>, restarting it if it is already playing.
        /// </summary>
        /// <param name="type"></param>
        /// 
        public void TogglePlayback(String type)
        {
            // Each type has its own setting where 0 selects the shared default player. For
            // example, soundTeamChat of 0 plays m_AudioPlayerDefault for "groupchat".
            AudioPlayer currentsound = null;

            // The type checks are case-sensitive, so "feed" or "reminder" fall through to the
            // presence branch below.
            if (type == "chat")
            {
                if (DocUserConfig.document.soundPrivateChat == 0)
                {
                    currentsound = mainApplicationWindowObject.m_AudioPlayerDefault;
                }
                else
                {
                    currentsound = mainApplicationWindowObject.m_AudioPlayerPrivateChat;
                }
            }
            else if (type == "groupchat")
            {
                if (DocUserConfig.document.soundTeamChat == 0)
                {
                    currentsound = mainApplicationWindowObject.m_AudioPlayerDefault;
                }
                else
                {
                    currentsound = mainApplicationWindowObject.m_AudioPlayerTeamChat;
                }
            }
            else if (type == "Feed")
            {
                if (DocUserConfig.document.soundFeedNotification == 0)
                {
                    currentsound = mainApplicationWindowObject.m_AudioPlayerDefault;
                }
                else
                {
                    currentsound = mainApplicationWindowObject.m_AudioPlayerFeedNotification;
                }
            }
            else if (type == "Reminder")
            {
                if (DocUserConfig.document.Reminder_Sound == 0)
                {
                    currentsound = mainApplicationWindowObject.m_AudioPlayerDefault;
                }
                else
                {
                    currentsound = mainApplicationWindowObject.m_AudioPlayerReminder;
                }
            }
            else
            {
                // Any type not matched above, including null, uses the presence notification
                // setting and player.
                if (DocUserConfig.document.soundPresenceNotification == 0)
                {
                    currentsound = mainApplicationWindowObject.m_AudioPlayerDefault;
                }
                else
                {
                    currentsound = mainApplicationWindowObject.m_AudioPlayerPresenceNotification;
                }
            }
            // A player that is already playing is stopped and then started again, so the sound
            // restarts from the beginning.
            if (currentsound.IsPlaying)
            {
                currentsound.Stop();
                currentsound.Play();

            }
            else
            {
                currentsound.Play();

            }

        }



        /// <summary>
        /// Each sound-file setter below forwards to the notification icon helper, and does nothing
        /// before that helper exists.
        /// </summary>
        public void setPrivateChatSoundFiles()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.setPrivateChatSoundFiles();
            }

        }
        public void setTeamChatSoundFiles()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.setTeamChatSoundFiles();
            }

        }
        public void setFeedNotificationSoundFiles()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.setFeedNotificationSoundFiles();
            }

        }

        public void setPresenceNotificationSoundFiles()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.setPresenceNotificationSoundFiles();
            }

        }


        public void setReminderNotificationSoundFiles()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.setReminderNotificationSoundFiles();
            }

        }

        /// <summary>
        /// Passes the user, status text, name and image to the notification icon helper for a
        /// presence popup. The call is dropped while the helper is null.
        /// </summary>
        public void ShowPresenceNotifyIcon(string puserID, string pstatusText, string pstruserName, string pstruserImage)
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.ShowPresenceNotifyIcon(puserID, pstatusText, pstruserName, pstruserImage);
            }


        }

        public void saveLastSuccessFullPort(int lastSuccessfulPort)
        {
            // Same read-modify-write as the other settings methods.
            AccountConfiguration objAccountConfiguration = new AccountConfiguration(false);
            AccountDocument oldAccountDoc = objAccountConfiguration.GetDocumentDetails();

            if (oldAccountDoc != null)
            {

                // lastSuccessfulPort is passed in the argument position that the other rewrites
                // fill with lastSuccessPushURL. All other fields are copied back with the current
                // cookie and session ID.
                objAccountConfiguration.Add(oldAccountDoc.pstrName, oldAccountDoc.pstrURL,
                       oldAccountDoc.pstrUserID, oldAccountDoc.pstrPassword, oldAccountDoc.pstrDomain,
                       oldAccountDoc.pstrAuthenticationKey, oldAccountDoc.pintRank, oldAccountDoc.pblnStatus,
                       oldAccountDoc.pblnisAD, oldAccountDoc.pblnIsInviteSetting, oldAccountDoc.pblnemployeeInvitFlag,
                       oldAccountDoc.pblnemployeeModeratorFlag, Constants.COOKIE, oldAccountDoc.pblnisFenroDorite,
                       oldAccountDoc.puserPhoto, oldAccountDoc.pUserName, oldAccountDoc.pUserPrimaryID,
                       Constants.SESSION_ID, oldAccountDoc.ppushURL, oldAccountDoc.EmailID,
                       oldAccountDoc.userType, oldAccountDoc.domain_email_name, oldAccountDoc.domain_plan, oldAccountDoc.domainenable_sync,
                       oldAccountDoc.has_default_photo, oldAccountDoc.userenable_sync, oldAccountDoc.psecondaryPushUrl,
                       lastSuccessfulPort, oldAccountDoc.ISPremiumAccount, oldAccountDoc.pstrUsersDomainURLS, oldAccountDoc.domain_setting_delete_chat, oldAccountDoc.domain_setting_delete_team,
                   oldAccountDoc.domain_enable_messages, oldAccountDoc.domain_enable_poll,
                   oldAccountDoc.domain_enable_question, oldAccountDoc.enable_status_update, oldAccountDoc.profile_label_singular, oldAccountDoc.profile_label_plural,
                   oldAccountDoc.msg_settings, oldAccountDoc.huddle_enabled, oldAccountDoc.storage_location, oldAccountDoc.user_logged_into_box,
                   oldAccountDoc.user_date_format, oldAccountDoc.user_time_format, oldAccountDoc.DomainStarttrial,
                       oldAccountDoc.DomainEndtrial);
            }
            CurrentSite = this.GetSite(oldAccountDoc);
        }

        /// <summary>
        /// Checks a server reply for a suspended or deactivated account and shows the
        /// suspended-account screen if one applies. It returns false on every path, including after
        /// the screen has been shown.
        /// </summary>
        public bool checkDomainSuspendedOrUserDeActivated(DataSet pDataSetObj)
        {
            try
            {
                // The reply must contain both an "ms_errors" and an "error" table; otherwise
                // nothing is checked.
                if (pDataSetObj.Tables.Contains("ms_errors") && (pDataSetObj.Tables.Contains("error")))
                {
                    DataTable dt = pDataSetObj.Tables["error"];
                    DataTable ms_response = pDataSetObj.Tables["ms_errors"];

                    if (dt.Columns.Contains("error_code"))
                    {
                        string eroocode = pDataSetObj.Tables["error"].Rows[0]["error_code"].ToString();
                        // Suspension needs the trimmed code to equal the suspended constant
                        // exactly. Deactivation only needs the code to contain the deactivated
                        // constant, so a longer code that includes it also matches.
                        if (eroocode.Trim() == Constants.ACCOUNT_SUSPENDED_MESSAGE.Trim() || eroocode.Contains(Constants.ACCOUNT_DEACTIVATED_MESSAGE))
                        {
                            if (eroocode.Trim() == Constants.ACCOUNT_SUSPENDED_MESSAGE.Trim())
                            {
                                // On suspension, the global flag is set and the upgrade URL is
                                // stored when the "ms_errors" table has that column. A deactivated
                                // account clears the flag.
                                Constants.ISACCOUNTSUSPENT = true;
                                if (pDataSetObj.Tables["ms_errors"].Columns.Contains("upgrade_url"))
                                {
                                    Constants.ACCOUNTUPGRADEURL = pDataSetObj.Tables["ms_errors"].Rows[0]["upgrade_url"].ToString();
                                }
                            }

                            else
                            {
                                Constants.ISACCOUNTSUSPENT = false;

                            }

                            // Invoke runs the lambda synchronously on the UI thread, and
                            // ShowDialog blocks until the screen closes, so the calling thread
                            // waits that long. A screen that has already been created is not shown
                            // again.
                            Dispatcher.Invoke(() =>
                            {


                                if (suspendedAccountScreen == null)
                                {
                                    suspendedAccountScreen = new SuspendedAccountScreen(this);
                                    suspendedAccountScreen.ShowDialog();
                                }
                            });

                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as an empty error table, are logged with the stack trace, and
                // the method falls through to return false.
                Helper.WriteToLogFile("checkDomainSuspendedOrUserDeActivated  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Critical, null, false);
            }

            return false;
        }
        /// <summary>
        /// Returns the first error row's message when both error tables exist, and an empty string
        /// otherwise. A missing "message" column or an empty table throws to the caller, because
        /// nothing is caught here.
        /// </summary>
        public string getErrorMessageString(DataSet pDataSetObj)
        {
            string strErrorMessage = string.Empty;
            if ((pDataSetObj.Tables.Contains("ms_errors")) && (pDataSetObj.Tables.Contains("error")))
            {
                strErrorMessage = pDataSetObj.Tables["error"].Rows[0]["message"].ToString();
            }
            return strErrorMessage;
        }


        /// <summary>
        /// Records the feed ID as dismissed, then saves the whole dictionary. A repeated ID is not
        /// added twice, but the file is still rewritten.
        /// </summary>
        public void saveAndHideSpeicalEvent(UcNotificationFeedControl ucNotificationFeedControl)
        {

            if (!mstrSpeicalEventDateDictionary.ContainsKey(ucNotificationFeedControl.FeedId))
            {

                mstrSpeicalEventDateDictionary.Add(ucNotificationFeedControl.FeedId, true);
            }
            saveSpeicalEventDateDictionary();

        }




        /// <summary> 
        /// Save Special event date file.
        /// </summary>
        public void saveSpeicalEventDateDictionary()
        {
            // The true argument to SharpSerializer chooses binary serialization. The file path
            // comes from Helper.GetSpeicalEventDateFile with false, and a failed write is only
            // logged.
            try
            {
                SharpSerializer objSharpSerializer = new SharpSerializer(true);
                string fileName = Helper.GetSpeicalEventDateFile(false);


                objSharpSerializer.Serialize(mstrSpeicalEventDateDictionary, fileName);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("savemSiteDictionary = " + ex.Message + ex.Message, LoggingLevel.Critical, null, false);
            }
        }

        /// <summary>
        /// Load Special event date file
        /// </summary>
        public void loadSpeicalEventDateDictionary()
        {
            // Replaces the in-memory dictionary only when the file exists. Without a file, the
            // current dictionary, usually empty, is kept.
            try
            {
                SharpSerializer objSharpSerializer1 = new SharpSerializer(true);
                string FileName = Helper.GetSpeicalEventDateFile(false);


                if (File.Exists(FileName))
                {


                    mstrSpeicalEventDateDictionary = (Dictionary<string, bool>)objSharpSerializer1.Deserialize(FileName);

                }
            }
            catch (Exception ex)
            {
                //deleting the special event file if it gets corrupted
                Helper.GetSpeicalEventDateFile(true);
                // After a failed read, the in-memory dictionary is emptied, so every special event
                // counts as not yet dismissed.
                mstrSpeicalEventDateDictionary.Clear();
                Helper.WriteToLogFile("loadSpeicalEventDateDictionary  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Critical, null, false);

            }
        }

        private void gridNetworkUnavailable_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Clicking the image hides the upgrade message. Hidden, unlike Collapsed, keeps the grid's
        /// layout space.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                gridUpgradeMessage.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Image_MouseLeftButtonUp = " + ex.Message + ex.Message, LoggingLevel.Critical, null, false);
            }
        }

        /// <summary>
        /// Runs only after a silent upgrade, when UpgratedFrom is set and SilentUpgrade is true. If
        /// the recorded version is older than the version constant in the code, it logs the upgrade
        /// and resets the flags so the check does not fire again.
        /// </summary>
        private void ShowUpdateMessgae()
        {

            try
            {
                if (DocUserConfig.document != null)
                {
                    if (DocUserConfig.document.UpgratedFrom != null && DocUserConfig.document.SilentUpgrade == true)
                    {

                        // The string is parsed as a Version and compared part by part. For
                        // example, "2.9.1" is older than "2.9.5", so the block runs; an equal
                        // version leaves SilentUpgrade true. A malformed string throws, and the
                        // catch logs it.
                        Version currentInstalledVersion = new Version(DocUserConfig.document.UpgratedFrom);
                        Version currentPackageVersion = new Version("2.9.5");


                        if (currentPackageVersion > currentInstalledVersion)
                        {

                            // The upgrade event is logged only when Constants.loggedInState equals
                            // 1. The flags are reset and saved in either case.
                            if (Constants.loggedInState == 1)
                            {
                                Helper.WriteToLogFile("ShowUpdateMessgae= Upgraded", LoggingLevel.Critical, null, false);
                                GoogleAnalyticsLogger.LogEvent("Silent Upgrade", "Upgraded", null, null , false);
                            }
                            DocUserConfig.document.SilentUpgrade = false;
                            DocUserConfig.document.UpgratedFrom = "2.9.5";
                            DocUserConfig.SaveUserDocumentConfig();
                        }

                    }


                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowUpdateMessgae = " + ex.Message + ex.Message, LoggingLevel.Critical, null, false);
            }

        }


        /// <summary>
        /// Reloads messages in the chat tab that is currently selected. Nothing happens if no tab
        /// is selected or the tab's content is not a ChatScreen.
        /// </summary>
        public void RefreshCurrentTabChatScreen()
        {
            if (tabchatscreen != null && tabchatscreen.ChatTabControl.SelectedItem != null)
            {
                TabItem items = tabchatscreen.ChatTabControl.SelectedItem as TabItem;
                if (items != null)
                {
                    ChatScreen chatscreen = items.Content as ChatScreen;
                    if (chatscreen != null)
                    {


                        // sendFailMessage is set before the refresh so that RefreshChatMessages
                        // runs with it already true.
                        chatscreen.sendFailMessage = true;
                        chatscreen.RefreshChatMessages();
                    }


                }

            }
        }

        /// <summary>
        /// Renames the local sync folder to an archived name instead of deleting it, so its files
        /// stay on disk.
        /// </summary>
        public void ArchiveFenroDorLocalSyncFolder()
        {
            if (Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
            {
                try
                {
                    // Explorer windows showing the folder are closed before the move. The lookup
                    // path has no trailing backslash and uses forward slashes.
                    Helper.closerExplorerWindows(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(new char[] { '\\' }).Replace('\\', '/'));
                    DateTime createdTime = DateTime.Now;
                    // The new name is the folder path without its trailing backslash, plus
                    // "_Archived_" and the current time in d/M/yyyy HH:mm:ss. The ':' and '/'
                    // characters are replaced by '_', so a time of 14:07:09 appears as 14_07_09.
                    string DirectoryPath = Constants.FENRODORSYNCFOLDERPATH.TrimEnd(new char[] { '\\' }) + "_Archived_" + createdTime.ToString("d/M/yyyy HH:mm:ss").Replace(':', '_').Replace('/', '_');

                    // Directory.Move throws if the target already exists or the folder is in use.
                    // The catch logs it and leaves the folder where it was.
                    System.IO.Directory.Move(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(new char[] { '\\' }), DirectoryPath);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("MainFrameSync.cs ArchiveFenroDorLocalSyncFolder = " + ex.Message, LoggingLevel.Critical, null, false);
                }
            }
        }



        /// <summary>
        /// Opens a shared document for editing from an app argument split on '&amp;'. Segments 1 to
        /// 4 are read by position, and segment 0 is ignored, so fewer than five segments throws
        /// here.
        /// </summary>
        internal void DownloadAndOpenOfficeDocument(string pstrAppArgument)
        {
            string[] splittedarrgument = pstrAppArgument.Split('&');
            // Each field has its prefix removed. Name, short URL and user ID are then
            // URL-unescaped (for example "a%20b.docx" becomes "a b.docx"), while the file ID is
            // used as it is.
            string DocumentId = splittedarrgument[1].ToString().Replace("fileid=", string.Empty);
            string DocumentName = Uri.UnescapeDataString(splittedarrgument[2].ToString().Replace("name=", string.Empty));
            string ISShortUrl = Uri.UnescapeDataString(splittedarrgument[3].ToString().Replace("short_url=", string.Empty));
            string userid = Uri.UnescapeDataString(splittedarrgument[4].ToString().Replace("userid=", string.Empty));

            // The user ID must be non-empty and match the current user's primary ID exactly,
            // case-sensitively. Otherwise the message is shown and nothing is downloaded.
            if (string.IsNullOrEmpty(userid) || !string.Equals(this.CurrentSite.UserPrimaryID, userid, StringComparison.Ordinal))
            {
                ConnectorHelper.ShowMessage("You are not authorized to edit this file. Please re login with correct credentials.", "Office Chat - Edit using FenroDor Office Plugin", "OK", "Error", this.mainApplicationWindowObject);
                return;
            }
            // new Uri throws on a malformed short URL. Nothing here catches that, so the exception
            // reaches the caller.
            Uri myUri = new Uri(ISShortUrl);
            string host = myUri.Host;//=www.contoso.com


            Uri siteUri;
            // The short URL's host must equal the current site's host, ignoring case. A site URL
            // that is not absolute also fails this check.
            if (!Uri.TryCreate(this.CurrentSite.URL, UriKind.Absolute, out siteUri) || !string.Equals(siteUri.Host, host, StringComparison.OrdinalIgnoreCase))
            {
                ConnectorHelper.ShowMessage("You are not authorized to edit this file. Please re login with correct credentials.", "Office Chat - Edit using FenroDor Office Plugin", "OK", "Error", this.mainApplicationWindowObject);

                return;
            }
            // When the plugin setting is off, the user is told so and the preferences window opens
            // on the Office tab.
            if (!DocUserConfig.document.isEnableOfficeplugin)
            {

                ConnectorHelper.ShowMessage("FenroDor Office Plugin is not enabled. Please enable it from \"Outlook & Office\" tab of Preferences screen and try editing file  again.", "Office Chat - Edit using FenroDor Office Plugin", "OK", "Error", this.mainApplicationWindowObject);

                headertabUserControl.OpenPrefrenceWindow("SettingOfficeTab");
                return;



            }
            // The download window receives the ID, name and short URL and is shown modally and
            // topmost, so this call returns only after it closes.
            OfficeDocumentDownload officeDocumentDownload = new OfficeDocumentDownload(this);

            officeDocumentDownload.setDocumentDetails(DocumentId, DocumentName, ISShortUrl);
            officeDocumentDownload.Topmost = true;
            officeDocumentDownload.ShowDialog();



        }

        /// <summary>
        /// Passes reminder data to the reminder helper. Any exception, including a null helper, is
        /// logged and not rethrown.
        /// </summary>
        internal void ShowReminder(DataSet ds)
        {
            try
            {

                this.reminderHelper.ShowReminder(ds);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler.ShowReminder():- " + ex.Message.ToString(), LoggingLevel.Critical, null, true);

            }
        }




    }
}
