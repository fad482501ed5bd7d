/*
 * Implements the header bar of the file-sync view as a WPF user control that forwards its menu
 * commands to parts of the MainFrame set in MainFrameControl. That reference must be assigned
 * before any handler runs, because almost every handler reaches through it to sibling controls. A
 * filter menu combines fixed status items with one item per synced folder built from
 * FileUtilities.FenrodorSyncedFolderList. It keeps the checked status and folder in
 * DocUserConfig.document and reloads the sync summary table whenever a filter changes. A search
 * box swaps in over the menu, hands its text to the footer control's search, and on cancel resets
 * the search UI of every other header that exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SeldaTra;
using DorteVan.WPFWindow;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_FileSyncHeader.xaml
    /// </summary>
    /// 
    public partial class UC_FileSyncHeader : System.Windows.Controls.UserControl
    {
        #region Private Members
        /// <summary>
        /// MainFrame reference which are used in the Main Application Window Class.
        /// </summary>
        private MainFrame mobjMainFrameControl;
        #endregion

        #region Public Variables
        /// <summary>
        /// The MainFrame whose child controls (footer, file sync list, notification and inbox
        /// headers, main window) this header drives; it is not null-checked in most handlers.
        /// </summary>
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }



        #endregion

        public UC_FileSyncHeader()
        {
            // Builds the XAML-named elements such as mnuSyncfilterMenuname, DefaultMenu and
            // txtboxSearch, which the handlers below use directly.
            InitializeComponent();
        }

       
        private void mnuAdvanced_SubmenuOpened(object sender, RoutedEventArgs e)
        {

        }
        private void mnuForceSync_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses the main window's restart-sync handler, passing nulls for sender and
                // args, so that handler must not depend on them; any failure is only logged.
                MainFrameControl.mainApplicationWindowObject.mnuRestart_Sync_Click(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mnuRestart_Sync_Click " + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        private void mnuRetryFailedFiles_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.fileSyncControl.RetrySync();
        }
        private void mnuRecoverDeletedFiles_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.fileSyncControl.ShowDeleteSummaryWindow();
        }
        private void mnuSyncPreferences_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.headertabUserControl.OpenPrefrenceWindow("SettingSyncTab");
        }
        private void mnuSyncSummary_Pause_Resume_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, so true becomes false and false becomes true,
                // while null stays null; toggling the checkbox lets its own handlers do the actual
                // pause or resume.
                MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked = !MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mnuSyncSummary_Pause_Resume_Click " + ex.Message, LoggingLevel.Error, null, true);
            }
        }       
        private void mnuSyncUpload_Click(object sender, RoutedEventArgs e)
        {
            // Opens a non-modal window, so each click creates another independent instance.
            UploadFileInfoWindow objUploadFileinfoWindow = new UploadFileInfoWindow();
            objUploadFileinfoWindow.Show();
        }
        private void SelectiveSyncGrid_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the shared static folder list before the setup window opens; ShowDialog then
            // blocks here until that modal window, owned by the main window, is closed.
            MainFrame.syncedDirList = null;
            new FenroDorSyncSetupWindow(MainFrameControl) { Owner = MainFrameControl.mainApplicationWindowObject }.ShowDialog();
        }

       

        #region Events

        private void Menu_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                this.mnuSelected.Foreground = (SolidColorBrush)MainFrameControl.FindResource("DefaultMSForegroundColor");
                // Swaps in the hover arrow image from the application's packed resources;
                // Menu_MouseLeave restores the normal image and foreground.
                this.imgDownArrow.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/HeaderMenu_DownArrowHover.png"));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Menu_MouseEnter  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        private void Menu_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                this.mnuSelected.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                this.imgDownArrow.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/HeaderMenu_DownArrow.png"));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Menu_MouseLeave  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        private void Menu_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the filter submenu when the header area is released, so the whole area
                // acts as the menu's button.
                this.mnuSyncfilterMenuname.IsSubmenuOpen = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Menu_MouseUp  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        public void gridSearch_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Hides the placeholder and the filter menu and shows the editable box with its
                // cancel image in the same place; ClearSearchUI performs the exact reverse.
                txtSearch.Visibility = Visibility.Hidden;
                gridMenu.Visibility = Visibility.Hidden;
                imgCancelSearch.Visibility = Visibility.Visible;
                txtboxSearch.Visibility = Visibility.Visible;
                // Focus is moved so typing goes straight into the search box without a further
                // click.
                txtboxSearch.Focus();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("gridSearch_MouseLeftButtonUp  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }

        }

        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        private void txtSearch_LostFocus_1(object sender, RoutedEventArgs e)
        {
            // Only an empty placeholder is hidden when it loses focus; one holding text stays
            // visible.
            if (txtSearch.Text == string.Empty)
            {
                txtSearch.Visibility = Visibility.Hidden;
                txtSearch.Text = string.Empty;
            }
        }

        public void txtSearch_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
                {
                    // Copies the header box's text into the footer's search box and forwards the
                    // key event, so the footer runs the search. Because this is a preview event,
                    // the copied text does not yet include the key being pressed.
                    MainFrameControl.footerUserControl.txtSearch.Text = txtboxSearch.Text;
                    MainFrameControl.footerUserControl.txtSearch_PreviewKeyDown(sender, e);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("txtSearch_PreviewKeyDown  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        public void imgCancelSearch_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Nothing is cancelled or cleared unless both the frame and its footer exist; the
                // other headers are then cleared one by one, each only if it is not null.
                if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
                {
                    MainFrameControl.footerUserControl.CancelSearch();
                    ClearSearchUI();

                    if (MainFrameControl.notificationheaderControl != null)
                    {
                        MainFrameControl.notificationheaderControl.ClearSearchUI();
                    }
                    if (MainFrameControl.NotificationControlMessage != null)
                    {
                        MainFrameControl.NotificationControlMessage.ClearSearchUI();
                    }
                    if(MainFrameControl.InboxControl != null)
                    {
                        MainFrameControl.InboxControl.ClearSearchUI();
                    }
                    if (MainFrameControl.chatAddMenuBar != null)
                    {
                        MainFrameControl.chatAddMenuBar.ClearSearchUI();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader txtSearch_PreviewKeyDown  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        /// <summary>
        /// This Function is used to Clear the whole UI imageUI
        /// </summary>
        internal void ClearSearchUI()
        {
            try
            {
                // Restores the idle layout: placeholder and menu visible, edit box and cancel
                // image hidden, and the typed text emptied.
                txtSearch.Visibility = Visibility.Visible;
                gridMenu.Visibility = Visibility.Visible;
                txtboxSearch.Visibility = Visibility.Hidden;
                imgCancelSearch.Visibility = Visibility.Hidden;
                txtboxSearch.Text = string.Empty;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader ClearSearchUI  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }       
       


        #endregion

        #region  Syncfilter Events
       

        public void SetSyncMenuDetail()   
        {
            try
            {
                // Folder items are added only when sync is configured; otherwise neither the
                // folder list nor the saved checked state is applied.
                if (MainFrame.isFenroDorSyncConfigured)
                {
                    if (FileUtilities.FenrodorSyncedFolderList.Count > 0)
                    {
                        // Each entry is an ArrayList whose element 0 is the key used in the item
                        // name and element 1 is the folder path.
                        foreach (ArrayList objectList in FileUtilities.FenrodorSyncedFolderList.Values)
                        {
                            string folderName = objectList[1].ToString();
                            // The tag keeps the full path with doubled backslashes collapsed,
                            // while the header shows only the last segment in capitals; for
                            // example "C:\\Docs\\Reports" gives the tag "C:\Docs\Reports" and the
                            // header "REPORTS".
                            string foldeNameTag = folderName.Replace(@"\\", @"\");
                            string folderkey = objectList[0].ToString();
                            folderName = Path.GetFileName(folderName);

                            System.Windows.Controls.MenuItem mnuHeadingItemNel = GetMenuItem(folderName.ToUpper(), "SyncFolders" + folderkey, "SimpleMenuItem", foldeNameTag);
                            mnuHeadingItemNel.FontSize = 11;
                            mnuHeadingItemNel.Padding = new Thickness(10, 0, 0, 0);

                            if (mnuHeadingItemNel != null)
                            {
                                // Every item goes in at index 2, so later folders end up above
                                // earlier ones; folders A, B and C in that order appear as C, B, A
                                // at positions 2, 3 and 4.
                                mnuSyncfilterMenuname.Items.Insert(2, mnuHeadingItemNel);
                            }
                        }
                    }
                    // Runs after the folder items exist so that a saved folder tag can be matched
                    // to its newly created item.
                    SetMenuFromDocumentConfig();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.SetSyncMenuDetail" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        public void ResetSyncMenu()
        {
            try
            {
                // ToList takes a copy of the matching items first, because removing from Items
                // while enumerating it would throw. Only the generated "SyncFolders" items are
                // removed, so the rebuild below does not add duplicates.
                var itemsToRemove = this.mnuSyncfilterMenuname.Items.OfType<MenuItem>().Cast<MenuItem>().Where(item => item.Name.StartsWith("SyncFolders")).ToList();

                foreach (MenuItem item in itemsToRemove)
                {
                    this.mnuSyncfilterMenuname.Items.Remove(item);
                }
                CancelSyncSearch();
                SetSyncMenuDetail();
                // The summary cleanup and reload run on a separate STA thread after this method
                // returns, so the catch below does not cover them. RefreshSyncSummarywithFilter
                // sends its UI change back through the dispatcher for this reason.
                ThreadStart mThreadStart = new ThreadStart(() =>
                {
                    MainFrameControl.fileSyncControl.RemoveSyncSummryPath();
                    RefreshSyncSummarywithFilter();
                });
                Thread mthrd = new Thread(mThreadStart);
                mthrd.SetApartmentState(ApartmentState.STA);
                mthrd.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.ResetSyncMenu" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        public void CancelSyncSearch()
        {
            try
            {
                // Invoke is synchronous, so this method can be called from the worker thread
                // started in ResetSyncMenu and still returns only after the footer search has been
                // cancelled on the UI thread.
                Dispatcher.Invoke(() =>
                {
                    if (MainFrameControl.isInSearchMode)
                    {
                        // Reuses the footer's cancel-image handler with null arguments, then
                        // clears the frame's search flag so a second call does nothing.
                        MainFrameControl.footerUserControl.imgCancelSearch_MouseLeftButtonDown(null, null);
                        MainFrameControl.isInSearchMode = false;
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.CancelSyncSearch" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        private void SetMenuFromDocumentConfig()
        {
            try
            {
                bool check = false;
                bool checkFolder = false;
                // Only top-level items with a non-empty tag are compared; one item can match the
                // saved status or the saved folder, but the status is tested first.
                foreach (var item in mnuSyncfilterMenuname.Items)
                {
                    MenuItem currentitem = item as MenuItem;
                    if (currentitem != null && currentitem.Tag != null && currentitem.Tag.ToString() != string.Empty)
                    {
                        if (DocUserConfig.document.SyncFilterOnStatus == currentitem.Tag.ToString())
                        {
                            currentitem.IsChecked = true;
                            check = true;
                        }
                        else if (DocUserConfig.document.SyncFilterOnFolder == currentitem.Tag.ToString())
                        {
                            currentitem.IsChecked = true;
                            checkFolder = true;
                        }
                    }
                }
                // When no item matched a saved value, for example because the folder was removed
                // or nothing had been saved yet, the matching default item is checked and its tag
                // is saved as the new setting. The config can therefore be saved twice in one
                // call.
                if (check == false)
                {
                    DefaultMenuSyncStatusAll.IsChecked = true;
                    DocUserConfig.document.SyncFilterOnStatus = DefaultMenuSyncStatusAll.Tag.ToString();
                    DocUserConfig.SaveUserDocumentConfig();
                }
                if (checkFolder == false)
                {
                    DefaultMenu.IsChecked = true;
                    DocUserConfig.document.SyncFilterOnFolder = DefaultMenu.Tag.ToString();
                    DocUserConfig.SaveUserDocumentConfig();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.SetMenuFromDocumentConfig" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        public MenuItem GetMenuItem(string pstrHeader, string pstrName, string pstrResourceName, string ID)
        {
            System.Windows.Controls.MenuItem rmiMenuItem = null;
            try
            {
                rmiMenuItem = new MenuItem();
                rmiMenuItem.Header = pstrHeader;
                // FindResource throws when the style key is missing. The exception is caught and
                // logged, and the item is still returned, but without its click handler, check
                // behaviour, tag or name.
                rmiMenuItem.Style = (Style)FindResource(pstrResourceName);
                // Every generated folder item shares the folder-filter click handler, which saves
                // the item's Tag as the folder filter.
                rmiMenuItem.Click += new RoutedEventHandler(lmiMenuItem_Click);
                rmiMenuItem.IsCheckable = true;
                rmiMenuItem.Tag = ID;

                if (pstrName != null)
                    rmiMenuItem.Name = pstrName;

            }
            catch (Exception ae)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.GetMenuItem_" + ae.Message.ToString(), LoggingLevel.Error, null, true);
            }

            return rmiMenuItem;
        }

        public void RefreshSyncSummarywithFilter()
        {
            try
            {
                Helper.WriteToLogFile("calling SaveMangoSyncSummary----4", LoggingLevel.Info, null, false);
                // The summary is saved before the activity table is rebuilt from the summary file
                // path, so this call comes before the reload below.
                MainFrameControl.SaveMangoSyncSummary();
                // BeginInvoke queues the footer change to the UI thread without waiting, because
                // this method can run on the worker thread started by ResetSyncMenu.
                Dispatcher.BeginInvoke((Action)(() =>
                 {
                     MainFrameControl.fileSyncFooterControl.brdShowHistoryFooter.Visibility = Visibility.Hidden;
                 }));
                // Clearing the old table before replacing the reference also empties it for any
                // code still holding that old table object.
                Constants.FENRODORSYNC_ACTIVITY.Clear();
                Constants.FENRODORSYNC_ACTIVITY = DataTable_ExportImport.GetDataSourceFromFile(Helper.GetMangoSyncSummaryPath(false));
                MainFrameControl.fileSyncControl.CreateDataTable();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.RefreshSyncSummarywithFilter" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        public void lmiMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null args value skips the check-state update and the config save; the search
                // is still cancelled and the summary still reloaded.
                if (e != null)
                {
                    MenuItem currentItem = e.OriginalSource as MenuItem;
                    foreach (var item in mnuSyncfilterMenuname.Items)
                    {
                        MenuItem mnuItem = item as MenuItem;
                        // Unchecks every other item except the status items, so the folder choice
                        // behaves like a radio group without touching the chosen status.
                        if (mnuItem != null && mnuItem != currentItem && !mnuItem.Name.StartsWith("DefaultMenuSyncStatus"))
                        {
                            mnuItem.IsChecked = false;
                        }
                    }
                    if (currentItem.Tag != null && currentItem.Tag.ToString() != string.Empty)
                    {
                        DocUserConfig.document.SyncFilterOnFolder = currentItem.Tag.ToString();
                        DocUserConfig.SaveUserDocumentConfig();
                    }
                }
                CancelSyncSearch();
                RefreshSyncSummarywithFilter();
                // The label is always set to the default folder item's header, whichever folder
                // was picked.
                mnuSelected.Text = DefaultMenu.Header.ToString();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.lmiMenuItem_Click" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        private void DefaultMenuSyncStatusAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem currentItem = e.OriginalSource as MenuItem;
                foreach (var item in mnuSyncfilterMenuname.Items)
                {
                    MenuItem mnuItem = item as MenuItem;
                    // Unchecks only the other status items, the reverse of the folder handler, so
                    // status and folder selections stay independent.
                    if (mnuItem != null && mnuItem != currentItem && mnuItem.Name.StartsWith("DefaultMenuSyncStatus"))
                    {
                        mnuItem.IsChecked = false;
                    }
                }
                // For status changes the label shows the clicked item's own header.
                mnuSelected.Text = currentItem.Header.ToString();
                if (currentItem.Tag != null && currentItem.Tag.ToString() != string.Empty)
                {
                    // The clicked status item's Tag is saved as the status filter, the value
                    // SetMenuFromDocumentConfig later matches when checking items.
                    DocUserConfig.document.SyncFilterOnStatus = currentItem.Tag.ToString();
                    DocUserConfig.SaveUserDocumentConfig();
                }
                CancelSyncSearch();
                RefreshSyncSummarywithFilter();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.lmiMenuItem_Click" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }

        }
        #endregion

        private void imgCancelSearch_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainFrameControl.footerUserControl.CancelSearch();
        }

        private void DefaultMenuSyncStausAll_Click(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire again when the control is re-added to the visual tree, so each
                // time it cancels any search, reloads the summary and resets the label. Exceptions
                // here are rethrown rather than logged.
                CancelSyncSearch();
                RefreshSyncSummarywithFilter();
                mnuSelected.Text = DefaultMenu.Header.ToString();
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
