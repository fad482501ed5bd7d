/*
 * Extends MainFrame with several jobs: it caches sync-folder permissions, handles the log archive,
 * reacts to session and plan changes, and builds the control tree in code.
 * CreateSyncFolderListForExplorerOperation refetches the folder list only when the MangoSync.cfg
 * cache is missing, empty or more than ten minutes old. It turns the JSON reply into XML and then
 * a DataSet, and CreateSyncFolderListForExplorerOperationUsingDataSet encodes each restricted
 * folder's permissions for FlushSyncPath to write over the cache. Much state is shared through
 * public static fields, such as emailLogFilePath, which OpenLogZIPFileLocation reads and clears.
 * Nearly every method catches and only logs its own exceptions, so a failure leaves state as it
 * was at the throw. InitializeComponent creates every panel, places it with AddRows and InRow, and
 * then sets LayoutRoot as Content.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics;
using System.Net.Cache;
using System.Timers;
using System.Data.SQLite;
using System.Xml;
using Newtonsoft.Json;

namespace DorteVan
{
    public partial class MainFrame : UserControl, INotifyPropertyChanged, IDisposable
    {
        public static bool createEmailwithLogsIsInProcess = false;
        /// <summary>
        /// OpenLogZIPFileLocation sets this to 0 each time it runs, before it tries the copy,
        /// whatever the copy's outcome.
        /// </summary>
        public static int errorInAttachingLogFile = 0;
        public static string firstSyncFileTime = string.Empty;
        public static string lastSyncFileTime = string.Empty;
        /// <summary>
        /// The pause handler in MainWindow fills this with DateTime.Now.Ticks written as a decimal
        /// string. Anything reading it must parse a long count of 100-nanosecond ticks, not a date
        /// text.
        /// </summary>
        public static string pauseSyncTime = string.Empty;
        public static bool forceSyncexe = false;
        public static bool isOutlookInstalled = false;

        /// <summary>
        /// Loads the mango apps date and time format.
        /// </summary>
        private void loadFenroDorDateAndTimeFormat()
        {
            // Each run adds eleven entries, eight for dates and three for times. Each key is a
            // setting text, and each value is a .NET custom format string ending in a space, so a
            // date pattern and a time pattern can be concatenated directly. If any Add throws, the
            // entries after it are not added and the error is only logged.
            try
            {
                // The empty key is the fallback date pattern: abbreviated weekday, two-digit day,
                // abbreviated month, a comma and a four-digit year, with names taken from the
                // current culture.
                SeldaTra.Constants.MangoappsDateFormat.Add(string.Empty, "ddd dd MMM, yyyy ");
                // In the keys, DD and YYYY are user-facing tokens; .NET needs lower-case dd and
                // yyyy for day and year, while MM means month in both.
                SeldaTra.Constants.MangoappsDateFormat.Add("MM/DD/YYYY", "MM/dd/yyyy ");
                SeldaTra.Constants.MangoappsDateFormat.Add("DD/MM/YYYY", "dd/MM/yyyy ");
                SeldaTra.Constants.MangoappsDateFormat.Add("YYYY/MM/DD", "yyyy/MM/dd ");
                // Mon in a key maps to MMM, the abbreviated month name, and DD to the two-digit
                // day dd.
                SeldaTra.Constants.MangoappsDateFormat.Add("Mon DD, YYYY", "MMM dd, yyyy ");
                // Day in a key maps to ddd, the abbreviated weekday name, placed before the month
                // here and before the day in the dotted variant.
                SeldaTra.Constants.MangoappsDateFormat.Add("Day Mon DD, YYYY", "ddd MMM dd, yyyy ");
                SeldaTra.Constants.MangoappsDateFormat.Add("DD.MM.YYYY", "dd.MM.yyyy ");
                SeldaTra.Constants.MangoappsDateFormat.Add("Day, DD.MM.YYYY", "ddd, dd.MM.yyyy ");
 
                // The empty key and "12HRS" map to the same 12-hour pattern, so a missing time
                // setting renders like the 12-hour choice; tt appends the AM/PM designator.
                SeldaTra.Constants.MangoappsTimeFormat.Add(string.Empty, "hh:mm tt ");
                SeldaTra.Constants.MangoappsTimeFormat.Add("12HRS", "hh:mm tt ");
                // HH is the hour from 0 to 23, so the 24-hour pattern carries no AM/PM designator.
                SeldaTra.Constants.MangoappsTimeFormat.Add("24HRS", "HH:mm ");

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MangoAppsSyncHandler.loadMangoAppsDateAndTimeFormat():- " + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        public static bool isSyncedfolderEmpty = false;
        public static bool isSyncedUsingSelectiveScreen = false;
        public static System.Windows.Controls.Primitives.Popup lastPopupMenu = null;
        public static DispatcherTimer mobjClientUpgradeLogoutTimer = null;
        public static DispatcherTimer mobjClientUpgradeTimer = null;
        public static bool overLayIcon = true;
        /// <summary>
        /// Path of the finished log archive. OpenLogZIPFileLocation copies from it and clears it
        /// only after a successful copy, so a failed copy leaves the path set for another attempt.
        /// </summary>
        public static string emailLogFilePath = string.Empty;
        ///<Summary>
        /// This method is used to create a Log ZIP for attaching email. 
        /// </summary>  
        public void CreateLogFilesZIP()
        {
            // Both values default to empty, so the background job still starts with empty strings
            // when the login controls cannot be read.
            string strURL = string.Empty;
            string strLoginID = string.Empty;

            try
            {
                // Read here on the calling thread because WPF controls may only be touched by the
                // thread that owns them; the background job receives plain strings.
                strURL = loginUserControl.txtDomainURL.Text;
                strLoginID = loginUserControl.txtLoginID.Text;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("openLogsZIPLocation--1 ex=" + ex.Message, LoggingLevel.Error, null, true);
            }
            // BeginInvoke runs createLOGZIPFolder on a thread-pool thread and returns at once.
            // Nothing here waits for it or collects its result.
            DoLogWorkWithTwoArg dellog = new DoLogWorkWithTwoArg(createLOGZIPFolder);
            // This caller always passes true as the third argument; the two null arguments are the
            // async callback and state object.
            dellog.BeginInvoke(strURL, strLoginID, true, null, null);

        }

        /// <summary>
        /// createLOGZIPFolder must match this signature for the asynchronous call in
        /// CreateLogFilesZIP.
        /// </summary>
        private delegate void DoLogWorkWithTwoArg(string pstrURL, string pstrLoginID, bool flag);

        /// <summary>
        /// Runs once the log archive exists. It re-enables the email button, copies the archive
        /// into the application data folder and opens Explorer with the copy selected. Because it
        /// touches WPF controls, it must run on their dispatcher thread.
        /// </summary>
        private void OpenLogZIPFileLocation()
        {
            // The preferences window may not be open; the copy still proceeds without it.
            if (UC_HeaderTabs.preferenceWindow != null)
            {
                UC_HeaderTabs.preferenceWindow.emailProgressBar.Visibility = Visibility.Collapsed;
                UC_HeaderTabs.preferenceWindow.btnEmailLog.IsEnabled = true;
            }
            errorInAttachingLogFile = 0;
            // Only the file name is kept, so the copy lands directly in the application data
            // folder; an archive named Logs.zip in any folder becomes <appdata>\Logs.zip.
            string filename = Path.GetFileName(emailLogFilePath);
            string destFileName = SeldaTra.Helper.GetBelveTecApplicationDataPath() + "\\" + filename;
            // File.Copy does not overwrite, so an existing file of the same name makes it throw.
            // That exception is logged and emailLogFilePath is left unchanged.
            try
            {
                File.Copy(emailLogFilePath, destFileName);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OpenLogZIPFileLocation ex::" + ex.Message, LoggingLevel.Error, null, true);
                return;
            }
            // Cleared only after the copy succeeds, so the path is consumed exactly once per
            // successful copy.
            emailLogFilePath = string.Empty;
            // explorer.exe /select, "path" opens the containing folder with that file highlighted;
            // the quotes keep paths with spaces together as one argument.
            string argument = "/select, \"" + destFileName + "\"";
            try
            {
                // If Explorer fails to start, the error is logged; the copy already made stays in
                // place and emailLogFilePath is already cleared.
                System.Diagnostics.Process.Start("explorer.exe", argument);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OpenLogZIPFileLocation ex_1::" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        public delegate void ALLChatTeamCompletedHandler(object sender, EventArgs e);

        public static string currentSyncingFolder = string.Empty;
        public static string currentSyncingFolder_Name = string.Empty;
        public static DispatcherTimer mobjClientReloginTimer = null;

        /// <summary>
        /// Needs a DataSet with exactly two tables: parent folders first, then child folders. Each
        /// table needs path, isUploadAllowed, isRenameAllowed and isDeleteAllowed columns. With any
        /// other table count it returns without writing, so the previous cache file stays. A
        /// missing column throws, and the catch logs it without writing.
        /// </summary>
        public void CreateSyncFolderListForExplorerOperationUsingDataSet(System.Data.DataSet syncDataSet)
        {
            try
            {
                if (syncDataSet.Tables.Count == 2)
                {
                    // Collects one line per restricted folder, parents first and then children,
                    // for FlushSyncPath.
                    List<string> paths = new List<string>();
                    // Insert this path in Cache file to Inform Context Menu Handler about Syncing Path....
                    string syncParentActualPath = Constants.MANGOAPPSSYNCFOLDERPATH.Substring(0, Constants.MANGOAPPSSYNCFOLDERPATH.Length - 1);
                    // syncParentActualPath drops the last character of the configured sync root,
                    // so a root ending in a separator, such as C:\Sync\, becomes C:\Sync, and
                    // server paths are appended to that.
                    foreach (DataRow syncDataRow in syncDataSet.Tables[0].Rows)
                    {
                        // A flag counts as allowed only when the column text is exactly "true";
                        // "True", "1" or a DBNull value, which prints as empty, all count as not
                        // allowed.
                        string isUploadAllowed = syncDataRow["isUploadAllowed"].ToString();
                        string isRenameAllowed = syncDataRow["isRenameAllowed"].ToString();
                        string isDeleteAllowed = syncDataRow["isDeleteAllowed"].ToString();

                        string fullPathValue = string.Empty;

                        string syncParentPath = syncDataRow["path"].ToString();
                        // Rows with an empty path are skipped entirely and produce no line.
                        if (syncParentPath != string.Empty)
                        {
                            // Server paths use forward slashes; after conversion, a path of just
                            // "/" stands for the sync root itself.
                            syncParentPath = syncParentPath.Replace('/', '\\');
                            if (syncParentPath == "\\")
                            {
                                syncParentPath = syncParentActualPath;
                            }
                            else
                            {
                                // A non-root path is appended as is, so it must start with a
                                // separator; /Team/Docs becomes \Team\Docs and then
                                // C:\Sync\Team\Docs.
                                syncParentPath = syncParentActualPath + syncParentPath;
                            }

                            // Builds a three-digit code in the fixed order upload, rename, delete,
                            // with 1 for allowed and 0 for not.
                            if (isUploadAllowed == "true")
                                fullPathValue += "1";
                            else
                                fullPathValue += "0";
                            if (isRenameAllowed == "true")
                                fullPathValue += "1";
                            else
                                fullPathValue += "0";
                            if (isDeleteAllowed == "true")
                                fullPathValue += "1";
                            else
                                fullPathValue += "0";

                            // Folders with all three permissions ("111") are left out, so the file
                            // lists only restricted folders. For example, upload and delete
                            // allowed but rename not gives the line C:\Sync\Team\Docs\101.
                            if (fullPathValue != "111")
                            {
                                syncParentPath += "\\" + fullPathValue;
                                paths.Add(syncParentPath);

                            }
                        }
                      
                    }

                    // Child paths are joined to the local sync folder path, as parent paths are.
                    foreach (DataRow syncChildDataRow in syncDataSet.Tables[1].Rows)
                    {

                        // Same flag reading and encoding as the parent loop; the child lines go
                        // into the same list after the parents.
                        string isUploadAllowed = syncChildDataRow["isUploadAllowed"].ToString();
                        string isRenameAllowed = syncChildDataRow["isRenameAllowed"].ToString();
                        string isDeleteAllowed = syncChildDataRow["isDeleteAllowed"].ToString();

                        string fullPathValue = string.Empty;
                        
                        string syncParentPath = syncChildDataRow["path"].ToString();
                        if (syncParentPath != string.Empty)
                        {
                            syncParentPath = syncParentPath.Replace('/', '\\');
                            if (syncParentPath == "\\")
                            {
                                syncParentPath = syncParentActualPath;
                            }
                            else
                            {
                                syncParentPath = syncParentActualPath + syncParentPath;
                            }

                            if (isUploadAllowed == "true")
                                fullPathValue += "1";
                            else
                                fullPathValue += "0";
                            if (isRenameAllowed == "true")
                                fullPathValue += "1";
                            else
                                fullPathValue += "0";
                            if (isDeleteAllowed == "true")
                                fullPathValue += "1";
                            else
                                fullPathValue += "0";

                            if (fullPathValue != "111")
                            {
                                syncParentPath += "\\" + fullPathValue;
                                paths.Add(syncParentPath);

                            }
                        }
                    }
                    // Called even when no folder is restricted. The cache file is then written
                    // with empty content, which the next CreateSyncFolderListForExplorerOperation
                    // call treats as stale and refetches.
                    FlushSyncPath(paths);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddSyncConfigPath ex=" + ex.Message, LoggingLevel.Error, null, false);
            }
        }

        /// <summary>
        /// Keeps the permission cache current. It queries the server only when MangoSync.cfg is
        /// missing, has zero length, or was last written more than ten minutes ago; otherwise it
        /// returns without any network call.
        /// </summary>
        public void CreateSyncFolderListForExplorerOperation()
        {
            try
            {
                bool isReqForGetSyncDetails = false;
                string syncDetailsFilePath = Path.Combine(Helper.GetBelveTecApplicationDataPath(), "MangoSync.cfg");
                if (File.Exists(syncDetailsFilePath))
                {
                    FileInfo syncDetailsFileInfo = new FileInfo(syncDetailsFilePath);
                    if (syncDetailsFileInfo != null)
                    {
                        DateTime fileSyncDetailsWriteTime = syncDetailsFileInfo.LastWriteTime;
                        // A file written 11 minutes ago, or any zero-byte file, triggers a
                        // refresh; one written 9 minutes ago with content does not. LastWriteTime
                        // is local time, the same clock as DateTime.Now.
                        if ((DateTime.Now - fileSyncDetailsWriteTime).TotalMinutes > 10 || syncDetailsFileInfo.Length == 0)
                        {
                            isReqForGetSyncDetails = true;
                        }
                    }
                }
                else
                {
                    isReqForGetSyncDetails = true;
                }

                if (isReqForGetSyncDetails)
                {
                    FenroDorJsonConnector mangoAppsSyncFolderList = new FenroDorJsonConnector(CurrentSite.URL);
                    // The reply is JSON text; this call waits for it on the calling thread.
                    string syncFolderList = mangoAppsSyncFolderList.GetFolderSyncList("CreateSyncFolderListForExplorerOperation", string.Empty);

                    // Empty, null or the text ERROR in any letter case means no refresh, and the
                    // existing cache file is kept as it is.
                    if (syncFolderList != string.Empty && syncFolderList != null && syncFolderList.ToUpper() != "ERROR")
                    {
                        System.Data.DataSet syncDataSet = new System.Data.DataSet();

                        // to deserialize JSON response
                        XmlDocument doc = JsonConvert.DeserializeXmlNode(syncFolderList, "root");
                        // The JSON is wrapped under a single root element named root so it
                        // converts to one XML document. The DataSet then infers its tables from
                        // that XML, and the next call needs exactly two of them.
                        syncDataSet.ReadXml(FenroDorJsonConnector.GetXmlString(doc));

                        CreateSyncFolderListForExplorerOperationUsingDataSet(syncDataSet);
                    }
                }


            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateSyncFolderListForExplorerOperationForMyDrive " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        /// <summary>
        /// Writes every non-empty entry followed by '\n' and replaces the whole file. It uses
        /// UTF-8, and Encoding.UTF8 makes WriteAllText emit a byte-order mark first. An empty list
        /// yields an empty file.
        /// </summary>
        public void FlushSyncPath(List<string> paths)
        {
            try
            {
                string fileContent = string.Empty;
                foreach (string path in paths)
                {
                    if (path != string.Empty)
                    {
                        fileContent += path;
                        fileContent += '\n';
                    }
                }
                // Same file that CreateSyncFolderListForExplorerOperation checks for age and
                // length.
                System.IO.File.WriteAllText(Path.Combine(Helper.GetBelveTecApplicationDataPath(), "MangoSync.cfg"), fileContent, System.Text.Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FlushSyncPath " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        /// <summary>
        /// Offers the voice-notification prompt at most once. While
        /// showVoiceNotificationConfirmation is set, the first call clears and saves that flag, and
        /// it opens the window only if all three voice popup settings are off.
        /// </summary>
        public void showVocieNotificationConfirmationWindow()
        {
            bool isvoiceSettingChanges = false;
            try
            {
                isvoiceSettingChanges = false;
                if (DocUserConfig.document.showVoiceNotificationConfirmation)
                {
                    DocUserConfig.document.showVoiceNotificationConfirmation = false;
                    // The prompt shows only when voice popups for private messages, private chats
                    // and team chats are all disabled; otherwise the one-time flag is still
                    // cleared, so the prompt is never offered later.
                    if (!DocUserConfig.document.voicenotificationpopupForPrivateMessage && !DocUserConfig.document.voicenotificationpopupForPrivateChatMessage && !DocUserConfig.document.voicenotificationpopupForTeamChatMessage)
                    {
                        isvoiceSettingChanges = true;
                    }
                    // Saved before the window is shown, so the flag stays cleared in the stored
                    // settings even if creating the window fails.
                    DocUserConfig.SaveUserDocumentConfig();
                }
                if (isvoiceSettingChanges)
                {
                    Helper.WriteToLogFile("Inside showVocieNotificationConfirmationWindow", LoggingLevel.Info, null, false);
                    // A new MTA thread is started whose only work is to queue the window creation
                    // on this control's dispatcher. The window is therefore built on the UI
                    // thread, as WPF requires an STA thread for windows.
                    System.Threading.Thread trdglobalToggler;
                    ThreadStart theprogress = null;
                    if (theprogress == null)
                        theprogress = () =>
                           {

                               Dispatcher.BeginInvoke(new Action(
                                () =>
                                {
                                    try
                                    {
                                        VoiceNotificationConfirmationWindow voiceNotificationConfirmationWindow = new VoiceNotificationConfirmationWindow(this);
                                        // Topmost keeps the prompt above the user's other windows.
                                        voiceNotificationConfirmationWindow.Topmost = true;
                                        voiceNotificationConfirmationWindow.Show();
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MainFrameSync.cs  CheckIconHandlerRegistry Ex_" + ex.Message, LoggingLevel.Error, null, false);
                                    }
                                }));
                           };
                    trdglobalToggler = new System.Threading.Thread(theprogress);
                    trdglobalToggler.SetApartmentState(System.Threading.ApartmentState.MTA);
                    trdglobalToggler.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CheckIconHandlerRegistry = " + ex.Message, LoggingLevel.Error, null, false);
            }
        }

        /// <summary>
        /// Click handler for the retry link inside the network-unavailable overlay, wired when the
        /// layout is built; the two flags go straight to RetryConnection.
        /// </summary>
        internal void RetryConnection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mainframe_NetworkChange.RetryConnection(false, true);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync.cs RetryConnection_Click = " + ex.Message, LoggingLevel.Error, null, false);
            }
        }

        /// <summary>
        /// Starts a task that triggers the footer's logout as if its menu item had been clicked,
        /// passing null sender and arguments. The scheduler in Current decides which thread runs
        /// it, and nothing happens without a footer control.
        /// </summary>
        internal void InvalidSessionHandler_invalidUsernamePasswordEvent(object sender)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (footerUserControl != null)
                    {
                        Helper.WriteToLogFile("MainFrameSync.cs InvalidSessionHandler_invalidUsernamePasswordEvent = ", LoggingLevel.Error, null, false);
                       footerUserControl.mnuLogout_Click(null, null);
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("MainFrameSync.cs MangoAppsJsonConnector__ReAuthnticationFail = " + ex.Message, LoggingLevel.Error, null, false);
                }
            }
            , System.Threading.CancellationToken.None, TaskCreationOptions.None, Current);
        }

        /// <summary>
        /// Applies only on server editions of Windows. The session-0 instance watches the app data
        /// folder, and an instance in any other session writes ServerCmd.sv there to tell it to
        /// quit. Both sides depend on Helper.GetBelveTecApplicationDataPath returning the same
        /// folder.
        /// </summary>
        private void AddFileWatcherQuitCommand()
        {
            try
            {
                if (!Helper.isOSTypeServer())
                {
                    return;
                }
                string configFolderPath = Helper.GetBelveTecApplicationDataPath();
                if (System.Diagnostics.Process.GetCurrentProcess().SessionId == 0)
                {
                    var watcher = new System.IO.FileSystemWatcher();
                    watcher.Path = configFolderPath;
                    // Content writes, creations, deletions and name changes of *.sv files raise
                    // OnChanged through the three subscribed events; the Renamed event is not
                    // subscribed.
                    watcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName;
                    watcher.Filter = "*.sv";
                    watcher.Changed += OnChanged;
                    watcher.Created += OnChanged;
                    watcher.Deleted += OnChanged;
                    watcher.EnableRaisingEvents = true;
                }
                else
                {
                    // Writing this text fires the session-0 watcher's Created or Changed event,
                    // and OnChanged looks for this exact text.
                    File.WriteAllText(configFolderPath + "\\ServerCmd.sv", "QUIT_SYSTEM_SERVER_TASK");
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("AddFileWatcherQuitCommand  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// FileSystemWatcher handlers run on a thread-pool thread, not the UI thread, and one write
        /// can raise several events.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            try
            {
                string filePath = Helper.GetBelveTecApplicationDataPath() + "\\ServerCmd.sv";

                // The fixed path is read again rather than e.FullPath, so any *.sv event checks
                // ServerCmd.sv. A read while the writer still holds the file throws and is logged,
                // and a later event tries again.
                if (File.Exists(filePath))
                {
                    string contents = File.ReadAllText(filePath);
                    if (!string.IsNullOrEmpty(contents) && contents.Contains("QUIT_SYSTEM_SERVER_TASK"))
                    {
                        // Sync is stopped and the command file emptied before exiting, so a
                        // session-0 instance started later does not find the old text and quit at
                        // once. Environment.Exit ends the process with code 0 without going
                        // through Application.Shutdown.
                        StopSync(true, false, true);                        
                        File.WriteAllText(filePath, "");
                        System.Environment.Exit(0);
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OnChanged  terminalServerCmdFile:: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Three outcomes: a trial shows Upgrade Now, a non-trial user of type S sees Change Plan,
        /// and anyone else gets the item collapsed. The header tab menu and the main window menu
        /// are set alike, except that the header text starts with a space.
        /// </summary>
        internal void CheckPlan_UpgradeMenuChanges(bool istrial, string domainPlan)
        {
            try
            {
                if (istrial)
                {
                    headertabUserControl.mnuUpgradeNow.Visibility = Visibility.Visible;
                    mainApplicationWindowObject.mnuUpgradeNow.Visibility = Visibility.Visible;
                    headertabUserControl.mnuUpgradeNow.Header = " Upgrade Now";
                    mainApplicationWindowObject.mnuUpgradeNow.Header = "Upgrade Now";
                }
                else
                {
                    // A null userType throws here; the catch then skips the Istrial update and the
                    // main window call below.
                    if (CurrentSite.userType.ToUpper() == "S" && !istrial)
                    {                     
                            headertabUserControl.mnuUpgradeNow.Header = " Change Plan";
                            mainApplicationWindowObject.mnuUpgradeNow.Header = "Change Plan";
                            headertabUserControl.mnuUpgradeNow.Visibility = Visibility.Visible;
                            mainApplicationWindowObject.mnuUpgradeNow.Visibility = Visibility.Visible;                     
                    }
                    else if(!istrial)
                    {
                        headertabUserControl.mnuUpgradeNow.Visibility = Visibility.Collapsed;
                        mainApplicationWindowObject.mnuUpgradeNow.Visibility = Visibility.Collapsed;
                    }
                }
                // Updates only the in-memory document; nothing here saves it to disk.
                DocUserConfig.document.Istrial = istrial;                
                // Passes the trial-day count "7" on to MainWindow, which refreshes its admin items
                // and the trial end text from the stored end date.
                mainApplicationWindowObject.CheckPlan_UpgradeMenuChanges(istrial, domainPlan, "7");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OnChanged CheckPlan_UpgradeMenuChanges:: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// Deletes the default download folder once on a thread-pool task, then starts a
        /// System.Timers.Timer that repeats the deletion every four hours while
        /// IsAutoDestructAccount stays true. Each call creates another timer of its own.
        /// </summary>
        internal void StartAutoDestruct()
        {
            Action mangoAppsAutoDestructAction = null;

            try
            {
                if (mangoAppsAutoDestructAction == null)
                {
                    mangoAppsAutoDestructAction = new Action(() =>
                    {
                        Helper.WriteToLogFile("StartAutoDestruct", LoggingLevel.Error, null, false);
                        Helper.DeleteDownloadFolder(Constants.STR_DEFAULT_DOWNLOAD_LOCATION);
                        // 4 * 60 * 60 * 1000 = 14,400,000 ms. AutoReset defaults to true, so the
                        // timer keeps firing until OnTimedEvent stops it.
                        System.Timers.Timer destructTimer = new System.Timers.Timer(4 * 60 * 60 * 1000); // runs every 4 hours
                        destructTimer.Elapsed += OnTimedEvent;
                        destructTimer.Enabled = true;                        
                    });
                }
                Task.Run(mangoAppsAutoDestructAction);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OnChanged StartAutoDestruct:: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread because the timer has no SynchronizingObject. The flag is
        /// checked on every tick, so turning auto-delete off stops the timer at its next tick
        /// without deleting anything.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The sender is the firing timer itself, which lets the handler stop it without a
                // stored reference.
                System.Timers.Timer destructTimer = sender as System.Timers.Timer;
                if (!DocUserConfig.document.IsAutoDestructAccount)
                {
                    if (destructTimer != null)
                    {
                        destructTimer.Enabled = false;
                        destructTimer.Stop();
                    }
                    return;
                }
                Helper.WriteToLogFile("StartAutoDestruct OnTimedEvent", LoggingLevel.Error, null, false);
                Helper.DeleteDownloadFolder(Constants.STR_DEFAULT_DOWNLOAD_LOCATION);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe OnTimedEvent:: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Uses BeginInvoke so callers on any thread can show or hide the untrusted-network
        /// overlay; it returns before the change is applied.
        /// </summary>
        public void InboxHelper__TrustErrorConnection(bool Error)
        {
            try
            {
                if (Error)
                {
                    this.Dispatcher.BeginInvoke(new Action(
                            () =>
                            {
                                // The overlay control gets its back-reference to this frame before
                                // it is made visible.
                                gridUntrust.MainFrameControl = this;
                                untrustNetwork.Visibility = Visibility.Visible;
                                GoogleAnalyticsLogger.LogEvent("Untrust", "ShoeUntrustWindow", null);
                            }));

                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(
                                  () =>
                                  {
                                      untrustNetwork.Visibility = Visibility.Collapsed;
                                  }));

                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe InboxHelper__TrustErrorConnection:: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Removes the conversation by id from the chat list and from the inbox, each only if that
        /// control exists. A non-empty description also raises a presence notification built from
        /// to and description.
        /// </summary>
        internal void DeleteConvo(string convoId, string description, string to)
        {
            try
            {
                if (chatColleaguesListControl != null)
                {
                    chatColleaguesListControl.DeleteGroup(convoId);
                }
                if (InboxControl != null)
                {
                    InboxControl.DeleteGroup(convoId);
                }
                if (!string.IsNullOrEmpty(description))
                {
                    mainFrame_NotificationIcon.PresenceNotificatio(to, description, String.Empty);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe DeleteConvo:: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }
        public static object StartMangoAppsSyncLock = new object();

        private delegate void DoWorkDelegateforSync(object window);

        /// <summary>
        /// Queued on the dispatcher, so it returns at once. When the footer control exists it
        /// starts logout and then sets ShowSamalPage; otherwise it does nothing.
        /// </summary>
        internal void SAMALFAIL()
        {
            
            this.Dispatcher.BeginInvoke(new Action(
                                  () =>
                                  {
                                      try
                                      {
                                          if (footerUserControl != null)
                                          {
                                              footerUserControl.StartLogout();
                                              ShowSamalPage = true;
                                          }
                                      }
                                      catch (Exception ex)
                                      {
                                          SeldaTra.Helper.WriteToLogFile("Mainframe SAMALFAIL:: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
                                      }

                                  }));

        }

        internal void TeamHealthPage()
        {
        }

        /// <summary>
        /// Points at this instance; InitializeComponent sets it before wiring Loaded and Unloaded.
        /// </summary>
        internal MainFrame Mainframe;
        /// <summary>
        /// Root grid set as Content, with three rows: header Auto, content Star, footer Auto. The
        /// header panel stays in row 0 by default, most panels share row 1, the footer is in row 2,
        /// and the overlays span all three rows.
        /// </summary>
        internal Grid LayoutRoot;
        internal Grid gridHeaderTabs;
        internal UC_HeaderTabs headertabUserControl;
        internal Grid gridFooter;
        internal UC_FooterControl footerUserControl;
        internal Grid gridLoginControl;
        internal UC_LoginScreen loginUserControl;
        internal Grid gridNotificationmessage;
        internal UC_NotificationMessages NotificationControlMessage;
        internal Grid gridNotification;
        internal UC_NotificationHeader notificationheaderControl;
        internal UC_NotificationFeedsList NotificationControl;
        /// <summary>
        /// Shares row 1 of gridNotification with the feed list and the empty panel; children added
        /// later draw on top, so when visible this panel covers the list.
        /// </summary>
        internal Grid gridFetchWaitingAnimation;
        internal Label lblWaitProgressBar;
        internal Grid emptyNotificationPanel;
        internal TextBlock txtNotificationMessage;
        /// <summary>
        /// Four rows: header, status activity, summary filling the remaining height, then footer.
        /// </summary>
        internal Grid gridFileSync;
        internal UC_FileSyncHeader FileSyncHeader;
        internal UC_FileSyncStatusActivity FileSyncStatusActivity;
        internal UC_FileSyncSummary fileSyncControl;
        internal UC_FileSyncFooter fileSyncFooterControl;
        internal Grid GridInboxTab;
        internal Grid GridInboxControl;
        internal UC_Inbox InboxControl;
        /// <summary>
        /// Three rows: add-menu bar, invite list, then the colleague list sharing the Star row with
        /// its waiting and empty panels.
        /// </summary>
        internal Grid gridChatTab;
        internal UC_ChatAddMenuBar chatAddMenuBar;
        internal UC_InviteColleaguesListItem inviteColleaguesListControl;
        internal UC_ChatColleaguesList chatColleaguesListControl;
        internal Grid gridChatFetchWaitingAnimation;
        internal Label lblChatWaitProgressBar;
        internal Grid emptyColleaguesPanel;
        internal TextBlock txtColleaguesMessage;
        internal Grid gridLogOutAnimation;
        internal Label lblProgress;
        /// <summary>
        /// One of the overlays that span all three root rows; it is added after the tabs, so it
        /// draws above them. Its IsVisibleChanged goes to gridNetworkUnavailable_IsVisibleChanged,
        /// and its retry link calls RetryConnection_Click.
        /// </summary>
        internal Grid gridNetworkUnavailable;
        /// <summary>
        /// Centered vertically inside the overlay; it stacks the error texts, the retry link and
        /// the connecting text.
        /// </summary>
        internal Border retryingGrid;
        internal TextBlock txtError;
        internal TextBlock txtCantConnect;
        internal TextBlock txtRetryTimer;
        internal System.Windows.Documents.Hyperlink hlinkRetry;
        internal TextBlock txtConnecting;
        internal Grid gridReconnectSession;
        internal CircularProgressBar ProgressBarHuddle;
        /// <summary>
        /// Message strips like this one sit in content row 1, aligned to the top, so they cover
        /// only the top of the active tab.
        /// </summary>
        internal Grid gridMessage;
        internal Border MessagePanel;
        internal TextBlock txtMessage;
        /// <summary>
        /// Holds a text and an image; releasing the left mouse button on the image calls
        /// Image_MouseLeftButtonUp.
        /// </summary>
        internal Grid gridUpgradeMessage;
        internal Border MessagePanelUpgrade;
        internal TextBlock txtMessageUpgrade;
        internal Grid gridInviteCollMessage;
        internal Border MessagePanelinvite;
        internal TextBlock txtMessageinvite;
        internal Grid gridImportContatsMessage;
        internal Border MessagePanelImportContats;
        internal TextBlock txtMessageImportContats;
        internal Grid gridComposeMessage;
        internal Border MessagecomposePanel;
        internal TextBlock txtcomposeMessage;
        /// <summary>
        /// The status bars share content row 1 and are aligned to its bottom edge, above the footer
        /// row.
        /// </summary>
        internal Grid gridStatusBar;
        internal UC_FileStatusBar fileStatusBar;
        internal Grid griduploadStatusBar;
        internal UC_FileStatusBar uploadfileStatusBar;
        internal Grid griddownloadStatusBar;
        internal UC_FileStatusBar downloadfileStatusBar;
        internal Grid gridDeleteStatusBar;
        internal UC_DeleteProgressBar deletefileStatusBar;
        internal Grid gridUploadNewVersionStatusBar;
        internal UC_FileStatusBar uploadNewVersionfileStatusBar;
        internal Grid gridPleaseWait;
        internal Label lblFetching;
        /// <summary>
        /// An empty overlay spanning all three rows, collapsed at start.
        /// </summary>
        internal Grid gridDim;
        /// <summary>
        /// Last child of LayoutRoot, so it draws above everything else when
        /// InboxHelper__TrustErrorConnection makes it visible.
        /// </summary>
        internal Grid untrustNetwork;
        internal UC_Untrust gridUntrust;

        /// <summary>
        /// Builds the layout of the main frame.
        /// </summary>
        public void InitializeComponent()
        {
            Mainframe = this;
            Mainframe.Loaded += Mainframe_Loaded;
            Mainframe.Unloaded += Mainframe_Unloaded;

            LayoutRoot = new Grid();

            gridHeaderTabs = new Grid();
            headertabUserControl = new UC_HeaderTabs();
            gridHeaderTabs.Children.Add(headertabUserControl);
            LayoutRoot.Children.Add(gridHeaderTabs);

            gridFooter = new Grid();
            footerUserControl = new UC_FooterControl();
            gridFooter.Children.Add(footerUserControl);
            LayoutRoot.Children.Add(gridFooter);

            gridLoginControl = new Grid();
            loginUserControl = new UC_LoginScreen();
            gridLoginControl.Children.Add(loginUserControl);
            LayoutRoot.Children.Add(gridLoginControl);

            gridNotificationmessage = new Grid();
            NotificationControlMessage = new UC_NotificationMessages();
            gridNotificationmessage.Children.Add(NotificationControlMessage);
            LayoutRoot.Children.Add(gridNotificationmessage);

            gridNotification = new Grid();
            notificationheaderControl = new UC_NotificationHeader();
            NotificationControl = new UC_NotificationFeedsList();
            gridFetchWaitingAnimation = new Grid();
            lblWaitProgressBar = new Label();
            gridFetchWaitingAnimation.Children.Add(lblWaitProgressBar);
            emptyNotificationPanel = new Grid();
            txtNotificationMessage = new TextBlock();
            emptyNotificationPanel.Children.Add(txtNotificationMessage);
            gridNotification.Children.Add(notificationheaderControl);
            gridNotification.Children.Add(NotificationControl);
            gridNotification.Children.Add(gridFetchWaitingAnimation);
            gridNotification.Children.Add(emptyNotificationPanel);
            LayoutRoot.Children.Add(gridNotification);

            gridFileSync = new Grid();
            FileSyncHeader = new UC_FileSyncHeader();
            FileSyncStatusActivity = new UC_FileSyncStatusActivity();
            fileSyncControl = new UC_FileSyncSummary();
            fileSyncFooterControl = new UC_FileSyncFooter();
            gridFileSync.Children.Add(FileSyncHeader);
            gridFileSync.Children.Add(FileSyncStatusActivity);
            gridFileSync.Children.Add(fileSyncControl);
            gridFileSync.Children.Add(fileSyncFooterControl);
            LayoutRoot.Children.Add(gridFileSync);

            GridInboxTab = new Grid();
            GridInboxControl = new Grid();
            InboxControl = new UC_Inbox();
            GridInboxControl.Children.Add(InboxControl);
            GridInboxTab.Children.Add(GridInboxControl);
            LayoutRoot.Children.Add(GridInboxTab);

            gridChatTab = new Grid();
            chatAddMenuBar = new UC_ChatAddMenuBar();
            inviteColleaguesListControl = new UC_InviteColleaguesListItem();
            chatColleaguesListControl = new UC_ChatColleaguesList();
            gridChatFetchWaitingAnimation = new Grid();
            lblChatWaitProgressBar = new Label();
            gridChatFetchWaitingAnimation.Children.Add(lblChatWaitProgressBar);
            emptyColleaguesPanel = new Grid();
            txtColleaguesMessage = new TextBlock();
            emptyColleaguesPanel.Children.Add(txtColleaguesMessage);
            gridChatTab.Children.Add(chatAddMenuBar);
            gridChatTab.Children.Add(inviteColleaguesListControl);
            gridChatTab.Children.Add(chatColleaguesListControl);
            gridChatTab.Children.Add(gridChatFetchWaitingAnimation);
            gridChatTab.Children.Add(emptyColleaguesPanel);
            LayoutRoot.Children.Add(gridChatTab);

            gridLogOutAnimation = new Grid();
            lblProgress = new Label();
            gridLogOutAnimation.Children.Add(lblProgress);
            LayoutRoot.Children.Add(gridLogOutAnimation);

            gridNetworkUnavailable = new Grid();
            gridNetworkUnavailable.IsVisibleChanged += gridNetworkUnavailable_IsVisibleChanged;
            retryingGrid = new Border();
            StackPanel retryPanel = new StackPanel();
            txtError = new TextBlock();
            txtCantConnect = new TextBlock();
            txtRetryTimer = new TextBlock();
            hlinkRetry = new System.Windows.Documents.Hyperlink();
            hlinkRetry.Click += RetryConnection_Click;
            TextBlock retryLinkText = new TextBlock();
            retryLinkText.Inlines.Add(hlinkRetry);
            txtConnecting = new TextBlock();
            retryPanel.Children.Add(txtError);
            retryPanel.Children.Add(txtCantConnect);
            retryPanel.Children.Add(txtRetryTimer);
            retryPanel.Children.Add(retryLinkText);
            retryPanel.Children.Add(txtConnecting);
            retryingGrid.Child = retryPanel;
            gridNetworkUnavailable.Children.Add(retryingGrid);
            LayoutRoot.Children.Add(gridNetworkUnavailable);

            gridReconnectSession = new Grid();
            ProgressBarHuddle = new CircularProgressBar();
            gridReconnectSession.Children.Add(ProgressBarHuddle);
            LayoutRoot.Children.Add(gridReconnectSession);

            gridMessage = new Grid();
            MessagePanel = new Border();
            txtMessage = new TextBlock();
            MessagePanel.Child = txtMessage;
            gridMessage.Children.Add(MessagePanel);
            LayoutRoot.Children.Add(gridMessage);

            gridUpgradeMessage = new Grid();
            MessagePanelUpgrade = new Border();
            Grid upgradeMessageContent = new Grid();
            txtMessageUpgrade = new TextBlock();
            Image upgradeMessageImage = new Image();
            upgradeMessageImage.MouseLeftButtonUp += Image_MouseLeftButtonUp;
            upgradeMessageContent.Children.Add(txtMessageUpgrade);
            upgradeMessageContent.Children.Add(upgradeMessageImage);
            MessagePanelUpgrade.Child = upgradeMessageContent;
            gridUpgradeMessage.Children.Add(MessagePanelUpgrade);
            LayoutRoot.Children.Add(gridUpgradeMessage);

            gridInviteCollMessage = new Grid();
            MessagePanelinvite = new Border();
            txtMessageinvite = new TextBlock();
            MessagePanelinvite.Child = txtMessageinvite;
            gridInviteCollMessage.Children.Add(MessagePanelinvite);
            LayoutRoot.Children.Add(gridInviteCollMessage);

            gridImportContatsMessage = new Grid();
            MessagePanelImportContats = new Border();
            txtMessageImportContats = new TextBlock();
            MessagePanelImportContats.Child = txtMessageImportContats;
            gridImportContatsMessage.Children.Add(MessagePanelImportContats);
            LayoutRoot.Children.Add(gridImportContatsMessage);

            gridComposeMessage = new Grid();
            MessagecomposePanel = new Border();
            txtcomposeMessage = new TextBlock();
            MessagecomposePanel.Child = txtcomposeMessage;
            gridComposeMessage.Children.Add(MessagecomposePanel);
            LayoutRoot.Children.Add(gridComposeMessage);

            gridStatusBar = new Grid();
            fileStatusBar = new UC_FileStatusBar();
            gridStatusBar.Children.Add(fileStatusBar);
            LayoutRoot.Children.Add(gridStatusBar);

            griduploadStatusBar = new Grid();
            uploadfileStatusBar = new UC_FileStatusBar();
            griduploadStatusBar.Children.Add(uploadfileStatusBar);
            LayoutRoot.Children.Add(griduploadStatusBar);

            griddownloadStatusBar = new Grid();
            downloadfileStatusBar = new UC_FileStatusBar();
            griddownloadStatusBar.Children.Add(downloadfileStatusBar);
            LayoutRoot.Children.Add(griddownloadStatusBar);

            gridDeleteStatusBar = new Grid();
            deletefileStatusBar = new UC_DeleteProgressBar();
            gridDeleteStatusBar.Children.Add(deletefileStatusBar);
            LayoutRoot.Children.Add(gridDeleteStatusBar);

            gridUploadNewVersionStatusBar = new Grid();
            uploadNewVersionfileStatusBar = new UC_FileStatusBar();
            gridUploadNewVersionStatusBar.Children.Add(uploadNewVersionfileStatusBar);
            LayoutRoot.Children.Add(gridUploadNewVersionStatusBar);

            gridPleaseWait = new Grid();
            lblFetching = new Label();
            gridPleaseWait.Children.Add(lblFetching);
            LayoutRoot.Children.Add(gridPleaseWait);

            gridDim = new Grid();
            LayoutRoot.Children.Add(gridDim);

            untrustNetwork = new Grid();
            gridUntrust = new UC_Untrust();
            untrustNetwork.Children.Add(gridUntrust);
            LayoutRoot.Children.Add(untrustNetwork);

            // Header, content and footer rows; the tabs and the login screen share the content
            // row, the busy and error overlays cover all three, and what the code shows on demand
            // starts hidden.
            AddRows(LayoutRoot, GridLength.Auto, new GridLength(1, GridUnitType.Star), GridLength.Auto);
            InRow(1, gridLoginControl, gridNotificationmessage, gridNotification, gridFileSync, GridInboxTab, gridChatTab, gridMessage, gridUpgradeMessage, gridInviteCollMessage, gridImportContatsMessage, gridComposeMessage,
                gridStatusBar, griduploadStatusBar, griddownloadStatusBar, gridDeleteStatusBar, gridUploadNewVersionStatusBar);
            InRow(2, gridFooter);
            foreach (FrameworkElement overlay in new FrameworkElement[] { gridLogOutAnimation, gridNetworkUnavailable, gridReconnectSession, gridPleaseWait, gridDim, untrustNetwork })
            {
                Grid.SetRowSpan(overlay, 3);
            }
            foreach (FrameworkElement strip in new FrameworkElement[] { gridMessage, gridUpgradeMessage, gridInviteCollMessage, gridImportContatsMessage, gridComposeMessage })
            {
                strip.VerticalAlignment = VerticalAlignment.Top;
            }
            foreach (FrameworkElement bar in new FrameworkElement[] { gridStatusBar, griduploadStatusBar, griddownloadStatusBar, gridDeleteStatusBar, gridUploadNewVersionStatusBar })
            {
                bar.VerticalAlignment = VerticalAlignment.Bottom;
            }
            AddRows(gridNotification, GridLength.Auto, new GridLength(1, GridUnitType.Star));
            InRow(1, NotificationControl, gridFetchWaitingAnimation, emptyNotificationPanel);
            AddRows(gridFileSync, GridLength.Auto, GridLength.Auto, new GridLength(1, GridUnitType.Star), GridLength.Auto);
            InRow(1, FileSyncStatusActivity);
            InRow(2, fileSyncControl);
            InRow(3, fileSyncFooterControl);
            AddRows(gridChatTab, GridLength.Auto, GridLength.Auto, new GridLength(1, GridUnitType.Star));
            InRow(1, inviteColleaguesListControl);
            InRow(2, chatColleaguesListControl, gridChatFetchWaitingAnimation, emptyColleaguesPanel);
            retryingGrid.VerticalAlignment = VerticalAlignment.Center;
            foreach (UIElement hidden in new UIElement[] { gridHeaderTabs, gridFooter, gridNotificationmessage, gridNotification, gridFetchWaitingAnimation, emptyNotificationPanel, gridFileSync, GridInboxTab, gridChatTab,
                gridChatFetchWaitingAnimation, emptyColleaguesPanel, gridNetworkUnavailable, gridReconnectSession, gridMessage, gridUpgradeMessage, gridInviteCollMessage, gridImportContatsMessage,
                gridUploadNewVersionStatusBar, gridPleaseWait, gridDim, untrustNetwork })
            {
                hidden.Visibility = Visibility.Collapsed;
            }

            Content = LayoutRoot;
        }

        /// <summary>
        /// Appends one RowDefinition per height in the given order. A grid that already has rows
        /// gets more added rather than replaced.
        /// </summary>
        private static void AddRows(Grid grid, params GridLength[] heights)
        {
            foreach (GridLength height in heights)
            {
                grid.RowDefinitions.Add(new RowDefinition() { Height = height });
            }
        }

        /// <summary>
        /// Sets the attached Grid.Row on each element, which takes effect only for children of a
        /// Grid. An index beyond the defined rows is placed in the last row.
        /// </summary>
        private static void InRow(int row, params UIElement[] elements)
        {
            foreach (UIElement element in elements)
            {
                Grid.SetRow(element, row);
            }
        }

        private delegate void DoLogWork();

        private delegate void DoUpdateUIDelegate();

        private delegate void DoWorkDelegate();

        private delegate void DoWorkDownLoadImage(string pstrURL,System.Windows.Controls.Image pimgControl,string pstrFileName);

        private delegate void DoWorkOneArgDelegate(string relativePath,bool openLink);
        private delegate void DoWorkOneArgDelegate1(string errormessage);
        private delegate void DoWorkOneArgDelegateSyncUI(string errormessage);

        private delegate void DoWorkTwoArgDelegate(bool confirmation, bool rootFolderSelected, string syncParameters, DataTable pendingFolderDataTable);


        public delegate void InvalidSessionReceivedonPush();

        public delegate void UpdateDelegate();

        public delegate void UpdateNotificationUIDelegate();

        private delegate void UpdateUIDelegate();

        public delegate void UpdaterDelegate(string failMessage, string successMessage);

        public delegate void UpdaterDelegateNew();
    }
}
