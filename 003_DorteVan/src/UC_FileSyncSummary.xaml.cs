/*
 * Drives the sync summary panel. A one-second DispatcherTimer reads the shared status values in
 * Utility.Constants and paints the status label, icon, progress text and menu states on
 * MainFrameControl, and on each tick it starts a worker thread that moves newly added rows from
 * the shared FENRODORSYNC_ACTIVITY table into the list's own UI table. Readers of that shared
 * table lock it, take a filtered copy through GetQuery, and call AcceptChanges, so that
 * GetChanges(Added) on the next pass returns only rows added since. The live list shows at most
 * Fetchcount rows, newest first, loads older pages when scrolled to the bottom, and a separate
 * search fills FilteredList. A second table, mdtSyncDirectoryListing, holds one row per synced
 * folder built from FileUtilities.FenrodorSyncedFolderList, and StartSync/EndSync messages update
 * its status codes and the notification icon. Linking the computer goes through a JSON connector
 * whose response handlers unsubscribe themselves and finish on the dispatcher.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using SeldaTra;
using Utility = SeldaTra;
using DorteVan.HelperClasses;
using System.Text;
using System.Collections;
using System.Runtime.InteropServices;
using System.Data;
using DorteVan.WPFWindow;
using System.Threading;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_FileSyncSummary.xaml
    /// </summary>
    public partial class UC_FileSyncSummary : System.Windows.Controls.UserControl
    {
         /// <summary>
        /// Declare the variables
        /// </summary>
        private MainFrame mobjMainFrameControl = null;
        /// <summary>
        /// Host frame that nearly every method here uses for its dispatcher, status widgets and
        /// menus. It has to be assigned before the control loads, because the Loaded handler
        /// already calls MenuStatus, which dereferences it; a null there only ends in a logged
        /// exception.
        /// </summary>
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }
        /// <summary>
        /// Shared resource lookup, read for the button colour in refreshResourceBundleUI and for
        /// the application title in ShowDeleteSummaryWindow.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Raises dispatcherTimer_Tick once a second after StartTimer runs. Its IsEnabled flag is
        /// also what startSyncStatusThread and Start_Sync test to avoid starting the summary a
        /// second time. It is created with the control, so its ticks run on the dispatcher of the
        /// thread that built the control.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer SyncdispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Hides the alert grid. SetAlertMessage puts a fresh five-second timer in this field on
        /// every call, and the tick handler stops whichever instance the field holds at that
        /// moment.
        /// </summary>
        public DispatcherTimer MessageInvitecollGridHideTimer;
        /// <summary>
        /// Parameterless delegate queued through Dispatcher.BeginInvoke so that
        /// updateSyncUIAfterConfigure runs on the UI thread.
        /// </summary>
        private delegate void DoDelegate();
        /// <summary>
        /// Same shape, used to queue updateSyncUI on the dispatcher after the folder table is
        /// rebuilt.
        /// </summary>
        private delegate void DoWorkDelegate();
        /// <summary>
        /// Runs GetScrollNextData on a thread-pool thread through BeginInvoke, passing the list box
        /// that raised the scroll.
        /// </summary>
        private delegate void DoWorkOneArgDelegate(System.Windows.Controls.ListBox TabListbox);
        /// <summary>
        /// Carries the link result into UpdateUI through Dispatcher.BeginInvoke; the string is
        /// either "success" or the error text to show.
        /// </summary>
        private delegate void DoWorkOneArgDelegate1(string errormessage);
        /// <summary>
        /// Runs CallLinkAPI asynchronously with its source tag, so the button handler returns at
        /// once.
        /// </summary>
        private delegate void DoWorkOneArgsyncDelegate(string message);
        /// <summary>
        /// Runs the footer control's doLogout asynchronously when the server reports a suspended
        /// domain or a deactivated user.
        /// </summary>
        private delegate void UpdateNotificationUIDelegate();
        /// <summary>
        /// Counts page loads triggered by scrolling. It starts at 1, GetScrollNextData raises it
        /// before each load, and syncList_ScrollChanged stops requesting pages once it equals 5000.
        /// </summary>
        public int offsetValue = 1;
        /// <summary>
        /// Page size and cap. The first load and each scroll fetch add up to this many rows,
        /// UpdateSyncSummaryRows trims the live list back to it, and GetScrollNextData fetches only
        /// while the list holds fewer rows.
        /// </summary>
        private int Fetchcount = 100;
        /// <summary>
        /// Gate for createSyncFolderList. The folder table is rebuilt only while this is true, and
        /// the rebuild sets it to false, so a caller must set it true again to force the next
        /// rebuild.
        /// </summary>
        public bool isSyncFolderListUpdated = true;
        /// <summary>
        /// Serializes updatecurrentSyncingFolder, which can receive StartSync and EndSync messages
        /// from more than one thread.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Set just before GetNRowsFromDataTable appends a scroll page and cleared on each of that
        /// method's exits. The scroll handler makes no new page request while it is true.
        /// </summary>
        bool isInScrollBarFetchingList = false;
        /// <summary>
        /// Written by NetworkChange_NetworkAvailabilityChanged. The timer tick reads
        /// MainFrameControl.isNetworkAvailable instead of this field.
        /// </summary>
        public bool isNetworkAvailable = true;
        /// <summary>
        /// Public DataTable For FenroDor Sync Summar
        /// </summary>
        public System.Data.DataTable mdtSyncDirectoryListing;
        /// <summary>
        /// Working reference to the ArrayList of the folder entry being handled: index 0 holds the
        /// id or drive letter, 1 the local path and 2 the status code. Writes through this field
        /// change the stored entry itself.
        /// </summary>
        private System.Collections.ArrayList marrSyncedFolder;
        private long speed = (long)0;
        /// <summary>
        /// Written by the RefreshSyncUI worker thread with the current file count after each merge
        /// of rows.
        /// </summary>
        private int previousFileNo = 0;
        /// <summary>
        /// Holds the delayed-check thread started in syncAdvSetupWindow_Closed. The other methods
        /// that start threads store them in local variables of the same name instead.
        /// </summary>
        Thread lthrSearchThread;
        /// <summary>
        /// Row whose share button was shown last, so that the next mouse move can collapse it
        /// again. ClearData resets it.
        /// </summary>
        DataRowView lastButtonVisibleItem = null;

        /// <summary>
        /// Shlwapi existence test. It is called with a \\?\ prefix so that paths longer than the
        /// classic length limit still resolve.
        /// </summary>
        [DllImport("Shlwapi.dll", EntryPoint = "PathFileExists", CharSet = CharSet.Unicode)]
        private static extern bool PathFileExists(string path);

        /// <summary>
        /// True only for an existing directory. The double-click handler uses it to choose between
        /// selecting an item in Explorer and opening a folder.
        /// </summary>
        [DllImport("Shlwapi.dll", EntryPoint = "PathIsDirectory", CharSet = CharSet.Unicode)]
        private static extern bool PathIsDirectory(string path);

        /// <summary>
        /// Fills the buffer with the short 8.3 form of a path. It is used for paths of 255
        /// characters or more, so that the argument handed to Explorer stays short.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = CharSet.Unicode)]
        private static extern uint GetShortPathName(string path, StringBuilder shortPath, int size);


        /// <summary>
        /// Initialise the FenroDorSyncSummary control
        /// </summary>
        public UC_FileSyncSummary()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it writes to btnConfigureSync and tblk1,
            // which exist only once the XAML has been loaded.
            refreshResourceBundleUI();
            // Menu headers are set on Loaded rather than here, because MainFrameControl is not
            // assigned while the constructor runs.
            this.Loaded += UC_FileSyncSummary_Loaded;
        }
        public void startSyncStatusThread()
        {
            // Skipped while the timer is already running, so a repeated call neither rebuilds the
            // list nor restarts the timer.
            if (!SyncdispatcherTimer.IsEnabled)
            {
                // The table build runs off the UI thread, and startSummaryProcess marshals each UI
                // step back through MainFrameControl.Dispatcher.Invoke. This thread is kept in a
                // local variable and is not stored in the field.
                Thread lthrSearchThread = new Thread(delegate()
                {
                    startSummaryProcess();
                });
                // STA apartment, as for the other worker threads in this class, since WPF objects
                // can only be created on STA threads.
                lthrSearchThread.SetApartmentState(ApartmentState.STA);
                lthrSearchThread.Start();
            }
        }
        private void UC_FileSyncSummary_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refreshes the pause/resume caption and the related menu states each time the
                // control enters the visual tree; failures are only logged.
                MenuStatus();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: FenroDorSyncSummary_Loaded()" + ex.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Initialise the FenroDorSyncSummary control
        /// </summary>
        public void startSummaryProcess()
        {
            try
            {
                // Builds the first page before the timer starts, so the first tick's
                // UpdateSyncSummaryRows sees only rows added after this load's AcceptChanges.
                CreateDataTable();
                // Invoke blocks this worker until the UI work finishes, so startSummaryProcess
                // returns only after the timer is running.
                MainFrameControl.Dispatcher.Invoke(
       new Action(() =>
       {
           try
           {
               // Placeholder text that the first tick replaces, at most one second later.
               MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = "Please wait..";

               StartTimer();

               // Enter on the list opens the selected item in the same way as a double click. The
               // handler is attached on every call of this method.
               syncList.KeyUp += new System.Windows.Input.KeyEventHandler(syncList_KeyUp);
               // The retry menu state is decided only when the activity table already has its
               // activity column. The menu is enabled unless the shared status is exactly "Sync
               // Paused".
               if (Utility.Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("activity"))
               {
                   if (Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS != "Sync Paused")
                   {
                       MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = true;
                   }
                   else
                   {
                       MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                   }
               }

           }
           catch (Exception Ex)
           {
               Helper.WriteToLogFile("UC_FileSyncSummary.cs  startSummaryProcess Ex_" + Ex.Message, LoggingLevel.Error, null, false);
           }

       }));

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: startSummaryProcess()" + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// Start Timer
        /// </summary>
        public void StartTimer()
        {
            try
            {
                // Stops a running timer first, so that a restart begins a fresh one-second
                // interval.
                if (SyncdispatcherTimer != null)
                {
                    if (SyncdispatcherTimer.IsEnabled)
                    {
                        SyncdispatcherTimer.Stop();
                    }
                }
                // Removing before adding leaves exactly one subscription however often StartTimer
                // runs. Removal through a new delegate works because delegates compare equal by
                // target and method.
                SyncdispatcherTimer.Tick -= new EventHandler(dispatcherTimer_Tick);
                SyncdispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                // One-second interval: 0 days, 0 hours, 0 minutes, 1 second and 0 milliseconds.
                SyncdispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
                SyncdispatcherTimer.Start();
                return;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: StartTimer()" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// when timer tick event on every second
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Status is painted only when sync is configured, the user is logged in (state 1)
                // and the frame reports both network and socket as available. Otherwise the lower
                // branches show login or configure prompts; when sync is configured and the user
                // is logged in but offline, this tick changes nothing.
                if (MainFrame.isFenroDorSyncConfigured && (Utility.Constants.loggedInState == 1) && MainFrameControl.isNetworkAvailable && MainFrameControl.isSocketAvailable) // mango sync configured and user logged in
                {
                    // The window flag says paused, or the status is paused or resuming. The paused
                    // icon is shown in all three cases, and the code then decides between the
                    // pause reason and "Sync Resuming".
                    if (MainFrameControl.mainApplicationWindowObject.pause || Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Paused" || Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Resuming") // If sync paused
                    {
                        MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/Common/sync_paused.png", UriKind.Absolute);

                        if (Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Paused" || MainFrameControl.mainApplicationWindowObject.pause)
                        {
                            // With the disk check on, free space at or below SyncDiskSpaceLimit
                            // replaces the shown reason with the insufficient-space text.
                            // Otherwise the current status text is kept as the reason.
                            if (MainFrameControl.ISSyncDiskSpaceLimitCheck)
                            {
                                if (MainFrameControl.GetFenroDorFileLocalDriveSyncSpace() <= MainFrameControl.SyncDiskSpaceLimit)
                                {
                                    Utility.Constants.FENRODORSYNC_PAUSED_STATUS = "Insufficent Disk Space (less than 5GB space left) Kindly make space and use 'Resume Sync' to restart syncing.";

                                }
                                else
                                {
                                    Utility.Constants.FENRODORSYNC_PAUSED_STATUS = Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                                    
                                }
                            }
                            else
                            {
                                Utility.Constants.FENRODORSYNC_PAUSED_STATUS = Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                            }
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Utility.Constants.FENRODORSYNC_PAUSED_STATUS;
                            // Written after the label, so that a pause signalled only by the
                            // window flag also leaves the shared status at "Sync Paused" for later
                            // ticks and for startSummaryProcess.
                            Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Paused";

                        }
                        else
                        {
                            // Reached only when the status is "Sync Resuming" and the window flag
                            // is off.
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = "Sync Resuming";
                        }

                    }
                    else // started
                    {
                        // Both sizes are normalised to KB before they are passed on, so progress
                        // and maximum use the same unit; for example, 2.5 MB becomes 2560 KB.
                        decimal totalFilesizeinKB = GetDataKB(Utility.Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE, Utility.Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE_TYPE);
                        decimal currentsentFilesizeinKB = GetDataKB(Utility.Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE, Utility.Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE_TYPE);

                        // Also starts the background merge of rows, so new activity rows reach the
                        // list once per tick while syncing runs.
                        RefreshSyncUI(currentsentFilesizeinKB, totalFilesizeinKB);

                        // Three outcomes: "Up to date" also stamps the last sync time in the
                        // header, the error status shows the prepared summary string, and any
                        // other status is shown as it stands, with the syncing icon.
                        if (Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Up to date")
                        {
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = "Up to date";
                            MainFrameControl.FileSyncStatusActivity.setLastSyncTimeToHeader();
                            MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/Common/sync_done.png", UriKind.Absolute);

                        }
                        else if (Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Error in sync - ")
                        {         
                            // The error label shows SUMMARYERRORSYNCSTRING instead of the raw
                            // status, and its icon is loaded with UriKind.RelativeOrAbsolute.
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Utility.Constants.SUMMARYERRORSYNCSTRING;
                            MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/sync_done.png", UriKind.RelativeOrAbsolute);
                        }
                        else
                        {
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                            MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);
                        }
                        // While sync runs, both recovery menus are re-enabled, in case an earlier
                        // tick in a logged-out or unconfigured state turned them off.
                        if (!MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled)
                        {
                            MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = true;
                        }
                        if (!MainFrameControl.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled)
                        {
                            MainFrameControl.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = true;
                        }
                    }

                }
                else if (!MainFrame.isFenroDorSyncConfigured)
                {
                    // Not configured: the label prompts either for login or for configuration.
                    // Both recovery menus stay off, since nothing is being synced yet.
                    if (Utility.Constants.loggedInState == 0) // not user logged in
                    {
                        MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = string.Format("Please login to link this computer to {0} Sync.", "OfficeChat");
                        MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                        MainFrameControl.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = false;

                    }
                    else // User logged in
                    {

                        MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = "Configure Sync to start syncing";
                        MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                        MainFrameControl.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = false;
                    }
                }
                else
                {
                    // Configured, but the first condition failed. Only a logged-out user gets a
                    // message here; a lost network or socket leaves the previous text in place.
                    if (Utility.Constants.loggedInState == 0) // not user logged in
                    {
                        MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = string.Format("Please login to link this computer to {0} Sync.", "OfficeChat");
                        MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                        MainFrameControl.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = false;
                    }

                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: dispatcherTimer_Tick()" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Refreshes the sync UI.
        /// </summary>
        public void RefreshSyncUI(decimal progressValue, decimal progressMaxValue)
        {
            try
            {
                // While the status mentions scanning, the progress line shows the current
                // operation. While it starts with "Preparing to sync - ", the line is blank.
                // Otherwise the line shows the remaining-time text once a total file count is
                // known.
                if (MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text.Contains("Scanning"))
                {
                    MainFrameControl.FileSyncStatusActivity.lblSyncProgress.Text = SeldaTra.Constants.FENRODORSYNC_CURRENT_OPERATION;
                }
                else if (!MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text.StartsWith("Preparing to sync - "))
                {
                    MainFrameControl.FileSyncStatusActivity.lblSyncProgress.Text = "";
                    // The line is made visible only when both KB values are positive. For example,
                    // 0 of 2560 leaves its visibility as it was.
                    if (progressValue > 0 && progressMaxValue > 0)
                    {
                        MainFrameControl.FileSyncStatusActivity.lblSyncProgress.Visibility = Visibility.Visible;
                    }

                    if (Utility.Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT > 0)
                    {
                        MainFrameControl.FileSyncStatusActivity.lblSyncProgress.Text = Utility.Constants.FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME;
                    }
                }
                else
                {
                    MainFrameControl.FileSyncStatusActivity.lblSyncProgress.Text = "";
                }

                // Each tick starts a new STA thread that merges the added rows off the UI thread.
                // If one run is slow, the next tick's thread waits on the same activity-table
                // lock.
                Thread lthrSearchThread = new Thread(delegate()
                {
                    UpdateSyncSummaryRows();

                    // Recorded only after the merge has finished.
                    previousFileNo = Utility.Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILECOUNT;
                });
                lthrSearchThread.SetApartmentState(ApartmentState.STA);
                lthrSearchThread.Start();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: RefreshSyncUI()" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// return file size in KB
        /// </summary>
        /// <param name="data"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private decimal GetDataKB(decimal data, string type)
        {
            // Unit names match case-insensitively. KB passes through unchanged, MB is multiplied
            // by 1024 and GB by 1024 twice, so 1 GB gives 1048576. Any other unit name returns the
            // number unchanged, and a null unit throws; the timer tick catches and logs that
            // exception.
            switch (type.ToUpper())
            {
                case "KB":
                    {
                        return data;
                    }
                case "MB":
                    {
                        return data * 1024;
                    }
                case "GB":
                    {
                        return data * 1024 * 1024;
                    }
            }
            return data;
        }
        private void syncList_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter reuses the double-click path with null event args; that handler reads only the
            // sender.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                syncList_MouseDoubleClick(sender, null);
            }
        }
        /// <summary>
        /// On double clicking the particular item from the Sync Summary window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void syncList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The sender is the ListView; with no selected item the handler does nothing.
                ListView lobjListview = sender as ListView;
                if (lobjListview.SelectedItems.Count > 0)
                {
                    DataRowView rowView = (DataRowView)lobjListview.SelectedItems[0];
                    System.Data.DataRow row = rowView.Row;
                    string path = row["path"].ToString();
                    // Dismisses any alert still showing before a new item is opened or reported.
                    MessageInvitecollGridHideTimer_Tick(null, null);
                    int location = path.Length;
                    // The \\?\ prefix lets the Shlwapi calls handle long paths. Anything that is
                    // not an existing directory takes this branch, which asks Explorer to open the
                    // parent folder with the item selected.
                    if (!PathIsDirectory(@"\\?\" + path))
                    {
                        // Below 255 characters the path is used after doubled backslashes are
                        // collapsed; for example, C:\Sync\\docs\a.txt becomes C:\Sync\docs\a.txt.
                        if (location < 255)
                        {
                            if (path.Contains(@"\\"))
                            {
                                path = path.Replace(@"\\", @"\");
                            }
                        }
                        else
                        {
                            // Longer paths are replaced by their short form, so that the Explorer
                            // argument stays short.
                            StringBuilder shortPath = new StringBuilder(path.Length + 1);
                            GetShortPathName(@"\\?\" + path, shortPath, shortPath.Capacity);
                            path = shortPath.ToString();
                        }
                        // The path is quoted so that spaces survive. The argument then reads
                        // /select, "path", which makes Explorer open the containing folder with
                        // the item highlighted.
                        path = "\"" + path + "\"";
                        string argument = "/select, " + path;
                        try
                        {
                            Process.Start("explorer.exe", argument);
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("syncList_MouseDoubleClick ex_1::" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
                        }
                        return;
                    }
                    // An existing directory is opened directly in Explorer. The same length rules
                    // apply as above, but the path gets no /select and no quotes.
                    if (PathFileExists(@"\\?\" + path))
                    {
                        if (location < 255)
                        {
                            if (path.Contains(@"\\"))
                            {
                                path = path.Replace(@"\\", @"\");
                            }
                        }
                        else
                        {
                            StringBuilder shortPath = new StringBuilder(path.Length + 1);
                            GetShortPathName(@"\\?\" + path, shortPath, shortPath.Capacity);
                            path = shortPath.ToString();
                        }

                        try
                        {
                            Process.Start("explorer.exe", path);
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("syncList_MouseDoubleClick ex_2::" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
                        }
                        return;
                    }
                    
                    // Fallback message. Any dot in the full path, even one in a parent folder
                    // name, picks the file wording; for example, C:\Sync\v1.2\Reports is reported
                    // as a file.
                    int IndexOfDot = path.LastIndexOf('.') + 1;
                    string strmessage;
                    if (IndexOfDot != 0)
                    {
                        strmessage = "File is no longer available";
                    }
                    else
                    {
                        strmessage = "Folder is no longer available";
                    }
                    SetAlertMessage(strmessage);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs syncList_SelectionChanged :: " + ex.Message, LoggingLevel.Error, null, true);
            }
        }     
        /// <summary>
        /// Create Datatable
        /// </summary>
        public void CreateDataTable()
        {
            try
            {
                // Skipped entirely while the shared activity table does not exist yet; the list
                // then keeps its previous DataContext.
                if (Utility.Constants.FENRODORSYNC_ACTIVITY != null)
                {
                    // Other threads add rows to and remove rows from this same table, so it stays
                    // locked while rows are selected, copied and accepted. The UI work is invoked
                    // synchronously inside the lock.
                    lock (Utility.Constants.FENRODORSYNC_ACTIVITY)
                    {
                        try
                        {
                            MainFrameControl.Dispatcher.Invoke(
                                new Action(() =>
                                {
                                    try
                                    {
                                        System.Data.DataTable dt = new System.Data.DataTable();
                                        // GetQuery applies the saved folder and status filters; an
                                        // empty query selects every row.
                                        System.Data.DataRow[] rows = Utility.Constants.FENRODORSYNC_ACTIVITY.Select(GetQuery());
                                        if (rows != null && rows.Length > 0)
                                        {
                                            // CopyToDataTable throws on an empty array, hence the
                                            // length check. With no match, dt stays an empty table
                                            // without columns, EndRow becomes -1 below, and the
                                            // copy loop never runs.
                                            dt = rows.CopyToDataTable();
                                        }

                                        // Rows are taken from the end, newest first. For example,
                                        // 250 rows give StartRow 149 and EndRow 249, so rows 249
                                        // down to 150 (100 rows) are shown. With 101 rows or
                                        // fewer, StartRow is 0 or less, GetNRowsFromDataTable
                                        // resets it to -1, and every row is shown.
                                        int StartRow = dt.Rows.Count - 1 - Fetchcount;
                                        int EndRow = StartRow + Fetchcount;
                                        // Clearing Tag re-arms paging. GetNRowsFromDataTable sets
                                        // Tag again when this page already reaches the first row.
                                        syncList.Tag = null;
                                        syncList.DataContext = GetNRowsFromDataTable(dt, null, StartRow, EndRow, syncList);

                                        // Marks all rows as unchanged, so the next
                                        // GetChanges(Added) in UpdateSyncSummaryRows returns only
                                        // rows added after this load, and no row is shown twice.
                                        Utility.Constants.FENRODORSYNC_ACTIVITY.AcceptChanges();
                                    }
                                    catch (Exception Ex)
                                    {
                                        Helper.WriteToLogFile("UC_FileSyncSummary.cs  CreateDataTable Ex_" + Ex.Message, LoggingLevel.Error, null, false);
                                    }
                                }));
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("CreateDataTable ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: CreateDataTable()" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// check for which menu is enabled or not
        /// </summary>
        public void MenuStatus()
        {
            try
            {

                // The caption names the action the menu will take: Pause while sync runs, Resume
                // while it is paused.
                if (!DocUserConfig.document.pause)
                {
                    MainFrameControl.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Pause Sync";
                }
                else if (DocUserConfig.document.pause)
                {
                    MainFrameControl.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Resume Sync";
                }

                // Hands each header menu's current enabled state to the matching MainFrame setter.
                MainFrameControl.setPauseResumeSyncMenuStatus(MainFrameControl.FileSyncHeader.mnuSyncSummary_Pause_Resume.IsEnabled);
                MainFrameControl.setForceSyncMenuStatus(MainFrameControl.FileSyncHeader.mnuForceSync.IsEnabled);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: MenuStatus()" + ex.Message, LoggingLevel.Error, null, true);
            }

        }



        private void btnConfigureSync_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Black text while hovered, back to white on leave, against the background set in
            // refreshResourceBundleUI.
            btnConfigureSync.Foreground = Brushes.Black;
        }

        private void btnConfigureSync_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnConfigureSync.Foreground = Brushes.White;
        }

        /// <summary>
        /// Configure sync button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConfigureSync_Click(object sender, RoutedEventArgs e)
        {
            // The stored account settings are read first. When the storage location is the
            // external one tested below and the user has not signed in to it, a sign-in message is
            // shown and linking stops.
            SeldaTra.AccountConfiguration docPath = new SeldaTra.AccountConfiguration(false);
            if (docPath != null)
            {
                SeldaTra.AccountDocument document = docPath.GetDocumentDetails();
                if (document != null && document.storage_location.ToUpper() == "BOX" && document.user_logged_into_box.ToUpper() == "FALSE")
                {
                    ConnectorHelper.ShowMessage(Utility.Constants.LOGINBOX, "Office Chat", "OK", "Question", mobjMainFrameControl.mainApplicationWindowObject, "", false, false, false);
                    return;
                }
            }
            // Logged in: once the frame's preconditions pass, any earlier sync history is cleared
            // and the link call runs asynchronously; its result arrives in
            // OnCallLinkSyncApiSyncSummaryResponse. Logged out: the client application is launched
            // instead.
            if (Utility.Constants.loggedInState == 1) // user logged in
            {
                bool issyncsetupcondition = MainFrameControl.checkAllSyncCondition(MainFrameControl.mainApplicationWindowObject);

                if (issyncsetupcondition)
                {
                    MainFrameControl.CheckAndClearPreviousSyncHistoryIfAny();
                    DoWorkOneArgsyncDelegate dlg = new DoWorkOneArgsyncDelegate(CallLinkAPI);
                    // BeginInvoke runs CallLinkAPI on a thread-pool thread so the click handler
                    // returns at once. The "SyncSummary" tag selects the response handler.
                    dlg.BeginInvoke("SyncSummary", null, null);
                }
            }
            else
            {
                SeldaTra.Helper.launchFenroDorClientApplication();
            }
        }

        public void StartConfigureSync()
        {
            // The sync root is created if it is missing. If creating it throws, the path is left
            // to the frame's CheckAndSetSyncFolderPathIfNotExist.
            if (!Directory.Exists(Utility.Constants.FENRODORSYNCFOLDERPATH))
            {
                try
                {
                    Directory.CreateDirectory(Utility.Constants.FENRODORSYNCFOLDERPATH);
                }
                catch (Exception)
                {
                    MainFrameControl.CheckAndSetSyncFolderPathIfNotExist();
                }
            }

            //Create the Config-Folder ID
            string fenrodorsyncFolderID = "/My Drive";
            // The empty string goes to CreateFenroDorSyncRootFolderFile. The "R" default applies
            // only to the list entry built below.
            string networkDriveLetter = string.Empty;

            // Called with the empty letter, before the default below replaces it.
            MainFrameControl.CreateFenroDorSyncRootFolderFile(networkDriveLetter);
            // Starts from an empty folder list, so the single "/My Drive" entry added below is the
            // only one that gets saved.
            FileUtilities.FenrodorSyncedFolderList.Clear();
            string fenrodorsyncPath = Utility.Constants.USERFOLDERPATH;
            fenrodorsyncPath = fenrodorsyncPath.TrimEnd('\\');
            // For example, a user folder of D:\Data\ becomes D:\Data\FenroDorSync\My Drive once
            // the trailing separator is trimmed.
            fenrodorsyncPath += "" + @"\FenroDorSync" + @"\My Drive";

            ArrayList list = new ArrayList();
            if (networkDriveLetter == string.Empty)
            {
                networkDriveLetter = "R";
            }
            // Entry layout read elsewhere: [0] id or drive letter, [1] local path, [2] status
            // code. The code "0" set here is shown by createSyncFolderList with the not-started
            // icon.
            list.Add(networkDriveLetter);
            list.Add(fenrodorsyncPath);
            list.Add("0");
            FileUtilities.FenrodorSyncedFolderList.Add(fenrodorsyncFolderID, list);

            // The button is swapped for the spinner until UpdateUI hides the spinner again.
            btnConfigureSync.Visibility = Visibility.Collapsed;
            circularProgressBarObj.Visibility = Visibility.Visible;

            MainFrameControl.CreateSyncFolderListForExplorerOperation();

            // Search and selection become usable once a folder is configured;
            // gridNotSync_IsVisibleChanged toggles the same two controls.
            MainFrameControl.FileSyncHeader.gridSearch.IsEnabled = true;
            MainFrameControl.FileSyncHeader.mnuSelect.IsEnabled = true;
        }
     
        public void CallLinkAPI(string SourceCall)
        {
            // A new connector is built for each call, for the current site's URL. Only the handler
            // matching the source is subscribed, so any other source gets no response handler.
            FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

            if (SourceCall == "SyncSummary")
            {
                lobjConnector.CallLinkSyncApiSyncSummaryResponseEvent += new FenroDorJsonConnector.NotifyCallLinkSyncApiSyncSummaryResponseEvent(OnCallLinkSyncApiSyncSummaryResponse);
            }

            else if (SourceCall == "SyncSetup")
            {
                lobjConnector.CallLinkSyncApiSyncSetupResponseEvent += new FenroDorJsonConnector.NotifyCallLinkSyncApiSyncSetupResponseEvent(OnCallLinkSyncApiSyncSetupResponse);
            }

            // Sends this computer's unique sync id. Both response handlers marshal their UI work
            // to the dispatcher themselves.
            lobjConnector.CallLinkSyncApi(Utility.Constants.SYNC_COMPUTER_UNIQUE_ID, SourceCall);
            
        }

        public void OnCallLinkSyncApiSyncSummaryResponse(object sender)
        {
           
            // The sender is the request object, which carries the connector and the raw response
            // string.
            SoldaFen lobjRequest = (SoldaFen)sender;
            // Unsubscribing keeps this handler from running again for the same connector.
            lobjRequest.mobjConnector.CallLinkSyncApiSyncSummaryResponseEvent -= new FenroDorJsonConnector.NotifyCallLinkSyncApiSyncSummaryResponseEvent(OnCallLinkSyncApiSyncSummaryResponse);
            LinkApiResponce(lobjRequest,"SyncSummary");
           
        }
        public void OnCallLinkSyncApiSyncSetupResponse(object sender)
        {
            // While the preferences window is open, it handles the setup response itself;
            // otherwise this control handles it.
            if (UC_HeaderTabs.preferenceWindow!=null)
            {
               UC_HeaderTabs.preferenceWindow.OnCallLinkSyncApiSyncSetupResponse(sender);
               return;
            }
            OnCallLinkSyncApiSyncSetupResponse_summaryCustomize(sender);
        }
        public void OnCallLinkSyncApiSyncSetupResponse_summaryCustomize(object sender)
        {
            // Queued at Background priority, so pending input and rendering run first. All control
            // updates below need the UI thread.
            MainFrameControl. Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    // The frame's ignoreSyncStatus flag is cleared as soon as any response
                    // arrives, whether it reports success or failure.
                    MainFrameControl.FileSyncStatusActivity.ignoreSyncStatus = false;
                    SoldaFen lobjRequest = (SoldaFen)sender;

                    lobjRequest.mobjConnector.CallLinkSyncApiSyncSetupResponseEvent -= new FenroDorJsonConnector.NotifyCallLinkSyncApiSyncSetupResponseEvent(OnCallLinkSyncApiSyncSetupResponse);
                    string results = lobjRequest.requestData.strResponse;
                  
                    // A non-empty response that contains an error table is checked for a suspended
                    // domain or deactivated user. On a match, logout runs asynchronously, the
                    // frame shows the error text, and nothing else below runs.
                    if (results != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(results).Tables["error"] != null)
                    {
                        DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(results);
                        bool res = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (res)
                        {
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                try
                                {
                                    UpdateNotificationUIDelegate dgnotify = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                    dgnotify.BeginInvoke(null, null);

                                    MainFrameControl.getErrorMessageString(tempDataSet);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("UC_FileSyncSummary.cs  OnCallLinkSyncApiSyncSetupResponse_summaryCustomize Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                                    return;
                                }

                            }));
                            return;
                        }
                    }

                    string strErrorMessage = "error";

                    DataSet lobjDataset = lobjRequest.mobjConnector.GetDataSetFromJSON(results);
                    // The button, spinner and folder-settings link are restored before the result
                    // is examined, so the panel is usable whichever branch follows.
                    btnConfigureSync.Visibility = Visibility.Visible;
                    circularProgressBarObj.Visibility = Visibility.Collapsed;
                    txtblkhlFolderSetting.Visibility = Visibility.Visible;

                    // A sync_user table means the link succeeded: the old local folder is
                    // archived, this computer's id is stored, and the setup window is shown
                    // modally. Its Closed event starts the delayed check in
                    // syncAdvSetupWindow_Closed.
                    if (lobjDataset.Tables.Contains("sync_user"))
                    {
                        MainFrameControl.ArchiveFenroDorLocalSyncFolder();
                        strErrorMessage = "success";

                        DocUserConfig.document.SyncUniqueId = Utility.Constants.SYNC_COMPUTER_UNIQUE_ID;

                        FenroDorSyncSetupWindow lobjSetupWindow = new FenroDorSyncSetupWindow(MainFrameControl);
                        lobjSetupWindow.Closed += new EventHandler(syncAdvSetupWindow_Closed);
                        lobjSetupWindow.Owner = MainFrameControl.mainApplicationWindowObject;
                        lobjSetupWindow.ShowDialog();

                    }
                    else
                    {
                        if (lobjDataset.Tables.Contains("error"))
                        {
                            // Shows the server's message from the first error row; without an
                            // error table a generic retry text is used.
                            strErrorMessage = lobjDataset.Tables["error"].Rows[0]["message"].ToString();
                        }
                        else
                        {
                            strErrorMessage = "Unable to link your computer at this time. Please try again!.";
                        }
                        ConnectorHelper.ShowMessage(strErrorMessage, "Office Chat", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false, false);
                    }
                }
                catch (Exception EX)
                {
                    Helper.WriteToLogFile("UC_FileSyncSummary.cs  OnCallLinkSyncApiSyncSetupResponse_summaryCustomize Ex_" + EX.Message, LoggingLevel.Error, null, false);
                    return;                  
                }

            }), System.Windows.Threading.DispatcherPriority.Background);
        }
        private void syncAdvSetupWindow_Closed(object sender, EventArgs e)
        {
            // Runs after the setup window closes, on its own thread, so the nine-second wait does
            // not freeze the UI.
            lthrSearchThread = new Thread(delegate()
            {
                Thread.Sleep(9000);

                if (lthrSearchThread.IsAlive)
                {
                    // If a sync id was stored but setup ended without sync being configured or
                    // without any folder, the computer is unlinked again, so no half-finished link
                    // remains.
                    if (DocUserConfig.document.SyncUniqueId != string.Empty)
                    {
                        if (!MainFrame.isFenroDorSyncConfigured || FileUtilities.FenrodorSyncedFolderList.Count == 0)
                        {
                            MainFrameControl.callUnlinkSyncAPIandUpdateUI(this);
                        }
                    }

                }

            });
            lthrSearchThread.SetApartmentState(ApartmentState.STA);
            lthrSearchThread.Start();
        }

        public void LinkApiResponce(SoldaFen lobjRequest, string LinkaPIQ)
        {
            // Invoke waits for the UI work to finish, so the calling thread stays blocked until
            // the response has been handled.
            MainFrameControl.Dispatcher.Invoke(new System.Action(() =>
            {
                try
                {
                    MainFrameControl.FileSyncStatusActivity.ignoreSyncStatus = false;
                    string results = lobjRequest.requestData.strResponse;
                    // The same suspended-domain or deactivated-user check as on the setup path; on
                    // a match logout runs and nothing else below runs.
                    if (results != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(results).Tables["error"] != null)
                    {
                        DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(results);
                        bool res = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (res)
                        {
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                try
                                {
                                    UpdateNotificationUIDelegate dgnotify = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                    dgnotify.BeginInvoke(null, null);

                                    MainFrameControl.getErrorMessageString(tempDataSet);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("UC_FileSyncSummary.cs  LinkApiResponce Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                                    return;
                                }

                            }));
                            return;
                        }
                    }

                    string strErrorMessage = "error";
                    DataSet lobjDataset = lobjRequest.mobjConnector.GetDataSetFromJSON(results);
                    // On success for the summary source, StartConfigureSync rebuilds the folder
                    // list, the request data is released, and UpdateUI("success") is queued to
                    // finish setup. For other sources this branch only archives the folder and
                    // stores the id.
                    if (lobjDataset.Tables.Contains("sync_user"))
                    {
                        MainFrameControl.ArchiveFenroDorLocalSyncFolder();
                        strErrorMessage = "success";

                        DocUserConfig.document.SyncUniqueId = Utility.Constants.SYNC_COMPUTER_UNIQUE_ID;
                        if (LinkaPIQ == "SyncSummary")
                        {
                            StartConfigureSync();
                            lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoWorkOneArgDelegate1(this.UpdateUI), strErrorMessage);
                        }
                        
                    }
                    else
                    {

                        if (lobjDataset.Tables.Contains("error"))
                        {
                            strErrorMessage = lobjDataset.Tables["error"].Rows[0]["message"].ToString();
                        }
                        else
                        {
                            // Without an error table a generic retry text is used; only the
                            // summary source reports the message, through UpdateUI.
                            strErrorMessage = "Unable to link your computer at this time. Please try again!.";
                        }
                        if (LinkaPIQ == "SyncSummary")
                        {
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoWorkOneArgDelegate1(this.UpdateUI), strErrorMessage);
                        }
                        
                    }
                    // The analytics event is logged only for a successful link, whatever the
                    // source.
                    if (strErrorMessage == "success")
                    {
                        GoogleAnalyticsLogger.LogEvent("Sync", "Start Syncing", "Count", null, false);
                    }
                }
                catch (Exception EX)
                {
                    Helper.WriteToLogFile("UC_FileSyncSummary.cs  LinkApiResponce Ex_" + EX.Message, LoggingLevel.Error, null, false);
                    return;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
 
        public void UpdateUI(string pstrErrorMessage)
        {
            try
            {

                // On both outcomes the spinner is hidden and the button returns. Success continues
                // into folder setup, while failure shows the message in a dialog.
                if (pstrErrorMessage == "success")
                {
                    circularProgressBarObj.Visibility = Visibility.Collapsed;
                    btnConfigureSync.Visibility = Visibility.Visible;
                    UpdateSyncSummaryUI();
                }
                else
                {

                    circularProgressBarObj.Visibility = Visibility.Collapsed;
                    btnConfigureSync.Visibility = Visibility.Visible;

                    ConnectorHelper.ShowMessage(pstrErrorMessage, "Office Chat", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false, false);

                }
                circularProgressBarObj.Visibility = Visibility.Collapsed;
            }
            catch (Exception EX)
            {
                Helper.WriteToLogFile("UC_FileSyncSummary.cs  UpdateUI Ex_" + EX.Message, LoggingLevel.Error, null, false);
                return;
            }
        }
       
        public void UpdateSyncSummaryUI()
        {

            // The next tick shows this as "Sync Resuming" with the paused icon until the shared
            // status changes.
            Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Resuming";
            MainFrameControl.SetNotificationIcon("Sync Resuming");

            // Makes sure the sync root exists before files are copied into it.
            if (!Directory.Exists(Utility.Constants.FENRODORSYNCFOLDERPATH))
            {
                try
                {
                    Directory.CreateDirectory(Utility.Constants.FENRODORSYNCFOLDERPATH);
                }
                catch (Exception)
                {
                    MainFrameControl.CheckAndSetSyncFolderPathIfNotExist();
                }
            }

            try{
                //Copy help file
                if (System.IO.File.Exists(Utility.Constants.STR_GETTING_STARTED_FILE_PATH))
                {
                    // The help PDF is copied when it is missing, and copied over when its size
                    // differs from the bundled file. Copy failures are logged and setup continues.
                    var destination =  Utility.Constants.FENRODORSYNCFOLDERPATH + @"\Getting started with Sync.pdf";
                    if (!System.IO.File.Exists(destination))
                    {
                        System.IO.File.Copy(Utility.Constants.STR_GETTING_STARTED_FILE_PATH, destination);
                    }
                    else
                    {
                        FileInfo source = new FileInfo(Utility.Constants.STR_GETTING_STARTED_FILE_PATH);
                        FileInfo dest = new FileInfo(destination);
                        if (source.Length != dest.Length)
                        {
                            System.IO.File.Copy(Utility.Constants.STR_GETTING_STARTED_FILE_PATH, destination, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSync ex_" + ex.Message, LoggingLevel.Error, null, true);
            }
            
            // The exclude list is written only when it is missing, after creating the config
            // folder if needed, and it holds a single entry. An existing file is left untouched.
            string excludeFile = Utility.Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + @"\" + @"sync-exclude.lst";
            if (!System.IO.File.Exists(excludeFile))
            {
                if (!Directory.Exists(SeldaTra.Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                {
                    System.IO.Directory.CreateDirectory(SeldaTra.Constants.FENRODORSYNC_CONFIG_FOLDER_PATH);
                }
                using (StreamWriter sw = System.IO.File.CreateText(excludeFile))
                {
                    sw.WriteLine(@"]Sync-Readme.pdf");
                    sw.Flush();
                    sw.Dispose();
                }
            }
            
            // Hands the sync folder path to Helper.StartProcess.
            Helper.StartProcess(Utility.Constants.FENRODORSYNCFOLDERPATH, string.Empty, false, false);

            // Saves the list, marks sync as configured and starts it. Afterwards the frame's
            // setup-window reference is cleared and the taskbar icon is shown.
            updateSyncUIAfterConfigure();
            MainFrameControl.syncSetupWindow = null;
            MainFrameControl.SetSyncTaskBarIconVisible(true);
            Helper.WriteToLogFile("btnConfigureSync_Click", LoggingLevel.Error, null, false);
        }

        /// <summary>
        /// Opens the selected item, or shows that it is no longer available
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void syncList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListView lobjListview = sender as ListView;
                // Acts only when exactly one row is selected. The reset at the end raises
                // SelectionChanged again with no row selected, and this check ignores that second
                // event.
                if (lobjListview.SelectedItems.Count == 1)
                {
                    DataRowView rowView = (DataRowView)lobjListview.SelectedItems[0];
                    System.Data.DataRow row = rowView.Row;
                    string path = row["path"].ToString();
                    // Doubled backslashes are collapsed before the existence test.
                    path = path.Replace(@"\\", @"\");
                    MessageInvitecollGridHideTimer_Tick(null, null);
                    // An existing item opens in Explorer through the double-click handler. The
                    // row's share button is then shown, unless the row is a deleted one or carries
                    // an error image.
                    if (PathFileExists(@"\\?\" + path))
                    {
                        syncList_MouseDoubleClick(sender, null);
                        if (row["DeleteImageVisible"].ToString() != "Visible" && row["errorStringImage"].ToString() == "")
                        {
                            row["ShareBtnVisible"] = "Visible";
                        }
                        lastButtonVisibleItem = rowView;
                    }
                    else
                    {
                        int IndexOfDot = path.LastIndexOf('.') + 1;
                        string strmessage;
                        if (IndexOfDot != 0)
                        {
                            strmessage = "File is no longer available";
                        }
                        else
                        {
                            strmessage = "Folder is no longer available";
                        }
                        SetAlertMessage(strmessage);
                    }
                    // Clearing the selection lets the same row be clicked again and still raise
                    // SelectionChanged.
                    lobjListview.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("syncList_SelectionChanged Ex_::" + ex.Message, true, SeldaTra.LoggingLevel.Error, null, true);
            }

        }
    

        /// <summary>
        /// When changing the scrollbar position  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void syncList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                    ScrollViewer scroller = null;
                    // With event args, the scroll viewer is the event source. A call without args
                    // finds the first ScrollViewer inside syncList instead.
                    if (e != null)
                    {
                        scroller = e.OriginalSource as ScrollViewer;
                    }
                    else
                    {
                        scroller = FindVisualChild<ScrollViewer>(syncList);
                    }
                    // No visible vertical scrollbar means all rows fit, so neither the footer nor
                    // paging changes.
                    if (scroller.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Collapsed)
                    {
                        return;
                    }
                    // The history footer appears only at the very bottom of a list that holds at
                    // least Fetchcount rows.
                    if (scroller.VerticalOffset >= scroller.ScrollableHeight && syncList.Items.Count >= Fetchcount)
                    {
                        MainFrameControl.fileSyncFooterControl.brdShowHistoryFooter.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MainFrameControl.fileSyncFooterControl.brdShowHistoryFooter.Visibility = Visibility.Collapsed;
                    }
                    System.Windows.Controls.ListBox TabListbox = sender as System.Windows.Controls.ListBox;

                    // Paging stops once offsetValue reaches 5000, while a page is being appended,
                    // or once Tag is set because the first row has been loaded.
                    if (offsetValue != 5000)
                    {
                        if (!isInScrollBarFetchingList)
                        {
                            if (TabListbox.Tag == null)
                            {
                                // One pixel of slack still counts as the bottom; for example,
                                // offset 899.5 with ScrollableHeight 900 still fetches.
                                if (scroller.VerticalOffset >= scroller.ScrollableHeight - 1)
                                {
                                    if (TabListbox != null)
                                    {
                                        if (TabListbox.DataContext != null)
                                        {
                                            DoWorkOneArgDelegate dgSync = new DoWorkOneArgDelegate(GetScrollNextData);
                                            // Runs on a thread-pool thread; GetScrollNextData
                                            // marshals its UI work back to the dispatcher itself.
                                            dgSync.BeginInvoke(TabListbox, null, null);
                                        }
                                    }
                                    return;
                                }
                            }
                        }
                    }
            }

            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("syncList_ScrollChanged Ex_" + Ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            try
            {
                // Depth-first search: each child is checked, then its subtree, before the next
                // sibling. The first match wins, and null comes back when there is none or when an
                // exception was logged.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is childItem)
                        return (childItem)child;
                    else
                    {   
                        childItem childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("FindVisualChild Ex_" + Ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            return null;
        }
        private void SyncDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            ShowDeleteSummaryWindow();
        }

        private void hlFolderSetting_Click(object sender, RoutedEventArgs e)
        {
            // Logged-out users get no reaction. Logged-in users get the preferences window on the
            // sync settings tab once the frame's preconditions pass.
            if (Utility.Constants.loggedInState == 1) // user logged in
            {
                bool issyncsetupcondition = MainFrameControl.checkAllSyncCondition(MainFrameControl.mainApplicationWindowObject);
                if (issyncsetupcondition)
                {
                    MainFrameControl.headertabUserControl.OpenPrefrenceWindow("SettingSyncTab");
                }
            }

        }
        private void hlWhatIsSync_Click(object sender, RoutedEventArgs e)
        {

        }  
        public void createMultipleConfigFiles()
        {
            ArrayList networkSyncedFolder;
            // Writes one folder file per configured entry, using the id or drive letter at index 0
            // of each entry.
            foreach (string key in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                networkSyncedFolder = (System.Collections.ArrayList)FileUtilities.FenrodorSyncedFolderList[key];
                string networkDriveLetter = networkSyncedFolder[0].ToString();
                MainFrameControl.CreateSyncFolderFile(key, networkDriveLetter);
            }
            // Queued rather than called directly, so the UI updates run on the dispatcher even
            // when this method runs on a worker thread.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoDelegate(this.updateSyncUIAfterConfigure));
        }
        public void updateSyncUIAfterConfigure()
        {
            try
            {
                // Re-enables the button and hides the frame's message grid before the
                // configuration is saved.
                btnConfigureSync.IsEnabled = true;
                MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Collapsed;
                // Persists the folder list, resets the menu state, marks sync as configured and
                // starts it, and then switches the frame to the summary screen.
                FileUtilities.saveFenroDorSyncFolderList();
                MainFrameControl.ResetSyncMenuProcess();

                MainFrameControl.SetFenroDorConfigured();

                MainFrameControl.StartSync();

                MainFrameControl.setSyncSymmaryScreen();

                MainFrameControl.OpensyncSummary();

                // The stored flag copies isFenroDorSyncConfigured after SetFenroDorConfigured has
                // run.
                DocUserConfig.document.isFenroDorSyncEnabled = MainFrame.isFenroDorSyncConfigured;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_FileSyncSummary.cs  updateSyncUIAfterConfigure Ex_" + Ex.Message, LoggingLevel.Error, null, false);
                return;
            }

        }

        public void UpdateSyncSummaryRows()
        {
            try
            {
                System.Data.DataTable NewDatarowSummaryTable = null;
                // Nothing can be merged until the activity table exists.
                if (Utility.Constants.FENRODORSYNC_ACTIVITY != null)
                {
                    lock (Utility.Constants.FENRODORSYNC_ACTIVITY)
                    {
                        try
                        {
                            System.Data.DataTable dtact = new System.Data.DataTable();
                            System.Data.DataRow[] drlistact = null;
                            // Takes only rows added since the last AcceptChanges, whether
                            // CreateDataTable or an earlier run of this method made it. GetChanges
                            // returns null when there are none.
                            System.Data.DataTable dtAct1 = Utility.Constants.FENRODORSYNC_ACTIVITY.GetChanges(DataRowState.Added);
                            if (dtAct1 != null)
                            {
                                // Uses the same folder and status filter as the first load, so new
                                // rows match what the list already shows.
                                drlistact = dtAct1.Select(GetQuery());
                            }

                            if (drlistact != null && drlistact.Length > 0)
                            {
                                dtact = drlistact.CopyToDataTable();
                            }
                            // Always a table, possibly empty and without columns, so the
                            // AcceptChanges below runs on every pass.
                            NewDatarowSummaryTable = dtact;
                            if (NewDatarowSummaryTable != null)
                            {
                                // Accepting under the same lock keeps the next GetChanges(Added)
                                // from returning these rows again. Rows the filter left out are
                                // accepted too, so they reach the list only through a full reload
                                // in CreateDataTable.
                                Utility.Constants.FENRODORSYNC_ACTIVITY.AcceptChanges();
                            }
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("UpdateSyncSummaryRows ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
                        }
                    }
                    if (NewDatarowSummaryTable != null)
                    {
                        System.Data.DataTable ListboxUITable = null;

                        ScrollViewer sv = null; double Lastverticaloffset = 0; double LastExtentHeight = 0;
                        // The scroll viewer and the bound table are read on the UI thread; Invoke
                        // waits, so both are set before they are used.
                        MainFrameControl.Dispatcher.Invoke(
                            new Action(() =>
                            {
                                try
                                {
                                    sv = this.syncList.Template.FindName("MyListViewScrollViewer", this.syncList) as ScrollViewer;
                                    ListboxUITable = this.syncList.DataContext as System.Data.DataTable;
                                }
                                catch (Exception Ex)
                                {
                                    Helper.WriteToLogFile("UC_FileSyncSummary.cs  UpdateSyncSummaryRows Ex_" + Ex.Message, LoggingLevel.Error, null, false);
                                }
                            }));
                        if (ListboxUITable != null)
                        {
                            // Locked because the other helpers that edit the bound table also lock
                            // it.
                            lock (ListboxUITable)
                            {
                                try
                                {
                                    MainFrameControl.Dispatcher.Invoke(
                                        new Action(() =>
                                        {
                                            try
                                            {
                                                if (sv != null)
                                                {
                                                    // Records where the user was and how tall the
                                                    // content was before rows are inserted at the top.
                                                    Lastverticaloffset = sv.ContentVerticalOffset;
                                                    LastExtentHeight = sv.ExtentHeight;
                                                }

                                                // Each new row is converted and inserted at index 0,
                                                // so the last row of the batch ends up on top.
                                                // GetUIDataRow also deletes older rows for the same
                                                // path, and returns null for rows it cannot show;
                                                // those are skipped.
                                                foreach (System.Data.DataRow dr in NewDatarowSummaryTable.Rows)
                                                {
                                                    System.Data.DataRow NewRow = ListboxUITable.NewRow();
                                                    NewRow = GetUIDataRow(dr, NewRow);
                                                    if (NewRow != null)
                                                    {
                                                        ListboxUITable.Rows.InsertAt(NewRow, 0);
                                                    }
                                                }

                                                // Trims from the bottom back to Fetchcount rows,
                                                // walking downward so that deletions do not shift
                                                // the rows still to visit. These rows were added and
                                                // never accepted, so Delete detaches them at once.
                                                if (ListboxUITable.Rows.Count > Fetchcount)
                                                {
                                                    for (int i = ListboxUITable.Rows.Count - 1; i >= Fetchcount; i--)
                                                    {
                                                        DataRow dr = ListboxUITable.Rows[i];
                                                        dr.Delete();
                                                    }
                                                }
                                                if (sv != null)
                                                {
                                                    // A list that is scrolled away from the top keeps
                                                    // its place: the offset grows by the added height.
                                                    // For example, offset 300 and extent 2000 growing to
                                                    // 2150 scroll to 450. UpdateLayout runs first so
                                                    // that ExtentHeight includes the new rows.
                                                    if (Lastverticaloffset > 0)
                                                    {
                                                        syncList.UpdateLayout();
                                                        sv.ScrollToVerticalOffset(Lastverticaloffset + (sv.ExtentHeight - LastExtentHeight));
                                                    }
                                                }
                                            }
                                            catch (Exception Ex)
                                            {
                                                Helper.WriteToLogFile("UpdateSyncSummaryRows.InsertRow cs " + Ex.Message, LoggingLevel.Error, null, true);
                                            }
                                        }));
                                }
                                catch (Exception Ex)
                                {
                                    Helper.WriteToLogFile("UpdateSyncSummaryRows ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UpdateSyncSummaryRows..cs " + ex.Message, LoggingLevel.Error, null, true);
            }

        }


        public void SetAlertMessage(string message)
        {
            try
            {
                // Shows the message and hides it five seconds later; each call replaces
                // MessageInvitecollGridHideTimer with a new timer.
                AlertMessagegrid.Visibility = System.Windows.Visibility.Visible;
                txtalertMessage.Text = message;
                MessageInvitecollGridHideTimer = new DispatcherTimer();
                MessageInvitecollGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
                MessageInvitecollGridHideTimer.Tick+=new EventHandler(MessageInvitecollGridHideTimer_Tick);
                MessageInvitecollGridHideTimer.Start();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetAlertMessage " + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        private void MessageInvitecollGridHideTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("Inside MessageInvitecollGridHideTimer_Tick ----", LoggingLevel.ALL, null, false);
                // Also called directly with null arguments, to dismiss an alert before another
                // action.
                AlertMessagegrid.Visibility = System.Windows.Visibility.Collapsed;
                if (MessageInvitecollGridHideTimer != null && MessageInvitecollGridHideTimer.IsEnabled)
                {
                    MessageInvitecollGridHideTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MessageInvitecollGridHideTimer_Tick " + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        public System.Data.DataTable GetNRowsFromDataTable(System.Data.DataTable MainDataTable, System.Data.DataTable ListboxDataTable, int startRow, int EndRow, System.Windows.Controls.ListBox TabListbox)
        {
            try
            {
                // Zero or below means this page reaches the first row. -1 makes the loops include
                // row 0, and Tag marks the list as fully loaded, so scrolling stops asking for
                // more.
                if (startRow <= 0)
                {
                    startRow = -1;
                    TabListbox.Tag = "Succses";
                }
                // The first load builds a fresh UI table, while scrolling passes in the existing
                // table to be appended to.
                if (ListboxDataTable == null)//First load
                {

                    System.Data.DataTable ListboxDataTableFirstLoad = CreateUIDatatable();
                    if (ListboxDataTableFirstLoad != null)
                    {
                        // Walks from EndRow down to startRow+1, newest first. Rows that
                        // GetUIDataRow rejects are skipped, so a page can hold fewer than
                        // Fetchcount rows.
                        for (int i = EndRow; i > startRow; i--)
                        {
                            System.Data.DataRow NewRow = ListboxDataTableFirstLoad.NewRow();
                            // The new table is passed so that the duplicate check has a table to
                            // use when the list's DataContext is not set yet.
                            NewRow = GetUIDataRow(MainDataTable.Rows[i], NewRow, ListboxDataTableFirstLoad);
                            if (NewRow != null)
                            {
                                ListboxDataTableFirstLoad.Rows.Add(NewRow);
                            }
                        }
                    }
                    isInScrollBarFetchingList = false;
                    return ListboxDataTableFirstLoad;
                }
                else
                {
                    for (int i = EndRow; i > startRow; i--)
                    {
                        System.Data.DataRow NewRow = ListboxDataTable.NewRow();
                        // Scrolled pages are appended below the rows already shown.
                        NewRow = GetUIDataRow(MainDataTable.Rows[i], NewRow);
                        if (NewRow != null)
                        {
                            ListboxDataTable.Rows.Add(NewRow);
                        }
                    }

                    isInScrollBarFetchingList = false;
                    return ListboxDataTable;
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetNRowsFromDataTable Ex_" + Ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            // Reached only after an exception. The flag is cleared so paging can resume, and null
            // signals the failure.
            isInScrollBarFetchingList = false;
            return null;
        }
        /// <summary>
        /// Generate UI table row
        /// </summary>
        /// <param name="row"></param>
        /// <param name="NewRow"></param>
        /// <param name="ListboxUIDataTable"></param>
        /// <param name="IsSearchrow"></param>
        /// <returns></returns>
        public System.Data.DataRow GetUIDataRow(System.Data.DataRow row, System.Data.DataRow NewRow, System.Data.DataTable ListboxUIDataTable = null,bool IsSearchrow=false)
        {
            try
            {
                    // The activity row's name holds a server path with '/' separators. Everything
                    // from its last '/' on is cut, so "A/B/" and "A/B/c" both give "A/B".
                    string path = row["name"].ToString();
                    int locationSlash = path.LastIndexOf('/') + 1;
                    if (locationSlash > 0)
                    {
                        path = path.Substring(0, locationSlash-1);
                    }
                    // Defaults set before any branch. The row is returned only if a display name
                    // is found below; otherwise the method returns null.
                    NewRow["DeleteImageVisible"] = "Collapsed";
                    NewRow["StatusLabelColour"] = "#FFB3B3B3";

                    string serverPath = path;
                    path = path.Replace('/', '\\');
                    // The local path is the sync folder path followed by the cut name with '\'
                    // separators; A/B, for example, becomes A\B. This is the key that the
                    // duplicate check and the error helpers match on.
                    string fullPath = Utility.Constants.FENRODORSYNCFOLDERPATH + path;
                    NewRow["path"] = fullPath;
                    // Search rows skip the duplicate check, so a search never removes rows from
                    // the live list.
                    if (!IsSearchrow)
                    {
                        MainFrameControl.Dispatcher.Invoke(
       new Action(() =>
       {
           try
           {
               System.Data.DataTable uiTable = syncList.DataContext as System.Data.DataTable;
               if (uiTable == null)
               {
                   uiTable = ListboxUIDataTable;
               }
               if (uiTable != null)
               {
                   // Rows for the same path with an older or equal time are deleted, so each path
                   // shows only its latest activity. Quotes are doubled for the filter. Time is a
                   // string column, so the comparison is textual, which matches numeric order for
                   // tick strings of equal length.
                   string escapedpath = fullPath.Replace("'", "''");
                   string escapedtime = row["time"].ToString().Replace("'", "''");
                   List<DataRow> dtTemp = uiTable.Select("path='" + escapedpath + "' and time <= '" + escapedtime + "'").ToList();

                   foreach (DataRow item in dtTemp)
                   {
                       item.Delete();
                   }
               }
           }
           catch (Exception Ex)
           {
               SeldaTra.Helper.WriteToLogFile("GetUIDataRow - ListboxUITable.delete duplicate rows  Ex_" + Ex.Message.ToString(), LoggingLevel.Error, null, true);
           }
       }));
                    }
                    // Size is filled in only for an existing file, formatted by
                    // Helper.GetFileSize.
                    if (File.Exists(fullPath))
                    {
                        FileInfo lobjFileinfo = new FileInfo(fullPath);
                        NewRow["size"] = Helper.GetFileSize(lobjFileinfo.Length);
                    }
                  
                    NewRow["time"] = row["time"];
                    locationSlash = path.LastIndexOf('\\') + 1;

                    string[] words = null;
                    // The last segment becomes the display name; for example, A\B gives B.
                    path = path.Substring(locationSlash, path.Length - locationSlash);

                    // An empty name, which happens when the cut path ends with a separator, falls
                    // back to the server path. With one segment, that segment is the name. With
                    // two or more, the second segment is the name and "/" plus the first goes into
                    // the size column: a name of A/B// gives the name B and the size /A.
                    if (path == string.Empty)
                    {
                        string subpath = serverPath;
                        subpath = subpath.TrimEnd('/');
                        subpath = subpath.Replace('\\', '/');
                        words = Regex.Split(subpath, "/");

                        if (words.Length > 0)
                        {
                            if (words.Length == 1)
                            {
                                path = words[0];
                            }
                            else
                            {
                                path = words[1];
                                NewRow["size"] = "/" + words[0];
                            }
                        }
                    }


                    // Rows that still have no name are dropped: the method returns null and
                    // callers skip the row.
                    if (path.Length > 0)     
                    {
                        string activity = row["activity"].ToString();
                        activity = GetActivity(activity);
                        // The time column holds tick counts as text. They become a DateTime
                        // without any time-zone conversion, and a non-numeric value throws, so the
                        // row is dropped through the catch.
                        string times = (string)row["time"];

                        DateTime dtTime = new DateTime(Convert.ToInt64(times));

                        string GMT = GetFormattedTime(dtTime);

                        NewRow["name"] = path;
                        NewRow["activity"] = activity;
                        NewRow["DeleteImageVisible"] = "Collapsed";
                        // For renames, the errorCode column holds the old name. The same parent
                        // folder means Renamed, otherwise Moved. For example, A/x.txt from A/y.txt
                        // reads "Renamed from y.txt to x.txt.", and A/x.txt from B/x.txt reads as
                        // a move between the two full paths.
                        if (activity.ToUpper() == ("ENDRENAME").ToUpper())
                        {
                            string name = row["name"].ToString();
                            string Oldername = row["errorCode"].ToString();
                            string childname = System.IO.Path.GetDirectoryName(name.TrimEnd('/'));
                            string parentname = System.IO.Path.GetDirectoryName(Oldername.TrimEnd('/'));
                            string tipMessage;
                            if (childname == parentname)
                            {
                                NewRow["activity"] = "Renamed";
                                tipMessage = "Renamed from " + System.IO.Path.GetFileName(Oldername.TrimEnd('/')) + " to " + System.IO.Path.GetFileName(name.TrimEnd('/')) + ".";
                            }
                            else
                            {
                                NewRow["activity"] = "Moved";
                                tipMessage = "Moved from " + Oldername.TrimEnd('/') + " to " + name.TrimEnd('/') + ".";
                            }
                            NewRow["errorStringImage"] = Utility.Constants.STR_PATH_RESORCE_USERCONTROL + "SyncSummary_Delete.png";
                            NewRow["errorStringToolTip"] = tipMessage;
                        }
                        else if ((activity.ToUpper() == ("DELETED")) || (activity.ToUpper() == ("PENDING SYNC"))
                        || (activity.ToUpper() == ("Item ignored").ToUpper()))
                        {
                            // Deleted, pending and ignored rows keep the grey label. Ignored rows
                            // get the skipped icon, deleted rows get the delete marker, and
                            // pending rows get the conflict icon with errorCode as tooltip.
                            NewRow["StatusLabelColour"] = "#FFB3B3B3";
                            if (activity.ToUpper() == ("Item ignored").ToUpper())
                            {
                                NewRow["errorStringImage"] = Utility.Constants.STR_PATH_RESORCE_USERCONTROL + "SyncSummary_Skipped.png";
                                NewRow["errorStringToolTip"] = "Sync is unable to process this file. The file has been ignored.";
                            }
                            else
                            {
                                if (activity.ToUpper() == ("DELETED"))
                                {
                                    NewRow["DeleteImageVisible"] = "Visible";
                                }
                                else
                                {
                                    if (activity.ToUpper() != ("DELETED"))
                                    {
                                        NewRow["errorStringImage"] = Utility.Constants.STR_PATH_RESORCE_USERCONTROL + "SyncSummary_Conflict.png";
                                        NewRow["errorStringToolTip"] = row["errorCode"].ToString();
                                    }
                                }
                            }

                        }
                        NewRow["formattedtime"] = GMT;
                        string imagebitmap = string.Empty;
                        // Icon choice: an existing folder, or a missing path without an extension,
                        // gets the folder icon. An existing file, or a missing path with an
                        // extension, gets the icon for its extension.
                        if (!Directory.Exists(fullPath))
                        {
                            if (File.Exists(fullPath))
                            {
                                imagebitmap = GetImage(path, fullPath);

                            }
                            else
                            {
                                if (fullPath != null && fullPath.Length > 0)
                                {
                                    string ext = Path.GetExtension(fullPath);
                                    if (ext != null && ext.Length > 0)
                                    {
                                        imagebitmap = GetImage(path, fullPath);

                                    }
                                    else
                                    {
                                        imagebitmap = Utility.Constants.STR_PATH_RESORCE_COMMAN + "folder.png";
                                    }

                                }
                            }


                        }
                        else
                        {
                            imagebitmap = Utility.Constants.STR_PATH_RESORCE_COMMAN + "folder.png";
                        }

                        NewRow["imagestring"] = imagebitmap;
                        return NewRow;

                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetUIDataRow Ex_" + Ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            return null;
        }
        public System.Data.DataTable CreateUIDatatable()
        {
            try
            {
                // Twelve string columns that the list templates bind to. The type argument is
                // empty in every call, so none of them becomes a byte-array column.
                System.Data.DataTable ListboxUIDataTableCreateUIDatatable = new System.Data.DataTable();
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("name", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("activity", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("imagestring", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("size", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("path", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("formattedtime", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("StatusLabelColour", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("errorStringImage", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("errorStringToolTip", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("time", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("DeleteImageVisible", ListboxUIDataTableCreateUIDatatable, "");
                ListboxUIDataTableCreateUIDatatable = AddColumnsToDT("ShareBtnVisible", ListboxUIDataTableCreateUIDatatable, "", "Collapsed");
                return ListboxUIDataTableCreateUIDatatable;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("CreateUIDatatable Ex_" + Ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            return null;
        }
        public string GetActivity(string activity)
        {
            // Case-insensitive map from end events to display words. ENDRENAME is kept as it is so
            // GetUIDataRow can split it into Renamed or Moved, and any other value passes through
            // unchanged.
            switch (activity.ToUpper())
            {
                case "ENDUPLOAD":
                    {
                        return "Uploaded";

                    }
                case "ENDDOWNLOAD":
                    {
                        return "Downloaded";

                    }
                case "ENDDELETE":
                    {
                        return "Deleted";

                    }
                case "ENDRENAME":
                    {
                        return "ENDRENAME";

                    }
                    
            }
            return activity;
        }
        public string GetFormattedTime(DateTime dateTime)
        {
            try
            {
                // Today shows only the time. Any other date of yesterday or later shows "Yest,"
                // plus the time. A date after the day seven days back shows the abbreviated
                // weekday, and anything older shows the abbreviated month and the day.
                if (dateTime.Date.Equals(DateTime.Today.Date))
                {
                    // return time in 12 hr format i.e. 7:30 PM
                    return dateTime.ToString("h:mm tt");
                }
                else if (dateTime.Date.CompareTo(DateTime.Today.AddDays(-1)) >= 0) // that means yesterday
                    return "Yest, " + dateTime.ToString("h:mm tt");
                else if (dateTime.Date.CompareTo(DateTime.Today.AddDays(-7)) > 0) // that means 7 days ago
                    return dateTime.ToString("ddd");
                else // Anything past the last 7 days shows the date i.e. May 26
                    return dateTime.ToString("MMM d");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs GetTime :: " + ex.Message, LoggingLevel.Error, null, true);
                // On failure the default DateTime text is shown instead.
                return dateTime.ToString();

            }

        }

        public byte[] GetImage(string path, string name, string directory)
        {
            try
            {


                // Returns the raw bytes of the file named by the first argument when it exists,
                // otherwise null.
                if (File.Exists(path))
                {
                    byte[] byteArray = File.ReadAllBytes(path);
                    return byteArray;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs GetImage :: " + ex.Message, LoggingLevel.Error, null, true);
            }
            return null;
        }

        public string GetImage(string name, string path)
        {

            try
            {
                // The extension is the text after the last dot, so report.pdf gives pdf. With no
                // dot, the whole name is passed to the icon lookup.
                int indexDot = name.LastIndexOf('.') + 1;
                string strExtension = name.Substring(indexDot, name.Length - indexDot);
                bool islargeIcon = false;
                string IconName = Utility.Helper.GetFileIconFromExtension(strExtension, islargeIcon);
                                // An existing directory always gets the folder icon; anything else
                                // gets the helper's icon name under the common resource path.
                                if (Directory.Exists(path))
                                {
                                    return Utility.Constants.STR_PATH_RESORCE_COMMAN + "folder.png";

                                }
                                else
                                {
                                    return Utility.Constants.STR_PATH_RESORCE_COMMAN + IconName;
                                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs GetImage :: " + ex.Message, LoggingLevel.Error, null, true);
            }
            return null;
        }
        private System.Data.DataTable AddColumnsToDT(string clmName, System.Data.DataTable pdtDatatable, string type,string defaultvalue = "")
        {
            try
            {
                // A column that already exists is skipped, so adding the same name twice does no
                // harm. A non-empty type makes a byte-array column, otherwise the column holds
                // strings.
                if (!pdtDatatable.Columns.Contains(clmName))
                {
                    System.Data.DataColumn fileName = new System.Data.DataColumn(clmName);
                    if (type != "")
                    {
                        fileName.DataType = System.Type.GetType("System.Byte[]");

                    }
                    else
                    {
                        fileName.DataType = typeof(System.String);
                    }

                    pdtDatatable.Columns.Add(fileName);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs AddColumnsToDT :: " + ex.Message, LoggingLevel.Error, null, true);
            }
            return pdtDatatable;

            
        }
        public void StartSyncMessage()
        {
            try
            {
                // Copies the shared status text into the label as it stands. It writes a control,
                // so it has to run on the UI thread.
                MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs StartSyncMessage :: " + ex.Message, LoggingLevel.Error, null, true);

            }
        }
        public void RemoveErrorRows(System.Data.DataRow[] mdtSyncDirectoryListing)
        {
            try
            {
                // Called on EndSync with the matched folder rows. For each row now at status 2,
                // the UI rows whose path equals that folder's local path plus a trailing backslash
                // are removed. The bound table is fetched on the UI thread, then locked and edited
                // there.
                System.Data.DataTable ListboxUITable = null;
                MainFrameControl.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        try
                        {
                            ListboxUITable = this.syncList.DataContext as System.Data.DataTable;
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("UC_FileSyncSummary.cs  RemoveErrorRows Ex_" + Ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                if (ListboxUITable != null)
                {
                    lock (ListboxUITable)
                    {
                        try
                        {
                            MainFrameControl.Dispatcher.Invoke(
                                new Action(() =>
                                {
                                    try
                                    {
                                        foreach (System.Data.DataRow row in mdtSyncDirectoryListing)
                                        {
                                            if (row["syncFolderStatus"].ToString() == "2")
                                            {
                                                string errorPath = row["localpath"].ToString();
                                                // Doubled backslashes are collapsed and a backslash
                                                // is appended, so C:\Sync\\Docs becomes
                                                // C:\Sync\Docs\. Quotes are then doubled for the
                                                // filter.
                                                string path = errorPath.Replace(@"\\", "\\");
                                                path = path + "\\";
                                                path = path.Replace("'", "''");
                                                System.Data.DataRow[] dtt = ListboxUITable.Select("[path]='" + path + "'");
                                                foreach (System.Data.DataRow r in dtt)
                                                {
                                                    // Removing inside the loop works because the loop
                                                    // walks the array that Select returned, not the Rows
                                                    // collection.
                                                    ListboxUITable.Rows.Remove(r);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        Helper.WriteToLogFile("UC_FileSyncSummary.cs  RemoveErrorRows Ex1_" + Ex.Message, LoggingLevel.Error, null, false);
                                    }
                                }));
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("RemoveErrorRows ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("RemoveErrorRows " + ex.Message, LoggingLevel.Error, null, true);

            }
        }
        public void SetErrorToolTipForUITable(System.Data.DataTable mdtSyncDirectoryListing, string id,string Errorstring)
        {
            try
            {
                // For folder rows with status 4 and the given id, the tooltip of the matching UI
                // rows is set to Errorstring. A row that already carries the deleted-on-server
                // message keeps it.
                System.Data.DataTable ListboxUITable = null;
                MainFrameControl.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        try
                        {
                            ListboxUITable = this.syncList.DataContext as System.Data.DataTable;
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("UC_FileSyncSummary.cs  SetErrorToolTipForUITable Ex_" + Ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                if (ListboxUITable != null)
                {
                    lock (ListboxUITable)
                    {
                        try
                        {
                            MainFrameControl.Dispatcher.Invoke(
                                new Action(() =>
                                {
                                    try
                                    {
                                        foreach (System.Data.DataRow row in mdtSyncDirectoryListing.Rows)
                                        {
                                            if ((row["syncFolderStatus"].ToString() == "4") && (row["id"].ToString() == id))
                                            {
                                                string errorPath = row["localpath"].ToString();
                                                string UIPath = errorPath.Replace(@"\\", "\\");
                                                // Here quotes are doubled before the trailing
                                                // backslash is added. The key comes out the same as
                                                // in RemoveErrorRows.
                                                UIPath = UIPath.Replace("'", "''");
                                                UIPath = UIPath + "\\";
                                                System.Data.DataRow[] dtt = ListboxUITable.Select("[path]='" + UIPath + "'");
                                                foreach (System.Data.DataRow r in dtt)
                                                {
                                                    if (r["errorStringToolTip"] != null && (r["errorStringToolTip"].ToString() != "The Folder/File has been deleted on Server !!. There was an error in syncing this item."))
                                                        r["errorStringToolTip"] = Errorstring;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        Helper.WriteToLogFile("UC_FileSyncSummary.cs  SetErrorToolTipForUITable Ex1_" + Ex.Message, LoggingLevel.Error, null, false);
                                    }
                                }));
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("SetErrorToolTipForUITable ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetErrorToolTipForUITable " + ex.Message, LoggingLevel.Error, null, true);

            }
        }
        public void SetActivityErrorTooltip(string id,string ErrorString)
        {
            try
            {
                // Reads mdtSyncDirectoryListing, so createSyncFolderList must have built it. For
                // folders with status 4 and the given id, the errorCode of the matching activity
                // rows is overwritten, except where it holds the deleted-on-server message.
                foreach (System.Data.DataRow row in mdtSyncDirectoryListing.Rows)
                {
                    if ((row["syncFolderStatus"].ToString() == "4") && (row["id"].ToString() == id))
                    {
                        if (Utility.Constants.FENRODORSYNC_ACTIVITY != null)
                        {
                            // Activity names are the server path with two slashes appended and its
                            // leading slashes trimmed; /Projects/Alpha, for example, becomes
                            // Projects/Alpha//.
                            string errorPath = row["serverpath"].ToString();
                            errorPath += "//";
                        string testPath1 = errorPath.TrimStart('/');
                        string testPath = testPath1;
                    if (Utility.Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("name"))
                    {
                        testPath = testPath.Replace("'", "''");
                        // Rows are selected before the lock is taken and updated inside it.
                        System.Data.DataRow[] drTemp = Utility.Constants.FENRODORSYNC_ACTIVITY.Select("[name]='" + testPath + "'");
                        lock (Utility.Constants.FENRODORSYNC_ACTIVITY)
                        {
                            try
                            {
                                foreach (System.Data.DataRow r in drTemp)
                                {
                                    if (r["errorcode"] != null && r["errorcode"].ToString() != "The Folder/File has been deleted on Server !!. There was an error in syncing this item.")
                                    { 
                                    r["errorCode"] = ErrorString;
                                    }
                                }
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteToLogFile("SetActivityErrorTooltip ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
                            }
                        }
                    }
                }
            }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetActivityErrorTooltip " + ex.Message, LoggingLevel.Error, null, true);

            }
        }
        /// <summary>
        /// Builds the table of synced folders with their sync state icons
        /// </summary>
        public void createSyncFolderList()
        {
            try
             {
                // Pause is read from the saved user config as well as from the main window's flag;
                // either one selects the paused layout below.
                bool isPauseSync = DocUserConfig.document.pause;
                if (isSyncFolderListUpdated)
                {
                    // Cleared at once; later calls return without work until a caller sets the
                    // flag true again.
                    isSyncFolderListUpdated = false;
                    mdtSyncDirectoryListing = new System.Data.DataTable();
                    mdtSyncDirectoryListing = InitializeSyncDatatable(mdtSyncDirectoryListing);
                    System.Data.DataRow row = null;
                    // One row per configured folder. The key is the server path, and the entry
                    // holds [0] the id, [1] the local path and [2] the status code.
                    foreach (string key in FileUtilities.FenrodorSyncedFolderList.Keys)
                    {
                        marrSyncedFolder = new System.Collections.ArrayList();

                        row = mdtSyncDirectoryListing.NewRow();
                        string serverPath = key;
                        row["serverpath"] = serverPath;
                        marrSyncedFolder = FileUtilities.FenrodorSyncedFolderList[key];
                        string networkDriveLetter = marrSyncedFolder[0].ToString();
                        row["id"] = networkDriveLetter;
                        row["localpath"] = marrSyncedFolder[1].ToString();
                        string downloadStatus = marrSyncedFolder[2].ToString();

                        // Running: 0 not started, 1 in progress, 2 success and 4 problem each get
                        // their icon and the normal folder preview. 5 and 8 become disabled
                        // folders stored as 5, 6 a disabled synced folder and 7 a disabled problem
                        // folder. Any other code leaves the icon columns empty.
                        if (MainFrameControl.mainApplicationWindowObject != null && (!MainFrameControl.mainApplicationWindowObject.pause && !isPauseSync))
                        {
                            switch (downloadStatus)
                            {
                                case "0":
                                    row["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_notstarted.png";
                                    row["syncIconVisibility"] = "Visible";
                                    row["syncFolderStatus"] = "0";
                                    row["filename"] = serverPath.Substring(serverPath.LastIndexOf('/') + 1);
                                    row["filenamedisable"] = "";
                                    row["preview_url"] = "pack://application:,,,/Resources/Common/folder.PNG";
                                    
                                    break;
                                case "1":
                                    row["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_inprocess.png";
                                    row["syncIconVisibility"] = "Visible";
                                    row["syncFolderStatus"] = "1";
                                    row["filename"] = serverPath.Substring(serverPath.LastIndexOf('/') + 1);
                                    row["filenamedisable"] = "";
                                    row["preview_url"] = "pack://application:,,,/Resources/Common/folder.PNG";
                                    
                                    break;
                                case "2":
                                    row["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_success.png";
                                    row["syncIconVisibility"] = "Visible";
                                    row["syncFolderStatus"] = "2";
                                    row["filename"] = serverPath.Substring(serverPath.LastIndexOf('/') + 1);
                                    row["filenamedisable"] = "";
                                    row["preview_url"] = "pack://application:,,,/Resources/Common/folder.PNG";
                                    
                                    break;
                                case "4":
                                    row["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_problem.png";
                                    row["syncIconVisibility"] = "Visible";
                                    row["syncFolderStatus"] = "4";
                                    row["filename"] = serverPath.Substring(serverPath.LastIndexOf('/') + 1);
                                    row["filenamedisable"] = "";
                                    row["preview_url"] = "pack://application:,,,/Resources/Common/folder.PNG";
                                    
                                    break;
                                case "5":
                                    row = SetFolderIconDisableFolder(row, "pack://application:,,,/Resources/UserControl/sync_status_notstarted.png", "Visible", "5", serverPath.Substring(serverPath.LastIndexOf('/') + 1), "", networkDriveLetter, "pack://application:,,,/Resources/Common/folder_disabled.png");
                                
                                    break;
                                case "8":
                                    row = SetFolderIconDisableFolder(row, "pack://application:,,,/Resources/UserControl/sync_status_notstarted.png", "Visible", "5", serverPath.Substring(serverPath.LastIndexOf('/') + 1), "", networkDriveLetter, "pack://application:,,,/Resources/Common/folder_disabled.png");
                                
                                    break;
                                case "6":
                                    row = SetFolderIconDisableFolder(row, "pack://application:,,,/Resources/UserControl/sync_status_success.png", "Visible", "6", serverPath.Substring(serverPath.LastIndexOf('/') + 1), "", networkDriveLetter, "pack://application:,,,/Resources/Common/folder_disabled.png");
                               
                                    break;
                                case "7":
                                    row = SetFolderIconDisableFolder(row, "pack://application:,,,/Resources/UserControl/sync_status_problem.png", "Visible", "7", serverPath.Substring(serverPath.LastIndexOf('/') + 1), "", networkDriveLetter, "pack://application:,,,/Resources/Common/folder_disabled.png");
                                   
                                    break;
                            }

                        }
                        else
                        {
                            // Paused: active folders get the paused icon and the disabled preview,
                            // and any status other than 2 is written back as 0 into the shared
                            // entry, so they start again as not started. Their syncFolderStatus
                            // column stays empty. Disabled codes keep their disabled icons.
                            if (downloadStatus != "5" && downloadStatus != "6" && downloadStatus != "8" && downloadStatus != "7")
                            {
                                row["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_paused.png";
                                row["syncIconVisibility"] = "Visible";
                                row["filename"] = serverPath.Substring(serverPath.LastIndexOf('/') + 1);
                                row["filenamedisable"] = "";
                                row["preview_url"] = "pack://application:,,,/Resources/Common/folder_disabled.png";
                                if (downloadStatus != "2")
                                {
                                    marrSyncedFolder[2] = "0";
                                }
                            }
                            else if (downloadStatus == "5" || downloadStatus == "8")
                            {
                                row = SetFolderIconDisableFolder(row, "pack://application:,,,/Resources/UserControl/sync_status_notstarted.png", "Visible", "5", serverPath.Substring(serverPath.LastIndexOf('/') + 1), "", networkDriveLetter, "pack://application:,,,/Resources/Common/folder_disabled.png");
                
                            }
                            else if (downloadStatus == "6")
                            {
                                row = SetFolderIconDisableFolder(row, "pack://application:,,,/Resources/UserControl/sync_status_success.png", "Visible", "6", serverPath.Substring(serverPath.LastIndexOf('/') + 1), "", networkDriveLetter, "pack://application:,,,/Resources/Common/folder_disabled.png");
                               
                            }
                            else if (downloadStatus == "7")
                            {
                                row = SetFolderIconDisableFolder(row, "pack://application:,,,/Resources/UserControl/sync_status_problem.png", "Visible", "7", serverPath.Substring(serverPath.LastIndexOf('/') + 1), "", networkDriveLetter, "pack://application:,,,/Resources/Common/folder_disabled.png");
                                
                            }




                        }



                        bool isRootProject = false;
                        // These ids, compared case-insensitively, count as roots and get the
                        // relative path "/".
                        if (networkDriveLetter.ToUpper() == "R" || networkDriveLetter.ToUpper() == "PROJECT" || networkDriveLetter.ToUpper() == "GROUP" || networkDriveLetter.ToUpper() == "DEPARTMENT" || networkDriveLetter.ToUpper() == "INTRANET" || networkDriveLetter.ToUpper() == "CLOUD" || networkDriveLetter.ToUpper() == "PUBLIC_DRIVE" || networkDriveLetter.ToUpper() == Utility.Constants.CLOUD_FOLDER_ID) 
                        {
                            isRootProject = true;
                        }
                        

                        row["dateVisibility"] = "Collapsed";
                        row["folderPathVisibility"] = "Visible";
                        // The checkbox column follows the frame's file-view setting.
                        if (MainFrameControl.isshowCheckBoxInFileView)
                        {
                            row["checkBoxVisibility"] = "Visible";
                        }
                        else
                        {
                            row["checkBoxVisibility"] = "Collapsed";
                        }
                        row["backHyperLinkVisibility"] = "Collapsed";
                        // relativePath is "/" for roots and "/Network Drive" for a path with a
                        // single leading slash, such as /Alpha. Otherwise it is the parent path,
                        // so /Projects/Alpha gives /Projects.
                        if (isRootProject)
                        {
                            serverPath = "/";
                        }
                        else if (serverPath.LastIndexOf('/') == 0)
                        {
                            serverPath = "/Network Drive";
                        }
                        else
                        {
                            serverPath = serverPath.Substring(0, serverPath.LastIndexOf('/'));
                        }


                        row["relativePath"] = serverPath;

                        mdtSyncDirectoryListing.Rows.Add(row);

                    }
                    // With no folder in progress and sync configured, the notification icon is
                    // recomputed now. updateSyncUI is then queued on the dispatcher, where it
                    // computes the icon again and refreshes the shell view.
                    DataRow[] rows = mdtSyncDirectoryListing.Select("[syncFolderStatus]='1'");
                    if (rows.Count() == 0 && MainFrame.isFenroDorSyncConfigured)
                    {
                        SetSyncStatus();
                    }
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoWorkDelegate(this.updateSyncUI));
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("createSyncFolderList" + ex.Message + ex.StackTrace.ToString(), LoggingLevel.Error, null, true);
                return;
            }
        }

        /// <summary>
        /// Fills the icon, status, name and preview columns of a folder row, and records the folder
        /// id in the frame's disbaleFolderList without duplicates. With disableAdd false the id is
        /// removed instead. Every call in this class uses the default, so ids are only ever added
        /// here.
        /// </summary>
        private DataRow SetFolderIconDisableFolder(DataRow drow, string iconPath, string visibility, string status, string filenamedisable, string filename, string folderID, string previewURL, bool disableAdd = true)
        {
            try
            {
                drow["syncIconPath"] = iconPath;
                drow["syncIconVisibility"] = visibility;
                drow["syncFolderStatus"] = status;
                drow["filenamedisable"] = filenamedisable;
                drow["filename"] = filename;
                drow["preview_url"] = previewURL; 
                
                if (disableAdd)
                {
                    if (!MainFrameControl.disbaleFolderList.Contains(folderID))
                    {
                        MainFrameControl.disbaleFolderList.Add(folderID);
                    }
                }
                else
                {
                    if (MainFrameControl.disbaleFolderList.Contains(folderID))
                    {
                        MainFrameControl.disbaleFolderList.Remove(folderID);
                    }
                }
                return drow;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("SetFolderIconDisableFolder" + Ex.Message, LoggingLevel.Error, null, true);
            }
            return drow;
        }

        public void SetSyncStatus()
        {
            try
            {
                if (MainFrameControl.isNetworkAvailable && !MainFrameControl.mainApplicationWindowObject.pause)
                {
                    // Completion test: the row count must equal the successes plus the disabled
                    // folders minus the problem folders. For example, 5 rows with three at 2 and
                    // two at 6 give 3 + 2 - 0 = 5, so EndSync is shown. With one at 4 instead of
                    // one at 6 the sum is 3 + 1 - 1 = 3, so StartSync is shown.
                    int numOfNetworkfolders = mdtSyncDirectoryListing.Rows.Count;
                    DataRow[] dr0 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='2'");
                    DataRow[] dr1 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='4'");
                    DataRow[] dr5 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='5' OR [syncFolderStatus]='7' OR [syncFolderStatus]='6'");
                    if (numOfNetworkfolders == dr0.Count() + dr5.Count() - dr1.Count())
                    {
                        MainFrameControl.SetNotificationIcon("EndSync");
                    }
                    else
                    {
                        MainFrameControl.SetNotificationIcon("StartSync");
                    }

                }
                else
                {
                    SeldaTra.Constants.FENRODORSYNC_ISUPTODATE = false;
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("SetSyncStatus" + Ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Adds the sixteen string columns that folder rows use. Columns.Add throws on a duplicate
        /// name, so the method needs a table without them, which is why createSyncFolderList passes
        /// a new one.
        /// </summary>
        private System.Data.DataTable InitializeSyncDatatable(System.Data.DataTable mdtSyncDirectoryListing)
        {
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("preview_url"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("filename"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("filenamedisable"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("serverpath"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("localpath"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("id"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("dateVisibility"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("folderPathVisibility"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("checkBoxVisibility"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("backHyperLinkVisibility"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("relativePath"));

            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("syncIconPath"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("syncIconVisibility"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("syncFolderStatus"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("ErrorString"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("TooltipEnable"));
            return mdtSyncDirectoryListing;
        }
        public System.Data.DataColumn SetNewColumn(string pstrColumnName)
        {
            System.Data.DataColumn column = new System.Data.DataColumn(pstrColumnName);
            column.DataType = typeof(string);
            return column;
        }
        public void updateSyncUI()
        {
            try
            {
                int numOfNetworkfolders = mdtSyncDirectoryListing.Rows.Count;
                DataRow[] dr0 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='2'");
                DataRow[] dr1 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='4'");
                DataRow[] dr4 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='1'");
                DataRow[] dr5 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='5' OR [syncFolderStatus]='7' OR [syncFolderStatus]='6'");

                // Also counts folders in progress. The icon is set only when none is in progress,
                // sync is configured, the network is up and the window is not paused, using the
                // same completion sum as SetSyncStatus.
                if (dr4.Count() == 0 && MainFrame.isFenroDorSyncConfigured && MainFrameControl.isNetworkAvailable && (!MainFrameControl.mainApplicationWindowObject.pause))
                {
                    if (numOfNetworkfolders == dr0.Count() + dr5.Count() - dr1.Count())
                    {
                        MainFrameControl.SetNotificationIcon("EndSync");
                    }
                    else
                    {
                        MainFrameControl.SetNotificationIcon("StartSync");
                    }
                }
                else
                {
                    SeldaTra.Constants.FENRODORSYNC_ISUPTODATE = false;
                }

                // The shell is refreshed for the sync folder path with its last character removed.
                MainFrameControl.fenrodorsyncHandler.UpdateShell(SeldaTra.Constants.FENRODORSYNCFOLDERPATH.Substring(0, SeldaTra.Constants.FENRODORSYNCFOLDERPATH.Length - 1));

                // A pending forced restart is consumed once: the flag is cleared before the
                // restart handler runs.
                if (MainFrame.forceSyncexe)
                {
                    MainFrame.forceSyncexe = false;
                    MainFrameControl.mainApplicationWindowObject.mnuRestart_Sync_Click(null,null);
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("updateSyncUI" + Ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Udate current syncing foldre for sync status icon
        /// </summary>
        public void updatecurrentSyncingFolder(string pmessage)
        {
            bool lockTaken = false;
            try
            {
                // Monitor.Enter with lockTaken makes the finally block exit only a lock that was
                // actually taken, even if entering throws.
                Monitor.Enter(_lock, ref lockTaken);
                {
                    // Messages are ignored while the main window is missing or paused.
                    if ((MainFrameControl.mainApplicationWindowObject != null) && (!MainFrameControl.mainApplicationWindowObject.pause))
                    { 
                    
                    if (pmessage.StartsWith("StartSync/"))
                    {
                        // Proceeds when the disk check is off or free space is at least the limit.
                        // Otherwise the pause checkbox is toggled and the low-space dialog is
                        // shown on the UI thread.
                        if (!MainFrameControl.ISSyncDiskSpaceLimitCheck || MainFrameControl.GetFenroDorFileLocalDriveSyncSpace() >= MainFrameControl.SyncDiskSpaceLimit)
                        {
                            string strHtml = pmessage;
                            string testsender = strHtml;
                            // The text after the last "StartSync" is kept together with its slash,
                            // and backslashes become '/'. For example, StartSync/Projects\Alpha
                            // yields /Projects/Alpha, the form of the serverpath keys matched on
                            // EndSync.
                            string result = testsender.Substring(testsender.LastIndexOf("StartSync/") + "StartSync".Length);
                            //re placed the back slashes with the frontslashes
                            result = result.Replace('\\', '/');
                            // Only the "&apos;s" form is decoded; other entities stay as received.
                            result = result.Replace("&apos;s", "'s");
                            MainFrame.currentSyncingFolder = result;

                            int location1 = 0;
                            if (MainFrame.currentSyncingFolder.Contains('/'))
                            {
                                location1 = MainFrame.currentSyncingFolder.LastIndexOf('/');
                            }
                            // The name is the last segment, for example Alpha; with no slash it is
                            // the whole string.
                            MainFrame.currentSyncingFolder_Name = MainFrame.currentSyncingFolder.Substring(location1 + 1);
                            Utility.Constants.FENRODORSYNC_ISUPTODATE = false;

                            if (!MainFrameControl.mainApplicationWindowObject.pause)
                            {
                                MainFrameControl.SetNotificationIcon("StartSync");
                            }
                            MainFrameControl.fenrodorsyncHandler.UpdateShell(SeldaTra.Constants.FENRODORSYNCFOLDERPATH.Substring(0, SeldaTra.Constants.FENRODORSYNCFOLDERPATH.Length - 1));
                        }
                        else
                        {
                            MainFrameControl.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            try
                            {
                                MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked = !(MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked);
                                MainFrameControl.ShowLowSyncSpaceDialogue();
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteToLogFile("UC_FileSyncSummary.cs  updatecurrentSyncingFolder Ex_" + Ex.Message, LoggingLevel.Error, null, false);
                            }
                        }));

                        }
                    }
                    else if (pmessage.StartsWith("EndSync"))
                    {
                        // EndSync marks the rows of the folder recorded by StartSync as finished,
                        // refreshes the icon, and clears that folder's error rows from the list
                        // and from the activity table. With no recorded folder or no folder table,
                        // the status becomes "Up to date" instead.
                        if (MainFrame.currentSyncingFolder != string.Empty && mdtSyncDirectoryListing != null)
                        {
                            DataRow[] dr = mdtSyncDirectoryListing.Select(string.Format("[serverpath] = '{0}'", MainFrame.currentSyncingFolder.Replace("'", "''")));

                            foreach (DataRow r in dr)
                            {
                                SetStatus(r);
                            }
                            try
                            {
                                SetSyncNotificationIcon();
                                RemoveErrorRows(dr);
                                RemoveActivityErrorRows(dr);
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteToLogFile("updateSyncUIWithSyncIcon " + Ex.Message, LoggingLevel.Error, null, true);
                            }
                        }
                        else
                        {
                            Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Up to date";
                        }
                        // Cleared in both cases, so the next StartSync records a new folder.
                        MainFrame.currentSyncingFolder = string.Empty;
                        MainFrame.currentSyncingFolder_Name = string.Empty;
                    }
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("updatecurrentSyncingFolder ex=Lock" + ex.Message, LoggingLevel.Error, null, true);
              
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lock);
                }
            }
        }
        private void SetSyncNotificationIcon()
        {
            try
            {
                int numOfNetworkfolders = mdtSyncDirectoryListing.Rows.Count;
                var dr1 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='4'");
                var dr2 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='2'");
                var dr0 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='0'");
                var dr4 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='1'");
                var dr5 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='5' OR [syncFolderStatus]='7' OR [syncFolderStatus]='6'");

                // Same completion sum as SetSyncStatus. When the sum does not match and sync is
                // not paused, any folder at 0 or 1 shows StartSync; otherwise any folder at 4
                // shows "Pending Sync"; otherwise the icon stays as it is. Nothing changes while
                // paused.
                if (numOfNetworkfolders == dr2.Count() + dr5.Count() - dr1.Count() && !MainFrameControl.mainApplicationWindowObject.pause)
                {

                    MainFrameControl.fenrodorsyncHandler.UpdateShell(SeldaTra.Constants.FENRODORSYNCFOLDERPATH.Substring(0, SeldaTra.Constants.FENRODORSYNCFOLDERPATH.Length - 1));
                    MainFrameControl.SetNotificationIcon("EndSync");
                }
                else if (!MainFrameControl.mainApplicationWindowObject.pause)
                {
                    if (dr0.Count() > 0 || dr4.Count() > 0)
                    {
                        MainFrameControl.SetNotificationIcon("StartSync");
                    }
                    else if (dr1.Count() > 0)
                    {
                        MainFrameControl.SetNotificationIcon("Pending Sync");
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("SetSyncNotificationIcon " + Ex.Message, LoggingLevel.Error, null, true);
            }
        }
        public void RemoveActivityErrorRows(System.Data.DataRow[] mdtSyncDirectoryListing)
        {
            try
            {
                // For folders now at status 2, the activity rows named after the folder are
                // removed from the shared table. The name uses the same form as in
                // SetActivityErrorTooltip.
                foreach (System.Data.DataRow row in mdtSyncDirectoryListing)
                {
                    if (row["syncFolderStatus"].ToString() == "2")
                    {
                        if (Utility.Constants.FENRODORSYNC_ACTIVITY != null)
                        {
                            string errorPath = row["serverpath"].ToString();
                            errorPath += "//";
                            string testPath1 = errorPath.TrimStart('/');
                            string testPath = testPath1;
                            if (Utility.Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("name"))
                            {
                                testPath = testPath.Replace("'", "''");
                                System.Data.DataRow[] drTemp = Utility.Constants.FENRODORSYNC_ACTIVITY.Select("[name]='" + testPath + "'");
                                lock (Utility.Constants.FENRODORSYNC_ACTIVITY)
                                {
                                    try
                                    {
                                        foreach (System.Data.DataRow r in drTemp)
                                        {
                                            // Removed rather than deleted, so these rows leave the
                                            // table at once and never show up in a later
                                            // GetChanges.
                                            Utility.Constants.FENRODORSYNC_ACTIVITY.Rows.Remove(r);
                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        Helper.WriteToLogFile("RemoveActivityErrorRows ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("RemoveActivityErrorRows " + Ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// A folder in disbaleFolderList gets "6" (disabled, synced) instead of "2". The same code
        /// is written into the stored folder entry, an ArrayList held in FenrodorSyncedFolderList.
        /// The entry is found by currentSyncingFolder, which equals the row's serverpath because
        /// the caller selected rows by it.
        /// </summary>
        private DataRow SetStatus(DataRow r)
        {
            // The id decides between the normal success code and the disabled one. Both branches
            // set the success icon and set TooltipEnable to False.
            if (!MainFrameControl.disbaleFolderList.Contains(r["id"].ToString()))
            {
                r["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_success.png";
                r["syncIconVisibility"] = "Visible";
                r["syncFolderStatus"] = "2";
                r["TooltipEnable"] = "False";

                if (FileUtilities.FenrodorSyncedFolderList.ContainsKey(MainFrame.currentSyncingFolder))
                {
                    marrSyncedFolder = (ArrayList)FileUtilities.FenrodorSyncedFolderList[MainFrame.currentSyncingFolder];
                    marrSyncedFolder[2] = "2";
                }
            }
            else
            {
                r["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_success.png";
                r["syncIconVisibility"] = "Visible";
                r["syncFolderStatus"] = "6";
                r["TooltipEnable"] = "False";

                if (FileUtilities.FenrodorSyncedFolderList.ContainsKey(MainFrame.currentSyncingFolder))
                {
                    marrSyncedFolder = (ArrayList)FileUtilities.FenrodorSyncedFolderList[MainFrame.currentSyncingFolder];
                    marrSyncedFolder[2] = "6";
                }
            }
            return r;
        }

        /// <summary>
        /// remove row if exist
        /// </summary>
        /// <param name="Row"></param>
        public void RemoveSyncSummaryRows(System.Data.DataRow Row)
        {
            try
            {
                System.Data.DataTable ListboxUITable = null;
                MainFrameControl.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        try
                        {
                            ListboxUITable = this.syncList.DataContext as System.Data.DataTable;
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("UC_FileSyncSummary.cs  RemoveSyncSummaryRows Ex1_" + Ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                if (ListboxUITable != null)
                {
                    lock (ListboxUITable)
                    {
                        try
                        {
                            MainFrameControl.Dispatcher.Invoke(
                                new Action(() =>
                                {
                                    try
                                    {
                                        // Removes the first UI row with the same time value. The
                                        // break is needed because removing from Rows while
                                        // enumerating it would make the next step of the loop
                                        // throw.
                                        foreach (System.Data.DataRow r in ListboxUITable.Rows)
                                        {
                                            if (r["time"].ToString() == Row["time"].ToString())
                                            {
                                                ListboxUITable.Rows.Remove(r);
                                                break;
                                            }
                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        Helper.WriteToLogFile("UC_FileSyncSummary.cs  RemoveSyncSummaryRows Ex_" + Ex.Message, LoggingLevel.Error, null, false);
                                    }
                                }));
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("RemoveSyncSummaryRows ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("RemoveSyncSummaryRows " + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        public void ClearData()
        {
            try
            {
                // Stops the painting timer and resets the icon; startSyncStatusThread or
                // Start_Sync starts the timer again.
                SyncdispatcherTimer.Stop();
                MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source =SeldaTra. Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);
                lastButtonVisibleItem = null;
                
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ClearData " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        public void NetworkChange_NetworkAvailabilityChanged(bool pisNetworkAvailable)
        {
            try
            {

                // Offline: the status becomes "Connecting...", and the label shows it.
                if (!pisNetworkAvailable)
                {
                    isNetworkAvailable = false;
                    try
                    {
                        MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);
                        Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Connecting...";
                        MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs StartSyncMessage :: " + ex.Message, LoggingLevel.Error, null, true);

                    }

                }
                else
                {
                    isNetworkAvailable = true;
                    try
                    {
                        MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);
                        // Online again: the status depends on configuration and login. A logged-in
                        // user with sync configured sees "Preparing to sync - " plus the current
                        // folder name when one is known, otherwise "Syncing". RefreshSyncUI checks
                        // that prefix to blank the progress line.
                        if (!MainFrame.isFenroDorSyncConfigured)
                        {
                            if (Utility.Constants.loggedInState == 1) // user logged in
                            {
                                Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Configure Sync to start syncing";
                                MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                            }
                            else // not user logged in
                            {
                                Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync is not possible at this time. Please login to start syncing.";
                               
                                MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                            }
                        }
                        else
                        {
                            if (Utility.Constants.loggedInState == 0) // not user logged in
                            {
                                Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync is not possible at this time. Please login to start syncing.";

                                MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;

                            }
                            else // User logged in
                            {
                                if (MainFrame.currentSyncingFolder_Name.Length > 0)
                                {
                                    Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Preparing to sync -  " + MainFrame.currentSyncingFolder_Name;
                                }
                                else
                                {
                                    Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Syncing";
                                }

                                MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Utility.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("FenroDorSyncSummary..cs StartSyncMessage :: " + ex.Message, LoggingLevel.Error, null, true);
                    }

                }


            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDor Sync Summary -  NetworkChange_NetworkAvailabilityChanged()  " + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        public void Finish(string message)
        {
        }
        /// <summary>
        /// Start Timer if not enabled
        /// </summary>
        public void Start_Sync()
        {
            // Only a stopped timer is started, so a running one keeps its current interval.
            if (!SyncdispatcherTimer.IsEnabled)
            {
                StartTimer(); // Start the timer
            }
        }
        /// <summary>
        /// Give the information about the delete permenetly and restore files
        /// </summary>
        public void ShowDeleteSummaryWindow()
        {
            try
            {
                // Explains that deletions go to the domain trash can. If the dialog result is YES,
                // the help page opens in the default browser.
                string title = string.Format("File recovery");
                string message = string.Format("Deleting a file from your FenroDorSync folder does not permanently delete it from the {0} Cloud. Deleted files and folders are moved from their original location in the cloud to the domain Trash Can.\n\n" +
                 "The domain admin can configure a set number of days items remain in the Trash Can before they are removed permanently. Within the configured period of time, an admin user of your domain can restore deleted files/folders. If restored, the files/folders are moved back to their original location in the cloud and are then synced back to your desktop.\n\n" +
                 "If you accidently delete files from your FenroDorSync folder, you can potentially restore them from your machine’s Recycle Bin.", resBundle.GetString("CommonResourceBundle", "appTitle"));
                ConnectorHelper.ShowMessage(message, title, "OnlineHelp", "DeleteSummary", MainFrameControl.mainApplicationWindowObject, "Recovering Deleted Files", false, true, false);
                // The result is read from ConnectorHelper.mstrResult right after ShowMessage.
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    Helper.LaunchURLInDefaultBrowser("http://sync-help.example/help/");
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ShowDeleteSummaryWindow Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        public void refreshResourceBundleUI()
        {
            // The button background comes from the resource bundle's default foreground colour
            // entry.
            btnConfigureSync.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            tblk1.Text = "Sync OfficeChat cloud";
        }



        /// <summary>
        /// Escapes a value for a LIKE pattern in a DataTable filter. [, ], % and * are wrapped in
        /// brackets so they match literally, and quotes are doubled; every other character, &amp;
        /// and \ included, is copied as it is. For example, a[1]*'b becomes a[[]1[]][*]''b.
        /// </summary>
        public string EscapeLikeValueString(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                switch (c)
                {
                    case ']':
                    case '[':
                    case '%':
                    case '*':
                        sb.Append("[").Append(c).Append("]");
                        break;
                    case '\'':
                        sb.Append("''");
                        break;
                    case '&':
                    case '\\':
                        sb.Append(c);
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public string GetQuery()
        {
            string query = string.Empty;
            try
            {
                // Builds the Select filter from the saved choices. A folder other than "All Synced
                // Folders" adds path like 'folder\*', a status other than "All" adds
                // activity='status', and the two are joined by and. For example, C:\Sync\Docs with
                // Uploaded gives path like 'C:\Sync\Docs\*' and activity='Uploaded'. With both
                // choices at All, the query is empty and selects every row.
                if (Utility.DocUserConfig.document.SyncFilterOnFolder != "All Synced Folders")
                {
                    if (Utility.Constants.FENRODORSYNC_ACTIVITY != null)
                    {
                        if (Utility.Constants.FENRODORSYNC_ACTIVITY.Columns != null)
                        {
                            if (Utility.Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("path"))
                            {
                                string path = Utility.DocUserConfig.document.SyncFilterOnFolder + "\\";
                                path = EscapeLikeValueString(path);
                                query = "path like '" + path + "*'";
                            }
                        }
                    }
                }
                if (Utility.DocUserConfig.document.SyncFilterOnStatus != "All")
                {
                    if (Utility.Constants.FENRODORSYNC_ACTIVITY != null)
                    {
                        if (Utility.Constants.FENRODORSYNC_ACTIVITY.Columns != null)
                        {
                            if (Utility.Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("activity"))
                            {
                                string status = DocUserConfig.document.SyncFilterOnStatus.Replace("'", "''");
                                if (query != string.Empty)
                                {
                                    query = query + " and activity='" + status + "'";
                                }
                                else
                                {
                                    query = "activity='" + status + "'";
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetQuery Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            return query;

        }
        public void RemoveSyncSummryPath()
        {
            string query = string.Empty;
            try
            {
                lock (Utility.Constants.FENRODORSYNC_ACTIVITY)
                {
                    if (Utility.Constants.FENRODORSYNC_ACTIVITY != null)
                    {
                        if (Utility.Constants.FENRODORSYNC_ACTIVITY.Columns != null)
                        {
                            if (Utility.Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("path"))
                            {
                                // Drops activity rows that lie outside every configured folder.
                                // Each folder's local path plus a backslash becomes a Not like
                                // clause, joined by and, for example path Not like 'C:\Sync\A\%'
                                // and path Not like 'C:\Sync\B\%'. Matching rows are removed and
                                // the summary is saved. With no folders configured, the whole
                                // table is cleared and saved.
                                if (FileUtilities.FenrodorSyncedFolderList.Count > 0)
                                {
                                    foreach (System.Collections.ArrayList syncedFolder in FileUtilities.FenrodorSyncedFolderList.Values)
                                    {
                                        string path = syncedFolder[1].ToString() + "\\";
                                        string testpath = path.Replace(@"\\", @"\");
                                        testpath = EscapeLikeValueString(testpath);
                                        if (query == string.Empty)
                                        {
                                            query = "path Not like '" + testpath + "%'";
                                        }
                                        else
                                        {
                                            query = query + " and path Not like '" + testpath + "%'";
                                        }
                                    }

                                    System.Data.DataRow[] rows = Utility.Constants.FENRODORSYNC_ACTIVITY.Select(query);
                                    if (rows.Length > 0)
                                    {
                                        foreach (System.Data.DataRow r in rows)
                                        {
                                            Utility.Constants.FENRODORSYNC_ACTIVITY.Rows.Remove(r);
                                        }
                                        Helper.WriteToLogFile("calling SaveMangoSyncSummary----5" , LoggingLevel.ALL, null, false);
                                        MainFrameControl.SaveMangoSyncSummary();
                                    }
                                }
                                else
                                {
                                    Helper.WriteToLogFile("calling SaveMangoSyncSummary----6", LoggingLevel.ALL, null, false);
                                    Utility.Constants.FENRODORSYNC_ACTIVITY.Rows.Clear();
                                    MainFrameControl.SaveMangoSyncSummary();
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("RemoveSyncSummryPath Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
           
        }
        public void GetScrollNextData(System.Windows.Controls.ListBox TabListbox)
        {
            try
            {
                int StartRow = 0;
                int EndRow = 0;
                System.Data.DataTable ListboxDataTable = null;

                // The bound table is read on the UI thread first.
                MainFrameControl.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        try
                        {
                            ListboxDataTable = TabListbox.DataContext as System.Data.DataTable;
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("UC_FileSyncSummary.cs  GetScrollNextData Ex1_" + Ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                // The activity table is locked only while its rows are selected and copied on this
                // thread. The copy is appended on the UI thread after the lock is released, so the
                // UI thread never waits on a lock held by a thread that waits for it.
                System.Data.DataTable TabSelectedMainDataTable = null;
                lock (Utility.Constants.FENRODORSYNC_ACTIVITY)
                {
                            try
                            {
                                System.Data.DataTable dt = new System.Data.DataTable();
                                System.Data.DataRow[] rows = Utility.Constants.FENRODORSYNC_ACTIVITY.Select(GetQuery());
                                if (rows != null && rows.Length > 0)
                                {
                                    dt = rows.CopyToDataTable();
                                }
                                TabSelectedMainDataTable = dt;
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteToLogFile("UC_FileSyncSummary.cs  GetScrollNextData Ex2_" + Ex.Message, LoggingLevel.Error, null, false);
                            }
                }
                    if (TabSelectedMainDataTable != null)
                    {
                        lock (ListboxDataTable)
                        {
                            try
                            {
                                MainFrameControl.Dispatcher.Invoke(
                                    new Action(() =>
                                    {
                                        try
                                        {
                                            if (ListboxDataTable != null)
                                            {
                                                if (ListboxDataTable.Rows != null)
                                                {
                                                    // The next page ends just above the rows already
                                                    // shown. With 250 matching rows and 80 shown,
                                                    // StartRow is 250 - 1 - 180 = 69 and EndRow is 169,
                                                    // so rows 169 down to 70 are appended below rows 249
                                                    // to 170.
                                                    StartRow = TabSelectedMainDataTable.Rows.Count - 1 - (ListboxDataTable.Rows.Count + Fetchcount);
                                                    EndRow = StartRow + Fetchcount;
                                                }
                                            }

                                            // An EndRow past the last row means there is nothing
                                            // new to show.
                                            if (EndRow < TabSelectedMainDataTable.Rows.Count)
                                            {
                                                if (ListboxDataTable != null)
                                                {
                                                    if (ListboxDataTable.Rows != null)
                                                    {
                                                        // Fetches only while the list holds fewer than
                                                        // Fetchcount rows. offsetValue counts the fetch, and
                                                        // the busy flag stays set while the rows are
                                                        // appended.
                                                        if (ListboxDataTable.Rows.Count < Fetchcount)
                                                        {
                                                            isInScrollBarFetchingList = true;
                                                            offsetValue++;
                                                            GetNRowsFromDataTable(TabSelectedMainDataTable, ListboxDataTable, StartRow, EndRow, TabListbox);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteToLogFile("UC_FileSyncSummary.cs  GetScrollNextData Ex3_" + Ex.Message, LoggingLevel.Error, null, false);
                                        }
                                    }));
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteToLogFile("GetScrollNextData ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
                            }
                        }
                    }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("Listbox_ScrollChanged Ex_" + Ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// This Method is used to retry the failed files to be synced.
        /// </summary>
        public void RetrySync()
        {
            try
            {
                // Tell  the app to retry.
                SocketEngine.Send("mfwtosync=retry");
                // The retry request goes out over the socket first, and the analytics event is
                // logged after it.
                GoogleAnalyticsLogger.LogEvent("Sync", "Retry Failed Files", null, null, false);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("RetrySync " + Ex.Message, LoggingLevel.Error, null, true);
            }

        }

        #region for share button
        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            // The clicked row is found from the mouse position rather than from the selection,
            // because SelectionChanged clears the selection after every click.
            int index = IndexUnderMouseCursor;
            DataRowView rowView = (DataRowView)syncList.Items[index];
            System.Data.DataRow row = rowView.Row;
            string path = row["path"].ToString();
            // The share button is hidden before the share window opens, and the window is opened
            // only for a path that still exists.
            row["ShareBtnVisible"] = "Collapsed"; 
            if (File.Exists(path) || Directory.Exists(path))
            {
                MainFrameControl.CallShareWindowfromOfficePlugin(string.Empty, string.Empty, string.Empty, path);
            }
        }

        private void syncList_MouseEnter(object sender, MouseEventArgs e)
        {
            // Mouse interception is started only while the main window is inactive, and the leave
            // handler stops it under the same condition.
            if (!mobjMainFrameControl.mainApplicationWindowObject.IsActive)
            {
                DorteVan.HelperClasses.InterceptMouse.StartIntercepting();
            }
        }

        private int IndexUnderMouseCursor
        {
            get
            {
                // Scans the item containers for the one under the pointer. The result is -1 when
                // none is, including when the containers have not been generated yet.
                int index = -1;
                for (int i = 0; i < syncList.Items.Count; i++)
                {
                    ListViewItem item = GetListViewItem(i);
                    if (IsMouseOver(item))
                    {
                        index = i;
                        break;
                    }
                }
                return index;
            }
        }
        private ListViewItem GetListViewItem(int index)
        {
            // No containers exist until the generator has finished, and ContainerFromIndex gives
            // null for any row that has no container.
            if (syncList.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                return null;

            return syncList.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
        }
        private bool IsMouseOver(Visual target)
        {
            if (target != null)
            {
                // Hit test in the item's own coordinates: its descendant bounds are compared with
                // the pointer position that MouseUtilities reports for the item.
                Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
                Point mousePos = MouseUtilities.GetMousePosition(target);
                return bounds.Contains(mousePos);
            }
            return false;
        }
        private void syncList_MouseMove(object sender, MouseEventArgs e)
        {
            // Each move hides the share button shown last and shows it on the hovered row, unless
            // that row is deleted or carries an error image.
            MainFrameControl.Dispatcher.Invoke(
              new Action(() =>
              {
                  try
                  {
                      int index = IndexUnderMouseCursor;
                      if (lastButtonVisibleItem != null)
                      {
                          DataRowView rowView1 = lastButtonVisibleItem;
                          System.Data.DataRow row1 = rowView1.Row;
                          row1["ShareBtnVisible"] = "Collapsed";
                      }
                      if (index > -1)
                      {
                          DataRowView rowView = (DataRowView)syncList.Items[index];
                          System.Data.DataRow row = rowView.Row;
                          if (row["DeleteImageVisible"].ToString() != "Visible" && row["errorStringImage"].ToString() == "")
                          {
                              row["ShareBtnVisible"] = "Visible";
                          }
                          lastButtonVisibleItem = rowView;
                      }
                  }
                  catch (Exception Ex)
                  {
                      Helper.WriteToLogFile("UC_FileSyncSummary.cs  syncList_MouseMove Ex_" + Ex.Message, LoggingLevel.Error, null, false);
                  }
              }));
        }
        private void syncList_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!mobjMainFrameControl.mainApplicationWindowObject.IsActive)
            {
                InterceptMouse.StopIntercepting();
            }
        }
        #endregion

        #region Searchbox Implementation

        /// <summary>
        /// Search Message
        /// </summary>
        /// <param name="searchText"></param>
        internal void Search(string searchText)
        {
            try
            {
                    if (Utility.Constants.FENRODORSYNC_ACTIVITY != null)
                    {
                        try
                        {
                    // Clearing the text while filtered restores the live list. A new non-empty
                    // text, compared case-insensitively with the last one, rebuilds the filtered
                    // list. Repeating the same text, or clearing it with no filter on, does
                    // nothing.
                    if (string.IsNullOrEmpty(searchText) && IsFilterOn)
                    {
                        SearchText = searchText;
                        IsFilterOn = false;
                        gridFilteredList.Visibility = Visibility.Collapsed;
                        gridSyncedList.Visibility = Visibility.Visible;
                    }
                    else if (!string.IsNullOrEmpty(searchText) && !searchText.Equals(SearchText, StringComparison.OrdinalIgnoreCase))
                    {
                        // The history footer belongs to the live list, so it is hidden while
                        // search results are shown.
                        MainFrameControl.fileSyncFooterControl.brdShowHistoryFooter.Visibility = Visibility.Collapsed;
                        System.Data.DataTable ListboxUIDataTable = CreateUIDatatable();
                        System.Data.DataTable Alldatarow = new System.Data.DataTable();
                        // Results follow the folder and status filters and are not limited to
                        // Fetchcount rows.
                        System.Data.DataRow[] drsearch = Utility.Constants.FENRODORSYNC_ACTIVITY.Select(GetQuery());
                        if (drsearch != null && drsearch.Length > 0)
                        {
                            Alldatarow = drsearch.CopyToDataTable();
                        }
                        for (int i = 0; i < Alldatarow.Rows.Count; i++)
                        {
                            {
                                // A row matches when its first column contains the search text,
                                // ignoring case.
                                if (Alldatarow.Rows[i][0].ToString().ToUpper().Contains(searchText.ToUpper()))
                                {
                                    System.Data.DataRow NewRow = ListboxUIDataTable.NewRow();
                                    // Passing true for IsSearchrow keeps GetUIDataRow from
                                    // deleting duplicate rows in the live list.
                                    NewRow = GetUIDataRow(Alldatarow.Rows[i], NewRow, null, true);
                                    if (NewRow != null)
                                    {
                                        ListboxUIDataTable.Rows.Add(NewRow);
                                    }
                                }

                            }

                        }

                        SearchText = searchText;
                        IsFilterOn = true;
                        FilteredList.DataContext = ListboxUIDataTable;
                        gridFilteredList.Visibility = Visibility.Visible;
                        gridSyncedList.Visibility = Visibility.Collapsed;
                    }
                }
                        catch (Exception Ex)   
                    {
                        SeldaTra.Helper.WriteToLogFile(" Search Syncsummary ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
                    }
            }
          }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile(" Search Syncsummary ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Is Filter is on or off
        /// </summary>
        public bool IsFilterOn { get; set; }

        /// <summary>
        /// Get the value from the text box
        /// </summary>
        public string SearchText { get; set; }

     

        private void gridNotSync_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // While the not-synced panel is visible, the search and select controls are
                // disabled; they are enabled again when the panel hides.
                if (gridNotSync.Visibility == Visibility.Visible)
                {
                    MainFrameControl.FileSyncHeader.gridSearch.IsEnabled = false;
                    MainFrameControl.FileSyncHeader.mnuSelect.IsEnabled = false;
                }
                else
                {
                    MainFrameControl.FileSyncHeader.gridSearch.IsEnabled = true;
                    MainFrameControl.FileSyncHeader.mnuSelect.IsEnabled = true;
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile(" Search Syncsummary ex=Lock" + Ex.Message, LoggingLevel.Error, null, true);
            }
        }
        #endregion
    }
}
