/*
 * Header bar of the notifications panel: its menus switch the feed filter, refresh the feed, mark
 * notifications read and toggle a search mode. Most handlers forward to
 * MainFrameControl.NotificationControl, so MainFrameControl must be set before the control is
 * used. Filter 0 is all feeds and filter 1 is unread only. Switching goes through
 * MainFrame.setNotificationFilterOption, while choosing the filter that is already active just
 * re-checks its menu item. Typing and cancelling a search are handed to MainFrame's footer
 * control, and cancelling also resets the search UI of each other header that exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_NotificationHeader.xaml
    /// </summary>
    public partial class UC_NotificationHeader : UserControl
    {
        private MainFrame mobjMainFrameControl;

        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        // Added for resource bundle
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        public UC_NotificationHeader()
        {
            this.InitializeComponent();

            refreshResourceBundleUI();
        }

        private void mnuallasread_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.NotificationControl.mnumarlAllReadclicked();
        }

        /// <summary>
        /// Resets the paging state (page 1, zero feeds counted, empty last-update marker) before
        /// reloading. imgRefresh is disabled here, and nothing in this class re-enables it.
        /// </summary>
        public void mnuRefresh_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.NotificationControl.IsReadUnreadNotification = true;
            imgRefresh.IsEnabled = false;
            MainFrameControl.NotificationControl.CurrentPage = 1;
            MainFrameControl.NotificationControl.MyFeedsCount = 0;
            MainFrameControl.NotificationControl.lastFeed_updated_at = string.Empty;

            // Passes the marker that was just cleared, so the request carries an empty value.
            MainFrameControl.NotificationControl.ShowMangoNotificationFeedTab(string.Empty, 0, MainFrameControl.NotificationControl.lastFeed_updated_at);
            GoogleAnalyticsLogger.LogEvent("Notifications", "Manual Refresh");
        }

        private void imgMarkAllAsRead_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opacity serves as the enabled state: only a fully opaque icon (exactly 1) reacts, so
            // a dimmed icon ignores clicks.
            if (imgMarkAllAsRead.Opacity == 1)
            {
                MainFrameControl.NotificationControl.mnumarlAllReadclicked();
            }
        }

        public void refreshResourceBundleUI()
        {
        }

        private void MnuShowUnread_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The count is a string; when it is null, empty or "0", clicking Unread shows
                // gridUpgradeMessage instead of filtering.
                if ((MainFrameControl.NotificationControl.UnreadNotificationcount != string.Empty) && (MainFrameControl.NotificationControl.UnreadNotificationcount != null) && (MainFrameControl.NotificationControl.UnreadNotificationcount != "0"))
                {
                    if (MainFrameControl.NotificationControl.selectedFilter != 1)
                    {
                        MainFrameControl.setNotificationFilterOption(1, true);
                    }
                    else
                    {
                        // Re-checks Unread when it is already the active filter, so the click
                        // cannot leave the current filter unchecked.
                        mnuUnread.IsChecked = true;
                    }
                }
                else
                {
                    MainFrameControl.NotificationControl.gridUpgradeMessage.Visibility = Visibility.Visible;
                    // No filter change happens, so Unread is unchecked; StartTimer hides the
                    // message again four seconds later.
                    mnuUnread.IsChecked = false;
                    StartTimer();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null MainFrameControl, is logged rather than shown to
                // the user.
                Helper.WriteToLogFile("MnuShowUnread_OnClick  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Switches to all feeds, then reruns the Unread handler. With an unread count of null,
        /// empty or "0", that shows the message and leaves Unread unchecked. With unread items it
        /// moves to the Unread filter again.
        /// </summary>
        internal void NoUnread()
        {
            try
            {
                MnuAllFeeds_OnClick(null, null);
                MnuShowUnread_OnClick(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("NoUnread  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Each call starts its own STA thread that sleeps 4000 ms, then hides gridUpgradeMessage
        /// through the Dispatcher, because only the UI thread may change the grid. Two clicks one
        /// second apart start two threads, and the message disappears four seconds after the first
        /// click.
        /// </summary>
        private void StartTimer()
        {
            try
            {
                System.Threading.Thread TimerTaskStart = new System.Threading.Thread(delegate ()
                {
                    System.Threading.Thread.Sleep(4000);
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                                MainFrameControl.NotificationControl.gridUpgradeMessage.Visibility = Visibility.Collapsed;
                        }
                        catch (Exception ex1)
                        {
                            Helper.WriteToLogFile("UC_Inbox.cs  StartTimer Ex_" + ex1.Message, LoggingLevel.Error);
                        }
                    }));
                });
                // STA apartment state is set before Start, since it cannot be changed once the
                // thread runs.
                TimerTaskStart.SetApartmentState(System.Threading.ApartmentState.STA);
                TimerTaskStart.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox StartTimer = " + ex.Message, LoggingLevel.Error, true);
            }
        }
      
        private void MnuAllFeeds_OnClick(object sender, RoutedEventArgs e)
        {
            // Filter 0 is all feeds; the else branch only re-checks the menu item when that filter
            // is already active.
            if(MainFrameControl.NotificationControl.selectedFilter != 0)
            {
                MainFrameControl.setNotificationFilterOption(0, true);
            }
            else
            {
                mnuAllFeeds.IsChecked = true;
            }
        }

        private void imgRefresh_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            mnuRefresh_Click(null, null);
        }

        private void imgCancelSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainFrameControl.footerUserControl.CancelSearch();
        }

        private void MnuMarkEverything_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation only when the overall unread count is neither empty nor "0". A
            // null count also prompts, while "" or "0" marks everything without asking.
            if ((MainFrameControl.NotificationControl.UnreadAllNotificationcount != string.Empty) && (MainFrameControl.NotificationControl.UnreadAllNotificationcount != "0"))
            {
                string message = string.Format("This will mark all Notifications as read.\nAre you sure you want to go ahead?", MainFrameControl.NotificationControl.UnreadAllNotificationcount);
                ConnectorHelper.ShowMessage(message, "Office Chat", "YesNo", "Question", MainFrameControl.mainApplicationWindowObject);
                // ShowMessage leaves the chosen button in the static ConnectorHelper.mstrResult.
                // Upper-casing accepts "No" in any casing, and any other answer goes ahead with
                // marking.
                if (ConnectorHelper.mstrResult.ToUpper() == "NO")
                {
                    return;
                }
            }

            MainFrameControl.NotificationControl.mnuMarkEverythingAsReadclick();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Restores the unread-only choice from the saved user configuration; if that
                // throws, the error is logged and the item keeps its current state.
                mnuUnread.IsChecked = DocUserConfig.document.NotificationUnreadOnly;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UserControl_Loaded  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }

        }

        private void Menu_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swaps the label brush for the MainFrame resource and the arrow for its hover
            // image; Menu_MouseLeave sets a fixed colour and the normal arrow back.
            try
            {
                mnuSelected.Foreground = (SolidColorBrush)(MainFrameControl.FindResource("DefaultMSForegroundColor"));
                imgDownArrow.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/HeaderMenu_DownArrowHover.png"));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Menu_MouseEnter  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        private void Menu_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                mnuSelected.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                imgDownArrow.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/HeaderMenu_DownArrow.png"));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Menu_MouseLeave  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        private void Menu_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the submenu on mouse-up, so clicking anywhere on the header menu shows its
                // items.
                mnuSyncfilterMenuname.IsSubmenuOpen = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Menu_MouseUp  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }


        // Enter Search Mode
        public void gridSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Hides the placeholder and menu, and shows the editable box with its cancel
                // image; ClearSearchUI applies the exact reverse.
                txtSearch.Visibility = Visibility.Collapsed;
                gridMenu.Visibility = Visibility.Collapsed;
                imgCancelSearch.Visibility = Visibility.Visible;
                txtboxSearch.Visibility = Visibility.Visible;
                txtboxSearch.Focus();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("gridSearch_MouseLeftButtonUp  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtSearch_LostFocus_1(object sender, RoutedEventArgs e)
        {
            // The placeholder is collapsed only when it is empty; if it holds text it stays
            // visible.
            if (txtSearch.Text == string.Empty)
            {
                txtSearch.Visibility = Visibility.Collapsed;
                txtSearch.Text = string.Empty;
            }
        }

        public void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // PreviewKeyDown fires before the pressed key reaches the text box, so the text
                // copied to the footer excludes that key. The footer handler then processes the
                // key with the same event args. Nothing happens while MainFrame or its footer is
                // unset.
                if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
                {
                    MainFrameControl.footerUserControl.txtSearch.Text = txtboxSearch.Text;
                    MainFrameControl.footerUserControl.txtSearch_PreviewKeyDown(sender, e);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("txtSearch_PreviewKeyDown  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        public void imgCancelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Cancels the shared search in the footer, then returns this header and each other
                // header that exists to normal mode, so all panels leave search together.
                if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
                {
                    MainFrameControl.footerUserControl.CancelSearch();
                    ClearSearchUI();
                    if (MainFrameControl.NotificationControlMessage != null)
                    {
                        MainFrameControl.NotificationControlMessage.ClearSearchUI();
                    }

                    if (MainFrameControl.InboxControl != null)
                    {
                        MainFrameControl.InboxControl.ClearSearchUI();
                    }

                    if (MainFrameControl.chatAddMenuBar != null)
                    {
                        MainFrameControl.chatAddMenuBar.ClearSearchUI();
                    }

                    if (MainFrameControl.FileSyncHeader != null)
                    {
                        MainFrameControl.FileSyncHeader.ClearSearchUI();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader txtSearch_PreviewKeyDown  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        internal void ClearSearchUI()
        {
            try
            {
                // Clears the typed text and hides the notification list's NoData element, so no
                // "no results" state outlives the search.
                txtSearch.Visibility = Visibility.Visible;
                gridMenu.Visibility = Visibility.Visible;
                txtboxSearch.Visibility = Visibility.Collapsed;
                imgCancelSearch.Visibility = Visibility.Collapsed;
                txtboxSearch.Text = string.Empty;
                MainFrameControl.NotificationControl.NoData.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader ClearSearchUI  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }
    }
}
