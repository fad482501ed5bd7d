/*
 * Runs folder sync for the main frame. It keeps the per-folder config files under
 * FENRODORSYNC_CONFIG_FOLDER_PATH\folders in step with FileUtilities.FenrodorSyncedFolderList, and
 * it starts, pauses or stops the external FenroDorSync process by sending mfwtosync= commands
 * through SocketEngine. Server calls for link, unlink, relink, pending folders, mark-synced and
 * item links go through a new FenroDorJsonConnector with a handler subscribed to its event. Each
 * handler unsubscribes itself and does its work on the frame's dispatcher. Statics on Constants,
 * MainFrame, DocUserConfig.document and FileUtilities carry the shared state, so flags such as
 * isFenroDorSyncConfigured, syncedDirList and pause tie the methods together.
 */
using SeldaTra;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Data;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;
using System.Text;
using System.Text.RegularExpressions;
using JSON;
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.HelperClasses;

namespace DorteVan
{
    /// <summary>
    /// Holds only a reference to the frame. Its methods read and write static state in Constants,
    /// MainFrame, DocUserConfig and FileUtilities, and the frame's controls, so any change made
    /// here is seen by every other user of those statics.
    /// </summary>
    public class MainFrameSync
    {
        /// <summary>
        /// Set only by the constructor. Nearly every method checks it for null and then does
        /// nothing. In that case it returns its starting value: false for most bool methods, true
        /// for CheckSyncConfiguredOrNot and CheckAndSetSyncFolderPathIfNotExist, and 0.0 for the
        /// disk space query.
        /// </summary>
        private MainFrame mainFrame = null;

        /// <summary>
        /// The frame passed here is kept for the life of this object. A null frame turns most
        /// methods into no-ops rather than throwing.
        /// </summary>
        public MainFrameSync(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;
        }

        /// <summary>
        /// Writes the in-memory activity table to the summary file at
        /// Helper.GetMangoSyncSummaryPath(false). The write happens while holding the table's own
        /// lock, so a clear in ClearMangoSyncSummary cannot run during the write. StopSync calls
        /// this before stopping the process, so the summary on disk matches the last activity
        /// shown.
        /// </summary>
        internal void SaveMangoSyncSummary()
        {
            try
            {

                if (null != mainFrame)
                {
                    // The summary is not written while a sync move-folder operation is running, or
                    // when sync is not configured. In either case the file on disk keeps its
                    // previous content.
                    if (Constants.IsInSyncMoveFolderProcess || !MainFrame.isFenroDorSyncConfigured)
                    {
                        return;
                    }
                    Helper.WriteToLogFile("Inside SaveMangoSyncSummary----::" + Constants.FENRODORSYNC_ACTIVITY.Rows.Count, LoggingLevel.DEBUG_LOG);
                    if (Constants.FENRODORSYNC_ACTIVITY != null)
                    {
                        // Locks on the table object itself. ClearMangoSyncSummary and
                        // unlinkSyncFolder lock the same object, so the export never overlaps a
                        // clear done under that lock.
                        lock (Constants.FENRODORSYNC_ACTIVITY)
                        {
                            DataTable_ExportImport.GetDataSourceToFile(Constants.FENRODORSYNC_ACTIVITY, Helper.GetMangoSyncSummaryPath(false));
                        }
                    }
                 }
            }
            catch (Exception exp)
            {  
                Helper.WriteToLogFile("MainFrameSync.cs SaveMangoSyncSummary= " + exp.Message, LoggingLevel.DEBUG_LOG);
            }
        }


        /// <summary>
        /// Queues FileSyncHeader.ResetSyncMenu on the frame's dispatcher and returns at once, so it
        /// may be called from any thread, including the worker that runs StartUpdate. An error
        /// thrown by the reset itself is logged inside the queued action, because the outer catch
        /// has already returned by then.
        /// </summary>
        internal void ResetSyncMenuProcess()
        {
            try
            {

                if ((mainFrame != null))
                {
                    mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        try
                        {
                            mainFrame.FileSyncHeader.ResetSyncMenu();
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("MainFrameSync.cs  ResetSyncMenuProcess Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                        }
                    }));
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ResetSyncMenuProcess = " + exp.Message, LoggingLevel.DEBUG_LOG);
            }
        }

       

        /// <summary>
        /// Turns a local path picked in Explorer into a server-id path and asks the sync process to
        /// force-sync it. Example: root "C:\U\FenroDorSync\" and a listing row with serverpath
        /// "Team" and id "42". The path "C:\U\FenroDorSync\Team\a.txt" becomes "Team\a.txt", then
        /// "Team/a.txt", then "42/a.txt", and "mfwtosync=forcesyncfile/42/a.txt" is sent. An empty
        /// path, or one the frame reports as a root sync folder, sends nothing here.
        /// </summary>
        internal void CallForceSyncFromExplorer(string relativePath, bool Isfile)
        {
            try
            {
                if (null != mainFrame)
                {
                    if (relativePath != "" && !mainFrame.IsRootSyncFolder(relativePath))
                    {
                        // Removing the sync root prefix and flipping backslashes gives the
                        // server-style relative path that the listing's serverpath column is
                        // compared with.
                        relativePath = relativePath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                        relativePath = relativePath.Replace('\\', '/');

                        // Rows are tried in table order. The first row whose serverpath is a
                        // string prefix of the path is used, and no later row is considered.
                        foreach (DataRow dr in mainFrame.fileSyncControl.mdtSyncDirectoryListing.Rows)
                        {
                            if (relativePath.StartsWith(dr["serverpath"].ToString()))
                            {
                                string id = dr["id"].ToString();
                                
                                // Replace swaps each occurrence of the serverpath text for the
                                // folder id, so the sent path starts with the id rather than the
                                // folder name.
                                relativePath = relativePath.Replace(dr["serverpath"].ToString(), id);

                                // Files and folders use different commands. Both branches break
                                // out of the loop, so at most one command is sent per call.
                                if (Isfile)
                                {
                                    SocketEngine.Send("mfwtosync=forcesyncfile/" + relativePath);
                                    break;
                                }
                                else
                                { 
                                    SocketEngine.Send("mfwtosync=forcesyncfolder/" + relativePath);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CallForceSyncFromExplorer = " + exp.Message, LoggingLevel.ERROR_LOG );
            }
        }

        /// <summary>
        /// Parameterless delegate used to queue UnlinkProcess, unlinkWhileRelinking, a preference
        /// window's UpdateUI and the icon-refresh lambda on the dispatcher.
        /// </summary>
        public delegate void UpdateDelegate();
        /// <summary>
        /// Handles the unlink API answer at Background priority on the dispatcher. A suspended
        /// domain or deactivated user starts logout and stops here. Otherwise the answer is mapped
        /// to "success" or an error text. "success" starts the frame's unlinkSync off the
        /// dispatcher thread. An error is shown in the preferences window when that was the
        /// request's associated object, and in the main window otherwise.
        /// </summary>
        internal void OnCallUnLinkSyncApiResponse(object sender)
        {
            try
            {
                if ((null != mainFrame))
                {
                    // Background priority lets pending input and rendering run before this handler
                    // does its work.
                    mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        try
                        {
                            SoldaFen request = (SoldaFen)sender;
                            // Removing this handler from the connector means it runs once for this
                            // request and is not called again by a later answer on the same
                            // connector.
                            request.mobjConnector.CallUnLinkSyncApiResponseEvent -= new FenroDorJsonConnector.NotifyCallUnLinkSyncApiResponseEvent(OnCallUnLinkSyncApiResponse);
                            string response = request.requestData.strResponse;
                            if (response != string.Empty)
                            {
                                // Only when the parsed answer has an error table is the
                                // blocked-account check made. A blocked account starts logout, and
                                // the unlink result is then not processed at all.
                                if (request.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
                                {
                                    System.Data.DataSet tempDataSet = request.mobjConnector.GetDataSetFromJSON(response);
                                    bool chkValue = mainFrame.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                    if (chkValue)
                                    {
                                        mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                                        {
                                            try
                                            {
                                                // doLogout runs through the delegate's BeginInvoke
                                                // on a thread-pool thread, while the error message
                                                // is built right away on the dispatcher.
                                                UpdateNotificationUIDelegate worker1 = new UpdateNotificationUIDelegate(mainFrame.footerUserControl.doLogout);

                                                worker1.BeginInvoke(null, null);
                                                mainFrame.getErrorMessageString(tempDataSet);
                                            }
                                            catch (Exception exp)
                                            {
                                                Helper.WriteToLogFile("MainFrameSync.cs  OnCallUnLinkSyncApiResponse Ex1_" + exp.Message, LoggingLevel.ERROR_LOG);
                                            }
                                        }));
                                        // Returning here skips the status reset, the request
                                        // release and the clearing of IsSyncIdReLinkAlreadyVisited
                                        // at the end of this handler.
                                        return;
                                    }
                                }
                            }
                            // The request's associateObject decides where a failure is shown, and
                            // it is passed on unchanged to unlinkSync on success.
                            object windowObject = (object)request.requestData.associateObject;
                            string parameters;
                            // The answer is parsed even when it is the plain text "OK". The parsed
                            // set is read only on the failure branch.
                            System.Data.DataSet dsApiResponse = request.mobjConnector.GetDataSetFromJSON(response);
                            if (response == "OK")
                            {
                                // An empty SyncUniqueId makes SetFenroDorConfigured report not
                                // configured from now on.
                                DocUserConfig.document.SyncUniqueId = string.Empty;
                                parameters = "success";
                            }
                            else
                            {
                                // With an error table, the first row's message is shown. Without
                                // one, a "404NOTFOUND" server error is treated as success, so the
                                // local unlink still runs. Any other failure gets the generic
                                // retry text, and every failure is written to the crash log.
                                if (dsApiResponse.Tables.Contains("error"))
                                    parameters = dsApiResponse.Tables["error"].Rows[0]["message"].ToString();
                                else
                                    parameters = (request.requestData.strServerError == "404NOTFOUND") ? "success" : "Unable to unlink your computer at this time. Please try again!.";
                                Helper.WriteToLogFile("Unlink API Failed!! SyncResult: " + parameters, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                            }

                            // The frame's unlinkSync is started through BeginInvoke on a
                            // DoWorkDelegateforSync, so it runs on a thread-pool thread and this
                            // dispatcher action returns without waiting for it.
                            if (parameters == "success")
                            {
                                DoWorkDelegateforSync del = new DoWorkDelegateforSync(mainFrame.unlinkSync);
                                del.BeginInvoke(windowObject, null, null);
                            }
                            else if (windowObject is FenroDorPreferencesWindow)
                            {
                                // The progress bar is hidden and the setup button shown again
                                // before the error box, so the preferences window is left ready
                                // for another attempt.
                                FenroDorPreferencesWindow spWindow = (FenroDorPreferencesWindow)windowObject;
                                spWindow.syncProgressBar.Visibility = Visibility.Collapsed;
                                spWindow.btnSetupSync.Visibility = Visibility.Visible;
                                ConnectorHelper.ShowMessage(parameters, "Office Chat", "OK", "Error", spWindow, string.Empty);
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage(parameters, "Office Chat", "OK", "Error", mainFrame.mainApplicationWindowObject, string.Empty);
                            }
                            // These steps run after success and after failure alike. Clearing
                            // IsSyncIdReLinkAlreadyVisited lets ReLinkSync and StopSyncOnRequest
                            // act again later.
                            Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Office Chat";
                            request.nullifySoldaFenDataObject(request);
                            mainFrame.IsSyncIdReLinkAlreadyVisited = false;
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("MainFrameSync.cs  OnCallUnLinkSyncApiResponse Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs OnCallUnLinkSyncApiResponse = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Removes the local sync setup. It clears MangoSync.cfg and the synced-folder list, stops
        /// each running FenroDorSync process, deletes sync config and database files, then queues
        /// UI resets on the dispatcher. windowObject picks the reset: a preferences window, passed
        /// in or already open, gets UnlinkProcess plus its UpdateUI. Any other object gets
        /// unlinkWhileRelinking, and null gets an inline reset. It sleeps 3 seconds per running
        /// process and waits for each to exit, so it blocks its caller for that time.
        /// </summary>
        internal void UnlinkSync(object windowObject)
        {
            try
            {
                if (null != mainFrame)
                {
                    mainFrame.ClearMangoSyncCFGFile();

                    // Once the in-memory list is empty, SetFenroDorConfigured reports not
                    // configured from here on, whatever SyncUniqueId holds.
                    FileUtilities.FenrodorSyncedFolderList.Clear();
                    Helper.GetFenroDorSyncFolderListFile(true);

                    // Every process on the machine is listed and filtered by name, so each
                    // FenroDorSync instance found is stopped in turn.
                    var myProcesses = Process.GetProcesses();

                    foreach (Process p in myProcesses)
                    {
                        if (p.ProcessName == "FenroDorSync")
                        {
                            // For each instance the order is: wait 3 seconds, call
                            // StartKillFenroDorSyncJob, send quit, then WaitForExit with no
                            // timeout, and only after the exit StopKillFenroDorSyncsJob. The
                            // unlink does not continue until that process has ended.
                            Thread.Sleep(3000);
                            mainFrame.StartKillFenroDorSyncJob();
                            SocketEngine.Send("mfwtosync=quit");
                            p.WaitForExit();
                            mainFrame.StopKillFenroDorSyncsJob();
                            Helper.WriteToLogFile("Sent quit, Successfully Killed FenroDorSync.exe & now Waiting For Lock to Acquire unlinkSync _DBLock", LoggingLevel.DEBUG_LOG);
                            // The lock body only writes log lines. Acquiring _DBLock here works as
                            // a barrier: unlinking cannot go past this point while another holder,
                            // such as StartTraversing's ignore-database write or the database
                            // unlink in deleteFenroDorSyncRelatedFiles, is still inside its own
                            // lock block.
                            lock (MainWindow._DBLock)
                            {
                                try
                                {
                                     Helper.WriteToLogFile("Lock unlinkSync _DBLock", LoggingLevel.DEBUG_LOG);
                                }
                                catch (Exception exp)
                                {
                                    Helper.WriteToLogFile("unlinkSync ex=Lock" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                                }
                                finally
                                {
                                     Helper.WriteToLogFile("Released Lock unlinkSync _DBLock ", LoggingLevel.DEBUG_LOG);
                                }
                            }
                            // The account config file is deleted only inside this loop, so only
                            // when a FenroDorSync process was running at unlink time.
                            if (File.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg"))
                            {
                                File.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg");
                            }
                            // The frame's ClearSyncData runs once per stopped process. With no
                            // FenroDorSync process running, this call and the config delete above
                            // are both skipped.
                            mainFrame.ClearSyncData();
                        }
                    }

                    // A failed cleanup is tried a second time. If the second attempt throws too,
                    // the outer catch ends the method, skipping every UI reset below and leaving
                    // isUnlinkButtonPressed unchanged.
                    try
                    {
                        mainFrame.deleteFenroDorSyncRelatedFiles();
                    }
                    catch (Exception)
                    {
                        mainFrame.deleteFenroDorSyncRelatedFiles();
                    }

                    if (null != windowObject)
                    {
                        if (windowObject is FenroDorPreferencesWindow)
                        {
                            FenroDorPreferencesWindow window = (FenroDorPreferencesWindow)windowObject;
                            MainFrame.isFenroDorSyncConfigured = false;
                            // Both actions are queued at Normal priority in this order, so the
                            // frame's sync state is reset before the window's UpdateUI reads it.
                            mainFrame.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (UpdateDelegate)UnlinkProcess);
                            mainFrame.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (UpdateDelegate)window.UpdateUI);

                        }
                        else if (null != UC_HeaderTabs.preferenceWindow)
                        {
                            MainFrame.isFenroDorSyncConfigured = false;
                            mainFrame.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (UpdateDelegate)UnlinkProcess);
                            mainFrame.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (UpdateDelegate)UC_HeaderTabs.preferenceWindow.UpdateUI);

                        }
                        else
                        {
                            // Here the configured flag is not cleared right away.
                            // unlinkWhileRelinking clears it when it runs on the dispatcher.
                            mainFrame.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (UpdateDelegate)unlinkWhileRelinking);
                        }

                    }
                    else
                    {
                        // With no window, the flag is cleared now and the queued reset matches
                        // unlinkWhileRelinking, apart from its StopSync call.
                        MainFrame.isFenroDorSyncConfigured = false;
                        mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                        {
                            try
                            {
                                Helper.WriteToLogFile("Calling unlinkSync-----4  ", LoggingLevel.ERROR_LOG);
                                mainFrame.setPauseResumeSyncMenuStatus(false);
                                mainFrame.setForceSyncMenuStatus(false);
                                mainFrame.refreshAfterSyncOpration(true);
                                mainFrame.gridMessage.Visibility = Visibility.Collapsed;
                                mainFrame.OpensyncSummary();
                                mainFrame.SetSyncTaskBarIconVisible(false);
                                mainFrame.fileSyncControl.ClearData();
                                mainFrame.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                                mainFrame.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = false;
                            }
                            catch (Exception exp)
                            {
                                Helper.WriteToLogFile("MainFrameSync.cs  UnlinkSync Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                            }
                        }));
                    }

                    // The summary clear, the hidden taskbar icon and the reset of
                    // isUnlinkButtonPressed happen for every windowObject. Clearing the button
                    // flag lets ReLinkSync and StopSyncOnRequest run again.
                    mainFrame.ClearMangoSyncSummary();
                    mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        try
                        {
                            mainFrame.SetSyncTaskBarIconVisible(false);
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("MainFrameSync.cs  UnlinkSync Ex1_" + exp.Message, LoggingLevel.ERROR_LOG);
                        }
                    }));
                    mainFrame.isUnlinkButtonPressed = false;
                    Helper.WriteToLogFile("--Unlink Completed--", LoggingLevel.DEBUG_LOG);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs UnlinkSync = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Dispatcher-side reset after an unlink. It stops sync with IsSyncSummaryCheckClose set,
        /// clears isFenroDorSyncConfigured, then turns off the pause/resume and force-sync menus
        /// and refreshes the saved config with isUnlinkSync true. It shows the summary pane and
        /// clears the list. The flag is cleared before OpensyncSummary because OpensyncSummary in
        /// this class chooses the not-synced layout from that flag.
        /// </summary>
        public void unlinkWhileRelinking()
        {
            try
            {
                Helper.WriteToLogFile("Calling unlinkSync-----5  ", LoggingLevel.ERROR_LOG);
                // StopSync with pause and updateSelectiveSync both false takes its full-stop
                // branch, which sends quit and resets the tray icon to Normal.
                mainFrame.StopSync(false, false, true);
                MainFrame.isFenroDorSyncConfigured = false;

                mainFrame.setPauseResumeSyncMenuStatus(false);
                mainFrame.setForceSyncMenuStatus(false);
                mainFrame.refreshAfterSyncOpration(true);
                mainFrame.gridMessage.Visibility = Visibility.Collapsed;
                mainFrame.OpensyncSummary();
                mainFrame.SetSyncTaskBarIconVisible(false);
                mainFrame.fileSyncControl.ClearData();
                mainFrame.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                mainFrame.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = false;
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs  unlinkWhileRelinking Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }       

        /// <summary>
        /// Same dispatcher reset as unlinkWhileRelinking, with the frame's ResetSyncMenuProcess
        /// added between hiding the message bar and showing the summary. It is queued by
        /// UnlinkProcess callers before the preference window's UpdateUI.
        /// </summary>
        public void UnlinkProcess()
        {
            try
            {
                mainFrame.StopSync(false, false, true);
                MainFrame.isFenroDorSyncConfigured = false;

                mainFrame.setPauseResumeSyncMenuStatus(false);
                mainFrame.setForceSyncMenuStatus(false);
                mainFrame.refreshAfterSyncOpration(true);
                mainFrame.gridMessage.Visibility = Visibility.Collapsed;
                mainFrame.ResetSyncMenuProcess();
                mainFrame.OpensyncSummary();
                mainFrame.SetSyncTaskBarIconVisible(false);
                mainFrame.fileSyncControl.ClearData();

                mainFrame.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                mainFrame.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = false;
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs  UnlinkProcess Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Starts an unlink request with this computer's SYNC_COMPUTER_UNIQUE_ID. No local cleanup
        /// happens here. OnCallUnLinkSyncApiResponse does it when the server answers with success.
        /// The handler is attached before the call, so even an answer that arrives at once is
        /// delivered.
        /// </summary>
        internal void CallUnlinkSyncAPIandUpdateUI(object windowObject)
        {
            try
            {
                if (null != mainFrame)
                {
                    Helper.WriteToLogFile("--Unlink Sync Triggered--", LoggingLevel.DEBUG_LOG);
                    // A new connector per request, so the event subscription belongs to this one
                    // unlink only.
                    FenroDorJsonConnector connectorObject = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                    connectorObject.CallUnLinkSyncApiResponseEvent += new FenroDorJsonConnector.NotifyCallUnLinkSyncApiResponseEvent(OnCallUnLinkSyncApiResponse);
                    connectorObject.CallUnLinkSyncApi(Constants.SYNC_COMPUTER_UNIQUE_ID, "UnLinkSync", windowObject);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CallUnlinkSyncAPIandUpdateUI = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Makes the folders config directory match FenrodorSyncedFolderList. Each listed folder's
        /// config file, named by the id at index 0 of its entry, is kept when present or recreated
        /// through the frame's CreateSyncFolderFile. Every other file in that directory is then
        /// deleted. When an entry fails, its file is not added to the keep list, so an existing
        /// file for it is removed in the second pass.
        /// </summary>
        internal void CheckandsetSyncedFoldersAreValid()
        {
            try
            {
                if ((null != mainFrame))
                {
                    // Full paths of the config files to keep, built in the same form
                    // Directory.GetFiles returns below, so Except can compare them as plain
                    // strings.
                    System.Collections.Generic.List<string> syncedCFG_List = new System.Collections.Generic.List<string>();
                    ArrayList psyncedFolderList = null;
                    foreach (string spath in FileUtilities.FenrodorSyncedFolderList.Keys)
                    {
                        try
                        {
                            psyncedFolderList = (ArrayList)FileUtilities.FenrodorSyncedFolderList[spath];
                            string siD = psyncedFolderList[0].ToString();
                            if (File.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + siD))
                            {
                                syncedCFG_List.Add(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + siD);
                            }
                            else
                            {
                                // A listed folder without a config file gets one written for it,
                                // and the new path is kept, so the second pass leaves it in place.
                                Helper.WriteToLogFile("Creating CFG file for Synced folder ::" + spath, LoggingLevel.ERROR_LOG);
                                mainFrame.CreateSyncFolderFile(spath, siD);
                                syncedCFG_List.Add(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + siD);
                            }
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("checkandsetSyncedFoldersAreValid e1::" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }
                    }

                    // GetFiles combines the given folder path with each file name, giving paths in
                    // exactly the form stored in syncedCFG_List. A missing folders directory
                    // throws here and the outer catch ends the method with nothing deleted.
                    string[] cfgFiles = Directory.GetFiles(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders", "*.*", System.IO.SearchOption.TopDirectoryOnly);
                    foreach (string mfile in cfgFiles.Except(syncedCFG_List.ToArray()))
                    {
                        try
                        {
                            Helper.WriteToLogFile("deleting not Synced CFG file ::" + mfile, LoggingLevel.ERROR_LOG);
                            // Each unwanted file is deleted on its own. A failure is logged and
                            // the loop moves on to the next file.
                            System.IO.File.Delete(mfile);
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("checkandsetSyncedFoldersAreValid e2::" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CheckandsetSyncedFoldersAreValid = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        internal void CheckConfigFileProp()
        {
            try
            {
                if ((null != mainFrame))
                {
                    if (File.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg"))
                    {
                        string cfg = File.ReadAllText(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg");

                        bool cfgExists;
                        string curUrl = string.Empty;
                        // A URL starting with "http" is kept as is, so both http and https
                        // addresses keep their own scheme.
                        if (mainFrame.CurrentSite.URL.StartsWith("https") || mainFrame.CurrentSite.URL.StartsWith("http"))
                        {
                            curUrl = mainFrame.CurrentSite.URL;
                        }
                        else
                        {
                            curUrl = "https://" + mainFrame.CurrentSite.URL;
                        }
   
                        // Both texts are found with Contains, so they may appear anywhere in the
                        // file and in either order.
                        cfgExists = cfg.Contains("url=" + curUrl) && cfg.Contains("user=" + mainFrame.CurrentSite.UserID);

                        if (!cfgExists)
                        {
                            Helper.WriteToLogFile("DeleteConfigFile ::", LoggingLevel.DEBUG_LOG);
                            System.IO.File.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg");
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CheckConfigFileProp = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

       

        /// <summary>
        /// True only when the matching folder under the local sync root exists and holds at least
        /// one file at any depth. An empty folder, or one holding only subfolders, gives false.
        /// Example: "/Team/Docs" is checked as "&lt;USERFOLDERPATH&gt;\FenroDorSync\Team\Docs". The
        /// root is created when missing, and errors give false.
        /// </summary>
        internal bool CheckFolderPresentInFenroDorSync(string folderName)
        {
            bool isSync = false;
            try
            {
                if ((null != mainFrame))
                {
                    // The root is USERFOLDERPATH with trailing backslashes removed plus
                    // "\FenroDorSync", the same root that CreateSyncFolderFile and GetFolder
                    // build.
                    string PathFenroDorSync = Constants.USERFOLDERPATH;
                    // Remove "\\" at the end (if there)  
                    PathFenroDorSync = PathFenroDorSync.TrimEnd('\\');
                    PathFenroDorSync = PathFenroDorSync + "\\FenroDorSync";
                    if (!Directory.Exists(PathFenroDorSync)) { Directory.CreateDirectory(PathFenroDorSync); }
                    // Leading slashes are dropped and forward slashes turned into backslashes, so
                    // the server path maps onto the local tree.
                    string dir = PathFenroDorSync + "\\" + folderName.TrimStart('/').Replace('/', '\\');
                    if (Directory.Exists(dir))
                    {
                        // AllDirectories walks the whole subtree. An unreadable subfolder throws,
                        // and the method then returns false.
                        string[] files = Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories);
                        if (files.Length > 0)
                        {
                            isSync = true;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CheckFolderPresentInFenroDorSync = " + exp.Message, LoggingLevel.ERROR_LOG);
            }

            return isSync;
        }

        /// <summary>
        /// Checks on disk only: true when the config folder, its folders subfolder and at least one
        /// file in it all exist. The result starts as true, so a null frame, or an exception thrown
        /// before a check fails, yields true. CheckIconHandlerRegistry uses it to decide whether to
        /// offer the icon dialog.
        /// </summary>
        internal bool CheckSyncConfiguredOrNot()
        {
            bool isConfigured = true;
            try
            {
                if ((null != mainFrame))
                {
                    // Each later check runs only while the earlier ones have passed, so a missing
                    // parent folder is never probed further.
                    if (!Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                    {
                        isConfigured = false;
                    }
                    if (isConfigured)
                    {
                        if (!Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders"))
                        {
                            isConfigured = false;
                        }
                    }
                    if (isConfigured)
                    {
                        DirectoryInfo cfgdir = new DirectoryInfo(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders");
                        // Only files directly in folders count. Subfolders inside it do not make
                        // sync configured.
                        if ((cfgdir.GetFiles()).Length == 0)
                        {
                            isConfigured = false;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CheckSyncConfiguredOrNot = " + exp.Message, LoggingLevel.ERROR_LOG);
            }

            return isConfigured;
        }

        /// <summary>
        /// Truncates MangoSync.cfg in the application data folder to empty rather than deleting it.
        /// The file keeps existing, and nothing is created when it is missing. The final log line
        /// is written even when the frame is null or the write failed.
        /// </summary>
        internal void ClearMangoSyncCFGFile()
        {
            try
            {
                if ((null != mainFrame))
                {
                    if (File.Exists(Path.Combine(Helper.GetBelveTecApplicationDataPath(), "MangoSync.cfg")))
                    {
                        File.WriteAllText(Path.Combine(Helper.GetBelveTecApplicationDataPath(), "MangoSync.cfg"), "");
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ClearMangoSyncCFGFile = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
            Helper.WriteToLogFile("Cleared MangoSync.cfg file", LoggingLevel.DEBUG_LOG);
        }

        /// <summary>
        /// Truncates MangoSync.cfg's sibling MangoSync.db in the same way, leaving an empty file in
        /// place. A missing file is not created.
        /// </summary>
        internal void ClearMangoSyncDBFile()
        {
            try
            {
                if ((null != mainFrame))
                {
                    if (File.Exists(Path.Combine(Helper.GetBelveTecApplicationDataPath(), "MangoSync.db")))
                    {
                        File.WriteAllText(Path.Combine(Helper.GetBelveTecApplicationDataPath(), "MangoSync.db"), "");
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ClearMangoSyncDBFile = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Empties the in-memory activity table under its own lock, then calls
        /// Helper.GetMangoSyncSummaryPath with true. That is the same call
        /// ClearSyncFolderListCompletely makes when resetting sync history.
        /// </summary>
        internal void ClearMangoSyncSummary()
        {

            try
            {
                if ((null != mainFrame))
                {
                   
                        if (Constants.FENRODORSYNC_ACTIVITY != null)
                        {
                            lock (Constants.FENRODORSYNC_ACTIVITY)
                            {
                                try
                                {
                                    // A failure in Clear is written to the crash log, and the lock
                                    // is released as the block ends.
                                    Constants.FENRODORSYNC_ACTIVITY.Clear();
                                }
                                catch (Exception exp)
                                {
                                    Helper.WriteToLogFile("ClearMangoSyncSummary ex=Lock" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                                }
                            }

                        }
                        Helper.GetMangoSyncSummaryPath(true);
                    

                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ClearMangoSyncSummary = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Resets the live-progress statics shown while a sync runs. Start time goes to
        /// default(DateTime), the synced-path list to a new empty list, counts and sizes to 0, and
        /// speed, file name, size units and operation to empty text. A new list object replaces the
        /// old one, so code still holding the old reference keeps its contents.
        /// </summary>
        internal void ClearRuntimeData()
        {
            try
            {
                if ((null != mainFrame))
                {
                    Constants.FENRODOR_STARTSYNC_TIME = new DateTime();
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_PATH = new List<string>();
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT = 0;
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTTRANSMISSIONSPEED = "";
                    Constants.FENRODORSYNC_TXTCURRENTSYNCING_SINGLEFILE = "";
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILECOUNT = 0;
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE = 0;
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE = 0;
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE_TYPE = string.Empty;
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE_TYPE = string.Empty;
                    Constants.FENRODORSYNC_CURRENT_OPERATION = string.Empty;
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ClearRuntimeData = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Does more than ClearRuntimeData: it also sets the status text to "Syncing" and clears
        /// currentSyncingFolder_Name. StartSyncAnimation and StopSync read that name to choose
        /// between "Preparing to sync -  name" and "Syncing".
        /// </summary>
        internal void ClearSyncData()
        {
            try
            {
                if ((null != mainFrame))
                {
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Syncing";
                    MainFrame.currentSyncingFolder_Name = "";

                    ClearRuntimeData();
                    Helper.WriteToLogFile("ClearSyncData done", LoggingLevel.DEBUG_LOG);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ClearSyncData = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Writes one config section for a folder to sw and adds its id to the frame's pending
        /// add-folder command. localPath is the parent of createFolder plus the last segment of
        /// folderName, and targetPath is "/" plus folderName. Example: createFolder
        /// "C:\U\FenroDorSync\My Drive", folderName "My Drive" and id "R" give the header "[R]", a
        /// localPath from "C:/U/FenroDorSync\\My Drive" and a targetPath from "/My Drive". The
        /// writer is disposed here, and a caller's later using disposal is harmless for
        /// StreamWriter.
        /// </summary>
        internal void CreateFolderConfigFile(StreamWriter sw, string createFolder, string folderName, string folderID, bool disable)
        {
            try
            {
                if ((null != mainFrame))
                {
                    createFolder = createFolder.Replace('\\', '/');
                    // createFolder needs at least one separator. With none, LastIndexOf returns
                    // -1, Substring throws, and the catch logs it before anything is written.
                    int lastindexoftheslash = createFolder.LastIndexOf('/');
                    createFolder = createFolder.Substring(0, lastindexoftheslash);

                    // LastIndexOf returns -1 for a name with no '/', so the +1 makes the whole
                    // name the final segment.
                    string Filename = folderName.Substring(folderName.LastIndexOf('/') + 1);
                    createFolder = createFolder + "\\\\" + Filename;

                    // Trailing dots are trimmed from the local path only. targetPath keeps
                    // folderName unchanged.
                    createFolder = createFolder.TrimEnd('.');
                    //Create Section header
                    sw.WriteLine("[" + folderID + "]");

                    //localPath=
                    sw.WriteLine("localPath=\"" + Helper.UrlEncodeOpenSyncCFGTargetandLocalPath(createFolder) + "\"");
                    //targetPath=
                    sw.WriteLine("targetPath=\"/" + Helper.UrlEncodeOpenSyncCFGTargetandLocalPath(folderName) + "\"");
                    //backend=
                    sw.WriteLine("backend=owncloud");
                    //connection=
                    sw.WriteLine("connection=FenroDorSync");

                    // paused=true is written only when disable is set. Both callers in this class
                    // pass false.
                    if (disable)
                        sw.WriteLine("paused=true");

                    //Flush new properties to config file
                    sw.Flush();
                    sw.Dispose();

                    // AddFolders_IDs builds up ids across calls, for example
                    // "mfwtosync=addfolder/R/42" after two calls. StartUpdate sends it once
                    // through SocketEngine and then resets it to empty.
                    if (mainFrame.AddFolders_IDs == string.Empty)
                    {
                        mainFrame.AddFolders_IDs = "mfwtosync=addfolder";
               
                    }
                    mainFrame.AddFolders_IDs = mainFrame.AddFolders_IDs + "/" + folderID;

                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CreateFolderConfigFile = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Every per-folder config is wiped first, so the root entry is the only one left. An empty
        /// id becomes "R", and the local folder is "&lt;USERFOLDERPATH&gt;\FenroDorSync\My Drive".
        /// </summary>
        internal void CreateFenroDorSyncRootFolderFile(string folderID)
        {
            try
            {
                if ((null != mainFrame))
                {
                    // The config folder and its folders subfolder are created when missing, so
                    // File.CreateText below has a directory to write into.
                    if (!Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                        Directory.CreateDirectory(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH);

                    if (!Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders"))
                        Directory.CreateDirectory(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders");

                    // The frame's wipe runs before the root file is checked, so any per-folder
                    // file with another id is gone before the root section is written.
                    mainFrame.delete_fenrodorsync_config_folder_data();
                    if (folderID == string.Empty)
                        folderID = "R";
                
                    // For example, folderID "R" gives the file "<config>\folders\R".
                    string FullPath = Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + folderID;

                      
                    // Normally the file is absent after the wipe. If the wipe left it in place,
                    // the old file is kept and no new section is written.
                    if (!File.Exists(FullPath))
                    {
                        using (StreamWriter sw = File.CreateText(FullPath))
                        {
                            string PathFenroDorSync = Constants.USERFOLDERPATH;
                            // Remove "\\" at the end (if there)  
                            PathFenroDorSync = PathFenroDorSync.TrimEnd('\\');
                            PathFenroDorSync = PathFenroDorSync + "\\FenroDorSync\\My Drive";
                            if (!Directory.Exists(PathFenroDorSync)) { Directory.CreateDirectory(PathFenroDorSync); }
                            var myDriveFolder = PathFenroDorSync;
                            if (!Directory.Exists(myDriveFolder))
                            {
                                Directory.CreateDirectory(myDriveFolder);
                            }
                            string createFolder = myDriveFolder;
                            createFolder.Replace('/', '\\');
                            // Passes the My Drive path and the name "My Drive".
                            // CreateFolderConfigFile rebuilds localPath as the sync root plus "My
                            // Drive" and queues folderID for the add-folder command.
                            mainFrame.CreateFolderConfigFile(sw, createFolder, "My Drive", folderID, false);
                        }
                    }
                 }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CreateFenroDorSyncRootFolderFile = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Ensures a config file named by folderID exists under folders and that the folder is in
        /// FenrodorSyncedFolderList. The list entry is [0] id, [1] local path, [2] status, starting
        /// at "0". An existing file is kept unless its targetPath line differs, ignoring case, from
        /// both accepted forms. A differing line also sets forceSyncexe.
        /// </summary>
        internal void CreateSyncFolderFile(string folderName, string folderID)
        {
            try
            {
                if ((null != mainFrame))
                {
                    // Config directories are created first, so the existence check and the write
                    // below have a folder to work in.
                    if (!System.IO.Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                        System.IO.Directory.CreateDirectory(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH);

                    if (!System.IO.Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders"))
                        System.IO.Directory.CreateDirectory(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders");

                    // This first accepted form encodes folderName as given, with its leading slash
                    // and without quotes. The second form, built below from the trimmed name, is
                    // "/" plus the encoded name in quotes, which is what CreateFolderConfigFile
                    // writes.
                    string targetPath = "targetPath=" + Helper.UrlEncodeOpenSyncCFGTargetandLocalPath(folderName);
                    //----targetPath&localpath start
                    folderName = folderName.TrimStart('/');
                    folderName.Replace("/", "\\");
                    // The list key is "/" plus the trimmed name. Both "Team/Docs" and "/Team/Docs"
                    // give "/Team/Docs".
                    string srelativePath = "/" + folderName;
                    //----targetPath&localpath End

                    string FullPath = Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + folderID;
                    // True means the config file must be written. It stays true for a missing file
                    // and is re-decided below for an existing one.
                    bool isCreateFile = true;
                    if (File.Exists(FullPath))
                    {
                        try
                        {
                            isCreateFile = false;
                            string sRelativeTargetPath = "targetPath=\"/" + Helper.UrlEncodeOpenSyncCFGTargetandLocalPath(folderName) + "\"";
                            // Only targetPath lines are compared. A file with no targetPath line
                            // is kept unchanged, and any mismatching line marks the whole file for
                            // rewriting.
                            foreach (string line in File.ReadAllLines(FullPath))
                            {
                                if (line.StartsWith(@"targetPath="))
                                {
                                    if ((line.ToUpper() != targetPath.ToUpper()) && (line.ToUpper() != sRelativeTargetPath.ToUpper()))
                                    {
                                        isCreateFile = true;
                                        MainFrame.forceSyncexe = true;
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            // An unreadable existing file is rewritten rather than trusted.
                            isCreateFile = true;
                            Helper.WriteToLogFile("MAinframe CreateFolderFile File.Exists=" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }
                    }

                    string PathFenroDorSync = Constants.USERFOLDERPATH;
                    // Remove "\\" at the end (if there)  
                    PathFenroDorSync = PathFenroDorSync.TrimEnd('\\');
                    PathFenroDorSync = PathFenroDorSync + "\\FenroDorSync";
                    if (!Directory.Exists(PathFenroDorSync)) { Directory.CreateDirectory(PathFenroDorSync); }

                    // The local folder is the sync root plus the trimmed name. For "Team/Docs"
                    // this is "...\FenroDorSync\Team/Docs", and Windows accepts the mixed
                    // separators when creating it.
                    var myDriveFolder = PathFenroDorSync + "\\" + folderName;
                    // This must run before the folder is created below.
                    // setFenroDorSyncFolderEmptyFlag looks at the top-level directories of the sync
                    // root, so creating the new folder first would make an empty root look
                    // non-empty. The result is consumed later by doOpenFenroDorSyncfolderActivity.
                    if (!MainFrame.isFenroDorSyncConfigured && MainFrame.isSyncedUsingSelectiveScreen)
                    {
                        try
                        {
                            mainFrame.setFenroDorSyncFolderEmptyFlag();
                        }
                        catch (Exception exp)
                        {
                            // On failure syncedDirList is set to null, so
                            // doOpenFenroDorSyncfolderActivity later has no list of existing
                            // folders to offer.
                            MainFrame.syncedDirList = null;
                            Helper.WriteToLogFile("MAinframe CreateFolderFile setFenroDorSyncFolderEmptyFlag ex=" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }
                    }
                    if (!Directory.Exists(myDriveFolder))
                    {
                        // CreateDirectory also creates any missing parents, so a nested path such
                        // as "Team/Docs" is made in one call.
                        Directory.CreateDirectory(myDriveFolder);
                    }
                    if (isCreateFile)
                    {
                        // File.CreateText creates or truncates the file, so a rewrite replaces the
                        // whole section rather than adding another one.
                        using (StreamWriter sw = System.IO.File.CreateText(FullPath))
                        {
                            myDriveFolder.Replace('/', '\\');
                            mainFrame.CreateFolderConfigFile(sw, myDriveFolder, folderName, folderID, false);
                        }
                    }

                    string ssyncedPathInLocalSystem;
                    ArrayList syncFolderlist;
                    // The list is touched only when "/" + folderName is missing. ContainsKey is
                    // checked again after the frame's CreateSyncFolderListForExplorerOperation
                    // runs, so if that call added the key, Add is not attempted with a duplicate.
                    if ((!FileUtilities.FenrodorSyncedFolderList.ContainsKey("/" + folderName)))
                    {
                        mainFrame.CreateSyncFolderListForExplorerOperation();
                         ssyncedPathInLocalSystem = myDriveFolder.Replace('/', '\\');
                        if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey(srelativePath))
                        {
                            // A new entry holds the id, the local path and the status "0".
                            // updateSyncStatus later resets the statuses "1" and "8" back to "0".
                            syncFolderlist = new ArrayList();
                            syncFolderlist.Add(folderID);
                            syncFolderlist.Add(ssyncedPathInLocalSystem);
                            syncFolderlist.Add("0");

                            if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey(srelativePath))
                            {
                                FileUtilities.FenrodorSyncedFolderList.Add(srelativePath, syncFolderlist);
                            }
                        }
                    }
                 }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CreateSyncFolderFile = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }


        /// <summary>
        /// Deletes every file directly inside the folders config directory. Subfolders are not
        /// entered. The first delete that throws ends the loop through the outer catch, leaving any
        /// later files in place.
        /// </summary>
        internal void delete_fenrodorsync_config_folder_data()
        {
            try
            {
                if (null != mainFrame)
                {
                    if (System.IO.Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                    {
                        if (System.IO.Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders"))
                        {
                            DirectoryInfo dir = new DirectoryInfo(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders");
                            System.IO.FileInfo[] files = dir.GetFiles();
                            foreach (System.IO.FileInfo file in files)
                            {
                                file.Delete();
                            }

                            // Logged only after every file was deleted, and only when the folders
                            // directory existed.
                            Helper.WriteToLogFile("Deleted Sync Config Files from Local/FenroDorSync folder.", LoggingLevel.DEBUG_LOG);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs delete_fenrodorsync_config_folder_data = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Deletion runs on its own STA thread, so this returns before it finishes. Nothing happens
        /// when fenrodorsyncHandler is null.
        /// </summary>
        internal void DeleteDatabase(string folderPath)
        {
            try
            {
                if ((null != mainFrame))
                {
                    // folderPath is captured by the lambda. fenrodorsyncHandler is read when the
                    // thread runs, not when this method is called.
                    Thread thread = new Thread(() =>
                    {
                        if (mainFrame.fenrodorsyncHandler != null)
                        {
                            mainFrame.fenrodorsyncHandler.DeleteDatabase_LocalFolder(folderPath);
                        }
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs DeleteDatabase = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// The whole &lt;USERFOLDERPATH&gt;\FenroDorSync folder is moved to the Recycle Bin when it
        /// exists.
        /// </summary>
        internal void deleteFoldersWhichAreNotSynced()
        {
            try
            {
                if ((null != mainFrame))
                {
                    string path = Constants.USERFOLDERPATH;
                    // Remove "\\" at the end (if there)  
                    path = path.TrimEnd('\\');
                    path = path + "\\FenroDorSync";
                    string syncedFolderPath = string.Empty;
                    ArrayList psyncedFolderList = null;

                    foreach (string spath in FileUtilities.FenrodorSyncedFolderList.Keys)
                    {
                        psyncedFolderList = (ArrayList)FileUtilities.FenrodorSyncedFolderList[spath];                      
                        syncedFolderPath += psyncedFolderList[1].ToString();
                    }

                    if (System.IO.Directory.Exists(path))
                        Helper.MoveToRecycleBin(path);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs deleteFoldersWhichAreNotSynced = " + exp.Message, LoggingLevel.ERROR_LOG);
            }

        }

        /// <summary>
        /// Removes local sync traces in this order: per-folder config files, then .csync_* files
        /// under the sync root, then the frame's folder status reset, then the sync database. The
        /// database unlink takes MainWindow._DBLock, so it cannot overlap the ignore-database write
        /// in StartTraversing, which takes the same lock.
        /// </summary>
        internal void deleteFenroDorSyncRelatedFiles()
        {
            try
            {
                if ((null != mainFrame))
                {
                    delete_fenrodorsync_config_folder_data();
                    delete_fenrodorsync_user_folder_data();
                    mainFrame.updateSyncStatus();

                    lock (MainWindow._DBLock)
                    {
                        try
                        {
                            // An UnLinkDB failure goes to the crash log, and leaving the block
                            // releases the lock in either case.
                            DatabaseManager.UnLinkDB();
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("deleteFenroDorSyncRelatedFiles ex=Lock" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }
                        finally
                        {
                            Helper.WriteToLogFile("Released Lock  deleteFenroDorSyncRelatedFiles _DBLock", LoggingLevel.ERROR_LOG);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs deleteFenroDorSyncRelatedFiles = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Deletes every file at any depth under the sync root whose name matches ".csync_*". A
        /// file that cannot be deleted is logged and skipped. There is no frame null check here. A
        /// missing root makes GetFiles throw, and the outer catch logs it.
        /// </summary>
        internal void delete_fenrodorsync_user_folder_data()
        {
            try
            {
                string path = Constants.USERFOLDERPATH;
                // Remove "\\" at the end (if there)  
                path = path.TrimEnd('\\');
                path = path + "\\FenroDorSync";
                // The pattern already limits results to .csync_ names, and the Contains test
                // inside the loop applies the same condition again.
                string[] files = System.IO.Directory.GetFiles(path, ".csync_*", SearchOption.AllDirectories);
                foreach (String s in files)
                {
                    try
                    {
                        if (s.Contains(".csync_"))
                        {
                            File.Delete(s);
                        }
                    }
                    catch (Exception exp)
                    {
                        Helper.WriteToLogFile("delete_fenrodorsync_user_folder_data " + exp.Message + "::" + exp.StackTrace, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("delete_fenrodorsync_user_folder_data " + exp.Message + "::" + exp.StackTrace, LoggingLevel.ERROR_LOG, writeCrashLog: true);
            }
        }

        /// <summary>
        /// Returns the free space, converted by Helper.GetFileSizeInGB, on the drive that holds
        /// FENRODORSYNCFOLDERPATH. DriveInfo uses the root of that path. Any failure, including a
        /// path DriveInfo cannot take as a drive, leaves 0.0, which ShowLowSyncSpaceDialogue then
        /// displays.
        /// </summary>
        internal double GetFenroDorFileLocalDriveSyncSpace()
        {
            double availSpace = 0.0;
            try
            {
                if ((null != mainFrame))
                {
                    try
                    {
                        DriveInfo CDrive = new DriveInfo(Constants.FENRODORSYNCFOLDERPATH);
                        availSpace = Helper.GetFileSizeInGB(CDrive.AvailableFreeSpace);
                    }
                    catch (Exception exp)
                    {
                        Helper.WriteToLogFile("GetFenroDorFileLocalDriveSyncSpace --Exception: " + exp.Message,
                          LoggingLevel.ERROR_LOG, writeCrashLog: true);
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs GetFenroDorFileLocalDriveSyncSpace = " + exp.Message, LoggingLevel.ERROR_LOG);
            }

            return availSpace;
        }

        /// <summary>
        /// Handles the item-link API answer on the dispatcher at Background priority. Unless the
        /// account is blocked, it collects the mlink values. requestData.updateUI then decides
        /// between opening them in the browser and copying them to the clipboard. When no mlink is
        /// found, the first error message is shown as a balloon tip on the main window's notify
        /// icon. Each success path logs a Sync Explorer analytics event with the item count.
        /// </summary>
        internal void OnGetMLinkResponse(object sender)
        {
            try
            {
                if ((null != mainFrame))
                {
                    mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        try
                        {
                            SoldaFen request = (SoldaFen)sender;
                            request.mobjConnector.getMLinkResponseEvent -= new FenroDorJsonConnector.NotifygetMLinkResponseEvent(OnGetMLinkResponse);
                            // A fresh connector is used only to parse the JSON below. No request
                            // is sent through it.
                            FenroDorJsonConnector connectorObject = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);

                            string response = request.requestData.strResponse;
                            // An empty answer skips both the blocked-account check and the result
                            // handling, and goes straight to releasing the request.
                            if (response != string.Empty)
                            {
                                if (request.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
                                {
                                    System.Data.DataSet tempDataSet = request.mobjConnector.GetDataSetFromJSON(response);
                                    bool chkValue = mainFrame.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                    if (chkValue)
                                    {
                                        mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                                        {
                                            try
                                            {
                                                UpdateNotificationUIDelegate worker1 = new UpdateNotificationUIDelegate(mainFrame.footerUserControl.doLogout);

                                                worker1.BeginInvoke(null, null);
                                                mainFrame.getErrorMessageString(tempDataSet);
                                            }
                                            catch (Exception exp)
                                            {
                                                Helper.WriteToLogFile("MainFrameSync.cs  OnGetMLinkResponse Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                                            }
                                        }));
                                        return;
                                    }
                                }
                            }
                            // updateUI on the request chooses the action: true opens the link,
                            // false copies it.
                            bool isOpenMLink = request.requestData.updateUI;

                            if (response != string.Empty)
                            {
                                string mlink = string.Empty;
                                string error_msg = string.Empty;
                                System.Data.DataSet dsApiResponse = connectorObject.GetDataSetFromJSON(response);
                                int itemsCount = 0;
                                // The tables are tried in order: "file", then "files", then
                                // "error". Only the first one present is read.
                                if (dsApiResponse.Tables["file"] != null)
                                {
                                    System.Data.DataTable dtAppLinks = dsApiResponse.Tables["file"];
                                    itemsCount = dtAppLinks.Rows.Count;
                                    // For "file", the loop breaks on its first pass when the
                                    // column exists, so only row 0's mlink is used. itemsCount
                                    // still holds the full row count for analytics.
                                    for (int i = 0; i < dtAppLinks.Rows.Count; i++)
                                    {
                                        if (dtAppLinks.Columns.Contains("mlink"))
                                        {
                                            mlink = dtAppLinks.Rows[i]["mlink"].ToString();
                                            break;
                                        }
                                    }
                                }
                                else if (dsApiResponse.Tables["files"] != null)
                                {
                                    System.Data.DataTable dtAppLinks = dsApiResponse.Tables["files"];
                                    itemsCount = dtAppLinks.Rows.Count;
                                    // For "files", each row's mlink is appended with
                                    // Environment.NewLine in between. Three rows with links a, b
                                    // and c give a, newline, b, newline, c, and itemsCount is 3.
                                    for (int i = 0; i < dtAppLinks.Rows.Count; i++)
                                    {
                                        if (dtAppLinks.Columns.Contains("mlink"))
                                        {
                                            if (mlink == string.Empty)
                                                mlink = dtAppLinks.Rows[i]["mlink"].ToString();
                                            else
                                                mlink += Environment.NewLine + dtAppLinks.Rows[i]["mlink"];
                                        }
                                    }
                                }
                                else if (dsApiResponse.Tables["error"] != null)
                                {
                                    System.Data.DataTable dtError = dsApiResponse.Tables["error"];

                                    // Only the first message found is kept. The column check
                                    // repeats per row, but the loop stops at the first row when
                                    // the column exists.
                                    for (int i = 0; i < dtError.Rows.Count; i++)
                                    {
                                        if (dtError.Columns.Contains("message"))
                                        {
                                            error_msg = dtError.Rows[i]["message"].ToString();
                                            break;
                                        }
                                    }
                                }

                                // A found mlink takes priority. The error text is shown only when
                                // no mlink was collected.
                                if (mlink != string.Empty)
                                {
                                    if (isOpenMLink)
                                    {
                                        Helper.LaunchURLInDefaultBrowser(mlink);
                                        GoogleAnalyticsLogger.LogEvent("Sync Explorer", "View on FenroDor web", "Count", itemsCount);
                                    }
                                    else
                                    {
                                        System.Windows.Clipboard.SetDataObject(mlink.ToString());
                                        GoogleAnalyticsLogger.LogEvent("Sync Explorer", "Get FenroDor Link", "Count", itemsCount);
                                    }
                                }
                                else if (error_msg != string.Empty)
                                {
                                    (mainFrame.mainApplicationWindowObject as MainWindow).MyNotifyIcon.ShowBalloonTip(mainFrame.resBundle.GetString("CommonResourceBundle", "str_dortevan"), error_msg, BalloonIcon.Info);
                                }
                            }
                            // The request data is released after every non-blocked answer,
                            // including empty ones.
                            request.nullifySoldaFenDataObject(request);
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("OnGetMLinkResponse Ex::" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs OnGetMLinkResponse = " + exp.Message, LoggingLevel.ERROR_LOG);
            }


        }

        /// <summary>
        /// Besides returning its answer, this sends a force-sync for each root folder it finds. The
        /// input may hold several paths separated by "|", and each is made relative to
        /// FENRODORSYNCFOLDERPATH. A path equal to a row's serverpath, for example "Team" with id
        /// "42", sends "mfwtosync=forcesyncfolder/42/" and makes the result true. Only exact
        /// matches count, so a path below a root returns false.
        /// </summary>
        internal bool IsRootSyncFolder(string relativePathstring)
        {
            bool bValue = false;
            try
            {
                if (null != mainFrame)
                {
                    if (relativePathstring != "")
                    {
                        // The root prefix and backslashes are replaced across the whole joined
                        // string before it is split, so every piece is already in server form.
                        relativePathstring = relativePathstring.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                        relativePathstring = relativePathstring.Replace('\\', '/');

                        // RemoveEmptyEntries drops empty pieces, so "a||b|" yields two paths.
                        string[] splitArr = new[] { "|" };
                        string[] arrPaths = relativePathstring.Split(splitArr, StringSplitOptions.RemoveEmptyEntries);
                        

                        foreach(string svalue in arrPaths) 
                        {
                            string relativePath = svalue;

                            // One listing row at most matches each path. The inner break moves on
                            // to the next path.
                            foreach (DataRow dr in mainFrame.fileSyncControl.mdtSyncDirectoryListing.Rows)
                            {
                                string id = dr["id"].ToString();
                                if (relativePath == dr["serverpath"].ToString())
                                {
                                    bValue = true;
                                    id = id + "/";
                                    relativePath = relativePath.Replace(dr["serverpath"].ToString(), id);

                                    // Replacing the serverpath with "id/" makes the command end in
                                    // a slash, for example "mfwtosync=forcesyncfolder/42/".
                                    SocketEngine.Send("mfwtosync=forcesyncfolder/" + relativePath);
                                    break;
                                }
                            }
                        
                        }
                    
                    }
                }                    
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs OnGetMLinkResponse = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
            return bValue;
        }

        internal void ConfigureSync()
        {
            try
            {
                if ((null != mainFrame))
                {


                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ConfigureSync = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Splits a token on '&lt;' into folder paths and hands them to GetFolder. An empty token,
        /// or one that is a single NUL character, is ignored. Example: "a/b&lt;c/d" gives "a/b" and
        /// "c/d".
        /// </summary>
        internal void FenroDorSync_Folder_Parsing(string token)
        {
            try
            {
                if (null != mainFrame)
                {
                    if (token != string.Empty && token != "\0")
                    {
                        string[] folders = token.Split('<');
                        GetFolder(folders);
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs FenroDorSync_Folder_Parsing = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Runs the frame's checkedSyncSuccessfullorNot through BeginInvoke in
        /// doOpenFenroDorSyncfolderActivity.
        /// </summary>
        private delegate void DoWorkDelegate();
        /// <summary>
        /// Runs the frame's unlinkSync on a thread-pool thread, passing the window that should
        /// receive the result.
        /// </summary>
        private delegate void DoWorkDelegateforSync(object window);
        /// <summary>
        /// On the dispatcher, adds a FenrodorSyncedFolderList entry for each file in the folders
        /// config directory that is not yet listed. There is no frame null check here.
        /// FenroDorSync_Folder_Parsing checks the frame before calling.
        /// </summary>
        internal void GetFolder(string[] folders)
        {
            mainFrame.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    // The names parsed from the token are kept in a local list that entries are
                    // removed from below.
                    System.Collections.Generic.List<string> syncFolderList = UpdateSyncFolderList(folders);

                    // With no config folder or folders subfolder, nothing is added to the list.
                    if (Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                    {
                        if (Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders"))
                        {
                            DirectoryInfo cfgdir = new DirectoryInfo(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders");
                            FileInfo[] dirFiles = cfgdir.GetFiles();
                            ArrayList syncFolderlist;
                            foreach (FileInfo dirFile in dirFiles)
                            {
                                string PathFenroDorSync = Constants.USERFOLDERPATH;
                                // Remove "\\" at the end (if there)  
                                PathFenroDorSync = PathFenroDorSync.TrimEnd('\\');
                                PathFenroDorSync = PathFenroDorSync + "\\FenroDorSync";
                                if (!Directory.Exists(PathFenroDorSync)) { Directory.CreateDirectory(PathFenroDorSync); }

                                // Config files are named by folder id, so these entries use that
                                // name for both key and local folder. File "42" gives the key
                                // "/42" and the path "...\FenroDorSync\42", with an empty id slot
                                // and status "0".
                                string ssyncedPathInLocalSystem = PathFenroDorSync + "\\" + dirFile.Name;
                                string srelativePath = "/" + dirFile.Name;
                                if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey(srelativePath))
                                {
                                    syncFolderlist = new ArrayList();
                                    string sfolwderstatus = string.Empty;
                                    syncFolderlist.Add(sfolwderstatus);
                                    syncFolderlist.Add(ssyncedPathInLocalSystem);
                                    syncFolderlist.Add("0");
                                    FileUtilities.FenrodorSyncedFolderList.Add(srelativePath, syncFolderlist);
                                }
                                syncFolderList.Remove(dirFile.Name);
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    Helper.WriteToLogFile("MainFrameSync.cs  GetFolder Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                }
            }
            ), null);


        }

        /// <summary>
        /// Keeps segment 4 of paths that split into exactly 6 parts on '/', unescaped, except
        /// "FenroDorStorage". Example: "p/q/r/s/My%20Docs/" gives "My Docs".
        /// </summary>
        private System.Collections.Generic.List<string> UpdateSyncFolderList(string[] Folders)
        {
            System.Collections.Generic.List<string> syncFolderList = new System.Collections.Generic.List<string>();
            foreach (string folder in Folders)
            {
                string thisPath = folder;
                string[] arrPath = thisPath.Split('/');
                // Only paths with exactly six '/' parts count. "p/q/r/s/Docs" without a trailing
                // slash has five parts and is skipped.
                if (arrPath.Count() == 6 && arrPath[4] != "FenroDorStorage")
                {
                    arrPath[4] = System.Uri.UnescapeDataString(arrPath[4]);
                    syncFolderList.Add(arrPath[4]);
                }
            }

            return syncFolderList;
        }
        /// <summary>
        /// On unlink, pause is forced off in the window, the document config and the checkbox.
        /// SetFenroDorConfigured runs before isFenroDorSyncEnabled is copied, so the saved flag
        /// reflects the recomputed state.
        /// </summary>
        internal void refreshAfterSyncOpration(bool isUnlinkSync)
        {
            try
            {
                if ((null != mainFrame))
                {
                    // Starts from the saved pause flag. Outside an unlink, the same value is
                    // written back unchanged.
                    bool isSyncPaused = DocUserConfig.document.pause;
                    if (isUnlinkSync)
                    {
                        mainFrame.mainApplicationWindowObject.pause = false;
                        isSyncPaused = false;
                        // ignoreSyncStatus is set on unlink. OnCallLinkSyncApiResponse and
                        // OnCallLinkSyncApiSyncSetupResponse set it back to false when a link
                        // answer arrives.
                        mainFrame.FileSyncStatusActivity.ignoreSyncStatus = true;
                        mainFrame.FileSyncStatusActivity.ChkPauseButton.IsChecked = false;
                    }

                    DocUserConfig.document.pause = isSyncPaused;
                    mainFrame.SetFenroDorConfigured();
                    DocUserConfig.document.isFenroDorSyncEnabled = MainFrame.isFenroDorSyncConfigured;
                    // The user document config is saved to disk only after both pause and
                    // isFenroDorSyncEnabled have their new values.
                    DocUserConfig.SaveUserDocumentConfig();
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs refreshAfterSyncOpration = " + exp.Message, LoggingLevel.ERROR_LOG);
            }

        }

        /// <summary>
        /// folderName here is a config file name, which is a folder id. The file is deleted, and
        /// the id is added to the frame's pending remove-folder command, for example
        /// "mfwtosync=removefolder/42/57" after two calls. A missing file adds nothing to that
        /// command.
        /// </summary>
        internal void RemoveFromConfigFolder(string folderName)
        {
            try
            {
                if ((null != mainFrame))
                {
                    if (File.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + folderName))
                    {
                        File.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + folderName);
                        // The command prefix is added only when the buffer is empty, so later ids
                        // extend the same command.
                        if (mainFrame.RemoveFolders_IDs == string.Empty)
                            mainFrame.RemoveFolders_IDs = "mfwtosync=removefolder";
                        mainFrame.RemoveFolders_IDs = mainFrame.RemoveFolders_IDs + "/" + folderName;
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs RemoveFromConfigFolder = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Only ever sets isSyncedfolderEmpty to true. A root with no top-level folders sets the
        /// flag. Otherwise those folders go to the frame's calculateSycedFolderList, which fills
        /// syncedDirList. doOpenFenroDorSyncfolderActivity later reads the flag and resets it to
        /// false. A missing root changes nothing.
        /// </summary>
        internal void setFenroDorSyncFolderEmptyFlag()
        {
            try
            {
                if ((null != mainFrame))
                {
                    if (Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                    {
                        // Only top-level directories are counted. Loose files in the root do not
                        // make it non-empty.
                        string[] dirs = Directory.GetDirectories(Constants.FENRODORSYNCFOLDERPATH, "*", System.IO.SearchOption.TopDirectoryOnly);
                        int dirscnt = dirs.Length;

                        if (dirscnt == 0)
                        {
                            MainFrame.isSyncedfolderEmpty = true;
                            return;
                        }
                        else
                        {
                            mainFrame.calculateSycedFolderList(dirs);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs setFenroDorSyncFolderEmptyFlag = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Switches to the synced-list layout and enables selective sync, pause/resume and force
        /// sync. It does not look at isFenroDorSyncConfigured or the pause flag, which
        /// OpensyncSummary does.
        /// </summary>
        public void setSyncSymmaryScreen()
        {
            try
            {
                if ((null != mainFrame))
                {
                    mainFrame.fileSyncControl.gridNotSync.Visibility = Visibility.Collapsed;
                    mainFrame.fileSyncControl.gridSyncedList.Visibility = Visibility.Visible;
                    mainFrame.FileSyncStatusActivity.Visibility = Visibility.Visible;
                    mainFrame.fileSyncFooterControl.Visibility = Visibility.Visible;
                    mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = true;
                    mainFrame.setPauseResumeSyncMenuStatus(true);
                    mainFrame.setForceSyncMenuStatus(true);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs setSyncSymmaryScreen = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        internal void ShowLowSyncSpaceDialogue()
        {
            try
            {
                if ((null != mainFrame))
                {
                    // The free-space figure comes from GetFenroDorFileLocalDriveSyncSpace, so it
                    // shows 0 when the drive cannot be read.
                    string message = string.Format("Sync is Paused due to insufficient space left on the disk ({0}GB left).You can make space by removing some folders from the Synced Folder List or running the Windows Disk Cleanup utility.Once you are done, use 'Resume Sync' to restart syncing.\n\nGo to Sync Preferences to change the minimum disk space setting.", GetFenroDorFileLocalDriveSyncSpace());
                    string heading = string.Format("Insufficent Disk Space for Sync", mainFrame.resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    message = string.Format(message, mainFrame.resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    // The OkCancel dialog is owned by the main window. Its answer is read from
                    // ConnectorHelper.mstrResult afterwards.
                    ConnectorHelper.ShowMessage(message, heading, "OkCancel", "Exclamation", (mainFrame.mainApplicationWindowObject as MainWindow), string.Empty);
                    bool okRespond = ConnectorHelper.mstrResult.ToUpper() == "YES" ? true : false;
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ShowLowSyncSpaceDialogue = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// The work runs on a BackgroundWorker, and StartFenroDorSyncLock lets only one start
        /// sequence run at a time.
        /// </summary>
        internal void StartFenroDorSync()
        {
            try
            {
                if ((null != mainFrame))
                {
                    // ClearSyncData runs here on the calling thread and again inside the lock, so
                    // progress data is reset even when the worker skips the restart.
                    ClearSyncData();
                    BackgroundWorker worker = new BackgroundWorker();
                    // DoWork runs on a thread-pool thread, so the sleeps and WaitForExit below do
                    // not block the caller.
                    worker.DoWork += (object o, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            // restarting is set inside the lock and cleared here only when an
                            // exception is caught. While it stays true, every later
                            // StartFenroDorSync call skips all of this work. A missing cookie also
                            // skips it.
                            if (!mainFrame.restarting && Constants.COOKIE != string.Empty)
                            {
                                // Every restart sequence takes StartFenroDorSyncLock, so two
                                // workers never stop and restart the process at the same time.
                                lock (MainFrame.StartFenroDorSyncLock)
                                {
                                    try
                                    {
                                        mainFrame.restarting = true;
                                        // GetProcessesByName returns every process named
                                        // FenroDorSync, so several instances are each stopped in
                                        // turn.
                                        Process[] myOtherProcesses = Process.GetProcessesByName("FenroDorSync");
                                        foreach (Process p in myOtherProcesses)
                                        {

                                            if (p.ProcessName == "FenroDorSync")
                                            {
                                                // Each instance gets a 3-second wait, the kill job,
                                                // quit, and a WaitForExit with no timeout. A process
                                                // that does not exit keeps this worker and the lock
                                                // held.
                                                Thread.Sleep(3000);
                                                mainFrame.StartKillFenroDorSyncJob();
                                                SocketEngine.Send("mfwtosync=quit");
                                                p.WaitForExit();
                                                mainFrame.StopKillFenroDorSyncsJob();
                                                Helper.WriteToLogFile("Successfully Killed FenroDorSync.exe Sended quit to socket - StartFenroDorSync", LoggingLevel.DEBUG_LOG);
                                            }

                                        }
                                        try
                                        {
                                            // Config files are matched to the synced-folder list
                                            // after the old process has exited and before the new
                                            // start is requested, so the next run reads a
                                            // consistent set.
                                            mainFrame.checkandsetSyncedFoldersAreValid();
                                        }
                                        catch (Exception exp)
                                        {
                                            Helper.WriteToLogFile("Inside checkandsetSyncedFoldersAreValid ex::" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                                        }

                                        ClearSyncData();
                                        // The list's status timer and the frame's folder statuses
                                        // are refreshed before the profile-date request is sent.
                                        mainFrame.fileSyncControl.StartTimer();
                                        mainFrame.updateSyncStatus();

                                        // Nothing in this method launches FenroDorSync. The flow
                                        // continues in mainFrame.OnGetProfileDateResponse when the
                                        // profile-date request answers.
                                        FenroDorJsonConnector connectorObj = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                                        connectorObj.GetProfileDateResponseEvent += new FenroDorJsonConnector.NotifyGetProfileDateResponseEvent(mainFrame.OnGetProfileDateResponse);
                                        connectorObj.GetProfileDate(mainFrame.CurrentSite.UserPrimaryID, false, "MainFrame");
                                    }
                                    catch (Exception exp)
                                    {
                                        Helper.WriteToLogFile("StartFenroDorSync = mode Lock" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                                        // Clearing restarting on failure lets a later
                                        // StartFenroDorSync call try again.
                                        mainFrame.restarting = false;
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("StartFenroDorSync = mode" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                            mainFrame.restarting = false;

                        }
                    };
                    // Returns at once. Everything above runs on the worker.
                    worker.RunWorkerAsync();

                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs StartFenroDorSync = " + exp.Message, LoggingLevel.ERROR_LOG);
            }

        }

        /// <summary>
        /// Acts only when sync is configured. It resets the status view, applies the frame's
        /// settings, sends the battery state to the sync process, sets the overlay flag, and sets
        /// the sync folder's icon and favourites shortcut. It then starts sync, or, when the main
        /// window is paused, shows the paused state instead. The pause/resume menu header is set to
        /// the action the user can take next.
        /// </summary>
        internal void StartSync()
        {
            try
            {
                if ((null != mainFrame))
                {
                    if ((MainFrame.isFenroDorSyncConfigured))
                    {
                        mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = "Syncing";
                        mainFrame.fileSyncControl.ClearData();
                        mainFrame.SetFenroDorSetting();
                        SocketEngine.Send("mfwtosync=IsRunningOnBattery:" + MainFrame.IsRunningOnBattery);
                        MainFrame.overLayIcon = true;
                        // The folder icon is applied to FENRODORSYNCFOLDERPATH using
                        // STR_MAINFOLDER_ICON_PATH before the shortcut is made.
                        FolderIcon favsIcon = new FolderIcon(Constants.FENRODORSYNCFOLDERPATH);
                        favsIcon.CreateFolderIcon(Constants.STR_MAINFOLDER_ICON_PATH, "FenroDorSync");
                        try
                        {
                            Helper.WriteToLogFile("CreateShortcut " + Constants.FAVOURATIE_PATH + "::" + Constants.FENRODORSYNCFOLDERPATH + "::" + Constants.STR_MAINFOLDER_ICON_PATH, LoggingLevel.DEBUG_LOG);
                            // A shortcut failure is written to the crash log and does not stop the
                            // start.
                            Helper.CreateShortcut("FenroDorSync", Constants.FAVOURATIE_PATH, Constants.FENRODORSYNCFOLDERPATH, Constants.STR_MAINFOLDER_ICON_PATH);
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("CreateShortcut e1 " + exp.Message + "::" + exp.StackTrace, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }
                        // When paused, StartFenroDorSync is not called. Selective sync and force
                        // sync are disabled, and the tray shows "Sync Paused".
                        if (!(mainFrame.mainApplicationWindowObject.pause))
                        {
                            StartFenroDorSync();
                            mainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Pause Sync";
                        }
                        else
                        {
                            mainFrame.SetNotificationIcon("Sync Paused");
                            mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = false;
                            mainFrame.setForceSyncMenuStatus(false);
                            mainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Resume Sync";
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs StartSync = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Starts SyncdispatcherTimer only when it is not already running, so repeated calls do not
        /// restart it. Before starting, the status becomes "Preparing to sync -  " plus the current
        /// folder name (two spaces after the dash), or "Syncing" when the name is empty. That text
        /// is copied to the sync tray icon's tooltip when the icon exists.
        /// </summary>
        internal void StartSyncAnimation()
        {
            try
            {
                if ((null != mainFrame))
                {
                    if (!mainFrame.SyncdispatcherTimer.IsEnabled)
                    {
                        if (MainFrame.currentSyncingFolder_Name.Length > 0)
                        {
                            Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Preparing to sync -  " + MainFrame.currentSyncingFolder_Name;
                        }
                        else
                        {
                            Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Syncing";
                        }


                        if (mainFrame.SyncTaskBarIconHandle != null && mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                        { mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS; }

                        mainFrame.SyncdispatcherTimer.Start();
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs StartSyncAnimation = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Stops the animation and summary-save timers and saves the activity summary in every
        /// case, then acts on the flags. Both flags false means a full stop with "quit". pause
        /// sends "pause", and pause wins when both flags are true. updateSelectiveSync alone sends
        /// "update", and when sync is not paused and is configured, it shows a resuming status.
        /// Returns true when these steps finished without an exception, and false otherwise or when
        /// the frame is null.
        /// </summary>
        internal bool StopSync(bool pause, bool updateSelectiveSync, bool IsSyncSummaryCheckClose)
        {
            bool isKilled = false;
            try
            {
                if ((null != mainFrame))
                {
                    mainFrame.SyncdispatcherTimer.Stop();
                    mainFrame.SyncSummarySaveTimer.Stop();
                    Helper.WriteToLogFile("calling SaveMangoSyncSummary----3", LoggingLevel.DEBUG_LOG);
                    SaveMangoSyncSummary();
                    if (!pause && !updateSelectiveSync)
                    {
                        if (IsSyncSummaryCheckClose)
                            mainFrame.Dispatcher.Invoke((System.Action)(() =>
                            {
                                try
                                {
                                    mainFrame.OpensyncSummary();
                                }
                                catch (Exception exp)
                                {
                                    Helper.WriteToLogFile("MainFrameSync.cs  StopSync Ex1_" + exp.Message, LoggingLevel.ERROR_LOG);
                                }
                            }));

                        mainFrame.StopFenroDorSync("quit");
                        try
                        {
                            // A fixed one-second pause after the stop request, before the overlay
                            // flag is cleared and the tray icon reset.
                            System.Threading.Thread.Sleep(1000);
                        }
                        catch (Exception)
                        {
                        }


                        MainFrame.overLayIcon = false;
                        mainFrame.SetNotificationIcon("Normal");
                    }
                    else if (pause)
                    {
                        mainFrame.StopFenroDorSync("pause");
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Paused";
                        mainFrame.SetNotificationIcon("Sync Paused");
                    }
                    else if (updateSelectiveSync)
                    {
                        // The list is cleared and "Syncing" shown synchronously on the dispatcher
                        // before the update request goes out.
                        mainFrame.Dispatcher.Invoke((System.Action)(() =>
                        {
                            try
                            {
                                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = "Syncing";
                                mainFrame.fileSyncControl.ClearData();
                            }
                            catch (Exception exp)
                            {
                                Helper.WriteToLogFile("MainFrameSync.cs  StopSync Ex2_" + exp.Message, LoggingLevel.ERROR_LOG);
                            }
                        }));
                        mainFrame.StopFenroDorSync("update");
                        MainFrame.overLayIcon = false;
                        // The resuming status is shown only when sync is still configured and not
                        // paused. Otherwise the status text set earlier is left as it was.
                        if (!DocUserConfig.document.pause && MainFrame.isFenroDorSyncConfigured)
                        {
                            if (MainFrame.currentSyncingFolder_Name.Length > 0)
                            {
                                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Preparing to sync -  " + MainFrame.currentSyncingFolder_Name;
                            }
                            else
                            {
                                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Syncing";
                            }
                            mainFrame.SetNotificationIcon("Sync Resuming");
                        }
                    }

                    // Progress data is reset after every branch.
                    ClearRuntimeData();
                    isKilled = true;
                   
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs StopSync = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
            return isKilled;
        }

        /// <summary>
        /// The stored value is "primaryId‡userId‡url", for example "17‡u1‡host". It is not written
        /// to disk here. CheckAndClearPreviousSyncHistoryIfAny and setFenroDorSyncConfiguredFlag
        /// split it and read indexes 0 to 2, so a value with fewer than two separators throws there
        /// and is logged.
        /// </summary>
        internal void saveUserNameAndSyncFlagToDocumentConfig()
        {
            try
            {
                if ((null != mainFrame))
                {
                    AccountConfiguration accConfig = new AccountConfiguration(false);
                    AccountDocument doc = accConfig.GetDocumentDetails();

                    // The three values come from the stored account document, the same source
                    // CheckAndClearPreviousSyncHistoryIfAny compares against later.
                    DocUserConfig.document.lastUserIDOfSync = doc.pUserPrimaryID + "‡" + doc.pstrUserID + "‡" + doc.pstrURL;
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs saveUserNameAndSyncFlagToDocumentConfig = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// A wider reset than the list clearing in UnlinkSync. Besides emptying MangoSync.cfg and
        /// the in-memory list, it passes true to the helpers for the sync folder list, the icon
        /// folder list, the folder id list, the parent folder id list and the summary path.
        /// </summary>
        internal void ClearSyncFolderListCompletely()
        {
            try
            {
                if ((null != mainFrame))
                {
                    mainFrame.ClearMangoSyncCFGFile();

                    FileUtilities.FenrodorSyncedFolderList.Clear();
                    Helper.GetFenroDorSyncFolderListFile(true);
                    Helper.GetFenroDorIconFolderListFile(true);
                    Helper.GetFenroDorSyncFolderIDListFile(true);
                    Helper.GetFenroDorParentFolderIDListFile(true);
                    Helper.GetMangoSyncSummaryPath(true);



                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ClearSyncFolderListCompletely = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Compares the saved "primaryId‡userId‡url" value with the current account document. Any
        /// difference wipes the local sync lists and the summary, clears SyncUniqueId and the saved
        /// value, and saves the config. An empty saved value, or the same account, leaves
        /// everything unchanged. Example: saved "17‡u1‡host" with a current primary id of 18
        /// triggers the wipe.
        /// </summary>
        internal void CheckAndClearPreviousSyncHistoryIfAny()
        {
            try
            {
                if ((null != mainFrame))
                {
                    if (DocUserConfig.document.lastUserIDOfSync != string.Empty)
                    {
                        // Regex.Split on "‡" behaves like a plain split, because the separator has
                        // no regex meaning.
                        string[] strUsers = Regex.Split(DocUserConfig.document.lastUserIDOfSync, "‡");
                        string strUserUniqueID = strUsers[0];
                        string struserID = strUsers[1];
                        string strURL = strUsers[2];

                        AccountConfiguration accConfig = new AccountConfiguration(false);
                        AccountDocument doc = accConfig.GetDocumentDetails();

                        // All three parts must match. A different URL alone is enough to clear the
                        // history.
                        if (!(doc.pUserPrimaryID == strUserUniqueID && doc.pstrUserID == struserID && doc.pstrURL == strURL))
                        {
                            ClearSyncFolderListCompletely();

                            ClearMangoSyncSummary();
                            Helper.GetMangoSyncSummaryPath(true);
                            Constants.FENRODORSYNC_ACTIVITY.Clear();

                            DocUserConfig.document.SyncUniqueId = string.Empty;
                            DocUserConfig.document.lastUserIDOfSync = string.Empty;
                            // The cleared values are saved right away. With SyncUniqueId empty,
                            // SetFenroDorConfigured now reports not configured.
                            DocUserConfig.SaveUserDocumentConfig();
                        }

                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CheckAndClearPreviousSyncHistoryIfAny = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// When the saved value matches the current user held in Constants, not the account
        /// document, this recomputes isFenroDorSyncConfigured, clears the saved value in memory and
        /// reloads the activity table from the summary file. Nothing is saved to disk here.
        /// </summary>
        internal void setFenroDorSyncConfiguredFlag()
        {
            try
            {
                if (null != mainFrame)
                {
                    if (DocUserConfig.document.lastUserIDOfSync != string.Empty)
                    {
                        string[] strUsers = Regex.Split(DocUserConfig.document.lastUserIDOfSync, "‡");
                        string strUserUniqueID = strUsers[0];
                        string struserID = strUsers[1];
                        string strURL = strUsers[2];
                        // The comparison uses CURRENT_USER_PRIMARY_ID, CURRENT_USERID and
                        // CURRENT_URL, in the same order as the stored parts.
                        if (Constants.CURRENT_USER_PRIMARY_ID == strUserUniqueID && Constants.CURRENT_USERID == struserID && Constants.CURRENT_URL == strURL)
                        {
                            mainFrame.SetFenroDorConfigured();
                            DocUserConfig.document.lastUserIDOfSync = string.Empty;
                            // The reloaded table replaces the FENRODORSYNC_ACTIVITY object, so
                            // later locks are taken on the new table.
                            Constants.FENRODORSYNC_ACTIVITY = DataTable_ExportImport.GetDataSourceFromFile(Helper.GetMangoSyncSummaryPath(false));
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs setFenroDorSyncConfiguredFlag = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Sync counts as configured only with a non-empty SyncUniqueId and at least one entry in
        /// FenrodorSyncedFolderList. The config files on disk are not consulted, unlike
        /// CheckSyncConfiguredOrNot.
        /// </summary>
        internal void SetFenroDorConfigured()
        {
            try
            {
                if (null != mainFrame)
                {
                    if (DocUserConfig.document.SyncUniqueId == string.Empty)
                    {
                        MainFrame.isFenroDorSyncConfigured = false;
                    }
                    else if(FileUtilities.FenrodorSyncedFolderList.Count == 0)
                    {
                        MainFrame.isFenroDorSyncConfigured = false;
                    }
                    else
                        MainFrame.isFenroDorSyncConfigured = true;
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs SetFenroDorConfigured = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// The pause flag and isFenroDorSyncEnabled change in memory only; nothing here saves the
        /// config. The activity table is cleared later on the UI thread.
        /// </summary>
        internal void unlinkSyncFolder()
        {
            try
            {
                if (null != mainFrame)
                {
                    Helper.WriteToLogFile("Calling unlinkSync-----6  ", LoggingLevel.ERROR_LOG);
                    // The process is stopped and the flag cleared before files are removed. The
                    // deleteFenroDorSyncRelatedFiles called here is this class's own, so the
                    // database unlink runs under _DBLock.
                    mainFrame.StopSync(false, false, true);
                    MainFrame.isFenroDorSyncConfigured = false;
                    deleteFenroDorSyncRelatedFiles();
                    DocUserConfig.document.isFenroDorSyncEnabled = MainFrame.isFenroDorSyncConfigured;
                    DocUserConfig.document.pause = false;

                        // The new thread holds the table lock only while it queues Clear on the
                        // dispatcher. Clear itself runs later on the dispatcher thread.
                        Thread thread = new Thread(() =>
                        {
                            try
                            {
                                if (null != Constants.FENRODORSYNC_ACTIVITY)
                                {
                                    lock (Constants.FENRODORSYNC_ACTIVITY)
                                    {
                                        try
                                        {
                                            mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                                            {
                                                try
                                                {
                                                    Constants.FENRODORSYNC_ACTIVITY.Clear();
                                                }
                                                catch (Exception exp)
                                                {
                                                    Helper.WriteToLogFile("MainFrameSync.cs  unlinkSyncFolder Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                                                }
                                            }));
                                        }
                                        catch (Exception exp)
                                        {

                                            Helper.WriteToLogFile("unlinkSyncFolder ex=Lock" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                                        }
                                    }

                                }
                            }
                            catch (Exception exp)
                            {
                                Helper.WriteToLogFile("unlinkSyncFolder " + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                            }

                        });
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs unlinkSyncFolder = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        internal void SetSyncTaskBarIconVisible(bool isSyncConfigured)
        {
            try
            {
                if ((null != mainFrame))
                {
                 }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs SetSyncTaskBarIconVisible = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// True when folderPath equals a synced folder's local path at index 1, or is a string
        /// prefix of one, so a parent of a synced folder also counts. With
        /// "C:\U\FenroDorSync\Team\Docs" synced, that path and "C:\U\FenroDorSync\Team" both give
        /// true, while "...\Team\Docs\Sub" gives false. StartTraversing relies on this to tell
        /// ignored folders from ones that lead to synced folders.
        /// </summary>
        internal bool isSyncedFolder(string folderPath)
        {
            bool isSyncedFldr = false;
            try
            {
                if ((null != mainFrame))
                {
                    // An empty list returns false without looping.
                    if (FileUtilities.FenrodorSyncedFolderList.Count>0)
                    {
                        string ssyncedPathInLocalSystem;
                        foreach (ArrayList psyncedFolderList in FileUtilities.FenrodorSyncedFolderList.Values)
                        {
                            ssyncedPathInLocalSystem = psyncedFolderList[1].ToString();
                            if (folderPath==ssyncedPathInLocalSystem)
                            { 
                                isSyncedFldr = true;
                                break;
                            }
                            else if (ssyncedPathInLocalSystem.StartsWith(folderPath))
                            { 
                                isSyncedFldr = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs SetSyncTaskBarIconVisible = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
            return isSyncedFldr;
        }

        /// <summary>
        /// Acts only when sync is configured and socketConnection is false. It then queues on the
        /// dispatcher: quit to a running sync process, a reset of progress data and the list, a
        /// Normal tray icon, and a "Connecting..." status with the syncing image. With a live
        /// connection it does nothing.
        /// </summary>
        internal void RefreshFenroDorSyncIcons(bool socketConnection)
        {
            try
            {
                if ((null != mainFrame))
                {
                    if (!MainFrame.isFenroDorSyncConfigured)
                    {
                        return;
                    }

                    if (!socketConnection)
                    {

                        if (!socketConnection)
                        {

                            mainFrame.Dispatcher.BeginInvoke((UpdateDelegate)(() =>
                            {
                                try
                                {
                                    // Quit is sent only when the helper finds the process running.
                                    // No wait for its exit follows.
                                    if (Helper.IsFenroDorSyncRunning())
                                    {
                                        SocketEngine.Send("mfwtosync=quit");
                                        Helper.WriteToLogFile("Sent quit to Kill FenroDorSync.exe - RefreshFenroDorSyncIcons", LoggingLevel.DEBUG_LOG);
                                    }
                                    ClearSyncData();
                                    mainFrame.fileSyncControl.ClearData();
                                    mainFrame.SetNotificationIcon("Normal");
                                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Connecting...";
                                    mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = "Connecting...";
                                    mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);
                                }
                                catch (Exception exp)
                                {
                                    Helper.WriteToLogFile("MainFrameSync.cs  RefreshFenroDorSyncIcons Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                                }
                            }));
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs RefreshFenroDorSyncIcons = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        internal void StopFenroDorSync(string task)
        {
            try
            {
                if ((null != mainFrame))
                {
                    // Progress data is reset before the stop requests are sent, whether or not a
                    // process is running.
                    ClearSyncData();
                    // Every process named FenroDorSync is found.
                    Process[] myOtherProcesses = Process.GetProcessesByName("FenroDorSync");
                    foreach (Process p in myOtherProcesses)
                    {

                        // Quit is sent once per running FenroDorSync process, after 3 seconds each.
                        // There is no wait for exit here, unlike UnlinkSync and StartFenroDorSync,
                        // so the process may still be running when this returns.
                        if (p.ProcessName == "FenroDorSync")
                        {
                            Thread.Sleep(3000);
                            SocketEngine.Send("mfwtosync=quit");
                            Helper.WriteToLogFile("Sent quit to Kill FenroDorSync.exe - StopFenroDorSync", LoggingLevel.DEBUG_LOG);
                        }

                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs StopFenroDorSync = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// For each path, adds an ignored entry to the activity summary unless a row with the same
        /// name already exists. The name is the path relative to the sync root, with forward
        /// slashes and a trailing "/", so "C:\U\FenroDorSync\Temp" is looked up as "Temp/". New
        /// entries go to fenrodorsyncHandler as "fenrodorsync=" plus the JSON of a FileSyncProgress
        /// marked IGNORE and FileIgnored. A failing path is logged and the loop continues.
        /// </summary>
        internal void UpdateSyncSummary(List<string> errorPaths)
        {
            try
            {
                if ((null != mainFrame))
                {
                    foreach (string rootPath in errorPaths)
                    {
                        try
                        {
                            if (Constants.FENRODORSYNC_ACTIVITY == null || !Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("name"))
                            {
                                Constants.FENRODORSYNC_ACTIVITY = new System.Data.DataTable();
                                // New columns come from fenrodorsyncHandler, so the table has the
                                // expected schema before the Select.
                                mainFrame.fenrodorsyncHandler.AddColoumTodataTable(Constants.FENRODORSYNC_ACTIVITY);
                            }
                            string finalPath = rootPath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                            finalPath = finalPath.Replace('\\', '/');
                            // Single quotes are doubled because the name is placed inside a
                            // DataTable.Select filter, so "Bob's" is searched as 'Bob''s/'.
                            finalPath = finalPath.Replace("'", "''");
                            DataRow[] drows = Constants.FENRODORSYNC_ACTIVITY.Select("[name]='" + finalPath + "/'");
                            if (drows.Count() == 0)
                            {
                                FileSyncProgress fileSyncProgress = new FileSyncProgress();
                                fileSyncProgress.CSYNC_INSTRUCTION = csync_instructions_e.CSYNC_INSTRUCTION_IGNORE;
                                fileSyncProgress.FileStatus = Status.FileIgnored;
                                // IsDirectory is taken from the disk at this moment.
                                // OriginalFileName keeps the full local path, not the relative
                                // name.
                                fileSyncProgress.IsDirectory = Directory.Exists(rootPath);
                                fileSyncProgress.OriginalFileName = rootPath;
                                string syncsummary = JSONWriter.ConvertObjectToJSON<FileSyncProgress>(fileSyncProgress);
                                mainFrame.fenrodorsyncHandler.AddListRequest("fenrodorsync=" + syncsummary);
                            }
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("StartUpdate UpdateSyncSummary=" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs UpdateSyncSummary = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Chooses the sync pane layout from isFenroDorSyncConfigured. Not configured: only when
        /// loggedInState is 1 does it show the not-synced grid, disable selective sync and the
        /// menus, hide the list, footer and status, and reset the tray icon. Configured: it resets
        /// the tray icon only when loggedInState is 0, rebuilds and shows the synced list, and
        /// starts the status thread and timer. Selective sync is enabled unless paused.
        /// </summary>
        internal void OpensyncSummary()
        {
            try
            {
                if ((null != mainFrame))
                {
                    if (!MainFrame.isFenroDorSyncConfigured)
                    {
                        // Any other logged-in state leaves the not-configured pane unchanged.
                        if (Constants.loggedInState == 1)
                        {
                            mainFrame.fileSyncControl.gridNotSync.Visibility = Visibility.Visible;
                            mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = false;
                            mainFrame.setPauseResumeSyncMenuStatus(false);
                            mainFrame.setForceSyncMenuStatus(false);
                            mainFrame.fileSyncControl.gridSyncedList.Visibility = Visibility.Collapsed;
                            mainFrame.fileSyncFooterControl.Visibility = Visibility.Collapsed;
                            mainFrame.FileSyncStatusActivity.Visibility = Visibility.Collapsed;
                            mainFrame.fileSyncFooterControl.Visibility = Visibility.Collapsed;

                            try
                            {
                                // The tray icon is touched only when both the handle and its icon
                                // exist. A failure here is logged without stopping the layout
                                // change.
                                if (mainFrame.SyncTaskBarIconHandle != null && mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                                {
                                    mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.FenroDor_SYNC_tray;
                                    mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = "Office Chat";
                                }
                            }
                            catch (Exception exp)
                            {
                                Helper.WriteToLogFile("MainFrame..cs OpensyncSummary :: " + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                            }
                        }
                    }
                    else
                    {
                        if (Constants.loggedInState == 0)
                        {
                            try
                            {
                                if (mainFrame.SyncTaskBarIconHandle != null && mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                                {
                                    mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.FenroDor_SYNC_tray;
                                    mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = "Office Chat";
                                }
                            }
                            catch (Exception exp)
                            {
                                Helper.WriteToLogFile("MainFrame..cs OpensyncSummary --2 :: " + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                            }
                        }
                        mainFrame.fileSyncControl.createSyncFolderList();
                        mainFrame.fileSyncControl.gridNotSync.Visibility = Visibility.Collapsed;
                        mainFrame.setPauseResumeSyncMenuStatus(true);
                        mainFrame.fileSyncControl.gridSyncedList.Visibility = Visibility.Visible;
                        mainFrame.FileSyncStatusActivity.Visibility = Visibility.Visible;
                        mainFrame.fileSyncFooterControl.Visibility = Visibility.Visible;
                        mainFrame.fileSyncControl.startSyncStatusThread();
                        // The pause flag is read from the saved user config, not from the main
                        // window.
                        if (DocUserConfig.document.pause)
                            mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = false;
                        else
                            mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = true;
                        mainFrame.mainApplicationWindowObject._syncStatusDispatcherTimer.Start();
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs OpensyncSummary = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Runs three checks in order and shows only the first failure's upgrade message. The
        /// checks are: the domain plan lacks the "sync" feature (message 1), the user's sync flag
        /// is not "Y" in any case (message 3), and the user type is "G" (message 2). Returns true
        /// when all pass. An exception keeps whatever result was reached, which is true if nothing
        /// had failed yet.
        /// </summary>
        internal bool CheckAllSyncCondition(System.Windows.Window windowObject)
        {
            bool oKToProceed = true;
            try
            {
                if ((null != mainFrame))
                {
                    if (!Helper.CheckFeatureIsSupportedByDomainPlan(mainFrame.CurrentSite.domain_plan, "sync"))
                    {
                        mainFrame.showUpgradeToEnterpriserVersionMessage(windowObject, 1);
                        oKToProceed = false;
                    }

                    if (mainFrame.CurrentSite.userenable_sync.ToUpper() != "Y")
                    {
                        if (oKToProceed)
                        {
                            mainFrame.showUpgradeToEnterpriserVersionMessage(windowObject, 3);
                            oKToProceed = false;
                        }
                    }

                    if (mainFrame.CurrentSite.userType.ToUpper() == "G")
                    {
                        if (oKToProceed)
                        {
                            mainFrame.showUpgradeToEnterpriserVersionMessage(windowObject, 2);
                            oKToProceed = false;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CheckAllSyncCondition = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
            return oKToProceed;
        }

        /// <summary>
        /// Subscribed by OnCallUnLinkSyncApiReLinkResponse before it sends the RelinkSync call. A
        /// sync_user table means success and stores SYNC_COMPUTER_UNIQUE_ID as SyncUniqueId.
        /// Otherwise the error text, or a generic one, is shown and the frame's unlinkSync starts
        /// with the main window. Either way the message bar is hidden, IsSyncIdReLinkAlreadyVisited
        /// is cleared and the request data is released.
        /// </summary>
        internal void OnCallLinkSyncApiResponse(object sender)
        {
            try
            {
                if ((null != mainFrame))
                {
                    mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        try
                        {
                            // Status updates are turned back on first, undoing the
                            // ignoreSyncStatus set by refreshAfterSyncOpration during unlink.
                            mainFrame.FileSyncStatusActivity.ignoreSyncStatus = false;
                            SoldaFen request = (SoldaFen)sender;
                            request.mobjConnector.CallLinkSyncApiResponseEvent -= new FenroDorJsonConnector.NotifyCallLinkSyncApiResponseEvent(OnCallLinkSyncApiResponse);
                            string response = request.requestData.strResponse;
                            if (response != string.Empty)
                            {
                                if (request.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
                                {
                                    System.Data.DataSet tempDataSet = request.mobjConnector.GetDataSetFromJSON(response);
                                    bool chkValue = mainFrame.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                    if (chkValue)
                                    {
                                        mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                                        {
                                            UpdateNotificationUIDelegate worker1 = new UpdateNotificationUIDelegate(mainFrame.footerUserControl.doLogout);

                                            worker1.BeginInvoke(null, null);
                                            mainFrame.getErrorMessageString(tempDataSet);
                                        }));
                                        return;
                                    }
                                }
                            }
                            System.Data.DataSet dsApiResponse = request.mobjConnector.GetDataSetFromJSON(response);
                            if (dsApiResponse.Tables.Contains("sync_user"))
                            {
                                // SyncUniqueId changes in memory only. No config save happens in
                                // this handler.
                                DocUserConfig.document.SyncUniqueId = Constants.SYNC_COMPUTER_UNIQUE_ID;
                            }
                            else
                            {
                                string syncResult = dsApiResponse.Tables.Contains("error") ? dsApiResponse.Tables["error"].Rows[0]["message"].ToString() : "Unable to link your computer at this time. Please try again!.";
                                // Dispatcher.Invoke called from the dispatcher thread runs the
                                // action at once, so the message and the unlink start happen
                                // before the message bar is hidden below.
                                mainFrame.Dispatcher.Invoke((System.Action)(() =>
                                {
                                    ConnectorHelper.ShowMessage(syncResult, "Office Chat", "OK", "Error", mainFrame.mainApplicationWindowObject, string.Empty);
                                    DoWorkDelegateforSync del = new DoWorkDelegateforSync(mainFrame.unlinkSync);
                                    del.BeginInvoke(mainFrame.mainApplicationWindowObject, null, null);
                                }));
                            }                            
                           

                            mainFrame.Dispatcher.Invoke((System.Action)(() =>
                            {
                                try
                                {
                                    mainFrame.gridMessage.Visibility = Visibility.Collapsed;
                                    mainFrame.txtMessage.Text = string.Empty;
                                }
                                catch (Exception exp)
                                {
                                    Helper.WriteToLogFile("MainFrameSync.cs  OnCallLinkSyncApiResponse Ex1_" + exp.Message, LoggingLevel.ERROR_LOG);
                                }
                            }));
                            mainFrame.IsSyncIdReLinkAlreadyVisited = false;
                            request.nullifySoldaFenDataObject(request);
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("MainFrameSync.cs  OnCallLinkSyncApiResponse Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                        }

                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs OnCallLinkSyncApiResponse = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Second step of a relink. When the unlink answer is "OK" in any case, it shows
        /// "Reconfiguring Sync. Please wait..." and sends a RelinkSync link request on the same
        /// connector, handled by OnCallLinkSyncApiResponse. Any other answer ends the relink here.
        /// IsSyncIdReLinkAlreadyVisited stays set, so ReLinkSync will not start another relink
        /// until an unlink or link answer clears it.
        /// </summary>
        internal void OnCallUnLinkSyncApiReLinkResponse(object sender)
        {
            try
            {
                if ((null != mainFrame))
                {
                    mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        try
                        {
                            SoldaFen request = (SoldaFen)sender;
                            request.mobjConnector.CallUnLinkSyncApiReLinkResponseEvent -= new FenroDorJsonConnector.NotifyCallUnLinkSyncApiReLinkResponseEvent(OnCallUnLinkSyncApiReLinkResponse);
                            string response = request.requestData.strResponse;
                            if (response.ToUpper() == "OK")
                            {
                                mainFrame.gridMessage.Visibility = Visibility.Visible;
                                mainFrame.txtMessage.Text ="Reconfiguring Sync. Please wait...";
                                // The link handler is attached before the call, so it receives the
                                // answer to this request.
                                request.mobjConnector.CallLinkSyncApiResponseEvent += new FenroDorJsonConnector.NotifyCallLinkSyncApiResponseEvent(OnCallLinkSyncApiResponse);
                                request.mobjConnector.CallLinkSyncApi(Constants.SYNC_COMPUTER_UNIQUE_ID, "RelinkSync");
                            }

                            request.nullifySoldaFenDataObject(request);
                            

                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("MainFrameSync.cs  OnCallUnLinkSyncApiReLinkResponse Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                        }
                        
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs OnCallUnLinkSyncApiReLinkResponse = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Starts a relink. The guard allows one relink at a time and none while an unlink is in
        /// progress. It stops the sync process, then asks the server to unlink the current
        /// SyncUniqueId with the "ReLinkCase" flag. OnCallUnLinkSyncApiReLinkResponse then links
        /// again using SYNC_COMPUTER_UNIQUE_ID.
        /// </summary>
        internal void ReLinkSync()
        {
            try
            {
                if (null != mainFrame)
                {
                    if ((!mainFrame.IsSyncIdReLinkAlreadyVisited) && (!mainFrame.isUnlinkButtonPressed))
                    {
                        // The flag is set before any request is made, so a second call arriving
                        // meanwhile does nothing.
                        mainFrame.IsSyncIdReLinkAlreadyVisited = true;
                        mainFrame.StopFenroDorSync("quit");

                        FenroDorJsonConnector connectorObject = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                        connectorObject.CallUnLinkSyncApiReLinkResponseEvent += new FenroDorJsonConnector.NotifyCallUnLinkSyncApiReLinkResponseEvent(OnCallUnLinkSyncApiReLinkResponse);
                        connectorObject.CallUnLinkSyncApi(DocUserConfig.document.SyncUniqueId, "ReLinkCase", null);
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ReLinkSync = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Takes folders chosen on the web, either one in pSyncParameter or several rows in
        /// pendingFoldersFromWeb. It collects into syncedDirList those not yet listed whose local
        /// folder already holds files. When sync is configured and such folders exist, a dialog
        /// offers cancel, a clean merge that sends those local folders to the Recycle Bin, or
        /// keeping them. Unless cancelled, StartUpdate runs asynchronously with the same inputs.
        /// </summary>
        internal void AddFolderToSyncFromWeb(string pSyncParameter, DataTable pendingFoldersFromWeb)
        {
            try
            {
                if ((null != mainFrame))
                {
                   
                    bool isConfirmed = true;
                     // The popup flags are reset per call. showModificationPopupOnChange becomes
                     // true below when any chosen folder is new to the list.
                     mainFrame.showModificationPopupOnChange = false;
                    mainFrame.showConfirmationPopupOnChange = false;
                    bool rooFolderSelected = false;
                    mainFrame.onSuccessConfirmation = true;
                    if (!string.IsNullOrEmpty(pSyncParameter))
                    {
                        // pSyncParameter is read by position: part 1 holds "id=..." and part 3
                        // holds a URL-escaped "path=...". "x&id=42&y&path=%2FTeam%2FDocs" gives id
                        // "42" and path "/Team/Docs", which becomes "Team/Docs" after the helper
                        // and the trim. Fewer than four parts throws, and the error is logged.
                        string[] syncParams = pSyncParameter.Split('&');

                        string id = syncParams[1].ToString().Replace("id=", string.Empty);
                        string relativePath = System.Uri.UnescapeDataString(syncParams[3].ToString().Replace("path=", string.Empty));
                        relativePath = Helper.GetSpecialCharactersFromString(relativePath);
                        relativePath = relativePath.TrimStart('/');
                        if (id != string.Empty)
                        {
                            if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey("/" + relativePath))
                            {
                                mainFrame.showModificationPopupOnChange = true;

                                // Asks the frame whether "/Team/Docs" already exists locally with
                                // files. Only such folders are put on the list offered for
                                // merging.
                                bool isSync =  mainFrame.checkFolderPresentInFenroDorSync("/" + relativePath);
                               
                                if (isSync)
                                {
                                    if (MainFrame.syncedDirList == null)
                                    {
                                        MainFrame.syncedDirList = new List<string>();
                                    }
                                    MainFrame.syncedDirList.Add("/" + relativePath);
                                }
                              
                            }
                        }
                    }
                    else if (pendingFoldersFromWeb != null)
                    {
                        // Pending rows are checked the same way. Each row's path and id come from
                        // the "path" and "id" columns.
                        foreach (DataRow folder in pendingFoldersFromWeb.Rows)
                        {
                            string id = string.Empty;
                            string relativePath = folder["path"].ToString();
                            relativePath = Helper.GetSpecialCharactersFromString(relativePath);
                            relativePath = relativePath.TrimStart('/');
                            id = folder["id"].ToString();
                            if (id != string.Empty)
                            {
                                if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey("/" + relativePath))
                                {
                                    mainFrame.showModificationPopupOnChange = true;
                                    bool isSync = mainFrame.checkFolderPresentInFenroDorSync("/" + relativePath);
                                    if (isSync)
                                    {
                                        if (MainFrame.syncedDirList == null)
                                        {
                                            MainFrame.syncedDirList = new List<string>();
                                        }
                                        MainFrame.syncedDirList.Add("/" + relativePath);
                                    }
                                }
                            }
                        }
                    }
                    mainFrame.onSuccessConfirmation = true;
                        if (isConfirmed)
                        {

                            if (mainFrame.onSuccessConfirmation)
                            {
                                // The dialog is shown only when sync is already configured. On
                                // first setup the same choice is offered later by
                                // doOpenFenroDorSyncfolderActivity.
                                if (MainFrame.isFenroDorSyncConfigured && MainFrame.syncedDirList != null && MainFrame.syncedDirList.Count > 0)
                                {
                                    // The dialog text numbers each folder without its leading
                                    // slash, for example "1. Team/Docs" followed by a newline.
                                    StringBuilder stringBuilder = new StringBuilder();
                                    int i = 1;
                                    foreach (string syncedItem in MainFrame.syncedDirList)
                                    {

                                        stringBuilder.Append(i).Append(".").Append(" ").Append(syncedItem.TrimStart('/')).Append("\n");
                                        i++;
                                    }
                                   
                                    SyncCleanMegeConfirmationWindow syncConfirmationWindow = new SyncCleanMegeConfirmationWindow();
                                    syncConfirmationWindow.tblkfolderList.Text = stringBuilder.ToString();
                                    syncConfirmationWindow.Owner = mainFrame.mainApplicationWindowObject;
                                    // ShowDialog blocks until the user picks an option, and the
                                    // choice is then read from syncOptionSelected.
                                    syncConfirmationWindow.ShowDialog();
                                    switch (syncConfirmationWindow.syncOptionSelected)
                                    {
                                        case -1:
                                            isConfirmed = false;
                                            break;
                                        case 0://"Clean Merge (files not synced earlier will be deleted both online and local)"
                                            // Clean merge maps each listed path under the sync
                                            // root, so "/Team/Docs" becomes
                                            // "...\FenroDorSync\Team\Docs", and moves it to the
                                            // Recycle Bin.
                                            int folderCount = MainFrame.syncedDirList.Count();
                                            if (folderCount != 0)
                                            {
                                                foreach (string folder in MainFrame.syncedDirList)
                                                {
                                                    string path = Constants.USERFOLDERPATH;
                                                    // Remove "\\" at the end (if there)  
                                                    path = path.TrimEnd('\\');
                                                    path = path + "\\FenroDorSync";
                                                    string dir = path + "\\" + folder.TrimStart('/').Replace('/', '\\');
                                                    Helper.MoveToRecycleBin(dir);

                                                    
                                                }
                                            }
                                            isConfirmed = true;
                                            break;
                                        case 1://"Keep existing sync status (nothing to delete)
                                            isConfirmed = true;
                                            break;
                                    }
                                    // The list is dropped after the dialog whatever was chosen, so
                                    // the next call builds a fresh one.
                                    MainFrame.syncedDirList = null;
                                }
                               
                            }

                            else
                            {
                                isConfirmed = false;
                                MainFrame.syncedDirList = null;
                            }
                            if (isConfirmed)
                            {
                                
                                // StartUpdate runs through BeginInvoke on a thread-pool thread.
                                // This method returns before the config files are written.
                                DoWorkTwoArgDelegate worker = new DoWorkTwoArgDelegate(mainFrame.StartUpdate);
                                worker.BeginInvoke(mainFrame.onSuccessConfirmation, rooFolderSelected, pSyncParameter, pendingFoldersFromWeb, null, null);
                            }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs AddFolderToSyncFromWeb = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Matches StartUpdate's four parameters, so it can be started with BeginInvoke.
        /// </summary>
        private delegate void DoWorkTwoArgDelegate(bool confirmation, bool rootFolderSelected, string syncParameters, System.Data.DataTable pendingFolderDataTable);        

        /// <summary>
        /// Writes config files for the chosen folders, sends the collected add-folder command,
        /// saves the folder list, and refreshes the menus and the list. If the list ends up empty,
        /// it starts an unlink. It then marks the folders as synced on the server from the
        /// dispatcher, first opening the sync folder activity when sync is not yet configured.
        /// childrenID holds one id or a comma-separated list, such as "42,57" for two pending rows.
        /// </summary>
        internal void StartUpdate(bool onSuccessConfirmation, bool rooFolderSelected, string pSyncParameter, System.Data.DataTable pendingFoldersFromWeb)
        {
            try
            {
                if (mainFrame != null)
                {

                        string childrenID = string.Empty;
                        try
                        {
                          if (onSuccessConfirmation)
                          {
                            if (!string.IsNullOrEmpty(pSyncParameter))
                            {
                                string[] syncParams = pSyncParameter.Split('&');
                                // syncedDirList is cleared here because AddFolderToSyncFromWeb has
                                // already used it for the merge choice.
                                MainFrame.syncedDirList = null;
                                childrenID = syncParams[1].ToString().Replace("id=", string.Empty);
                                string folderPath = System.Uri.UnescapeDataString(syncParams[3].ToString().Replace("path=", string.Empty));
                                string relativePath = System.Uri.UnescapeDataString(syncParams[3].ToString().Replace("path=", string.Empty));
                                relativePath = Helper.GetSpecialCharactersFromString(relativePath);
                                relativePath = relativePath.TrimStart('/');
                                if (childrenID != string.Empty)
                                {
                                    // CreateSyncFolderFile keeps an existing config file whose
                                    // targetPath matches, so calling it for an already listed
                                    // folder rewrites nothing unless the path changed.
                                    if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey("/" + relativePath) || !File.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + relativePath))
                                    {
                                        CreateSyncFolderFile(Helper.GetSpecialCharactersFromString(folderPath), childrenID);
                                    }

                                }

                            }
                            else if (pendingFoldersFromWeb != null)
                            {
                                MainFrame.syncedDirList = null;
                                childrenID = string.Empty;
                                int i = 0;
                                foreach (DataRow folder in pendingFoldersFromWeb.Rows)
                                {
                                    string id = string.Empty;
                                    string relativePath = folder["path"].ToString();
                                    relativePath = Helper.GetSpecialCharactersFromString(relativePath);
                                    relativePath = relativePath.TrimStart('/');
                                    // Every row adds its id to childrenID, even one whose folder
                                    // needs no new config file.
                                    if (i == 0)
                                    {
                                        childrenID = folder["id"].ToString();
                                    }
                                    else
                                    {
                                        childrenID = childrenID + "," + folder["id"].ToString();
                                    }
                                    i++;
                                    id = folder["id"].ToString();
                                    if (id != string.Empty)
                                    {
                                        if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey("/" + relativePath) || !File.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + relativePath))
                                        {
                                            CreateSyncFolderFile(Helper.GetSpecialCharactersFromString(folder["path"].ToString()), id);
                                        }

                                    }

                                }
                            }
                            // All ids queued by CreateFolderConfigFile so far go out as one
                            // command, such as "mfwtosync=addfolder/42/57", and the buffer is
                            // emptied for the next batch.
                            if (mainFrame.AddFolders_IDs != string.Empty)
                            {
                                SocketEngine.Send(mainFrame.AddFolders_IDs);
                                mainFrame.AddFolders_IDs = string.Empty;
                            }
                            FileUtilities.saveFenroDorSyncFolderList();
                            // The list is saved to disk before the menus and the folder list are
                            // rebuilt from it.
                            ResetSyncMenuProcess();
                            mainFrame.fileSyncControl.isSyncFolderListUpdated = true;
                            mainFrame.fileSyncControl.createSyncFolderList();


                            if (FileUtilities.FenrodorSyncedFolderList.Count == 0)
                            {
                                // An empty list after the update starts the frame's unlink API
                                // call, with this instance passed as the window object.
                                mainFrame.callUnlinkSyncAPIandUpdateUI(this);
                            }
                          }
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("StartUpdate1 ex=" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }

                        // isFenroDorSyncConfigured is read again inside the queued action, because
                        // it can change between queuing and running on the dispatcher.
                        if (!MainFrame.isFenroDorSyncConfigured)
                        {
                            mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                            {
                                try
                                {
                                    if (!MainFrame.isFenroDorSyncConfigured)
                                    {

                                        // The frame's doOpenFenroDorSyncfolderActivity runs before
                                        // the mark request, which is then sent just as in the
                                        // configured branch.
                                        mainFrame.doOpenFenroDorSyncfolderActivity();
                                        FenroDorJsonConnector connectorObject = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                                        connectorObject.MarkFolderSynchedResponseEvent += new FenroDorJsonConnector.NotifyMarkFolderSynchedResponseEvent(mainFrame.OnMarkFolderSynchedResponse);
                                        connectorObject.MarkFolderSynched(childrenID);
                                    }
                                }
                                catch (Exception exp)
                                {
                                    Helper.WriteToLogFile("MainFrameSync.cs  StartUpdate Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                                }
                            }));
                        }
                        else
                        {
                            mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                            {
                                try
                                {
                                    FenroDorJsonConnector connectorObject = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                                    connectorObject.MarkFolderSynchedResponseEvent += new FenroDorJsonConnector.NotifyMarkFolderSynchedResponseEvent(mainFrame.OnMarkFolderSynchedResponse);
                                    connectorObject.MarkFolderSynched(childrenID);                                    
                                }
                                catch (Exception exp)
                                {
                                    Helper.WriteToLogFile("MainFrameSync.cs  StartUpdate Ex1_" + exp.Message, LoggingLevel.ERROR_LOG);
                                }
                            }));
                        }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs StartUpdate = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Only a suspended-domain or deactivated-user error is acted on, by starting logout. Any
        /// other response, success or error, is not read further.
        /// </summary>
        internal void OnMarkFolderSynchedResponse(object sender)
        {

            try
            {
                if ((null != mainFrame))
                {
                    mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        try
                        {
                            SoldaFen request = (SoldaFen)sender;
                            // The handler detaches itself so the connector does not call it again
                            // for a later answer.
                            request.mobjConnector.MarkFolderSynchedResponseEvent -= new FenroDorJsonConnector.NotifyMarkFolderSynchedResponseEvent(OnMarkFolderSynchedResponse);
                            string response = request.requestData.strResponse;
                            if (response != string.Empty)
                            {
                                if (request.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
                                {
                                    System.Data.DataSet tempDataSet = request.mobjConnector.GetDataSetFromJSON(response);
                                    bool chkValue = mainFrame.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                    if (chkValue)
                                    {
                                        mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                                        {
                                            UpdateNotificationUIDelegate worker1 = new UpdateNotificationUIDelegate(mainFrame.footerUserControl.doLogout);
                                            worker1.BeginInvoke(null, null);
                                            mainFrame.getErrorMessageString(tempDataSet);
                                        }));
                                        return;
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("MainFrameSync.cs  OnMarkFolderSynchedResponse Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                        }
                    }));



                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs OnMarkFolderSynchedResponse = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Matches the frame's UpdateUI, which receives "success" or an error text from
        /// OnCallLinkSyncApiSyncSetupResponse.
        /// </summary>
        private delegate void DoWorkOneArgDelegateSyncUI(string errormessage);

        /// <summary>
        /// Decides whether existing local folders need a merge choice before sync setup continues.
        /// When setup may go on, it runs the frame's checkedSyncSuccessfullorNot on a thread-pool
        /// thread. A root flagged empty, or one with no top-level folders, goes on without asking.
        /// Otherwise syncedDirList, taken from the selective screen or computed now, is matched
        /// against synced folders, and any matches are offered in SyncCleanMegeConfirmationWindow.
        /// If the root still does not exist after the fallback, setup does not go on.
        /// </summary>
        internal void doOpenFenroDorSyncfolderActivity()
        {
            try
            {
                if ((null != mainFrame))
                {
                    bool  bproceed= false;
                    if (!Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                    {
                        try
                        {
                            Directory.CreateDirectory(Constants.FENRODORSYNCFOLDERPATH);
                        }
                        catch
                        {
                           // If the configured root cannot be created, the fallback moves the sync
                           // root to %USERPROFILE%\FenroDorSync\ and creates it there. The Exists
                           // check below then decides whether to continue.
                           mainFrame.CheckAndSetSyncFolderPathIfNotExist();
                        }
                    }
                    // This check is made again after the fallback, so a root that still cannot be
                    // created stops setup here.
                    if (Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                    {
                        bool continueToProceed = false;

                        if (!MainFrame.isSyncedfolderEmpty)
                        {
                            // Coming from the selective screen, syncedDirList was already filled
                            // by setFenroDorSyncFolderEmptyFlag, so only this flag is reset and
                            // that list is reused.
                            if (MainFrame.isSyncedUsingSelectiveScreen)
                            {
                                MainFrame.isSyncedUsingSelectiveScreen = false;
                                continueToProceed = true;
                            }
                            else
                            {
                                string[] dirs = Directory.GetDirectories(Constants.FENRODORSYNCFOLDERPATH, "*", System.IO.SearchOption.TopDirectoryOnly);
                                int dirscnt = dirs.Count();

                                if (dirscnt == 0)
                                {
                                    continueToProceed = false;
                                }
                                else
                                {
                                    // The list is rebuilt from the current top-level folders.
                                    // calculateSycedFolderList only fills a null list.
                                    MainFrame.syncedDirList = null;
                                    try
                                    {
                                        mainFrame.calculateSycedFolderList(dirs);
                                    }
                                    catch(Exception exp)
                                    { 
                                        Helper.WriteToLogFile("doOpenFenroDorSyncfolderActivity calculateSycedFolderList="+exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                                    }
                                    continueToProceed = true;
                                }
                            }
                        }
                        else
                        {
                            // The empty flag is consumed here, together with any list, so the next
                            // setup starts clean.
                            MainFrame.isSyncedfolderEmpty = false;
                            MainFrame.syncedDirList = null;
                        }

                        if (continueToProceed)
                        {
                            // Only folders both found on disk and present in
                            // FenrodorSyncedFolderList are offered. getSyncedList matches them by
                            // substring.
                            System.Collections.Generic.List<string> syncedFolderList = getSyncedList();
                            if (syncedFolderList.Count() > 0)
                            {
                                StringBuilder stringBuilder = new StringBuilder();
                                int i = 1;
                                string folderName = string.Empty;
                                foreach (string Path in syncedFolderList)
                                {
                                    // The dialog shows each path's last segment, so
                                    // "C:\U\FenroDorSync\Team" is listed as "1. Team".
                                    folderName= Path.Substring(Path.LastIndexOf('\\')+1);
                                    stringBuilder.Append(i).Append(".").Append(" ").Append(folderName.TrimStart('/')).Append("\n");
                                    i++;
                                }
                                continueToProceed = false;
                                SyncCleanMegeConfirmationWindow syncConfirmationWindow = new SyncCleanMegeConfirmationWindow();
                                syncConfirmationWindow.tblkfolderList.Text = stringBuilder.ToString().TrimStart('/');
                                syncConfirmationWindow.Owner = mainFrame.mainApplicationWindowObject;
                                syncConfirmationWindow.ShowDialog();
                                switch (syncConfirmationWindow.syncOptionSelected)
                                {
                                    // -1 is the cancel result. bproceed stays false, and
                                    // checkedSyncSuccessfullorNot is not started.
                                    case -1:
                                        bproceed = false;
                                        break;
                                    case 0://"Clean Merge (files not synced earlier will be deleted both online and local)"
                                        // The count is taken from syncedDirList. The paths
                                        // recycled come from syncedFolderList, and each is checked
                                        // with Directory.Exists first.
                                        int folderCount = MainFrame.syncedDirList.Count();
                                        if (folderCount != 0)
                                        {
                                            foreach (string file in syncedFolderList)
                                            {
                                                if (Directory.Exists(file))
                                                {
                                                    Helper.MoveToRecycleBin(file);
                                                }
                                            }
                                        }
                                        bproceed = true;
                                        break;
                                    case 1://"Keep existing sync status (nothing to delete)
                                        bproceed = true;
                                        break;
                                }
                            }
                            else
                            {
                                // With nothing matching, syncedDirList is dropped and setup goes
                                // on without a dialog.
                                bproceed = true;
                                MainFrame.syncedDirList = null;
                            }
                        }
                        else
                        {
                            bproceed = true;
                            MainFrame.syncedDirList = null;
                        }
                    }
                    if (bproceed)
                    {
                        // The frame's checkedSyncSuccessfullorNot runs on a thread-pool thread, so
                        // this method does not wait for it.
                        DoWorkDelegate worker = new DoWorkDelegate(mainFrame.checkedSyncSuccessfullorNot);
                        worker.BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs doOpenFenroDorSyncfolderActivity = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Returns the local paths at index 1 of synced folders whose text occurs in syncedDirList
        /// joined with ';'. The test is a substring check on that joined text, not a comparison of
        /// whole entries. A null syncedDirList gives an empty list.
        /// </summary>
        private List<string> getSyncedList()
        {
            string syncedItemList = string.Empty;
            List<string> folderNames = new List<string>();
            if (MainFrame.syncedDirList != null)
            { 
                foreach (string syncedItem in MainFrame.syncedDirList)
                {
                    
                    // Each entry is added after a ';', so a list with "C:\S\Team" becomes
                    // ";C:\S\Team".
                    syncedItemList = syncedItemList+";"+syncedItem;
                }
                ArrayList psyncedFolderList = null;
                foreach (string spath in FileUtilities.FenrodorSyncedFolderList.Keys)
                {
                    psyncedFolderList = (ArrayList)FileUtilities.FenrodorSyncedFolderList[spath];
                    if (syncedItemList.Contains(psyncedFolderList[1].ToString()))
                    {
                        folderNames.Add(psyncedFolderList[1].ToString());
                    }
                    
                }
            }
            return folderNames;
        }

        /// <summary>
        /// Handles the link answer during first sync setup. The result is "success" when a
        /// sync_user table comes back, and SyncUniqueId is then set in memory. Otherwise it is the
        /// first error message or a generic text. Status updates are turned back on, and the result
        /// is passed to the frame's UpdateUI at Normal priority.
        /// </summary>
        internal void OnCallLinkSyncApiSyncSetupResponse(object sender)
        {
            try
            {
                if ((null != mainFrame))
                {
                    mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        try
                        {
                            SoldaFen request = (SoldaFen)sender;
                            request.mobjConnector.CallLinkSyncApiSyncSetupResponseEvent -= new FenroDorJsonConnector.NotifyCallLinkSyncApiSyncSetupResponseEvent(OnCallLinkSyncApiSyncSetupResponse);
                            string response = request.requestData.strResponse;
                            if (response != string.Empty)
                            {
                                if (request.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
                                {
                                    System.Data.DataSet tempDataSet = request.mobjConnector.GetDataSetFromJSON(response);
                                    bool chkValue = mainFrame.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                    if (chkValue)
                                    {
                                        mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                                        {
                                            try
                                            {
                                                UpdateNotificationUIDelegate worker1 = new UpdateNotificationUIDelegate(mainFrame.footerUserControl.doLogout);

                                                worker1.BeginInvoke(null, null);
                                                mainFrame.getErrorMessageString(tempDataSet);
                                            }
                                            catch (Exception exp)
                                            {
                                                Helper.WriteToLogFile("MainFrameSync.cs  OnCallLinkSyncApiSyncSetupResponse Ex1_" + exp.Message, LoggingLevel.ERROR_LOG);
                                            }
                                        }));
                                        return;
                                    }
                                }
                            }
                            // Starts as "error". Every branch below replaces it, so UpdateUI
                            // always gets either "success" or a message.
                            string parameters = "error";
                            System.Data.DataSet dsApiResponse = request.mobjConnector.GetDataSetFromJSON(response);
                            if (dsApiResponse.Tables.Contains("sync_user"))
                            {
                                parameters = "success";
                                DocUserConfig.document.SyncUniqueId = Constants.SYNC_COMPUTER_UNIQUE_ID;
                            }
                            else if (dsApiResponse.Tables.Contains("error"))
                            {
                                parameters = dsApiResponse.Tables["error"].Rows[0]["message"].ToString();
                            }
                            else
                            {
                                parameters = "Unable to link your computer at this time. Please try again!.";
                            }
                            mainFrame.FileSyncStatusActivity.ignoreSyncStatus = false;
                            // UpdateUI is queued at Normal priority. This handler itself runs at
                            // Background priority.
                            mainFrame.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (DoWorkOneArgDelegateSyncUI)mainFrame.UpdateUI, parameters);

                            request.nullifySoldaFenDataObject(request);
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("MainFrameSync.cs  OnCallLinkSyncApiSyncSetupResponse Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                        }

                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs OnCallLinkSyncApiSyncSetupResponse = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Asks the server for folders waiting to be synced. It uses the current site URL, or
        /// Constants.CURRENT_URL when no site is set. With neither, no request is sent. The answer
        /// goes to the frame's onGetPendingSyncFoldersList.
        /// </summary>
        internal void FetchPendingSyncFoldersAfterLogin()
        {
            try
            {
                if ((null != mainFrame))
                {
                    string sUrl = string.Empty;
                    if (mainFrame.CurrentSite != null)
                        sUrl = mainFrame.CurrentSite.URL;
                    else if(!string.IsNullOrEmpty(Constants.CURRENT_URL))
                        sUrl = Constants.CURRENT_URL;

                    if (!string.IsNullOrEmpty(sUrl))
                    {
                        FenroDorJsonConnector connectorObj =  null;
                            connectorObj = new FenroDorJsonConnector(sUrl);
                        connectorObj.PendingSyncFoldersResponseEvent += new FenroDorJsonConnector.NotifyPendingSyncFoldersResponseEvent(mainFrame.onGetPendingSyncFoldersList);
                        connectorObj.GetPendingSyncFoldersList();
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs FetchPendingSyncFoldersAfterLogin = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Turns the pending-folders answer into a table with one row per folder id and passes it
        /// to AddFolderToSyncFromWeb. The first row seen for each id is kept, so ids 42, 57 and 42
        /// give two rows. Only id, name, path and folderType are copied. A missing column throws,
        /// and the whole batch is dropped with a logged error. It runs at Normal priority on the
        /// dispatcher.
        /// </summary>
        internal void onGetPendingSyncFoldersList(object sender)
        {
            try
            {
                if ((null != mainFrame))
                {
                    mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                {
                    try
                    {
                       SoldaFen request = (SoldaFen)sender;
                       request.mobjConnector.PendingSyncFoldersResponseEvent -= new FenroDorJsonConnector.NotifyPendingSyncFoldersResponseEvent(onGetPendingSyncFoldersList);
                       string response = request.requestData.strResponse;
                       if (response != string.Empty)
                       {
                           if (request.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
                           {
                               System.Data.DataSet tempDataSet = request.mobjConnector.GetDataSetFromJSON(response);
                               bool chkValue = mainFrame.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                               if (chkValue)
                               {
                                   mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                                   {
                                       UpdateNotificationUIDelegate worker1 = new UpdateNotificationUIDelegate(mainFrame.footerUserControl.doLogout);
                                       worker1.BeginInvoke(null, null);
                                       mainFrame.getErrorMessageString(tempDataSet);
                                   }));
                                   return;
                               }
                           }
                       }

                     System.Data.DataSet dsApiResponse = request.mobjConnector.GetDataSetFromJSON(response);
                     if (dsApiResponse.Tables.Contains("folder"))
                     {                       

                         // Clone copies only the schema, so pFoldersOnly starts empty with the
                         // same columns.
                         DataTable pFoldersOnly =  dsApiResponse.Tables["folder"].Clone();

                         foreach (DataRow rowFolder in dsApiResponse.Tables["folder"].Rows)
                         {
                             string id = rowFolder["id"].ToString();
                             // The id is quoted for the Select filter, with single quotes doubled,
                             // so an id containing ' still matches itself.
                             DataRow[] foundRows = pFoldersOnly.Select("id = '" + id.Replace("'", "''") + "'");
                             if (foundRows.Length == 0)
                             {
                             DataRow dr = pFoldersOnly.NewRow();
                             dr["id"] = rowFolder["id"].ToString();
                             dr["name"] = rowFolder["name"].ToString();
                             dr["path"] = rowFolder["path"].ToString();
                             dr["folderType"] = rowFolder["folderType"].ToString();
                             pFoldersOnly.Rows.Add(dr);
                             }
                         }
                         
                         // An empty string picks the pending-rows branch of
                         // AddFolderToSyncFromWeb. Nothing happens when the answer has no "folder"
                         // table.
                         AddFolderToSyncFromWeb(string.Empty, pFoldersOnly);

                     }
                      request.nullifySoldaFenDataObject(request);
                   }
                   catch (Exception exp)
                   {
                       Helper.WriteToLogFile("onGetPendingSyncFoldersList Ex1_" + exp.Message.ToString(), LoggingLevel.ERROR_LOG, writeCrashLog: true);
                   }

                }), System.Windows.Threading.DispatcherPriority.Normal);
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs onGetPendingSyncFoldersList = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Starts an unlink once. Both guard flags are set first, so ReLinkSync and repeated calls
        /// do nothing until UnlinkSync in this class clears isUnlinkButtonPressed and a link or
        /// unlink answer clears IsSyncIdReLinkAlreadyVisited. This instance is passed as the window
        /// object.
        /// </summary>
        internal void StopSyncOnRequest()
        {
            try
            {
                if (null != mainFrame)
                {
                    if ((!mainFrame.IsSyncIdReLinkAlreadyVisited) && (!mainFrame.isUnlinkButtonPressed))
                    {
                        mainFrame.IsSyncIdReLinkAlreadyVisited = true;
                        mainFrame.isUnlinkButtonPressed = true;

                        mainFrame.callUnlinkSyncAPIandUpdateUI(this);
                        SetSyncTaskBarIconVisible(false);
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs StopSyncOnRequest = " + exp.Message, LoggingLevel.ERROR_LOG);
            }

        }






        /// <summary>
        /// Fills syncedDirList with local folders that hold at least one file. A given folder with
        /// no subfolders is added itself. Otherwise each of its direct subfolders holding files is
        /// added, and the parent is not. It runs only when syncedDirList is null, so an existing
        /// list is kept as it is. Example: Team with subfolders Docs (files) and Empty, plus Notes
        /// (files only), gives "...\Team\Docs" and "...\Notes".
        /// </summary>
        internal void calculateSycedFolderList(string[] psyncedDirList)
        {
            try
            {
                if (null != mainFrame)
                {
                    if (MainFrame.syncedDirList == null)
                    { 
                    MainFrame.syncedDirList = new List<string>();
                   

                    foreach (string rootPath in psyncedDirList)
                    {
                        try
                        {
                            if (Directory.Exists(rootPath))
                            {
                                string[] temp = Directory.GetDirectories(rootPath, "*", System.IO.SearchOption.TopDirectoryOnly);
                                // Without subfolders, the folder counts when it has any file at
                                // all.
                                if (temp.Length == 0)
                                {

                                    string[] tempfiles = Directory.GetFiles(rootPath, "*.*", SearchOption.AllDirectories);
                                    if (tempfiles.Length > 0)
                                        MainFrame.syncedDirList.Add(rootPath);


                                }
                                else
                                {
                                    // Files lying directly in a folder that also has subfolders
                                    // are not counted. Only its subfolders are tested.
                                    foreach (string tpath in temp)
                                    {
                                        try
                                        {
                                            // A subfolder that cannot be read is logged and
                                            // skipped. The others are still tested.
                                            string[] tempfiles = Directory.GetFiles(tpath, "*.*", SearchOption.AllDirectories);
                                            if (tempfiles.Length > 0)
                                                MainFrame.syncedDirList.Add(tpath);
                                        }
                                        catch (Exception exp)
                                        {
                                            Helper.WriteToLogFile("calculateSycedFolderList ex1=" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                                        }
                                    }
                                }

                                
                            }

                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("calculateSycedFolderList Main ex="+exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);

                        }
                    }
                 }
                }
            }
            catch(Exception exp)
            { 
            Helper.WriteToLogFile("MainFrameSync.cs calculateSycedFolderList = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }




        /// <summary>
        /// Runs the footer's doLogout through BeginInvoke on a thread-pool thread in the response
        /// handlers.
        /// </summary>
        public delegate void UpdateNotificationUIDelegate();

        private static System.Action acg;

        /// <summary>
        /// Copies the disk-space limit settings from the user config into the frame. Unless the
        /// frame's launchFormOutlook flag is set, it then starts a timer that runs freeMemory at
        /// once and every 10,800,000 ms, which is 3 hours.
        /// </summary>
        internal void CheckDiskSpace()
        {
            try
            {
                if (null != mainFrame)
                {
                    if (DocUserConfig.document != null)
                    {
                        try
                        {
                            mainFrame.ISSyncDiskSpaceLimitCheck = DocUserConfig.document.RemainDiskSpaceEnable;
                            // If converting the limit throws, the error is logged.
                            // ISSyncDiskSpaceLimitCheck has already been assigned by then, and
                            // SyncDiskSpaceLimit keeps its earlier value.
                            mainFrame.SyncDiskSpaceLimit = Convert.ToDouble(DocUserConfig.document.RemainDiskSpaceLimit);
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("Mainframe_Loaded.cs RemainDiskspsceLimit :: " + exp.Message + exp.StackTrace, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }
                    }

                    if (!mainFrame.launchFormOutlook)
                    {
                        TimerCallback tc = delegate (object state)
                        {
                            freeMemory();
                        };

                        // Due time 0 makes the first run immediate. The period 10800000 ms is 3 ×
                        // 60 × 60 × 1000.
                        System.Threading.Timer timerThreeHour = new System.Threading.Timer(tc, null, 0, 10800000);
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CheckDiskSpace = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// GC.GetTotalMemory(true) collects before it measures. If the managed heap still exceeds
        /// 52428800 bytes (50 × 1024 × 1024), another GC.Collect runs and the size is measured
        /// again. Errors are logged at debug level only.
        /// </summary>
        private void freeMemory()
        {
            try
            {
                long val = GC.GetTotalMemory(true);
                if (val > 52428800)
                {
                    GC.Collect();
                    val = GC.GetTotalMemory(true);
                }
            }
            catch (Exception exp)
            {

                Helper.WriteToLogFile("freeMemory ex=" + exp.Message, LoggingLevel.DEBUG_LOG);

            }
        }

        /// <summary>
        /// Logs only whether the cookie and session id are set, never their values. It copies
        /// LoggedInState into Constants.loggedInState. When sync is configured, it starts an unlink
        /// if blnpathExists is false, and makes the status view ignore updates while sync is
        /// paused.
        /// </summary>
        internal void SetSyncTaskbarConfigure(bool blnpathExists)
        {
            try
            {
                if ((null != mainFrame))
                {
                    Helper.WriteToLogFile("Mainframe_Loaded COOKIE----:: " + (string.IsNullOrEmpty(Constants.COOKIE) ? "empty" : "set") + "::" + (string.IsNullOrEmpty(Constants.SESSION_ID) ? "empty" : "set"), LoggingLevel.DEBUG_LOG);
                    // loggedInState is set here before any sync UI work, and OpensyncSummary reads
                    // it to choose its layout.
                    Constants.loggedInState = DocUserConfig.document.LoggedInState;
                    if (MainFrame.isFenroDorSyncConfigured)
                    {
                        if (!blnpathExists)
                        {
                            mainFrame.callUnlinkSyncAPIandUpdateUI(null);
                            SetSyncTaskBarIconVisible(false);
                        }
                        if (DocUserConfig.document.pause)
                        {
                            mainFrame.FileSyncStatusActivity.ignoreSyncStatus = true;
                        }
                    }

                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs mainFrame = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        /// <summary>
        /// Resets folder status "1" or "8" to "0" in each FenrodorSyncedFolderList entry. Other
        /// statuses are left as they are. The change is made in place in the shared ArrayList, so
        /// every holder of an entry sees it.
        /// </summary>
        internal void updateSyncStatus()
        {
            try
            {
                if ((null != mainFrame))
                {
                    ArrayList psyncedFolderList = new ArrayList();
                    foreach (string spath in FileUtilities.FenrodorSyncedFolderList.Keys)
                    {
                        psyncedFolderList = (ArrayList)FileUtilities.FenrodorSyncedFolderList[spath];
                        string sfolderstatus = psyncedFolderList[2].ToString();
                        if (sfolderstatus == "1" || sfolderstatus == "8")
                        {
                            psyncedFolderList[2] = "0";
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs updateSyncStatus = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }
        /// <summary>
        /// Returns true when the configured sync root exists. Otherwise it points
        /// FENRODORSYNCFOLDERPATH and USERFOLDERPATH at the user profile
        /// ("%USERPROFILE%\FenroDorSync\" and "%USERPROFILE%\"), saves that as the download folder,
        /// creates the root and returns false. A failure before the return value is changed, such
        /// as a save or create error, is logged, and the method returns true.
        /// </summary>
        internal bool CheckAndSetSyncFolderPathIfNotExist()
        {
            bool checkFolderExist = true;
            try
            {
                if ((null != mainFrame))
                {
                    if (!Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                    {
                        // Both paths end in a backslash, the form that callers elsewhere trim and
                        // extend with "\FenroDorSync".
                        Constants.FENRODORSYNCFOLDERPATH = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\FenroDorSync\\";
                        Constants.USERFOLDERPATH         = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\";
                        DocUserConfig.document.syncDonwloadFolder = Constants.USERFOLDERPATH;
                        DocUserConfig.SaveUserDocumentConfig();
                        if (!Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                        {
                            Directory.CreateDirectory(Constants.FENRODORSYNCFOLDERPATH);
                        }
                        checkFolderExist = false;
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs updateSyncStatus = " + exp.Message, LoggingLevel.ERROR_LOG);
            }

            return checkFolderExist;
        }

        /// <summary>
        /// Collects local items under rootPath that sync should ignore, records them in the
        /// activity summary and the ignore database, and returns AddToIgnoreDB's result. Each
        /// direct subfolder is judged by isSyncedFolder. One that is neither synced nor a parent of
        /// a synced folder is ignored. A parent of synced folders has IgnoreFiles run on it, and
        /// its own non-synced subfolders are ignored. A synced folder itself is left alone, and
        /// deeper levels are not examined. With only "...\Team\Docs" synced, "...\Other" and
        /// "...\Team\Tmp" are ignored.
        /// </summary>
        internal List<string> StartTraversing(string rootPath)
        {
            List<string> errorPaths = new List<string>();
            try
            {
                if (null != mainFrame)
                {
                    Helper.WriteToLogFile("StartTraversing", LoggingLevel.DEBUG_LOG);
                    List<string> FinalerrorPaths = new List<string>();
                    List<string> treatErrorPaths = new List<string>();
                    // The frame's IgnoreFiles is called on the root first, with the same list that
                    // collects the ignored folders.
                    mainFrame.IgnoreFiles(rootPath, FinalerrorPaths);
                    string[] directorylist = Directory.GetDirectories(rootPath);
                    foreach (string drootPath in directorylist)
                    {
                        if (!isSyncedFolder(drootPath))
                        {
                            FinalerrorPaths.Add(drootPath);
                        }
                        else
                        {
                            bool syncedFolder = false;
                            // Exact equality with a synced local path marks the folder as synced
                            // itself, as opposed to a parent of synced folders.
                            foreach (ArrayList psyncedFolderList in FileUtilities.FenrodorSyncedFolderList.Values)
                            {
                                string ssyncedPathInLocalSystem = psyncedFolderList[1].ToString();
                                if (ssyncedPathInLocalSystem == drootPath)
                                { 
                                 syncedFolder=true;
                                 break;
                                }
                            }

                            if (!syncedFolder)
                            {
                                mainFrame.IgnoreFiles(drootPath, FinalerrorPaths);
                                string[] directoryFilelist = Directory.GetDirectories(drootPath);
                                foreach (string tempdrootPath in directoryFilelist)
                                {
                                    if (!isSyncedFolder(tempdrootPath))
                                    {
                                        FinalerrorPaths.Add(tempdrootPath);
                                    }
                                }
                            }
                        }
                    }


                    // Names found in STR_IGNORE_ITEM_LIST are dropped here, tested by last path
                    // segment only, so "...\Team\Tmp" is tested as "Tmp".
                    foreach (string sDirPath in FinalerrorPaths)
                    {
                        string hideItem = sDirPath.Substring(sDirPath.LastIndexOf('\\') + 1);
                        if (!Constants.STR_IGNORE_ITEM_LIST.Contains(hideItem))
                        {
                            treatErrorPaths.Add(sDirPath);
                        }
                    }

                    // Summary rows are added before the database write. The returned list comes
                    // only from AddToIgnoreDB and stays empty if that call throws.
                    UpdateSyncSummary(treatErrorPaths);
                    lock (MainWindow._DBLock)
                    {
                        try
                        {
                            errorPaths = DatabaseManager.AddToIgnoreDB(treatErrorPaths);
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("lock StartTraversing ex= Lock" + exp.Message, LoggingLevel.ERROR_LOG, writeCrashLog: true);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs StartTraversing = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
            return errorPaths;
        }

        /// <summary>
        /// Does nothing and returns false while FENRODORSYNCFOLDERPATH exists. When it does not
        /// exist, a folder holding a file whose name ends in ".csync_journal.db" returns true and
        /// is left alone. Otherwise the folder and each of its files are added to errorPaths,
        /// skipping entries already there. Subfolders are not visited.
        /// </summary>
        internal bool TraverseFiles(string folderPath, List<string> errorPaths)
        {
            bool retVal = false;
            try
            {
                if (null != mainFrame)
                {
                    if (!Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                    {
                        string[] temp = Directory.GetFiles(folderPath);
                        foreach (string s in temp)
                        {
                            if (s.EndsWith(".csync_journal.db"))
                            {
                                retVal = true;
                                break;
                            }
                        }

                        if (!retVal)
                        {
                            if (!errorPaths.Contains(folderPath))
                            {
                                errorPaths.Add(folderPath);
                            }

                            foreach (string s in temp)
                            {
                                if (!errorPaths.Contains(s))
                                {
                                    errorPaths.Add(s);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs TraverseFiles = " + exp.Message, LoggingLevel.ERROR_LOG);
            }

            return retVal;
        }

        /// <summary>
        /// On a new MTA thread, checks the overlay icon registry keys. When any key is missing and
        /// the dialog has not been shown before, it opens IconHandlerWindow on the dispatcher,
        /// provided sync is configured on disk or ForceConfig is set. It records and saves that the
        /// dialog was shown, so it appears only once. Helper.CheckCopyFiles runs on that thread in
        /// every case.
        /// </summary>
        internal void CheckIconHandlerRegistry(bool ForceConfig = false)
        {
            try
            {
                Helper.WriteToLogFile("CheckIconHandlerRegistry Enter", LoggingLevel.DEBUG_LOG);
                Thread thread = new Thread(() =>
                {
                    if (!RegistryCheck() && !DocUserConfig.document.ShowRegistryEnrtyDialog)
                    {
                        Helper.WriteToLogFile("CheckIconHandlerRegistry ", LoggingLevel.DEBUG_LOG);
                        mainFrame.Dispatcher.BeginInvoke((System.Action)(() =>
                        {
                            try
                            {
                                // The condition is read on the dispatcher when the action runs,
                                // not when it is queued.
                                if (CheckSyncConfiguredOrNot() || ForceConfig)
                                {
                                    IconHandlerWindow windowObject = new IconHandlerWindow(mainFrame, "") { Topmost = true };
                                    windowObject.Show();
                                    // The shown flag is saved straight away, so a restart does not
                                    // bring the dialog back.
                                    DocUserConfig.document.ShowRegistryEnrtyDialog = true;
                                    DocUserConfig.SaveUserDocumentConfig();
                                }
                            }
                            catch (Exception exp)
                            {
                                Helper.WriteToLogFile("MainFrameSync.cs  CheckIconHandlerRegistry Ex_" + exp.Message, LoggingLevel.ERROR_LOG);
                            }
                        }));
                    }
                    Helper.CheckCopyFiles();
                });
                thread.SetApartmentState(ApartmentState.MTA);
                thread.Start();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CheckIconHandlerRegistry = " + exp.Message, LoggingLevel.ERROR_LOG);
            }
        }

        #region "CHECK SYNC ICONS"

        /// <summary>
        /// True only when all six keys exist under HKLM: five ShellIconOverlayIdentifiers entries,
        /// whose names begin with two spaces, and one CLSID entry. On 64-bit Windows the 64-bit
        /// registry view is opened, so a 32-bit process reads the same keys as 64-bit Explorer. Any
        /// registry error counts as false.
        /// </summary>
        private bool RegistryCheck()
        {
            try
            {
                Helper.WriteToLogFile("RegistryCheck Enter", LoggingLevel.DEBUG_LOG);
                RegistryKey currentReg = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                bool is64Bit = Environment.Is64BitOperatingSystem;
                if (is64Bit)
                {
                    currentReg = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }

                RegistryKey rKeyOCSync = currentReg.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ShellIconOverlayIdentifiers\\  OCSync");
                RegistryKey rKeyOCWarning = currentReg.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ShellIconOverlayIdentifiers\\  OCWarning");
                RegistryKey rKeyOCError = currentReg.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ShellIconOverlayIdentifiers\\  OCError");
                RegistryKey rKeyOCOK = currentReg.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ShellIconOverlayIdentifiers\\  OCOK");
                RegistryKey rKeyOCExcude = currentReg.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ShellIconOverlayIdentifiers\\  AFenroDorIgnoreIconHandler");
                RegistryKey rKeyOCAVL = currentReg.OpenSubKey("SOFTWARE\\Classes\\CLSID\\{0960F096-F328-48A3-B746-276B1E3C3722}");

                // One missing key is enough to return false, and that result leads
                // CheckIconHandlerRegistry to offer the dialog.
                if (rKeyOCSync == null || rKeyOCWarning == null || rKeyOCError == null || rKeyOCOK == null || rKeyOCExcude == null || rKeyOCAVL == null)
                {
                    Helper.WriteToLogFile("RegistryCheck Retun False", LoggingLevel.DEBUG_LOG);
                    return false;
                }
                else
                {
                    Helper.WriteToLogFile("RegistryCheck Retun True", LoggingLevel.DEBUG_LOG);
                    return true;
                }
            }
            catch (Exception)
            {
                Helper.WriteToLogFile("RegistryCheck Retun False", LoggingLevel.ERROR_LOG);
                return false;
            }
        }

        #endregion "CHECK SYNC ICONS"
    }
}
