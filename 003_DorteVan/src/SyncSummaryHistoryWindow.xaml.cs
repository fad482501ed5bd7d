/*
 * Shows a history of sync activity, with folder and status filters held as checkable menu items
 * and a text search over the shared activity table. On load the helper fills the list first, then
 * folder menu items are built from the synced-folder dictionary and checked to match the filter
 * values read from the user config. When the pointer moves over a row of whichever list is
 * showing, that row's ShareBtnVisible column is set, and lastButtonVisibleItem remembers the row
 * so it can be collapsed again. A key press in the search box restarts a half-second
 * DispatcherTimer; its tick, or Return, runs Search on a background thread that locks the activity
 * table, builds a filtered table and hands the view change back to the dispatcher. Filter clicks,
 * selection changes and scrolling are passed to FullSyncHistory_Helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DorteVan.WPFWindow.Sync_SubHelper;
using SeldaTra;
using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;
using FenroDorCommons;
using System.Web;
using System.Diagnostics;
using System.Windows.Threading;
using System.Management;
using System.Linq;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for SyncSummaryHistoryWindow.xaml
    /// </summary>
    public partial class SyncSummaryHistoryWindow : Window
    {
        /// <summary>
        /// Owning frame: it gives the dispatcher used by the mouse handlers, the fileSyncControl
        /// that builds search rows, the current site URL and the share window.
        /// </summary>
        public MainFrame MainFrameControl;
        /// <summary>
        /// Created in the constructor with this window passed in; menu clicks, selection changes
        /// and scroll events are forwarded to it.
        /// </summary>
        private FullSyncHistory_Helper fullSyncHistory_Helper;
        /// <summary>
        /// Gates searching: while false, Return and timer ticks start a search; while true, the
        /// next key press only resets it to false.
        /// </summary>
        private bool searchProcessStarted;
        public bool isInSearchMode;

        /// <summary>
        /// Row whose ShareBtnVisible was last written by a mouse handler; it is set back to
        /// "Collapsed" before another row is chosen, so at most one row shows the button.
        /// </summary>
        private DataRowView lastButtonVisibleItem;
        
        /// <summary>
        /// Both filters start from the saved user config; SetMenuFromDocumentConfig compares them
        /// with menu Tags and replaces them with the default items' Tags when no item matches.
        /// </summary>
        public string SyncFilterOnFolder = string.Empty;
        public string SyncFilterOnStatus = string.Empty;
        /// <summary>
        /// True once a non-empty search has published its results and false after an empty search;
        /// ActiveList picks FilteredList or syncList from it.
        /// </summary>
        public bool IsFilterOn { get; set; }
        /// <summary>
        /// Text of the last applied search; Search compares new text with it, ignoring case, to
        /// skip rebuilding the same results.
        /// </summary>
        public string SearchText { get; set; }
        /// <summary>
        /// Most recent search thread; the cancel handler aborts it before starting a new one.
        /// </summary>
        private Thread thread;
        
        /// <summary>
        /// Created on the first key press in the search box and reused, with a 0.5 second interval.
        /// </summary>
        public DispatcherTimer searchTimer;

        /// <summary>
        /// The filter fields are copied from the saved config before the helper is created, and
        /// this window is passed to that helper.
        /// </summary>
        public SyncSummaryHistoryWindow(MainFrame objMainFrameControl)
        {
            InitializeComponent();
            MainFrameControl = objMainFrameControl;
            SyncFilterOnFolder = DocUserConfig.document.SyncFilterOnFolder;
            SyncFilterOnStatus = DocUserConfig.document.SyncFilterOnStatus;
            fullSyncHistory_Helper = new FullSyncHistory_Helper(this);            
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);

            
        }

        /// <summary>
        /// The helper loads the list before the filter menu is built, and only SetSyncMenuDetail
        /// checks the menu items that match the filters.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (fullSyncHistory_Helper != null)
                fullSyncHistory_Helper.LoadList();
            SetSyncMenuDetail();            
        }

        /// <summary>
        /// SetSyncMenuDetail
        /// </summary>
        public void SetSyncMenuDetail()
        {
            try
            {
                // When sync is not configured, no folder items are added and no default filter is
                // checked or saved.
                if (MainFrame.isFenroDorSyncConfigured)
                {
                    if (FileUtilities.FenrodorSyncedFolderList.Count > 0)
                    {
                        // Each value is an ArrayList holding the workspace ID at index 0 and the
                        // folder path at index 1; for a path ending in "Docs" the item shows
                        // "Docs", its Tag is the path with doubled backslashes reduced to single
                        // ones, and its Name is "SyncFolders" plus the ID.
                        foreach (System.Collections.ArrayList arr in FileUtilities.FenrodorSyncedFolderList.Values)
                        {
                            string strpath = arr[1].ToString();
                            string fileName = strpath.Replace("\\\\", "\\");
                            string workspaceID = arr[0].ToString();
                            strpath = System.IO.Path.GetFileName(strpath);
                            MenuItem mnuSyncItem = GetMenuItem(strpath, "SyncFolders" + workspaceID, "SimpleMenuItem", fileName);
                            mnuSyncItem.Padding = new Thickness(10, 0, 0, 0);
                            if (mnuSyncItem != null)
                            {
                                // Every folder item is inserted at index 2, after the first two
                                // existing entries, so each new item lands before the one added
                                // just before it and the folders appear in reverse dictionary
                                // order.
                                mnuSyncfilterMenuname.Items.Insert(2, mnuSyncItem);
                            }
                        }
                    }

                    // Runs after all folder items exist, since checking works by comparing every
                    // item's Tag.
                    SetMenuFromDocumentConfig();
                }
            }
            catch (Exception ex)
            {
                // An exception here is only logged, so the items inserted before it stay in the
                // menu.
                Helper.WriteToLogFile("UC_FileSyncHeader.SetSyncMenuDetail" + ex.Message.ToString(), LoggingLevel.EXCEPTION);
            }
        }

        /// <summary>
        /// GetMenuItem
        /// </summary>
        /// <param name="pstrHeader"></param>
        /// <param name="pstrName"></param>
        /// <param name="pstrResourceName"></param>
        /// <returns></returns>
        public MenuItem GetMenuItem(string pstrHeader, string pstrName, string pstrResourceName, string ID)
        {
            // Returns null only when the MenuItem constructor throws; if a later step throws, such
            // as FindResource with an unknown key, the item is still returned with whatever was
            // set before that step.
            MenuItem lmiMenuItem = null;
            try
            {
                lmiMenuItem = new MenuItem();
                lmiMenuItem.Header = pstrHeader;
                lmiMenuItem.Style = (Style)FindResource(pstrResourceName);
                // Every generated item shares this handler, which forwards the click to the
                // helper.
                lmiMenuItem.Click += lmiMenuItem_Click;
                lmiMenuItem.IsCheckable = true;
                // The Tag holds the folder path that SetMenuFromDocumentConfig compares with
                // SyncFilterOnFolder.
                lmiMenuItem.Tag = ID;
                if (pstrName != null) lmiMenuItem.Name = pstrName;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.EXCEPTION);
            }
            return lmiMenuItem;
        }

        /// <summary>
        /// lmiMenuItem_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lmiMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The helper receives the original sender, so it can read the clicked item's Tag
                // and state.
                fullSyncHistory_Helper.lmiMenuItem_Click(sender, e);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.lmiMenuItem_Click" + ex.Message.ToString(), LoggingLevel.EXCEPTION);
            }
        }

        /// <summary>
        /// SetMenuFromDocumentConfig
        /// </summary>
        private void SetMenuFromDocumentConfig()
        {
            try
            {
                bool isStatusFilterSet = false;
                bool isFolderFilterSet = false;

                // Scans every entry, fixed items included; entries that are not MenuItems, or that
                // have no Tag or an empty one, are skipped. The status check comes first, so an
                // item whose Tag matches both filters counts only as the status filter.
                foreach (object obj in mnuSyncfilterMenuname.Items)
                {
                    MenuItem lobjMenuItem = obj as MenuItem;
                    if ((lobjMenuItem != null) && (lobjMenuItem.Tag != null) && (lobjMenuItem.Tag.ToString() != string.Empty))
                    {
                        if (SyncFilterOnStatus == lobjMenuItem.Tag.ToString())
                        {
                            lobjMenuItem.IsChecked = true;
                            isStatusFilterSet = true;
                        }
                        else if (SyncFilterOnFolder == lobjMenuItem.Tag.ToString())
                        {
                            lobjMenuItem.IsChecked = true;
                            isFolderFilterSet = true;
                            // The folder item tagged "All Synced Folders" sets the title to
                            // "Recently Synced"; any other folder puts its menu header, the folder
                            // name, in the title.
                            if (lobjMenuItem.Tag.ToString() == "All Synced Folders")
                            {
                                lblHeader.Text = "Recently Synced";
                            }
                            else
                            {
                                lblHeader.Text = lobjMenuItem.Header.ToString();
                            }
                        }
                    }
                }

                // When no item matched a saved value, the default item is checked, its Tag becomes
                // the filter, and SaveUserDocumentConfig is called; the folder filter is handled
                // the same way below.
                if (!isStatusFilterSet)
                {
                    DefaultMenuSyncStatusAll.IsChecked = true;
                    SyncFilterOnStatus = DefaultMenuSyncStatusAll.Tag.ToString();
                    SeldaTra.DocUserConfig.SaveUserDocumentConfig();
                }
                if (!isFolderFilterSet)
                {
                    DefaultMenu.IsChecked = true;
                    SyncFilterOnFolder = DefaultMenu.Tag.ToString();
                    SeldaTra.DocUserConfig.SaveUserDocumentConfig();
                }
                //Set Header for Selected 
                setSyncStatuFilterMenuHeader();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.SetMenuFromDocumentConfig" + ex.Message.ToString(), LoggingLevel.EXCEPTION);
            }
           
            
        }

        /// <summary>
        /// setSyncStatuFilterMenuHeader
        /// </summary>
        public void setSyncStatuFilterMenuHeader()
        {
           
            // Maps a status code to its label, for example "ENDUPLOAD" to "Uploaded"; the match is
            // case-sensitive, and any value not listed, including an empty one, shows "All".
            switch (SyncFilterOnStatus)
            {                  
                
                case "All":
                    lblStatusFilterHeader.Text = "All";
                    break;
                case "ENDDOWNLOAD":
                    lblStatusFilterHeader.Text = "Downloaded";
                    break;
                case "ENDUPLOAD":
                    lblStatusFilterHeader.Text = "Uploaded";
                    break;
                case "PENDING SYNC":
                    lblStatusFilterHeader.Text = "Pending";
                    break;
                case "ENDDELETE":
                    lblStatusFilterHeader.Text = "Deleted";
                    break;
                case "ENDRENAME":
                    lblStatusFilterHeader.Text = "Renamed";
                    break;
                default:
                     lblStatusFilterHeader.Text = "All";
                    break;
            }
            
        }

        // search 
        /// <summary>
        /// imgCancelSearch_MouseLeftButtonUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgCancelSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// DefaultMenuSyncStatusAll_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DefaultMenuSyncStatusAll_Click(object sender, RoutedEventArgs e)
        {
            // The status "All" item has its own handler, which forwards to the helper like the
            // generated items do.
            fullSyncHistory_Helper.DefaultMenuSyncStatusAll_Click(sender, e);
        }

        private void syncList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection handling lives entirely in the helper.
            fullSyncHistory_Helper.syncList_SelectionChanged(sender, e);
        }

        private void syncList_MouseMove(object sender, MouseEventArgs e)
        {
            // The body runs synchronously on the frame's dispatcher; it first collapses the button
            // on the last row, then shows it on the row under the pointer, if any.
            MainFrameControl.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // Found by testing every generated container of the shown list, so the cost
                    // grows with the number of items on each mouse move.
                    int index = IndexUnderMouseCursor;

                    if (lastButtonVisibleItem != null)
                    {
                        DataRowView gridRow = lastButtonVisibleItem;
                        DataRow row = gridRow.Row;
                        // Writing the DataRow column goes through the DataRowView the list is
                        // bound to, which updates the button in the row template.
                        row["ShareBtnVisible"] = "Collapsed";
                    }
                    
                    if (index > -1)
                    {
                        // The index refers to the items of the list that is shown.
                        DataRowView gridRow = (DataRowView)ActiveList.Items[index];
                        DataRow row = gridRow.Row;
                        // The share button is shown only on rows without a visible delete image
                        // and with an empty error string; a row with an error stays collapsed but
                        // is still remembered below.
                        if (row["DeleteImageVisible"].ToString() != "Visible" && row["errorStringImage"].ToString() == "")
                        {
                            row["ShareBtnVisible"] = "Visible";
                        }

                        // Remembered even when the button stayed hidden, so the next event
                        // collapses it again without harm.
                        lastButtonVisibleItem = gridRow;
                    }
                }
                catch (Exception ex)
                {
                    // Errors such as a missing column are logged and the move is ignored.
                    Helper.WriteToLogFile("UC_FileSyncSummary.cs  syncList_MouseMove Ex_" + ex.Message, LoggingLevel.EXCEPTION, null, false);

                }

            }));
        }

        /// <summary>
        /// Gets the index of the item over which the mouse cursor is
        /// present or -1 if the mouse cursor isn't over any item.
        /// </summary>
        private int IndexUnderMouseCursor
        {
            get
            {
                // Returns the first index whose container contains the pointer, or -1 when no
                // container contains it; items without a generated container, such as virtualized
                // rows out of view, are never matched.
                int index = -1;
                for (int i = 0; i < ActiveList.Items.Count; ++i)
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

        /// <summary>
        /// Gets the list that is shown: the search results while a search is applied, else the full list.
        /// </summary>
        private ListView ActiveList
        {
            // Hover, hit testing and sharing all read rows through this property, so they follow
            // the list that is visible.
            get { return IsFilterOn ? FilteredList : syncList; }
        }

        /// <summary>
        /// Gets the ListViewItem for the specified index.
        /// </summary>
        private ListViewItem GetListViewItem(int index)
        {
            // Until containers are generated every index yields null, which IsMouseOver treats as
            // "not over".
            if (ActiveList.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                return null;
            }
            return ActiveList.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
        }

        private bool IsMouseOver(Visual target)
        {
            // Check whether the target control is already visualized On the screen
            if (target != null)
            {
                // GetDescendantBounds gives the item's bounds in its own coordinate space, and
                // Contains tests the position obtained for the same target against them.
                Rect rc = VisualTreeHelper.GetDescendantBounds(target);
                Point ptMouse = SeldaTra.MouseUtilities.GetMousePosition(target);
                return rc.Contains(ptMouse);
            }
            return false;
        }

        private void syncList_MouseEnter(object sender, MouseEventArgs e)
        {
            // Same logic as syncList_MouseMove, so the button appears as soon as the pointer
            // enters the list, before any move.
            MainFrameControl.Dispatcher.Invoke(new Action(() =>
            {
                try
                { 
                    int index = IndexUnderMouseCursor;


                    if (lastButtonVisibleItem != null)
                    {
                        DataRowView gridRow = lastButtonVisibleItem;
                        DataRow row = gridRow.Row;
                        row["ShareBtnVisible"] = "Collapsed";
                    }
                    if (index > -1)
                    {
                        DataRowView gridRow = (DataRowView)ActiveList.Items[index];
                        DataRow row = gridRow.Row;
                        if (row["DeleteImageVisible"].ToString() != "Visible" && row["errorStringImage"].ToString() == "")
                        {
                            row["ShareBtnVisible"] = "Visible";
                        }

                        lastButtonVisibleItem = gridRow;
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_FileSyncSummary.cs  syncList_MouseMove Ex_" + ex.Message, LoggingLevel.EXCEPTION, null, false);

                }

            }));
        }

        private void syncList_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// ScrollChanged Event occurs when UI is scrolled.         
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void syncList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The helper handles scrolling, for example loading further rows.
            fullSyncHistory_Helper.syncList_ScrollChanged(sender, e);
        }

        private void SyncDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        //btnShare_Click
        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            // The row is found from the pointer's position rather than from the sender, because
            // the pointer is over the row whose button was clicked; with no row under it, nothing
            // happens.
            int index = IndexUnderMouseCursor;
            if (index < 0)
            {
                return;
            }
            DataRowView gridRow = (DataRowView)ActiveList.Items[index];
            DataRow row = gridRow.Row;
            string fullPath = row["path"].ToString();
            // The button is hidden before the existence check, so a path that no longer exists on
            // disk closes the button without opening the share window.
            row["ShareBtnVisible"] = "Collapsed";
            if (File.Exists(fullPath) || Directory.Exists(fullPath))
            {
                MainFrameControl.CallShareWindowfromOfficePlugin(string.Empty, string.Empty, string.Empty, fullPath);
            }
        }

        /// <summary>
        /// Displays the FENRODORSYNC directory.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FenroDorSyncFolder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the folder at Constants.FENRODORSYNCFOLDERPATH through Helper.StartProcess.
            Helper.StartProcess(Constants.FENRODORSYNCFOLDERPATH, string.Empty, false, false);
        }

        /// <summary>
        /// FenroDorSyncServer_MouseEnter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FenroDorSyncServer_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                StackPanel stkPanel = sender as StackPanel;
                // Expects the sender to be a StackPanel whose second child is a TextBlock; any
                // other layout throws here, and the error is logged.
                TextBlock txtFenroDorSyncServer = (TextBlock)stkPanel.Children[1];
                txtFenroDorSyncServer.TextDecorations = System.Windows.TextDecorations.Underline;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs FenroDorSyncServer_MouseEnter :: " + ex.Message, LoggingLevel.EXCEPTION, null, true);
            }
        }

        /// <summary>
        /// FenroDorSyncServer_MouseLeave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FenroDorSyncServer_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                StackPanel stkPanel = sender as StackPanel;
                TextBlock txtFenroDorSyncServer = (TextBlock)stkPanel.Children[1];
                txtFenroDorSyncServer.TextDecorations = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs FenroDorSyncServer_MouseLeave :: " + ex.Message, LoggingLevel.EXCEPTION, null, true);
            }
            
        }

        /// <summary>
        /// FenroDorSyncServer_MouseLeftButtonUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FenroDorSyncServer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // When logged in (state 1) the site's document page is opened; in any other state
                // the client application is launched.
                if (Constants.loggedInState == 1)
                {
                    string path = this.MainFrameControl.CurrentSite.URL;
                    if (!path.StartsWith("http"))
                    {
                        path = "https://" + path;
                    }
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = string.Format("{0}/user/document", path);
                    
                    try
                    {
                        // A failed launch is caught and logged by the inner handler, so it does
                        // not reach the outer catch.
                        Process.Start(startInfo);
                    }

                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("FenroDorSyncServer_MouseLeftButtonUp ex_1::" + ex.Message, LoggingLevel.EXCEPTION, null, true);
                    }
                    
                }
                else
                {
                    Helper.launchFenroDorClientApplication();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs FenroDorSyncServer_MouseLeftButtonUp :: " + ex.Message, LoggingLevel.EXCEPTION, null, true);
            }
        }

        /// <summary>
        /// Search - input box got focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            // On focus the text box replaces the placeholder label.
            txtSearch.Visibility = Visibility.Visible;
            lblSearchText.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Search - handle key down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown fires before the key changes the text, so Return searches the text
            // already typed and does not restart the timer.
            if (e.Key == Key.Return && !searchProcessStarted)
            {
                RunSearch();
            }
            if (searchTimer == null)
            {
                searchTimer = new DispatcherTimer();
                searchTimer.Tick += new EventHandler(searchTimer_Tick);
                searchTimer.Interval = TimeSpan.FromSeconds(0.5);
            }

            if (e.Key != Key.Return && e.Key != Key.Tab)
            {
                if (!searchProcessStarted)
                {
                    // With text present, a running timer is stopped so that Start below begins a
                    // full interval again; keys at 0, 0.3 and 0.6 seconds give one tick at about
                    // 1.1 seconds, which then reads the text including the last key.
                    if (txtSearch.Text != string.Empty && searchTimer.IsEnabled)
                    {
                        searchTimer.Stop();
                        searchTimer.IsEnabled = false;
                    }
                }
                else
                {
                    // If the flag is set, this key press clears it and the timer is still
                    // restarted.
                    searchProcessStarted = false;
                }
                searchTimer.Start();
                searchTimer.IsEnabled = true;
            }
        }

        private void RunSearch()
        {
            // Shows progress and the cancel icon and hides the search button; the text is read
            // here on the UI thread because the search thread must not touch the WPF controls.
            SearchProgressBar.Visibility = Visibility.Visible;
            btnSearch.Visibility = Visibility.Collapsed;
            imgCancelSearch.Visibility = Visibility.Visible;
            BreadcrumbSearch.Visibility = Visibility.Visible;
            BreadcrumbBottomBorder.Visibility = Visibility.Collapsed;
            string txt = txtSearch.Text;
            thread = new Thread(() => Search(txt));
            // The search thread runs in the multithreaded apartment; its UI changes go through the
            // window dispatcher.
            thread.SetApartmentState(ApartmentState.MTA);
            thread.Start();
        }

        private void searchTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped before searching, so one pause in typing gives one search.
                if (!searchProcessStarted)
                {
                    searchTimer.Stop();
                    RunSearch();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" SyncFullHistory searchTimer_Tick ex=Lock" + ex.Message, LoggingLevel.EXCEPTION, null, true);
            }
        }

        /// <summary>
        /// Searched List in View.
        /// </summary>
        /// <param name="searchText"></param>
        ///         
        internal void Search(string searchText)
        {
            // The whole search holds a lock on the shared activity table, so overlapping searches
            // run one after another; if the table is null, the method returns without changing the
            // view.
            if (Constants.FENRODORSYNC_ACTIVITY != null)
            {
                lock (Constants.FENRODORSYNC_ACTIVITY)
                {
                    try
                    {
                        // Empty text ends search mode: IsFilterOn is cleared, the full list shows
                        // again and the search controls return to their idle state.
                        if (string.IsNullOrEmpty(searchText))
                        {
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                SearchText = searchText;
                                IsFilterOn = false;
                                BreadcrumbSearch.Visibility = Visibility.Collapsed;
                                BreadcrumbBottomBorder.Visibility = Visibility.Visible;
                                this.gridFilteredList.Visibility = Visibility.Collapsed;
                                this.gridSyncedList.Visibility = Visibility.Visible;
                                imgCancelSearch.Visibility = Visibility.Collapsed;
                                btnSearch.Visibility = Visibility.Visible;
                                SearchProgressBar.Visibility = Visibility.Collapsed;
                            }));
                        }
                        else if (!string.IsNullOrEmpty(searchText) && (!searchText.Equals(this.SearchText, StringComparison.OrdinalIgnoreCase)))
                        {
                            // The result table uses the UI schema from fileSyncControl; the source
                            // rows are chosen by its GetQuery filter and copied only when some
                            // matched, because CopyToDataTable throws on an empty array; otherwise
                            // dt stays an empty table and the loop adds nothing.
                            DataTable filteredColletion = MainFrameControl.fileSyncControl.CreateUIDatatable();
                            DataTable dt = new DataTable();
                            DataRow[] rws = Constants.FENRODORSYNC_ACTIVITY.Select(MainFrameControl.fileSyncControl.GetQuery());
                            if (rws != null && rws.Length > 0)
                                dt = rws.CopyToDataTable();
                            
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                // Case-insensitive substring test on the first column, for example
                                // "rep" matches "Report.docx"; other columns are not searched.
                                if (dt.Rows[i][0].ToString().ToUpper().Contains(searchText.ToUpper()))
                                {
                                    DataRow dr = filteredColletion.NewRow();
                                    // A row for which GetUIDataRow returns null is left out of the
                                    // results.
                                    dr = MainFrameControl.fileSyncControl.GetUIDataRow(dt.Rows[i], dr, null, true);
                                    if (dr != null)
                                    {
                                        filteredColletion.Rows.Add(dr);
                                    }                                   
                                }
                            }

                            // Invoke at Background priority keeps this thread, and the lock,
                            // waiting until the UI has bound the results and switched to the
                            // filtered grid.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                this.SearchText = searchText;
                                this.IsFilterOn = true;
                                FilteredList.DataContext = filteredColletion;
                                this.gridFilteredList.Visibility = Visibility.Visible;
                                this.gridSyncedList.Visibility = Visibility.Collapsed;
                                btnSearch.Visibility = Visibility.Visible;                                
                                SearchProgressBar.Visibility = Visibility.Collapsed;
                            }), System.Windows.Threading.DispatcherPriority.Background);

                        }

                        else if (!string.IsNullOrEmpty(searchText) && searchText.Equals(this.SearchText, StringComparison.OrdinalIgnoreCase))
                        {
                            // The same text as the applied search, ignoring case, only ends the
                            // progress display and keeps the current results.
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                btnSearch.Visibility = Visibility.Visible;
                                SearchProgressBar.Visibility = Visibility.Collapsed;
                            }));
                        }

                        // Logged for every pass that reaches this point, whichever branch was
                        // taken.
                        GoogleAnalyticsLogger.LogEvent("Full Sync Summary Search ", "Search", null, null, false);

                    }
                    catch (Exception ex)
                    {
                        // A ThreadAbortException from the cancel handler is also logged here, and
                        // the runtime rethrows it at the end of the catch.
                        Helper.WriteToLogFile(" Search Syncsummary ex=Lock" + ex.Message, LoggingLevel.EXCEPTION, null, true);
                    }
                }
            }
        }

        /// <summary>
        /// Search - input box lost focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_LostFocus_1(object sender, RoutedEventArgs e)
        {
            // Leaving an empty box shows the placeholder label again; text that is present stays
            // visible.
            if (txtSearch.Text == string.Empty)
            {
                txtSearch.Visibility = Visibility.Collapsed;
                lblSearchText.Visibility = Visibility.Visible;
                txtSearch.Text = string.Empty;
            }
        }

        public void imgCancelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            {
                try
                {
                    // Clearing the box first means the new thread below searches empty text, which
                    // restores the full list; if no search thread was ever started, only the text
                    // is cleared.
                    txtSearch.Text = string.Empty;
                    if (thread != null)
                    {
                        // Abort raises ThreadAbortException in the search thread, and leaving the
                        // lock block releases the lock. Search below runs on a new thread and
                        // waits on that same lock.
                        thread.Abort();
                        if (searchTimer != null && searchTimer.IsEnabled)
                        {
                            searchTimer.Stop();
                            searchTimer.IsEnabled = false;
                        }
                        string txt = txtSearch.Text;
                        thread = new Thread(() => Search(txt));
                        thread.SetApartmentState(ApartmentState.MTA);
                        thread.Start();
                    }
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile(" imgCancelSearch_MouseLeftButtonDown ex=Lock" + ex.Message, LoggingLevel.EXCEPTION, null, true);
                }
            }
            
        }
        private void SearchGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click on the search area shows the text box in place of the label and gives it
            // focus so typing can start at once.
            this.txtSearch.Visibility = Visibility.Visible;
            this.lblSearchText.Visibility = Visibility.Collapsed;
            txtSearch.Focus();
        }

        
    }
}
