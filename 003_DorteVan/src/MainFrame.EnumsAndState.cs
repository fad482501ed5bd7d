/*
 * Small MainFrame members that forward to helper objects, move UI changes onto the dispatcher and
 * save state to disk. The sync, inbox and network-logo wrappers check their helper for null and
 * otherwise pass the call on. Methods that can be reached from other threads post their work
 * through Dispatcher.Invoke or BeginInvoke before touching controls. Server actions run later on a
 * DispatcherTimer and file uploads on a BackgroundWorker. The two static Save methods write the
 * chat history and image caches to their files and only log failures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DorteVan.Data;
using Polenter.Serialization;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// MainFrame members its callers use that no other part of the class holds.
    /// </summary>
    public partial class MainFrame : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Members carry explicit, gapped values, so any stored or compared int must use exactly
        /// these numbers; renumbering a member changes what existing values mean.
        /// </summary>
        public enum ChatPresenceType { SameGroupColleagueHeader = 7, SameDomain = 8, OtherDomain = 10, GoogleConnect = 11, LinkedinConnect = 12 }
        public enum CollegueListType { GoogleEmailAddress = 10, GoogleConnect = 11, LinkedinConnect = 12 }
        public enum CollegueStatusID { Unavailable = 5 }
        public enum Selectedtab { Update = 0, Chat = 2, Inbox = 3 }

        /// <summary>
        /// Raised by OnPropertyChanged with the property name, for bindings to this control.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // Lets one MainFrameSync.StartFenroDorSync run at a time.
        public static readonly object StartFenroDorSyncLock = new object();
        public bool SyncTrayIconVisibility;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public DataTable AddNewColumn(DataTable pdtDatatable, string clmName)
        {
            // Forwards to AddColumnsToDT, which takes the column name first and the table second.
            return AddColumnsToDT(clmName, pdtDatatable);
        }

        public void OpensyncSummary()
        {
            // This and the other forwarding wrappers below do nothing when their helper has not
            // been created, so they can run before setup ends.
            if (mainFrameSync != null)
            {
                mainFrameSync.OpensyncSummary();
            }
        }

        public bool checkAllSyncCondition(Window windowObject)
        {
            // False without a sync helper; otherwise the helper's own check on the given window
            // decides.
            return mainFrameSync != null && mainFrameSync.CheckAllSyncCondition(windowObject);
        }

        public void SilentRefreshChatInbox()
        {
            if (InboxControl != null)
            {
                InboxControl.SilentRefreshChatInbox();
            }
        }

        public void setOfflineLogo()
        {
            if (mainframe_NetworkChange != null)
            {
                mainframe_NetworkChange.setOfflineLogo();
            }
        }

        public void SetOnlineLogo()
        {
            if (mainframe_NetworkChange != null)
            {
                mainframe_NetworkChange.SetOnlineLogo();
            }
        }

        private void setPremiumAccountFeaturesOnDomainPlanChange()
        {
            SetPremiumFeatureMenu();
        }

        /// <summary>
        /// An empty count hides the inbox tab badge.
        /// </summary>
        public void SetInboxHeaderUnreadMessagesCount(string unreadMessagesCount)
        {
            // Invoke blocks the calling thread until the UI thread has updated the badge, so it
            // can be called from a worker thread.
            Dispatcher.Invoke(() =>
            {
                headertabUserControl.UnreadMessagesCount.Text = unreadMessagesCount;
                // Null and empty both collapse the badge; any other text, even "0", shows it.
                headertabUserControl.UnreadMessagesCountBorder.Visibility = string.IsNullOrEmpty(unreadMessagesCount) ? Visibility.Collapsed : Visibility.Visible;
            });
        }

        /// <summary>
        /// Filter 0 lists all feeds, 1 the unread ones; the header menu shows the choice and, when
        /// asked, the list is fetched again from its first page.
        /// </summary>
        public void setNotificationFilterOption(int filterOption, bool refreshList)
        {
            try
            {
                // Any value other than 0 or 1 is stored but leaves both menu items unchecked.
                NotificationControl.selectedFilter = filterOption;
                notificationheaderControl.mnuAllFeeds.IsChecked = filterOption == 0;
                notificationheaderControl.mnuUnread.IsChecked = filterOption == 1;
                if (refreshList)
                {
                    NotificationControl.ResetPage();
                    NotificationControl.ShowMangoNotificationFeedTab(string.Empty, 0, NotificationControl.lastFeed_updated_at);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setNotificationFilterOption Ex_::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Seconds to wait before the next connection retry: 10 while the last activity (by
        /// default the last sign-in or resume) is under five minutes old, 30 under an hour, else 60.
        /// </summary>
        public int getNetworkTimerBasedOnLastMessageActivityTime(DateTime? lastMessageActivityTime)
        {
            // A missing time falls back to the last sign-in request; a time in the future gives a
            // negative span and so the 10-second wait.
            TimeSpan idle = DateTime.Now - (lastMessageActivityTime ?? Constants.LAST_LOGIN_REQUEST_TIME);
            if (idle.TotalMinutes < 5)
            {
                return 10;
            }
            // For example, 3 minutes idle gives 10, 20 minutes gives 30, and 2 hours gives 60.
            return idle.TotalHours < 1 ? 30 : 60;
        }

        /// <summary>
        /// The shown profile of that user is fetched again, so it shows the new presence.
        /// </summary>
        public void setPresenceInProfileScreen(string strUserID, string strPresenceID, string strStatusText, string strCustomStatus, string strActiveAt)
        {
            // BeginInvoke queues the refresh on the UI thread and returns at once, so the presence
            // handler is not held up.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Hidden profile windows, or one showing another user, are left as they are.
                    if (OtherUserProfileWindow != null && OtherUserProfileWindow.IsVisible && OtherUserProfileWindow._userid == strUserID)
                    {
                        OtherUserProfileWindow.ShowProfile(false, strUserID, false, false, "");
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("setPresenceInProfileScreen Ex_::" + ex.Message, LoggingLevel.Error, null, true);
                }
            }));
        }

        /// <summary>
        /// Shows the server's suspended or deactivated message in the message strip.
        /// </summary>
        public void showDeactiveORSuspendedGrid(DataSet pDataSetObj)
        {
            // Uses the same message strip and hide timer as processServerAction.
            txtMessage.Text = getErrorMessageString(pDataSetObj);
            gridMessage.Visibility = Visibility.Visible;
            MessageGridHideTimer.Start();
        }

        /// <summary>
        /// A server action pushed on the socket: its message is shown at once, and its action
        /// ("logout", "upgrade" or "reconnect") runs after interval seconds on the relogin timer.
        /// </summary>
        public void processServerAction(string type, string action, string interval, string message)
        {
            // Posted to the UI thread, which owns the timer and the strip; errors in the setup are
            // logged here rather than lost.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Helper.WriteToLogFile("processServerAction type=" + type + " action=" + action + " interval=" + interval, LoggingLevel.Info);
                    if (message != string.Empty)
                    {
                        txtMessage.Text = message;
                        gridMessage.Visibility = Visibility.Visible;
                        MessageGridHideTimer.Start();
                    }
                    int seconds;
                    // An unparsable interval leaves 0, and Math.Max turns a negative one into 0,
                    // so "abc" or "-5" both run the action on the next timer tick.
                    int.TryParse(interval, out seconds);
                    // Stopping and replacing the timer means only the latest server action runs;
                    // one still waiting is dropped.
                    if (mobjClientReloginTimer != null)
                    {
                        mobjClientReloginTimer.Stop();
                    }
                    mobjClientReloginTimer = new DispatcherTimer();
                    mobjClientReloginTimer.Interval = TimeSpan.FromSeconds(Math.Max(seconds, 0));
                    mobjClientReloginTimer.Tick += delegate
                    {
                        // Stopped first so the action runs once, not every interval.
                        mobjClientReloginTimer.Stop();
                        // Matching ignores case; an unknown action only shows the message.
                        switch (action.ToLower())
                        {
                            case "logout":
                                // 1 is LoggedInState.ONLINE_USER, so a logout is only carried out
                                // while signed in.
                                if (Constants.loggedInState == 1)
                                {
                                    footerUserControl.mnuLogout_Click(null, null);
                                }
                                break;
                            case "upgrade":
                                chkversionforfenrodor(null, null, false);
                                break;
                            case "reconnect":
                                RetryConnection_Click(null, null);
                                break;
                        }
                    };
                    mobjClientReloginTimer.Start();
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("processServerAction Ex_::" + ex.Message, LoggingLevel.Error, null, true);
                }
            }));
        }

        /// <summary>
        /// Uploads local files to a repository folder one after another on a background worker: as
        /// a new version of fileID when isNewVersion is set (the Office plugin's UploadFile
        /// message), else as new files. The new-version status bar shows while it runs.
        /// </summary>
        public void setFileUploadQueue(string[] localFiles, bool isFolder, string folderName, string folderID, string comments, string versionNumber, string fileID, string fileName, bool isNewVersion)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                gridUploadNewVersionStatusBar.Visibility = Visibility.Visible;
                // A new worker is made per call; with two calls running, the first to finish hides
                // the shared status bar.
                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += delegate
                {
                    // One connector on the worker thread serves the whole batch.
                    FenroDorJsonConnector connector = new FenroDorJsonConnector(CurrentSite.URL);
                    foreach (string localFile in localFiles)
                    {
                        string result = isNewVersion
                            ? connector.UploadFileNewVersion(localFile, fileID, versionNumber, fileName, ref worker, comments)
                            : connector.UploadFile(localFile, folderID, Path.GetFileName(localFile), launchFormOutlook, ref worker);
                        // A failed upload that returns a result is only logged and the loop goes
                        // on; an exception stops the remaining files and reaches
                        // RunWorkerCompleted as e.Error.
                        Helper.WriteToLogFile("setFileUploadQueue " + folderName + "::" + localFile + "::" + result, LoggingLevel.RELASE_BUILD_LOGS);
                    }
                };
                // BackgroundWorker raises this on the thread that called RunWorkerAsync, here the
                // UI thread, so the status bar can be touched directly.
                worker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
                {
                    if (e.Error != null)
                    {
                        Helper.WriteToLogFile("setFileUploadQueue Ex_::" + e.Error.Message, LoggingLevel.Error, null, true);
                    }
                    // Hidden whether the batch succeeded or failed.
                    gridUploadNewVersionStatusBar.Visibility = Visibility.Collapsed;
                };
                worker.RunWorkerAsync();
            }));
        }

        /// <summary>
        /// Writes the conversations to the chat history file. The bodies are encrypted in a copy,
        /// as loadChatHistoryFileconfig decrypts them, so the open conversations keep plain text.
        /// </summary>
        public static void SaveChatHistoryConfigfile()
        {
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // A binary round trip through memory builds the deep copy; a plain list copy would
                // share the MessageData objects and encrypt the open chats.
                using (MemoryStream copy = new MemoryStream())
                {
                    formatter.Serialize(copy, ConversationRepository.conversationList);
                    copy.Position = 0;
                    List<ConversationData> conversations = (List<ConversationData>)formatter.Deserialize(copy);
                    foreach (ConversationData cd in conversations)
                    {
                        foreach (MessageData md in cd.messageList)
                        {
                            md.body = Crypto.TripleDESEncrypt(md.body, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                        }
                    }
                    // The file is opened only after all bodies are encrypted, so an encryption
                    // error leaves the previous file as it was; FileMode.Create then truncates it.
                    using (Stream file = File.Open(Helper.GetChatHistoryConfigFile(false), FileMode.Create))
                    {
                        formatter.Serialize(file, conversations);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; callers are not told the history was not saved.
                Helper.WriteToLogFile("SaveChatHistoryConfigfile = " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Writes the image caches that loadImagesFileCache and loadChatShareImagesCache read.
        /// </summary>
        public static void SaveImageFileDictionary()
        {
            try
            {
                // true picks SharpSerializer's binary format, which the two loaders must read with
                // the same setting.
                SharpSerializer serializer = new SharpSerializer(true);
                serializer.Serialize(FileUtilities.FenrodorImages_Cache, Helper.GetSitesDictionaryImageConfigFile(false));
                // If the first cache fails to write, the share-image cache is skipped for this
                // save.
                serializer.Serialize(FileUtilities.FenrodorShareChatImages_Cache, Helper.GetDictionaryChatShareImageConfigFile(false));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SaveImageFileDictionary = " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
