/*
 * Turns sync progress messages, file-change lists, chat messages and presence changes into tray
 * icons, balloon popups, status text and sounds for the main window, and loads the user's sound
 * and popup settings. Every method works through one MainFrame reference taken in the constructor.
 * Sync state is also written to static fields on Constants (current status, paused status,
 * up-to-date flag, error text) and on MainFrame, so other code can read it later.
 * SetNotificationIcon and ShowNotification can be called off the UI thread; they queue the UI
 * changes on mainFrame.Dispatcher. InitFromDocUserConfig_Sound_Notification_Settings sets the
 * popup flags that ShowNotifyIcon and ShowPresenceNotifyIcon read, so it must run before those
 * flags take effect.
 */
using DorteVan.Data;
using DorteVan.Properties;
using DrareTo;
using SeldaTra;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls.Primitives;

namespace DorteVan
{
    /// <summary>
    /// Helper owned by a MainFrame that holds its notification logic: tray icon states for file
    /// sync, balloon summaries of synced changes, chat and presence toasters, per-event sound
    /// players and settings loading.
    /// </summary>
    public class MainFrame_Notification
    {
        /// <summary>
        /// The owning frame, set once in the constructor. Every method reads and writes UI
        /// controls, timers and flags through it. Several methods check it for null, but the
        /// constructor stores whatever it is given.
        /// </summary>
        MainFrame mainFrame;
        /// <summary>
        /// Parameterless delegate type for the lambdas queued on the dispatcher. Dispatcher.Invoke
        /// and BeginInvoke take a System.Delegate, and a lambda cannot convert to that without a
        /// concrete delegate type like this one.
        /// </summary>
        public delegate void UpdateDelegate();
        /// <summary>
        /// Takes the frame whose controls and state this helper will update. No work is done until
        /// one of the methods is called.
        /// </summary>
        public MainFrame_Notification(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;
        }

        #region File Sync Notification Methods
        /// <summary>
        ///     This Member set the notification icon based on file sync status
        /// </summary>
        /// <param name="message"></param>
        internal void SetNotificationIcon(string message)
        {
            try
            {
                // The message is matched by prefix, in this order, and only the first matching
                // branch runs. A message that matches none of the prefixes changes nothing. A null
                // message throws on StartsWith, and the outer catch logs it.
                if (message.StartsWith("StartSync"))
                {
                    // BeginInvoke queues the update on the UI thread and returns at once. The
                    // inner try is needed because the outer try has already exited by the time the
                    // lambda runs, so without it an exception would reach the dispatcher
                    // unhandled.
                    mainFrame.Dispatcher.BeginInvoke(
                                (MainFrame_Notification.UpdateDelegate)(() =>
                                {
                                    try
                                    {
                                        Notification_StartSync();
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MainFrame_Notification.cs  SetNotificationIcon Ex1_" + ex.Message);
                                    }
                                })
                                );

                }
                else if (Helper.IsFenroDorSyncRunning() && message.StartsWith("EndSync"))
                {
                    // EndSync is acted on only while Helper.IsFenroDorSyncRunning() is true.
                    // Otherwise this branch is skipped, no later prefix matches "EndSync", and the
                    // message is ignored. The timer is stopped here on the calling thread, before
                    // the icon update is queued.
                    mainFrame.SyncdispatcherTimer.Stop();
                    mainFrame.Dispatcher.BeginInvoke(
                                (MainFrame_Notification.UpdateDelegate)(() =>
                                {
                                    try
                                    {
                                        Notification_StopSync();
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MainFrame_Notification.cs  SetNotificationIcon Ex2_" + ex.Message);
                                    }
                                })
                                );
                    // Runs on the calling thread right after the queue call. When the caller is
                    // not the UI thread, it can run before or while Notification_StopSync
                    // executes. When the caller is the UI thread, it always runs first.
                    mainFrame.ClearRuntimeData();
                }
                else if (message.StartsWith("Normal"))
                {
                    // Queued asynchronously like StartSync. Notification_NormalSync has no
                    // try/catch of its own, so this lambda's catch is what logs its failures.
                    mainFrame.Dispatcher.BeginInvoke(
                                (MainFrame_Notification.UpdateDelegate)(() =>
                                {
                                    try
                                    {
                                        Notification_NormalSync();
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MainFrame_Notification.cs  SetNotificationIcon Ex3_" + ex.Message);
                                    }
                                })
                                );

                }
                else if (message.StartsWith("Sync Paused"))
                {
                    // A message such as "Sync Paused by user" also matches, because only the
                    // prefix is compared.
                    mainFrame.Dispatcher.BeginInvoke(
                                (MainFrame_Notification.UpdateDelegate)(() =>
                                {
                                    try
                                    {

                                        Notification_PauseSync();
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MainFrame_Notification.cs  SetNotificationIcon Ex4_" + ex.Message);
                                    }
                                })
                                );
                }
                else if (message.StartsWith("Sync Resuming"))
                {
                    // Queued asynchronously. Notification_ResumeSync stops the sync timer itself,
                    // on the UI thread, when the lambda runs.
                    mainFrame.Dispatcher.BeginInvoke(
                                (MainFrame_Notification.UpdateDelegate)(() =>
                                {
                                    try
                                    {
                                        Notification_ResumeSync();
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MainFrame_Notification.cs  SetNotificationIcon Ex5_" + ex.Message);
                                    }
                                })
                                );

                }
                else if (message.StartsWith("Pending Sync"))
                {
                    // Unlike the other branches, this uses Invoke, so the caller blocks until the
                    // error icon, status strings and FENRODORSYNC_CURRENT_SYNCING_ERRORSTATUS are
                    // set. Code after this call can read them.
                    mainFrame.Dispatcher.Invoke(
                                (MainFrame_Notification.UpdateDelegate)(() =>
                                {
                                    try
                                    {
                                        Notification_ErrorSync();
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MainFrame_Notification.cs  SetNotificationIcon Ex6_" + ex.Message);
                                    }
                                })
                                );

                }
            }
            catch (Exception ex)
            {
                // Catches failures raised on the calling thread only, such as a null message, a
                // failing IsFenroDorSyncRunning check or a failing timer Stop. Exceptions inside
                // the queued lambdas are logged by their own catches.
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs SetNotificationIcon= " + ex.Message);
            }

        }

        /// <summary>
        /// Sets the Error sy notification icon.
        /// </summary>
        private void Notification_ErrorSync()
        {
            try
            {
                // Selects the folder rows whose syncFolderStatus column is the string '4'. These
                // rows drive both the icon choice and the error text below.
                DataRow[] rowfolderErrorInDir = mainFrame.fileSyncControl.mdtSyncDirectoryListing.Select("[syncFolderStatus]='4'");

                // set the Notification and backeground icon
                if (mainFrame.SyncTaskBarIconHandle != null)
                {
                    if (mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                    {
                        // Uses the Error icon when every listed folder is in error and the Problem
                        // icon when only some are. Example: 5 rows with 2 in error gives Problem,
                        // and 3 of 3 gives Error. An empty table has 0 error rows out of 0, so it
                        // also gets the Error icon.
                        if (rowfolderErrorInDir.Count() == mainFrame.fileSyncControl.mdtSyncDirectoryListing.Rows.Count)
                        {
                            mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Resources.FenroDor_tray_Error;
                        }
                        else
                        {
                            mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Resources.FenroDor_tray_Problem;
                        }
                    }

                }

                // set the Notification and backeground text 
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Error in sync - ";
                Constants.FENRODORSYNC_ISUPTODATE = false;
                // Singular wording is used only for exactly one failing folder. Zero gives "Error
                // in Syncing 0 folders", and 2 gives "Error in Syncing 2 folders".
                if (rowfolderErrorInDir.Count() == 1)
                {
                    Constants.SUMMARYERRORSYNCSTRING = "Error in Syncing " + rowfolderErrorInDir.Length + " folder";
                }
                else
                {
                    Constants.SUMMARYERRORSYNCSTRING = "Error in Syncing " + rowfolderErrorInDir.Length + " folders";
                }
                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = Constants.SUMMARYERRORSYNCSTRING;
                // The status image here is loaded from the UserControl resource folder with a
                // relative-or-absolute URI, unlike the other states, which use Common images with
                // UriKind.Absolute.
                mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/sync_done.png", UriKind.RelativeOrAbsolute);

                // set the Notification and Error message  
                mainFrame.strerrorMessage.Clear();
                // One-based counter that detects the last row, so the last entry is appended
                // without a line break.
                int rowfolderErrorIndex = 0;

                foreach (DataRow Getrow in rowfolderErrorInDir)
                {
                    rowfolderErrorIndex++;
                    // Every row but the last ends with AppendLine. Example: rows (a.txt, "denied")
                    // and (b.txt, "locked") give "a.txt : denied" + newline + "b.txt : locked",
                    // with no trailing newline. With no error rows, the builder stays empty.
                    if (rowfolderErrorInDir.Count() == rowfolderErrorIndex)
                    {
                        mainFrame.strerrorMessage.Append(Getrow["filename"] + " : " + Getrow["ErrorString"]);
                    }
                    else
                    {
                        mainFrame.strerrorMessage.AppendLine(Getrow["filename"] + " : " + Getrow["ErrorString"]);
                    }
                }
                // The complete text is published through Constants. Because the "Pending Sync"
                // branch uses Invoke, the caller sees this value once SetNotificationIcon returns.
                Constants.FENRODORSYNC_CURRENT_SYNCING_ERRORSTATUS = mainFrame.strerrorMessage.ToString();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Notification_ErrorSync ex=" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the Resume syn notification icon.
        /// </summary>
        private void Notification_ResumeSync()
        {
            try
            {
                // Stops the sync timer before the status is recomputed. This runs on the UI thread
                // when the queued lambda executes.
                mainFrame.SyncdispatcherTimer.Stop();
                // Both the network flag and the socket flag must be true to show a syncing state.
                // If either is false, the Connecting state below is shown instead.
                if (mainFrame.isNetworkAvailable && mainFrame.isSocketAvailable)
                {
                    // Same folder-name rule as Notification_StartSync. With an empty name, only
                    // "Syncing" is shown.
                    if (MainFrame.currentSyncingFolder_Name.Length > 0)
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Preparing to sync -  " + MainFrame.currentSyncingFolder_Name;
                    }
                    else
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Syncing";
                    }
                    // In this branch only the tray tooltip and icon change, and the status label
                    // and image stay as they were. The tray handle and its icon are both
                    // null-checked, because the tray may not exist yet.
                    if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                    {
                        mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                        mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Resources.sync4;
                    }
                }
                else
                {
                    // Without connectivity, the shared status, tooltip, label and image all show
                    // "Connecting..." together with the cloud-link image.
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Connecting...";
                    if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                    {
                        mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = "Connecting...";
                        mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Resources.FenroDor_SYNC_tray;
                    }
                    mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = "Connecting...";
                    mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/SyncCloudLink.png", UriKind.Absolute);
                }
                // Called on both paths, so the header's last-sync time is refreshed whether the
                // frame is syncing or connecting.
                mainFrame.FileSyncStatusActivity.setLastSyncTimeToHeader();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Notification_ResumeSync ex=" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the Pause syn notification icon.
        /// </summary>
        private void Notification_PauseSync()
        {
            try
            {

                // Stops the sync timer before the paused icon and text are set.
                mainFrame.SyncdispatcherTimer.Stop();
                // set the Notification icon
                if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                {
                    mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Resources.FenroDor_tray_Paused;
                }
                // set the Notification and backeground text 
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Paused";

                // The disk-space check runs only when ISSyncDiskSpaceLimitCheck is set. Otherwise
                // the paused text is just "Sync Paused".
                if (mainFrame.ISSyncDiskSpaceLimitCheck)
                {
                    // If the free space reported by GetFenroDorFileLocalDriveSyncSpace is less
                    // than or equal to SyncDiskSpaceLimit, the paused text becomes the disk-space
                    // message. Above the limit, it falls back to the plain "Sync Paused" status.
                    if (mainFrame.GetFenroDorFileLocalDriveSyncSpace() <= mainFrame.SyncDiskSpaceLimit)
                    {
                        Constants.FENRODORSYNC_PAUSED_STATUS = "Insufficent Disk Space (less than 5GB space left) Kindly make space and use 'Resume Sync' to restart syncing.";
                    }
                    else
                    {
                        Constants.FENRODORSYNC_PAUSED_STATUS = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                    }
                }
                else
                {
                    Constants.FENRODORSYNC_PAUSED_STATUS = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                }

                // The tooltip is set in a second null-checked block because
                // FENRODORSYNC_PAUSED_STATUS is only known after the disk-space decision above.
                if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                {
                    mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = Constants.FENRODORSYNC_PAUSED_STATUS;
                }
                // set the UI data
                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_PAUSED_STATUS;
                // The label, image and pause-time header are updated without any tray check, so
                // they change even when there is no tray icon.
                mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/sync_paused.png", UriKind.Absolute);
                mainFrame.FileSyncStatusActivity.setPauseSyncTimeToHeader();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Notification_PauseSync ex=" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the Normal syn notification icon on Sync.
        /// </summary>
        private void Notification_NormalSync()
        {
            // Has no try/catch. Any exception, including one from the timer Stop, goes to the
            // dispatcher lambda's catch in SetNotificationIcon.
            mainFrame.SyncdispatcherTimer.Stop();
            if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
            {
                mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Resources.FenroDor_SYNC_tray;
                // Resets the tray to the plain sync icon with a fixed tooltip. This state does not
                // touch any Constants status field, the status label or the image.
                mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = "Office Chat";
            }

        }

        /// <summary>
        ///     Sets the Normal syn notification icon on stop sync.
        /// </summary>
        private void Notification_StopSync()
        {
            try
            {
                // Marks the sync as up to date in the shared Constants fields before the tray and
                // panel are updated, so other readers of these fields see the finished state.
                Constants.FENRODORSYNC_ISUPTODATE = true;
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Up to date";
                // set the Notification icon
                if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                {
                    mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Resources.sync6_done;
                }
                // set the UI data
                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = "Up to date";
                // Records the finish time as DateTime.Now.Ticks in decimal text, the count of
                // 100-nanosecond intervals since 0001-01-01 in local time. It is stored before
                // setLastSyncTimeToHeader is called.
                MainFrame.lastSyncFileTime = DateTime.Now.Ticks.ToString();
                mainFrame.FileSyncStatusActivity.setLastSyncTimeToHeader();
                // Sets the done image last. If an earlier step throws, the image keeps its
                // previous state and the catch logs the error.
                mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/sync_done.png", UriKind.Absolute);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Notification_StopSync ex=" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        ///     Sets the Normal syn notification icon on start sync.
        /// </summary>
        private void Notification_StartSync()
        {
            try
            {
                // Shows the active-sync tray icon when the tray handle and its notify icon both
                // exist.
                if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                {
                    mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Resources.sync4;
                }
                // Example: with currentSyncingFolder_Name "Projects", the status becomes
                // "Preparing to sync -  Projects" (with two spaces after the dash). With an empty
                // name, it becomes "Syncing". A null name throws and is logged.
                if (MainFrame.currentSyncingFolder_Name.Length > 0)
                {
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Preparing to sync -  " + MainFrame.currentSyncingFolder_Name;
                }
                else
                {
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Syncing";
                }
                // Clears the up-to-date flag that Notification_StopSync sets, then copies the same
                // status text to the panel label.
                Constants.FENRODORSYNC_ISUPTODATE = false;
                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Notification_StartSync ex=" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        ///     Show the notification tray notification message for added and deleted files.
        /// </summary>
        /// <param name="GetAddedFile"></param>
        /// <param name="GetDeleteFile"></param>
        /// <param name="GetRenameFile"></param>
        internal void ShowNotification(DataRow[] GetAddedFile, DataRow[] GetDeleteFile, DataRow[] GetRenameFile)
        {
            try
            {
                if (mainFrame != null)
                {
                    // Takes the last '/'-separated segment of the current sync folder path.
                    // Example: "root/Shared/Projects" gives "Projects". With no '/', LastIndexOf
                    // returns -1 and Substring(0) keeps the whole string.
                    int istrindex = MainFrame.currentSyncingFolder.LastIndexOf('/');
                    string syncRootFolderName = MainFrame.currentSyncingFolder.Substring(istrindex + 1);
                    // A path ending in '/' gives an empty name. In that case the method does
                    // nothing: no timer stop, no Finish call and no balloon.
                    if (!string.IsNullOrEmpty(syncRootFolderName))
                    {
                        // Stops the sync timer only once a folder name is known, before the
                        // summary is built.
                        mainFrame.SyncdispatcherTimer.Stop();
                        string strMsg = string.Empty;
                        // Null or empty arrays skip the added-files summary, and strMsg stays
                        // empty.
                        if ((GetAddedFile != null) && (GetAddedFile.Count() > 0))
                        {
                            #region Added Files Notification
                            int iDownloadFolder = 0;
                            int iDownloadFiles = 0;
                            // Each row's "path" value is checked on disk: an existing file counts
                            // as a file, an existing directory counts as a folder. A path that
                            // exists as neither is not counted at all.
                            for (int iIndex = 0; iIndex < GetAddedFile.Count(); iIndex++)
                            {
                                string strPath = GetAddedFile[iIndex]["path"].ToString();
                                if (File.Exists(strPath))
                                {
                                    iDownloadFiles++;
                                }
                                else if (Directory.Exists(strPath))
                                {
                                    iDownloadFolder++;
                                }
                            }

                            // Picks singular or plural wording for each non-zero count. Example: 3
                            // files and 1 folder gives "1 folder and 3 files downloaded to
                            // Projects". If both counts are 0, no branch matches and strMsg stays
                            // empty.
                            if (iDownloadFiles > 1 && iDownloadFolder > 1)
                            {
                                strMsg = string.Format("{0} folders and {1} files downloaded to {2}", "" + iDownloadFolder, "" + iDownloadFiles, syncRootFolderName);
                            }
                            else if (iDownloadFiles == 1 && iDownloadFolder > 1)
                            {
                                strMsg = string.Format("{0} folders and {1} file downloaded to {2}", "" + iDownloadFolder, "" + iDownloadFiles, syncRootFolderName);
                            }
                            else if (iDownloadFiles > 1 && iDownloadFolder == 1)
                            {
                                strMsg = string.Format("{0} folder and {1} files downloaded to {2}", "" + iDownloadFolder, "" + iDownloadFiles, syncRootFolderName);
                            }
                            else if (iDownloadFiles == 1 && iDownloadFolder == 1)
                            {
                                strMsg = string.Format("{0} folder and {1} file downloaded to {2}", "" + iDownloadFolder, "" + iDownloadFiles, syncRootFolderName);
                            }
                            else if (iDownloadFiles > 1 && iDownloadFolder == 0)
                            {
                                strMsg = string.Format("{0} files downloaded to {1}", "" + iDownloadFiles, syncRootFolderName);
                            }
                            else if (iDownloadFiles == 1 && iDownloadFolder == 0)
                            {
                                strMsg = string.Format("{0} file downloaded to {1}", "" + iDownloadFiles, syncRootFolderName);
                            }
                            else if (iDownloadFiles == 0 && iDownloadFolder > 1)
                            {
                                strMsg = string.Format("{0} folders downloaded to {1}", "" + iDownloadFolder, syncRootFolderName);
                            }
                            else if (iDownloadFiles == 0 && iDownloadFolder == 1)
                            {
                                strMsg = string.Format("{0} folder downloaded to {1}", "" + iDownloadFolder, syncRootFolderName);
                            }
                            #endregion
                        }
                        // Deleted paths no longer exist on disk, so they are classified by their
                        // text rather than by file-system checks.
                        if ((GetDeleteFile != null) && (GetDeleteFile.Count() > 0))
                        {
                            #region Deleted Files Notification
                            int iDeletedFolder = 0;
                            int iDeletedFiles = 0;
                            for (int iIndex = 0; iIndex < GetDeleteFile.Count(); iIndex++)
                            {
                                string strPath = GetDeleteFile[iIndex]["path"].ToString();
                                int istrIndex;
                                // LastIndexOf returns -1 when there is no '.', so the sum is 0
                                // only for dot-free paths. Example: "Projects/report.pdf" counts
                                // as a file, and "Projects/docs" counts as a folder. A path with a
                                // '.' anywhere, including in a folder name, counts as a file.
                                istrIndex = strPath.LastIndexOf('.') + 1;
                                if (istrIndex != 0)
                                {
                                    iDeletedFiles++;
                                }
                                else if (istrIndex == 0)
                                {
                                    iDeletedFolder++;
                                }
                            }

                            string strDelMsg = string.Empty;

                            // Same wording table as for downloads, using "deleted from". When both
                            // counts are 0, strDelMsg stays empty.
                            if (iDeletedFiles > 1 && iDeletedFolder > 1)
                            {
                                strDelMsg = string.Format("{0} folders and {1} files deleted from {2}", "" + iDeletedFolder, "" + iDeletedFiles, syncRootFolderName);
                            }
                            else if (iDeletedFiles == 1 && iDeletedFolder > 1)
                            {
                                strDelMsg = string.Format("{0} folders and {1} file deleted from {2}", "" + iDeletedFolder, "" + iDeletedFiles, syncRootFolderName);
                            }
                            else if (iDeletedFiles > 1 && iDeletedFolder == 1)
                            {
                                strDelMsg = string.Format("{0} folder and {1} files deleted from {2}", "" + iDeletedFolder, "" + iDeletedFiles, syncRootFolderName);
                            }
                            else if (iDeletedFiles == 1 && iDeletedFolder == 1)
                            {
                                strDelMsg = string.Format("{0} folder and {1} file deleted from {2}", "" + iDeletedFolder, "" + iDeletedFiles, syncRootFolderName);
                            }
                            else if (iDeletedFiles > 1 && iDeletedFolder == 0)
                            {
                                strDelMsg = string.Format("{0} files deleted from {1}", "" + iDeletedFiles, syncRootFolderName);
                            }
                            else if (iDeletedFiles == 1 && iDeletedFolder == 0)
                            {
                                strDelMsg = string.Format("{0} file deleted from {1}", "" + iDeletedFiles, syncRootFolderName);
                            }
                            else if (iDeletedFiles == 0 && iDeletedFolder > 1)
                            {
                                strDelMsg = string.Format("{0} folders deleted from {1}", "" + iDeletedFolder, syncRootFolderName);
                            }
                            else if (iDeletedFiles == 0 && iDeletedFolder == 1)
                            {
                                strDelMsg = string.Format("{0} folder deleted from {1}", "" + iDeletedFolder, syncRootFolderName);
                            }
                            // When a download line exists, the delete line is added after "\n".
                            // Example: "2 files downloaded to Projects" followed by "1 folder
                            // deleted from Projects". An empty delete message still adds a
                            // trailing "\n".
                            if (strMsg != string.Empty)
                            {
                                strMsg = strMsg + "\n" + strDelMsg;
                            }
                            else
                            {
                                strMsg = strDelMsg;
                            }

                            #endregion
                        }
                        // Finish is queued on the UI thread with the final text, even when strMsg
                        // is empty. The lambda captures strMsg after all changes above are done.
                        mainFrame.Dispatcher.BeginInvoke((MainFrame_Notification.UpdateDelegate)(() =>
                        {
                            try
                            {
                                mainFrame.fileSyncControl.Finish(strMsg);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("MainFrame_Notification.cs  ShowNotification Ex_" + ex.Message);
                            }
                        }));
                        // The balloon is shown only when there is text. Its title comes from the
                        // resource bundle key str_dortevan, and this call is made on the calling
                        // thread, not through the dispatcher.
                        if (strMsg != string.Empty)
                        {
                            mainFrame.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(mainFrame.resBundle.GetString("CommonResourceBundle", "str_dortevan"), strMsg, Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs ShowNotification ex=" + ex.Message + ex.StackTrace);
            }

        }
        #endregion

        #region Chat Notification Method
        /// <summary>
        /// Show Desktop Notification notification for Chat message
        /// </summary>
        /// <param name="pMsgObject"></param>
        internal void ShowNotifyIcon(MessageData pMsgObject)
        {
            try
            {
                if (mainFrame != null)
                {
                    // The popup is allowed only for "chat" (private popup flag) or "groupchat"
                    // (team popup flag). Any other type leaves it false and goes to the clearing
                    // branch below.
                    bool isallowtoshowpopup = false;
                    if (pMsgObject.type == "chat")
                    {
                        isallowtoshowpopup = mainFrame.pvtchatpopupEnable;
                    }
                    // For group chats, showVocieNotificationConfirmationWindow is called before
                    // the flag is read, whether or not the popup ends up shown.
                    if (pMsgObject.type == "groupchat")
                    {
                        mainFrame.showVocieNotificationConfirmationWindow();
                        isallowtoshowpopup = mainFrame.teamchatpopupEnable;
                    }

                    if (isallowtoshowpopup)
                    {
                        // Creates the collection the first time it is needed and resets
                        // MessageCount to 0 along with it. An existing collection and count are
                        // kept as they are.
                        if (mainFrame.MessageControlCollection == null)
                        {
                            mainFrame.MessageCount = 0;
                            mainFrame.MessageControlCollection = new ObservableCollection<MessageData>();
                        }
                        // The popup control receives the frame and the message. ShowCustomBalloon
                        // then displays it from the tray icon with a slide animation.
                        UC_CommonNotificationPopup popup = new UC_CommonNotificationPopup(mainFrame, pMsgObject);
                        // When NotificationToasterDntAutoHide is true, a 6000 ms (6 second)
                        // timeout is passed. When it is false, null is passed, which means no
                        // timeout, so the balloon stays until it is closed.
                        if (DocUserConfig.document.NotificationToasterDntAutoHide)
                        {
                            mainFrame.mainApplicationWindowObject.MyNotifyIcon.ShowCustomBalloon(popup, PopupAnimation.Slide, 6000);
                        }
                        else
                        {
                            mainFrame.mainApplicationWindowObject.MyNotifyIcon.ShowCustomBalloon(popup, PopupAnimation.Slide, null);
                        }
                    }
                    else
                    {
                        // When popups are not allowed, any queued message items are cleared and
                        // the count reset. An empty or null collection is left as it is.
                        if (mainFrame.MessageControlCollection != null)
                        {
                            if (mainFrame.MessageControlCollection.Count > 0)
                            {
                                mainFrame.MessageControlCollection.Clear();
                                mainFrame.MessageCount = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs ShowNotifyIcon ex=" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Create a new Audio player for the private chat notification sound file
        /// </summary>
        internal void setPrivateChatSoundFiles()
        {
            try
            {
                if (mainFrame != null)
                {
                    // Setting values 1 to 6 choose Windows1.wav to Windows6.wav. Any other value
                    // matches no case, so the existing private-chat player is kept unchanged.
                    switch (DocUserConfig.document.soundPrivateChat)
                    {
                        case 1:
                            // Location is the assembly file path, so the "/../" step leaves the
                            // file name and points at Resources/media beside the assembly. Each
                            // call creates a new player and replaces the previous one.
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows1.wav", false);
                            break;
                        case 2:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows2.wav", false);
                            break;
                        case 3:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows3.wav", false);
                            break;
                        case 4:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows4.wav", false);
                            break;
                        case 5:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows5.wav", false);
                            break;
                        case 6:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows6.wav", false);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs setPrivateChatSoundFiles ex=" + ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Create a new Audio player for the chat notification sound file
        /// </summary>
        internal void setTeamChatSoundFiles()
        {
            try
            {
                if (mainFrame != null)
                {
                    // Same 1 to 6 mapping for the team-chat player. Values outside that range keep
                    // the current m_AudioPlayerTeamChat.
                    switch (DocUserConfig.document.soundTeamChat)
                    {
                        case 1:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows1.wav", false);
                            break;
                        case 2:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows2.wav", false);
                            break;
                        case 3:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows3.wav", false);
                            break;
                        case 4:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows4.wav", false);
                            break;
                        case 5:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows5.wav", false);
                            break;
                        case 6:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows6.wav", false);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs setTeamChatSoundFiles ex=" + ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Create a new Audio player for the feed notification sound file
        /// </summary>
        internal void setFeedNotificationSoundFiles()
        {
            try
            {
                if (mainFrame != null)
                {
                    // Same 1 to 6 mapping for the feed-notification player. Values outside that
                    // range leave m_AudioPlayerFeedNotification as it is.
                    switch (DocUserConfig.document.soundFeedNotification)
                    {
                        case 1:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows1.wav", false);
                            break;
                        case 2:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows2.wav", false);
                            break;
                        case 3:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows3.wav", false);
                            break;
                        case 4:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows4.wav", false);
                            break;
                        case 5:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows5.wav", false);
                            break;
                        case 6:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows6.wav", false);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs setFeedNotificationSoundFiles ex=" + ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Create a new Audio player for the Presence notification sound file
        /// </summary>
        internal void setPresenceNotificationSoundFiles()
        {
            try
            {
                if (mainFrame != null)
                {
                    // Same 1 to 6 mapping for the presence player. Values outside that range leave
                    // m_AudioPlayerPresenceNotification as it is.
                    switch (DocUserConfig.document.soundPresenceNotification)
                    {
                        case 1:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows1.wav", false);
                            break;
                        case 2:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows2.wav", false);
                            break;
                        case 3:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows3.wav", false);
                            break;
                        case 4:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows4.wav", false);
                            break;
                        case 5:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows5.wav", false);
                            break;
                        case 6:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows6.wav", false);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs setPresenceNotificationSoundFiles ex=" + ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Create a new Audio player for the Reminder notification sound file
        /// </summary>
        internal void setReminderNotificationSoundFiles()
        {
            try
            {
                if (mainFrame != null)
                {
                    // Same 1 to 6 mapping, driven by Reminder_Sound, for the reminder player.
                    // Values outside that range keep the current m_AudioPlayerReminder.
                    switch (DocUserConfig.document.Reminder_Sound)
                    {
                        case 1:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerReminder = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows1.wav", false);
                            break;
                        case 2:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerReminder = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows2.wav", false);
                            break;
                        case 3:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerReminder = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows3.wav", false);
                            break;
                        case 4:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerReminder = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows4.wav", false);
                            break;
                        case 5:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerReminder = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows5.wav", false);
                            break;
                        case 6:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerReminder = new AudioPlayer(Assembly.GetExecutingAssembly().Location + @"/../Resources/media/Windows6.wav", false);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs setPresenceNotificationSoundFiles ex=" + ex.Message + ex.StackTrace);
            }
        }

        #endregion

        #region Presence Notification

        /// <summary>
        /// Notification for user Presence
        /// </summary>
        /// <param name="puserID"></param>
        /// <param name="pstatusText"></param>
        /// <param name="pstruserName"></param>
        /// <param name="pstruserImage"></param>
        internal void ShowPresenceNotifyIcon(string puserID, string pstatusText, string pstruserName, string pstruserImage)
        {
            try
            {
                if (mainFrame != null)
                {
                    // Reads presencepopupEnable, which
                    // InitFromDocUserConfig_Sound_Notification_Settings copies from the user
                    // config.
                    bool isallowtoshowpopup = mainFrame.presencepopupEnable;

                    if (isallowtoshowpopup)
                    {
                        // Only this wrapper checks the presence flag. Code that calls
                        // PresenceNotificatio directly shows the popup whatever the setting is.
                        PresenceNotificatio(puserID, pstatusText, pstruserName, pstruserImage);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs ShowPresenceNotifyIcon ex=" + ex.Message + ex.StackTrace);
            }

        }
        
        /// <summary>
        /// Desk top Presence Notification
        /// </summary>
        /// <param name="puserID"></param>
        /// <param name="pstatusText"></param>
        /// <param name="pstruserName"></param>
        /// <param name="pstruserImage"></param>
        internal void PresenceNotificatio(string puserID, string pstatusText, string pstruserName, string pstruserImage = "")
        {
            try
            {
                // Builds the presence popup from the user id, name, status text and image. The
                // image argument defaults to an empty string when it is omitted.
                UC_CommonNotificationPopup popup = new UC_CommonNotificationPopup(mainFrame, puserID, pstruserName, pstatusText, pstruserImage);
                // Same timeout rule as chat popups: true passes 6000 ms, and false passes null, so
                // there is no automatic close.
                if (DocUserConfig.document.NotificationToasterDntAutoHide)
                {
                    mainFrame.mainApplicationWindowObject.MyNotifyIcon.ShowCustomBalloon(popup, PopupAnimation.Slide, 6000);
                }
                else
                {
                    mainFrame.mainApplicationWindowObject.MyNotifyIcon.ShowCustomBalloon(popup, PopupAnimation.Slide, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs PresenceNotificatio ex=" + ex.Message + ex.StackTrace);
            }
        }

        #endregion

        #region General Setting - Sound and Notification Check Box
        /// <summary>
        ///     Load the users Notification Popup and Chat Sound and Notification settings
        /// </summary>
        internal void InitFromDocUserConfig_Sound_Notification_Settings()
        {
            try
            {
                if (mainFrame != null)
                {
                    // When the setting is on, both notification-sound menu items are checked
                    // unless launchFormOutlook is set, and the runtime flag is set either way.
                    // This method never unchecks these items.
                    if (DocUserConfig.document.notificationSound)
                    {
                        // With launchFormOutlook set, the menus are left untouched and only the
                        // runtime flag below is updated.
                        if (!mainFrame.launchFormOutlook)
                        {
                            mainFrame.headertabUserControl.mnuNotificationSound.IsChecked = true;
                            mainFrame.mainApplicationWindowObject.mnuNotificationSound.IsChecked = true;
                        }
                        mainFrame.notificationSoundEnable = true;
                    }
                    else
                    {
                        mainFrame.notificationSoundEnable = false;
                    }
                    // Copies the remaining sound and popup settings into runtime flags.
                    // ShowNotifyIcon and ShowPresenceNotifyIcon read the popup flags set here.
                    mainFrame.ChatTeamSoundEnable = DocUserConfig.document.ChatTeamSound;
                    mainFrame.PresenceSoundEnable = DocUserConfig.document.PresenceSound;
                    mainFrame.pvtchatpopupEnable = DocUserConfig.document.pvtchatpopup;
                    mainFrame.teamchatpopupEnable = DocUserConfig.document.teamchatpopup;
                    mainFrame.presencepopupEnable = DocUserConfig.document.presencepopup;

                    // Unlike the notification-sound items, both chat-sound menu items follow the
                    // setting in both directions and ignore launchFormOutlook.
                    mainFrame.headertabUserControl.mnuChatSound.IsChecked = DocUserConfig.document.ChatSound;
                    mainFrame.mainApplicationWindowObject.mnuChatSound.IsChecked = DocUserConfig.document.ChatSound;
                    mainFrame.ChatSoundEnable = DocUserConfig.document.ChatSound;

                    // Same rule as the notification-sound setting: the popup menu items are only
                    // checked here, never unchecked, and are skipped when launchFormOutlook is
                    // set. The runtime flag always follows the setting.
                    if (DocUserConfig.document.notificationpopup)
                    {
                        if (!mainFrame.launchFormOutlook)
                        {
                            mainFrame.mainApplicationWindowObject.mnuNotificationpopup.IsChecked = true;
                            mainFrame.headertabUserControl.mnuNotificationPopup.IsChecked = true;
                        }
                        mainFrame.notificationpopupEnable = true;
                    }
                    else
                    {
                        mainFrame.notificationpopupEnable = false;
                    }

                    // Both auto-open-chat menu items follow the setting directly. No runtime flag
                    // is set here for this option.
                    mainFrame.headertabUserControl.mnuAutoOpenChatWindow.IsChecked = DocUserConfig.document.ChatScreenAutoOpenOnMessage;
                    mainFrame.mainApplicationWindowObject.mnuAutoOpenChatWindow.IsChecked = DocUserConfig.document.ChatScreenAutoOpenOnMessage;

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs InitFromDocUserConfig_Sound_Notification_Settings ex=" + ex.Message + ex.StackTrace);
            }
        }
        #endregion

    }
}
