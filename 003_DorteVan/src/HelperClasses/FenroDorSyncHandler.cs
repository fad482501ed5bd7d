/*
 * Receives status messages from the external sync process, queues them, and turns each one into UI
 * progress, activity-table rows, user-facing error text and Windows shell refreshes.
 * AddListRequest cuts off everything up to the first '=', escapes the payload and queues it. A
 * single BackgroundWorker drains the queue, parses each entry into a FileSyncProgress and hands it
 * to ProcessSync_Request, which branches on the fenrodorsync field. Start and end messages rebuild
 * or summarise the per-sync dataTable, while item messages go through getFileStatusKind and
 * Syncing, which record rows with UpdateCurrentDatatable and copy them into the shared
 * Constants.FENRODORSYNC_ACTIVITY table. UI work is posted to the MainFrame dispatcher, and
 * settings flow the other way as "mfwtosync=" commands sent through SocketEngine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using JSON;
using SeldaTra;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// One handler is built per MainFrame. It keeps per-instance state for the sync run in progress
    /// (dataTable, Remote, previousTime, currentFolder) next to static state shared by every
    /// instance: the pending folder-delete list, the deleting flag and the last shell refresh time.
    /// AddListRequest is the entry point for incoming messages, and SendFenroDorSync_CFG_File and
    /// SentToSocket send outgoing commands.
    /// </summary>
    public class FenroDorSyncHandler
    {
        /// <summary>
        /// Members carry the Windows shell SHCNE event identifiers that SHChangeNotify expects.
        /// UpdateShell only sends SHCNE_UPDATEITEM, which asks the shell to refresh a single item.
        /// </summary>
        private enum HChangeNotifyEventID
        {
            SHCNE_ALLEVENTS = 0x7FFFFFFF,
            SHCNE_ASSOCCHANGED = 0x08000000,
            SHCNE_ATTRIBUTES = 0x00000800,
            SHCNE_CREATE = 0x00000002,
            SHCNE_DELETE = 0x00000004,
            SHCNE_DRIVEADD = 0x00000100,
            SHCNE_DRIVEADDGUI = 0x00010000,
            SHCNE_DRIVEREMOVED = 0x00000080,
            SHCNE_EXTENDED_EVENT = 0x04000000,
            SHCNE_FREESPACE = 0x00040000,
            SHCNE_MEDIAINSERTED = 0x00000020,
            SHCNE_MEDIAREMOVED = 0x00000040,
            SHCNE_MKDIR = 0x00000008,
            SHCNE_NETSHARE = 0x00000200,
            SHCNE_NETUNSHARE = 0x00000400,
            SHCNE_RENAMEFOLDER = 0x00020000,
            SHCNE_RENAMEITEM = 0x00000001,
            SHCNE_RMDIR = 0x00000010,
            SHCNE_SERVERDISCONNECT = 0x00004000,
            SHCNE_UPDATEDIR = 0x00001000,
            SHCNE_UPDATEIMAGE = 0x00008000,
            SHCNE_UPDATEITEM = 0x00002000
        }

        /// <summary>
        /// Flags for SHChangeNotify. SHCNF_PATHW tells the shell that the item pointers are
        /// null-terminated UTF-16 paths, which matches Marshal.StringToHGlobalUni in UpdateShell.
        /// SHCNF_FLUSHNOWAIT flushes queued notifications without blocking the caller.
        /// </summary>
        public enum HChangeNotifyFlags
        {
            SHCNF_DWORD = 0x0003,
            SHCNF_IDLIST = 0x0000,
            SHCNF_PATHA = 0x0001,
            SHCNF_PATHW = 0x0005,
            SHCNF_PRINTERA = 0x0002,
            SHCNF_PRINTERW = 0x0006,
            SHCNF_FLUSH = 0x1000,
            SHCNF_FLUSHNOWAIT = 0x2000
        }

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The numeric order of these members matters. GetActivity casts a trailing integer
        /// straight to Kind, and ProcessSync_Request turns a Kind into its integer text, so
        /// inserting or reordering members shifts every value after the change.
        /// UpdateCurrentDatatable also stores member names as text in the "activity" column, and
        /// GetRows filters on those names.
        /// </summary>
        public enum Kind
        {
            Invalid,
            Context,
            StartDownload,
            StartUpload,
            EndDownload,
            EndUpload,
            EndSync,
            StartDelete,
            EndDelete,
            EndRename,
            SoftError,
            NormalError,
            FatalError,
            Modified,
            ProgressUpdate,
            Remove,
            Rename,
            New,
            RemoteRemove,
            DeleteLocal,
            AddRootFolder,
            Ignore
        }

        /// <summary>
        /// Static, so every handler shares it. UpdateShell stamps it after each directory refresh.
        /// </summary>
        private static DateTime lastShellRefreshTime = DateTime.Now;

        /// <summary>
        /// Source of the application title and caption strings placed into user messages.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Rows for the sync run in progress. StartSync replaces it with a fresh table, so the
        /// GetRows calls in StopSync see only that run's downloads, deletes and renames.
        /// UpdateCurrentDatatable inserts the newest rows at index 0.
        /// </summary>
        public DataTable dataTable = new DataTable();
        /// <summary>
        /// Static list of pending entries, each a local folder path and a key joined by the ‡
        /// character. DeleteDatabase_LocalFolder adds entries without duplicates, and
        /// DeleteLocalFolder consumes them.
        /// </summary>
        private static List<string> deleteDatabasePath = new List<string>();
        /// <summary>
        /// Escaped JSON payloads waiting for the worker. Enqueue and Dequeue both run under a lock
        /// on this queue, because AddListRequest runs on the caller's thread while the worker
        /// drains the queue on its own thread.
        /// </summary>
        private Queue<string> backgroundQueue;
        /// <summary>
        /// A single worker. RunWorkerAsync is called for every request, but while the worker is
        /// busy the call throws and RunBackgroundWorker swallows the exception; the running loop
        /// then picks up the new entry.
        /// </summary>
        private BackgroundWorker backroundWorker;
        /// <summary>
        /// Owner window. Every UI change goes through its Dispatcher, and its state (pause, timers,
        /// folder lists) decides whether and how messages are processed.
        /// </summary>
        MainFrame mainframe;

        /// <summary>
        /// Set to true by a RemoteRemove event and to false by a Remove event in Syncing. GetRows
        /// reads it and returns no EndDelete rows after a remote removal.
        /// </summary>
        bool Remote;
        /// <summary>
        /// Left at default(DateTime), year 1, to mark that no progress update has arrived in this
        /// run yet. UpdateProgressbar stores the time of the first update here, and StopSync resets
        /// the field.
        /// </summary>
        DateTime previousTime;
        /// <summary>
        /// Folder id of the last accepted StartSync. ProcessSync_Request compares error messages
        /// against it so that it can end the sync of a folder listed in disbaleFolderList.
        /// </summary>
        string currentFolder = string.Empty;
        /// <summary>
        /// Static guard shared with DeleteLocalFolder. While a pass is running,
        /// DeleteDatabase_LocalFolder only adds to the list and leaves the entry to the running
        /// pass.
        /// </summary>
        private static bool deleting = false;

        /// <summary>
        /// Only wires the worker's DoWork handler. Nothing runs until the first AddListRequest
        /// calls RunBackgroundWorker.
        /// </summary>
        public FenroDorSyncHandler(MainFrame mainframe)
        {
            this.mainframe = mainframe;
            backgroundQueue = new Queue<string>();
            backroundWorker = new BackgroundWorker();
            backroundWorker.DoWork += backroundWorker_DoWork;
        }

        public void AddListRequest(String data)
        {
            try
            {
                // Takes a raw message such as "key=payload" and keeps what follows the first '='.
                // For "x=abc" the index is 2 and "abc" is kept. With no '=' present, IndexOf gives
                // -1, the start index becomes 0 and the whole string is kept.
                int jsonTypeEndIndex = data.IndexOf('=') + 1;
                string message = data.Substring(jsonTypeEndIndex,
                                                data.Length - jsonTypeEndIndex);

                // Keep-alive messages starting with "ackping" are dropped without starting the
                // worker.
                if (message == null || message.StartsWith("ackping") == false)
                {
                    // Empty and single-NUL payloads are not queued, but the worker is still
                    // started below.
                    if (message != string.Empty && message != "\0")
                    {
                        lock (backgroundQueue)
                        {
                            try
                            {
                                // SecurityElement.Escape replaces XML special characters with
                                // entities. The worker reverses this with WebUtility.HtmlDecode
                                // before parsing the JSON, so the escape and the decode must stay
                                // paired.
                                backgroundQueue.Enqueue(SecurityElement.Escape(message));
                            }
                            catch (Exception)
                            {
                                Helper.WriteToLogFile("FenroDorSyncHandler.AddListRequest():-Lock ", LoggingLevel.ERROR);
                            }
                        }
                    }

                    // Called for every accepted message. If the worker is already running, the
                    // call fails silently and the running loop handles the new entry.
                    RunBackgroundWorker();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler.AddListRequest():- " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Drains the queue one entry at a time: it decodes the entities, parses the JSON into
        /// FileSyncProgress and processes the entry synchronously. Once the queue is empty, it
        /// sleeps 2000 ms and loops again only if something arrived meanwhile, so one worker run
        /// can handle a burst of messages. An exception from parsing or processing ends the whole
        /// run and is only logged; the remaining entries wait for the next RunBackgroundWorker.
        /// </summary>
        private void backroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                do
                {
                    // Count is read outside the lock; only Dequeue itself is guarded.
                    while (backgroundQueue.Count > 0)
                    {
                        string data = string.Empty;
                        lock (backgroundQueue)
                        {
                            try
                            {
                                // A failed Dequeue is logged and leaves data as the empty string,
                                // which still goes through the decoder and the parser below.
                                data = backgroundQueue.Dequeue();
                            }
                            catch (Exception)
                            {
                                Helper.WriteToLogFile("FenroDorSyncHandler.backroundWorker_DoWork():-Lock ", LoggingLevel.ERROR, null, false);
                            }
                        }

                        data = WebUtility.HtmlDecode(data);

                        // Decoding happens before parsing, so characters escaped on enqueue reach
                        // the JSON reader in their original form.
                        FileSyncProgress SyncProgress = JSONReader.ConvertJSONToObject<FileSyncProgress>(data);
                        // Runs on the worker thread. Any UI work inside is posted to the MainFrame
                        // dispatcher, so the worker does not block on the UI.
                        ProcessSync_Request(SyncProgress);
                    }

                    // This pause also decides how long a late message can sit in the queue before
                    // the loop notices it.
                    Thread.Sleep(2000);
                }
                while (backgroundQueue.Count > 0);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler.backroundWorker_DoWork():- " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Reads the activity from the last '/'-separated segment of a message. String.Split always
        /// returns at least one element, so the guard always passes, and a message without '/' is
        /// converted whole. For "Docs/a.txt/4" the segment "4" gives Kind.EndDownload. A
        /// non-numeric segment makes Convert.ToInt32 throw, and this method does not catch it.
        /// </summary>
        private Kind GetActivity(string message)
        {
            Kind progressKind = Kind.Context;

            String[] messageParams = message.Split('/');
            if (messageParams.Count() > 0)
            {
                progressKind = (Kind)System.Convert.ToInt32(messageParams[messageParams.Count() - 1]);
            }
            return progressKind;
        }

        /// <summary>
        /// Returns the rows whose "activity" column equals the given text, or null. For "EndDelete"
        /// while Remote is true (the last remove event was remote), it returns null at once, so
        /// deletes on the server are left out of the end-of-sync notification.
        /// </summary>
        private DataRow[] GetRows(DataTable dataTable, string activity)
        {
            try
            {
                DataRow[] dataRows = null;

                if (activity == "EndDelete" && Remote)
                {
                    return dataRows;
                }

                // Rows are selected by their "activity" column; a table without that column
                // gives null.
                if (dataTable.Columns.Contains("activity"))
                {
                    // The value is placed inside single quotes in the DataTable filter expression.
                    // The callers pass Kind member names, which contain no quotes.
                    dataRows = dataTable.Select("activity='" + activity + "'");
                }
                return dataRows;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. GetRows():- " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
            // Reached only after an exception from Select, which is logged. Callers then get null,
            // the same result as for a table without the column.
            return null;
        }

        /// <summary>
        /// Any exception is swallowed, including the one RunWorkerAsync throws while the worker is
        /// still busy, so callers can invoke this freely.
        /// </summary>
        public void RunBackgroundWorker()
        {
            try
            {
                backroundWorker.RunWorkerAsync();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a string column with the given default only when no column of that name exists, so
        /// repeated calls on the same table do nothing more. The type is always String, so ticks
        /// and booleans stored later are kept as text.
        /// </summary>
        public void AddColumnsToDT(string clmName, DataTable pdtDatatable, String defaultvalue = "")
        {
            if (!pdtDatatable.Columns.Contains(clmName))
            {
                DataColumn objDataColumn = new DataColumn(clmName);
                objDataColumn.DataType = typeof(System.String);
                objDataColumn.DefaultValue = defaultvalue;
                pdtDatatable.Columns.Add(objDataColumn);
            }
        }

        #region GetNameFromSyncedFolderList

        /// <summary>
        /// Returns the synced folder path whose entry
        /// holds the given folder id
        /// </summary>
        private string GetNameFromSyncedFolderList(string folderID)
        {
            // FenrodorSyncedFolderList maps a folder path key to an ArrayList whose element 0 is
            // the folder id. The first entry whose id matches wins, and its key is found again by
            // reference equality on the ArrayList. An unknown or null id gives null, which several
            // callers use to reject a message.
            foreach (ArrayList al in FileUtilities.FenrodorSyncedFolderList.Values)
            {
                if (al[0].ToString() == folderID)
                    return FileUtilities.FenrodorSyncedFolderList.FirstOrDefault(x => x.Value == al).Key;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Estimates the remaining time. It scales the elapsed time by element 0 divided by element
        /// 1 of the array, then subtracts the elapsed time. For 10,000 ms elapsed with values 100
        /// and 25, the projected total is 40,000 ms, so 30,000 ms remain. When element 1 is larger
        /// than element 0, the result is a negative span.
        /// </summary>
        public TimeSpan CalculateTotalFileUploadTime(ulong[] llngarrProgressdata_total, DateTime m_operationStart_toal)
        {
            TimeSpan time;
            try
            {
                // Elapsed time is measured in local time against the given start.
                TimeSpan timeElapsed = DateTime.Now.Subtract(m_operationStart_toal);
                double doubleTotaltime = (Convert.ToDouble(timeElapsed.TotalMilliseconds * llngarrProgressdata_total[0]) / (llngarrProgressdata_total[1]));
                decimal decimalremainingSeconds = Convert.ToDecimal(Convert.ToDouble(doubleTotaltime - timeElapsed.TotalMilliseconds));
                // Results beyond about ±922,337,203,685,477 ms would not fit in a TimeSpan, whose
                // range is bounded by Int64 ticks. Both large positive and large negative results
                // are replaced by the same fixed positive near-maximum span instead of throwing.
                if (decimalremainingSeconds > 922337203685477 || decimalremainingSeconds < -922337203685477)
                {
                    time = TimeSpan.FromMilliseconds(922337203685476);
                }
                else
                {
                    time = TimeSpan.FromMilliseconds(Convert.ToDouble(decimalremainingSeconds));
                }

            }
            catch (Exception)
            {
                // This fallback also covers an element 1 of zero: the division yields infinity or
                // NaN, and Convert.ToDecimal then throws OverflowException, which lands here. An
                // array with fewer than two elements ends here too.
                time = TimeSpan.FromMilliseconds(922337203685476);
            }
            return time;
        }

        /// <summary>
        /// Maps the failed instruction number and the error code to the message shown to the user
        /// in the activity list. The instruction selects the case, and the code selects the wording
        /// within it. isDirectory only matters for bad-request errors on new items and renames, and
        /// path appears only in some delete failures. Any instruction not listed gets the generic
        /// text.
        /// </summary>
        private string GetErrorString(int errorInstruction, bool isDirectory, int errorCode = 0, string path = "", string errorMsg="")
        {
            // The cast accepts any integer; a value with no matching member reaches the default
            // case.
            csync_instructions_e instruction = (csync_instructions_e)errorInstruction;
            string errorValue = string.Empty;

            switch (instruction)
            {
                case csync_instructions_e.CSYNC_INSTRUCTION_CONFLICT:
                    errorValue = "Sync was unable to save your changes to the cloud as the file was recently updated by another user. Your changes have been saved to a local conflict file at the same folder location. You will need to redo your changes on the updated file and save again.";
                    break;
                // Forbidden and 4039 put the item path into the text. 4035 gets a short message,
                // and the fallback names the application title from the resource bundle instead.
                case csync_instructions_e.CSYNC_INSTRUCTION_REMOVE:
                    if (errorCode == intConstants.intHttp_Return_Code_ForbiddenError)
                    {
                        errorValue = string.Format("Delete from {0} cloud failed. You may not have sufficient permissions to perform this action. The item will be re-downloaded by Sync. If you wish to stop syncing this item, please use the Add/Remove folders from the Sync Preferences to remove the folder containing this item.", path);
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_4039)
                    {
                        errorValue = string.Format("Delete from cloud failed.\n {0} \nYou may not have sufficient permissions to perform this action. The item will be re-downloaded by Sync. If you wish to stop syncing this item, please use the Add/Remove folders from the Sync Preferences to remove the folder containing this item.", path);
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_4035)
                    {
                        errorValue = "Tried to delete a non-deletable folder";
                    }
                    else
                    {
                        errorValue = string.Format("Delete from {0} cloud failed. You may not have sufficient permissions to perform this action. The item will be re-downloaded by Sync. If you wish to stop syncing this item, please use the Add/Remove folders from the Sync Preferences to remove the folder containing this item.", resBundle.GetString("CommonResourceBundle", "appTitle"));
                    }
                    break;
                case csync_instructions_e.CSYNC_INSTRUCTION_ERROR:
                    // Computed first so the fallback can use the status-code wording.
                    // GetcsyncErrorToString returns an empty string for codes it has no text for,
                    // and the generic message is used then.
                    string strCSYNC_INSTRUCTION_ERROR_ToString = GetcsyncErrorToString(errorCode);
                    if (errorCode == intConstants.intCSYNC_STATUS_ERROR_1051)
                        errorValue = "The Folder/File has been deleted on Server !!. There was an error in syncing this item.";
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_40323)
                        errorValue = "The folder has been blocked from syncing as the number of files in this folder exceeded maximum sync limit.\n\n1. Please contact your domain admin to move some files in different folder.\n2. After first step is done, please contact FenroDor customer support to unblock the folder.";
                    else
                        errorValue = (strCSYNC_INSTRUCTION_ERROR_ToString != string.Empty) ? strCSYNC_INSTRUCTION_ERROR_ToString : "There was an error in syncing this item.";
                    break;
                case csync_instructions_e.CSYNC_INSTRUCTION_EVAL:
                    errorValue = "There was an error in syncing this item.";
                    break;
                case csync_instructions_e.CSYNC_INSTRUCTION_EVAL_RENAME:
                    errorValue = "Rename failed. You may not have sufficient permissions to rename this item in the cloud.";
                    break;
                case csync_instructions_e.CSYNC_INSTRUCTION_IGNORE:
                    errorValue = "Sync is unable to process this file. The file has been ignored.";
                    break;
                // The checks run in order. An HTTP bad-request code is matched before the status
                // codes, and the errorMsg text test is reached only when no code matched.
                case csync_instructions_e.CSYNC_INSTRUCTION_NEW:
                    if (errorCode == intConstants.intHttp_Return_Code_BadRequest)
                    {
                        if (isDirectory)
                        {
                            errorValue = "Invalid folder name. Please ensure the folder name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                        }
                        else
                        {
                            errorValue = "Invalid file name/extension. Certain file types are not allowed to be uploaded by your domain admin. Also please ensure the name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                        }
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_4001)
                    {
                        errorValue = "Invalid folder name. Please ensure the folder name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_4002)
                    {
                        errorValue = "Invalid file name/extension. Certain file types are not allowed to be uploaded by your domain admin. Also please ensure the name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_40020)
                    {
                        errorValue = "Unable to upload file as the size is too big. Maximum allowed file size is 2GB.";
                    }
                    else if (errorCode == intConstants.intHttp_Return_Code_ForbiddenError)
                    {
                        errorValue = "Sync was unable to upload/download this item at this time and will try again. Make sure you have sufficient permissions to perform this action in the cloud. You can also use the \"Retry Sync for pending files\" button above to force a retry.";
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_4037)
                    {
                        errorValue = "Sync was unable to upload this file. Make sure you have sufficient permissions to upload at this location in the cloud. You can also use the \"Retry failed items\" option in the menu above to force a retry.";
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_4034)
                    {
                        errorValue = "Sync was unable to upload this folder. Make sure you have sufficient permissions to upload at this location in the cloud. You can also use the \"Retry failed items\" option in the menu above to force a retry.";
                    }
                    else if (errorCode == intConstants.intHttp_Return_Code_Conflict)
                    {
                        errorValue = "File with same name exists";
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_4093)
                    {
                        errorValue = "File with same name exists";
                    }
                    else if (errorMsg.Contains("File size larger than the max permitted 700MB"))
                    {
                        errorValue = errorMsg;
                    }
                    else
                    {
                        errorValue = "Sync was unable to upload/download this item at this time and will try again. Make sure you have sufficient permissions to perform this action in the cloud. You can also use the \"Retry Sync for pending files\" button above to force a retry.";
                    }
                    break;
                // Returns directly. Every other case assigns errorValue and falls through to the
                // single return at the end.
                case csync_instructions_e.CSYNC_INSTRUCTION_NONE:
                    return "There was an error in syncing this item.";
                case csync_instructions_e.CSYNC_INSTRUCTION_STAT_ERROR:
                    errorValue = "There was an error in syncing this item.";
                    break;
                // Forbidden and the fallback share one retry message; only 40310 gets the
                // new-version wording.
                case csync_instructions_e.CSYNC_INSTRUCTION_SYNC:
                    if (errorCode == intConstants.intHttp_Return_Code_ForbiddenError)
                    {
                        errorValue = "Update failed due to a sync error and will be tried again. Please ensure you have sufficient permissions to perform this action in the cloud. \"Retry Sync for pending files\" button above can also be used if the retry fails.";
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_40310)
                    {
                        errorValue = "Sync was unable to upload a new version of this file. Make sure you have sufficient permissions to upload at this location in the cloud. You can also use the \"Retry failed items\" option in the menu above to force a retry.";
                    }
                    else
                    {
                        errorValue = "Update failed due to a sync error and will be tried again. Please ensure you have sufficient permissions to perform this action in the cloud. \"Retry Sync for pending files\" button above can also be used if the retry fails.";
                    }
                    break;
                // Bad-request wording differs for folders and files, and both conflict codes share
                // one message.
                case csync_instructions_e.CSYNC_INSTRUCTION_RENAME:
                    if (errorCode == intConstants.intHttp_Return_Code_BadRequest)
                    {
                        if (isDirectory)
                        {
                            errorValue = "Rename/Move Failed due to an invalid folder name. Sync will re-download the original item to your desktop. Please ensure the name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                        }
                        else
                        {
                            errorValue = "Rename/Move Failed due to an invalid file name. Sync will re-download the original item to your desktop. Please ensure the name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                        }
                    }
                    else if (errorCode == intConstants.intHttp_Return_Code_ForbiddenError)
                    {
                        errorValue = "Rename failed. You may not have sufficient permissions to rename this item in the cloud.";
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_4036) 
                    {
                        errorValue = "Rename/Move Failed as you may not have sufficient permissions to move/rename this item in the cloud. Sync will re-download the original item to your desktop.";
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_40321) 
                    {
                        errorValue = "Move file to a folder where the user has insufficient permissions.";
                    }
                    else if (errorCode == intConstants.intHttp_Return_Code_Conflict)
                    {
                        errorValue = "Rename/move to a folder name that already exists but not accessible to the user";
                    }
                    else if (errorCode == intConstants.intCSYNC_STATUS_ERROR_40911) 
                    {
                        errorValue = "Rename/move to a folder name that already exists but not accessible to the user";
                    }
                    else
                    {
                        errorValue = "Rename failed. You may not have sufficient permissions to rename this item in the cloud.";
                    }
                    break;
                default:
                    errorValue = "There was an error in syncing this item.";
                    break;
            }
            return errorValue;
        }

        /// <summary>
        /// Numeric status codes reported by the sync process. GetcsyncErrorToString casts an int to
        /// this enum, so the values must stay as they are.
        /// </summary>
        public enum csync_status_codes_e
        {
            CSYNC_STATUS_OK = 0,
            CSYNC_STATUS_ERROR = 1024,
            CSYNC_STATUS_UNSUCCESSFUL = 1025,
            CSYNC_STATUS_NO_LOCK = 1026,
            CSYNC_STATUS_STATEDB_LOAD_ERROR = 1027,
            CSYNC_STATUS_STATEDB_WRITE_ERROR = 1028,
            CSYNC_STATUS_NO_MODULE = 1029,
            CSYNC_STATUS_TIMESKEW = 1030,
            CSYNC_STATUS_FILESYSTEM_UNKNOWN = 1031,
            CSYNC_STATUS_TREE_ERROR = 1032,
            CSYNC_STATUS_MEMORY_ERROR = 1033,
            CSYNC_STATUS_PARAM_ERROR = 1034,

            CSYNC_STATUS_UPDATE_ERROR = 1035,
            CSYNC_STATUS_RECONCILE_ERROR = 1036,
            CSYNC_STATUS_PROPAGATE_ERROR = 1037,

            CSYNC_STATUS_REMOTE_ACCESS_ERROR = 1038,
            CSYNC_STATUS_REMOTE_CREATE_ERROR = 1039,
            CSYNC_STATUS_REMOTE_STAT_ERROR = 1040,
            CSYNC_STATUS_LOCAL_CREATE_ERROR = 1041,
            CSYNC_STATUS_LOCAL_STAT_ERROR = 1042,

            CSYNC_STATUS_PROXY_ERROR = 1043,
            CSYNC_STATUS_LOOKUP_ERROR = 1044,
            CSYNC_STATUS_SERVER_AUTH_ERROR = 1045,
            CSYNC_STATUS_PROXY_AUTH_ERROR = 1046,
            CSYNC_STATUS_CONNECT_ERROR = 1047,
            CSYNC_STATUS_TIMEOUT = 1048,
            CSYNC_STATUS_HTTP_ERROR = 1049,
            CSYNC_STATUS_PERMISSION_DENIED = 1050,
            CSYNC_STATUS_NOT_FOUND = 1051,
            CSYNC_STATUS_FILE_EXISTS = 1052,
            CSYNC_STATUS_OUT_OF_SPACE = 1053,
            CSYNC_STATUS_QUOTA_EXCEEDED = 1054,
            CSYNC_STATUS_SERVICE_UNAVAILABLE = 1055,
            CSYNC_STATUS_FILE_SIZE_ERROR = 1056,
            CSYNC_STATUS_CONTEXT_LOST = 1057,

            CSYNC_STATUS_MERGE_FILETREE_ERROR = 1058,
            CSYNC_STATUS_CSYNC_STATUS_ERROR = 1059,
            CSYNC_STATUS_OPENDIR_ERROR = 1060,
            CSYNC_STATUS_READDIR_ERROR = 1061,
            CSYNC_STATUS_OPEN_ERROR = 1062,
            CSYNC_STATUS_ABORTED = 1063,
            CSYNC_STATUS_INDIVIDUAL_IS_SYMLINK = 1064,
            CSYNC_STATUS_INDIVIDUAL_IGNORE_LIST = 1065,
            CSYNC_STATUS_INDIVIDUAL_IS_INVALID_CHARS = 1066,
        };

        /// <summary>
        /// Turns a status code into user text. Codes without a case here yield the empty string,
        /// which GetErrorString treats as having no specific text. These include CSYNC_STATUS_OK,
        /// CSYNC_STATUS_ERROR, service unavailable, file size, context lost, the directory and open
        /// errors, the individual-item codes and any number outside the enum.
        /// </summary>
        public string GetcsyncErrorToString(int errcode)
        {
            String strError = string.Empty;

            // The cast never fails; unmatched numbers simply find no case below.
            csync_status_codes_e error = (csync_status_codes_e)errcode;

            switch (error)
            {
                case csync_status_codes_e.CSYNC_STATUS_NO_LOCK:
                    strError = "Sync failed to create a lock file.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_STATEDB_LOAD_ERROR:
                    strError = "Sync failed to load the state db.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_STATEDB_WRITE_ERROR:
                    strError = "Sync failed to write the state db.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_NO_MODULE:
                    strError = "The plugin for sync could not be loaded. Please verify the installation!";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_TIMESKEW:
                    strError = "The system time on this client is different than the system time on the server. Please use a time synchronization service (NTP) on the server and client machines so that the times remain the same.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_FILESYSTEM_UNKNOWN:
                    strError = "Sync could not detect the filesystem type.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_TREE_ERROR:
                    strError = "Sync got an error while processing internal trees.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_MEMORY_ERROR:
                    strError = "Sync failed to reserve memory.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_PARAM_ERROR:
                    strError = "Sync fatal parameter error.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_UPDATE_ERROR:
                    strError = "Sync processing step update failed.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_RECONCILE_ERROR:
                    strError = "Sync processing step reconcile failed.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_PROPAGATE_ERROR:
                    strError = "Sync processing step propagate failed.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_REMOTE_ACCESS_ERROR:
                    strError = "The target directory does not exist. Please check the sync setup.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_REMOTE_CREATE_ERROR:
                    strError = "A remote file can not be written. Please check the remote access.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_REMOTE_STAT_ERROR:
                    strError = "A remote file can not be written. Please check the remote access.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_LOCAL_CREATE_ERROR:
                    strError = "The local filesystem can not be written. Please check permissions.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_LOCAL_STAT_ERROR:
                    strError = "The local filesystem can not be written. Please check permissions.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_PROXY_ERROR:
                    strError = "Sync failed to connect through a proxy.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_PROXY_AUTH_ERROR:
                    strError = "Sync could not authenticate at the proxy.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_LOOKUP_ERROR:
                    strError = "Sync failed to lookup proxy or server.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_SERVER_AUTH_ERROR:
                    strError = "Sync failed to authenticate at the server.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_CONNECT_ERROR:
                    strError = "Sync failed to connect to the network.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_TIMEOUT:
                    strError = "A network connection timeout happend.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_HTTP_ERROR:
                    strError = "A HTTP transmission error happened.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_PERMISSION_DENIED:
                    strError = "Sync failed due to not handled permission denied.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_NOT_FOUND:
                    strError = "Sync failed to access";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_FILE_EXISTS:
                    strError = "Sync tried to create a directory that already exists.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_OUT_OF_SPACE:
                    strError = "Sync: No space available on the server.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_QUOTA_EXCEEDED:
                    strError = "Sync: No space available on the server.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_UNSUCCESSFUL:
                    strError = "Sync unspecified error.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_ABORTED:
                    strError = "Aborted by the user";
                    break;
            }

            return strError;
        }

        /// <summary>
        /// Adds a copy of the given row to the activity table
        /// that stores all sync activities. This table is used
        /// both for the Activity tab and for all errors
        /// </summary>
        private void UpdateActivityDatatable(DataRow dataRow, string path)
        {
            // Nothing is recorded while FENRODORSYNC_ACTIVITY is null. The table is rebuilt only
            // when it exists but has no "name" column.
            try
            {
                if (Constants.FENRODORSYNC_ACTIVITY != null)
                {
                    lock (Constants.FENRODORSYNC_ACTIVITY)
                    {
                        if (Constants.FENRODORSYNC_ACTIVITY == null || Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("name") == false)
                        {
                            Constants.FENRODORSYNC_ACTIVITY = new DataTable();
                            AddColoumTodataTable(Constants.FENRODORSYNC_ACTIVITY);
                        }

                        // After a rebuild these columns already exist. An older table that has
                        // "name" but lacks them gets them with empty defaults.
                        if (!Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("errorCode"))
                            AddColumnsToDT("errorCode", Constants.FENRODORSYNC_ACTIVITY);

                        if (!Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("isDirectory"))
                            AddColumnsToDT("isDirectory", Constants.FENRODORSYNC_ACTIVITY);

                        DataRow row = Constants.FENRODORSYNC_ACTIVITY.NewRow();
                        // ItemArray copies values by position, not by name. The activity table's
                        // columns must therefore be in the same order as the source row's: name,
                        // activity, time, path, errorCode, isDirectory, as laid out by
                        // AddColoumTodataTable.
                        row.ItemArray = dataRow.ItemArray;
                        Constants.FENRODORSYNC_ACTIVITY.Rows.Add(row);

                        // firstSyncFileTime holds ticks as text, taken from the "time" column of
                        // the oldest row. Rows are appended here, so index 0 is the oldest.
                        if (MainFrame.firstSyncFileTime != string.Empty)
                        {
                            DateTime storeTime = new DateTime(Convert.ToInt64(MainFrame.firstSyncFileTime));
                            TimeSpan diffrence = new TimeSpan(DateTime.Now.Ticks - storeTime.Ticks);
                            // Age trimming: when the reference row is 30 days old or older, one
                            // row is removed for each row added. If the first time is 31 days ago,
                            // row 0 is removed and the new row 0's time becomes the next
                            // reference.
                            if (diffrence.Days >= 30)
                            {
                                Constants.FENRODORSYNC_ACTIVITY.Rows.RemoveAt(0);
                                MainFrame.firstSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[0]["time"].ToString();
                                MainFrame.lastSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[Constants.FENRODORSYNC_ACTIVITY.Rows.Count - 1]["time"].ToString();
                            }
                        }
                        else
                        {
                            // On the first call with no stored time, the oldest and newest times
                            // are taken from the table as it now stands.
                            MainFrame.firstSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[0]["time"].ToString();
                            MainFrame.lastSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[Constants.FENRODORSYNC_ACTIVITY.Rows.Count - 1]["time"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. UpdateActivityDatatable():-Lock " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        public delegate void UpdaterDelegate();

        /// <summary>
        /// Called when a sync starts.
        /// Adds columns to the datatable that stores all sync
        /// activities
        /// </summary>
        private void StartSync(string message)
        {
            try
            {
                // A fresh table per run means GetRows in StopSync counts only this run's rows.
                dataTable = new DataTable();
                AddColoumTodataTable(dataTable);
                // Work that touches MainFrame runs on its dispatcher thread. BeginInvoke returns
                // at once, so this method finishes before the animation starts.
                mainframe.Dispatcher.BeginInvoke(new UpdaterDelegate(delegate
                {
                    try
                    {
                        // Starts the animation only when its timer is not already enabled, so
                        // back-to-back start messages do not restart it.
                        if (mainframe.SyncdispatcherTimer.IsEnabled == false)
                        {
                            mainframe.StartSyncAnimation();
                        }
                        mainframe.fileSyncControl.StartSyncMessage();
                        // The folder text update runs on a separate STA thread, so the dispatcher
                        // callback does not wait for it. WPF objects require STA threads.
                        Thread thread = new Thread(new ThreadStart(() =>
                        {
                            try
                            {
                                mainframe.fileSyncControl.updatecurrentSyncingFolder(message);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("StartSync() updateSyncUIWithSyncIcon:- " + ex.Message.ToString(), LoggingLevel.ERROR);
                            }
                        }));
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("FenroDorSyncHandler.cs  StartSync Ex_" + ex.Message, LoggingLevel.ERROR, null, false);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. StartSync():- " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Creates the six string columns in a fixed order. UpdateActivityDatatable copies rows by
        /// position, so this order must stay the same for every table built here.
        /// </summary>
        public void AddColoumTodataTable(DataTable dataTable)
        {
            AddColumnsToDT("name", dataTable);
            AddColumnsToDT("activity", dataTable);
            AddColumnsToDT("time", dataTable);
            AddColumnsToDT("path", dataTable);
            AddColumnsToDT("errorCode", dataTable);
            AddColumnsToDT("isDirectory", dataTable);
        }

        private delegate void DoWorkDelegateforSync(string message);

        /// <summary>
        /// Called when a sync ends. Shows a notification with the
        /// downloaded, deleted and renamed rows and updates the
        /// current syncing folder text
        /// </summary>
        private void StopSync(string message)
        {
            try
            {
                // Any of these arrays may be null: GetRows returns null for a table without an
                // "activity" column, after an exception, and for deletes once Remote is true.
                DataRow[] dataRowDownload = GetRows(dataTable, Kind.EndDownload.ToString());
                DataRow[] dataRowDelete = GetRows(dataTable, Kind.EndDelete.ToString());
                DataRow[] dataRowRename = GetRows(dataTable, Kind.EndRename.ToString());
                mainframe.ShowNotification(dataRowDownload, dataRowDelete, dataRowRename);
                mainframe.ClearRuntimeData();
                // Resetting to default(DateTime) makes the next run's first progress update only
                // record its time in UpdateProgressbar.
                previousTime = new DateTime();
                DoWorkDelegateforSync d = updateSyncUI;
                // updateSyncUI is started asynchronously through the delegate's BeginInvoke, so
                // StopSync returns without waiting for the folder text update.
                d.BeginInvoke(message, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. StopSync():- " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Shared by StopSync. Failures are logged under the StopSync label and not thrown.
        /// </summary>
        public void updateSyncUI(string message)
        {
            try
            {
                mainframe.fileSyncControl.updatecurrentSyncingFolder(message);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StopSync() updateSyncUIWithSyncIcon:- " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Win32 shell call that tells the shell an item has changed. The wEventId and uFlags
        /// values come from the enums above.
        /// </summary>
        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        extern static void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Indirectly updates shell by 
        /// SHChangeNotify
        /// </summary>
        public void UpdateShell(string path)
        {
            // The path is copied into unmanaged memory as UTF-16, which SHCNF_PATHW expects. The
            // finally block frees it whatever happens.
            IntPtr intPtrFilePath = Marshal.StringToHGlobalUni(path);
            try
            {
                // For a directory, the sync root from FENRODORSYNCFOLDERPATH is refreshed before
                // the directory itself, and the time of the refresh is recorded. A file, or a path
                // that no longer exists, gets a single item refresh.
                if (Directory.Exists(path))
                {
                    Console.WriteLine("Dir--path=" + path);
                    IntPtr intPtrFolderPath = Marshal.StringToHGlobalUni(Constants.FENRODORSYNCFOLDERPATH);
                    SHChangeNotify(HChangeNotifyEventID.SHCNE_UPDATEITEM, HChangeNotifyFlags.SHCNF_PATHW | HChangeNotifyFlags.SHCNF_FLUSHNOWAIT
                                    , intPtrFolderPath, IntPtr.Zero);

                    SHChangeNotify(HChangeNotifyEventID.SHCNE_UPDATEITEM, HChangeNotifyFlags.SHCNF_PATHW | HChangeNotifyFlags.SHCNF_FLUSHNOWAIT
                               , intPtrFilePath, IntPtr.Zero);

                    lastShellRefreshTime = DateTime.Now;
                    // The root path buffer is freed here, after both notifications have been sent.
                    Marshal.FreeHGlobal(intPtrFolderPath);
                }
                else
                {
                    Console.WriteLine("file--path=" + path);
                    SHChangeNotify(HChangeNotifyEventID.SHCNE_UPDATEITEM, HChangeNotifyFlags.SHCNF_PATHW | HChangeNotifyFlags.SHCNF_FLUSHNOWAIT
                               , intPtrFilePath, IntPtr.Zero);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Marshal.FreeHGlobal(intPtrFilePath);
            }
        }

        /// <summary>
        /// Records a "folder path‡key" entry and runs a pass unless one is already running. The
        /// same entry is stored only once, and a call during a running pass only adds to the list,
        /// which that pass or its retry picks up.
        /// </summary>
        public void DeleteDatabase_LocalFolder(string folderPath)
        {
            try
            {
                if (!deleteDatabasePath.Contains(folderPath))
                {
                    deleteDatabasePath.Add(folderPath);
                }

                if (!deleting)
                {
                    DeleteLocalFolder();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. DeleteDatabase_LocalFolder():- " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Works through the pending entries. Each entry is split at ‡ into a local folder path and
        /// a key, and an entry whose folder no longer exists is dropped. Entries still in the list
        /// after the pass are tried again after a 5,000 ms pause by a recursive call, which repeats
        /// until the list is empty.
        /// </summary>
        public void DeleteLocalFolder()
        {
            try
            {
                for (int i = 0; i <= deleteDatabasePath.Count - 1; i++)
                {
                    deleting = true;
                    try
                    {
                        string fullPath = deleteDatabasePath[i];
                        // For example, "C:\Sync\Docs‡/Docs" gives the folder "C:\Sync\Docs" and
                        // the key "/Docs". An entry without the separator has no element 1 and
                        // throws, which the inner catch logs.
                        string[] arrPathKey = Regex.Split(fullPath, "‡");
                        string parentFullPathInDir = arrPathKey[0];
                        string pStrKey = arrPathKey[1];

                        if(Directory.Exists(parentFullPathInDir))
                        {
                            string[] filesWithErrorInFolder = Directory.GetFiles(parentFullPathInDir, ".csync_*", SearchOption.TopDirectoryOnly);
                            // The entry is handled in four cases: the folder has no ".csync_*"
                            // files at its top level, the application is paused, the sync process
                            // is not running, or Helper.IsFolderDeleteable says so. Otherwise the
                            // entry stays in the list for the next pass.
                            if (filesWithErrorInFolder.Length == 0 || mainframe.mainApplicationWindowObject.pause == true || Helper.IsFenroDorSyncRunning() == false || Helper.IsFolderDeleteable(parentFullPathInDir) == true)
                            {
                                bool selectedParentFolder = false;
                                if (Directory.Exists(parentFullPathInDir))
                                {
                                    // If a synced child or the direct parent still exists, the key
                                    // is taken off FenrodorSyncedDeleteFolderList; otherwise the
                                    // case is only logged.
                                    selectedParentFolder = checkChildFolderSelected(pStrKey);
                                    // The key counts as selected when some synced folder key lies
                                    // beneath it or, failing that, when its parent key is itself
                                    // synced.
                                    if (selectedParentFolder == false)
                                    {
                                        selectedParentFolder = checkRootLevelFolderSelected(pStrKey);
                                    }
                                }

                                //Check for parent direcotry is selected or on folder level it is
                                if (selectedParentFolder == false)
                                {
                                    Helper.WriteToLogFile("DeleteLocalFolder() parent/local folder not selected::- " + parentFullPathInDir, LoggingLevel.ERROR, null, false);
                                }
                                else
                                {
                                    FileUtilities.FenrodorSyncedDeleteFolderList.Remove(pStrKey);
                                }

                                // A handled entry leaves the list whether or not a selected folder
                                // was found.
                                deleteDatabasePath.Remove(fullPath);
                            }
                        }
                        else
                        {
                            deleteDatabasePath.Remove(fullPath);
                        }  
                    }
                    catch (Exception ex)
                    {
                        // An error clears the flag and moves on to the next entry. The failing
                        // entry stays in the list and is retried with the others.
                        deleting = false;
                        Helper.WriteToLogFile("FenroDorSyncHandler. DeleteLocalFolder():- " + ex.Message.ToString(), LoggingLevel.ERROR);
                    }
                }
                // The flag is cleared before the pause, so a DeleteDatabase_LocalFolder call made
                // during the 5,000 ms wait starts its own pass.
                deleting = false;
                if (deleteDatabasePath.Count > 0)
                {
                    Thread.Sleep(5000);
                    DeleteLocalFolder();
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. DeleteLocalFolder() main:- " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Tests, ignoring case, for a synced key that contains pstrKey anywhere and is longer than
        /// it. For "/Docs" the key "/Docs/Work" matches, but "/Docs" itself does not, because it is
        /// not longer.
        /// </summary>
        private bool checkChildFolderSelected(string pstrKey)
        {
            bool folderSelected = false;
            foreach (string key in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                if (key.ToUpper().Contains(pstrKey.ToUpper()) && key.Length > pstrKey.Length)
                {
                    folderSelected = true;
                    break;
                }

            }
            return folderSelected;
        }

        /// <summary>
        /// Cuts pstrKey at its last '/' and looks for that parent among the synced keys, ignoring
        /// case. "/Docs/Work" yields "/Docs". A key without '/' makes Substring throw, and the
        /// exception reaches the caller's catch.
        /// </summary>
        private bool checkRootLevelFolderSelected(string pstrKey)
        {
            bool folderSelected = false;
            int index = pstrKey.LastIndexOf('/');
            string parentFullPath = pstrKey.Substring(0, index);
            foreach (string key in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                if (key.ToUpper() == parentFullPath.ToUpper())
                {
                    folderSelected = true;
                    break;
                }

            }
            return folderSelected;
        }

        /// <summary>
        /// Acts only on keys in FenrodorSyncedDeleteFolderList. Index 1 of an entry list is used as
        /// a local folder path.
        /// </summary>
        private void deleteChildFolders(string pstrKey)
        {
            try
            {
                // Builds one combined string by concatenating element 1 of every synced entry
                // whose key contains pstrKey; this test is case-sensitive. Subfolders are kept
                // later when their full path appears anywhere in this string.
                string remoteFolderPath = string.Empty;
                if (!FileUtilities.FenrodorSyncedDeleteFolderList.ContainsKey(pstrKey))
                {
                    return;
                }
                Helper.WriteToLogFile("deleteChildFolders() parent/local folder selected::- " + pstrKey, LoggingLevel.ERROR, null, false);
                // In the delete list, element 1 of the entry holds the local folder. The same
                // variable is reused for synced entries in the loop below.
                ArrayList dtlList = FileUtilities.FenrodorSyncedDeleteFolderList[pstrKey];
                string parentFullPathInDir = dtlList[1].ToString();

                foreach (string key in FileUtilities.FenrodorSyncedFolderList.Keys)
                {
                    if (key.Contains(pstrKey))
                    {
                        dtlList = FileUtilities.FenrodorSyncedFolderList[key];
                        remoteFolderPath = remoteFolderPath + dtlList[1].ToString();
                    }

                }

                if (Directory.Exists(parentFullPathInDir))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(parentFullPathInDir);
                    DirectoryInfo[] subdirectories = dirInfo.GetDirectories();

                    //delete files in parent directory
                    if (remoteFolderPath != string.Empty)
                    {
                        // Files directly in the folder go to the recycle bin only when at least
                        // one synced folder matched. When none matched, the files stay and only
                        // subfolders are considered.
                        Helper.WriteToLogFile("deleteChildFolders() parent folder content deleted::- " + parentFullPathInDir, LoggingLevel.ERROR, null, false);
                        foreach (System.IO.FileInfo fi in dirInfo.GetFiles())
                        {
                            Helper.MoveToRecycleBin(fi.FullName);
                        }
                    }

                    //delete subfolder inside selected parent directory
                    foreach (DirectoryInfo subdirectory in subdirectories)
                    {
                        // Each subfolder whose path is not found in the combined string is moved
                        // to the recycle bin. A failure is logged, and the loop goes on to the
                        // next subfolder.
                        if (remoteFolderPath.Contains(subdirectory.FullName) == false)
                        {
                            Helper.WriteToLogFile("deleteChildFolders() folder deleted::- " + subdirectory.FullName, LoggingLevel.ERROR, null, false);
                            try
                            {
                                Helper.MoveToRecycleBin(subdirectory.FullName);
                            }
                            catch (Exception exception) 
                            {
                                Helper.WriteToLogFile("StartUpdate deleteChildFolders 1=" + exception.Message, LoggingLevel.ERROR);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Clears the static deleting flag, which DeleteDatabase_LocalFolder checks before
                // it starts a pass.
                deleting = false;
                Helper.WriteToLogFile("deleteChildFolders 2=" + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Sends the proxy, bandwidth limit and log level
        /// settings to the sync application over the socket.
        /// </summary>
        public void SendFenroDorSync_CFG_File(string proxyType, string phost, string pPort, string pneedsAuth, string pUser,
                                               string pPassword, string syncDownloadBandwidthSelectedOption, string syncUploadBandwidthSelectedOption,
                                               string syncDownloadLimitValue, string syncUploadLimitValue, int logLevel)
        {
            try
            {
                // stbr gathers the same settings as INI-style sections ([Proxy], [BWLimit]) with
                // one key=value per line. builder and strbandwidthLimit hold the compact commands
                // that go to the socket.
                StringBuilder stbr = new StringBuilder();
                string builder = string.Empty;

                // Proxy settings are built only when the host has at least two characters.
                if (phost != string.Empty && phost.Length > 1)
                {
                    builder = "mfwtosync=setproxysettings";
                    stbr.Append(System.Environment.NewLine).Append("[Proxy]").Append(System.Environment.NewLine);

                    // The proxy type becomes one digit placed directly after the command name, and
                    // an unrecognised type adds nothing. For example, "ManualProxy" with host
                    // "h1", port "8080", needsAuth "True", user "u" and password "p" gives
                    // "mfwtosync=setproxysettings3/h1/8080/true/u/p".
                    switch (proxyType)
                    {
                        case "NoProxy":
                            stbr.Append("type=2").Append(System.Environment.NewLine);
                            builder += "2"; 
                            break;

                        case "InternetProxy":
                            stbr.Append("type=0").Append(System.Environment.NewLine);
                            builder += "0"; 
                            break;

                        case "ManualProxy":
                            stbr.Append("type=3").Append(System.Environment.NewLine);
                            builder += "3"; 
                            break;
                    }

                    stbr.Append("host=").Append(phost).Append(System.Environment.NewLine);
                    builder += "/" + phost; 
                    stbr.Append("port=").Append(pPort).Append(System.Environment.NewLine);
                    builder += "/" + pPort; 
                    stbr.Append("needsAuth=").Append(pneedsAuth.ToLower()).Append(System.Environment.NewLine);
                    builder += "/" + pneedsAuth.ToLower();
                    stbr.Append("user=").Append(pUser).Append(System.Environment.NewLine);
                    builder += "/" + pUser; 
                    stbr.Append("pass=\"@ByteArray(" + pPassword + ")\"").Append(System.Environment.NewLine).Append(System.Environment.NewLine);
                    builder += "/" + pPassword;
                }

                string strbandwidthLimit = string.Empty;

                // The section header and the command name are added once if either limit has a
                // value.
                if (syncDownloadLimitValue != string.Empty || syncUploadLimitValue != string.Empty)
                {
                    stbr.Append("[BWLimit]").Append(System.Environment.NewLine);
                    strbandwidthLimit = "mfwtosync=setbandwidthlimits";
                }

                // The download part is "false" for option "1" and "true" for option "2", or "0"
                // when no download limit is set. Any other option adds nothing.
                if (syncDownloadLimitValue != string.Empty)
                {
                    switch (syncDownloadBandwidthSelectedOption)
                    {
                        case "1":
                            stbr.Append("useDownloadLimit=false").Append(System.Environment.NewLine);
                            strbandwidthLimit += "false";
                            break;
                        case "2":
                            strbandwidthLimit += "true";
                            stbr.Append("useDownloadLimit=true").Append(System.Environment.NewLine);
                            break;
                    }
                }
                else
                {
                    strbandwidthLimit += "0";
                }

                // The upload part maps options "1", "2" and "3" to 0, -1 and 1, or becomes "2"
                // when no upload limit is set. For example, download "500" with option "2" and
                // upload "200" with option "3" give
                // "mfwtosync=setbandwidthlimitstrue/1/d=500/u=200".
                if (syncUploadLimitValue != string.Empty)
                {
                    switch (syncUploadBandwidthSelectedOption)
                    {
                        case "1":
                            stbr.Append("useUploadLimit=0").Append(System.Environment.NewLine);
                            strbandwidthLimit += "/0";
                            break;
                        case "2":
                            stbr.Append("useUploadLimit=-1").Append(System.Environment.NewLine);
                            strbandwidthLimit += "/-1";
                            break;
                        case "3":
                            stbr.Append("useUploadLimit=1").Append(System.Environment.NewLine);
                            strbandwidthLimit += "/1";
                            break;
                    }
                }
                else
                {
                    strbandwidthLimit += "/2";
                }

                if (syncDownloadLimitValue != string.Empty)
                {
                    stbr.Append("downloadLimit=").Append(syncDownloadLimitValue).Append(System.Environment.NewLine);
                    strbandwidthLimit = strbandwidthLimit + "/d=" + syncDownloadLimitValue;
                }

                if (syncUploadLimitValue != string.Empty)
                {
                    stbr.Append("uploadLimit=").Append(syncUploadLimitValue);
                    strbandwidthLimit = strbandwidthLimit + "/u=" + syncUploadLimitValue;
                }

                // Commands are sent in this order: bandwidth limits, then proxy settings, then the
                // log level, which is always sent.
                if (strbandwidthLimit != string.Empty)
                    SocketEngine.Send(strbandwidthLimit);

                if (builder != string.Empty)
                    SocketEngine.Send(builder);

                string debugLevel = "Error";

                // Only LoggingLevel.DEBUG selects "Debug"; every other level sends "Error".
                if (logLevel == (int)LoggingLevel.DEBUG)
                    debugLevel = "Debug";

                SocketEngine.Send("mfwtosync=setloglevel" + "/" + debugLevel);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WriteFenroDorSync_CFG_File  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// The parameter and the folder id are joined after "mfwtosync=" with no separator, so any
        /// delimiter the receiver expects must be part of parameter.
        /// </summary>
        public void SentToSocket(string parameter, string folderID)
        {
            try
            {
                string builder = "mfwtosync=" + parameter + folderID;
                SocketEngine.Send(builder);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SentToSocket  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Tells the user, on the UI thread, that emptying a synced folder does not delete the
        /// cloud content. The name shown is the part of the synced key after its last '/', so
        /// "/Docs/Work" appears as "Work". An id missing from the synced list leaves foldername
        /// null, and the Contains call then throws outside any catch in this method.
        /// </summary>
        private void FolderNotDeleted(FileSyncProgress SyncProgress)
        {
            string folderId = SyncProgress.Folder_ID;
            string foldername = GetNameFromSyncedFolderList(folderId);
            int index = 0;
            if (foldername.Contains('/'))
            {
                index = foldername.LastIndexOf('/');
            }
            // With no '/' present, index stays 0 and Substring(1) still drops the first character.
            foldername = foldername.Substring(index + 1);

            mainframe.Dispatcher.BeginInvoke(new UpdaterDelegate(delegate
            {
                try
                {
                    string caption = "Delete all content";
                    string appTitle = resBundle.GetString("CommonResourceBundle", "appTitle");
                    string messageBoxText = string.Empty;
                    messageBoxText = string.Format("You have chosen to empty the synced folder '{0}'. This action is presently not supported by Sync as a security measure, hence these files/folder will NOT be deleted from the {1} cloud. \nYour local '{0}' folder will be moved to the Recycle Bin of your computer along with its contents and will no longer appear in the list of synced folders.\n\nPlease use the {1} Web interface if you wish to remove all contents of this folder from the cloud.", foldername, appTitle);
                    ConnectorHelper.ShowMessage(messageBoxText, caption, "OnlineHelp", "DeleteSummary", mainframe.mainApplicationWindowObject, String.Empty, false, false, false);

                    // mstrResult holds the button the user chose in the message box. Only a "YES"
                    // answer, compared without regard to case, opens the help page in the default
                    // browser.
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        Helper.LaunchURLInDefaultBrowser("http://help.example/help/");
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("FenroDorSyncHandler.cs  FolderNotDeleted Ex_" + ex.Message, LoggingLevel.ERROR, null, false);
                }
            }));
        }

        /// <summary>
        /// Formats a byte count with binary units (1 KB = 1,024 bytes) and two decimals, using the
        /// largest unit the value reaches. 1,572,864 gives "1.50 MB" and 512 gives "512.00 B";
        /// negative counts fall through to B. The result is always a number, one space and a unit,
        /// and UpdateProgressbar splits it on that space. The decimal separator follows the current
        /// culture.
        /// </summary>
        public string ConvertBytesToString(long sizeInBytes)
        {
            long KB = 1024;
            long MB = 1024 * KB;
            long GB = 1024 * MB;
            long TB = 1024 * GB;

            String value;

            double x = sizeInBytes;
            if (sizeInBytes >= TB)
            {
                x = x / TB;
                value = string.Format("{0:0.00}", x) + " TB";
            }
            else if (sizeInBytes >= GB)
            {
                x = x / GB;
                value = string.Format("{0:0.00}", x) + " GB";
            }
            else if (sizeInBytes >= MB)
            {
                x = x / MB;
                value = string.Format("{0:0.00}", x) + " MB";
            }
            else if (sizeInBytes >= KB)
            {
                x = x / KB;
                value = string.Format("{0:0.00}", x) + " KB";
            }
            else
            {
                value = string.Format("{0:0.00}", x) + " B";
            }

            return value;
        }

        /// <summary>
        /// Same steps as StartSync(string), except that the folder text is built on the UI thread
        /// from the message type plus the synced folder name looked up by id. An unknown id adds
        /// nothing to the text, because concatenating null adds no characters.
        /// </summary>
        private void StartSync(FileSyncProgress SyncProgress)
        {
            try
            {
                dataTable = new DataTable();
                AddColoumTodataTable(dataTable);
                mainframe.Dispatcher.BeginInvoke(new UpdaterDelegate(delegate
                {
                    try
                    {
                        if (mainframe.SyncdispatcherTimer.IsEnabled == false)
                        {
                            mainframe.StartSyncAnimation();
                        }
                        mainframe.fileSyncControl.StartSyncMessage();
                        String message = SyncProgress.fenrodorsync + GetNameFromSyncedFolderList(SyncProgress.Folder_ID);
                        Thread thread = new Thread(new ThreadStart(() =>
                        {
                            try
                            {
                                mainframe.fileSyncControl.updatecurrentSyncingFolder(message);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("StartSync() updateSyncUIWithSyncIcon:- " + ex.Message.ToString(), LoggingLevel.ERROR);
                            }
                        }));
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("FenroDorSyncHandler.cs  StartSync Ex_" + ex.Message, LoggingLevel.ERROR, null, false);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. StartSync():- " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Posts progress figures to the UI thread and rebuilds the tooltip texts kept in
        /// Constants. Renames and moves carry no byte sizes, so only their counts are copied and
        /// the rename wording is used.
        /// </summary>
        private void UpdateProgressbar(FileSyncProgress SyncProgress)
        {
            System.Action updater = null;
            // Only CSYNC_INSTRUCTION_RENAME counts as a rename or move here; EVAL_RENAME gets the
            // transfer wording.
            bool IsRenameOrMoving = SyncProgress.CSYNC_INSTRUCTION == csync_instructions_e.CSYNC_INSTRUCTION_RENAME ? true : false;
            try
            {
                mainframe.Dispatcher.BeginInvoke(updater = delegate
                {
                    try
                    {
                        // Counts are cast to int before they are stored.
                        Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILECOUNT = (int)SyncProgress.CompletedFileCount;
                        Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT = (int)SyncProgress.TotalFileCount;

                        if (IsRenameOrMoving == false)
                        {
                            // Sizes are stored as number and unit separately by splitting the
                            // "1.50 MB" form on its space. Convert.ToDecimal parses with the
                            // current culture, the same culture that formatted the number on this
                            // thread.
                            string strCompletedSize = ConvertBytesToString(SyncProgress.CompletedSize);
                            string[] completedSizeArray = strCompletedSize.Split(' ');

                            Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE_TYPE = completedSizeArray[1];
                            Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE = Convert.ToDecimal(completedSizeArray[0]);

                            string strTotalSize = ConvertBytesToString(SyncProgress.TotalSize);
                            string[] totalSizeArray = strTotalSize.Split(' ');

                            Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE_TYPE = totalSizeArray[1];
                            Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE = Convert.ToDecimal(totalSizeArray[0]);
                        }

                        // The first update in a run (previousTime still in year 1) only records
                        // its time. Tooltip texts change from the second update on.
                        if (previousTime.Year == 1)
                        {
                            previousTime = DateTime.Now;
                        }
                        else
                        {
                            // The raw estimate is stored first because the next format call reads
                            // it back as an argument, so the progress tooltip contains it.
                            Constants.FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME = SyncProgress.TotalTimeEstimate;

                            if (IsRenameOrMoving == false)
                            {
                                // For transfers, the status names the current folder, and the
                                // progress text combines the operation, the total file count and
                                // the estimate.
                                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = string.Format(Constants.NotificationIcon_ToolTip_Status, MainFrame.currentSyncingFolder_Name);                            
                                Constants.FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME = string.Format(Constants.NotificationIcon_ToolTip_Progress, Constants.FENRODORSYNC_CURRENT_OPERATION, Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT, Constants.FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME);
                            }
                            else
                            {
                                // For renames, a single status text combines the operation, the
                                // completed and total counts and the folder name.
                                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = string.Format(Constants.NotificationIcon_ToolTip_Status_rename, Constants.FENRODORSYNC_CURRENT_OPERATION, Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILECOUNT, Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT, MainFrame.currentSyncingFolder_Name);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("FenroDorSyncHandler.cs  UpdateProgressbar Ex_" + ex.Message, LoggingLevel.ERROR, null, false);
                    }
                });
            }
            catch (Exception)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. UpdateProgressbar():- ", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Turns one item message into its effects according to its kind. Progress updates go to
        /// UpdateProgressbar. Finished transfers, deletes, renames and errors are recorded with
        /// UpdateCurrentDatatable and followed by a shell refresh. Start events set the current
        /// operation, and New and Modified only note an existing file path. message ends up as the
        /// item's folder-relative name ending in '/', and originalFilePath as the local path to
        /// refresh.
        /// </summary>
        private void Syncing(FileSyncProgress SyncProgress)
        {
            string message = "";
            try
            {
                bool valid = true;
                Kind progressKind = getFileStatusKind(SyncProgress);

                // For these kinds the synced folder must be known. When it is not, valid becomes
                // false: the message is logged if it has a folder id, and no row is recorded,
                // though the shell refresh and state changes below still happen.
                if (progressKind == Kind.Rename || progressKind == Kind.StartDownload ||
                    progressKind == Kind.StartUpload ||
                    progressKind == Kind.EndDownload ||
                    progressKind == Kind.EndDelete ||
                    progressKind == Kind.EndUpload ||
                    progressKind == Kind.RemoteRemove ||
                    progressKind == Kind.Remove ||
                    progressKind == Kind.Modified || progressKind == Kind.NormalError || progressKind == Kind.FatalError ||
                    progressKind == Kind.Ignore ||
                    progressKind == Kind.EndRename || progressKind == Kind.SoftError)
                {
                    string folderName = GetNameFromSyncedFolderList(SyncProgress.Folder_ID);

                    if (folderName != null)
                        try
                        {
                            if (progressKind != Kind.EndRename)
                            {
                                string signifyIfFile = "";
                                // The first character of the folder key is dropped, and
                                // signifyIfFile adds nothing, so the key "/Docs" gives "Docs/".
                                // EndRename is skipped here because it builds its own message
                                // below.
                                message = folderName.Substring(1, folderName.Length - 1) + "/" + signifyIfFile;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    else
                    {
                        valid = false;
                        if (SyncProgress.Folder_ID != null)
                        {
                            Helper.WriteToLogFile("Could not process message :- " + SyncProgress.Folder_ID + " --Synced Folder ID List does not contain folder. Instruction :-" + SyncProgress.CSYNC_INSTRUCTION, LoggingLevel.ERROR, null, false);
                        }

                    }
                }

                String directory = string.Empty;
                String atBeforeRenameMsg = string.Empty;
                // For a rename, both the old and the new name are built under the parent folder
                // key with its first character kept, for example "/Docs/a.txt/" before and
                // "/Docs/b.txt/" after.
                if (progressKind == Kind.EndRename)
                {
                    String ParentFilderName = GetNameFromSyncedFolderList(SyncProgress.Folder_ID);
                    atBeforeRenameMsg = ParentFilderName + "/" + SyncProgress.OriginalFileName + "/";
                    message = ParentFilderName + "/" + SyncProgress.RenameTarget + "/";
                }

                // Worked path: with FENRODORSYNCFOLDERPATH "C:\Sync\" and message "/Docs/b.txt/",
                // the string is "C:\Sync\/Docs/b.txt/". Converting slashes gives
                // "C:\Sync\\Docs\b.txt\", the doubled separator collapses to
                // "C:\Sync\Docs\b.txt\", and cutting before the last separator leaves
                // "C:\Sync\Docs\b.txt".
                string originalFilePath = Constants.FENRODORSYNCFOLDERPATH + message;

                if (progressKind == Kind.Ignore)
                {
                    // Ignored items carry their own path in OriginalFileName, so the sync root is
                    // not put in front.
                    originalFilePath = SyncProgress.OriginalFileName + "/";
                }

                originalFilePath = originalFilePath.Replace('/', '\\');
                originalFilePath = originalFilePath.Replace("\\\\", "\\");
                int lastSeperatorIndex = originalFilePath.LastIndexOf('\\') + 1;

                // Keeps everything before the last backslash, which removes the trailing separator
                // that message ends with. A string with no backslash makes the length -1,
                // Substring throws, and the catch below logs it.
                originalFilePath = originalFilePath.Substring(0, lastSeperatorIndex - 1);

                // Progress updates stop here and never reach the recording branches.
                if (dataTable != null && progressKind == Kind.ProgressUpdate)
                {
                    UpdateProgressbar(SyncProgress);
                }
                else
                {
                    if (dataTable != null && (progressKind == Kind.EndDownload || progressKind == Kind.EndDelete || progressKind == Kind.EndUpload
                        || progressKind == Kind.RemoteRemove || progressKind == Kind.Remove))
                    {
                        if (progressKind == Kind.EndDownload)
                        {
                            // The start time is stamped only once per run. Year 1 means not yet
                            // set; StartSync and EndSync reset it to that value.
                            if (Constants.FENRODOR_STARTSYNC_TIME.Year == 1) { Constants.FENRODOR_STARTSYNC_TIME = DateTime.Now; }
                            Constants.FENRODORSYNC_CURRENT_OPERATION = "Downloading";
                        }
                        else if (progressKind == Kind.EndUpload)
                        {
                            if (Constants.FENRODOR_STARTSYNC_TIME.Year == 1) { Constants.FENRODOR_STARTSYNC_TIME = DateTime.Now; }
                            Constants.FENRODORSYNC_CURRENT_OPERATION = "Uploading";
                        }
                        else if (progressKind == Kind.RemoteRemove)
                        {
                            Remote = true;
                        }
                        else if (progressKind == Kind.Remove)
                        {
                            Remote = false;
                        }

                        if (valid)
                        {
                            // The row name is the folder part plus the file name and a slash, so
                            // "Docs/" with "a.txt" gives "Docs/a.txt/".
                            UpdateCurrentDatatable(SyncProgress, message + SyncProgress.OriginalFileName + "/", progressKind, originalFilePath, SyncProgress.IsDirectory, "");
                        }
                        // The shell refresh happens even when the folder was unknown and no row
                        // was recorded.
                        UpdateShell(originalFilePath);
                    }
                    else if (progressKind == Kind.EndRename)
                    {
                        // For renames, the old name is passed as RenameOldFileName, and
                        // UpdateCurrentDatatable stores it in the row's errorCode column.
                        UpdateCurrentDatatable(SyncProgress, message, progressKind, originalFilePath, SyncProgress.IsDirectory, atBeforeRenameMsg);
                        string startbackslash = System.IO.Path.GetDirectoryName(message.TrimEnd('/'));
                        string endbackslash = System.IO.Path.GetDirectoryName(atBeforeRenameMsg.TrimEnd('/'));
                        // The same parent directory in both names means a rename; otherwise it is
                        // a move. "/Docs/a.txt/" to "/Docs/b.txt/" gives "Renaming", and
                        // "/Docs/a.txt/" to "/Work/a.txt/" gives "Moving".
                        Constants.FENRODORSYNC_CURRENT_OPERATION = startbackslash == endbackslash ? "Renaming" : "Moving";
                        directory += "/10 MB" + "/10 MB";
                        // Refreshes the tooltips after setting the operation. The rename wording
                        // in UpdateProgressbar applies only to CSYNC_INSTRUCTION_RENAME, even
                        // though EVAL_RENAME also reaches this branch.
                        UpdateProgressbar(SyncProgress);
                        UpdateShell(originalFilePath);
                    }
                    else if (progressKind == Kind.StartDownload)
                    {
                        // Transfer starts only set the operation text and start time and refresh
                        // the item; no row is recorded.
                        if (Constants.FENRODOR_STARTSYNC_TIME.Year == 1) { Constants.FENRODOR_STARTSYNC_TIME = DateTime.Now; }
                        Constants.FENRODORSYNC_CURRENT_OPERATION = "Downloading";
                        UpdateShell(originalFilePath);
                    }
                    else if (progressKind == Kind.StartUpload)
                    {
                        if (Constants.FENRODOR_STARTSYNC_TIME.Year == 1) { Constants.FENRODOR_STARTSYNC_TIME = DateTime.Now; }
                        Constants.FENRODORSYNC_CURRENT_OPERATION = "Uploading";
                        UpdateShell(originalFilePath);
                    }
                    else
                    {
                        if (dataTable != null)
                        {
                            if (progressKind == Kind.New || progressKind == Kind.Modified)
                            {
                                // New and Modified are only recorded in
                                // FENRODORSYNC_CURRENTFILESYNCED_PATH when originalFilePath exists
                                // as a file. Both cases return without an Explorer refresh.
                                if (!File.Exists(originalFilePath))
                                    return;

                                Constants.FENRODORSYNC_CURRENTFILESYNCED_PATH.Add(message);
                                return;
                            }
                        }

                        if (dataTable != null)
                        {
                            // For errors and ignored items, the whole message is written to the
                            // log as JSON before the row is recorded. The item is refreshed in the
                            // shell whether or not its folder was known.
                            if (progressKind == Kind.NormalError || progressKind == Kind.FatalError ||
                                progressKind == Kind.SoftError || progressKind == Kind.Ignore)
                            {
                                if (valid)
                                {
                                    var json = JSONWriter.ConvertObjectToJSON<FileSyncProgress>(SyncProgress);                                
                                    Helper.WriteToLogFile("****** Error in sync = " + json + "******", LoggingLevel.ERROR, null, false);
                                    UpdateCurrentDatatable(SyncProgress, message + SyncProgress.OriginalFileName + "/", progressKind, originalFilePath, SyncProgress.IsDirectory, "");
                                }
                                UpdateShell(originalFilePath);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler.Syncing():- " + ex.Message.ToString() + ex.StackTrace + "==message" + message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Only FatalError, NormalError, SoftError and Conflict count as errors. No status,
        /// success, ignored, restoration and any other value do not. ProcessSync_Request uses the
        /// result to choose between plain processing and the folder-status checks.
        /// </summary>
        public bool IsSyncStatusError(FileSyncProgress SyncProgress)
        {
            Status SyncStatus = SyncProgress.FileStatus;
            switch(SyncStatus)
            {
                case Status.NoStatus:
                    return false;
                case Status.Success:
                    return false;
                case Status.FatalError:
                    return true;
                case Status.NormalError:
                    return true;
                case Status.SoftError:
                    return true;
                case Status.Conflict:
                    return true;
                case Status.FileIgnored:
                    return false;
                case Status.Restoration:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets Kind of File operations from Sync
        /// </summary>
        public Kind getFileStatusKind(FileSyncProgress pFileProgress)
        {
            // Picks the Kind by priority. Conflicts, the NormalError status and HTTP status codes
            // 400 to 599 come before everything else, then soft errors, then fatal errors, then
            // kinds based on the instruction. A SYNC instruction with HttpErrorCode 403 is
            // therefore a NormalError, not an EndUpload.
            csync_instructions_e instructions = pFileProgress.CSYNC_INSTRUCTION;
            Status status = pFileProgress.FileStatus;
            Kind eKind = Kind.Context;
            
            if(csync_instructions_e.CSYNC_INSTRUCTION_CONFLICT == instructions || Status.Conflict == status || Status.NormalError == status || (pFileProgress.HttpErrorCode >= 400 && pFileProgress.HttpErrorCode <=599))
            {
                eKind = Kind.NormalError;
            }
            else if(csync_instructions_e.CSYNC_INSTRUCTION_STAT_ERROR == instructions || Status.SoftError == status)
            {
                eKind = Kind.SoftError;
            }
            else if (csync_instructions_e.CSYNC_INSTRUCTION_ERROR == instructions || Status.FatalError == status)
            {
                
                eKind = Kind.FatalError;
            }
            else if(csync_instructions_e.CSYNC_INSTRUCTION_NONE == instructions || csync_instructions_e.CSYNC_INSTRUCTION_EVAL == instructions)
            {
                eKind = Kind.ProgressUpdate;
            }
            else if (csync_instructions_e.CSYNC_INSTRUCTION_NEW == instructions || csync_instructions_e.CSYNC_INSTRUCTION_SYNC == instructions)
            {
                // NEW and SYNC become EndDownload or EndUpload according to direction. With
                // neither direction set, the kind stays Context.
                if(Direction.Down == pFileProgress.FileDirection)
                {
                    eKind = Kind.EndDownload;
                }

                if(Direction.Up == pFileProgress.FileDirection)
                {
                    eKind = Kind.EndUpload;
                }
            }
            else if(csync_instructions_e.CSYNC_INSTRUCTION_REMOVE == instructions)
            {
                eKind = Kind.EndDelete;
            }
            else if(csync_instructions_e.CSYNC_INSTRUCTION_EVAL_RENAME == instructions || csync_instructions_e.CSYNC_INSTRUCTION_RENAME == instructions)
            {
                eKind = Kind.EndRename;
            }
            else if(csync_instructions_e.CSYNC_INSTRUCTION_IGNORE == instructions || Status.FileIgnored == status)
            {
                eKind = Kind.Ignore;
            }
            else
            {
                eKind = Kind.Context;
            }

            return eKind;
        }

        /// <summary>
        /// Responsible for updating progress, file activity,
        /// Start Sync, End Sync, etc. depending on the message received
        /// from Sync Application
        /// </summary>
        private void ProcessSync_Request(FileSyncProgress SyncProgress)
        {
            // Messages are dropped while the main window is paused; a null
            // mainApplicationWindowObject does not block processing here. Several branches
            // re-enter this method after rewriting fenrodorsync, so the pause check runs again for
            // them.
            if (SyncProgress == null || (mainframe.mainApplicationWindowObject != null && mainframe.mainApplicationWindowObject.pause == true))
                return;

            try
            {
                if (SyncProgress.fenrodorsync == "SyncStatus")
                {                    
                    try
                    {

                        string strFolder_ID = string.Empty;
                        string strProgress = string.Empty;
                        string strErrorString = string.Empty;
                        string strSyncStatus = string.Empty;
                        string strCSYNC_INSTRUCTION = string.Empty;

                        strSyncStatus = SyncProgress.fenrodorsync;
                        strFolder_ID = SyncProgress.Folder_ID;
                        // The kind is turned into its integer text, which ties this step to the
                        // member order of Kind.
                        strProgress = ((int)getFileStatusKind(SyncProgress)).ToString();
                        strErrorString = SyncProgress.ErrorString;

                        if (strProgress != string.Empty)
                        {
                            // Non-error messages are processed directly. An error message for a
                            // folder not in disbaleFolderList is processed unless the folder's
                            // listing row is marked as suspended, and its error text goes to the
                            // folder tooltips in either case.
                            if (IsSyncStatusError(SyncProgress) == false)
                            {
                                Syncing(SyncProgress);
                            }
                            else if (mainframe.disbaleFolderList.Contains(strFolder_ID) == false)
                            {
                                // The id is put in quotes for the DataTable filter, with any
                                // single quote doubled; a null id becomes an empty string.
                                DataRow[] rows = mainframe.fileSyncControl.mdtSyncDirectoryListing.Select("[id]='" + (strFolder_ID ?? string.Empty).Replace("'", "''") + "'");
                                bool IsSuspendedFolder = false;
                                foreach (DataRow row in rows)
                                {
                                    // A folder counts as suspended when any matching row has
                                    // syncFolderStatus "4".
                                    if (row["syncFolderStatus"].ToString() == "4")
                                    {
                                        IsSuspendedFolder = true;
                                    }
                                }

                                if (IsSuspendedFolder == false)
                                {
                                    Syncing(SyncProgress);
                                }

                                if (strErrorString != string.Empty)
                                {
                                    mainframe.fileSyncControl.SetErrorToolTipForUITable(mainframe.fileSyncControl.mdtSyncDirectoryListing, strFolder_ID, strErrorString);
                                    mainframe.fileSyncControl.SetActivityErrorTooltip(strFolder_ID, strErrorString);
                                }
                            }
                            else if (currentFolder == strFolder_ID)
                            {
                                // An error for a disabled folder that is also the folder currently
                                // syncing is turned into EndSync and processed again, which closes
                                // its run. Errors for other disabled folders are ignored.
                                SyncProgress.fenrodorsync = "EndSync";
                                ProcessSync_Request(SyncProgress);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ProcessSync_Request.Constants.SyncStatus:- " + ex.Message.ToString(), LoggingLevel.ERROR);
                    }
                }
                else if (SyncProgress.fenrodorsync == "EndSync")
                {
                    // Reset so the next transfer event stamps a new start time.
                    Constants.FENRODOR_STARTSYNC_TIME = new DateTime();
                    StopSync(SyncProgress.fenrodorsync);
                }
                else if (SyncProgress.fenrodorsync == "PrepareEndSync")
                {
                    // Re-enters as EndSync; when pause is set, it returns without any effect.
                    if (mainframe.mainApplicationWindowObject.pause == false)
                    {
                        SyncProgress.fenrodorsync = "EndSync";
                        ProcessSync_Request(SyncProgress);
                    }
                    else
                    {
                        return;
                    }
                }
                else if (SyncProgress.fenrodorsync == "Discovering")
                {
                    // Discovering only updates status texts. The folder name shown comes from
                    // MainFrame.currentSyncingFolder_Name, not from this message.
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Scanning " + MainFrame.currentSyncingFolder_Name;
                    if (SyncProgress.OriginalFileName != string.Empty)
                    {
                            Constants.FENRODORSYNC_CURRENT_OPERATION = string.Format("Searching Files in:  {0}", SyncProgress.OriginalFileName);
                    }
                }
                else if (SyncProgress.fenrodorsync == "PrepareStartSync")
                {
                    // PrepareStartSync is handled exactly like StartSync.
                    SyncProgress.fenrodorsync = "StartSync";
                    ProcessSync_Request(SyncProgress);
                }
                else if (SyncProgress.fenrodorsync == "StartSync")
                {
                    // A start is accepted only for a folder id found in the synced list.
                    // currentFolder then remembers that id for the disabled-folder check above.
                    string folderName = GetNameFromSyncedFolderList(SyncProgress.Folder_ID);
                    if (folderName != null)
                    {
                        StartSync(SyncProgress);
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Preparing to sync -  " + MainFrame.currentSyncingFolder_Name;
                        Constants.FENRODOR_STARTSYNC_TIME = new DateTime();
                        Constants.FenroDorSync_Socket_Connected = true;
                        currentFolder = SyncProgress.Folder_ID;
                    }
                    else
                    {
                        Helper.WriteToLogFile("Could not process Start Sync message :- " + SyncProgress.fenrodorsync + folderName + " --Synced Folder List does not contain folder.", LoggingLevel.ERROR, null, false);
                    }
                }
                else if (SyncProgress.fenrodorsync == "socketconnected")
                {
                    // Socket connect and quit notices are passed straight to MainFrame.
                    mainframe.FenroDorSocketConnected();
                }
                else if (SyncProgress.fenrodorsync == "quitingsync")
                {
                    mainframe.FenroDorSocketDisconnected();
                }
                else if (SyncProgress.fenrodorsync == "BlacklistEmpty")
                {
                    // Shows the "No failed files found." alert on the UI thread.
                    mainframe.Dispatcher.BeginInvoke(new UpdaterDelegate(delegate
                    {
                        try
                        {
                            mainframe.fileSyncControl.SetAlertMessage("No failed files found.");
                        }
                        catch (Exception ex)
                        {
                           Helper.WriteToLogFile("FenroDorSyncHandler.cs  ProcessSync_Request Ex_" + ex.Message, LoggingLevel.ERROR, null, false);
                        }
                    }));
                }
                else if (SyncProgress.fenrodorsync == "fullfolderdeleted")
                {
                }
                else
                {
                    // Any message type not matched above goes to Syncing. "fullfolderdeleted" is
                    // matched above, so it never gets here and has no effect.
                    Syncing(SyncProgress);
                }
            }
            catch (Exception ex)
            {
                string message = "";
                Helper.WriteToLogFile("ProcessSync_Request.Syncing():- " + ex.Message.ToString() + "==message==" + message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Builds one row in the per-sync dataTable for a finished item or an error, then copies it
        /// to the activity table. Error kinds map the code to user text and can trigger
        /// account-level actions: restarting sync, stopping sync, starting the root-folder rename
        /// flow, or unlinking. Each row stores the time as ticks, the folder path with a trailing
        /// backslash and the directory flag.
        /// </summary>
        private void UpdateCurrentDatatable(FileSyncProgress SyncProgress, string message, Kind activity, String path, bool isDirectory, string RenameOldFileName = "")
        {
            try
            {
                // An ignored file whose name (after the last backslash of path) is in
                // STR_IGNORE_ITEM_LIST produces no row. The '.' test limits this check to paths
                // that contain a dot.
                if(activity == Kind.Ignore && path.Contains("."))
                {
                    string fileName = path.Substring(path.LastIndexOf('\\') + 1);
                    if(Constants.STR_IGNORE_ITEM_LIST.Contains(fileName))
                    {
                        return;
                    }
                }

                // A table without "name" is replaced by a freshly laid-out one, and its rows are
                // dropped.
                if (dataTable.Columns.Contains("name") == false)
                {
                    dataTable = new DataTable();
                    AddColoumTodataTable(dataTable);
                }

                DataRow dataRow = dataTable.NewRow();

                string errorcode = SyncProgress.HttpErrorCode.ToString();
                String folderName = string.Empty;

                if (activity == Kind.NormalError || activity == Kind.FatalError || activity == Kind.SoftError)
                {
                    // The 40323 code posts a sync restart to the UI thread, and the error row is
                    // still recorded below.
                    if (errorcode == intConstants.intCSYNC_STATUS_ERROR_40323.ToString())
                    {
                        mainframe.Dispatcher.BeginInvoke(new UpdaterDelegate(delegate
                        {
                            try
                            {
                                // The menu handler is called directly, with null as both sender
                                // and event arguments.
                                mainframe.mainApplicationWindowObject.mnuRestart_Sync_Click(null, null);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("FenroDorSyncHandler.cs  UpdateCurrentDatatable Ex1_" + ex.Message, LoggingLevel.ERROR, null, false);
                            }
                        }));
                    }

                    // 4038 and 40113 stop the sync and record no row. The stop runs only while
                    // IsSyncIdReLinkAlreadyVisited is false, and only 40113 also shows the "Sync
                    // is disabled" message.
                    if (errorcode == intConstants.intCSYNC_STATUS_ERROR_4038.ToString() || errorcode == intConstants.intCSYNC_STATUS_ERROR_40113.ToString())
                    {
                        if (mainframe.IsSyncIdReLinkAlreadyVisited == false)
                        {
                            mainframe.StopSyncOnRequest();
                            mainframe.StopFenroDorSync("quit");

                            if (errorcode == intConstants.intCSYNC_STATUS_ERROR_40113.ToString())
                            {
                                mainframe.Dispatcher.BeginInvoke(new UpdaterDelegate(delegate
                                {
                                    try
                                    {
                                        ConnectorHelper.ShowMessage(string.Format("Sync is disabled for this domain. Please contact your {0} network administrator to enable Sync.", resBundle.GetString("CommonResourceBundle", "appTitle")), resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Exclamation", mainframe.mainApplicationWindowObject, "", false, false, false);
                                    }
                                    catch(Exception ex)
                                    {
                                        Helper.WriteToLogFile("FenroDorSyncHandler.cs  UpdateCurrentDatatable Ex2_" + ex.Message, LoggingLevel.ERROR, null, false);
                                    }
                                }));
                            }
                        }
                        return;
                    }

                    dataRow["activity"] = "Pending Sync";

                    int instructionType = Convert.ToInt32(SyncProgress.CSYNC_INSTRUCTION);

                    // Convert.ToInt32 parses the HttpErrorCode text back into a number for
                    // GetErrorString.
                    String errorString = GetErrorString(instructionType, isDirectory, Convert.ToInt32(errorcode), path, SyncProgress.ErrorString).ToString();

                    // When both names are present and differ, the text is prefixed with the old
                    // and new full paths, and every forward slash in the whole text becomes a
                    // backslash.
                    if (SyncProgress.OriginalFileName.Length > 0 && SyncProgress.RenameTarget.Length > 0 && SyncProgress.OriginalFileName != SyncProgress.RenameTarget)
                    {
                        errorString = "Original file \"" + path + "\\" + SyncProgress.OriginalFileName + "\" is renamed to \"" + path + "\\" + SyncProgress.RenameTarget + "\". " + errorString;
                        errorString = errorString.Replace("/", "\\");
                    }

                    dataRow["errorCode"] = errorString;

                    // For not-found codes, the row is named after OriginalFileName, and folderName
                    // becomes that name with a leading '/'. Other errors take the folder key by
                    // id.
                    if (intConstants.intCSYNC_STATUS_ERROR_404 == SyncProgress.HttpErrorCode || intConstants.intCSYNC_STATUS_ERROR_1051 == SyncProgress.HttpErrorCode)
                    {
                        message = SyncProgress.OriginalFileName + "//";
                        folderName = string.Concat("/", SyncProgress.OriginalFileName);
                    }
                    else
                    {
                        folderName = GetNameFromSyncedFolderList(SyncProgress.Folder_ID);
                    }

                    dataRow["name"] = message;

                    //call rename sync logic to kick in if original sync folder have issue to update-rename on start
                    string fullPath = folderName;
                    if (fullPath != string.Empty && FileUtilities.FenrodorSyncedFolderList.ContainsKey(fullPath))
                    {
                        // A not-found error on a synced root starts the rename handler once per
                        // folder id, tracked in FenrodorRenameFolderList, and records no row.
                        if (errorcode == "404" || errorcode == "1051")
                        {
                            string folderID = string.Empty;
                            if (FileUtilities.FenrodorSyncedFolderList != null && FileUtilities.FenrodorSyncedFolderList.ContainsKey(fullPath))
                            {
                                ArrayList dtlList = FileUtilities.FenrodorSyncedFolderList[fullPath];
                                if (dtlList != null)
                                {
                                    folderID = dtlList[0].ToString();
                                }
                            }

                            // FenrodorRenameFolderList keeps the ids already handed to
                            // RenameSyncRootFolderHandler, so repeated not-found errors for the
                            // same root start the process only once.
                            if (FileUtilities.FenrodorRenameFolderList.Contains(folderID) == false)
                            {
                                FileUtilities.FenrodorRenameFolderList.Add(folderID);
                                RenameSyncRootFolderHandler renameObject = new RenameSyncRootFolderHandler(fullPath, mainframe);
                                renameObject.StartRenameProcess();
                            }
                            // Returns without recording a row.
                            return;
                        }
                    }

                    // Older Pending Sync rows whose name equals the folder key followed by "//"
                    // are looked up, with quotes doubled for the filter. Each match is removed
                    // from the summary view and from FENRODORSYNC_ACTIVITY before this error's row
                    // is added.
                    if (Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("name"))
                    {
                        folderName = folderName + "//";
                        folderName = folderName.Replace("'", "''");
                        DataRow[] ErrorSummaryDeleteRows = Constants.FENRODORSYNC_ACTIVITY.Select("[name]='" + folderName + "' AND [activity]='Pending Sync'");
                        lock (Constants.FENRODORSYNC_ACTIVITY)
                        {
                            try
                            {
                                foreach (DataRow row in ErrorSummaryDeleteRows)
                                {
                                    mainframe.fileSyncControl.RemoveSyncSummaryRows(row);
                                    Constants.FENRODORSYNC_ACTIVITY.Rows.Remove(row);
                                }
                            }
                            catch (Exception)
                            {
                                Helper.WriteToLogFile("FenroDorSyncHandler. UpdateCurrentDatatable():- Lock", LoggingLevel.ERROR);
                            }
                        }
                    }
                }
                else if (activity == Kind.Ignore)
                {
                    // Ignored items record "Item ignored" and leave errorCode at its empty
                    // default.
                    dataRow["activity"] = "Item ignored";
                    folderName = message;
                    dataRow["name"] = folderName;
                }
                else
                {
                    // Other kinds store the Kind name, which GetRows later filters on. errorCode
                    // holds the old name for renames and is empty otherwise.
                    dataRow["activity"] = activity.ToString();
                    folderName = message;
                    dataRow["name"] = folderName;
                    dataRow["errorCode"] = RenameOldFileName;
                }

                // Stored as text in a string column. UpdateActivityDatatable reads it back with
                // Convert.ToInt64 for the 30-day age check.
                dataRow["time"] = DateTime.Now.Ticks;
                dataRow["path"] = path + '\\';
                dataRow["isDirectory"] = isDirectory;
                // Inserted at index 0, so the per-sync table lists the newest row first, while
                // UpdateActivityDatatable appends to the activity table.
                dataTable.Rows.InsertAt(dataRow, 0);

                // Code 1063 and remove-type kinds stay in the per-sync table only; every other row
                // is copied to the activity table.
                if (errorcode != intConstants.intCSYNC_STATUS_ERROR_1063.ToString() &&
                    activity != Kind.Remove && activity != Kind.StartDelete && activity != Kind.RemoteRemove)
                {
                    // Passes the row just inserted at index 0, which is copied by value position.
                    UpdateActivityDatatable(dataTable.Rows[0], path);
                }

                // For 40322 the flag is cleared before posting, so only the first such error while
                // sync is configured unlinks sync, hides the taskbar icon and shows the upgrade
                // message.
                if (errorcode == intConstants.intCSYNC_STATUS_ERROR_40322.ToString())
                {
                    if (MainFrame.isFenroDorSyncConfigured == true)
                    {
                        MainFrame.isFenroDorSyncConfigured = false;
                        mainframe.Dispatcher.BeginInvoke(new UpdaterDelegate(delegate
                        {
                            try
                            {
                                mainframe.callUnlinkSyncAPIandUpdateUI(mainframe.mainApplicationWindowObject);
                                mainframe.SetSyncTaskBarIconVisible(false);
                                mainframe.showUpgradeToEnterpriserVersionMessage(mainframe.mainApplicationWindowObject, 1);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("FenroDorSyncHandler.cs  UpdateCurrentDatatable Ex3_" + ex.Message, LoggingLevel.ERROR, null, false);
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. UpdateCurrentDatatable():- " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }
    }
}
