/*
 * Shows a paged list of message notifications fetched from the server, plus a hover contact card
 * for each sender. RefreshList, or scrolling to the bottom, calls GetData, which asks
 * FenroDorJsonConnector for page CurrentPage using the "ALL" or "UNREAD" filter kept in
 * DocUserConfig. OnNotificationFeedListResponse turns the JSON into a DataSet, and on the
 * dispatcher GetDateFromNotificationTable builds one UcNotificationFeedControl per new feed into
 * NotificationControlCollection, which backs the list view. The UI thread, a worker thread and the
 * connector callback all share fetchingIsInProgress, CurrentPage, NoMore and FullRefresh. Hovering
 * an avatar starts 500 ms timers that open or close PopupContactCard, which is filled from
 * ContactCardHelper or from a profile request. Search binds the list to a filtered copy, and
 * SetItemSource binds it back to the full collection.
 */
using DorteVan.Data;
using DorteVan.HelperClasses;
using DorteVan.WPFWindow;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_NotificationMessages.xaml
    /// </summary>
    public partial class UC_NotificationMessages : UserControl, IDisposable
    {
        #region Props
        /// <summary>
        /// Host frame. The constructor does not set it, yet almost every handler and fetch
        /// dereferences it, so the owner must assign it before the control loads, before any
        /// refresh starts and before the mouse reaches an avatar.
        /// </summary>
        public MainFrame MainFrameControl { get; set; }

        /// <summary>
        /// Page number sent with each feed request. RefreshList resets it to 1, and
        /// GetDateFromNotificationTable adds one after each page it processes, so the next scroll
        /// fetch asks for the following page.
        /// </summary>
        private int CurrentPage = 1;
        /// <summary>
        /// Only read in GetDateFromNotificationTable. While it is empty and the list has items,
        /// each processed page scrolls the list to that page's first new item. Nothing in this file
        /// assigns it.
        /// </summary>
        public string strLastOffset = string.Empty;
        /// <summary>
        /// Main list of feed controls. A full refresh swaps in a new instance and rebinds the list
        /// view, so any reference held to the old instance no longer reflects what is shown.
        /// Duplicate checks, search, unread counting and the ReadMessage overloads all work on the
        /// current instance.
        /// </summary>
        public ObservableCollection<UcNotificationFeedControl> NotificationControlCollection;
        /// <summary>
        /// Holds the results of the last Search. It is cleared and refilled rather than replaced,
        /// and SetItemSource empties it when the full list is restored.
        /// </summary>
        public ObservableCollection<UcNotificationFeedControl> SearchNotificationControlCollection;
        /// <summary>
        /// 500 ms delay between entering an avatar and opening the contact card. It is created once
        /// on first hover and then reused: each hover stops it and starts it again.
        /// </summary>
        public DispatcherTimer showPopUpTimer;
        /// <summary>
        /// 500 ms delay before the card closes. StartHideTimer creates a new instance on every
        /// call, and this field keeps only the latest one.
        /// </summary>
        public DispatcherTimer hidePopUpTimer;
        public ComposeWindow composewindow;
        /// <summary>
        /// Held while UserImageMouseEnter closes the card, records the hovered control and restarts
        /// showPopUpTimer.
        /// </summary>
        object lockMouseEnter = new object();
        /// <summary>
        /// Sender id of the most recent profile request. OnGetProfileInfo applies a reply only
        /// while this still equals the hovered control's SenderUserId, so a reply that arrives
        /// after the mouse has moved to another sender is ignored.
        /// </summary>
        string request = string.Empty;
        /// <summary>
        /// Guards RefreshList and the scroll path. The response handler, UnblockUI and any caught
        /// fetch error clear it, and it is also cleared six seconds after each fetch starts.
        /// </summary>
        private bool fetchingIsInProgress = false;
        /// <summary>
        /// Held by each worker thread started in SetPopUpcontrolProperties while it sends its
        /// profile request, so those requests go out one at a time.
        /// </summary>
        object lockTheard = new object();
        /// <summary>
        /// Held by Follow_Click while it checks the follow state and starts the follow request
        /// thread.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Static, so it is shared by every instance of this control. It holds the last clicked
        /// feed control, and ShowPopUp builds its link from it.
        /// </summary>
        private static UcNotificationFeedControl Feedcontrolenter;
        /// <summary>
        /// Feed control whose avatar the mouse last entered or left. The contact card and the
        /// Follow, Send IM, Private Message and View Profile actions all read the sender from it,
        /// so it must be set before any of them runs.
        /// </summary>
        private UcNotificationFeedControl NotificationFeedControl;
        /// <summary>
        /// Thread started for the latest background profile lookup. Only the most recent one is
        /// referenced.
        /// </summary>
        private System.Threading.Thread getInfoThread;
        /// <summary>
        /// True while the pointer is inside the contact card. ContactCardClosePopUp leaves the card
        /// open while this is set, so moving from an avatar into the card does not close it.
        /// </summary>
        private bool inPopup;
        /// <summary>
        /// In this file these two fields are only reset, in footerUserControl_logout.
        /// </summary>
        DateTime LastSpecialFeedRequest = new DateTime();
        /// <summary>
        /// Thumbnail loader for the most recent page. Each processed page replaces it with a loader
        /// for that page's avatars.
        /// </summary>
        private ImageThumbnail thumbnailobj;
        object SpecialFeddsender = null;

        /// <summary>
        /// Ticks every 100 ms while the loading overlay is visible, cycling the dots on
        /// lblWaitProgressBar. BlockUI starts it; UnblockUI, stopFetchAnimation and a failing tick
        /// stop it.
        /// </summary>
        private DispatcherTimer showAnimationTimer;

        private delegate void DoUpdateUIDelegate1(string errorMessage);

        /// <summary>
        /// Set when a reply has no notifications table or an empty one. While it is true, scrolling
        /// to the bottom sends no further requests; RefreshList clears it.
        /// </summary>
        private bool NoMore;
        /// <summary>
        /// Copied from GetData's argument before each request and read when the reply is handled.
        /// True makes the reply replace the whole collection instead of appending to it. It holds
        /// whatever the most recent GetData call left.
        /// </summary>
        private bool FullRefresh;

        /// <summary>
        /// Static storyboard taken from the first control's "ItemLoad" resource and shared by all
        /// instances. AnimateItemLoad retargets it on each use, and Dispose sets it to null for
        /// every instance.
        /// </summary>
        private static Storyboard ItemLoadAnimation;
        #endregion

        public UC_NotificationMessages()
        {
            // The XAML parts must exist before the collections are bound and before the timer
            // handler touches lblWaitProgressBar.
            this.InitializeComponent();

            NotificationControlCollection = new ObservableCollection<UcNotificationFeedControl>();
            SearchNotificationControlCollection = new ObservableCollection<UcNotificationFeedControl>();
            // Bound before any data arrives, so later Add and Insert calls on this collection show
            // up without rebinding. A full refresh rebinds it to a new instance.
            this.notificationListView.ItemsSource = NotificationControlCollection;

            // Created here but not started. BlockUI starts it only when the loading overlay is
            // shown.
            showAnimationTimer = new System.Windows.Threading.DispatcherTimer();
            showAnimationTimer.Interval = TimeSpan.FromMilliseconds(100);
            showAnimationTimer.Tick += new System.EventHandler(this.showAnimationTimerFetchingWait_Tick);
        }

        public void showAnimationTimerFetchingWait_Tick(object sender, EventArgs e)
        {
            try
            {
                // Counts the dots after the "Loading." prefix by removing the prefix. For example
                // "Loading...." leaves "..." and gives 3. A label that does not contain the prefix
                // gives its whole length instead.
                int intDotCount = this.lblWaitProgressBar.Content.ToString().Replace("Loading.", string.Empty).Length;

                // The count rises to 6 and then wraps to 0, so the label grows from "Loading." to
                // six extra dots and then starts again.
                if (intDotCount < 6)
                {
                    intDotCount++;
                }
                else
                {
                    intDotCount = 0;
                }

                // PadRight pads to the prefix length (8) plus the count, adding that many dots. A
                // count of 3 pads to 11 characters: "Loading." followed by three more dots.
                this.lblWaitProgressBar.Content = "Loading.".PadRight("Loading.".Length + intDotCount, '.');

            }
            catch (Exception ex)
            {
                // The timer is stopped on any failure, so a broken label does not raise and log
                // the same exception every 100 ms.
                showAnimationTimer.Stop();
                Helper.WriteToLogFile("UC_NotificationMessages showAnimationTimerFetchingWait_Tick Ex_" + ex.Message);
            }
        }

        #region Private Functions

        #region Hover Effect

        private void notificationListView_MouseEnter(object sender, MouseEventArgs e)
        {
            // Global mouse interception starts only when the main application window is not
            // active. When it is active, this step is skipped.
            if (!MainFrameControl.mainApplicationWindowObject.IsActive)
            {
                HelperClasses.InterceptMouse.StartIntercepting();
            }

            // The popup interceptor is stopped on every entry, whether or not the window is
            // active.
            StopIntercepting();
        }

        private void notificationListView_MouseLeave(object sender, MouseEventArgs e)
        {
            // Mirrors the enter handler: the global interception is stopped only when the main
            // window is inactive.
            if (!MainFrameControl.mainApplicationWindowObject.IsActive)
            {
                HelperClasses.InterceptMouse.StopIntercepting();
            }
        }

        /// <summary>
        /// Static and shared by all instances. It stops the popup interceptor only if
        /// IsMouseIntercept says it is running, then clears the flag, so calling it twice is
        /// harmless.
        /// </summary>
        public static void StopIntercepting()
        {
            if (IsMouseIntercept)
                InterceptMouse_Popup.StopIntercepting();
            IsMouseIntercept = false;
        }

        #endregion

        /// <summary>
        /// Static flag read by StopIntercepting. Nothing in this file sets it to true.
        /// </summary>
        private static bool IsMouseIntercept = false;

        private void notificationListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        private void lblRetry_MouseEnter(object sender, MouseEventArgs e)
        {
            // Red text and a hand cursor while the pointer is over the retry label. MouseLeave
            // puts back blue and the arrow.
            lblRetry.Foreground = Brushes.Red;
            this.Cursor = Cursors.Hand;
        }

        private void lblRetry_MouseLeave(object sender, MouseEventArgs e)
        {
            lblRetry.Foreground = Brushes.Blue;
            this.Cursor = Cursors.Arrow;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Hides the error panel first, then starts a non-silent refresh. If a fetch is still
            // flagged as running, RefreshList does nothing and the panel simply stays hidden.
            GridError.Visibility = Visibility.Hidden;
            RefreshList(false);
        }

        #region Request_Response

        internal void ShowMangoNotificationMessageTab()
        {
            try
            {
                // A silent refresh: page 1 is requested without the loading overlay and without
                // BlockUI's unread-only view.
                RefreshList(true);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages ShowMangoNotificationMessageTab Ex_" + Ex.Message);
            }
        }

        /// <summary>
        /// Notification Fetching
        /// </summary>
        private void notificationListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The event bubbles from the ListView's own ScrollViewer. Events from other sources
            // give null here and are ignored.
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer; //Get the ScrollViewer associated with the ListView
            // Fires at the very bottom of a list that can scroll (offset equals ScrollableHeight,
            // both non-zero) or exactly one unit above it. With ScrollableHeight 20, offsets 20
            // and 19 both trigger a fetch. A list too short to scroll, with height and offset both
            // 0, does not.
            if (scrollViewer != null && ((scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && scrollViewer.VerticalOffset != 0 && scrollViewer.ScrollableHeight != 0)|| scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight - 1))
            {
                // No request once the last page has come back empty (NoMore), or while another
                // fetch is flagged as running.
                if (NotificationControlCollection != null && !NoMore && !fetchingIsInProgress)
                {
                    // The small "fetching" label is shown instead of the full overlay. UnblockUI
                    // hides it once the reply is handled.
                    lblFetching.Visibility = Visibility.Visible;
                    // Like RefreshList, this path checks and sets fetchingIsInProgress.
                    fetchingIsInProgress = true;
                    // ContinueWith runs ResetRefresh on a thread-pool thread, not on the
                    // dispatcher.
                    Task.Delay(6000).ContinueWith(t => ResetRefresh());
                    // Runs on the UI thread with Refresh false, so the reply is appended as page
                    // CurrentPage rather than replacing the list.
                    GetData();
                }
            }
        }

        internal void RefreshList(bool SilentRefresh)
        {
            try
            {
                // A refresh asked for while any fetch is flagged as running is dropped, not
                // queued. The caller gets no signal.
                if (!fetchingIsInProgress)
                {
                    // Paging starts again from page 1 and scroll loading is allowed again.
                    CurrentPage = 1;
                    NoMore = false;
                    fetchingIsInProgress = true;
                    this.lblZeroNotification.Visibility = Visibility.Hidden;
                    this.HideError();

                    if (!SilentRefresh)
                    {
                        // Non-silent refreshes call BlockUI, which either shows the loading
                        // overlay or, under the unread filter, first binds the list to the unread
                        // items already loaded.
                        BlockUI();
                    }

                    // The request is sent from a new STA thread with Refresh true, so the reply
                    // replaces the collection instead of appending.
                    Thread DummyThread = new Thread(() => { GetData(true); });
                    DummyThread.SetApartmentState(ApartmentState.STA);
                    DummyThread.Start();
                    // The same six-second fallback as the scroll path, started after the worker
                    // thread.
                    Task.Delay(6000).ContinueWith(t => ResetRefresh());
                }
            }
            catch (Exception ex)
            {
                // Any failure here clears the flag, so the next refresh or scroll can start.
                fetchingIsInProgress = false;
                Helper.WriteToLogFile("UC_NotificationMessages RefreshList Ex_" + ex.Message);
            }
        }

        private void ResetRefresh()
        {
            fetchingIsInProgress = false;
        }

        private void GetData(bool Refresh = false)
        {
            try
            {
                // Must be set before the request is sent, because the response handler reads it to
                // decide between replacing and appending.
                FullRefresh = Refresh;
                // A new connector is made for every request, and the response handler unsubscribes
                // from it when the reply arrives.
                FenroDorJsonConnector NotiJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                NotiJsonConnector.NotificationFeedListResponseEvent += new FenroDorJsonConnector.NotifyNotificationFeedListResponseEvent(OnNotificationFeedListResponse);
                // Filter "0" requests all messages and "1" only unread ones. Any other value sends
                // no request, so only the timed reset clears fetchingIsInProgress.
                if (DocUserConfig.document.NotificationMessage_Filter == "0")
                {
                    NotiJsonConnector.getPrivateMessageFeedList(CurrentPage, Refresh, "ALL");
                }
                else if (DocUserConfig.document.NotificationMessage_Filter == "1")
                {
                    NotiJsonConnector.getPrivateMessageFeedList(CurrentPage, Refresh, "UNREAD");
                }
            }
            catch (Exception ex)
            {
                // On a failure before or during sending, the flag is cleared and the overlay
                // removed so another attempt can start.
                fetchingIsInProgress = false;
                this.UnblockUI();
                Helper.WriteToLogFile("UC_NotificationMessages GetData Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Raised by the connector with the finished SoldaFen as sender. All list and label
        /// changes are posted to the dispatcher.
        /// </summary>
        public void OnNotificationFeedListResponse(Object sender)
        {
            try
            {
                var strRespnose = string.Empty;
                // Cleared before the reply is parsed, so a scroll or refresh can start while the
                // dispatcher work below is still queued.
                fetchingIsInProgress = false;

                // The connector passes its finished request object as sender. The cast throws for
                // anything else, and the catch below handles that.
                SoldaFen lobjRequest = (SoldaFen)sender;
                // Each connector serves one request, so the handler detaches from it as soon as
                // the reply arrives.
                lobjRequest.mobjConnector.NotificationFeedListResponseEvent -= OnNotificationFeedListResponse;
                strRespnose = lobjRequest.requestData.strResponse;
                System.Data.DataSet ds = lobjRequest.mobjConnector.GetDataSetFromJSON(strRespnose);
                // A reply with no "ms_response" table, or one that could not be parsed, is treated
                // as a failure and shows the error panel. Only the error panel and UnblockUI react
                // to it.
                if (ds != null && ds.Tables.Contains("ms_response"))
                {
                    if (ds.Tables.Contains("notifications"))
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // On a full refresh the page-1 rows go into a new collection bound to
                            // the list, so earlier items disappear instead of being duplicated.
                            // The old controls are not passed through ClearList here.
                            if(FullRefresh)
                            {
                                NotificationControlCollection = new ObservableCollection<UcNotificationFeedControl>();
                                this.notificationListView.ItemsSource = NotificationControlCollection;
                            }
                            // The rows are built first, then the header's unread count is updated
                            // from "ms_response".
                            GetDateFromNotificationTable(ds.Tables["notifications"]);
                            CheckUnreadMessages(ds.Tables["ms_response"]);
                            this.lblZeroNotification.Visibility = Visibility.Hidden;
                        }));
                    }
                    else
                    {
                        // A valid reply with no notifications table means there are no more pages,
                        // so NoMore stops further scroll fetches.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            NoMore = true;
                            int UnReadCount  = GetUnreadCount(ds.Tables["ms_response"]);
                            // Under the unread filter, a server unread count of 0 switches the
                            // view to all messages. MnuAllMessage_OnClick sets the filter to "0"
                            // and starts a non-silent refresh.
                            if (DocUserConfig.document.NotificationMessage_Filter == "1" && UnReadCount == 0)
                            {
                                MnuAllMessage_OnClick(null, null);
                            }
                           // Shows the empty-list label and disables the filter menu if the
                           // collection ended up empty.
                           CheckNodata();
                        }));
                    }
                }
                else
                {
                    Helper.WriteToLogFile("UC_NotificationMessages Error");
                    ShowError();
                }
                
                // Posts the flag reset and the overlay hiding to the dispatcher. Success, failure
                // and the finally block all reach UnblockUI.
                this.UnblockUI();
            }
            catch (Exception ex)
            {
                fetchingIsInProgress = false;
                this.UnblockUI();
                Helper.WriteToLogFile("UC_NotificationMessages OnNotificationFeedListResponse == 5----");
            }
            finally
            {
                this.UnblockUI();
            }
        }

        private int GetUnreadCount(DataTable dataTable)
        {
            int count = 0;
            try
            {
                // Returns 0 when the column is missing. A missing row or a value that is not a
                // number throws, is logged and also gives 0. For example "5" gives 5 and "" gives
                // 0.
                if(dataTable.Columns.Contains("direct_messages_count"))
                {
                    count = Convert.ToInt32( dataTable.Rows[0]["direct_messages_count"].ToString());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages GetUnreadCount == 5----");
            }
            return count;
        }

        private void CheckUnreadMessages(DataTable dataTable)
        {
            try
            {
                if (dataTable.Columns.Contains("direct_messages_count"))
                {
                    // The raw string from the first row is passed to the header as-is, with no
                    // parsing. A missing column leaves the header count unchanged.
                    MainFrameControl.headertabUserControl.SetMessageCount(dataTable.Rows[0]["direct_messages_count"].ToString());
                }
            }
            catch (Exception ex)
            {
                // A failure here also clears the fetch flag.
                fetchingIsInProgress = false;
                Helper.WriteToLogFile("UC_NotificationMessages CheckUnreadMessages == 5----");
            }
        }

        private void GetDateFromNotificationTable(DataTable dtNotificationFeeds)
        {
            try
            {
                // A null table skips everything, including the page increment and the menu and
                // empty-list updates.
                if (dtNotificationFeeds != null)
                {
                    // ToTable copies the view's rows into a new table in descending updated_at
                    // order, and the loop below walks that copy.
                    dtNotificationFeeds.DefaultView.Sort = "updated_at DESC";
                    dtNotificationFeeds = dtNotificationFeeds.DefaultView.ToTable();

                    // Avatar jobs are collected for the whole page and handed to one
                    // ImageThumbnail after the loop.
                    List<ImageThumbnailList> imageThumnailObjects = new List<ImageThumbnailList>();

                    // An empty page sets NoMore. The loop then adds nothing, but CurrentPage is
                    // still incremented below.
                    CheckISNoMore(dtNotificationFeeds);

                    // Becomes the first control added from this page. The list scrolls to it when
                    // strLastOffset is empty.
                    UcNotificationFeedControl FirstItem = null;

                    foreach (DataRow dr in dtNotificationFeeds.Rows)
                    {
                        UcNotificationFeedControl notificationFeedControl = null;
                        var message = string.Empty;
                        var notificationmessage = string.Empty;
                        var userImageURL = string.Empty;
                        var UserName = string.Empty;
                        var mlink = string.Empty;
                        var feedType = string.Empty;
                        var category = string.Empty;
                        var strSenderType = string.Empty;
                        bool UnreadFlag = false;
                        int countUnreadFeed = 0;
                        // Optional column. A sender type of "N" (any case) hides the contact card
                        // for that row.
                        if (dtNotificationFeeds.Columns.Contains("user_type"))
                        {
                            strSenderType = dr["user_type"].ToString();
                        }
                        // The feed id is used here only for the duplicate check.
                        feedType = dr["feed_id"].ToString();

                        // Only an is_read value of "false" in any case marks the row unread. Other
                        // values, and a missing column, count as read.
                        if (dtNotificationFeeds.Columns.Contains("is_read"))
                        {
                            string HasRead = dr["is_read"].ToString();
                            if (HasRead.ToUpper() == "FALSE")
                            {
                                UnreadFlag = true;
                            }
                        }

                        // A feed id already in the collection is skipped entirely, so an
                        // overlapping page adds nothing for it and notificationFeedControl stays
                        // null for that row.
                        if (!ISFeedPResentInCollection(feedType))
                        {
                            notificationFeedControl = new UcNotificationFeedControl(MainFrameControl);
                            if (strSenderType.ToUpper() == "N")
                            {
                                notificationFeedControl.showContactCard = false;
                            }

                            // The unread dot is visible only for unread rows. setMarkAllAsReadMenu
                            // counts IsUnReadFeed.
                            if (UnreadFlag)
                            {
                                notificationFeedControl.IsUnReadFeed = true;
                                notificationFeedControl.imgReadUnread.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                notificationFeedControl.IsUnReadFeed = false;
                                notificationFeedControl.imgReadUnread.Visibility = System.Windows.Visibility.Hidden;
                            }

                            userImageURL = dr["image_url"].ToString();
                            string userID = dr["sender_id"].ToString();
                            // With no sender id, the sender name stands in as the id for the
                            // avatar and colleague lookups, and the contact card is turned off.
                            if (String.IsNullOrEmpty(userID))
                            {
                                userID = dr["sender_name"].ToString();
                                notificationFeedControl.showContactCard = false;
                            }
                            notificationmessage = Helper.GetSpecialCharactersFromString(dr["notification_context"].ToString());
                            // notification_str is used when the column exists and its text is not
                            // empty; otherwise notification_context is used.
                            if (dtNotificationFeeds.Columns.Contains("notification_str"))
                            {
                                message = Helper.GetSpecialCharactersFromString(dr["notification_str"].ToString());
                                if (message == string.Empty)
                                {
                                    message = notificationmessage;
                                }
                            }
                            else
                            {
                                message = notificationmessage;
                            }
                            UserName = Helper.GetSpecialCharactersFromString(dr["sender_name"].ToString());
                            // When the sender name does not appear in the context text, a trailing
                            // space is added to it before it goes to the body control and the
                            // placeholder initials.
                            int index = notificationmessage.IndexOf(UserName);
                            if (index == -1)
                            {
                                UserName = UserName + " ";
                            }
                            mlink = dr["mlink"].ToString();
                            var feedId = dr["feed_id"].ToString();
                            if (dtNotificationFeeds.Columns.Contains("category"))
                            {
                                category = dr["category"].ToString();
                            }

                            // Link, id and category are stored on the control before the body is
                            // built and before the special-feed placement rules below read FeedId.
                            notificationFeedControl.FeedMLink = mlink;
                            notificationFeedControl.FeedId = feedId;
                            notificationFeedControl.StrFeedCategory = category;

                            var cookie = SeldaTra.Constants.COOKIE;
                            // Click and hover handlers are attached to each new control. ClearList
                            // detaches the same handlers before the control is disposed.
                            notificationFeedControl.CustomNotificationClicked += notificationControl_CustomNotificationClicked;
                   
                            notificationFeedControl.UserImage.MouseEnter += new MouseEventHandler(UserImageMouseEnter);
                            notificationFeedControl.UserImage.MouseLeave += new MouseEventHandler(UserImageMouseLeave);

                            // The placeholder grid gets the same hover handlers, so the contact
                            // card works whether the avatar or its placeholder is showing.
                            notificationFeedControl.TabProfilePlaceHolderGrid.MouseEnter += new MouseEventHandler(UserImageMouseEnter);
                            notificationFeedControl.TabProfilePlaceHolderGrid.MouseLeave += new MouseEventHandler(UserImageMouseLeave);

                            // One thumbnail job per new row, pairing the image control with the
                            // sender id and image URL. The batch is loaded after the loop.
                            ImageThumbnailList imageThumnailObject = new ImageThumbnailList();
                            imageThumnailObject.ImageControl = notificationFeedControl.UserImage;
                            imageThumnailObject.SenderUserId = userID;
                            imageThumnailObject.SenderUserProfileImageURL = userImageURL;
                            imageThumnailObject.userControl = notificationFeedControl;
                            imageThumnailObjects.Add(imageThumnailObject);

                            string profileImageVisibility = string.Empty;
                            string strHasDefaultImage = string.Empty;
                            string userScreenname = string.Empty;
                            // Looks up the sender among chat colleagues to find out whether a real
                            // photo can be shown.
                            if (!string.IsNullOrEmpty(userID) && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                            {
                                // Single quotes are doubled so the id is a valid string literal in
                                // the DataTable.Select expression; for example O'Neil becomes
                                // 'O''Neil'.
                                DataRow[] drchatcolleague = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + userID.Replace("'", "''") + "' and chatconversation_type='chat'");
                                if (drchatcolleague.Length > 0)
                                {
                                    strHasDefaultImage = drchatcolleague[0]["has_default_photo"].ToString();
                                    profileImageVisibility = drchatcolleague[0]["gridProfileImageVisibility"].ToString().ToUpper();
                                    userScreenname = drchatcolleague[0]["chatScreenname"].ToString().ToUpper();
                                }
                            }
                            // Senders not found among colleagues fall back to the feed's sender
                            // name for the placeholder text.
                            if (userScreenname == string.Empty)
                            {
                                userScreenname = UserName;
                            }

                            long numericPhotoPlaceHolder = 0;
                            // The initials placeholder is used when the sender is not a known
                            // colleague (empty has_default_photo), has a default photo, or the
                            // colleague's profile image grid is collapsed.
                            if (strHasDefaultImage == string.Empty || strHasDefaultImage.ToUpper() == "TRUE" || profileImageVisibility.ToUpper() == Visibility.Collapsed.ToString().ToUpper())
                            {
                                notificationFeedControl.TabProfilePlaceHolderGrid.Visibility = Visibility.Visible;
                                notificationFeedControl.gridProfileImage.Visibility = Visibility.Collapsed;

                                // The background brush key is "profilePlaceHolderGridColor"
                                // followed by the Int16 value of Helper.getSumOfDigits(userID). A
                                // missing key makes FindResource throw, and the outer catch then
                                // ends processing of this page.
                                numericPhotoPlaceHolder = Helper.getSumOfDigits(userID);
                                notificationFeedControl.TabProfilePlaceHolderGrid.Background =
                                    (SolidColorBrush) MainFrameControl.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(numericPhotoPlaceHolder));

                                string username = userScreenname;
                                string userNamePlaceHolder = Helper.GetUserNameForPlaceHolder(username, "chat");
                                notificationFeedControl.profilePlaceHolderName.Text = userNamePlaceHolder;
                            }
                            else
                            {
                                notificationFeedControl.TabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
                                notificationFeedControl.gridProfileImage.Visibility = Visibility.Visible;
                            }

                            // TrimStart with an empty character array trims leading white space.
                            notificationmessage = notificationmessage.TrimStart(new char[] { });
                            string UpatedDate = string.Empty;
                            if (dtNotificationFeeds.Columns.Contains("updated_at"))
                            {
                                UpatedDate = dr["updated_at"].ToString();
                            }
                            // Builds the visible body of the row from the display name, message
                            // text, context text, sender id, image URL and update time.
                            notificationFeedControl.CreateNotificationBodyControl(UserName, message, notificationmessage, string.Empty, userID, userImageURL, true, UpatedDate);

                            #region Add to collection
                            // Placement rule: a "SPD" feed whose id is not in MainFrame's special
                            // event dictionary goes to the top, with a close icon, no unread dot,
                            // no contact card and no browser opening. Other unread feeds are
                            // appended.
                            if (UnreadFlag)
                            {
                                if (category == "SPD" && !MainFrameControl.mstrSpeicalEventDateDictionary.ContainsKey(notificationFeedControl.FeedId))
                                {
                                    notificationFeedControl.showContactCard = false;
                                    notificationFeedControl.donotOpenBrowser = true;
                                    notificationFeedControl.imgReadUnread.Visibility = System.Windows.Visibility.Collapsed;
                                    notificationFeedControl.imgCloseEvent.Visibility = System.Windows.Visibility.Visible;
                                    notificationFeedControl.imgCloseEvent.Cursor = Cursors.Arrow;
                                    NotificationControlCollection.Insert(0, notificationFeedControl);
                                }
                                else
                                {
                                    NotificationControlCollection.Add(notificationFeedControl);
                                    countUnreadFeed++;
                                }
                            }
                            else
                            {
                                // For read rows the same "SPD" rule applies. A read "SPD" feed
                                // already in the dictionary is not added at all, while other read
                                // feeds are appended.
                                if (category == "SPD" && !MainFrameControl.mstrSpeicalEventDateDictionary.ContainsKey(notificationFeedControl.FeedId))
                                {
                                    notificationFeedControl.showContactCard = false;
                                    notificationFeedControl.donotOpenBrowser = true;
                                    notificationFeedControl.imgReadUnread.Visibility = System.Windows.Visibility.Collapsed;
                                    notificationFeedControl.imgCloseEvent.Visibility = System.Windows.Visibility.Visible;
                                    notificationFeedControl.imgCloseEvent.Cursor = Cursors.Arrow;
                                    NotificationControlCollection.Insert(0, notificationFeedControl);
                                }
                                else
                                    if (category != "SPD")
                                {
                                    NotificationControlCollection.Add(notificationFeedControl);
                                }
                            }
                            #endregion
                        }

                        // If this page's first row was a duplicate, FirstItem stays null and the
                        // next new row fills it.
                        if (FirstItem == null)
                        {
                            FirstItem = notificationFeedControl;
                        }
                    }
                        // Incremented once per processed page, even an empty one, so the next
                        // scroll fetch asks for the following page number.
                        CurrentPage++;
                    thumbnailobj = null;
                    // Avatars for this page load in the background. The earlier loader is dropped
                    // but not stopped here.
                    thumbnailobj = new ImageThumbnail(imageThumnailObjects, MainFrameControl);
                    thumbnailobj.CallBacgroundThredtoSetThumbnail();
                        // MainFrame's own loading animation timer is also stopped once a page has
                        // been shown.
                        if (MainFrameControl.showAnimationTimer != null)
                        {
                            MainFrameControl.showAnimationTimer.Stop();
                        }

                        // Runs when strLastOffset is empty and the list has items, and brings the
                        // first new item of this page into view.
                        if (strLastOffset == string.Empty && notificationListView.Items.Count > 0)
                        {
                            notificationListView.ScrollIntoView(FirstItem);
                            this.HideError();
                        }

                        // Hides the overlay, updates the mark-as-read menu and the empty-list
                        // label, in that order, from the final collection.
                        stopFetchAnimation();
                        this.setMarkAllAsReadMenu();
                        this.CheckNodata();
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the page and clears the fetch flag, so the next fetch can
                // start.
                fetchingIsInProgress = false;
                Helper.WriteToLogFile("UC_NotificationMessages GetDateFromNotificationTable == 5----");
            }
        }

        private void CheckNodata()
        {
            try
            {
                // An empty list shows the "no notifications" label and disables the filter menu. A
                // non-empty list only re-enables the menu; the label is hidden by the response
                // handler or AddRuntimeNotification.
                if (NotificationControlCollection != null && NotificationControlCollection.Count == 0)
                {
                    this.lblZeroNotification.Visibility = Visibility.Visible;
                    gridMenu.IsEnabled = false;
                }
                else
                {
                    gridMenu.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages CheckNodata == 5----");
            }
        }

        private void CheckISNoMore(DataTable dtNotificationFeeds)
        {
            try
            {
                // An empty or missing page marks the end of paging. A non-empty page leaves NoMore
                // as it was.
                if (dtNotificationFeeds == null || dtNotificationFeeds.Rows.Count == 0)
                {
                    NoMore = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages CheckISNoMore == 5----");
            }
        }

        public void setMarkAllAsReadMenu()
        {
            bool flag = false;
            long UnreadCount = 0;
            // Counts the unread controls currently in the collection, which may be only the pages
            // loaded so far.
            foreach (UcNotificationFeedControl item in this.NotificationControlCollection)
            {
                if(item.IsUnReadFeed)
                {
                    flag = true;
                    UnreadCount++;
                }
            }
            
            if (flag)
            {
                MainFrameControl.notificationheaderControl.mnuallasread.IsEnabled = true;
                MainFrameControl.notificationheaderControl.mnuallasread.Opacity = 1;
                MainFrameControl.notificationheaderControl.imgMarkAllAsRead.IsEnabled = true;
                MainFrameControl.notificationheaderControl.imgMarkAllAsRead.Opacity = 1;
                long TotalUnreadCount = 0;
                // The header badge's Tag holds the server's total unread count. A missing or empty
                // Tag counts as 0, and a non-numeric Tag makes Convert throw out of this method.
                if(MainFrameControl.headertabUserControl.UnreadFeedsCount.Tag != null && MainFrameControl.headertabUserControl.UnreadFeedsCount.Tag.ToString() != string.Empty)
                {
                    TotalUnreadCount = Convert.ToInt64(MainFrameControl.headertabUserControl.UnreadFeedsCount.Tag.ToString());
                }
                // The "M of N" wording is used only when fewer are loaded than the total. For
                // example 3 loaded with Tag "10" gives "MARK 3 OF 10 AS READ"; with Tag "3" or no
                // Tag the text is "MARK THIS PAGE AS READ".
                if (UnreadCount != 0 && UnreadCount < TotalUnreadCount)
                {
                    MainFrameControl.notificationheaderControl.imgMarkAllAsRead.ToolTip = string.Format("MARK {0} OF {1} AS READ", UnreadCount, TotalUnreadCount);
                    MainFrameControl.notificationheaderControl.mnuallasread.Header = string.Format("MARK {0} OF {1} AS READ", UnreadCount, TotalUnreadCount);
                }
                else
                {
                    MainFrameControl.notificationheaderControl.imgMarkAllAsRead.ToolTip = "MARK THIS PAGE AS READ";
                    MainFrameControl.notificationheaderControl.mnuallasread.Header = "MARK THIS PAGE AS READ";
                }
            }
            else
            {
                // With nothing unread, the menu item is disabled and dimmed to half opacity, and
                // the icon's tooltip says there are no unread notifications.
                MainFrameControl.notificationheaderControl.mnuallasread.IsEnabled = false;
                MainFrameControl.notificationheaderControl.mnuallasread.Opacity = 0.5;
                MainFrameControl.notificationheaderControl.mnuallasread.Header = "MARK THIS PAGE AS READ";
                MainFrameControl.notificationheaderControl.imgMarkAllAsRead.Opacity = 0.5;
                MainFrameControl.notificationheaderControl.imgMarkAllAsRead.ToolTip = "No unread notifications";
            }
        }
        #endregion

        #region popup

        /// <summary>
        /// Let the mouse down event call it
        /// </summary>
        private void StartHideTimer()
        {
            try
            {
                // A pending open is cancelled first, so leaving an avatar before 500 ms passes
                // means the card never opens.
                if (showPopUpTimer != null && showPopUpTimer.IsEnabled)
                {
                    showPopUpTimer.Stop();
                }

                if (hidePopUpTimer != null && hidePopUpTimer.IsEnabled)
                {
                    hidePopUpTimer.Stop();
                }

                // A new timer is made on every call; the previous one is only stopped. Its Tick
                // closes the card after 500 ms unless the pointer has entered the card by then.
                hidePopUpTimer = new DispatcherTimer();
                hidePopUpTimer.Interval = TimeSpan.FromMilliseconds(500);
                hidePopUpTimer.Tick += new EventHandler(Stop_Tick);
                hidePopUpTimer.Start();
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("StartHideTimer Ex_----" + ex.Message);
            }
        }

        private void Stop_Tick(object sender, EventArgs e)
        {
            // ContactCardClosePopUp stops hidePopUpTimer, so each hide timer closes the card at
            // most once.
            Helper.WriteToLogFile("Inside Stop_Tick ----", LoggingLevel.COMPLETE);
            ContactCardClosePopUp();
        }

        public void UserImageMouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // The handler expects the avatar Image or placeholder Border to carry its owning
                // feed control in Tag. A Tag of another type makes the cast throw and is logged.
                Image profileImage = sender as Image;
                if (profileImage != null)
                {
                    NotificationFeedControl = (UcNotificationFeedControl)profileImage.Tag;
                }
                else
                {
                    Border profilePlaceHolderImage = sender as Border;
                    if (profilePlaceHolderImage != null)
                    {
                        NotificationFeedControl = (UcNotificationFeedControl)profilePlaceHolderImage.Tag;
                    }
                }
                // The hide timer starts even when the sender is neither an Image nor a Border.
                StartHideTimer();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UserImageMouseLeave " + ex.Message + " :: " + ex.StackTrace);
            }
        }

        public void UserImageMouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                lock (lockMouseEnter)
                {
                    try
                    {
                        // Any card already open closes at once, so only one card is shown at a
                        // time.
                        if (PopupContactCard != null && PopupContactCard.IsOpen)
                        {
                            PopupContactCard.IsOpen = false;
                        }

                        Image profileImage = sender as Image;
                        if (profileImage != null)
                        {
                            NotificationFeedControl = (UcNotificationFeedControl)profileImage.Tag;
                        }
                        else
                        {
                            Border profilePlaceHolderImage = sender as Border;
                            if (profilePlaceHolderImage != null)
                            {
                                NotificationFeedControl = (UcNotificationFeedControl)profilePlaceHolderImage.Tag;
                            }
                        }

                        // If the sender gave no feed control, NotificationFeedControl keeps its
                        // previous value, and if that is null the access throws and is logged.
                        if (NotificationFeedControl.showContactCard)
                        {
                            if (showPopUpTimer != null)
                            {
                                // Stopping and starting again restarts the 500 ms wait, so moving
                                // across several avatars opens the card only for the last one the
                                // pointer stays on.
                                showPopUpTimer.Stop();
                            }
                            if (showPopUpTimer == null)
                            {
                                showPopUpTimer = new DispatcherTimer();
                                showPopUpTimer.Interval = TimeSpan.FromMilliseconds(500);
                                showPopUpTimer.Tick += new EventHandler(showPopUpTimer_Tick);
                            }
                            showPopUpTimer.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UserImageMouseEnter Lock" + ex.Message + " :: " + ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UserImageMouseEnter " + ex.Message + " :: " + ex.StackTrace);
            }
        }
        private void showPopUpTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("Inside showPopUpTimer_Tick ----NotificationFeedList", LoggingLevel.COMPLETE);
                if (showPopUpTimer != null)
                {
                    // Stopped before showing, so the timer acts as a one-shot delay.
                    showPopUpTimer.Stop();
                    ContactCardShowPopUp();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("showPopUpTimer_Tick Ex_----" + ex.Message);
            }
        }

        private void ContactCardShowPopUp()
        {
            try
            {
                // SenderUserId must parse as an Int32. Ids of 0 or less show no card, and a
                // non-numeric id throws and is logged without a card.
                if (Convert.ToInt32(NotificationFeedControl.SenderUserId) > 0)
                {
                    // No card for the signed-in user's own notifications.
                    if (NotificationFeedControl.SenderUserId == MainFrameControl.CurrentSite.UserPrimaryID)
                    {
                        return;
                    }
                    if (showPopUpTimer != null && showPopUpTimer.IsEnabled)
                    {
                        showPopUpTimer.Stop();
                    }
                    if (hidePopUpTimer != null && hidePopUpTimer.IsEnabled)
                    {
                        hidePopUpTimer.Stop();
                    }

                    // The card is closed and reopened, so its contents and PlacementTarget are
                    // rebuilt for the new avatar.
                    if (PopupContactCard != null && PopupContactCard.IsOpen)
                    {
                        PopupContactCard.IsOpen = false;
                    }

                    SetPopUpcontrolProperties();

                    PopupContactCard.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ContactCardShowPopUp " + ex.Message + " :: " + ex.StackTrace);
            }
        }
        private void SetPopUpcontrolProperties()
        {
            try
            {
                // The level badge is hidden first and shown again only if level data is found, so
                // a previous sender's badge never remains.
                imgCurrentBadge.Visibility = Visibility.Collapsed;
                imgCurrentBadge.IsEnabled = false;

                // The card opens to the left of the row's avatar, shifted 40 units up and 40 to
                // the right.
                PopupContactCard.PlacementTarget = NotificationFeedControl.UserImage;
                PopupContactCard.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                PopupContactCard.VerticalOffset = -40;
                PopupContactCard.HorizontalOffset = 40;

                // The card copies whatever the row shows: the loaded photo, or the placeholder
                // initials and background colour.
                if (NotificationFeedControl.gridProfileImage.Visibility == Visibility.Visible)
                {
                    gridProfileImage.Visibility = Visibility.Visible;
                    gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                    popupimgUser.Source = NotificationFeedControl.UserImage.Source;
                }
                else
                {
                    gridProfileImage.Visibility = Visibility.Collapsed;
                    gridProfilePlaceHolder.Visibility = Visibility.Visible;
                    profilePlaceHolderName.Text = NotificationFeedControl.profilePlaceHolderName.Text;
                    gridProfilePlaceHolder.Background = NotificationFeedControl.TabProfilePlaceHolderGrid.Background;
                }

                popuptxtUser.Text = NotificationFeedControl.UserName;

                // Presence text comes from locally known contact data. The same text is used
                // whether or not it is empty.
                var presenceStatus = ContactCardHelper.GetPresenceStatus(NotificationFeedControl.SenderUserId, MainFrameControl);
                if (presenceStatus.Length > 0)
                {
                    popuptxtStatus.Text = presenceStatus;
                    popuptxtStatus.ToolTip = presenceStatus;
                }
                else
                {
                    popuptxtStatus.Text = presenceStatus;
                    popuptxtStatus.ToolTip = presenceStatus;
                }

                // Users of type "G" get no follow controls. Every other user sees either
                // "following" text or the follow button, depending on the local follow state.
                if (MainFrameControl.CurrentSite.userType != "G")
                {
                    bool isFollowed = ContactCardHelper.GetFollow(NotificationFeedControl.SenderUserId, MainFrameControl);
                    if (isFollowed)
                    {
                        popuptxtFollow.Visibility = Visibility.Visible;
                        popupbtnFollow.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        popuptxtFollow.Visibility = Visibility.Collapsed;
                        popupbtnFollow.Visibility = Visibility.Visible;
                    }
                    gridViewProfile.Cursor = Cursors.Hand;

                    Set_Im_PrivateMessageProperties();

                    privateMessage.IsEnabled = true;
                }
                else
                {
                    popuptxtFollow.Visibility = Visibility.Collapsed;
                    popupbtnFollow.Visibility = Visibility.Collapsed;
                    Set_Im_PrivateMessageProperties();
                    privateMessage.IsEnabled = true;
                }

                // The follow button is hidden for the signed-in user's own id.
                if (MainFrameControl.CurrentSite.UserPrimaryID == NotificationFeedControl.SenderUserId)
                {
                    popupbtnFollow.Visibility = Visibility.Hidden;
                }

                // A known custom status means the contact is available locally, so the status icon
                // and level badge are filled from local data.
                string strCustomStatus = ContactCardHelper.GetCustomStatus(NotificationFeedControl.SenderUserId, MainFrameControl);
                if (!string.IsNullOrEmpty(strCustomStatus))
                {
                    imgStatus.Source = Helper.GetBitmapImage(strCustomStatus);

                    DataRow dr = ContactCardHelper.GetLevelAndBadge(NotificationFeedControl.SenderUserId, MainFrameControl);

                    if (dr != null)
                    {
                        // Here the badge tooltip is the raw current_level value. The server path
                        // in OnGetProfileInfo adds a "Level " prefix.
                        imgCurrentBadge.ToolTip = dr["current_level"];
                        imgCurrentBadge.Source = new BadgeUriToImageConverter().GetBitmapImage(dr["current_level_img"].ToString());
                        imgCurrentBadge.Tag = NotificationFeedControl.SenderUserId;
                        imgCurrentBadge.Visibility = System.Windows.Visibility.Visible;
                        imgCurrentBadge.IsEnabled = true;
                    }
                }
                else
                {
                    // With no local status, the card starts in the offline state with the follow
                    // button hidden until the profile reply fills it in.
                    popupbtnFollow.Visibility = Visibility.Collapsed;
                    imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_offline.png");
                    getInfoThread = new System.Threading.Thread(() =>
                    {
                        try
                        {
                            // request is set before taking the lock, so a later hover overwrites
                            // it and OnGetProfileInfo discards replies for earlier senders.
                            request = NotificationFeedControl.SenderUserId;
                            lock (lockTheard)
                            {
                                try
                                {
                                    GetInfoRequest();
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("SetPopUpcontrolProperties Lock" + ex.Message + " :: " + ex.StackTrace);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("SetPopUpcontrolProperties inside thread Ex_:: " + ex.Message + " :: " + ex.StackTrace);
                        }
                    });
                    // The profile request runs on a background thread, so opening the card does
                    // not wait for the network.
                    getInfoThread.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetPopUpcontrolProperties Ex_::" + ex.Message + " :: " + ex.StackTrace);
            }
        }

        private void Set_Im_PrivateMessageProperties()
        {
            try
            {
                // The Private Message row and its separator are shown only when the message module
                // is enabled.
                if (SeldaTra.DocUserConfig.document.Message_Module_Enable == true)
                {
                    gridPrivateMessage.Visibility = Visibility.Visible;
                    seprator2.Visibility = Visibility.Visible;
                    gridPrivateMessage.Cursor = Cursors.Hand;
                }
                else
                {
                    gridPrivateMessage.Visibility = Visibility.Collapsed;
                    seprator2.Visibility = Visibility.Collapsed;
                }

                // The Send IM row and its separator follow the chat module flag in the same way.
                if (SeldaTra.DocUserConfig.document.Chat_Module_Enable == true)
                {
                    gridSendIM.Visibility = Visibility.Visible;
                    seprator1.Visibility = Visibility.Visible;
                }
                else
                {
                    gridSendIM.Visibility = Visibility.Collapsed;
                    seprator1.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Set_Im_PrivateMessageProperties Ex_::" + ex.Message + " :: " + ex.StackTrace);
            }
        }

        private void GetInfoRequest()
        {
            try
            {
                // A new connector is used for each profile lookup, and OnGetProfileInfo detaches
                // from it when the reply arrives.
                FenroDorJsonConnector GetUserInfoJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                GetUserInfoJsonConnector.GetProfileInfoResponseEvent += new FenroDorJsonConnector.NotifyGetProfileInfoResponseEvent(OnGetProfileInfo);
                // Reads NotificationFeedControl at the moment of sending, which may already be a
                // newer hover than the one that started the thread.
                GetUserInfoJsonConnector.GetUserInfo(NotificationFeedControl.SenderUserId, true);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl GetInfoRequest " + ex.Message + " :: " + ex.StackTrace);
            }
        }

        public void OnGetProfileInfo(Object sender)
        {
            // All card updates are posted at Background priority, because the connector raises
            // this event off the UI thread.
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    SoldaFen lobjRequest = (SoldaFen)sender;
                    lobjRequest.mobjConnector.GetProfileInfoResponseEvent -= OnGetProfileInfo;
                    var strResponse = lobjRequest.requestData.strResponse;

                    #region error
                    // An "error" table is checked first. If the domain is suspended or the user
                    // deactivated, logout runs asynchronously through a delegate, the error
                    // message is shown, and nothing else is done.
                    if (strResponse != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(strResponse).Tables["error"] != null)
                    {
                        DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(strResponse);
                        bool ResultFlag = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (ResultFlag)
                        {
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                UpdateNotificationUIDelegate dlg = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                dlg.BeginInvoke(null, null);
                                MainFrameControl.getErrorMessageString(tempDataSet);
                            }));
                            return;
                        }
                    }
                    #endregion

                    // A reply for a sender other than the current request is ignored, but it still
                    // reaches the cleanup at the end.
                    if (request == NotificationFeedControl.SenderUserId)
                    {
                        try
                        {
                            DataSet ds = lobjRequest.mobjConnector.GetDataSetFromJSON(strResponse);
                            // On success the first row of the "user" table supplies the custom
                            // status and presence string. Non-guest users see the custom status
                            // when it has text, otherwise the presence string.
                            if (ds.Tables.Contains("ms_response"))
                            {
                                DataTable userDt = ds.Tables["user"];
                                string CustomStatus = userDt.Rows[0]["custom_status"].ToString();
                                string PresenceString = userDt.Rows[0]["presence_string"].ToString();

                                if (MainFrameControl.CurrentSite.userType != "G")
                                {
                                    popupbtnFollow.Visibility = Visibility.Visible;

                                    if (CustomStatus != null && CustomStatus.Length > 0)
                                    {
                                        popuptxtStatus.Text = CustomStatus;
                                        popuptxtStatus.ToolTip = CustomStatus;
                                    }
                                    else
                                    {
                                        popuptxtStatus.Text = PresenceString;
                                        popuptxtStatus.ToolTip = PresenceString;
                                    }


                                }
                                // The status icon follows an exact, case-sensitive match of the
                                // presence string. Any other value keeps the offline icon set
                                // earlier.
                                switch (PresenceString)
                                {
                                    case "Online":
                                        imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_online.png");
                                        break;

                                    case "Online On Mobile":
                                        imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_mobile.png");
                                        break;

                                    case "Offline":
                                        imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_offline.png");
                                        break;

                                    case "Busy":
                                        imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_busy.png");
                                        break;
                                    case "Idle":
                                        imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_idle.png");
                                        break;

                                }

                                // The level badge is filled from the first row of "level_badges"
                                // only when that table is present.
                                DataTable levelbadgeDt = ds.Tables["level_badges"];
                                if (levelbadgeDt != null)
                                {
                                    imgCurrentBadge.ToolTip = "Level " + levelbadgeDt.Rows[0]["current_level"];
                                    imgCurrentBadge.Source = new BadgeUriToImageConverter().GetBitmapImage(levelbadgeDt.Rows[0]["current_level_img"].ToString());
                                    imgCurrentBadge.Tag = NotificationFeedControl.SenderUserId;
                                    imgCurrentBadge.Visibility = System.Windows.Visibility.Visible;
                                    imgCurrentBadge.IsEnabled = true;
                                }
                            }
                            else if (ds.Tables.Contains("ms_errors"))
                            {
                                DataTable errorDt = ds.Tables["error"];
                                string error = errorDt.Rows[0]["message"].ToString();

                                
                                popuptxtStatus.Text = "This is not a valid user";
                                popupbtnFollow.Visibility = Visibility.Collapsed;
                                gridSendIM.Visibility = Visibility.Collapsed;
                                gridPrivateMessage.Visibility = Visibility.Collapsed;
                                gridViewProfile.Visibility = Visibility.Collapsed;
                            }
                            // Run after either outcome, so the follow button is hidden again for
                            // the signed-in user's own id.
                            if (MainFrameControl.CurrentSite.UserPrimaryID == NotificationFeedControl.SenderUserId)
                            {
                                popupbtnFollow.Visibility = Visibility.Hidden;
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile(" UC_NotificationFeedControl GetInfoRequest1 " + ex.Message + " :: " + ex.StackTrace);
                        }
                    }

                    // The request object is released after handling, including replies ignored as
                    // stale, but not after the early return for a suspended domain.
                    lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_NotificationFeedList.cs  OnGetProfileInfo Ex_" + ex.Message);
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        public void ContactCardClosePopUp()
        {
            try
            {
                if (hidePopUpTimer != null)
                {
                    hidePopUpTimer.Stop();
                }
                // While the pointer is inside the card, the hide timer's close is skipped and the
                // card stays open. Leaving the card starts the timer again.
                if (!inPopup)
                {
                    if (PopupContactCard != null && PopupContactCard.IsOpen)
                    {
                        PopupContactCard.IsOpen = false;
                    }
                }

                // The follow progress bar is hidden whether or not the card closes.
                ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl ContactCardClosePopUp " + ex.Message + " :: " + ex.StackTrace);
            }
        }

        #endregion

        #region Notification Event Handlers
        private void notificationControl_CustomNotificationClicked(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("notificationControlClicked 3 -", LoggingLevel.COMPLETE);
            // A sender that is not a UcNotificationFeedControl gives null, which ShowPopUp then
            // reaches through the static Feedcontrolenter.
            notificationControlClicked(sender as UcNotificationFeedControl);
        }

        public void notificationControlClicked(UcNotificationFeedControl sender)
        {
            // The clicked control is stored statically and selected in the list before its link
            // opens.
            Feedcontrolenter = sender;
            notificationListView.SelectedItem = Feedcontrolenter;
            ShowPopUp();
        }

        public void ShowPopUp()
        {
            try
            {
                // Rows without a feed id open nothing.
                if (!string.IsNullOrEmpty(Feedcontrolenter.FeedId))
                {
                    // Builds the site URL + "/mlink/feed/" + the Base64 of the UTF-8 feed id, then
                    // query values for session, user and key. For example feed id "42" encodes to
                    // "NDI=".
                    Feedcontrolenter.FlyOutUrl = string.Format("{0}/mlink/feed/{1}?request_token={2}&user_id={3}&api_key={4}", MainFrameControl.CurrentSite.URL, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Feedcontrolenter.FeedId)), SeldaTra.Constants.SESSION_ID, MainFrameControl.CurrentSite.UserPrimaryID, "YOUR_API_KEY");
                    if (!Feedcontrolenter.FlyOutUrl.StartsWith("http"))
                    {
                        Feedcontrolenter.FlyOutUrl = "https://" + Feedcontrolenter.FlyOutUrl;
                    }
                    ShowBrowser(Feedcontrolenter.FlyOutUrl);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowPopUp -" + ex.Message);
            }
        }

        public void ShowBrowser(string URL)
        {
            try
            {
                Uri browserUri;
                // Only absolute http or https URLs are opened. Anything else is ignored without
                // logging.
                if (Uri.TryCreate(URL, UriKind.Absolute, out browserUri) && (browserUri.Scheme == Uri.UriSchemeHttp || browserUri.Scheme == Uri.UriSchemeHttps))
                {
                    // Process.Start with a URL hands it to the system's default handler, normally
                    // the browser.
                    Process.Start(browserUri.AbsoluteUri);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowBrowser -" + ex.Message);
            }
        }
        #endregion

        public bool ISFeedPResentInCollection(string feedID)
        {
            try
            {
                // Empty ids are never treated as present, so rows without a feed id are never
                // skipped as duplicates.
                if (string.IsNullOrEmpty(feedID))
                {
                    return false;
                }
                // Linear scan of the whole collection, done once for each incoming row.
                var v = NotificationControlCollection.Where(feeds => feeds.FeedId == feedID);
                if (v != null)
                {
                    var l = v.ToList();
                    if (l != null && l.Count > 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl RemoveFeedIfPResent " + ex.Message + " :: " + ex.StackTrace);
            }
            return false;
        }

        #region Data
        private void ShowError()
        {
            try
            {
                // Posted to the dispatcher, so the response handler can call it from the
                // connector's thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    GridError.Visibility = Visibility.Visible;
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages() ShowError");
            }
        }

        private void HideError()
        {
            try
            {
                // Also posted, so a hide called on the UI thread takes effect after the current
                // handler returns.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    GridError.Visibility = Visibility.Collapsed;
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages() ShowError");
            }
        }

        public void stopFetchAnimation()
        {
            try
            {
                // Touches controls directly, so it must run on the UI thread, as it does from
                // GetDateFromNotificationTable.
                gridFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                showAnimationTimer.Stop();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("stopFetchAnimation Main Ex_::" + ex.Message);
            }
        }

        private void BlockUI()
        {
            try
            {
                // Under the unread filter with unread items already loaded, the list is bound to a
                // deferred filter over the current collection and no overlay is shown. The refresh
                // reply then binds the list to a new collection.
                if (DocUserConfig.document.NotificationMessage_Filter == "1")
                {
                    IEnumerable<UcNotificationFeedControl> unreadFeeds = NotificationControlCollection.Where(feeds => feeds.IsUnReadFeed);
                    if (unreadFeeds != null && unreadFeeds.Count() > 0)
                    {
                        notificationListView.ItemsSource = unreadFeeds;
                        return;
                    }
                }
                // Otherwise the full loading overlay is shown and the dot animation starts.
                gridFetchWaitingAnimation.Visibility = Visibility.Visible;
                showAnimationTimer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages BlockUI Ex_" + ex.Message);
            }
        }

        private void UnblockUI()
        {
            try
            {
                // Posted to the dispatcher, so it works from any thread. The flag is cleared again
                // when the posted action runs, after any earlier clear.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    fetchingIsInProgress = false;
                    gridFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                    lblFetching.Visibility = Visibility.Collapsed;
                    showAnimationTimer.Stop();
                }));
            }
            catch (Exception ex)
            {
                // If posting fails, the flag is still cleared so another fetch can start.
                fetchingIsInProgress = false;
                Helper.WriteToLogFile("UC_NotificationMessages BlockUI Ex_" + ex.Message);
            }
        }
        #endregion

        #region Delegates Private Functions
        /// <summary>
        /// Used with BeginInvoke to run MainFrame's footer logout on a thread-pool thread after a
        /// suspended-domain reply.
        /// </summary>
        private delegate void UpdateNotificationUIDelegate();
        private delegate void UpdateNotificationUIDelegateWithArg(bool flag);
        #endregion

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // The card closes before the profile opens.
            PopupContactCard.IsOpen = false;
            // Only an Image sender is handled. Its Tag holds a sender id, as set on
            // imgCurrentBadge in SetPopUpcontrolProperties and OnGetProfileInfo.
            Image contact = sender as Image;
            if (contact != null)
            {
                if (MainFrameControl.CurrentSite != null)
                {
                    // One profile window is shared through MainFrame. It is created once, and
                    // profile_Closed clears the reference when it closes.
                    if (MainFrameControl.OtherUserProfileWindow == null)
                    {
                        MainFrameControl.OtherUserProfileWindow = new ProfileWindow(MainFrameControl);
                        MainFrameControl.OtherUserProfileWindow.Closed += new EventHandler(profile_Closed);
                    }
                    MainFrameControl.OtherUserProfileWindow.ShowProfile(false, contact.Tag.ToString(), false, false, "");
                }
            }
        }

        private void profile_Closed(object sender, EventArgs e)
        {
            if (MainFrameControl.OtherUserProfileWindow != null)
            {
                // Removing a new EventHandler instance works because delegates compare equal when
                // their target and method match.
                MainFrameControl.OtherUserProfileWindow.Closed -= new EventHandler(profile_Closed);
            }
            MainFrameControl.OtherUserProfileWindow = null;
        }

        private void imgCancelSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Cancelling is left to the footer, which owns the search state.
            MainFrameControl.footerUserControl.CancelSearch();
        }

        private void imgMarkAllAsRead_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void MnuMarkEverything_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void mnuallasread_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void imgRefresh_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            // A non-silent refresh of page 1. It is ignored if a fetch is still flagged as
            // running.
            RefreshList(false);
        }

        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // Assumes the sender is a Grid whose first child is a TextBlock. Any other layout
            // makes the cast throw.
            TextBlock tb = (TextBlock)(((Grid)sender)).Children[0];
            if(tb != null)
            {
                tb.TextDecorations = TextDecorations.Underline;
            }
            if(tb.Name != "privateMessage")
            {
                tb.TextDecorations = TextDecorations.Underline;
            }
        }
        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            // Removes the underline added on enter.
            TextBlock tb = (TextBlock)(((Grid)sender)).Children[0];
            if(tb != null)
            {
                tb.TextDecorations = null;
            }
        }
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
           // Uses the same first-child TextBlock layout as the hover handlers.
           TextBlock tb = (TextBlock)(((Grid)sender)).Children[0];
            if(tb != null)
            {
                string text = tb.Text;
                PopupContactCard.IsOpen = false;
                // The action is picked by the upper-cased visible text, so changing the XAML
                // labels "Send IM", "Private Message" or "View Profile" changes which action runs.
                switch (text.ToUpper())
                {
                    case "SEND IM":
                        SendIM_Click();
                        break;
                    case "PRIVATE MESSAGE":
                        // Private messages also need the site to have messages enabled. Otherwise
                        // the click only closes the card.
                        if (MainFrameControl.CurrentSite.domain_enable_messages)
                        {
                            PrivateMessage(NotificationFeedControl.SenderUserId, NotificationFeedControl.UserName, NotificationFeedControl.SenderUserProfileImageUrl);
                        }
                        break;
                    case "VIEW PROFILE":
                        VisitProfile_Click();
                        break;
                }
            }
        }
        private void PrivateMessage(string id , string name ,string image)
        {
            // Each click opens a new compose window. The field keeps only the latest one, and its
            // Closed handler clears the field.
            composewindow = new DorteVan.WPFWindow.ComposeWindow(MainFrameControl, "PRIVATEMESSAGE", id, name , image,"False");
            composewindow.Closed += new EventHandler(composewindow_Closed);
            composewindow.Show();
        }
        private void composewindow_Closed(object sender, EventArgs e)
        {
            composewindow = null;
        }

        private void SendIM_Click()
        {
            // The chat screen opens with a conversation built only from the hovered sender's id
            // and name.
            ConversationData tempConverSation = GetConVersation(NotificationFeedControl.SenderUserId, NotificationFeedControl.UserName);
            if (tempConverSation != null)
            {
                MainFrameControl.DisplayChatScreen(tempConverSation);
            }
        }

        private DorteVan.Data.ConversationData GetConVersation(string strSenderUserID, string pstrUserName)
        {
            try
            {
                
                // A new conversation object of type "chat" for the sender. Nothing is looked up.
                DorteVan.Data.ConversationData cData = new DorteVan.Data.ConversationData(string.Empty) {userID = strSenderUserID , type = "chat" , userName = pstrUserName};
               return cData;
                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetConVersation ex_ " + ex.Message);
            }
            return null;
        }

        public void OnFollowClicked(Object sender)
        {
            string result = string.Empty;
            bool ResultFlag;

            // Raised by the follow connector off the UI thread; the response text itself says
            // whether the follow worked.
            SoldaFen lobjRequest = (SoldaFen)sender;
            result = lobjRequest.requestData.strResponse; ;
            lobjRequest.mobjConnector.FollowNotificationScreenResponseEvent -= OnFollowClicked;
            // With an error table and a suspended or deactivated account, logout runs
            // asynchronously and nothing else happens. With an error table and any other account
            // state, nothing further happens.
            if (result != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(result).Tables["error"] != null)
            {
                DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(result);
                ResultFlag = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                if (ResultFlag)
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        UpdateNotificationUIDelegate dlg = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                        dlg.BeginInvoke(null, null);
                        MainFrameControl.getErrorMessageString(tempDataSet);
                    }));
                    return;
                }
            }
            else
            {
                // The reply is compared without regard to case. On a match the card shows the
                // "following" text; any other reply shows the follow button again.
                if (result.ToUpper() == "Successfully Followed!".ToUpper())
                {
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        // Both branches leave search mode, show "You are now following" with the
                        // followed name, start the message hide timer, refresh the colleague list
                        // and close the card.
                        MainFrameControl.footerUserControl.imgCancelSearch_MouseLeftButtonDown(null, null);
                        MainFrameControl.isInSearchMode = false;
                        MainFrameControl.txtMessage.Text = "You are now following " + lobjRequest.requestData.strFollowName;
                        MainFrameControl.gridMessage.Margin = new Thickness(0, 0, 0, 0);
                        MainFrameControl.gridMessage.Visibility = Visibility.Visible;
                        MainFrameControl.MessageGridHideTimer.Start();
                        Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---10");
                        MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                        ProgressBar.Visibility = Visibility.Collapsed;
                        popuptxtFollow.Visibility = Visibility.Visible;
                        PopupContactCard.IsOpen = false;
                        lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        MainFrameControl.footerUserControl.imgCancelSearch_MouseLeftButtonDown(null, null);
                        MainFrameControl.isInSearchMode = false;
                        MainFrameControl.txtMessage.Text = "You are now following " + lobjRequest.requestData.strFollowName;
                        MainFrameControl.gridMessage.Visibility = Visibility.Visible;
                        MainFrameControl.MessageGridHideTimer.Start();
                        Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---11");
                        MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                        ProgressBar.Visibility = Visibility.Collapsed;
                        popupbtnFollow.Visibility = Visibility.Visible;
                        PopupContactCard.IsOpen = false;
                        lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                    }));
                }
            }
        }

        private void Follow_Click()
        {
            bool isFollowed;
            System.Threading.Thread buttonfollowThread;
            try
            {
                // Users of type "G" cannot follow, so the click does nothing for them.
                if (MainFrameControl.CurrentSite.userType != "G")
                {
                    lock (_lock)
                    {
                        try
                        {
                            // Checks the local follow state first, so a contact already followed
                            // sends no request.
                            isFollowed = ContactCardHelper.GetFollow(NotificationFeedControl.SenderUserId, MainFrameControl);
                            if (!isFollowed)
                            {
                                // The progress bar replaces the follow button until
                                // OnFollowClicked runs.
                                ProgressBar.Visibility = Visibility.Visible;
                                popupbtnFollow.Visibility = Visibility.Collapsed;
                                // The request runs on a background thread. It reads
                                // NotificationFeedControl when the thread runs, which is normally
                                // still the sender shown on the card.
                                buttonfollowThread = new System.Threading.Thread(() =>
                                {
                                    string strFollowName = NotificationFeedControl.UserName;
                                    FenroDorJsonConnector FollowJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                                    FollowJsonConnector.FollowNotificationScreenResponseEvent += new FenroDorJsonConnector.NotifyFollowNotificationScreenResponseEvent(OnFollowClicked);
                                    FollowJsonConnector.setFollowUnFollowFlag(NotificationFeedControl.SenderUserId,
                                                                                   true, strFollowName,"NotificationScreen");
                                });
                                buttonfollowThread.Start();
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("Follow_Click ex=Lock" + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl Follow_Click " + ex.Message + " :: " + ex.StackTrace);
            }
        }

        private void VisitProfile_Click()
        {
            // The card closes before the profile window opens.
            PopupContactCard.IsOpen = false;
            GetProfile(NotificationFeedControl.SenderUserId, NotificationFeedControl.UserName);
        }

        private void GetProfile(string strSenderUserID, string pstruserName)
        {
            // On first creation the window is owned by MainFrame's chat screen. An existing window
            // keeps its current owner.
            if (MainFrameControl.OtherUserProfileWindow == null)
            {
                MainFrameControl.OtherUserProfileWindow = new ProfileWindow(MainFrameControl);
                MainFrameControl.OtherUserProfileWindow.Closed += new EventHandler(profile_Closed);
                MainFrameControl.OtherUserProfileWindow.Owner = MainFrameControl.tabchatscreen;
            }
            MainFrameControl.OtherUserProfileWindow.ShowProfile(false, strSenderUserID, false, false, pstruserName);
        }

        private void popupbtnFollow_Click(object sender, RoutedEventArgs e)
        {
            // The button only forwards to Follow_Click, which handles the guest and
            // already-followed cases.
            Follow_Click();
        }

        private void popupbtnFollow_MouseEnter(object sender, MouseEventArgs e)
        {
            // Black text while hovered and white otherwise.
            popupbtnFollow.Foreground = Brushes.Black;
        }

        private void popupbtnFollow_MouseLeave(object sender, MouseEventArgs e)
        {
            popupbtnFollow.Foreground = Brushes.White;
        }

        private void PopupContactCard_LayoutUpdated(object sender, EventArgs e)
        {
            if (sender != null)
            {
                System.Windows.Controls.Primitives.Popup ppup = sender as System.Windows.Controls.Primitives.Popup;
                Size s = ppup.RenderSize;
            }
        }

        private void PopupContactCard_MouseEnter(object sender, MouseEventArgs e)
        {
            // We are inside
            inPopup = true;
        }

        private void PopupContactCard_MouseLeave(object sender, MouseEventArgs e)
        {
            // We left
            inPopup = false;
            // Leaving the card starts the same 500 ms close as leaving an avatar. Re-entering
            // before it fires sets inPopup and keeps the card open.
            StartHideTimer();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainFrameControl.footerUserControl != null)
                {
                    // Removing before adding keeps exactly one logout subscription, even if Loaded
                    // fires more than once.
                    MainFrameControl.footerUserControl._logout -= footerUserControl_logout;
                    MainFrameControl.footerUserControl._logout += footerUserControl_logout;
                }
                // The filter menu's checks and caption are set from the stored filter each time
                // the control loads.
                InitMenu();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages UserControl_Loaded ex_ " + ex.Message);
            }
        }

        private void InitMenu()
        {
            try
            {
                // Only "1" selects the unread filter. Null or any other value shows All.
                if (SeldaTra.DocUserConfig.document.NotificationMessage_Filter != null && (SeldaTra.DocUserConfig.document.NotificationMessage_Filter.Equals("1")))
                {
                    CheckedUnread();
                }
                else
                    CheckedAll();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationMessages InitMenu ex_ " + ex.Message);
            }
        }

        private void CheckedUnread()
        {
            mnuAllFeeds.IsChecked = false;
            mnuUnread.IsChecked = true;
            // The caption copies the menu item's header text.
            mnuSelected.Text = mnuUnread.Header.ToString();
        }

        private void CheckedAll()
        {

            // Dispatcher.Invoke runs at once when called on the UI thread and waits for the UI
            // thread when called from elsewhere.
            this.Dispatcher.Invoke(new Action(() =>
            {
                mnuAllFeeds.IsChecked = true;
                mnuUnread.IsChecked = false;
                mnuSelected.Text = mnuAllFeeds.Header.ToString();
            }));
        }

        /// <summary>
        /// Unchecks both items and leaves the caption unchanged.
        /// </summary>
        private void CheckedPined()
        {
            mnuAllFeeds.IsChecked = false;
            mnuUnread.IsChecked = false;
        }

        void footerUserControl_logout()
        {
            try
            {
                // A default DateTime and null sender reset these fields at logout.
                LastSpecialFeedRequest = new DateTime();
                SpecialFeddsender = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("-----calling footerUserControl_logout() ");
            }
        }

        public void Dispose()
        {
            // Timer handlers are detached, so a tick after disposal does nothing. Only the latest
            // hide timer is reached through the field.
            if (hidePopUpTimer != null)
            {
                hidePopUpTimer.Tick -= Stop_Tick;
            }
            if (showPopUpTimer != null)
            {
                showPopUpTimer.Tick -= showPopUpTimer_Tick;
                showPopUpTimer = null;
            }

            // Detaches from the shared profile window and compose window so they no longer call
            // back into this control.
            if (MainFrameControl.OtherUserProfileWindow != null)
            {
                MainFrameControl.OtherUserProfileWindow.Closed -= new EventHandler(profile_Closed);
            }

            if (composewindow != null)
            {
                composewindow.Closed -= new EventHandler(composewindow_Closed);
            }
            // Whatever the list is bound to (the full list or search results) is cleared on the
            // dispatcher later, after the main collection is cleared synchronously below.
            ObservableCollection< UcNotificationFeedControl> notificationListSourceItems = this.notificationListView.ItemsSource as ObservableCollection<UcNotificationFeedControl>;
            if (notificationListSourceItems != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ClearList(notificationListSourceItems);
                    notificationListSourceItems = null;
                }));
            }

            ClearList(this.NotificationControlCollection);

            // The storyboard is static, so this clears it for every instance.
            if (ItemLoadAnimation != null)
            {
                ItemLoadAnimation = null;
            }

            if (showAnimationTimer != null)
            {
                // The timer is disabled before the reference is dropped, so no tick arrives after
                // disposal.
                showAnimationTimer.IsEnabled = false;
                showAnimationTimer = null;
            }
        }

        private void ClearList(ObservableCollection<UcNotificationFeedControl> notificationListSourceItems)
        {
            if (notificationListSourceItems != null)
            {
                // Each control loses the click and hover handlers attached in
                // GetDateFromNotificationTable and AddRuntimeNotification before it is disposed.
                foreach (var item in notificationListSourceItems)
                {
                    item.CustomNotificationClicked -= notificationControl_CustomNotificationClicked;
                    if (item.UserImage != null)
                    {
                        item.UserImage.MouseEnter -= new MouseEventHandler(UserImageMouseEnter);
                        item.UserImage.MouseLeave -= new MouseEventHandler(UserImageMouseLeave);

                        UcNotificationFeedControl tempItem = item;
                        // The image reference is cleared through Dispatcher.Invoke, which runs at
                        // once on the UI thread and waits when called from another thread.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            tempItem.UserImage = null;
                        }));
                    }
                    if (item.TabProfilePlaceHolderGrid != null)
                    {
                        item.TabProfilePlaceHolderGrid.MouseEnter -= new MouseEventHandler(UserImageMouseEnter);
                        item.TabProfilePlaceHolderGrid.MouseLeave -= new MouseEventHandler(UserImageMouseLeave);
                    }
                    item.Dispose();
                }
                if (notificationListSourceItems.Count > 0)
                {
                    // The collection is emptied on the UI thread, which also refreshes any list
                    // bound to it.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        notificationListSourceItems.Clear();
                        notificationListSourceItems = new ObservableCollection<UcNotificationFeedControl>();
                    }));
                }
            }
        }

        #region Search UI
        private void MnuAllMessage_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu shows All in every case. A refresh starts only when the stored filter
                // was "1".
                CheckedAll();

                if (SeldaTra.DocUserConfig.document.NotificationMessage_Filter != null && (SeldaTra.DocUserConfig.document.NotificationMessage_Filter.Equals("1")))
                {
                    // The filter lives in the shared DocUserConfig document, and GetData reads it
                    // for every request.
                    SeldaTra.DocUserConfig.document.NotificationMessage_Filter = "0";
                    RefreshList(false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages MnuAllMessage_OnClick == 5----");
            }
        }

        private void MnuShowUnreadMessages_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {

                // The unread view is allowed only while the header's unread badge is visible.
                // Otherwise the notice grid shows for four seconds and the Unread item is
                // unchecked again.
                if (MainFrameControl.headertabUserControl.UnreadCountBorder_Messages.Visibility == Visibility.Visible)
                {
                    CheckedUnread();

                    // Switching from "0" to "1" starts a non-silent refresh. If the filter is
                    // already "1", only the menu checks change.
                    if (SeldaTra.DocUserConfig.document.NotificationMessage_Filter != null && (SeldaTra.DocUserConfig.document.NotificationMessage_Filter.Equals("0")))
                    {
                        SeldaTra.DocUserConfig.document.NotificationMessage_Filter = "1";
                        RefreshList(false);
                    }
                }
                else
                {
                    gridUpgradeMessage.Visibility = Visibility.Visible;
                    mnuUnread.IsChecked = false;
                    StartTimer();
                    return;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages MnuAllMessage_OnClick == 5----");
            }
        }

        private void StartTimer()
        {
            try
            {
                // A background thread sleeps four seconds, then hides the notice grid through
                // MainFrameControl.NotificationControl on the dispatcher.
                Thread workerThread = new Thread(() => 
                { 
                    System.Threading.Thread.Sleep(4000);
                    this.Dispatcher.BeginInvoke(new System.Action(()=>
                    {
                        try
                        {
                            MainFrameControl.NotificationControl.gridUpgradeMessage.Visibility = Visibility.Collapsed;
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UC_Inbox.cs  StartTimer Ex_" + ex.Message);
                        }
                    }));
                });
                
                workerThread.SetApartmentState(ApartmentState.STA);
                workerThread.Start();
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox StartTimer = " + ex.Message);
            }
        }

        private void MnuShowPinedMessages_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {

                // Unchecks both menu items, then switches a "0" filter to "1" and refreshes, the
                // same as the unread filter.
                CheckedPined();
                if (SeldaTra.DocUserConfig.document.NotificationMessage_Filter != null && (SeldaTra.DocUserConfig.document.NotificationMessage_Filter.Equals("0")))
                {
                    SeldaTra.DocUserConfig.document.NotificationMessage_Filter = "1";
                    RefreshList(false);
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages MnuAllMessage_OnClick == 5----");
            }
        }

        #endregion

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Closing the notice icon hides the notice grid at once, before StartTimer's four
                // seconds.
                gridUpgradeMessage.Visibility = Visibility.Collapsed;
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("Image_MouseLeftButtonUp ex_ " + ex.Message);
            }
        }

        #region Search

        internal void Search(string searchText)
        {
            try
            {
                // The results collection is created once and then reused, so an existing binding
                // to it keeps working.
                if(SearchNotificationControlCollection == null)
                {
                    SearchNotificationControlCollection = new ObservableCollection<UcNotificationFeedControl>();
                }
                else
                {
                    SearchNotificationControlCollection.Clear();
                }
                // Case-insensitive substring match against each control's Content in the full
                // collection. An empty search text matches every item.
                List<UcNotificationFeedControl> notificationControls = NotificationControlCollection.Where(e => e.Content.ToLower().Contains(searchText.ToLower())).ToList();
                // The list is unbound before the results are filled, then bound to the results
                // collection in FillNotificationList.
                notificationListView.ItemsSource = null;
                FillNotificationList(notificationControls, SearchNotificationControlCollection);
                // The NoData label shows only when nothing matched. ClearSearchUI hides it again.
                if(SearchNotificationControlCollection.Count == 0)
                {
                    this.NoData.Visibility = Visibility.Visible;
                }
                else
                {
                    this.NoData.Visibility = Visibility.Collapsed;
                }
            }
            catch(Exception Ex)
            {
                Helper.WriteToLogFile("Search ex_ " + Ex.Message);
            }
        }

        private void FillNotificationList(List<UcNotificationFeedControl> notifications, ObservableCollection<UcNotificationFeedControl> searchNotificationControlCollection)
        {
            foreach (UcNotificationFeedControl notificationControl in notifications)
            {
                // Adds the same control instances, not copies, so read-state changes appear in
                // both lists.
                searchNotificationControlCollection.Add(notificationControl);
            }
            notificationListView.ItemsSource = searchNotificationControlCollection;
        }
        #endregion

        internal void SetItemSource()
        {
            // Clears the search results and binds the list to the full collection again, then
            // shows the notification header.
            if (this.SearchNotificationControlCollection != null)
            {
                this.SearchNotificationControlCollection.Clear();
            }
            notificationListView.ItemsSource = this.NotificationControlCollection;
            MainFrameControl.notificationheaderControl.gridNotificationHeader.Visibility = Visibility.Visible;
        }

        internal void AddRuntimeNotification(UcNotificationFeedControl uc1)
        {
            try
            {
                // Any row with the same feed id is removed first, so a pushed notification
                // replaces its older copy and moves to the top.
                RemoveFeedIfPResent(uc1.FeedId);
                this.NotificationControlCollection.Insert(0, uc1);
                // The empty labels are hidden only when MainFrame's empty-notification panel is
                // visible; lblZeroNotification is collapsed again below in every case.
                if (NotificationControlCollection.Count > 0 && this.MainFrameControl.emptyNotificationPanel.Visibility == Visibility.Visible)
                {
                    this.lblZeroNotification.Visibility = Visibility.Collapsed;
                    this.MainFrameControl.NotificationControlMessage.notificationListView.Visibility = Visibility.Visible;
                }
                
                // Only the hover handlers are attached here. ClearList later detaches these along
                // with the click handler.
                uc1.UserImage.MouseEnter += new MouseEventHandler(UserImageMouseEnter);
                uc1.UserImage.MouseLeave += new MouseEventHandler(UserImageMouseLeave);

                uc1.TabProfilePlaceHolderGrid.MouseEnter += new MouseEventHandler(UserImageMouseEnter);
                uc1.TabProfilePlaceHolderGrid.MouseLeave += new MouseEventHandler(UserImageMouseLeave);

                this.lblZeroNotification.Visibility = Visibility.Collapsed;
                // The header shows "New" instead of a number for pushed messages.
                this.MainFrameControl.headertabUserControl.SetMessageCount("New");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationMessages AddRuntimeNotification == 5----");
            }
        }

        public void RemoveFeedIfPResent(string feedID)
        {
            try
            {
                // The matches are copied to a list before removing, because removing from the
                // collection while the deferred query is still reading it would throw.
                var v = NotificationControlCollection.Where(x => x.FeedId == feedID);
                if (v != null)
                {
                    var l = v.ToList();
                    if (l != null)
                    {
                        for (int i = 0; i < l.Count; i++)
                        {
                            UcNotificationFeedControl ucNotificationFeedControl = l[i];
                            NotificationControlCollection.Remove(ucNotificationFeedControl);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationMessages RemoveFeedIfPResent " + ex.Message + " :: " + ex.StackTrace);
            }
        }

        private void AnimateItemLoad(UcNotificationFeedControl notificationFeedControl, ListViewItem newListItem)
        {
            if (notificationFeedControl != null && newListItem != null)
            {
                // Loaded once from the first control's resources and reused. A missing "ItemLoad"
                // resource gives null, and Begin then throws.
                if (ItemLoadAnimation == null)
                {
                    ItemLoadAnimation = notificationFeedControl.FindResource("ItemLoad") as Storyboard;
                }
                // The single shared storyboard is aimed at the new list item on each call.
                Storyboard.SetTarget(ItemLoadAnimation, newListItem);
                ItemLoadAnimation.Begin();
            }
        }

        public void UpdateUserImage(string id, string imageurl, bool pDownloadImageFlag = false)
        {
            try
            {
                string strImagePath = string.Empty;
                // With the download flag, the image is fetched to a local path first. Otherwise
                // the given URL is used directly.
                if (pDownloadImageFlag)
                {
                    strImagePath = ImageThumbnail.DownlodChatImage(id, imageurl);
                }
                else
                {
                    strImagePath = imageurl;
                }
                foreach (UcNotificationFeedControl ctrl in NotificationControlCollection)
                {   
                    // Every row from this sender is updated, not only the first one.
                    if (ctrl.SenderUserId == id)
                    {
                        // An empty or null path falls back to the bundled default user image.
                        if (strImagePath == null || strImagePath == string.Empty)
                        {
                            ctrl.UserImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.Absolute));
                        }
                        else if(ctrl.UserImage != null) // for chat avoiding the hang we need to check null
                        {
                            ctrl.UserImage.Source = new BitmapImage(new Uri(strImagePath, System.UriKind.Absolute));
                        }
                        // The default image path marks the row as having no real photo. Any other
                        // path marks it as set.
                        if (strImagePath == Constants.STR_DEFAULT_IMAGE_PATH)
                        {
                            ctrl.IsProfileImageSet = false;
                        }
                        else
                        {
                            ctrl.IsProfileImageSet = true;
                        }
                        
                        // Once a real photo is set, rows that were showing the initials
                        // placeholder switch to the image.
                        if (ctrl.IsProfileImageSet && ctrl.TabProfilePlaceHolderGrid.Visibility == Visibility.Visible)
                        {
                            ctrl.TabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
                            ctrl.gridProfileImage.Visibility = Visibility.Visible;
                            ctrl.IsProfileImageSet = true;
                        }
                    }
                }
                
                // After a download, the chat screen's profile images get the same local path.
                if (pDownloadImageFlag && MainFrameControl.tabchatscreen !=null)
                {
                    MainFrameControl.tabchatscreen.setProfileImagesInChatScreen(strImagePath);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UCNotificationFeedList UpdateUserImage Ex::" + ex.Message, LoggingLevel.COMPLETE);
            }
        }

        internal void SetUnreadCount(string UnreadDirectMessageNotificationcount)
        {
            try
            {
                // Posted to the dispatcher so callers on any thread can update the header count.
                // Nothing happens if the frame or header is missing.
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (MainFrameControl != null && MainFrameControl.headertabUserControl != null)
                        {
                            MainFrameControl.headertabUserControl.SetMessageCount(UnreadDirectMessageNotificationcount);
                        }
                    }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UCNotificationFeedList SetUnreadCount Ex::" + ex.Message, LoggingLevel.COMPLETE);
            }
        }

        internal void ReadMessage(string feedId, string notificationID)
        {
            this.Dispatcher.BeginInvoke(new Action(()=>
                {
                    try
                    {
                        // This overload matches on each control's Id property, not FeedId. Each
                        // match loses its unread flag and dot.
                        var v = NotificationControlCollection.Where(x => x.Id == feedId);
                        var l = v.ToList();
                        if (l != null)
                        {
                            foreach (var item in l)
                            {
                                if (item.IsUnReadFeed)
                                {
                                    item.IsUnReadFeed = false;
                                    item.imgReadUnread.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }                                
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UCNotificationFeedList ReadMessage Ex::" + ex.Message, LoggingLevel.COMPLETE);
                    }
                }));
        }

        internal void ReadMessage(string FeedID)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // This overload matches on FeedId, and only unread matches change.
                    var v = NotificationControlCollection.Where(x => x.FeedId == FeedID);
                    var l = v.ToList();
                    if (l != null)
                    {
                        foreach (var item in l)
                        {
                            if (item.IsUnReadFeed)
                            {
                                item.IsUnReadFeed = false;
                                item.imgReadUnread.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UCNotificationFeedList ReadMessage Ex::" + ex.Message, LoggingLevel.COMPLETE);
                }
            }));
        }


        internal void ReadMessage(DataSet ds, PushData pushData)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The feed id comes from the first row of the "feedMessage" table, read again
                    // for each item. A missing table or row throws and is logged.
                    var v = NotificationControlCollection.Where(x => x.FeedId == ds.Tables["feedMessage"].Rows[0]["feedId"].ToString());
                    var l = v.ToList();
                    if (l != null)
                    {
                        foreach (var item in l)
                        {
                            if (item.IsUnReadFeed)
                            {
                                item.IsUnReadFeed = false;
                                item.imgReadUnread.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UCNotificationFeedList ReadMessage Ex::" + ex.Message, LoggingLevel.COMPLETE);
                }
            }));
        }

        #region Header Search UI
        private void Menu_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // While the pointer is over the filter menu, its caption uses the theme's default
                // foreground and a highlighted arrow; leaving restores grey and the plain arrow.
                mnuSelected.Foreground = (SolidColorBrush)MainFrameControl.FindResource("DefaultMSForegroundColor");
                imgDownArrow.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/HeaderMenu_DownArrowHover.png"));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Menu_MouseEnter  " + ex.Message + "::" + ex.StackTrace);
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
                Helper.WriteToLogFile("Menu_MouseLeave  " + ex.Message + "::" + ex.StackTrace);
            }
        }

        private void Menu_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A mouse-up anywhere on the header opens the filter submenu.
                mnuSyncfilterMenuname.IsSubmenuOpen = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Menu_MouseUp  " + ex.Message + "::" + ex.StackTrace);
            }
        }

        public void gridSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Hides the placeholder text and filter menu, then shows and focuses the search
                // box with its cancel icon.
                txtSearch.Visibility = Visibility.Collapsed;
                gridMenu.Visibility = Visibility.Collapsed;
                imgCancelSearch.Visibility = Visibility.Visible;
                txtboxSearch.Visibility = Visibility.Visible;
                txtboxSearch.Focus();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("gridSearch_MouseLeftButtonUp  " + ex.Message + "::" + ex.StackTrace);
            }
        }

        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtSearch_LostFocus_1(object sender, RoutedEventArgs e)
        {
            // The placeholder text hides when focus leaves it empty.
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
                    // The typed text is copied into the footer's search box, and the key is handed
                    // to the footer, which runs the search.
                    MainFrameControl.footerUserControl.txtSearch.Text = txtboxSearch.Text;
                    MainFrameControl.footerUserControl.txtSearch_PreviewKeyDown(sender, e);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("txtSearch_PreviewKeyDown  " + ex.Message + "::" + ex.StackTrace);
            }
        }

        public void imgCancelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The footer cancels the search and this header resets its search UI. The other
                // headers on MainFrame are reset too when present.
                if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
                {
                    MainFrameControl.footerUserControl.CancelSearch();
                    ClearSearchUI();
                }
                if (MainFrameControl.notificationheaderControl != null)
                {
                    MainFrameControl.notificationheaderControl.ClearSearchUI();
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
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader txtSearch_PreviewKeyDown  " + ex.Message + "::" + ex.StackTrace);
            }
        }

        internal void ClearSearchUI()
        {
            try
            {
                // Restores the header's normal state and empties the search box. It does not
                // rebind the list; SetItemSource does that.
                txtSearch.Visibility = Visibility.Visible;
                gridMenu.Visibility = Visibility.Visible;
                txtboxSearch.Visibility = Visibility.Collapsed;
                imgCancelSearch.Visibility = Visibility.Collapsed;
                txtboxSearch.Text = string.Empty;
                NoData.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader ClearSearchUI  " + ex.Message + "::" + ex.StackTrace);
            }
        }

        internal void ClearUI()
        {
            try
            {
                // Clears the list view's Items collection directly. Any exception is logged.
                notificationListView.Items.Clear();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader ClearUI  " + ex.Message + "::" + ex.StackTrace);
            }
        }
        #endregion
    }
}
