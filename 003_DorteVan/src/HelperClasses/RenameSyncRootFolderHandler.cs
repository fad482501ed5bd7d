/*
 * Carries a rename that the server reports for a synced folder into the local copy.
 * StartRenameProcess looks up the folder's id and local path under serverKeyPath and passes them
 * to GetFolderDetailFromServer, which asks the server for the folder's current details.
 * OnDocumentInfoResponse receives the reply, queues its work on the UI dispatcher and, when the
 * server path differs from the local one, stops sync and renames the local directories one segment
 * at a time. It then rewrites the old path prefixes in the config file, the sync summary, the
 * database and the synced-folder dictionary, and restarts sync. The SpiltNewFolderPath and
 * SpiltOldFolderPath fields are shared by every pass and are reset before each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeldaTra;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Data;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace DorteVan.HelperClasses
{
    class RenameSyncRootFolderHandler
    {
        /// <summary>
        /// Supplies the site URL for the request, the dispatcher the callback runs on, and the
        /// calls that stop and restart sync.
        /// </summary>
        private MainFrame MainFrameControl;
        /// <summary>
        /// Key into FileUtilities.FenrodorSyncedFolderList whose value holds the folder id at index
        /// 0 and the local path at index 1.
        /// </summary>
        private string serverKeyPath = string.Empty;
        private string fenroDorConfigPath = string.Empty;
        /// <summary>
        /// The folder-list file is moved to this name while directories are being moved, and is
        /// moved back afterwards or in the catch block.
        /// </summary>
        private string fenroDorConfigPath_TempRename = string.Empty;
        /// <summary>
        /// Cumulative path prefixes, old and new, that each pass builds one segment at a time and
        /// compares so that only segments that changed are acted on.
        /// </summary>
        private string SpiltNewFolderPath = string.Empty;
        private string SpiltOldFolderPath = string.Empty;
        private string NewPath = string.Empty;

        public RenameSyncRootFolderHandler(string key, MainFrame MainFrameControl)
        {
            this.MainFrameControl = MainFrameControl;
            serverKeyPath = key;
            // Turns the escaped "&apos;s" in the incoming key into a plain "'s" so that it matches
            // the dictionary's keys.
            serverKeyPath = serverKeyPath.Replace("&apos;s", "'s");
            fenroDorConfigPath = Helper.GetFenroDorSyncFolderListFile();
            fenroDorConfigPath_TempRename = System.IO.Path.Combine(Constants.FENRODOR_APPDATA_PATH, @"FenroDor for Windows\FenroDorSyncFolderDictionary_temp.xml");
            // Seeds both prefixes with the sync root minus its trailing separator, the start point
            // for the absolute-path passes.
            ResetSpiltPath(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar));
        }
        /// <summary>
        /// Only starts the asynchronous request and returns false on every path; the rename itself
        /// happens later in OnDocumentInfoResponse.
        /// </summary>
        public bool StartRenameProcess()
        {
            try
            {
                string folderPath = string.Empty;
                string folderID = string.Empty;
                if ((FileUtilities.FenrodorSyncedFolderList != null) && FileUtilities.FenrodorSyncedFolderList.ContainsKey(serverKeyPath))
                {
                    var value = FileUtilities.FenrodorSyncedFolderList[serverKeyPath];
                    if (value != null)
                    {
                        folderID = value[0].ToString();
                        folderPath = value[1].ToString();
                    }
                    // Goes on only when both values are non-empty and the local directory still
                    // exists, so a missing or already-moved folder sends no request.
                    if (folderPath != string.Empty && folderID != string.Empty && Directory.Exists(folderPath))
                    {
                        GetFolderDetailFromServer(folderID, folderPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartRenameProcess " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Rejects any path that has a "." or ".." segment, then resolves it and checks that it
        /// lies under the sync root.
        /// </summary>
        private static bool IsWithinSyncRoot(string path)
        {
            if (path.Split(Path.DirectorySeparatorChar).Any(s => s == ".." || s == "."))
                return false;
            // Appending the separator means that "C:\Sync2\x" does not pass for root "C:\Sync",
            // and that the root itself, having no trailing separator, does not pass either.
            string root = Path.GetFullPath(Constants.FENRODORSYNCFOLDERPATH).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sets both cumulative prefixes to the same starting value; each pass calls it first so
        /// that no pass inherits the end state of the one before.
        /// </summary>
        public void ResetSpiltPath(string resetPath)
        {
            SpiltNewFolderPath = resetPath;
            SpiltOldFolderPath = resetPath;
        }

        /// <summary>
        /// Passes one changed prefix to the database; failures are logged and swallowed, so the
        /// remaining prefixes still get processed.
        /// </summary>
        public void RenameRootFolderHadlerForDBTable(string FolderPath, string OldFilename, string RenameNewFilename)
        {
            try
            {
                DatabaseManager.RenameFolderPathProcessForDB(FolderPath, OldFilename, RenameNewFilename);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("RenameRootFolderHadlerForDBTable "+Ex.Message);
            }
        }

        /// <summary>
        /// Subscribes OnDocumentInfoResponse before sending, so the reply has a handler when it
        /// arrives; the return value is always empty.
        /// </summary>
        public string GetFolderDetailFromServer(string pFolderID, string OldFolderPath)
        {
            try
            {
                string strResponse = string.Empty;
                FenroDorJsonConnector conn = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                conn.GetDocumentInfoResponseEvent += new FenroDorJsonConnector.NotifyGetDocumentInfoResponseEvent(OnDocumentInfoResponse);
                string strType = pFolderID;
                // The id "R" is sent as the type "MYDRIVE"; any other id is sent as it is.
                if (pFolderID == "R")
                {
                    strType = "MYDRIVE";
                }
                conn.getDocumentInfoList(strType, OldFolderPath);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetFolderDetailFromServer " + ex.Message);
            }
            return string.Empty;
        }

        //Call back function for get folder detail
        public void OnDocumentInfoResponse(object sender)
        {
            // Saves the sync summary before the queued work begins, so the summary rewrites below
            // start from the file on disk.
            Helper.WriteToLogFile("calling SaveMangoSyncSummary----1", LoggingLevel.FileAndNotification, null, false);
            MainFrameControl.SaveMangoSyncSummary();
            // Queued at Background priority; everything inside runs later on the UI thread, and
            // its exceptions are logged here instead of reaching the connector.
            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    string folderID = string.Empty;
                    SoldaFen soldaFen = (SoldaFen)sender;
                    // Unsubscribes so that this handler instance reacts to a single response.
                    soldaFen.mobjConnector.GetDocumentInfoResponseEvent -= OnDocumentInfoResponse;
                    string strResponse = soldaFen.requestData.strResponse;
                    DataSet mangoDataSet = null;
                    string serverPath = string.Empty;
                    // Treats the request's associateObject as the old local folder path given to
                    // GetFolderDetailFromServer.
                    string OldserverPath = (string)soldaFen.requestData.associateObject;

                    if (strResponse != string.Empty)
                    {
                        mangoDataSet = soldaFen.mobjConnector.GetDataSetFromJSON(strResponse);
                        if (mangoDataSet != null && mangoDataSet.Tables["file"] != null)
                        {
                            DataTable dt = mangoDataSet.Tables["file"];
                            // When the "file" table has several rows, the loop keeps the path and
                            // id of the last one.
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                serverPath = dt.Rows[i]["path"].ToString();
                                folderID = dt.Rows[i]["id"].ToString();
                            }
                        }
                    }

                    if (serverPath != string.Empty)
                    {
                        try
                        {
                            // The server path is appended to the sync root and "/" becomes "\",
                            // e.g. root "C:\Sync\" plus "Docs/New" gives "C:\Sync\Docs\New".
                            serverPath = (Constants.FENRODORSYNCFOLDERPATH + serverPath).Replace('/', '\\');
                            // Nothing happens when the paths already match or the result falls
                            // outside the sync root.
                            if (serverPath != OldserverPath && IsWithinSyncRoot(serverPath))
                            {
                                bool stopsyncflag = MainFrameControl.StopSync(false, false, false);
                                // The broadcast timer is stopped whether or not StopSync
                                // succeeded; each branch below starts it again.
                                MainFrame.mBroadcastTimer.Stop();
                                if (stopsyncflag)
                                {
                                    // Removing the root leaves a relative path; splitting with
                                    // RemoveEmptyEntries drops the blank leading entry, e.g. old
                                    // "C:\Sync\A\B" and new "C:\Sync\A\C" give ["A","B"] and
                                    // ["A","C"].
                                    string strnewFolderpath = Path.DirectorySeparatorChar + serverPath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                                    string stroldFolderpath = Path.DirectorySeparatorChar + OldserverPath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                                    char[] charSeparators = new char[] { Path.DirectorySeparatorChar };
                                    string[] newPathSplit = strnewFolderpath.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
                                    string[] oldPathSplit = stroldFolderpath.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);

                                    if (Directory.Exists(OldserverPath))
                                    {
                                        File.Move(fenroDorConfigPath, fenroDorConfigPath_TempRename);
                                        ResetSpiltPath(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar));

                                        for (int i = 0; i < newPathSplit.Length; i++)
                                        {
                                            // The old prefix is built on the new parent, because a
                                            // parent renamed at an earlier index has already
                                            // moved. For A→X and B→Y: i=0 moves root\A to root\X,
                                            // then i=1 moves root\X\B to root\X\Y.
                                            SpiltOldFolderPath = SpiltNewFolderPath + Path.DirectorySeparatorChar + oldPathSplit[i];
                                            SpiltNewFolderPath += Path.DirectorySeparatorChar + newPathSplit[i];
                                            if (SpiltOldFolderPath != SpiltNewFolderPath)
                                            {
                                                // Moves only when the target is absent and the
                                                // source present, so a segment already renamed, or a
                                                // name that already exists, is left alone.
                                                if (!Directory.Exists(SpiltNewFolderPath) && Directory.Exists(SpiltOldFolderPath))
                                                {
                                                    System.IO.Directory.Move(SpiltOldFolderPath, SpiltNewFolderPath);
                                                }
                                            }
                                        }
                                        File.Move(fenroDorConfigPath_TempRename, fenroDorConfigPath);
                                    }
                                    // The config file pass starts again from the root and builds
                                    // old prefixes from old segments only.
                                    ResetSpiltPath(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar));
                                    string mangoSyncConfigFileFullPath = System.IO.Path.Combine(Helper.GetBelveTecApplicationDataPath(), "MangoSync.cfg");
                                    if (System.IO.File.Exists(mangoSyncConfigFileFullPath))
                                    {
                                        for (int i = 0; i < newPathSplit.Length; i++)
                                        {
                                            SpiltNewFolderPath += Path.DirectorySeparatorChar + newPathSplit[i];
                                            SpiltOldFolderPath += Path.DirectorySeparatorChar + oldPathSplit[i];
                                            if (SpiltOldFolderPath != SpiltNewFolderPath)
                                            {
                                                // Each differing cumulative prefix is replaced
                                                // across the whole file where a separator or the
                                                // line end follows it, so siblings stay as they are.
                                                File.WriteAllText(mangoSyncConfigFileFullPath, Regex.Replace(File.ReadAllText(mangoSyncConfigFileFullPath), Regex.Escape(SpiltOldFolderPath) + @"(?=[\\/:*?""<>|\r\n]|$)", SpiltNewFolderPath.Replace("$", "$$")));
                                            }
                                        }
                                    }
                                    ResetSpiltPath(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar));
                                    string syncActivityFile = Helper.GetMangoSyncSummaryPath();
                                    if (File.Exists(syncActivityFile))
                                    {
                                        for (int i = 0; i < newPathSplit.Length; i++)
                                        {
                                            SpiltNewFolderPath += Path.DirectorySeparatorChar + newPathSplit[i];
                                            SpiltOldFolderPath += Path.DirectorySeparatorChar + oldPathSplit[i];
                                            if (SpiltOldFolderPath != SpiltNewFolderPath)
                                            {
                                                // The summary is rewritten twice: first with
                                                // absolute backslash paths, then with relative "/"
                                                // paths that have no leading slash, which match
                                                // only at the start of a value. Both match only
                                                // where a separator or the value's end follows.
                                                File.WriteAllText(syncActivityFile, Regex.Replace(File.ReadAllText(syncActivityFile), Regex.Escape(SpiltOldFolderPath) + @"(?=[\\/:*?""<>|\r\n]|$)", SpiltNewFolderPath.Replace("$", "$$")));
                                            }
                                        }
                                        ResetSpiltPath(string.Empty);
                                        for (int i = 0; i < newPathSplit.Length; i++)
                                        {
                                            if (i == 0)
                                            {
                                                SpiltNewFolderPath += newPathSplit[i];
                                                SpiltOldFolderPath += oldPathSplit[i];
                                            }
                                            else
                                            {
                                                SpiltNewFolderPath += "/" + newPathSplit[i];
                                                SpiltOldFolderPath += "/" + oldPathSplit[i];
                                            }
                                            if (SpiltOldFolderPath != SpiltNewFolderPath)
                                            {
                                                File.WriteAllText(syncActivityFile, Regex.Replace(File.ReadAllText(syncActivityFile), @"(?<=>/?)" + Regex.Escape(SpiltOldFolderPath) + @"(?=[\\/:*?""<>|\r\n]|$)", SpiltNewFolderPath.Replace("$", "$$")));
                                            }
                                        }
                                        // After the text rewrites the in-memory activity table is
                                        // reloaded from the file and the control's table rebuilt,
                                        // so the view shows the new paths.
                                        Constants.FENRODORSYNC_ACTIVITY.Clear();
                                        Constants.FENRODORSYNC_ACTIVITY = DataTable_ExportImport.GetDataSourceFromFile(Helper.GetMangoSyncSummaryPath());
                                        MainFrameControl.fileSyncControl.CreateDataTable(); 
                                    }

                                    ResetSpiltPath(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar));
                                    // Each changed absolute prefix goes to the database with the
                                    // old prefix as both folder path and old name.
                                    for (int i = 0; i < newPathSplit.Length; i++)
                                    {
                                        SpiltNewFolderPath += Path.DirectorySeparatorChar + newPathSplit[i];
                                        SpiltOldFolderPath += Path.DirectorySeparatorChar + oldPathSplit[i];
                                        if (SpiltOldFolderPath != SpiltNewFolderPath)
                                        {
                                            RenameRootFolderHadlerForDBTable(SpiltOldFolderPath, SpiltOldFolderPath, SpiltNewFolderPath);
                                        }
                                    }
                                    
                                    string NewFullPath = string.Empty;
                                    string OldFullPath = string.Empty;
                                    // Dictionary keys use "/"-separated paths with a leading "/",
                                    // e.g. "/A/B", while the local paths in value[1] use the root
                                    // plus "\" segments; both forms are built together here.
                                    ResetSpiltPath(string.Empty);
                                    for (int i = 0; i < newPathSplit.Length; i++)
                                    {
                                        SpiltNewFolderPath += "/" + newPathSplit[i];
                                        SpiltOldFolderPath += "/" + oldPathSplit[i];
                                        NewFullPath += Path.DirectorySeparatorChar + newPathSplit[i];
                                        OldFullPath += Path.DirectorySeparatorChar + oldPathSplit[i];
                                        if (SpiltOldFolderPath != SpiltNewFolderPath)
                                        {
                                            // Iterates over a snapshot of the keys, since every
                                            // entry is removed and re-added inside the loop.
                                            foreach (string key in FileUtilities.FenrodorSyncedFolderList.Keys.ToArray())
                                            {
                                                var value = FileUtilities.FenrodorSyncedFolderList[key];
                                                FileUtilities.FenrodorSyncedFolderList.Remove(key);
                                                // Remaps a key only when it equals the prefix or
                                                // continues with "/", e.g. old "/A/B" and new "/A/Y"
                                                // turn "/A/B/C" into "/A/Y/C" but leave "/A/BC"
                                                // alone.
                                                string newkey = (key == SpiltOldFolderPath || key.StartsWith(SpiltOldFolderPath + "/", StringComparison.Ordinal)) ? SpiltNewFolderPath + key.Substring(SpiltOldFolderPath.Length) : key;
                                                string foldersyncpath = value[1].ToString();
                                                string syncRootPath = Constants.FENRODORSYNCFOLDERPATH.TrimEnd(Path.DirectorySeparatorChar);
                                                string oldLocalPath = syncRootPath + OldFullPath;
                                                // The local path is remapped the same way, with the
                                                // separator as the boundary, so "C:\Sync\A\B\x"
                                                // becomes "C:\Sync\A\Y\x".
                                                if (foldersyncpath == oldLocalPath || foldersyncpath.StartsWith(oldLocalPath + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                                                {
                                                    foldersyncpath = syncRootPath + NewFullPath + foldersyncpath.Substring(oldLocalPath.Length);
                                                }
                                                value[1] = foldersyncpath;
                                                FileUtilities.FenrodorSyncedFolderList.Add(newkey, value);
                                            }
                                        }
                                    }
                                    // Persists the rebuilt dictionary before sync restarts.
                                    FileUtilities.saveFenroDorSyncFolderList();
                                    MainFrameControl.ResetSyncMenuProcess();
                                    //Re-Render the sync process
                                    try
                                    {
                                        // Deletes the config "folders" directory and everything in
                                        // it; a failure is logged and sync still restarts.
                                        if (Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\" + "folders"))
                                        {
                                            System.IO.Directory.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\" + "folders", true);
                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        Helper.WriteToLogFile("StartRenameProcess Change in FENRODORSYNC_CONFIG_FOLDER_PATH" + Ex.Message);
                                    }


                                    MainFrameControl.StartSync();
                                    MainFrame.mBroadcastTimer.Start();

                                    // Removing the id from the rename list ends the handling of
                                    // this folder.
                                    FileUtilities.FenrodorRenameFolderList.Remove(folderID);

                                }
                                else
                                {
                                    // If StopSync returned false nothing is renamed; sync and the
                                    // timer are restarted and the id is dropped from the rename
                                    // list.
                                    MainFrameControl.StartSync();
                                    MainFrame.mBroadcastTimer.Start();
                                    FileUtilities.FenrodorRenameFolderList.Remove(folderID);
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            // Puts the folder-list file back if the failure struck while it was
                            // moved aside.
                            if (File.Exists(fenroDorConfigPath_TempRename))
                            {
                                File.Move(fenroDorConfigPath_TempRename, fenroDorConfigPath);
                            }
                            Helper.WriteToLogFile("StartRenameProcess Actual Stopsync/StartSync If loop Failed " + Ex.Message);
                            // Restarts sync on the dispatcher even after a failure, so an error in
                            // the middle of a rename does not leave sync stopped.
                            MainFrameControl.Dispatcher.Invoke((Action)(() =>
                            {
                                try
                                {
                                    MainFrameControl.StartSync();
                                    MainFrame.mBroadcastTimer.Start();
                                    FileUtilities.FenrodorRenameFolderList.Remove(folderID);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("RenameSyncRootFolderHandler.cs  OnDocumentInfoResponse Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                                }
                            }));
                        }
                    }

                    // Runs whether or not a rename took place, once the response has been used.
                    soldaFen.nullifySoldaFenDataObject(soldaFen);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("RenameSyncRootFolderHandler.cs  OnDocumentInfoResponse Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }
            }), DispatcherPriority.Background);//In order to network call first
        }
    }
}
