/*
 * Builds and pages the sync-history list shown in a history window. CreateDataTable filters the
 * shared activity table under a lock, using either the file-sync control's query or one that
 * GetQuery builds from the chosen folder and status. It remembers that query and binds the last
 * hundred matching rows, converted by GetUIDataRow, to the list. When the list is scrolled to its
 * bottom, syncList_ScrollChanged starts GetScrollNextData on a worker thread, which reruns the
 * remembered query and appends the next older page on the UI thread. Selecting a row opens it in
 * Explorer or shows a short-lived alert, and the filter menu handlers rebuild the list with new
 * filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Data;
using SeldaTra;

namespace DorteVan.WPFWindow.Sync_SubHelper
{
    /// <summary>
    /// Drives one history window and keeps paging state between calls: the last query used, whether
    /// a page fetch is running, and a page counter.
    /// </summary>
    class FullSyncHistory_Helper
    {

        private SyncSummaryHistoryWindow syncSummaryHistoryWindow = null;
        /// <summary>
        /// Set while a page is being appended. The scroll handler ignores scroll events while it is
        /// true, and GetNRowsFromDataTable and the fetch block reset it to false when they finish.
        /// </summary>
        private bool isInScrollBarFetchingList;
        /// <summary>
        /// The row whose share button was last made visible by a selection.
        /// </summary>
        private DataRowView lastButtonVisibleItem;

        public FullSyncHistory_Helper(SyncSummaryHistoryWindow syncSummaryHistoryWindow)
        {
            this.syncSummaryHistoryWindow = syncSummaryHistoryWindow;
        }

        /// <summary>
        /// Shows the list grid and fills it with the first page. fromLocal is false, so the
        /// file-sync control's query is used rather than GetQuery.
        /// </summary>
        internal void LoadList()
        {
            try
            {
                syncSummaryHistoryWindow.gridSyncedList.Visibility = Visibility.Visible;
                this.CreateDataTable("", "", false);
                Console.Write(mdtSyncDirectoryListing.Rows.Count);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs FenroDorSyncServer_MouseEnter :: " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces the list's content with the newest page of rows matching the current filter.
        /// When fromLocal is true, the folder and status arguments go through GetQuery; otherwise
        /// they are ignored and the file-sync control's own query is used. Nothing happens if the
        /// shared activity table is null, and failures are logged.
        /// </summary>
        public void CreateDataTable(string SyncFilterOnFolder, string SyncFilterOnStatus, bool fromLocal = false)
        {
            try
            {
                if (SeldaTra.Constants.FENRODORSYNC_ACTIVITY != null)
                {
                    // The activity table is shared, so selecting, copying and accepting changes
                    // all happen under its lock; GetScrollNextData takes the same lock.
                    lock (SeldaTra.Constants.FENRODORSYNC_ACTIVITY)
                    {
                        try
                        {
                            DataTable atLastRefreshTable = new DataTable();
                            String atLastRefreshQuery = syncSummaryHistoryWindow.MainFrameControl.fileSyncControl.GetQuery();
                            if (fromLocal == true)
                            {
                                atLastRefreshQuery = this.GetQuery(SyncFilterOnFolder, SyncFilterOnStatus);


                            }
                            // Saved so later page fetches rerun exactly this filter instead of the
                            // control's default query.
                            lastRefreshQuery = atLastRefreshQuery;
                            // An empty query string selects every row. With no matches, the table
                            // stays a new DataTable with no rows or columns.
                            DataRow[] atLastRefreshRows = SeldaTra.Constants.FENRODORSYNC_ACTIVITY.Select(atLastRefreshQuery);
                            if (atLastRefreshRows != null && atLastRefreshRows.Length > 0)
                                atLastRefreshTable = atLastRefreshRows.CopyToDataTable();

                            // Picks the last Fetchcount rows, walked backwards. With 250 rows and
                            // Fetchcount 100, startRow is 149 and EndRow is 249, so rows 249 down
                            // to 150 are bound. With 30 rows, startRow is -71, which
                            // GetNRowsFromDataTable turns into -1, so rows 29 to 0 are used and
                            // the list is marked complete.
                            int startRow = atLastRefreshTable.Rows.Count - 1 - Fetchcount;
                            int EndRow = startRow + Fetchcount;
                                // Clearing Tag re-enables scroll paging; GetNRowsFromDataTable
                                // sets it again when this first page already reaches row 0.
                                syncSummaryHistoryWindow.syncList.Tag = null;
                                syncSummaryHistoryWindow.syncList.DataContext = this.GetNRowsFromDataTable(atLastRefreshTable, null, startRow, EndRow, syncSummaryHistoryWindow.syncList);
                            
                            // Commits pending changes on the shared table, including any rows
                            // still marked deleted.
                            SeldaTra.Constants.FENRODORSYNC_ACTIVITY.AcceptChanges();
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("CreateDataTable ex=Lock" + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: CreateDataTable()" + ex.Message);
            }
        }


        DataTable mdtSyncDirectoryListing = null;
        /// <summary>
        /// Filter used by the last CreateDataTable; while it is null, GetScrollNextData falls back
        /// to the control's query.
        /// </summary>
        private string lastRefreshQuery = null;

        /// <summary>
        /// Converts MainDataTable rows from EndRow down to startRow+1 into list rows, so higher
        /// indexes come first. With ListboxDataTable null, a new table from the file-sync control's
        /// CreateUIDatatable is filled and returned; otherwise rows are appended to
        /// ListboxDataTable and that same table is returned. Rows for which GetUIDataRow returns
        /// null are skipped. Returns null if anything throws, for example an index past the end of
        /// MainDataTable.
        /// </summary>
        public DataTable GetNRowsFromDataTable(DataTable MainDataTable, DataTable ListboxDataTable, int startRow, int EndRow, ListBox TabListbox)
        {
            try
            {
                // A start at or below zero means this page reaches the first row. Setting -1 makes
                // the loop include row 0, and the "Succses" tag stops further scroll fetches. At
                // exactly 0 the page gets one extra row: 101 rows give indexes 100 to 0.
                if (startRow <= 0)
                {
                    startRow = -1;
                    TabListbox.Tag = "Succses";
                }
                if (ListboxDataTable == null)
                {
                    DataTable tmpdatatable = syncSummaryHistoryWindow.MainFrameControl.fileSyncControl.CreateUIDatatable();
                    if (tmpdatatable != null)
                    {
                        for (int i = EndRow; i > startRow; i--)
                        {
                            DataRow row = tmpdatatable.NewRow();
                            // Passing the new table lets GetUIDataRow remove duplicates from it
                            // when the list has no bound table yet.
                            row = GetUIDataRow(MainDataTable.Rows[i], row, tmpdatatable);
                            if (row != null)
                            {
                                tmpdatatable.Rows.Add(row);
                            }
                        }
                    }
                    // Reset on every exit so the scroll handler can request the next page.
                    isInScrollBarFetchingList = false;
                    return tmpdatatable;
                }
                else
                {
                    for (int i = EndRow; i > startRow; i--)
                    {
                        DataRow row = ListboxDataTable.NewRow();
                        row = GetUIDataRow(MainDataTable.Rows[i], row);
                        if (row != null)
                        {
                            ListboxDataTable.Rows.Add(row);
                        }
                    }
                    this.isInScrollBarFetchingList = false;
                    return ListboxDataTable;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetNRowsFromDataTable Ex_" + ex.Message.ToString());
            }
            this.isInScrollBarFetchingList = false;
            return null;
        }

        /// <summary>
        /// Maps one activity row to a list row. Its name field, a '/'-separated relative path, is
        /// cut at its last '/' and prefixed with the sync folder path to form the path column, and
        /// the last segment becomes the displayed name. Activity text, tooltip, icon, size and
        /// formatted time come from the row and the local file system. Returns NewRow, or null when
        /// no name can be derived or any step throws. Unless IsSearchrow is set, older list rows
        /// for the same path are deleted first.
        /// </summary>
        public DataRow GetUIDataRow(DataRow row, DataRow NewRow, DataTable ListboxUIDataTable = null, bool IsSearchrow = false)
        {
            try
            {
                string path1 = row["name"].ToString();
                // Keeps the text before the last '/': "Docs/a.txt" gives "Docs", "Docs/Sub/" gives
                // "Docs/Sub", and a name with no '/' is kept whole.
                int index = path1.LastIndexOf('/') + 1;
                if (index > 0)
                    path1 = path1.Substring(0, index - 1);
                // Defaults for every row; the activity checks below may override them.
                NewRow["DeleteImageVisible"] = "Collapsed";
                NewRow["StatusLabelColour"] = "#FFB3B3B3";
                // The '/' form is kept for the fallback naming below.
                string strPath = path1;
                path1 = path1.Replace('/', '\\');
                string path = SeldaTra.Constants.FENRODORSYNCFOLDERPATH + path1;
                NewRow["path"] = path;
                if (!IsSearchrow)
                {
                    // Runs on the window's thread because the list's DataContext is a UI property;
                    // when already on that thread, Dispatcher.Invoke runs the delegate directly.
                    syncSummaryHistoryWindow.Dispatcher.Invoke(() =>
                    {
                        try
                        {

                            // The table bound to the list takes precedence; the passed table is
                            // used only while nothing is bound.
                            DataTable ListboxUITable = syncSummaryHistoryWindow.syncList.DataContext as DataTable;
                            if (ListboxUITable == null)
                            {
                                ListboxUITable = ListboxUIDataTable;
                            }
                            if (ListboxUITable != null)
                            {
                                // Quotes are doubled so the path stays inside the filter's string
                                // literal.
                                string searchpath = path.Replace("'", "''");
                                // Finds rows already shown for the same path whose time is not
                                // later than this row's and deletes them, so an older entry for a
                                // path gives way to this one.
                                List<DataRow> drlist = ListboxUITable.Select("path='" + searchpath + "' and time <= '" + row["time"].ToString() + "'").ToList();
                                foreach (DataRow rowx in drlist)
                                {
                                    rowx.Delete();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("GetUIDataRow - ListboxUITable.delete duplicate rows  Ex_" + ex.Message.ToString());
                        }
                    });
                }
                // Size is set only when a file exists at the path; a folder or a missing file
                // leaves it unset.
                if (File.Exists(path))
                {
                    FileInfo file = new FileInfo(path);
                    NewRow["size"] = Helper.GetFileSize((double)file.Length);
                }
                NewRow["time"] = row["time"];
                // Takes the segment after the last '\' as the display name.
                index = path1.LastIndexOf('\\') + 1;
                string[] arr = null;
                path1 = path1.Substring(index, path1.Length - index);
                // An empty segment, from an empty path or one ending in a separator, falls back to
                // the '/' form. A strPath of "Top/Sub/" gives the name "Sub" and "/Top" in the
                // size column, a single segment becomes the name, and an empty path stays empty so
                // the row is dropped.
                if (path1 == string.Empty)
                {
                    path1 = strPath.TrimEnd('/');
                    path1 = path1.Replace('\\', '/');
                    arr = Regex.Split(path1, "/");
                    if (arr.Length > 0)
                    {
                        if (arr.Length == 1)
                        {
                            path1 = arr[0];
                        }
                        else
                        {
                            path1 = arr[1];
                            NewRow["size"] = "/" + arr[0];
                        }
                    }
                }
                // Rows without a name yield null and the caller skips them.
                if (path1.Length > 0)
                {
                    string activity = row["activity"].ToString();
                    // The raw activity code becomes display text through the file-sync control;
                    // the checks below compare that text without regard to case.
                    activity = syncSummaryHistoryWindow.MainFrameControl.fileSyncControl.GetActivity(activity);
                    string x = (string)row["time"];
                    bool isFolder = false;
                    try
                    {
                        isFolder = Convert.ToBoolean(row["isDirectory"]);
                    }
                    catch (Exception ex)
                    {

                    }
                    // time holds DateTime ticks as a string; a non-string or non-numeric value
                    // throws, and the outer catch drops the row.
                    long ticks = Convert.ToInt64(x);
                    DateTime dt = new DateTime(ticks);
                    string formattedTime = syncSummaryHistoryWindow.MainFrameControl.fileSyncControl.GetFormattedTime(dt);
                    NewRow["name"] = path1;
                    NewRow["activity"] = activity;
                    NewRow["DeleteImageVisible"] = "Collapsed";
                    // For a rename, errorCode holds the other path of the operation. When both
                    // share a parent folder the row says Renamed, otherwise Moved. For name
                    // "A/new.txt" and errorCode "A/old.txt", the tooltip reads "Renamed from
                    // old.txt to new.txt."
                    if (activity.ToUpper() == "ENDRENAME".ToUpper())
                    {
                        string sourcepath = row["name"].ToString();
                        string destinationpath = row["errorCode"].ToString();
                        string sourceDIR = Path.GetDirectoryName(sourcepath.TrimEnd('/'));
                        string destinationDIR = Path.GetDirectoryName(destinationpath.TrimEnd('/'));
                        string ToolTipmessage = string.Empty;
                        if (sourceDIR == destinationDIR)
                        {
                            NewRow["activity"] = "Renamed";

                            ToolTipmessage = "Renamed from "
                              + (Path.GetFileName(destinationpath.TrimEnd('/')))
                              + " to "
                              + (Path.GetFileName(sourcepath.TrimEnd('/')))
                              + ".";
                        }
                        else
                        {
                            NewRow["activity"] = "Moved";

                            ToolTipmessage = "Moved from "
                              + (destinationpath.TrimEnd('/'))
                              + " to "
                              + (sourcepath.TrimEnd('/'))
                              + ".";
                        }
                        NewRow["errorStringImage"] = SeldaTra.Constants.STR_PATH_RESORCE_USERCONTROL + "SyncSummary_Delete.png";
                        NewRow["errorStringToolTip"] = ToolTipmessage;
                    }
                    else if (activity.ToUpper() == "DELETED" || activity.ToUpper() == "PENDING SYNC" || activity.ToUpper() == "Item ignored".ToUpper())
                    {
                        // Deleted, pending and ignored rows keep the grey label.
                        NewRow["StatusLabelColour"] = "#FFB3B3B3";
                        // Ignored rows get the skipped icon and a fixed tooltip, deleted rows show
                        // the delete image, and the remaining case, pending sync, gets the
                        // conflict icon with errorCode as its tooltip.
                        if (activity.ToUpper() == "Item ignored".ToUpper())
                        {
                            NewRow["errorStringImage"] = SeldaTra.Constants.STR_PATH_RESORCE_USERCONTROL + "SyncSummary_Skipped.png";
                            NewRow["errorStringToolTip"] = "Sync is unable to process this file. The file has been ignored.";
                        }
                        else if (activity.ToUpper() == "DELETED")
                        {
                            NewRow["DeleteImageVisible"] = "Visible";
                        }
                        else if (activity.ToUpper() != "DELETED")
                        {
                            NewRow["errorStringImage"] = SeldaTra.Constants.STR_PATH_RESORCE_USERCONTROL + "SyncSummary_Conflict.png";
                            NewRow["errorStringToolTip"] = row["errorCode"].ToString();
                        }
                    }
                    NewRow["formattedtime"] = formattedTime;
                    string img = string.Empty;
                    // An existing folder gets the folder icon and an existing file gets the
                    // control's icon for it. For a path that no longer exists, an extension means
                    // a file icon and none means the folder icon.
                    if (Directory.Exists(path))
                    {
                        img = SeldaTra.Constants.STR_PATH_RESORCE_COMMAN + "folder.png";
                    }
                    else if (File.Exists(path))
                    {
                        img = syncSummaryHistoryWindow.MainFrameControl.fileSyncControl.GetImage(path1, path);
                    }
                    else
                    {
                        if (path != null && path.Length > 0)
                        {
                            string ext = Path.GetExtension(path);
                            if (ext != null && ext.Length > 0)
                            {
                                img = syncSummaryHistoryWindow.MainFrameControl.fileSyncControl.GetImage(path1, path);
                            }
                            else
                            {
                                img = SeldaTra.Constants.STR_PATH_RESORCE_COMMAN + "folder.png";
                            }
                        }
                    }

                    NewRow["imagestring"] = img;
                    return NewRow;
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetUIDataRow Ex_" + ex.Message.ToString());

            }
            return null;
        }

        /// <summary>
        /// Rows per page.
        /// </summary>
        int Fetchcount = 100;
        /// <summary>
        /// Counts appended pages, starting at 1; once it reaches 5000, the scroll handler stops
        /// requesting pages.
        /// </summary>
        public int offsetValue = 1;
        /// <summary>
        /// Requests the next page when the list is scrolled to within one unit of the bottom. It
        /// does nothing while a fetch is running, after Tag has marked the list complete, or while
        /// the scroll bar is collapsed. The fetch runs through the delegate's BeginInvoke on a pool
        /// thread, so the UI thread is not held while the shared table is filtered.
        /// </summary>
        internal void syncList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

            try
            {

                ListBox TabListbox = sender as ListBox;

                if (this.offsetValue != 5000)
                {
                    if (this.isInScrollBarFetchingList == false && TabListbox.Tag == null)
                    {
                        ScrollViewer scrollBar = null;
                        if (e != null)
                        {
                            scrollBar = e.OriginalSource as ScrollViewer;
                        }
                        else
                        {
                            // With no event arguments, the list's ScrollViewer is found in its
                            // visual tree.
                            scrollBar = this.FindVisualChild<ScrollViewer>(syncSummaryHistoryWindow.syncList);
                        }
                        if (scrollBar.ComputedVerticalScrollBarVisibility != Visibility.Collapsed)
                        {
                            if (scrollBar.VerticalOffset >= scrollBar.ScrollableHeight - 1)
                            {
                                if (TabListbox != null && TabListbox.DataContext != null)
                                {
                                    DoWorkOneArgDelegate Obj = new DoWorkOneArgDelegate(GetScrollNextData);
                                    Obj.BeginInvoke(TabListbox, null, null);


                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                SeldaTra.Helper.WriteToLogFile("syncList_ScrollChanged Ex_" + ex.Message.ToString());

            }
        }
        /// <summary>
        /// Depth-first search that returns the first descendant of type childItem, checking each
        /// child before that child's own children. Returns null if none is found or the walk
        /// throws.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                    if (child != null && child is childItem)
                    {
                        return (childItem)child;
                    }

                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FindVisualChild Ex_" + ex.Message.ToString());
            }
            return null;
        }


        /// <summary>
        /// Lets GetScrollNextData be started asynchronously with BeginInvoke.
        /// </summary>
        private delegate void DoWorkOneArgDelegate(ListBox TabListbox);

        /// <summary>
        /// Appends the next older page to TabListbox's table. It runs off the UI thread: it reads
        /// the bound table and the query through the dispatcher and filters the shared activity
        /// table under its lock. It then computes the range and appends rows back on the UI thread
        /// while holding a lock on the list's table.
        /// </summary>
        public void GetScrollNextData(ListBox TabListbox)
        {
            try
            {
                int StartRow = 0;
                int EndRow = 0;
                    DataTable ListboxDataTable = null;
                    string nextPageQuery = null;
                    // DataContext and the control's query are read on the UI thread, which owns
                    // the list.
                    syncSummaryHistoryWindow.MainFrameControl.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            ListboxDataTable = TabListbox.DataContext as DataTable;
                            // Reuses the last CreateDataTable filter so appended rows match those
                            // already shown.
                            nextPageQuery = lastRefreshQuery ?? syncSummaryHistoryWindow.MainFrameControl.fileSyncControl.GetQuery();
                        }
                        catch (Exception ex)
                        {

                            Helper.WriteToLogFile("UC_FileSyncSummary.cs  GetScrollNextData Ex1_" + ex.Message);
                        }
                    }));

                    DataTable TabSelectedMainDataTable = null;
                    lock (SeldaTra.Constants.FENRODORSYNC_ACTIVITY)
                    {

                            try
                            {
                                DataTable dt = new DataTable();
                                DataRow[] dr = SeldaTra.Constants.FENRODORSYNC_ACTIVITY.Select(nextPageQuery);
                                if (dr != null && dr.Length > 0)
                                    dt = dr.CopyToDataTable();
                                TabSelectedMainDataTable = dt;
                            }
                            catch (Exception ex)
                            {

                                Helper.WriteToLogFile("UC_FileSyncSummary.cs  GetScrollNextData Ex2_" + ex.Message);
                            }
                    }
                        if (TabSelectedMainDataTable != null)
                        {
                            // Locking a null table throws, and the outer catch logs it.
                            lock (ListboxDataTable)
                            {
                                try
                                {
                                    syncSummaryHistoryWindow.MainFrameControl.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    if (ListboxDataTable != null && ListboxDataTable.Rows != null)
                                    {
                                        // The next page ends just above the rows already shown.
                                        // With 250 matches and 100 shown, StartRow is 49 and
                                        // EndRow is 149, so rows 149 to 50 are appended. With 200
                                        // shown, StartRow is -51 and EndRow is 49, so rows 49 to 0
                                        // are taken and the list is marked complete.
                                        StartRow = TabSelectedMainDataTable.Rows.Count - 1 - (ListboxDataTable.Rows.Count + Fetchcount);
                                        EndRow = StartRow + Fetchcount;
                                    }
                                    if (EndRow < TabSelectedMainDataTable.Rows.Count)
                                    {
                                        this.isInScrollBarFetchingList = true;
                                        offsetValue++;
                                        // Appending goes through the file-sync control's
                                        // GetNRowsFromDataTable, not this class's, with the list's
                                        // own table as the target.
                                        syncSummaryHistoryWindow.MainFrameControl.fileSyncControl.GetNRowsFromDataTable(TabSelectedMainDataTable, ListboxDataTable, StartRow, EndRow, TabListbox);
                                        this.isInScrollBarFetchingList = false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.isInScrollBarFetchingList = false;
                                    Helper.WriteToLogFile("UC_FileSyncSummary.cs  GetScrollNextData Ex3_" + ex.Message);
                                }
                            }));
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("GetScrollNextData ex=Lock" + ex.Message);
                                }
                            }
                        }
            }
            catch (Exception ex)
            {

                SeldaTra.Helper.WriteToLogFile("Listbox_ScrollChanged Ex_" + ex.Message.ToString());

            }
        }


        /// <summary>
        /// Acts on a single selected row and then clears the selection. Doubled backslashes are
        /// collapsed, any visible alert is hidden, and existence is checked with the \\?\ prefix.
        /// An existing item is opened through the double-click handler and gets the share button,
        /// unless the row is a deletion or has an error icon; a missing item raises an alert.
        /// </summary>
        internal void syncList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                ListView TabListview = sender as ListView;
                if (TabListview.SelectedItems.Count == 1)
                {
                    DataRowView drv = (DataRowView)TabListview.SelectedItems[0];
                    DataRow dr = drv.Row;
                    string path = dr["path"].ToString();

                    path = path.Replace("\\\\", "\\");
                    MessageInvitecollGridHideTimer_Tick(null, null);
                    if (PathFileExists(@"\\?\" + path))
                    {
                        syncList_MouseDoubleClick(sender, null);
                        if (dr["DeleteImageVisible"].ToString() != "Visible" && dr["errorStringImage"].ToString() == "")
                            dr["ShareBtnVisible"] = "Visible";

                        lastButtonVisibleItem = drv;
                    }
                    else
                    {
                        int dotindex = path.LastIndexOf('.') + 1;
                        // Any '.' in the path counts as a file for the alert wording.
                        string folderORfileWarning = dotindex != 0 ? "File is no longer available" : "Folder is no longer available";
                        this.SetAlertMessage(folderORfileWarning);
                    }
                    // Clearing the selection lets the same row be picked again; the
                    // SelectionChanged this raises has no selected items and so does nothing.
                    TabListview.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("syncList_SelectionChanged Ex_::" + ex.Message, true);

            }
        }

        /// <summary>
        /// Win32 path checks; callers here prefix paths with \\?\, the Win32 extended-length form.
        /// </summary>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern bool PathFileExists(string path);
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern bool PathIsDirectory(string path);

        /// <summary>
        /// Fills shortPath with the 8.3 short form of a path; used below for paths of 255
        /// characters or more.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetShortPathName(string path,StringBuilder shortPath,int size);


        /// <summary>
        /// Shows message in the alert grid and hides it again after five seconds. A running timer
        /// is stopped and replaced, so a new message gets its full five seconds and is not hidden
        /// by the previous timer.
        /// </summary>
        public void SetAlertMessage(string message)
        {
            try
            {
                syncSummaryHistoryWindow.AlertMessagegrid.Visibility = Visibility.Visible;
                syncSummaryHistoryWindow.txtalertMessage.Text = message;
                {
                    if (MessageInvitecollGridHideTimer != null)
                    {
                        MessageInvitecollGridHideTimer.Stop();
                    }
                    MessageInvitecollGridHideTimer = new System.Windows.Threading.DispatcherTimer();
                    MessageInvitecollGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
                    MessageInvitecollGridHideTimer.Tick += new EventHandler(MessageInvitecollGridHideTimer_Tick);
                    MessageInvitecollGridHideTimer.Start();
                }

            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("SetAlertMessage " + ex.Message);

            }
        }
        /// <summary>
        /// Current alert-hide timer; SetAlertMessage replaces it on each call.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer MessageInvitecollGridHideTimer;
        /// <summary>
        /// Hides the alert and stops the timer, so it fires once per message. It is also called
        /// directly with null arguments to dismiss an alert before a click is handled.
        /// </summary>
        void MessageInvitecollGridHideTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("Inside MessageInvitecollGridHideTimer_Tick ----", LoggingLevel.Detailed);
                syncSummaryHistoryWindow.AlertMessagegrid.Visibility = Visibility.Hidden;
                if (MessageInvitecollGridHideTimer != null && MessageInvitecollGridHideTimer.IsEnabled)
                {
                    MessageInvitecollGridHideTimer.Stop();
                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("MessageInvitecollGridHideTimer_Tick " + ex.Message);

            }
        }

        /// <summary>
        /// Opens the selected row's item in Explorer; syncList_SelectionChanged calls it with no
        /// event arguments. For anything PathIsDirectory does not report as a folder, Explorer gets
        /// "/select," and the quoted path, which opens the parent folder with the item highlighted.
        /// An existing folder is opened directly, and a folder path that does not exist shows the
        /// unavailable alert.
        /// </summary>
        private void syncList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                {
                    ListView TabListview = sender as ListView;
                    if (TabListview.SelectedItems.Count > 0)
                    {
                        DataRowView drv = (DataRowView)TabListview.SelectedItems[0];
                        DataRow dr = drv.Row;
                        string path = dr["path"].ToString();

                        MessageInvitecollGridHideTimer_Tick(null, null);

                        int pathLength = path.Length;
                        if (!PathIsDirectory(@"\\?\" + path))
                        {
                            // Paths under 255 characters only get doubled backslashes collapsed;
                            // longer ones are replaced by their 8.3 short form.
                            if (pathLength < 255)
                            {
                                if (path.Contains("\\\\"))
                                {
                                    path = path.Replace("\\\\", "\\");
                                }
                            }
                            else
                            {
                                // Buffer sized to the path plus a terminator.
                                StringBuilder sb = new StringBuilder(path.Length + 1);
                                GetShortPathName(@"\\?\" + path, sb, sb.Capacity);
                                path = sb.ToString();
                            }
                            // Quotes keep a path with spaces as one argument for Explorer.
                            path = "\"" + path + "\"";
                            String Select = "/select, " + path;
                            try
                            {
                                System.Diagnostics.Process.Start("explorer.exe", Select);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("syncList_MouseDoubleClick ex_1::" + ex.Message);
                            }


                        }
                        else
                        {
                            if (PathFileExists(@"\\?\" + path))
                            {
                                if (pathLength < 255)
                                {
                                    if (path.Contains("\\\\"))
                                    {
                                        path = path.Replace("\\\\", "\\");
                                    }
                                }
                                else
                                {
                                    StringBuilder sb = new StringBuilder(path.Length + 1);
                                    GetShortPathName(@"\\?\" + path, sb, sb.Capacity);
                                    path = sb.ToString();
                                }
                                try
                                {
                                    System.Diagnostics.Process.Start("explorer.exe", path);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("syncList_MouseDoubleClick ex_2::" + ex.Message);
                                }
                            }
                            else
                            {
                                int dotindex = path.LastIndexOf('.') + 1;
                                string folderORfileWarning = dotindex != 0 ? "File is no longer available" : "Folder is no longer available";

                                SetAlertMessage(folderORfileWarning);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("FenroDorSyncSummary..cs syncList_SelectionChanged :: " + ex.Message);

            }
        }




        /// <summary>
        /// Adds sixteen string columns, from preview_url to TooltipEnable, to the given table and
        /// returns that same table. Calling it twice on one table throws, because column names must
        /// be unique.
        /// </summary>
        private DataTable InitializeSyncDatatable(DataTable mdtSyncDirectoryListing)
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

        /// <summary>
        /// Creates a string-typed column with the given name.
        /// </summary>
        public DataColumn SetNewColumn(string pstrColumnName)
        {
            DataColumn objDatacolData = new DataColumn(pstrColumnName);
            objDatacolData.DataType = System.Type.GetType("System.String");
            return objDatacolData;
        }
        
        /// <summary>
        /// Applies a folder filter taken from a menu item's Tag. Other items are unchecked, except
        /// status items whose names start with DefaultMenuSyncStatus, so the folder and status
        /// choices stay independent. The header shows "Recently Synced" for the all-folders item
        /// and the item's own header otherwise. Any search is cancelled before the list is rebuilt
        /// with both filters.
        /// </summary>
        internal void lmiMenuItem_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                MenuItem s = e.OriginalSource as MenuItem;

                syncSummaryHistoryWindow.SyncFilterOnFolder = s.Tag.ToString();
                foreach (var item in syncSummaryHistoryWindow.mnuSyncfilterMenuname.Items)
                {
                    MenuItem mi = item as MenuItem;
                    if (mi != null && mi != s && !mi.Name.StartsWith("DefaultMenuSyncStatus"))
                    {
                        mi.IsChecked = false;
                    }
                }
                if (syncSummaryHistoryWindow.SyncFilterOnFolder != string.Empty)
                {
                    if (s.Tag.ToString() == "All Synced Folders")
                    {
                        syncSummaryHistoryWindow.lblHeader.Text = "Recently Synced";
                    }
                    else
                    {
                        syncSummaryHistoryWindow.lblHeader.Text = s.Header.ToString();
                    }
                }
                CancelSyncSearch();
                
                RefreshSyncSummarywithFilter(syncSummaryHistoryWindow.SyncFilterOnFolder, syncSummaryHistoryWindow.SyncFilterOnStatus);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.lmiMenuItem_Click" + ex.Message);
            }
        }

        /// <summary>
        /// Status counterpart of lmiMenuItem_Click: takes the status from Tag, unchecks only the
        /// other status items, refreshes the status header and rebuilds the list with both filters.
        /// </summary>
        public void DefaultMenuSyncStatusAll_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                MenuItem s = e.OriginalSource as MenuItem;

                syncSummaryHistoryWindow.SyncFilterOnStatus = s.Tag.ToString();
                foreach (var item in syncSummaryHistoryWindow.mnuSyncfilterMenuname.Items)
                {
                    MenuItem mi = item as MenuItem;
                    if (mi != null && mi != s && mi.Name.StartsWith("DefaultMenuSyncStatus"))
                    {
                        mi.IsChecked = false;
                    }
                }
                if (syncSummaryHistoryWindow.SyncFilterOnStatus != string.Empty)
                {
                    syncSummaryHistoryWindow.setSyncStatuFilterMenuHeader();
                }
                CancelSyncSearch();
                
                RefreshSyncSummarywithFilter(syncSummaryHistoryWindow.SyncFilterOnFolder, syncSummaryHistoryWindow.SyncFilterOnStatus);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.lmiMenuItem_Click" + ex.Message);
            }
        }

        /// <summary>
        /// Builds a DataTable filter from the folder and status choices. "All Synced Folders" and
        /// "All" add no condition, so with both the result is empty and Select returns every row; a
        /// missing table or column also skips its condition. For folder Docs and status Deleted,
        /// the result is path like 'Docs\*' and activity='Deleted', if escaping leaves Docs\
        /// unchanged.
        /// </summary>
        public string GetQuery(string SyncFilterOnFolder, string SyncFilterOnStatus)
        {
            string Filterquery = string.Empty;
            try
            {
                if (SyncFilterOnFolder != "All Synced Folders" && SeldaTra.Constants.FENRODORSYNC_ACTIVITY != null && SeldaTra.Constants.FENRODORSYNC_ACTIVITY.Columns != null && SeldaTra.Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("path"))
                {
                    // The trailing backslash keeps a folder such as "Docs" from also matching
                    // "Docs2". EscapeLikeValueString escapes the LIKE wildcards and doubles quotes
                    // for the string literal.
                    string searchFilter = SyncFilterOnFolder + "\\";
                    searchFilter = syncSummaryHistoryWindow.MainFrameControl.fileSyncControl.EscapeLikeValueString(searchFilter);

                    Filterquery = "path like '" + searchFilter + "*'";
                }

                if (SyncFilterOnStatus != "All" && SeldaTra.Constants.FENRODORSYNC_ACTIVITY != null && SeldaTra.Constants.FENRODORSYNC_ACTIVITY.Columns != null && SeldaTra.Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("activity"))
                {
                    // Null becomes empty and quotes are doubled for the string literal.
                    string statusFilter = (SyncFilterOnStatus ?? string.Empty).Replace("'", "''");
                    if (Filterquery != string.Empty)
                    {
                        Filterquery = Filterquery + " and activity='" + statusFilter + "'";
                    }
                    else
                    {
                        Filterquery = "activity='" + statusFilter + "'";
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetQuery Ex_" + ex.Message.ToString());
            }
            return Filterquery;
        }
        /// <summary>
        /// Leaves search mode, when it is active, through the window's cancel-search handler.
        /// </summary>
        public void CancelSyncSearch()
        {
            try
            {

                if (syncSummaryHistoryWindow.isInSearchMode == true)
                {
                    syncSummaryHistoryWindow.imgCancelSearch_MouseLeftButtonDown(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.CancelSyncSearch" + ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds the list with the GetQuery filters (fromLocal true) and then refreshes the
        /// status menu header.
        /// </summary>
        public void RefreshSyncSummarywithFilter(string SyncFilterOnFolder, string SyncFilterOnStatus)
        {
            try
            {
                Helper.WriteToLogFile("calling SaveMangoSyncSummary----4", LoggingLevel.Debug);
                CreateDataTable(SyncFilterOnFolder, SyncFilterOnStatus, true);
                syncSummaryHistoryWindow.setSyncStatuFilterMenuHeader();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.RefreshSyncSummarywithFilter" + ex.Message);
            }
        }
    }
}
