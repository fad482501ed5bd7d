/*
 * Moves the local sync folder to a folder the user picks, then repoints everything that stores the
 * old path. StartChangeSyncConfigurePath stops sync and the broadcast timer and parks the
 * folder-list file under a temporary name. FileCopyOrMove then moves the tree: a Directory.Move on
 * the same drive, otherwise a copy with a progress window followed by deleting the source. On
 * success the old path is replaced in the database, the list file, the in-memory list and the
 * summary file, then settings are saved and the application shuts down and starts again. On
 * failure, ResetIfMoveFailed restores the list file and restarts sync. UI work goes through
 * MainFrameControl.Dispatcher.Invoke, which blocks until the UI thread has run it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SeldaTra;
using DorteVan.WPFWindow;
using System.IO;
using System.Windows.Threading;

namespace DorteVan.HelperClasses
{
    class ChangeSyncConfigurePath
    {
        /// <summary>
        /// Starts as the folder the user picked. Once StartChangeSyncConfigurePath runs, it has the
        /// sync subfolder appended, and FileCopyOrMove uses it as the destination root.
        /// </summary>
        string NewconfigurePath = string.Empty;
        /// <summary>
        /// Snapshot of the current sync folder, taken at construction. It is the source root for
        /// the move and the text replaced in every stored path.
        /// </summary>
        string OLDconfigurePath = string.Empty;
        string fenroDorConfigPath = string.Empty;
        /// <summary>
        /// Both paths are set only inside StartChangeSyncConfigurePath. If ResetIfMoveFailed runs
        /// before that, File.Exists on the empty temp path is false and nothing is restored.
        /// </summary>
        string fenroDorConfigPath_TempRename = string.Empty;
        MainFrame MainFrameControl;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();


        public ChangeSyncConfigurePath(string NewconfigurePath, MainFrame MainFrameControl)
        {
            this.NewconfigurePath = NewconfigurePath;
            this.OLDconfigurePath = Constants.FENRODORSYNCFOLDERPATH;
            this.MainFrameControl = MainFrameControl;
        }

        public void StartChangeSyncConfigurePath()
        {
            Boolean isSyncStop;
            try
            {
                // The result of StopSync decides the whole flow: when it is false, nothing is
                // moved, the failure message is shown and sync is started again.
                isSyncStop = MainFrameControl.StopSync(false, false, false);
                Constants.IsInSyncMoveFolderProcess = true;
                // Invoke waits until the timer is stopped on the UI thread, so no broadcast ticks
                // fire while files are moving.
                MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            MainFrame.mBroadcastTimer.Stop();
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("ChangeSyncConfigurePath  StartChangeSyncConfigurePath Ex_1::" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }), new object[] { });
                
                if (isSyncStop)
                {
                    
                    // Keeps the folder the user picked, for USERFOLDERPATH. The working path gains
                    // the sync subfolder, e.g. "D:\Data" becomes "D:\Data\FenroDorSync\".
                    string tempNewconfigurePath = NewconfigurePath;

                    NewconfigurePath += "\\FenroDorSync\\";

                    fenroDorConfigPath = Helper.GetFenroDorSyncFolderListFile();
                    fenroDorConfigPath_TempRename = System.IO.Path.Combine(Constants.FENRODOR_APPDATA_PATH, "FenroDor for Windows\\FenroDorSyncFolderDictionary_temp.xml");
                    // The folder-list file stays under the temp name for the whole move. It is
                    // renamed back below on success, or by ResetIfMoveFailed when the move fails.
                    System.IO.File.Move(fenroDorConfigPath, fenroDorConfigPath_TempRename);

                    // On a false result, FileCopyOrMove has already shown its message and called
                    // ResetIfMoveFailed, so nothing more is done here.
                    if (FileCopyOrMove())
                    {
                        Constants.FENRODORSYNCFOLDERPATH = NewconfigurePath;
                        Constants.USERFOLDERPATH = tempNewconfigurePath;
                        System.IO.File.Move(fenroDorConfigPath_TempRename, fenroDorConfigPath);
                        // Each path is replaced in two forms, trimmed and untrimmed. With old
                        // "C:\A\FenroDorSync\" and new "D:\Data\FenroDorSync\", the trimmed pass
                        // turns "C:\A\FenroDorSync" into "D:\Data\FenroDorSync", which also covers
                        // entries that carry a trailing backslash.
                        DatabaseManager.ChangeConfigPathProcessForDB(OLDconfigurePath.TrimEnd('\\'), OLDconfigurePath.TrimEnd('\\'), NewconfigurePath.TrimEnd('\\'));
                        DatabaseManager.ChangeConfigPathProcessForDB(OLDconfigurePath, OLDconfigurePath, NewconfigurePath);
                        if (File.Exists(fenroDorConfigPath))
                        {
                            // Text replacement over the whole list file, trimmed form first, so
                            // both slash styles end up pointing at the new folder.
                            File.WriteAllText(fenroDorConfigPath, File.ReadAllText(fenroDorConfigPath).Replace(OLDconfigurePath.TrimEnd('\\'), NewconfigurePath.TrimEnd('\\')));
                            File.WriteAllText(fenroDorConfigPath, File.ReadAllText(fenroDorConfigPath).Replace(OLDconfigurePath, NewconfigurePath));
                        }

                        if (FileUtilities.FenrodorSyncedFolderList != null && FileUtilities.FenrodorSyncedFolderList.Count > 0)
                        {
                            // The keys are copied first so that assigning entries inside the loop
                            // does not change a collection that is being enumerated.
                            string[] keyList = FileUtilities.FenrodorSyncedFolderList.Keys.ToArray();
                            foreach (string key in keyList)
                            {
                                ArrayList tempAL = FileUtilities.FenrodorSyncedFolderList[key];
                                // Slot 1 of each entry's ArrayList holds a folder path under the
                                // sync root. Only that slot is rewritten, with the untrimmed form
                                // replaced before the trimmed form.
                                string dirPath = tempAL[1].ToString();
                                dirPath = dirPath.Replace(OLDconfigurePath, NewconfigurePath);
                                dirPath = dirPath.Replace(OLDconfigurePath.TrimEnd('\\'), NewconfigurePath.TrimEnd('\\'));
                                tempAL[1] = dirPath;
                                FileUtilities.FenrodorSyncedFolderList[key] = tempAL;
                            }
                            FileUtilities.saveFenroDorSyncFolderList();
                            MainFrameControl.ResetSyncMenuProcess();                            
                        }
                        // The summary file stores the same paths and is rewritten with the same
                        // two-pass replacement.
                        string summary = Helper.GetMangoSyncSummaryPath(false);
                        if (File.Exists(summary))
                        {
                            File.WriteAllText(summary, File.ReadAllText(summary).Replace(OLDconfigurePath.TrimEnd('\\'), NewconfigurePath.TrimEnd('\\')));
                            File.WriteAllText(summary, File.ReadAllText(summary).Replace(OLDconfigurePath, NewconfigurePath));
                        }
                        // Deletes the sync client's config file and its folders directory under
                        // the config folder, so stale records of the old location are not reused.
                        if (File.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg")) { File.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg"); }
                        if (Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders")) { Directory.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders", true); }
                        Constants.FENRODORSYNCFOLDERPATH = NewconfigurePath;
                        Constants.USERFOLDERPATH = tempNewconfigurePath;
                        // Persists the picked folder, without the sync subfolder, as the download
                        // folder in the saved user config.
                        DocUserConfig.document.syncDonwloadFolder = Constants.USERFOLDERPATH;
                        DocUserConfig.SaveUserDocumentConfig();

                        bool IsExitDone = false;
                        MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                        {
                            try
                            {
                                // The restart below runs only if SaveRuntimeData returns true.
                                // Otherwise the app keeps running with the new paths and sync
                                // still stopped.
                                IsExitDone = MainFrameControl.mainApplicationWindowObject.SaveRuntimeData();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("ChangeSyncConfigurePath  StartChangeSyncConfigurePath Ex_2::" + ex.Message, LoggingLevel.Error, null, false);
                            }
                        }), new object[] { });
                        if (IsExitDone)
                        {
                            // The restart runs on a new STA thread. It asks the UI thread to shut
                            // down, waits 3 seconds, then starts the executable found by swapping
                            // the launcher's file name in STR_LAUNCH_APPLICATION_PATH.
                            ThreadStart ts =new ThreadStart(() =>
                                {
                                    MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                                        {
                                            try
                                            {
                                                Application.Current.Shutdown();
                                            }
                                            catch (Exception ex)
                                            {
                                                Helper.WriteToLogFile("ChangeSyncConfigurePath  StartChangeSyncConfigurePath Ex_3::" + ex.Message, LoggingLevel.Error, null, false);
                                            }
                                        }), new object[] { });
                                    
                                    Thread.Sleep(3000);

                                    string appPath = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "Office Chat.exe");
                                    Helper.WriteToLogFile("Inside StartChangeSyncConfigurePath ::  " + appPath, LoggingLevel.Error, null, false);
                                    Helper.StartProcess(appPath, string.Empty);

                                });

                            Thread chnageSyncThread = new Thread(ts);
                            chnageSyncThread.SetApartmentState(ApartmentState.STA);
                            chnageSyncThread.Start();
                        }                      
                    }

                   
                }
                else
                {
                    // Reached when StopSync failed: nothing has been moved or renamed, so only the
                    // message and the restart of sync are needed.
                    ShowMoveFailedMessage();
                    MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            MainFrameControl.StartSync();
                            MainFrame.mBroadcastTimer.Start();
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("ChangeSyncConfigurePath  StartChangeSyncConfigurePath Ex_4::" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }), new object[] { });
                }
            }
            catch (Exception ex)
            {
                // Also catches errors thrown after a successful copy. ResetIfMoveFailed only
                // renames the list file back if it is still under the temp name.
                ShowMoveFailedMessage();
                Helper.WriteToLogFile("StartChangeSyncConfigurePath " + ex.Message, LoggingLevel.Error, null, true);
                ResetIfMoveFailed();
            }
        }

        /// <summary>
        /// Undoes the setup for a failed move. It gives the folder-list file its real name back if
        /// it is still parked, then restarts sync and the broadcast timer on the UI thread.
        /// </summary>
        public void ResetIfMoveFailed()
        {
            if (File.Exists(this.fenroDorConfigPath_TempRename))
            {
                System.IO.File.Move(fenroDorConfigPath_TempRename, fenroDorConfigPath);
            }

            MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    MainFrameControl.StartSync();
                    MainFrame.mBroadcastTimer.Start();
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ChangeSyncConfigurePath  ResetIfMoveFailed Ex_::" + ex.Message, LoggingLevel.Error, null, false);
                }
            }), new object[] { });
        }

        public void ShowMoveFailedMessage()
        {
            // The message is shown only while the preferences window is open, with that window as
            // its owner; otherwise the failure is silent apart from the logs.
            MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
            {
                if (UC_HeaderTabs.preferenceWindow != null)
                {
                    try
                    {
                        ConnectorHelper.ShowMessage("Some files can't be moved at this moment. Please select a new location or close some open files/folders and try again later.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Exclamation", UC_HeaderTabs.preferenceWindow);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChangeSyncConfigurePath  ShowMoveFailedMessage Ex_::" + ex.Message, LoggingLevel.Error, null, false);
                    }
                }
            }), new object[] { });
        }

        public bool FileCopyOrMove()
        {
            SyncMovePogress syncpogress = null;
            try
            {
                // Compares drive roots, for example "C:\" against "D:\". Only on the same volume
                // can Directory.Move rename the folder in one step.
                if (Path.GetPathRoot(OLDconfigurePath) == Path.GetPathRoot(NewconfigurePath))//both in same drive
                {
                    try
                    {
                        // Directory.Move also throws when the destination folder already exists,
                        // which leads to the message, the reset and a false result.
                        Directory.Move(OLDconfigurePath, NewconfigurePath);
                        return true;
                    }
                    catch (Exception moveError)
                    {
                        Helper.WriteToLogFile(" Directory.Move -  StartChangeSyncConfigurePath" + OLDconfigurePath + "--" + moveError.Message, LoggingLevel.Error, null, true);
                        MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                        {
                            if (UC_HeaderTabs.preferenceWindow != null)
                            {
                                try
                                {
                                    ConnectorHelper.ShowMessage("Some files can't be moved at this moment. Please select a new location or close some open files/folders and try again later.", "Error moving FenroDorSync folder", "OK", "Exclamation", UC_HeaderTabs.preferenceWindow);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("ChangeSyncConfigurePath  FileCopyOrMove Ex_1::" + ex.Message, LoggingLevel.Error, null, false);
                                }
                            }
                        }), new object[] { });
                        ResetIfMoveFailed();
                        return false;
                    }
                }

                MainFrame.UpdateDelegate SetTextGlblSynDelegate = null;
                MainFrame.UpdateDelegate syncFilesFolderDelegate = null;

                // Cross-drive path: the folder tree is recreated first so that every File.Copy has
                // its target folder. "C:\A\FenroDorSync\x" becomes "D:\Data\FenroDorSync\x" by
                // replacing the old root text.
                Directory.CreateDirectory(NewconfigurePath);
                foreach (string dirPath in Directory.GetDirectories(OLDconfigurePath, "*", SearchOption.AllDirectories))
                    Directory.CreateDirectory(dirPath.Replace(OLDconfigurePath, NewconfigurePath));
                int count = 0;

                // The progress window is built on the UI thread, with its maximum set from its own
                // listing of the source files.
                MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                {
                    try
                    {
                        string[] Dirfiles = Directory.GetFiles(OLDconfigurePath, "*.*", SearchOption.AllDirectories);
                        int countTemp = 0;
                        if (Dirfiles != null)
                        {
                            countTemp = Dirfiles.Length;
                        }

                        syncpogress = new SyncMovePogress(countTemp);
                        syncpogress.Topmost = true;
                        syncpogress.Activate();
                        syncpogress.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        syncpogress.Owner = UC_HeaderTabs.preferenceWindow;
                        syncpogress.Show();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChangeSyncConfigurePath  FileCopyOrMove Ex_2::" + ex.Message, LoggingLevel.Error, null, false);
                    }
                }), new object[] { });

                // The counter is captured by the delegate and updated on the UI thread before each
                // copy. The bar is set to the value before the increment, so the first file shows
                // 0, and after N files the count is N.
                SetTextGlblSynDelegate = delegate()
                {
                    try
                    {
                        if (syncpogress != null)
                        {
                            syncpogress.SetText(count.ToString(), false);
                            syncpogress.prgBarStatus1.Value = count++;
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChangeSyncConfigurePath  FileCopyOrMove Ex_3::" + ex.Message, LoggingLevel.Error, null, false);
                    }
                };

                foreach (string newPath in Directory.GetFiles(OLDconfigurePath, "*.*", SearchOption.AllDirectories))
                {
                    MainFrameControl.Dispatcher.Invoke(SetTextGlblSynDelegate, new object[] { });

                    // The last argument true overwrites existing files. A failing copy jumps to
                    // the outer catch with the source tree still in place.
                    System.IO.File.Copy(newPath, newPath.Replace(OLDconfigurePath, NewconfigurePath), true);
                }
                try
                {
                    MainFrameControl.Dispatcher.Invoke(syncFilesFolderDelegate = delegate()
                    {
                        if (syncpogress != null)
                        {
                            try
                            {
                                syncpogress.SetText(count.ToString(), true);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("ChangeSyncConfigurePath  FileCopyOrMove Ex_4::" + ex.Message, LoggingLevel.Error, null, false);
                            }
                        }
                    }, new object[] { });
                    // A failure to delete the source does not count as a failed move: the user is
                    // told to clean up by hand and the method still returns true.
                    Directory.Delete(OLDconfigurePath, true);// deleting non empty folders
                }
                catch (Exception ex1)
                {
                    Helper.WriteToLogFile(" Directory.Delete -  StartChangeSyncConfigurePath" + OLDconfigurePath + "--" + ex1.Message, LoggingLevel.Error, null, true);
                    MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            if (UC_HeaderTabs.preferenceWindow != null)
                            {
                                string tempmessage = string.Format("All files were moved to your destination folder. However, we were unable to cleanup a few folders from your source folder ( {0} ). You would have to close all open files and folders and delete them using the file explorer.", OLDconfigurePath);
                                ConnectorHelper.ShowMessage(tempmessage, "Move Successful. Cleanup error!", "OK", "Exclamation", UC_HeaderTabs.preferenceWindow);
                            }
                        }
                        catch (Exception ex)
                        {
                        
                            Helper.WriteToLogFile("ChangeSyncConfigurePath  FileCopyOrMove Ex_5::" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }), new object[] { });
                }

                MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                {
                    try
                    {
                        if (syncpogress != null)
                        {
                            // The progress window is closed after both a clean delete and a failed
                            // one.
                            syncpogress.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChangeSyncConfigurePath  FileCopyOrMove Ex_6::" + ex.Message, LoggingLevel.Error, null, false);
                    }
                }), new object[] { });
                return true;
            }
            catch (Exception ex)
            {
                // For any copy or setup error, the catch closes the progress window, shows the
                // failure message, logs the error, then resets and returns false.
                MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                {
                    try
                    {
                        if (syncpogress != null)
                        {
                            syncpogress.Close();
                        }
                    }
                    catch (Exception ex1)
                    {
                        Helper.WriteToLogFile("ChangeSyncConfigurePath  FileCopyOrMove Ex_7::" + ex1.Message, LoggingLevel.Error, null, false);
                    }
                }), new object[] { });
                ShowMoveFailedMessage();
                Helper.WriteToLogFile("StartChangeSyncConfigurePath FileCopyOrMove " + ex.Message, LoggingLevel.Error, null, true);
            }
            ResetIfMoveFailed();
            return false;
        }

    }
}
