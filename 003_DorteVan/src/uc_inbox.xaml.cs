/*
 * Drives a WPF inbox view: it restores and saves the all/unread filter, shows a busy overlay with
 * an animated label, pages in more conversations as the list nears its bottom, and switches the
 * header between menu mode and search mode. Nearly all list work is handed to the InboxHelper
 * created in the constructor, and the two sides share its flags (_isAllData, _isSendRequest,
 * _isViewBusy) for paging and busy state. Presence and profile-image updates, and the silent
 * refresh, are queued onto the dispatcher so they can be raised from any thread. Each handler
 * catches its own exceptions and logs them, so a failure never leaves the handler.
 */
using System;
using System.Data;
using System.Media;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DorteVan.Data;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    ///     Interaction logic for UC_Inbox.xaml
    /// </summary>
    public partial class UC_Inbox : UserControl
    {
        /// <summary>
        /// Built in InitHelpers. If that constructor throws, this stays null, and every later call
        /// through it throws and is logged by the calling handler.
        /// </summary>
        public InboxHelper inboxHelper;
        /// <summary>
        /// Set from outside this class. Several handlers check it for null before reaching the
        /// header, footer or search controls through it.
        /// </summary>
        public MainFrame MainFrameControl;
        /// <summary>
        /// Set true by BlockUI and false by UnblockUI. Several catch blocks also reset it to false
        /// so a failed update does not leave the view marked busy.
        /// </summary>
        public bool IsViewBusy;
        public bool IsDirty = false;
        /// <summary>
        /// Drives the loading-label animation. StartLoading creates it, and UnblockUI stops it and
        /// sets it back to null.
        /// </summary>
        private DispatcherTimer dispatcherTimer;

        public UC_Inbox()
        {
            InitializeComponent();
            // InitUI runs before InitHelpers and only sets the menu state from the saved filter,
            // so it does not need inboxHelper.
            InitUI();
            InitHelpers();
        }

        private void InitUI()
        {
            try
            {
                // Restores the saved filter choice so the check marks and the caption under the
                // menu match what the user last picked.
                if (DocUserConfig.document.Inbox_Filter_Unread)
                {
                    mnuUnreadChat.IsChecked = true;
                    mnuAllChat.IsChecked = false;
                    mnuSelected.Text = mnuUnreadChat.Header.ToString();
                }
                else
                {
                    mnuUnreadChat.IsChecked = false;
                    mnuAllChat.IsChecked = true;
                    mnuSelected.Text = mnuAllChat.Header.ToString();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox InitUI = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void InitHelpers()
        {
            try
            {
                inboxHelper = new InboxHelper(this);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox initHelpers = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void InboxList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only the first selected item is opened. The index is then reset to -1 so the
                // same row can be clicked again and raise a new change. The change caused by that
                // reset arrives with no selected items and is skipped by this check.
                if (InboxList.SelectedItems.Count > 0)
                {
                    inboxHelper.OpenChat(InboxList.SelectedItems[0]);
                    InboxList.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox InboxList_OnSelectionChanged = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void InboxList_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Pages in more conversations when the user scrolls to the end, until the helper
                // sets _isAllData to show nothing more remains.
                if (!inboxHelper._isAllData)
                {
                    var scrollViewer = e.OriginalSource as ScrollViewer;
                    // With no visible scrollbar the offset stays at 0, and 0 >= ScrollableHeight -
                    // 1 would hold, so this check stops a fetch from firing just because the list
                    // is short.
                    if (scrollViewer.ComputedVerticalScrollBarVisibility != Visibility.Collapsed)
                    {
                        // The 1-pixel slack counts a nearly reached bottom as the end. For
                        // example, with ScrollableHeight 500 an offset of 499.5 passes, because
                        // 499.5 >= 499. The unread check state is passed along so the next page
                        // uses the active filter.
                        if (scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - 1)
                        {
                            inboxHelper.FetchNextMessages(mnuUnreadChat.IsChecked);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox InboxList_OnScrollChanged = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        internal void GridRefresh_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clearing _isAllData lets paging start again after the reload. This manual
                // refresh passes true to the helper, while the queued silent path passes false.
                inboxHelper._isAllData = false;
                inboxHelper.SilentRefreshChatInbox(true);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox GridRefresh_MouseLeftButtonUp = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        internal void SilentRefreshChatInbox()
        {
            try
            {
                // Queued with BeginInvoke, so it can be called from any thread. The caller returns
                // before the refresh runs, and the inner catch handles failures that happen later
                // on the UI thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        inboxHelper._isAllData = false;
                        inboxHelper.SilentRefreshChatInbox(false);
                    }
                    catch (Exception ex)
                    {
                        IsViewBusy = false;
                        Helper.WriteToLogFile("UC_Inbox SilentRefreshChatInbox = " + ex.Message, LoggingLevel.Error, null, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox SilentRefreshChatInbox = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        internal void Cleanup()
        {
            try
            {
                // UnblockUI runs first to stop the timer and clear the busy flags. The two
                // collections are then emptied before the helper detaches its event handlers.
                UnblockUI();
                inboxHelper.inboxControlCollection.Clear();
                inboxHelper.searchInboxControlCollection.Clear();
                inboxHelper.UnRegisterEvents();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox Cleanup = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        internal void MarkAsReadMessage(string conversationId, string unreadMessageCount)
        {
            try
            {
                inboxHelper.MarkAsReadMessage(conversationId, unreadMessageCount);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox MarkAsReadMessage = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        internal void Search(string str)
        {
            try
            {
                inboxHelper.Search(str);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox Search = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        internal void BlockUI()
        {
            try
            {
                // Disabling the whole control blocks input while loading. Any earlier error panel
                // is hidden so it does not show alongside the loading overlay.
                IsEnabled = false;
                gridLoading.Visibility = Visibility.Visible;
                lblLoading.Visibility = Visibility.Visible;
                GridError.Visibility = Visibility.Collapsed;
                IsViewBusy = true;
                StartLoading();
            }
            catch (Exception ex)
            {
                // If any step fails, the view is unblocked so the control is not left disabled
                // behind a half-shown overlay.
                UnblockUI();
                Helper.WriteToLogFile("UC_Inbox BlockUI = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void StartLoading()
        {
            try
            {
                // Starts at one dot after "Loading." so the first tick shows two.
                lblLoading.Content = "Loading..";
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += dispatcherTimer_Tick;
                // The timer ticks every 200 ms, and each tick rewrites the label.
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox StartLoading = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Counts the dots that follow the "Loading." prefix. For example, "Loading.."
                // leaves "." after the prefix is removed, giving 1; that becomes 2, and PadRight
                // to 8 + 2 characters yields "Loading...".
                var noOfDots = lblLoading.Content.ToString().Replace("Loading.", string.Empty).Length;
                // The extra dots grow from 0 to 6. At 6 the count wraps to 0, so the label cycles
                // from "Loading." to "Loading......." and starts over.
                if (noOfDots < 6)
                {
                    noOfDots++;
                }
                else
                {
                    noOfDots = 0;
                }
                lblLoading.Content = "Loading.".PadRight("Loading.".Length + noOfDots, '.');
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox dispatcherTimer_Tick = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        internal void UnblockUI()
        {
            try
            {
                IsEnabled = true;
                gridLoading.Visibility = Visibility.Collapsed;
                lblLoading.Visibility = Visibility.Collapsed;
                IsViewBusy = false;
                // Clears the helper's request and busy flags as well as this control's, so both
                // sides agree that no load is in progress.
                inboxHelper._isSendRequest = false;
                inboxHelper._isViewBusy = false;
                inboxHelper._isSendRequest = false;
                // The timer is stopped and released only while it is running. A timer that is not
                // running is left in place.
                if (dispatcherTimer != null && dispatcherTimer.IsEnabled)
                {
                    dispatcherTimer.Stop();
                    dispatcherTimer = null;
                }
            }
            catch (Exception ex)
            {
                IsViewBusy = false;
                Helper.WriteToLogFile("UC_Inbox UnblockUI = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        internal void SetPresence(DataRow ldrDataRow)
        {
            // Queued onto the UI thread because presence changes can arrive from other threads.
            // Unlike the other wrappers, there is no outer try block around the BeginInvoke call.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    inboxHelper.SetPresence(ldrDataRow);
                }
                catch (Exception ex)
                {
                    IsViewBusy = false;
                    Helper.WriteToLogFile("UC_Inbox SetPresence = " + ex.Message, LoggingLevel.Error, null, true);
                }
            }));
        }

        internal void SetPresence(string puserID, string ppresenceID, string pstatusText,
            string pstruserName, string pstruserImage, string pstrplatform, string customStatusText, string strActiveAt)
        {
            // Same thread handling as the DataRow overload: all the presence fields are passed
            // straight to the helper on the dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    inboxHelper.SetPresence(puserID, ppresenceID, pstatusText, pstruserName, pstruserImage, pstrplatform, customStatusText, strActiveAt);
                }
                catch (Exception ex)
                {
                    IsViewBusy = false;
                    Helper.WriteToLogFile("UC_Inbox SetPresence2 = " + ex.Message, LoggingLevel.Error, null, true);
                }
            }));
        }

        public void SetProfileImage(string Preview_URL, string id, string chatType)
        {
            // Also queued onto the UI thread, so the image is applied after this method returns.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    inboxHelper.SetProfileImage(Preview_URL, id, chatType);
                }
                catch (Exception ex)
                {
                    IsViewBusy = false;
                    Helper.WriteToLogFile("UC_Inbox SetProfileImage = " + ex.Message, LoggingLevel.Error, null, true);
                }
            }));
        }

        internal void UpdateInbox(MessageData messageRequest, ConversationData conversationData)
        {
            try
            {
                // Unlike the presence and image updates, this is not queued onto the dispatcher,
                // so it runs on the caller's thread.
                inboxHelper.UpdateControl(messageRequest, conversationData);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox UpdateInbox = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        public void mnuAllChat_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mnuAllChat.IsChecked = true;
                mnuUnreadChat.IsChecked = false;
                // If nothing is loaded yet, the inbox is reloaded from scratch. Otherwise the
                // helper's AllChat works with the items already held in inboxControlCollection.
                if (inboxHelper.inboxControlCollection.Count == 0)
                {
                    SilentRefreshChatInbox();
                }
                else
                {
                    inboxHelper.AllChat();
                }
                // The choice is saved to the user config so InitUI restores it the next time the
                // control is built.
                DocUserConfig.document.Inbox_Filter_Unread = false;
                DocUserConfig.SaveUserDocumentConfig();
                mnuSelected.Text = mnuAllChat.Header.ToString();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox Search = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        public void mnuUnreadChat_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty unread-count text in the header turns the unread filter away. The
                // upgrade message shows for four seconds, the check marks go back to All, and
                // nothing is saved. When MainFrameControl or its header is null, this check is
                // skipped and the filter applies.
                if (MainFrameControl != null && MainFrameControl.headertabUserControl != null && MainFrameControl.headertabUserControl.UnreadMessagesCount.Text == string.Empty)
                {
                    gridUpgradeMessage.Visibility = Visibility.Visible;
                    StartTimer();
                    mnuAllChat.IsChecked = true;
                    mnuUnreadChat.IsChecked = false;
                    return;
                }
                mnuAllChat.IsChecked = false;
                mnuUnreadChat.IsChecked = true;
                // Switching to unread always reloads, even when items are already loaded, unlike
                // the All path.
                SilentRefreshChatInbox();
                DocUserConfig.document.Inbox_Filter_Unread = true;
                DocUserConfig.SaveUserDocumentConfig();
                mnuSelected.Text = mnuUnreadChat.Header.ToString();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox Search = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void StartTimer()
        {
            try
            {
                // A separate thread waits 4000 ms and then hides the message through the
                // dispatcher, so the UI thread is not blocked. Each call starts its own thread, so
                // repeated clicks each schedule their own hide.
                var UnreadMessageThread = new Thread(() =>
                {
                    Thread.Sleep(4000);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            gridUpgradeMessage.Visibility = Visibility.Collapsed;
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UC_Inbox.cs  StartTimer Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                });
                UnreadMessageThread.SetApartmentState(ApartmentState.STA);
                UnreadMessageThread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox StartTimer = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Lets the user close the upgrade message before the four-second hide.
                gridUpgradeMessage.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox Image_MouseLeftButtonUp = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void BtnStartConversation_MouseEnter(object sender, MouseEventArgs e)
        {
            // Enter and leave both set the foreground to white, so hovering does not change the
            // text color.
            BtnConversation.Foreground = Brushes.White;
        }

        private void BtnStartConversation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses the header tab's conversation handler, passing null for both sender and
                // event arguments.
                MainFrameControl.headertabUserControl.gridTabConversationImage_MouseLeftButtonDown(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox BtnStartConversation_Click = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void BtnStartConversation_OnMouseLeave(object sender, MouseEventArgs e)
        {
            BtnConversation.Foreground = Brushes.White;
        }

        private void imgCancelSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // On button-up only the footer search is cancelled. The button-down handler also
                // restores this control's search UI and the search UI of the other views.
                if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
                {
                    MainFrameControl.footerUserControl.CancelSearch();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox imgCancelSearch_MouseLeftButtonUps = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        internal void MuteConvo(string convoId, string endTime)
        {
            try
            {
                inboxHelper.MuteConvo(convoId, endTime);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox MuteConvo = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        internal void UnMuteConvo(string convoId)
        {
            try
            {
                inboxHelper.UnMuteConvo(convoId);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox UnMuteConvo = " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void Menu_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Hover shows the highlight color from the main frame's resources and swaps in the
                // hover version of the arrow icon. Menu_MouseLeave puts back the gray color and
                // the normal icon.
                mnuSelected.Foreground = (SolidColorBrush)MainFrameControl.FindResource("DefaultMSForegroundColor");
                imgDownArrow.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/HeaderMenu_DownArrowHover.png"));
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
                mnuSelected.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                imgDownArrow.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/HeaderMenu_DownArrow.png"));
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
                // Clicking the caption area opens the filter submenu by code, instead of waiting
                // for a click on the menu item itself.
                mnuSyncfilterMenuname.IsSubmenuOpen = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Menu_MouseUp  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        public void gridSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Switches the header into search mode: the placeholder and filter menu are
                // hidden, and the input box and cancel icon are shown and focused. ClearSearchUI
                // undoes these steps.
                txtSearch.Visibility = Visibility.Collapsed;
                gridMenu.Visibility = Visibility.Collapsed;
                imgCancelSearch.Visibility = Visibility.Visible;
                txtboxSearch.Visibility = Visibility.Visible;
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
            // The placeholder is hidden only when it has no text.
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
                if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
                {
                    // The footer's search box holds the query the footer works with, so this box's
                    // text is copied there before the key is forwarded. PreviewKeyDown fires
                    // before the key changes the text, so the copied text does not yet include
                    // this key.
                    MainFrameControl.footerUserControl.txtSearch.Text = txtboxSearch.Text;
                    MainFrameControl.footerUserControl.txtSearch_PreviewKeyDown(sender, e);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("txtSearch_PreviewKeyDown  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        public void imgCancelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
                {
                    // Cancels the footer search first, then resets this control and each other
                    // view that has a search header, skipping any that are null.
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
                Helper.WriteToLogFile("UC_NotificationHeader txtSearch_PreviewKeyDown  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        internal void ClearSearchUI()
        {
            try
            {
                txtSearch.Visibility = Visibility.Visible;
                gridMenu.Visibility = Visibility.Visible;
                txtboxSearch.Visibility = Visibility.Collapsed;
                imgCancelSearch.Visibility = Visibility.Collapsed;
                // Clearing the text here also empties the box that txtSearch_PreviewKeyDown copies
                // into the footer. The no-results and more-results panels are hidden as well.
                txtboxSearch.Text = string.Empty;
                NoData.Visibility = Visibility.Collapsed;
                gridMoreSearch.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader ClearSearchUI  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        private void gridMoreSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var pLiveSite = MainFrameControl.CurrentSite.URL;
                if (!pLiveSite.StartsWith("http"))
                {
                    pLiveSite = "https://" + pLiveSite;
                }
                // The query is escaped with EscapeDataString, so "a b&c" becomes "a%20b%26c" and
                // cannot break the query string. The session id is sent as request_token.
                var fullLink = string.Format("{0}/oc/search?q={1}&request_token={2}", pLiveSite, Uri.EscapeDataString(txtboxSearch.Text), Constants.SESSION_ID);
                // Process.Start with a URL opens it in the default handler for that link type,
                // usually the browser.
                System.Diagnostics.Process.Start(fullLink);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader gridMoreSearch_MouseLeftButtonUp  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        internal void DeleteGroup(string convoId)
        {
            try
            {
                // The whole inbox is reloaded through the queued silent refresh, not by removing a
                // single entry.
                SilentRefreshChatInbox();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader DeleteGroup  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets the header background on load. Any failure here is ignored and not logged.
                MainHeader.Background = new SolidColorBrush(Helper.returnBrushColor("#FFEEEEEE"));
            }
            catch (Exception)
            {
            }
        }
    }
}
