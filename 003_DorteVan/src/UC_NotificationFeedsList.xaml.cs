/*
 * Shows the notification feed list and the contact card that opens from it.
 * ShowMangoNotificationFeedTab starts each page load and runs FetchNotificationList on a worker
 * task; that method sends a request through a new FenroDorJsonConnector. The answer comes back in
 * OnNotificationFeedListResponse, which removes its own handler, passes the parsed DataSet to
 * NotificationHelper and then calls UpdateNotificationUI on the dispatcher to turn rows of
 * dtNotificationFeeds into UcNotificationFeedControl items in notificationControlCollection, the
 * ItemsSource of notificationListView. The mark-read methods change items on screen first and put
 * them back when the server reply fails, while hover handlers use two 500 ms DispatcherTimers to
 * open and close PopupContactCard. Search points the list at copies of the items, setItemSource
 * points it back, and Dispose removes the handlers and clears the lists.
 */
using FenroDorCommons;
using DorteVan.Data;
using DorteVan.HelperClasses;
using DorteVan.WPFWindow;
using SeldaTra;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Control = System.Windows.Controls.Control;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Timer = System.Timers.Timer;

namespace DorteVan
{
    public partial class UC_NotificationFeedsList : System.Windows.Controls.UserControl, IDisposable, System.Windows.Markup.IComponentConnector
    {
        #region Member Declarations

        /// <summary>
        /// Created on first use by ShowRequestProcessingError with a 5000 ms interval. Its Elapsed
        /// event runs on a thread-pool thread, so the handler reaches the UI only through the
        /// Dispatcher. NetworkChange_NetworkAvailabilityChanged turns it off when the network comes
        /// back.
        /// </summary>
        Timer _errorDisplayTimer;
        static string strcookie;
        /// <summary>
        /// The feed item clicked most recently. ShowPopUp builds its URL from this item's FeedId.
        /// The field is static, so every instance of this control shares it, and network changes
        /// and Dispose set it to null.
        /// </summary>
        static UcNotificationFeedControl Feedcontrolenter = null;
        /// <summary>
        /// Static grid handed in by NotificationClick. Dispose sets it to null.
        /// </summary>
        static Grid NotificationGrid = null;
        public static bool IspopupClick = false;
        private MainFrame mobjMainFrameControl;
        UcNotificationFeedControl NotificationFeedControl;
        public int NotificationRequestRetryTimer;
        object SpecialFeddsender = null;
        public string FEEDS_TAB_ORDER = string.Empty;
        /// <summary>
        /// Counts feeds marked read while IsReadUnreadNotification is true, plus every feed sent by
        /// mark-all. notificationListView_ScrollChanged subtracts it when it works out the paging
        /// offset. A fresh load and each fetch set it back to 0.
        /// </summary>
        public int FeedsCountToBeRead = 0;
        /// <summary>
        /// UpdateNotificationUI starts building items at this row index of dtNotificationFeeds. If
        /// the index is larger than the table's row count, that method returns before it builds
        /// anything.
        /// </summary>
        public int lintFinalRowCount = 0;
        /// <summary>
        /// Time of the last special-feed request. footerUserControl_logout resets it to
        /// default(DateTime).
        /// </summary>
        DateTime LastSpecialFeedRequest = default(DateTime);
        /// <summary>
        /// The updated_at value passed into every ShowMangoNotificationFeedTab call made from this
        /// control.
        /// </summary>
        public string lastFeed_updated_at = string.Empty;
        static string currentSiteURL;
        /// <summary>
        /// Offset of the latest list request. An empty string marks a first-page load:
        /// UpdateNotificationUI and UpdateZeroNotificationUI then hide the loading visuals, and the
        /// list scrolls back to its first item.
        /// </summary>
        public string strLastOffset = string.Empty;
        public DispatcherTimer showAnimationTimer;
        /// <summary>
        /// One storyboard, looked up from the first item that needs it and then pointed at each new
        /// ListViewItem in turn. It is static, so all instances share it.
        /// </summary>
        static Storyboard ItemLoadAnimation = null;
        /// <summary>
        /// Rows of the current feed list. UpdateNotificationUI replaces it with a copy sorted by
        /// updated_at, and the scroll handler uses its row count as the base paging offset.
        /// </summary>
        public DataTable dtNotificationFeeds = null;
        /// <summary>
        /// The bound source of notificationListView. An item is added here only after the
        /// ISFeedPResentInCollection check, and ClearList unhooks and disposes the items before it
        /// empties the collection.
        /// </summary>
        public ObservableCollection<UcNotificationFeedControl> notificationControlCollection = null;
        /// <summary>
        /// Holds shallow copies of matching items while a search is shown. setItemSource clears it
        /// and puts notificationControlCollection back as the source.
        /// </summary>
        public ObservableCollection<UcNotificationFeedControl> searchNotificationControlCollection = null;
        /// <summary>
        /// The time as an 18-digit number built by GetTimestamp. It is set at construction and
        /// again each time the network comes back.
        /// </summary>
        public long NetworkTimestamp = 0;
        /// <summary>
        /// Chooses which connector response event OnNotificationFeedListResponse removes itself
        /// from, and whether marked-read feeds are counted in FeedsCountToBeRead.
        /// FetchNotificationList sets it to false before each request. A network restore sets it to
        /// true.
        /// </summary>
        public bool IsReadUnreadNotification = true;
        /// <summary>
        /// Unread total shown in the header badge. The exact string "0" hides the badge; any other
        /// value, including an empty string, shows it.
        /// </summary>
        public string UnreadNotificationcount = string.Empty;
        public string UnreadAllNotificationcount = string.Empty;
        public string UnreadPrimaryNotificationcount = string.Empty;
        public string UnreadSecondaryNotificationcount = string.Empty;
        public string UnreadMentionsNotificationcount = string.Empty;
        public string UnreadDirectMessageNotificationcount = string.Empty;
        /// <summary>
        /// Page number sent with each list request. ResetPage sets it back to 1.
        /// </summary>
        public int CurrentPage = 1;
        public DispatcherTimer showPopUpTimer;
        public DispatcherTimer hidePopUpTimer;
        public ComposeWindow composewindow = null;
        DateTime dtStart, dtEnd;
        /// <summary>
        /// When it is 1, FetchNotificationList calls the unread-only list endpoint; any other value
        /// calls the full list.
        /// </summary>
        public int selectedFilter;
        public bool bln_push_secondary_feed = false;
        public bool bln_push_on_desktop = false;
        private DataSet ldsNotificationDataSet;
        private bool inPopup = false;
        /// <summary>
        /// Held by UserImageMouseEnter while it closes the open card and picks the hovered item.
        /// </summary>
        private readonly Object lockMouseEnter = new Object();
        private Thread getInfoThread;
        /// <summary>
        /// Held by the background thread in SetPopUpcontrolProperties around GetInfoRequest, so
        /// only one profile request is issued at a time.
        /// </summary>
        object lockTheard = new Object();
        /// <summary>
        /// Sender id of the latest profile-info request. OnGetProfileInfo fills the card only when
        /// this still equals the hovered item's SenderUserId, so answers for an item the pointer
        /// has left are dropped.
        /// </summary>
        string request = string.Empty;
        private bool followRequestSended = false;
        /// <summary>
        /// Static guard tested and set at the start of FetchNotificationList and cleared in its
        /// finally block. A call that starts while the flag is set returns at once.
        /// </summary>
        public static volatile bool IsFetchStarted = false;
        private NotificationHelper notificationHelper;
        /// <summary>
        /// Held by Follow_Click while it checks the follow state and starts the follow thread.
        /// </summary>
        object _lock = new Object();
        /// <summary>
        /// Paging offset used by the scroll handler when IsReadUnreadNotification is false.
        /// </summary>
        public int MyFeedsCount = 0;
        /// <summary>
        /// Set to false when a list response arrives. UpdateZeroNotificationUI shows the empty
        /// state only while this is false.
        /// </summary>
        private bool fetchingIsInProgress = false;
        /// <summary>
        /// The single placement that ArrowImageplacePopup returns.
        /// </summary>
        private CustomPopupPlacement Arrowplacement;

        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// Special-date rows. UpdateNotificationUI copies them into dtNotificationFeeds as rows of
        /// category "SPD".
        /// </summary>
        public DataTable dtSpecialDates = null;

        #endregion Member Declarations

        #region Native Methods

        /// <summary>
        /// WinINet InternetSetCookie, which stores a cookie for a URL in the WinINet cookie store.
        /// </summary>
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]

        private static extern bool InternetSetCookie(string lpszUrl, string lpszCookieName, string lpszCookieData);

        /// <summary>
        /// Win32 SetForegroundWindow, which brings the window with the given handle to the
        /// foreground.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Win32 GetForegroundWindow, which returns the handle of the window currently in the
        /// foreground.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        #endregion Native Methods

        #region Constructors

        /// <summary>
        /// The order matters. InitializeComponent has to run first because refreshResourceBundleUI
        /// sets popupbtnFollow. The collection has to exist before it is bound, and
        /// NotificationHelper is created last with a reference to this fully set up control.
        /// </summary>
        public UC_NotificationFeedsList()
        {
            InitializeComponent();
            refreshResourceBundleUI();
            NetworkTimestamp = GetTimestamp(DateTime.Now);
            notificationControlCollection = new ObservableCollection<UcNotificationFeedControl>();

            // Minimizing the main window runs PopUpCloseProcess through MainWindow_StateChanged.
            // Dispose removes both handlers.
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.StateChanged += new EventHandler(MainWindow_StateChanged);
                Application.Current.MainWindow.LocationChanged += new EventHandler(MainWindow_LocationChanged);
            }
            // The handler goes on the view's Items, not on the source collection, so it fires for
            // items the view actually gains. This is what triggers the scroll and load animation
            // for each new item.
            if (notificationControlCollection != null && notificationListView != null)
            {
                ((INotifyCollectionChanged)notificationListView.Items).CollectionChanged += UC_NotificationFeedsList_CollectionChanged;
                notificationListView.ItemsSource = notificationControlCollection;
            }

            notificationHelper = new NotificationHelper(this);
        }

        #endregion Constructors

        #region NotificationPopups

        /// <summary>
        /// Subscribed to the footer's _logout event in UserControl_Loaded. It clears the
        /// special-feed request time and sender so the next session starts without them.
        /// </summary>
        private void footerUserControl_logout()
        {
            try
            {
                LastSpecialFeedRequest = default(DateTime);
                SpecialFeddsender = null;
            }
            catch (Exception f)
            {
                Helper.WriteToLogFile("-----calling footerUserControl_logout() ", LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Handler for the colleague list's ColleaguesFetched event. It marks the mention data as
        /// not merged so it is merged again with the new colleague list. Dispose removes this
        /// handler.
        /// </summary>
        public void ChatColleaguesListControlColleaguesFetched(object sender, string args)
        {
            MainFrameControl.IsColleaguesMentionDataMerged = false;
        }

        ~UC_NotificationFeedsList()
        {
        }

        #endregion NotificationPopups

        #region NameSpace Vairiables

        /// <summary>
        /// The main frame this control works through: timers, header, footer, site data and the
        /// other panels are all reached from it.
        /// </summary>
        public MainFrame MainFrameControl
        {
            get { return this.mobjMainFrameControl; }
            set { this.mobjMainFrameControl = value; }
        }

        #endregion NameSpace Vairiables

        #region Delegates

        #region DoUpdateUIDelegate1

        delegate void DoUpdateUIDelegate1(string errorMessage);

        #endregion DoUpdateUIDelegate1

        #region FetchNotificationListDelegate

        /// <summary>
        /// Has the same parameters as FetchNotificationList.
        /// </summary>
        delegate void FetchNotificationListDelegate(string pstrOffsetValue, int pintTabID, bool pblUpdateUI, string updated_at);

        #endregion FetchNotificationListDelegate

        #region UpdateNotificationUIDelegate

        /// <summary>
        /// Used to wrap footerUserControl.doLogout, which is then started with delegate BeginInvoke
        /// so the logout runs apart from the calling thread. UpdateZeroNotificationUI is also
        /// passed through it to Dispatcher.Invoke.
        /// </summary>
        delegate void UpdateNotificationUIDelegate();

        /// <summary>
        /// Lets Dispatcher.Invoke call UpdateNotificationUI with its bool argument.
        /// </summary>
        delegate void UpdateNotificationUIDelegateWithArg(bool flag);

        #endregion UpdateNotificationUIDelegate

        #endregion Delegates

        /// <summary>
        /// Formats the time as yyyyMMddHHmmssffff and parses the result as a long. That gives 18
        /// digits, which is below long.MaxValue (19 digits), and later times give larger numbers.
        /// The ffff part adds ten-thousandths of a second.
        /// </summary>
        public long GetTimestamp(DateTime value)
        {
            return Convert.ToInt64(value.ToString("yyyyMMddHHmmssffff"));
        }

        #region Network Change Of WIFI/ETHERNET to CUSTOM NETWORK INTERFACE (Public)

        /// <summary>
        /// Called with the new network state. If the network came back while logged in, it reloads
        /// the first page with an empty offset. In every case it shows the header refresh icon as
        /// enabled or disabled to match the state.
        /// </summary>
        public void NetworkChange_NetworkAvailabilityChanged(bool isNetworkAvailable)
        {
            if (isNetworkAvailable)
            {
                if (DocUserConfig.document.LoggedInState == 1)
                {
                    gridServerDown.Visibility = Visibility.Collapsed;
                    // Closes an open popup menu before the reload, so it doesn't stay attached to
                    // items that are about to be cleared.
                    if (MainFrame.lastPopupMenu != null)
                    {
                        Feedcontrolenter = null;
                        mobjMainFrameControl.NotificationControl.PopUpCloseProcess();
                    }
                    NetworkTimestamp = GetTimestamp(DateTime.Now);
                    IsReadUnreadNotification = true;
                    // The empty offset makes ShowMangoNotificationFeedTab clear the list and
                    // reload from the first page.
                    ShowMangoNotificationFeedTab(string.Empty, 0, lastFeed_updated_at);
                }

                // These steps run whether or not the user is logged in: they hide the error panel
                // and stop the five-second error timer from ShowRequestProcessingError.
                MainFrameControl.emptyNotificationPanel.Visibility = Visibility.Collapsed;
                if (_errorDisplayTimer != null)
                {
                    _errorDisplayTimer.Enabled = false;
                }
                MainFrameControl.notificationheaderControl.imgRefresh.IsEnabled = true;
                lblZeroNotification.Visibility = Visibility.Collapsed;
            }
            else
            {
                // With no network, any popup menu is closed and refresh is disabled until
                // availability returns.
                if (MainFrame.lastPopupMenu != null)
                {
                    Feedcontrolenter = null;
                    mobjMainFrameControl.NotificationControl.PopUpCloseProcess();
                }
                MainFrameControl.notificationheaderControl.imgRefresh.IsEnabled = false;
            }
        }

        #endregion [Public]

        #region ShowMangoNotificationFeedTab (Public)

        /// <summary>
        /// Starts a list load. An empty offset means a fresh load: the table and items are cleared
        /// and the loading visuals are shown. Any other offset, "0" included, only shows the
        /// "fetching" label so the next page is added below what is already there. The request then
        /// goes to a worker task.
        /// </summary>
        public void ShowMangoNotificationFeedTab(string pstrOffsetValue, int pintTabID, string updated_at)
        {
            Helper.WriteToLogFile("ShowMangoNotificationFeedTab Ex_::", true, LoggingLevel.Info, null, true);
            strLastOffset = pstrOffsetValue;
            if (pstrOffsetValue == string.Empty)
            {
                dtNotificationFeeds = null;
                // ClearList empties the collection through Dispatcher.Invoke, so when this method
                // is called from the UI thread the list is already empty before the fetch starts.
                ClearList(notificationControlCollection);

                FeedsCountToBeRead = 0;
                // The loading visuals change only while tab 0 is selected. The animation timer
                // starts whatever tab is selected.
                if (MainFrameControl.selectedTab == 0)
                {
                    MainFrameControl.gridNotification.Visibility = Visibility.Visible;
                    MainFrameControl.notificationheaderControl.Visibility = Visibility.Visible;
                    MainFrameControl.NotificationControl.Visibility = Visibility.Collapsed;
                    MainFrameControl.emptyNotificationPanel.Visibility = Visibility.Collapsed;
                    MainFrameControl.gridFetchWaitingAnimation.Visibility = Visibility.Visible;
                    MainFrameControl.lblWaitProgressBar.Visibility = Visibility.Visible;

                    lblZeroNotification.Visibility = Visibility.Collapsed;
                    MainFrameControl.notificationheaderControl.gridRefresh.IsEnabled = false;
                }
                MainFrameControl.showAnimationTimer.Start();
            }
            else
            {
                MainFrameControl.notificationheaderControl.gridRefresh.IsEnabled = false;
                lblFetching.Visibility = Visibility.Visible;
            }

            // The fetch runs on a thread-pool task so the request doesn't block the UI thread.
            // pintTabID is passed along unchanged.
            Task.Run(() => FetchNotificationList(pstrOffsetValue, pintTabID, true, updated_at));
        }

        /// <summary>
        /// Handles the list response for the connector that FetchNotificationList subscribed. It
        /// removes itself, parses the JSON, and then either builds the list, logs out, shows an
        /// error or shows the empty state. The finally block re-enables refresh on every path,
        /// early returns included.
        /// </summary>
        public void OnNotificationFeedListResponse(Object sender)
        {
            try
            {
                string parErrorMessage = string.Empty;
                string pstrOffsetValue = string.Empty;
                fetchingIsInProgress = false;
                SoldaFen lobjRequest = (SoldaFen)sender;
                // Removes the handler from the event that matches the current
                // IsReadUnreadNotification value. FetchNotificationList sets that flag to false
                // before it subscribes to NotificationFeedListResponseEvent.
                if (IsReadUnreadNotification)
                {
                    lobjRequest.mobjConnector.NotificationUnReadFeedListResponseEvent -= new FenroDorJsonConnector.NotifyNotificationUnReadFeedListResponseEvent(OnNotificationFeedListResponse);
                }
                else
                {
                    lobjRequest.mobjConnector.NotificationFeedListResponseEvent -= new FenroDorJsonConnector.NotifyNotificationFeedListResponseEvent(OnNotificationFeedListResponse);
                }
                string response = lobjRequest.requestData.strResponse;
                bool updateUI = lobjRequest.requestData.updateUI;
                pstrOffsetValue = lobjRequest.requestData.strOffsetValue;
                // Null offsets and null updated_at values become empty strings so later
                // comparisons with string.Empty behave the same way.
                if (string.IsNullOrEmpty(pstrOffsetValue))
                {
                    pstrOffsetValue = string.Empty;
                }
                string updated_at = lobjRequest.requestData.strUpdated_at;
                if (string.IsNullOrEmpty(updated_at))
                {
                    updated_at = string.Empty;
                }

                MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();

                // An ms_response table means success. The DataSet goes through the helper steps in
                // this order: special notifications, unread counters, then feed rows. Only after
                // that is the UI rebuilt.
                if (response != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(response).Tables["ms_response"] != null)
                {
                    ldsNotificationDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(response);
                    SetSpecialNotification(ldsNotificationDataSet);
                    SetAllFeedFilterUnreadCounterValues(ldsNotificationDataSet);
                    SetNotifications(ldsNotificationDataSet, updateUI);
                    // Dispatcher.Invoke is synchronous, so the configuration call below starts
                    // only after the list has been rebuilt on the UI thread.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateNotificationUIDelegateWithArg(UpdateNotificationUI), IsReadUnreadNotification);

                    MainFrameControl.callConfigurationAPIAndUpdateUI();
                }
                else if (response != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
                {
                    DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(response);
                    bool domainExpired = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                    if (domainExpired)
                    {
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            UpdateNotificationUIDelegate d = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                            d.BeginInvoke(null, null);
                            MainFrameControl.getErrorMessageString(tempDataSet);
                        }));
                    }
                }
                else if (response.ToUpper() == "Login Error".ToUpper())
                {
                    Helper.WriteToLogFile("calling doLogout() NotificationList----", LoggingLevel.Info);
                    UpdateNotificationUIDelegate d = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                    d.BeginInvoke(null, null);
                }
                else
                {
                    // A server timeout or a trust failure sets the main frame's trust-error state,
                    // shows the proxy version of the error panel and returns. The list request is
                    // not retried here.
                    if (lobjRequest.requestData != null)
                    {
                        // dont re-call the API when server time out.
                        if (lobjRequest.requestData.strServerError == "SERVERTIMEOUT" || lobjRequest.requestData.strServerError.ToUpper().Contains("TRUSTFAILURE"))
                        {
                            if (lobjRequest.requestData.strServerError.ToUpper().Contains("TRUSTFAILURE"))
                            {
                                MainFrameControl.InboxHelper__TrustErrorConnection(true);
                            }
                            else
                            {
                                MainFrameControl.InboxHelper__TrustErrorConnection(false);
                            }
                            Helper.WriteToLogFile("OnNotificationFeedListResponse calling ShowRequestProcessingError 1= " + lobjRequest.requestData.strServerError, LoggingLevel.Error);
                            ShowRequestProcessingError(true);
                            lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                            return;
                        }
                    }

                    // Connection-refused and name-not-resolved text in the response is matched in
                    // lower case and shows the same proxy error.
                    if (response.ToLower().Contains("no connection could be made because the target machine actively refused it") || response.ToLower().Contains("the remote name could not be resolved"))
                    {
                        Helper.WriteToLogFile("OnNotificationFeedListResponse calling ShowRequestProcessingError 2= " + response, LoggingLevel.Error);
                        ShowRequestProcessingError(true);
                        lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                        return;
                    }
                    else if (SeldaTra.Constants.loggedInState == 1)
                    {
                        Helper.WriteToLogFile("-----calling UpdateZeroNotificationUI() NotificationRequestRetryTimer == 4----", LoggingLevel.Error);
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateNotificationUIDelegate(UpdateZeroNotificationUI));
                    }
                }
                // Releases the request data once the response has been handled. The early returns
                // above release it themselves.
                lobjRequest.nullifySoldaFenDataObject(lobjRequest);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("-----calling UpdateZeroNotificationUI() NotificationRequestRetryTimer == 5----", LoggingLevel.Error);
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    MainFrameControl.notificationheaderControl.imgRefresh.IsEnabled = true;
                    MainFrameControl.notificationheaderControl.gridRefresh.IsEnabled = true;
                }));
            }
            finally
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        MainFrameControl.notificationheaderControl.imgRefresh.IsEnabled = true;
                        MainFrameControl.notificationheaderControl.gridRefresh.IsEnabled = true;
                    }));
            }
        }

        /// <summary>
        /// Wraps the helper call so an exception is logged and the UI update that follows still
        /// runs.
        /// </summary>
        private void SetNotifications(DataSet ldsNotificationDataSet, bool pblnupdateUI)
        {
            try
            {
                notificationHelper.SetNotifications(ldsNotificationDataSet, pblnupdateUI);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationFeedsList SetNotifications == 5----", LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Same wrapping for the special-notification step.
        /// </summary>
        private void SetSpecialNotification(DataSet ldsNotificationDataSet)
        {
            try
            {
                notificationHelper.SetSpecialNotification(ldsNotificationDataSet);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationFeedsList SetSpecialNotification == 5----", LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Shows the error panel on the UI thread. The "no network" text replaces the chosen
        /// message whenever the main frame reports the network as unavailable. The timer then
        /// checks every five seconds and hides the panel once dtNotificationFeeds has rows.
        /// </summary>
        private void ShowRequestProcessingError(bool proxyError = false)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    MainFrameControl.gridFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                    string defaultError = "There was an error processing this request.";

                    // proxyError picks the proxy-settings wording over the general one.
                    if (proxyError)
                        defaultError = "Unable to process this request, please check your proxy settings.";
                    MainFrameControl.txtNotificationMessage.Text = MainFrameControl.isNetworkAvailable == false ? "No network available!!! Try again." : defaultError;
                    MainFrameControl.emptyNotificationPanel.Visibility = Visibility.Visible;

                    if (_errorDisplayTimer == null)
                    {
                        _errorDisplayTimer = new Timer(5000);
                    }
                    // System.Timers.Timer repeats by default, so this check runs every five
                    // seconds until rows exist. After that the handler turns the timer off.
                    _errorDisplayTimer.Elapsed += new ElapsedEventHandler((object sender, ElapsedEventArgs args) =>
                    {
                        if (dtNotificationFeeds != null && dtNotificationFeeds.Rows.Count > 0)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MainFrameControl.emptyNotificationPanel.Visibility = Visibility.Collapsed;
                                lblZeroNotification.Visibility = Visibility.Collapsed;
                            }));
                            _errorDisplayTimer.Enabled = false;
                        }
                    });
                    _errorDisplayTimer.Enabled = true;
                }
                catch (Exception ex1)
                {
                    Helper.WriteToLogFile("ShowRequestProcessingError ex_" + ex1.Message, LoggingLevel.Error, null, true);
                }
            }));
        }

        /// <summary>
        /// Sends one list request. It returns at once while IsFetchStarted is set, disables the
        /// refresh icon through the dispatcher, and lets the connector answer through
        /// OnNotificationFeedListResponse. The finally block clears the guard on both success and
        /// failure.
        /// </summary>
        public void FetchNotificationList(string pstroffsetValue, int pintTabID, bool pblnupdateUI, string updated_at)
        {
            Helper.WriteToLogFile("FetchUpdateFromFenroDor_start::" + DateTime.Now.ToString("MM-dd-yyyy hh:mm:ss.fff"), LoggingLevel.Info);
            try
            {
                if (IsFetchStarted)
                    return;

                IsFetchStarted = true;

                this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                {
                    MainFrameControl.notificationheaderControl.imgRefresh.IsEnabled = false;
                }));

                dtStart = DateTime.Now;

                FenroDorJsonConnector mobjConnector = null;
                {
                    {
                        string response = string.Empty;
                        mobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                        long timestamp = GetTimestamp(DateTime.Now);
                        // Marks the next answer as a normal list answer.
                        // OnNotificationFeedListResponse then removes itself from
                        // NotificationFeedListResponseEvent, and UpdateNotificationUI marks items
                        // unread only from each row's is_read value.
                        IsReadUnreadNotification = false;
                        FeedsCountToBeRead = 0;
                        mobjConnector.NotificationFeedListResponseEvent += new FenroDorJsonConnector.NotifyNotificationFeedListResponseEvent(OnNotificationFeedListResponse);
                        // selectedFilter 1 calls the unread-only endpoint. Both endpoints receive
                        // the offset, CurrentPage and the update flag.
                        if (selectedFilter == 1)
                        {
                            mobjConnector.getNotificationFeedList_Unread(pstroffsetValue.ToString(), CurrentPage, pblnupdateUI);
                        }
                        else
                        {
                            mobjConnector.getNotificationFeedList(pstroffsetValue.ToString(), CurrentPage, pblnupdateUI);
                        }
                    }
                }
                IsFetchStarted = false;
            }
            catch (Exception e)
            {
                // On failure the refresh controls come back so the user can retry.
                this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                {
                    MainFrameControl.notificationheaderControl.imgRefresh.IsEnabled = true;
                    MainFrameControl.notificationheaderControl.gridRefresh.IsEnabled = true;
                }));
                Helper.WriteToLogFile("FetchNotificationList Ex_::" + e.Message, LoggingLevel.Error, null, true);
                IsFetchStarted = false;
            }
            finally
            {
                IsFetchStarted = false;
            }
        }

        /// <summary>
        /// Shown when a response holds no list. The header count is always refreshed. The
        /// empty-state visuals appear only for a first-page load while no fetch is in progress and
        /// tab 0 is selected.
        /// </summary>
        public void UpdateZeroNotificationUI()
        {
            try
            {
                setUnreadCountAndHeaderOfFeedFilter();
                if (strLastOffset == string.Empty && !fetchingIsInProgress)
                {
                    MainFrameControl.gridFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                    MainFrameControl.lblWaitProgressBar.Visibility = Visibility.Collapsed;
                    if (MainFrameControl.showAnimationTimer != null)
                    {
                        MainFrameControl.showAnimationTimer.Stop();
                    }
                    if (MainFrameControl.selectedTab == 0)
                    {
                        notificationListView.Visibility = Visibility.Collapsed;
                        MainFrameControl.gridNotification.Visibility = Visibility.Visible;
                        MainFrameControl.notificationheaderControl.Visibility = Visibility.Visible;
                        MainFrameControl.NotificationControl.Visibility = Visibility.Visible;
                        lblZeroNotification.Visibility = Visibility.Visible;
                        // In the unread filter, the header also shows its no-unread state.
                        if (MainFrameControl.NotificationControl.selectedFilter == 1)
                        {
                            MainFrameControl.notificationheaderControl.NoUnread();
                        }
                    }
                }
                // Queued instead of set directly, so the refresh icon comes back after any UI work
                // already waiting on the dispatcher.
                this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                {
                    MainFrameControl.notificationheaderControl.imgRefresh.IsEnabled = true;
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateNotificationUI Main Ex_1::" + ex.Message, LoggingLevel.Error, null, true);
                stopFetchAnimation();
            }
        }

        #endregion

        #region Update UI

        /// <summary>
        /// Cancels the current thumbnail download job from a new STA thread and drops the
        /// reference, so the next UpdateNotificationUI starts a new ImageThumbnail.
        /// </summary>
        public void cancelImageThumbnailJob()
        {
            Thread imagedownthred = new Thread(() =>
            {
                if (thumbnailobj != null)
                {
                    if (thumbnailobj.Imagedownloadthred != null)
                    {
                        thumbnailobj.Imagedownloadthred.CancelAsync();
                        thumbnailobj = null;
                    }
                }
            });
            imagedownthred.SetApartmentState(ApartmentState.STA);
            imagedownthred.Start();
        }

        /// <summary>
        /// Thumbnail job for the last batch of items built by UpdateNotificationUI.
        /// </summary>
        ImageThumbnail thumbnailobj = null;

        /// <summary>
        /// Builds list items from dtNotificationFeeds on the UI thread. It merges special dates
        /// into the table, sorts by updated_at descending, then creates one
        /// UcNotificationFeedControl per row from lintFinalRowCount onward whose feed_id is not
        /// already listed. Avatars for the new items are queued as one thumbnail batch.
        /// isFeedsFromUnreadNotificationTable marks every new item unread.
        /// </summary>
        public void UpdateNotificationUI(bool isFeedsFromUnreadNotificationTable)
        {
            try
            {
                // When not logged in, it switches to the logout UI and re-enables refresh without
                // touching the list.
                if (SeldaTra.Constants.loggedInState != 1)
                {
                    MainFrameControl.UpdateLogoutUI(string.Empty);
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        MainFrameControl.notificationheaderControl.imgRefresh.IsEnabled = true;
                    }));
                    return;
                }

                // Closes the contact card and stops its pending show timer, since the items it
                // points at may be replaced.
                if (PopupContactCard != null && PopupContactCard.IsOpen)
                {
                    PopupContactCard.IsOpen = false;
                }

                if (showPopUpTimer != null)
                {
                    showPopUpTimer.Stop();
                }

                MainFrameControl.emptyNotificationPanel.Visibility = Visibility.Collapsed;
                MainFrameControl.NotificationControl.notificationListView.Visibility = Visibility.Visible;

                dtStart = DateTime.Now;
                UcNotificationFeedControl FeedControl = null;
                string picsrc = string.Empty;
                string userName = string.Empty;
                string pstrBody = string.Empty;
                string notificationcontext = string.Empty;
                string pusertype = string.Empty;
                string plink = string.Empty;
                string feedid = string.Empty;
                string categorytype = string.Empty;

                setUnreadCountAndHeaderOfFeedFilter();

                // On a first-page load the loading visuals and animation timer are stopped.
                if (strLastOffset == string.Empty)
                {
                    MainFrameControl.gridFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                    MainFrameControl.lblWaitProgressBar.Visibility = Visibility.Collapsed;
                    if (MainFrameControl.showAnimationTimer != null)
                    {
                        MainFrameControl.showAnimationTimer.Stop();
                    }
                    if (MainFrameControl.selectedTab == 0)
                    {
                        MainFrameControl.gridNotification.Visibility = Visibility.Visible;
                        MainFrameControl.notificationheaderControl.Visibility = Visibility.Visible;
                        MainFrameControl.NotificationControl.Visibility = Visibility.Visible;
                        MainFrameControl.gridFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                    }
                }

                // Special-date rows are placed at the top of the table with category "SPD".
                // feed_id is the id followed by the type, so id "7" and type "X" give "7X".
                // Running this again adds the rows to the table again, but the feed_id check below
                // keeps duplicate items out of the list.
                if (dtNotificationFeeds != null && dtSpecialDates != null && dtSpecialDates.Rows.Count > 0)
                {
                    DataRow[] dtSpecialDateRows = dtSpecialDates.Select();
                    foreach (DataRow drow in dtSpecialDateRows)
                    {
                        DataRow dt = dtNotificationFeeds.NewRow();
                        dt["sender_id"] = drow["id"].ToString();
                        dt["sender_name"] = string.Empty;
                        dt["feed_id"] = drow["id"].ToString() + drow["type"].ToString();
                        dt["category"] = "SPD";
                        dt["sender_image"] = drow["image_url"];
                        dt["image_url"] = drow["image_url"];
                        dt["user_type"] = string.Empty;
                        dt["text"] = drow["notification_text"];
                        dt["notification_str"] = drow["notification_text"];
                        dt["notification_context"] = drow["title"];
                        dtNotificationFeeds.Rows.InsertAt(dt, 0);
                    }
                }
                if (dtNotificationFeeds != null)
                {
                    // The row count is taken before sorting, which is fine because sorting doesn't
                    // change it.
                    int finalRowCount = dtNotificationFeeds.Rows.Count;

                    dtNotificationFeeds.DefaultView.Sort = "updated_at DESC";
                    // ToTable makes a new sorted table and the field now points at it. Row indexes
                    // below refer to this sorted order.
                    dtNotificationFeeds = dtNotificationFeeds.DefaultView.ToTable();

                    List<ImageThumbnailList> thumbnailImageControlList = new List<ImageThumbnailList>();

                    // If the start index is past the end, the method returns here, so the later
                    // steps in it do not run for this call.
                    if (lintFinalRowCount > finalRowCount)
                    {
                        return;
                    }
                    int isUnreadFeedControlPresent = 0;
                    // Each row has its own try block, so a row that throws is logged and skipped
                    // while the remaining rows are still built.
                    for (int i = lintFinalRowCount; i < finalRowCount; i++)
                    {
                        bool isUnReadFeedFromNotificationFeedTable = false;
                        try
                        {
                            string usertype = string.Empty;
                            if (dtNotificationFeeds.Columns.Contains("user_type"))
                            {
                                usertype = dtNotificationFeeds.Rows[i]["user_type"].ToString();
                            }
                            feedid = dtNotificationFeeds.Rows[i]["feed_id"].ToString();
                            if (dtNotificationFeeds.Columns.Contains("is_read"))
                            {
                                // is_read is compared as text: "FALSE" in any case marks the row
                                // unread. If the column is missing the row counts as read.
                                string readFlag = dtNotificationFeeds.Rows[i]["is_read"].ToString();
                                if (readFlag.ToUpper() == "FALSE")
                                {
                                    isUnReadFeedFromNotificationFeedTable = true;
                                }
                            }
                            // Skips feeds already in the collection. An empty feed_id makes
                            // ISFeedPResentInCollection return false, so such rows are always
                            // added.
                            if (!ISFeedPResentInCollection(feedid))
                            {
                                FeedControl = new UcNotificationFeedControl(MainFrameControl);
                                // user_type "N" turns off the contact card for that item.
                                if (usertype.ToUpper() == "N")
                                {
                                    FeedControl.showContactCard = false;
                                }

                                if (isFeedsFromUnreadNotificationTable || isUnReadFeedFromNotificationFeedTable)
                                {
                                    FeedControl.IsUnReadFeed = true;
                                    FeedControl.imgReadUnread.Visibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    FeedControl.IsUnReadFeed = false;
                                    FeedControl.imgReadUnread.Visibility = System.Windows.Visibility.Hidden;
                                }
                                picsrc = dtNotificationFeeds.Rows[i]["image_url"].ToString();

                                string strSenderUserID = dtNotificationFeeds.Rows[i]["sender_id"].ToString();
                                // With no sender_id, the sender name is used as the key for the
                                // thumbnail and the placeholder color, and the contact card is
                                // turned off.
                                if (String.IsNullOrEmpty(strSenderUserID))
                                {
                                    strSenderUserID = dtNotificationFeeds.Rows[i]["sender_name"].ToString();
                                    FeedControl.showContactCard = false;
                                }
                                notificationcontext = Helper.GetSpecialCharactersFromString(dtNotificationFeeds.Rows[i]["notification_context"].ToString());

                                // The body is notification_str, or notification_context when that
                                // column is missing or the value is empty.
                                if (dtNotificationFeeds.Columns.Contains("notification_str"))
                                {
                                    pstrBody = Helper.GetSpecialCharactersFromString(dtNotificationFeeds.Rows[i]["notification_str"].ToString());
                                    if (pstrBody == string.Empty)
                                    {
                                        pstrBody = notificationcontext;
                                    }
                                }
                                else
                                {
                                    pstrBody = notificationcontext;
                                }

                                userName = Helper.GetSpecialCharactersFromString(dtNotificationFeeds.Rows[i]["sender_name"].ToString());

                                // When the context doesn't contain the sender name, a trailing
                                // space is added to the name. For example "Ann" with context
                                // "liked your post" becomes "Ann ". If the context contains "Ann",
                                // or the name is empty (IndexOf returns 0), nothing changes.
                                int headercontext = notificationcontext.IndexOf(userName);
                                if (headercontext == -1)
                                {
                                    userName = userName + " ";
                                }

                                plink = dtNotificationFeeds.Rows[i]["mlink"].ToString();
                                feedid = dtNotificationFeeds.Rows[i]["feed_id"].ToString();
                                if (dtNotificationFeeds.Columns.Contains("category"))
                                {
                                    categorytype = dtNotificationFeeds.Rows[i]["category"].ToString();
                                }

                                if (dtNotificationFeeds.Columns.Contains("id"))
                                {
                                    FeedControl.Id = dtNotificationFeeds.Rows[i]["id"].ToString();
                                }
                                FeedControl.FeedMLink = plink;
                                FeedControl.FeedId = feedid;
                                FeedControl.StrFeedCategory = categorytype;
                                string COOKIE = SeldaTra.Constants.COOKIE;
                                // Click and hover handlers are attached here. ClearList removes
                                // them again before it disposes the item.
                                FeedControl.CustomNotificationClicked += new UcNotificationFeedControl.CustomnotificationClickedHandler(notificationControl_CustomNotificationClicked);
                                FeedControl.UserImage.MouseEnter += new MouseEventHandler(UserImageMouseEnter);
                                FeedControl.UserImage.MouseLeave += new MouseEventHandler(UserImageMouseLeave);
                                FeedControl.TabProfilePlaceHolderGrid.MouseEnter += new MouseEventHandler(UserImageMouseEnter);
                                FeedControl.TabProfilePlaceHolderGrid.MouseLeave += new MouseEventHandler(UserImageMouseLeave);

                                // The item is queued for the shared thumbnail batch started after
                                // the loop, not loaded one by one.
                                ImageThumbnailList imageThumbnailControl = new ImageThumbnailList();
                                imageThumbnailControl.ImageControl = FeedControl.UserImage;
                                imageThumbnailControl.SenderUserId = strSenderUserID;
                                imageThumbnailControl.SenderUserProfileImageURL = picsrc;
                                imageThumbnailControl.userControl = FeedControl;
                                thumbnailImageControlList.Add(imageThumbnailControl);

                                string has_default_photo = string.Empty;
                                string gridProfileImageVisibility = string.Empty;
                                string chatScreenname = string.Empty;
                                // Looks the sender up in the chat colleague table. Single quotes
                                // are doubled for the DataTable.Select filter, so an id O'Brien
                                // becomes O''Brien inside the quoted literal.
                                if (strSenderUserID != string.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                                {
                                    DataRow[] foundDataRow = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + strSenderUserID.Replace("'", "''") + "' and chatconversation_type='chat'");
                                    if (foundDataRow.Length > 0)
                                    {
                                        has_default_photo = foundDataRow[0]["has_default_photo"].ToString();
                                        gridProfileImageVisibility = foundDataRow[0]["gridProfileImageVisibility"].ToString().ToUpper();
                                        chatScreenname = foundDataRow[0]["chatScreenname"].ToString().ToUpper();
                                    }
                                }

                                if (chatScreenname == string.Empty)
                                {
                                    chatScreenname = userName;
                                }

                                long sumOftheNumbers = 0;
                                /* When user changes his profile picture has_defaul_photo will be updated as false by server
                                 so images are downloaded automatically */
                                if (has_default_photo == string.Empty || has_default_photo.ToUpper() == "TRUE" || gridProfileImageVisibility.ToUpper() == "Collapsed".ToUpper())
                                {
                                    FeedControl.TabProfilePlaceHolderGrid.Visibility = Visibility.Visible;
                                    FeedControl.gridProfileImage.Visibility = Visibility.Collapsed;
                                    // The brush key is "profilePlaceHolderGridColor" followed by
                                    // Helper.getSumOfDigits' result converted to Int16. A key that
                                    // doesn't exist makes FindResource throw, and the row's catch
                                    // block logs it and skips the row.
                                    sumOftheNumbers = Helper.getSumOfDigits(strSenderUserID);
                                    FeedControl.TabProfilePlaceHolderGrid.Background = (SolidColorBrush)MainFrameControl.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sumOftheNumbers));

                                    var place_name = chatScreenname;
                                    String test = Helper.GetUserNameForPlaceHolder(place_name, "chat");
                                    FeedControl.profilePlaceHolderName.Text = test;
                                }
                                else
                                {
                                    FeedControl.TabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
                                    FeedControl.gridProfileImage.Visibility = Visibility.Visible;
                                }
                                // Leading whitespace is trimmed only after the name check above
                                // has used the context.
                                notificationcontext = notificationcontext.TrimStart();
                                // GET MENTION TAGS
                                if (ldsNotificationDataSet.Tables.Contains("mention_tags"))
                                {
                                    MainFrameControl.MentionTagsFromNotifications = ldsNotificationDataSet.Tables["mention_tags"].AsEnumerable().GroupBy(r => r.Field<string>("id")).Select(g => g.First()).CopyToDataTable();
                                }

                                string updatedTime = string.Empty;
                                if (dtNotificationFeeds.Columns.Contains("updated_at"))
                                {
                                    updatedTime = dtNotificationFeeds.Rows[i]["updated_at"].ToString();
                                }

                                // The header is built from name, body, context, sender id, image
                                // URL and updated_at. updated_at is empty when that column is
                                // missing.
                                FeedControl.CreateNotificationBodyControl(userName, pstrBody, notificationcontext, string.Empty, strSenderUserID, picsrc, true, updatedTime);
                                // Placement rule: an SPD item that is not in
                                // mstrSpeicalEventDateDictionary goes to the top with a close
                                // icon, a plain cursor, no read marker, no contact card and no
                                // browser opening. Other unread items go to the end.
                                if (isUnReadFeedFromNotificationFeedTable)
                                {
                                    if (categorytype == "SPD" && !MainFrameControl.mstrSpeicalEventDateDictionary.ContainsKey(FeedControl.FeedId))
                                    {
                                        FeedControl.showContactCard = false;
                                        FeedControl.donotOpenBrowser = true;
                                        FeedControl.imgReadUnread.Visibility = Visibility.Collapsed;
                                        FeedControl.imgCloseEvent.Visibility = Visibility.Visible;
                                        FeedControl.imgCloseEvent.Cursor = Cursors.Arrow;
                                        notificationControlCollection.Insert(0, FeedControl);
                                    }
                                    else
                                    {
                                        notificationControlCollection.Add(FeedControl);
                                        isUnreadFeedControlPresent++;
                                    }
                                }
                                else
                                {
                                    if (categorytype == "SPD" && !MainFrameControl.mstrSpeicalEventDateDictionary.ContainsKey(FeedControl.FeedId))
                                    {
                                        FeedControl.showContactCard = false;
                                        FeedControl.donotOpenBrowser = true;
                                        FeedControl.imgReadUnread.Visibility = Visibility.Collapsed;
                                        FeedControl.imgCloseEvent.Visibility = Visibility.Visible;
                                        FeedControl.imgCloseEvent.Cursor = Cursors.Arrow;
                                        notificationControlCollection.Insert(0, FeedControl);
                                    }
                                    else if (categorytype != "SPD")
                                        notificationControlCollection.Add(FeedControl);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Helper.WriteToLogFile("UpdateNotificationUI ex_::" + e.Message, LoggingLevel.Error, null, true);
                        }
                    }

                    // A new thumbnail job is started for this batch. The previous job is not
                    // cancelled here; cancelImageThumbnailJob does that.
                    thumbnailobj = null;
                    thumbnailobj = new ImageThumbnail(thumbnailImageControlList, MainFrameControl);
                    thumbnailobj.CallBacgroundThredtoSetThumbnail();

                    if (MainFrameControl.showAnimationTimer != null)
                    {
                        MainFrameControl.showAnimationTimer.Stop();
                    }
                }

                // A first-page load scrolls back to the newest item.
                if (strLastOffset == string.Empty && notificationListView.Items.Count > 0)
                {
                    notificationListView.ScrollIntoView(notificationListView.Items[0]);
                }

                // Clears the fetching label and recomputes the mark-all menu from the items now
                // listed.
                stopFetchAnimation();
                setMarkAllAsReadMenu();
                this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                {
                    MainFrameControl.notificationheaderControl.imgRefresh.IsEnabled = true;
                }));
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("UpdateNotificationUI Main Ex_::" + e.Message, LoggingLevel.Error, null, true);
                stopFetchAnimation();
            }
        }

        /// <summary>
        /// "0" hides the header badge. The text is set before hiding in one case and after showing
        /// in the other, so the badge never shows stale text.
        /// </summary>
        private void setUnreadCountAndHeaderOfFeedFilter()
        {
            {
                if (UnreadNotificationcount == "0")
                {
                    SetUnreadFeedsCountText(UnreadNotificationcount.ToString());
                    MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = System.Windows.Visibility.Visible;
                    SetUnreadFeedsCountText(UnreadNotificationcount.ToString());
                }
            }
        }

        /// <summary>
        /// Hides the "fetching" label shown for next-page loads. An exception is only logged.
        /// </summary>
        public void stopFetchAnimation()
        {
            try
            {
                lblFetching.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("stopFetchAnimation Main Ex_::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        #endregion Update UI

        #region (Event handler for Mark Read)

        /// <summary>
        /// Handles both the normal and the popup mark-read events by removing itself from both.
        /// Removing a handler that was never added changes nothing. Depending on the reply it
        /// updates the counters or marks the feed unread again.
        /// </summary>
        public void OnMarkFeedAsRead(object sender)
        {
            SoldaFen lobjRequest = (SoldaFen)sender;
            string response = lobjRequest.requestData.strResponse;
            lobjRequest.mobjConnector.markFeedAsReadResponseEvent -= new FenroDorJsonConnector.NotifymarkFeedAsReadResponseEvent(OnMarkFeedAsRead);
            lobjRequest.mobjConnector.markFeedAsReadFromPopupResponseEvent -= new FenroDorJsonConnector.NotifymarkFeedAsReadFromPopupResponseEvent(OnMarkFeedAsRead);

            MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();

            FenroDorJsonConnector mobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

            // For an error reply, only a suspended domain or deactivated user is acted on, with a
            // logout. Other error replies leave the item marked read.
            if (response != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
            {
                DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(response);
                bool domainExpired = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                if (domainExpired)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        UpdateNotificationUIDelegate d = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                        d.BeginInvoke(null, null);
                        MainFrameControl.getErrorMessageString(tempDataSet);
                    }));
                }
            }
            else if (response != string.Empty && response != "Error")
            {
                // Parsed through a new connector, not the one that made the request.
                ldsNotificationDataSet = mobjConnector.GetDataSetFromJSON(response);
                // Counters come from unread_counts. The badge and menu are then updated on the UI
                // thread.
                if (ldsNotificationDataSet.Tables["unread_counts"] != null)
                {
                    DataTable notificationCountTable = ldsNotificationDataSet.Tables["unread_counts"];
                    SetAllFeedFilterUnreadCounterValues(notificationCountTable);

                    this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                        {
                            setAllFeedFilterUnreadCounterValuesToUI();
                        }));
                }

                // A reply without a feed table puts the feed back to unread.
                if (ldsNotificationDataSet.Tables["feed"] == null)
                {
                    MarkasUNReadFeedID(lobjRequest.requestData.strFeedIDForMarkRead);
                }
            }
            else
            {
                // An empty reply or the literal "Error" also puts the feed back to unread.
                MarkasUNReadFeedID(lobjRequest.requestData.strFeedIDForMarkRead);
            }
            lobjRequest.nullifySoldaFenDataObject(lobjRequest);
        }

        /// <summary>
        /// Sets the header count text. Any exception is ignored.
        /// </summary>
        private void SetUnreadFeedsCountText(string countValue)
        {
            try
            {
                MainFrameControl.headertabUserControl.SetNotificationCount(countValue);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Marks the item read on screen first and then asks the server, so the marker disappears
        /// at once. OnMarkFeedAsRead undoes the change for a failed reply, and the catch block
        /// undoes it if sending throws. Both paths return false, so the result is seen through
        /// those handlers.
        /// </summary>
        public bool markasReadClicked(UcNotificationFeedControl feedcontrol, string screenName)
        {
            try
            {
                MarkasReadFeedID(feedcontrol.FeedId, feedcontrol.Id);
                FenroDorJsonConnector mobjConnector = null;
                {
                    {
                        string response = string.Empty;
                        string readMarkJson = string.Empty;
                        string markAsReadOrUnreadFeed = string.Empty;
                        mobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                        {
                            if (IsReadUnreadNotification)
                            {
                                // Counted only in read/unread mode, where the scroll handler
                                // subtracts it from the paging offset.
                                FeedsCountToBeRead++;
                            }
                            // Requests from the popup screen go through their own response event.
                            // OnMarkFeedAsRead handles both.
                            if (screenName.Equals("PopupControlScreen"))
                            {
                                mobjConnector.markFeedAsReadFromPopupResponseEvent += new FenroDorJsonConnector.NotifymarkFeedAsReadFromPopupResponseEvent(OnMarkFeedAsRead);
                            }
                            else
                            {
                                mobjConnector.markFeedAsReadResponseEvent += new FenroDorJsonConnector.NotifymarkFeedAsReadResponseEvent(OnMarkFeedAsRead);
                            }

                            // The notification Id is used when present, and FeedId otherwise. With
                            // neither, no request is sent and the item stays marked read on
                            // screen.
                            if ((feedcontrol.Id != null && feedcontrol.Id != string.Empty))
                            {
                                mobjConnector.markNotificationAsRead(feedcontrol.Id, screenName);
                            }
                            else
                            {
                                if (feedcontrol.FeedId != null && feedcontrol.FeedId != string.Empty)
                                    mobjConnector.markFeedAsRead(feedcontrol.FeedId, screenName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MarkasUNReadFeedID(feedcontrol.FeedId);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same as the overload above for callers that only have ids. It uses the normal response
        /// event and an empty screen name.
        /// </summary>
        public bool markasReadClicked(string FeedId, string Id)
        {
            try
            {
                MarkasReadFeedID(FeedId, Id);
                FenroDorJsonConnector mobjConnector = null;
                {
                    {
                        string response = string.Empty;
                        string readMarkJson = string.Empty;
                        string markAsReadOrUnreadFeed = string.Empty;
                        mobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                        {
                            if (IsReadUnreadNotification)
                            {
                                FeedsCountToBeRead++;
                            }

                            mobjConnector.markFeedAsReadResponseEvent += new FenroDorJsonConnector.NotifymarkFeedAsReadResponseEvent(OnMarkFeedAsRead);

                            if ((Id != null && Id != string.Empty))
                            {
                                mobjConnector.markNotificationAsRead(Id, string.Empty);
                            }
                            else
                            {
                                if (FeedId != null && FeedId != string.Empty)
                                    mobjConnector.markFeedAsRead(FeedId, string.Empty);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MarkasUNReadFeedID(FeedId);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Matches items in the main frame's NotificationControl list by FeedID when it has one,
        /// and otherwise by notification Id, then clears their unread marker. The message view is
        /// also told, with FeedID even when that is empty.
        /// </summary>
        public void MarkasReadFeedID(string FeedID, string NotificationID)
        {
            IEnumerable<UcNotificationFeedControl> Feednotification;
            if (!string.IsNullOrEmpty(FeedID))
            {
                Feednotification = MainFrameControl.NotificationControl.notificationControlCollection.Where(feeds => feeds.FeedId == FeedID.ToString());
                MarkUnread(Feednotification);
            }
            else
            {
                Feednotification = MainFrameControl.NotificationControl.notificationControlCollection.Where(feeds => feeds.Id == NotificationID.ToString());
                MarkUnread(Feednotification);
            }

            if (MainFrameControl.NotificationControlMessage != null)
            {
                MainFrameControl.NotificationControlMessage.ReadMessage(FeedID);
            }
        }

        /// <summary>
        /// Despite its name this puts items into the read state: IsUnReadFeed becomes false and the
        /// marker is collapsed. ToList runs the query first, and the loop then runs it again.
        /// </summary>
        private void MarkUnread(IEnumerable<UcNotificationFeedControl> Feednotification)
        {
            try
            {
                var asList = Feednotification.ToList();
                if (Feednotification != null)
                {
                    foreach (UcNotificationFeedControl FeedControl in Feednotification)
                    {
                        FeedControl.IsUnReadFeed = false;
                        FeedControl.imgReadUnread.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MarkUnread " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Marks the feed as unread.
        /// </summary>
        /// <param name="FeedID"></param>
        public void MarkasUNReadFeedID(string FeedID)
        {
            // Queued on the dispatcher, so response threads can call it. Items are matched only by
            // FeedId, and the message view is told the same id.
            this.Dispatcher.BeginInvoke((Action)delegate()
            {
                IEnumerable<UcNotificationFeedControl> Feednotification = MainFrameControl.NotificationControl.notificationControlCollection.Where(feeds => feeds.FeedId == FeedID.ToString());

                var asList = Feednotification.ToList();
                if (Feednotification != null)
                {
                    foreach (UcNotificationFeedControl FeedControl in Feednotification)
                    {
                        FeedControl.IsUnReadFeed = true;
                        FeedControl.imgReadUnread.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                if (MainFrameControl.NotificationControlMessage != null)
                {
                    MainFrameControl.NotificationControlMessage.ReadMessage(FeedID);
                }
            });
        }

        #endregion (Event handler for Mark Read)

        #region Event handler for Mark All Feed As Read

        /// <summary>
        /// Handles the mark-all answer. After a success with unread_counts it updates the counters
        /// and then calls the header refresh, which reloads the list so items show the new read
        /// state. Nothing is changed on screen before the reply.
        /// </summary>
        public void OnMarkAllFeedsAsRead(object sender)
        {
            SoldaFen lobjRequest = (SoldaFen)sender;
            lobjRequest.mobjConnector.MarkAllFeedsAsReadResponseEvent -= new FenroDorJsonConnector.NotifyMarkAllFeedsAsReadResponseEvent(OnMarkAllFeedsAsRead);
            string response = lobjRequest.requestData.strResponse;

            MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();

            // An error reply is acted on only for a suspended domain or deactivated user.
            if (response != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
            {
                DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(response);
                bool domainExpired = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                if (domainExpired)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        UpdateNotificationUIDelegate d = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                        d.BeginInvoke(null, null);
                        MainFrameControl.getErrorMessageString(tempDataSet);
                    }));
                }
            }
            else if (response != string.Empty && response != "Error")
            {
                FenroDorJsonConnector mobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                ldsNotificationDataSet = mobjConnector.GetDataSetFromJSON(response);
                if (ldsNotificationDataSet.Tables["unread_counts"] != null)
                {
                    DataTable notificationCountTable = ldsNotificationDataSet.Tables["unread_counts"];
                    SetAllFeedFilterUnreadCounterValues(notificationCountTable);

                    this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        setAllFeedFilterUnreadCounterValuesToUI();
                        MainFrameControl.notificationheaderControl.mnuRefresh_Click(null, null);
                    }));
                }
            }
            lobjRequest.nullifySoldaFenDataObject(lobjRequest);
        }

        /// <summary>
        /// Joins the FeedIds of unread, non-SPD items in the loaded collection with commas, for
        /// example "a,b" for feeds a and b, and sends them in one request. When nothing qualifies,
        /// no request is sent.
        /// </summary>
        public void mnumarlAllReadclicked()
        {
            string FeedId = string.Empty;
            foreach (UcNotificationFeedControl control in notificationControlCollection)
            {
                if (control.IsUnReadFeed && control.StrFeedCategory != "SPD")
                {
                    if (FeedId == string.Empty)
                        FeedId = control.FeedId;
                    else
                        FeedId = FeedId + "," + control.FeedId;
                    // Counted for every feed in the batch, whatever the value of
                    // IsReadUnreadNotification.
                    FeedsCountToBeRead++;
                }
            }
            {
                if (FeedId != string.Empty)
                {
                    FenroDorJsonConnector mobjConnector = null;
                    {
                        {
                            mobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                            {
                                {
                                    mobjConnector.MarkAllFeedsAsReadResponseEvent += new FenroDorJsonConnector.NotifyMarkAllFeedsAsReadResponseEvent(OnMarkAllFeedsAsRead);
                                    mobjConnector.markAllFeedsAsRead(FeedId);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables the mark-all menu and icon when at least one loaded item is unread, and shows "n
        /// OF total". The total comes from the header count's Tag.
        /// </summary>
        public void setMarkAllAsReadMenu()
        {
            bool readFlag = false;
            long unreadCount = 0;

            foreach (var v in notificationControlCollection)
            {
                if (v.IsUnReadFeed)
                {
                    readFlag = true;
                    unreadCount++;
                }
            }

            if (readFlag)
            {
                MainFrameControl.notificationheaderControl.mnuallasread.IsEnabled = true;
                MainFrameControl.notificationheaderControl.mnuallasread.Opacity = 1.0;
                MainFrameControl.notificationheaderControl.imgMarkAllAsRead.IsEnabled = true;
                MainFrameControl.notificationheaderControl.imgMarkAllAsRead.Opacity = 1.0;

                long totalfeedcount = 0;
                if (MainFrameControl.headertabUserControl.UnreadFeedsCount.Tag != null
                    && MainFrameControl.headertabUserControl.UnreadFeedsCount.Tag.ToString() != string.Empty)
                {
                    totalfeedcount = Convert.ToInt64(MainFrameControl.headertabUserControl.UnreadFeedsCount.Tag.ToString());
                }
                // With 3 unread items loaded and Tag "10" the text is "MARK 3 OF 10 AS READ". When
                // loaded unread is not below the total, or the Tag is missing and the total is 0,
                // the text is "MARK THIS PAGE AS READ".
                if (unreadCount != 0 && unreadCount < totalfeedcount)
                {
                    MainFrameControl.notificationheaderControl.imgMarkAllAsRead.ToolTip = "MARK " + unreadCount + " OF " + totalfeedcount + " AS READ";
                    MainFrameControl.notificationheaderControl.mnuallasread.Header = "MARK " + unreadCount + " OF " + totalfeedcount + " AS READ";
                }
                else
                {
                    MainFrameControl.notificationheaderControl.imgMarkAllAsRead.ToolTip = "MARK THIS PAGE AS READ";
                    MainFrameControl.notificationheaderControl.mnuallasread.Header = "MARK THIS PAGE AS READ";
                }
            }
            else
            {
                // With no unread items the controls are dimmed to half opacity and the menu is
                // disabled.
                MainFrameControl.notificationheaderControl.mnuallasread.IsEnabled = false;
                MainFrameControl.notificationheaderControl.mnuallasread.Opacity = 0.50;
                MainFrameControl.notificationheaderControl.mnuallasread.Header = "MARK THIS PAGE AS READ";
                MainFrameControl.notificationheaderControl.imgMarkAllAsRead.Opacity = 0.50;
                MainFrameControl.notificationheaderControl.imgMarkAllAsRead.ToolTip = "No unread notifications";
            }
        }

        #endregion Event handler for Mark All Feed As Read (Public)

        #region Contact Card Hover

        /// <summary>
        /// The hovered element's Tag holds its feed item; the Image and the placeholder Border are
        /// the two sender types handled. Leaving starts the 500 ms hide timer, not an immediate
        /// close.
        /// </summary>
        public void UserImageMouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                Image userImage = sender as Image;
                if (userImage != null)
                {
                    NotificationFeedControl = (UcNotificationFeedControl)userImage.Tag;
                }
                else
                {
                    Border placeHolder = sender as Border;
                    if (placeHolder != null)
                    {
                        NotificationFeedControl = (UcNotificationFeedControl)placeHolder.Tag;
                    }
                }
                StartHideTimer();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UserImageMouseLeave " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Closes any open card, records the hovered item from the sender's Tag, and (re)starts the
        /// 500 ms show timer, so the card opens only after the pointer stays on the avatar. If the
        /// sender is neither an Image nor a Border, the previous item stays current.
        /// </summary>
        public void UserImageMouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                lock (lockMouseEnter)
                {
                    try
                    {
                        if (PopupContactCard != null && PopupContactCard.IsOpen)
                        {
                            PopupContactCard.IsOpen = false;
                        }
                        Image userImage = sender as Image;
                        if (userImage != null)
                        {
                            NotificationFeedControl = (UcNotificationFeedControl)userImage.Tag;
                        }
                        else
                        {
                            Border placeHolder = sender as Border;
                            if (placeHolder != null)
                            {
                                NotificationFeedControl = (UcNotificationFeedControl)placeHolder.Tag;
                            }
                        }
                        if (NotificationFeedControl.showContactCard)
                        {
                            if (showPopUpTimer != null)
                            {
                                showPopUpTimer.Stop();
                            }
                            // The show timer is created once and reused. Dispose removes its Tick
                            // handler.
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
                        Helper.WriteToLogFile("UserImageMouseEnter Lock" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UserImageMouseEnter " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Run by the hide timer. The card stays open while the pointer is inside it (inPopup), so
        /// moving from the avatar onto the card keeps it visible.
        /// </summary>
        public void ContactCardClosePopUp()
        {
            try
            {
                if (hidePopUpTimer != null)
                {
                    hidePopUpTimer.Stop();
                }
                if (!inPopup && PopupContactCard != null && PopupContactCard.IsOpen)
                {
                    PopupContactCard.IsOpen = false;
                }
                ProgressBar.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl ContactCardClosePopUp " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        #endregion Contact Card Hover

        #region Runtime Notifications

        /// <summary>
        /// Adds a pushed notification. Any item with the same FeedId is removed first, so an update
        /// moves to the top. The new item goes right after the SPD items: with two SPD items it is
        /// inserted at index 2. The header count shows "New".
        /// </summary>
        public void AddRuntimeNotification(UcNotificationFeedControl uc1)
        {
            RemoveFeedIfPResent(uc1.FeedId);
            int spdCount = GetSPDCount(notificationControlCollection);
            notificationControlCollection.Insert(spdCount, uc1);
            // Hides the empty-state panel if it was showing, since the list now has an item.
            if (notificationControlCollection.Count > 0 && MainFrameControl.emptyNotificationPanel.Visibility == Visibility.Visible)
            {
                MainFrameControl.emptyNotificationPanel.Visibility = Visibility.Collapsed;
                lblZeroNotification.Visibility = Visibility.Collapsed;
                MainFrameControl.NotificationControl.notificationListView.Visibility = Visibility.Visible;
            }
            uc1.UserImage.MouseEnter += new MouseEventHandler(UserImageMouseEnter);
            uc1.UserImage.MouseLeave += new MouseEventHandler(UserImageMouseLeave);
            uc1.TabProfilePlaceHolderGrid.MouseEnter += new MouseEventHandler(UserImageMouseEnter);
            uc1.TabProfilePlaceHolderGrid.MouseLeave += new MouseEventHandler(UserImageMouseLeave);
            lblZeroNotification.Visibility = Visibility.Collapsed;
            MainFrameControl.headertabUserControl.SetNotificationCount("New");
        }

        /// <summary>
        /// Same as AddRuntimeNotification but matches existing items by notification Id. The zero
        /// label is hidden only inside the empty-panel branch here.
        /// </summary>
        public void AddRuntimeNotification_PureNotification(UcNotificationFeedControl uc1)
        {
            RemoveFeedIfPResent_PureNotification(uc1.Id);
            int spdCount = GetSPDCount(notificationControlCollection);
            notificationControlCollection.Insert(spdCount, uc1);
            if (notificationControlCollection.Count > 0 && MainFrameControl.emptyNotificationPanel.Visibility == Visibility.Visible)
            {
                MainFrameControl.emptyNotificationPanel.Visibility = Visibility.Collapsed;
                lblZeroNotification.Visibility = Visibility.Collapsed;
                MainFrameControl.NotificationControl.notificationListView.Visibility = Visibility.Visible;
            }
            uc1.UserImage.MouseEnter += new MouseEventHandler(UserImageMouseEnter);
            uc1.UserImage.MouseLeave += new MouseEventHandler(UserImageMouseLeave);
            uc1.TabProfilePlaceHolderGrid.MouseEnter += new MouseEventHandler(UserImageMouseEnter);
            uc1.TabProfilePlaceHolderGrid.MouseLeave += new MouseEventHandler(UserImageMouseLeave);
            MainFrameControl.headertabUserControl.SetNotificationCount("New");
        }

        /// <summary>
        /// Counts items whose category is "SPD" in any case, wherever they sit in the list. An item
        /// with a null category throws, and the count reached so far is returned.
        /// </summary>
        public int GetSPDCount(ObservableCollection<UcNotificationFeedControl> notificationControlCollection)
        {
            int spdCount = 0;
            try
            {
                for (int i = 0; i < notificationControlCollection.Count; i++)
                {
                    if (notificationControlCollection[i].StrFeedCategory.ToUpper() == "SPD")
                    {
                        spdCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl GetSPDCount " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            return spdCount;
        }

        /// <summary>
        /// Removes every item with this FeedId. The matches are copied to a list first, because
        /// removing items while a live Where query over the same collection is being enumerated
        /// would throw.
        /// </summary>
        public void RemoveFeedIfPResent(string feedID)
        {
            try
            {
                IEnumerable<UcNotificationFeedControl> Feednotification = notificationControlCollection.Where(feeds => feeds.FeedId == feedID);
                if (Feednotification != null)
                {
                    List<UcNotificationFeedControl> asList = Feednotification.ToList();
                    if (asList != null)
                    {
                        for (int i = 0; i < asList.Count; i++)
                        {
                            UcNotificationFeedControl feedControl = asList[i];
                            notificationControlCollection.Remove(feedControl);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl RemoveFeedIfPResent " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Same removal keyed by notification Id.
        /// </summary>
        public void RemoveFeedIfPResent_PureNotification(string Id)
        {
            try
            {
                IEnumerable<UcNotificationFeedControl> Feednotification = notificationControlCollection.Where(feeds => feeds.Id == Id);
                if (Feednotification != null)
                {
                    List<UcNotificationFeedControl> asList = Feednotification.ToList();
                    if (asList != null)
                    {
                        for (int i = 0; i < asList.Count; i++)
                        {
                            UcNotificationFeedControl feedControl = asList[i];
                            notificationControlCollection.Remove(feedControl);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl RemoveFeedIfPResent " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Returns false for an empty id, so items without a feed id are never treated as
        /// duplicates.
        /// </summary>
        public bool ISFeedPResentInCollection(string feedID)
        {
            try
            {
                if (string.IsNullOrEmpty(feedID))
                {
                    return false;
                }
                IEnumerable<UcNotificationFeedControl> Feednotification = notificationControlCollection.Where(feeds => feeds.FeedId == feedID);
                if (Feednotification != null)
                {
                    List<UcNotificationFeedControl> asList = Feednotification.ToList();
                    if (asList != null && asList.Count > 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl RemoveFeedIfPResent " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// Queued on the dispatcher. It rewrites the placeholder initials of every item from this
        /// sender.
        /// </summary>
        internal void UpdateUserName(string strUserId, string userName, string type)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        foreach (UcNotificationFeedControl feedControl in notificationControlCollection)
                        {
                            if (feedControl.SenderUserId == strUserId)
                            {
                                string placeHolderName = Helper.GetUserNameForPlaceHolder(userName, "chat");
                                feedControl.profilePlaceHolderName.Text = placeHolderName;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile(" UC_NotificationFeedControl UpdateUserName " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl UpdateUserName " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Queued on the dispatcher, so the optional download through
        /// ImageThumbnail.DownlodChatImage also runs on the UI thread. Items from this sender get
        /// the new image or the default pack image, and a real image replaces a visible
        /// placeholder.
        /// </summary>
        public void UpdateUserImage(string id, string imageurl, bool pDownloadImageFlag = false)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    string imagePath = string.Empty;
                    if (pDownloadImageFlag)
                    {
                        imagePath = ImageThumbnail.DownlodChatImage(id, imageurl);
                    }
                    else
                    {
                        imagePath = imageurl;
                    }
                    foreach (UcNotificationFeedControl feedControl in notificationControlCollection)
                    {
                        if (feedControl.SenderUserId == id)
                        {
                            if (imagePath == null || imagePath == string.Empty)
                            {
                                feedControl.UserImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.Absolute));
                            }
                            else if (feedControl.UserImage != null)
                            {
                                feedControl.UserImage.Source = new BitmapImage(new Uri(imagePath, UriKind.Absolute));
                            }

                            // IsProfileImageSet is false only when the path equals the constant
                            // default image path.
                            if (imagePath == SeldaTra.Constants.STR_DEFAULT_IMAGE_PATH)
                            {
                                feedControl.IsProfileImageSet = false;
                            }
                            else
                            {
                                feedControl.IsProfileImageSet = true;
                            }

                            if (feedControl.IsProfileImageSet && feedControl.TabProfilePlaceHolderGrid.Visibility == Visibility.Visible)
                            {
                                feedControl.TabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
                                feedControl.gridProfileImage.Visibility = Visibility.Visible;
                                feedControl.IsProfileImageSet = true;
                            }
                        }
                    }
                    // After a download the chat screen gets the new path too, and the message view
                    // is updated after the try block, even when it failed.
                    if (pDownloadImageFlag && MainFrameControl.tabchatscreen != null)
                    {
                        MainFrameControl.tabchatscreen.setProfileImagesInChatScreen(imagePath);
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UCNotificationFeedList UpdateUserImage Ex::" + ex.Message, LoggingLevel.Info);
                }
                if (MainFrameControl.NotificationControlMessage != null)
                {
                    MainFrameControl.NotificationControlMessage.UpdateUserImage(id, imageurl, pDownloadImageFlag);
                }
            }));
        }

        #endregion Runtime Notifications

        #region Timer Delegates (Private)

        /// <summary>
        /// When the timer fires while logged in, it hides the server-down grid and calls the
        /// header's refresh handler to reload the list.
        /// </summary>
        private void GetNotificationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("Inside GetNotificationTimer_Tick ----", LoggingLevel.Info);
                if (SeldaTra.Constants.loggedInState == 1)
                {
                    gridServerDown.Visibility = Visibility.Collapsed;
                    if (MainFrameControl.notificationheaderControl != null)
                    {
                        MainFrameControl.notificationheaderControl.mnuRefresh_Click(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetNotificationTimer_Tick " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        #endregion Timer Delegates (Private)

        #region Logout (Public)

        /// <summary>
        /// Used at logout. It empties the tables, clears the static references shared by every
        /// instance, removes window, collection, timer and window-close handlers, clears the items,
        /// and disposes the last DataSet.
        /// </summary>
        public void Dispose()
        {
            if (dtNotificationFeeds != null)
            {
                dtNotificationFeeds.Clear();
            }
            if (dtSpecialDates != null)
            {
                dtSpecialDates.Clear();
            }

            Feedcontrolenter = null;
            NotificationGrid = null;
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.StateChanged -= new EventHandler(MainWindow_StateChanged);
                Application.Current.MainWindow.LocationChanged -= new EventHandler(MainWindow_LocationChanged);
            }
            if (notificationListView != null && notificationListView.Items != null && notificationListView.Items != null)
            {
                ((INotifyCollectionChanged)notificationListView.Items).CollectionChanged -= UC_NotificationFeedsList_CollectionChanged;
            }
            if (hidePopUpTimer != null)
            {
                hidePopUpTimer.Tick -= Stop_Tick;
            }
            if (showPopUpTimer != null)
            {
                showPopUpTimer.Tick -= showPopUpTimer_Tick;
                showPopUpTimer = null;
            }
            if (MainFrameControl.OtherUserProfileWindow != null)
            {
                MainFrameControl.OtherUserProfileWindow.Closed -= new EventHandler(profile_Closed);
            }
            if (composewindow != null)
            {
                composewindow.Closed -= new EventHandler(composewindow_Closed);
            }

            ObservableCollection<UcNotificationFeedControl> notificationListSourceItems;
            // The bound collection is cleared again on a later dispatcher pass. It is normally
            // notificationControlCollection itself, so that pass finds it already empty.
            notificationListSourceItems = notificationListView.ItemsSource as ObservableCollection<UcNotificationFeedControl>;
            if (notificationListSourceItems != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ClearList(notificationListSourceItems);
                    notificationListSourceItems = null;
                }));
            }
            ClearList(notificationControlCollection);

            ((INotifyCollectionChanged)notificationListView.Items).CollectionChanged -= UC_NotificationFeedsList_CollectionChanged;

            // ItemLoadAnimation is static, so this also drops the storyboard for other instances.
            if (ItemLoadAnimation != null) ItemLoadAnimation = null;

            if (ldsNotificationDataSet != null)
            {
                ldsNotificationDataSet.Dispose();
                ldsNotificationDataSet = null;
            }
            if (showAnimationTimer != null)
            {
                showAnimationTimer.IsEnabled = false;
                showAnimationTimer = null;
            }
            if (MainFrameControl != null)
            {
                MainFrameControl.chatColleaguesListControl.ColleaguesFetched -= new UC_ChatColleaguesList.ColleaguesListFetched(ChatColleaguesListControlColleaguesFetched);
            }
        }

        #endregion Logout (Public)

        #region UI events

        /// <summary>
        /// Only additions are handled. The work waits until SystemIdle so the list view has
        /// generated containers. Items without a container, such as virtualized ones, are skipped.
        /// </summary>
        private void UC_NotificationFeedsList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UcNotificationFeedControl NotificationFeedControl = null;
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count > 0)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        ListViewItem newListItem = notificationListView.ItemContainerGenerator.ContainerFromItem(e.NewItems[i]) as ListViewItem;
                        if (newListItem != null)
                        {
                            NotificationFeedControl = e.NewItems[i] as UcNotificationFeedControl;
                            notificationListView.ScrollIntoView(newListItem);
                            AnimateItemLoad(NotificationFeedControl, newListItem);
                        }
                    }
                }), DispatcherPriority.SystemIdle);
            }
        }

        /// <summary>
        /// Points the shared storyboard at this container and starts it. The first call loads
        /// "ItemLoad" from the item's resources; FindResource throws if it is missing.
        /// </summary>
        private void AnimateItemLoad(UcNotificationFeedControl notificationFeedControl, ListViewItem newListItem)
        {
            if (notificationFeedControl != null && newListItem != null)
            {
                if (ItemLoadAnimation == null)
                {
                    ItemLoadAnimation = notificationFeedControl.FindResource("ItemLoad") as Storyboard;
                }
                Storyboard.SetTarget(ItemLoadAnimation, newListItem);
                ItemLoadAnimation.Begin();
            }
        }

        /// <summary>
        /// Loads the next page when the list is scrolled to the bottom, or to one unit above it.
        /// Both offsets must be non-zero for the first test, so an empty or non-scrolling list
        /// doesn't trigger.
        /// </summary>
        private void notificationListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scroll = e.OriginalSource as ScrollViewer;

            if (scroll != null)
            {
                if ((scroll.VerticalOffset == scroll.ScrollableHeight && scroll.VerticalOffset != 0 && scroll.ScrollableHeight != 0) ||
                    (scroll.VerticalOffset == (scroll.ScrollableHeight - 1)))
                {
                    if (dtNotificationFeeds != null)
                    {
                        string strLastOffset;
                        // The local strLastOffset hides the field here.
                        // ShowMangoNotificationFeedTab stores the final value in the field.
                        int lastOffset = this.dtNotificationFeeds.Rows.Count;
                        strLastOffset = lastOffset.ToString();
                        if (IsReadUnreadNotification)
                        {
                            if (FeedsCountToBeRead > 0)
                            {
                                // Feeds already read are subtracted and the result rounded down to
                                // a multiple of 10, then 10 added. 35 rows with 7 read gives 28,
                                // then 20, then 30. When read feeds are not fewer than the rows,
                                // the offset is "0".
                                if (dtNotificationFeeds.Rows.Count - FeedsCountToBeRead > 0)
                                {
                                    strLastOffset = (((dtNotificationFeeds.Rows.Count - FeedsCountToBeRead) / 10) * 10 + 10).ToString();
                                }
                                else
                                {
                                    strLastOffset = "0";
                                }
                            }
                        }
                        else
                        {
                            // Outside read/unread mode the read counter is reset and MyFeedsCount
                            // is the offset.
                            FeedsCountToBeRead = 0;
                            strLastOffset = MyFeedsCount.ToString();
                        }

                        // The offset is never empty here, so this takes the next-page path and
                        // keeps the existing items.
                        ShowMangoNotificationFeedTab(strLastOffset, 0, lastFeed_updated_at);
                    }
                }
            }
        }

        /// <summary>
        /// When the main window is inactive, InterceptMouse is started so the list still reacts to
        /// the mouse. The static StopIntercepting then ends any popup interception started earlier.
        /// </summary>
        private void notificationListView_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!mobjMainFrameControl.mainApplicationWindowObject.IsActive)
            {
                DorteVan.HelperClasses.InterceptMouse.StartIntercepting();
            }
            StopIntercepting();
        }

        /// <summary>
        /// Stops the hook started on mouse enter while the window was inactive.
        /// </summary>
        private void notificationListView_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!mobjMainFrameControl.mainApplicationWindowObject.IsActive)
            {
                DorteVan.HelperClasses.InterceptMouse.StopIntercepting();
            }
        }

        /// <summary>
        /// Red text and a hand cursor while the pointer is over the retry label; MouseLeave
        /// restores blue and the arrow.
        /// </summary>
        private void lblRetry_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            lblRetry.Foreground = System.Windows.Media.Brushes.Red;
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void lblRetry_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            lblRetry.Foreground = System.Windows.Media.Brushes.Blue;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Hides the server-down grid and lets the main frame show its logged-in UI again.
        /// </summary>
        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            gridServerDown.Visibility = Visibility.Collapsed;
            MainFrameControl.UpdateSuccessfullLoginUI();
        }

        #endregion UI events

        #region Popup Functions

        /// <summary>
        /// Stops a pending show, so leaving the avatar within 500 ms cancels the card, and replaces
        /// the hide timer with a new 500 ms one. The older timer is only stopped.
        /// </summary>
        private void StartHideTimer()
        {
            try
            {
                if (showPopUpTimer != null && showPopUpTimer.IsEnabled)
                {
                    showPopUpTimer.Stop();
                }
                if (hidePopUpTimer != null && hidePopUpTimer.IsEnabled)
                {
                    hidePopUpTimer.Stop();
                }
                hidePopUpTimer = new DispatcherTimer();
                hidePopUpTimer.Interval = TimeSpan.FromMilliseconds(500);
                hidePopUpTimer.Tick += new EventHandler(Stop_Tick);
                hidePopUpTimer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartHideTimer Ex_----" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Stops itself so the card opens once per hover, then opens it.
        /// </summary>
        private void showPopUpTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("Inside showPopUpTimer_Tick ----NotificationFeedList", LoggingLevel.Info);
                if (showPopUpTimer != null)
                {
                    showPopUpTimer.Stop();
                    ContactCardShowPopUp();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("showPopUpTimer_Tick Ex_----" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Closes the card unless the pointer is inside it. ContactCardClosePopUp stops the latest
        /// hide timer.
        /// </summary>
        private void Stop_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside Stop_Tick ----", LoggingLevel.Info);
            ContactCardClosePopUp();
        }

        /// <summary>
        /// SenderUserId must parse as an int above 0 and differ from the current user. An id that
        /// isn't numeric, such as a sender-name fallback, throws a FormatException that is logged,
        /// and no card opens.
        /// </summary>
        private void ContactCardShowPopUp()
        {
            try
            {
                if (Convert.ToInt32(NotificationFeedControl.SenderUserId) > 0)
                {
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
                Helper.WriteToLogFile("ContactCardShowPopUp " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Shows the private-message and IM rows, each with its separator, only when that module is
        /// enabled in the user configuration.
        /// </summary>
        private void Set_Im_PrivateMessageProperties()
        {
            try
            {
                if (DocUserConfig.document.Message_Module_Enable)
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
                if (DocUserConfig.document.Chat_Module_Enable)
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
                Helper.WriteToLogFile("Set_Im_PrivateMessageProperties Ex_::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Fills the card for the hovered item before it opens. Image or initials follow what the
        /// item shows, and status and follow state come from cached contact data. When no custom
        /// status is cached, a background thread asks the server and OnGetProfileInfo fills in the
        /// rest.
        /// </summary>
        private void SetPopUpcontrolProperties()
        {
            try
            {
                imgCurrentBadge.Visibility = Visibility.Collapsed;
                imgCurrentBadge.IsEnabled = false;

                // The card sits to the left of the avatar, moved 40 up and 40 right.
                PopupContactCard.PlacementTarget = NotificationFeedControl.UserImage as UIElement;
                PopupContactCard.Placement = PlacementMode.Left;
                PopupContactCard.VerticalOffset = -40;
                PopupContactCard.HorizontalOffset = 40;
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

                if (DocUserConfig.document.Chat_Module_Enable == false)
                {
                    imgStatus.Visibility = Visibility.Collapsed;
                    popuptxtStatus.Visibility = Visibility.Collapsed;
                }
                else
                {
                    imgStatus.Visibility = Visibility.Visible;
                    popuptxtStatus.Visibility = Visibility.Visible;
                }

                popuptxtUser.Text = NotificationFeedControl.UserName;
                string presenceStatus = ContactCardHelper.GetPresenceStatus(NotificationFeedControl.SenderUserId, MainFrameControl);
                if (presenceStatus.Length > 0)
                {
                    popuptxtStatus.Text = presenceStatus;
                    popuptxtStatus.ToolTip = presenceStatus;
                }
                else
                {
                    popuptxtStatus.Text = presenceStatus;
                }

                // Users whose type is "G" get neither the follow label nor the follow button.
                if (MainFrameControl.CurrentSite.userType != "G")
                {
                    bool isFollow = ContactCardHelper.GetFollow(NotificationFeedControl.SenderUserId, MainFrameControl);
                    if (isFollow)
                    {
                        popuptxtFollow.Visibility = Visibility.Visible;
                        popupbtnFollow.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        popuptxtFollow.Visibility = Visibility.Collapsed;
                        popupbtnFollow.Visibility = System.Windows.Visibility.Visible;
                    }
                    gridViewProfile.Cursor = Cursors.Hand;

                    Set_Im_PrivateMessageProperties();
                    privateMessage.IsEnabled = true;
                }
                else
                {
                    popuptxtFollow.Visibility = Visibility.Collapsed;
                    popupbtnFollow.Visibility = System.Windows.Visibility.Collapsed;

                    Set_Im_PrivateMessageProperties();
                    privateMessage.IsEnabled = true;
                }
                // The follow button is hidden on the card for the current user's own id.
                if (MainFrameControl.CurrentSite.UserPrimaryID == NotificationFeedControl.SenderUserId)
                {
                    popupbtnFollow.Visibility = Visibility.Hidden;
                }

                string CustomStatus = ContactCardHelper.GetCustomStatus(NotificationFeedControl.SenderUserId, MainFrameControl);
                // With a cached custom status, the status icon and the level badge come from cache
                // and no request is made.
                if (!string.IsNullOrEmpty(CustomStatus))
                {
                    imgStatus.Source = Helper.GetBitmapImage(CustomStatus, UriKind.Absolute);
                    DataRow dr_for_level_and_badges = ContactCardHelper.GetLevelAndBadge(NotificationFeedControl.SenderUserId, MainFrameControl);
                    if (dr_for_level_and_badges != null)
                    {
                        imgCurrentBadge.ToolTip = dr_for_level_and_badges["current_level"];
                        imgCurrentBadge.Source = new BadgeUriToImageConverter().GetBitmapImage((dr_for_level_and_badges["current_level_img"]).ToString());
                        imgCurrentBadge.Tag = NotificationFeedControl.SenderUserId;
                        imgCurrentBadge.Visibility = Visibility.Visible;
                        imgCurrentBadge.IsEnabled = true;
                    }
                }
                else
                {
                    popupbtnFollow.Visibility = Visibility.Collapsed;
                    imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_offline.png", UriKind.Absolute);
                    // This branch shows the offline icon and hides follow until the reply arrives.
                    // The thread reads NotificationFeedControl when it runs and records the id in
                    // request before it takes lockTheard.
                    getInfoThread = new Thread(() =>
                    {
                        try
                        {
                            request = NotificationFeedControl.SenderUserId;
                            lock (lockTheard)
                            {
                                try
                                {
                                    GetInfoRequest();
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("SetPopUpcontrolProperties Lock" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("SetPopUpcontrolProperties inside thread Ex_:: " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
                        }
                    });

                    getInfoThread.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetPopUpcontrolProperties Ex_::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Handles the profile-info reply on the main frame's dispatcher at Background priority. It
        /// removes itself, logs out for a suspended domain or deactivated user, and updates the
        /// card only when the reply is for the current item.
        /// </summary>
        public void OnGetProfileInfo(Object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    SoldaFen lobjRequest = (SoldaFen)sender;
                    lobjRequest.mobjConnector.GetProfileInfoResponseEvent -= new FenroDorJsonConnector.NotifyGetProfileInfoResponseEvent(OnGetProfileInfo);
                    string response = lobjRequest.requestData.strResponse;
                    if (response != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
                    {
                        DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(response);
                        bool domainExpired = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (domainExpired)
                        {
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                UpdateNotificationUIDelegate d = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                d.BeginInvoke(null, null);
                                MainFrameControl.getErrorMessageString(tempDataSet);
                            }));
                            return;
                        }
                    }
                    if (request == NotificationFeedControl.SenderUserId)
                    {
                        try
                        {
                            DataSet ldsUserDetailDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(response);
                            // A successful reply has ms_response. Status text and icon come from
                            // row 0 of the user table, and the level badge from row 0 of
                            // level_badges when that table exists.
                            if (ldsUserDetailDataSet.Tables.Contains("ms_response"))
                            {
                                DataTable usersDataTable = ldsUserDetailDataSet.Tables["user"];
                                string strcustomStatus = (string)usersDataTable.Rows[0]["custom_status"].ToString();
                                string strpresenceStatus = (string)usersDataTable.Rows[0]["presence_string"].ToString();

                                // For users whose type isn't "G" the follow button is shown and
                                // the text prefers the custom status over presence.
                                if (MainFrameControl.CurrentSite.userType != "G")
                                {
                                    popupbtnFollow.Visibility = System.Windows.Visibility.Visible;
                                    if (strcustomStatus != null && strcustomStatus.Length > 0)
                                    {
                                        popuptxtStatus.Text = strcustomStatus;
                                        popuptxtStatus.ToolTip = strcustomStatus;
                                    }
                                    else
                                    {
                                        popuptxtStatus.Text = strpresenceStatus;
                                        popuptxtStatus.ToolTip = strpresenceStatus;
                                    }
                                }
                                // The icon follows the exact presence string. Other values leave
                                // the icon that was set before.
                                switch (strpresenceStatus)
                                {
                                    case "Online":
                                        imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_online.png", UriKind.Absolute);
                                        break;
                                    case "Online On Mobile":
                                        imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_mobile.png", UriKind.Absolute);
                                        break;
                                    case "Offline":
                                        imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_offline.png", UriKind.Absolute);
                                        break;
                                    case "Busy":
                                        imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_busy.png", UriKind.Absolute);
                                        break;
                                    case "Idle":
                                        imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_idle.png", UriKind.Absolute);
                                        break;
                                }
                                DataTable dt_for_level_and_badges = ldsUserDetailDataSet.Tables["level_badges"];
                                if (dt_for_level_and_badges != null)
                                {
                                    imgCurrentBadge.ToolTip = "Level " + dt_for_level_and_badges.Rows[0]["current_level"];
                                    imgCurrentBadge.Source = new BadgeUriToImageConverter().GetBitmapImage((dt_for_level_and_badges.Rows[0]["current_level_img"]).ToString());
                                    imgCurrentBadge.Tag = NotificationFeedControl.SenderUserId;
                                    imgCurrentBadge.Visibility = Visibility.Visible;
                                    imgCurrentBadge.IsEnabled = true;
                                }
                            }
                            else if (ldsUserDetailDataSet.Tables.Contains("ms_errors"))
                            {
                                DataTable dtErrorData = ldsUserDetailDataSet.Tables["error"];
                                string responsestatus = dtErrorData.Rows[0]["message"].ToString();
                                popuptxtStatus.Text = "This is not a valid user";
                                popupbtnFollow.Visibility = System.Windows.Visibility.Collapsed;
                                gridSendIM.Visibility = Visibility.Collapsed;
                                gridPrivateMessage.Visibility = Visibility.Collapsed;
                                gridViewProfile.Visibility = Visibility.Collapsed;
                            }
                            if (MainFrameControl.CurrentSite.UserPrimaryID == NotificationFeedControl.SenderUserId)
                            {
                                popupbtnFollow.Visibility = Visibility.Hidden;
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile(" UC_NotificationFeedControl GetInfoRequest1 " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
                        }
                    }
                    lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_NotificationFeedList.cs  OnGetProfileInfo Ex_" + ex.Message, LoggingLevel.Error);
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Subscribes OnGetProfileInfo and asks for the hovered sender's info, passing true as the
        /// second argument.
        /// </summary>
        private void GetInfoRequest()
        {
            try
            {
                FenroDorJsonConnector mobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                {
                    {
                        mobjConnector.GetProfileInfoResponseEvent += new FenroDorJsonConnector.NotifyGetProfileInfoResponseEvent(OnGetProfileInfo);
                        mobjConnector.GetUserInfo(NotificationFeedControl.SenderUserId, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl GetInfoRequest " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Tracks whether the pointer is inside the card. Leaving the card starts the hide timer,
        /// the same as leaving an avatar.
        /// </summary>
        private void PopupContactCard_MouseEnter(object sender, MouseEventArgs e)
        {
            inPopup = true;
        }

        private void PopupContactCard_MouseLeave(object sender, MouseEventArgs e)
        {
            inPopup = false;
            StartHideTimer();
        }

        /// <summary>
        /// Opens a chat screen with a new "chat" conversation for the hovered sender.
        /// </summary>
        private void SendIM_Click()
        {
            ConversationData conversationData = GetConVersation(NotificationFeedControl.SenderUserId, NotificationFeedControl.UserName);
            if (conversationData != null)
            {
                this.MainFrameControl.DisplayChatScreen(conversationData);
            }
        }

        /// <summary>
        /// Handles the follow reply. The exact "Successfully Followed!" reply, in any case, shows
        /// the following label, a confirmation message and a colleague-list refresh. Any other
        /// reply without an error table runs almost the same steps but makes the follow button
        /// visible again.
        /// </summary>
        public void OnFollowClicked(Object sender)
        {
            SoldaFen lobjRequest = (SoldaFen)sender;
            string response = lobjRequest.requestData.strResponse;
            lobjRequest.mobjConnector.FollowNotificationScreenResponseEvent -= new FenroDorJsonConnector.NotifyFollowNotificationScreenResponseEvent(OnFollowClicked);
            // An error reply is acted on only for a suspended domain or deactivated user, with a
            // logout.
            if (response != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
            {
                DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(response);
                bool domainExpired = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                if (domainExpired)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        UpdateNotificationUIDelegate d = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                        d.BeginInvoke(null, null);
                        MainFrameControl.getErrorMessageString(tempDataSet);
                    }));
                    return;
                }
            }
            else
            {
                if (response.ToUpper() == "Successfully Followed!".ToUpper())
                {
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        MainFrameControl.footerUserControl.imgCancelSearch_MouseLeftButtonDown(null, null);
                        MainFrameControl.isInSearchMode = false;
                        MainFrameControl.txtMessage.Text = "You are now following " + (lobjRequest.requestData.strFollowName);
                        MainFrameControl.gridMessage.Margin = new Thickness(0, 0, 0, 0);
                        MainFrameControl.gridMessage.Visibility = Visibility.Visible;
                        MainFrameControl.MessageGridHideTimer.Start();
                        Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---10", LoggingLevel.Error);
                        MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                        ProgressBar.Visibility = Visibility.Collapsed;
                        popuptxtFollow.Visibility = Visibility.Visible;
                        PopupContactCard.IsOpen = false;
                        lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                    }));
                    return;
                }
                this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        MainFrameControl.footerUserControl.imgCancelSearch_MouseLeftButtonDown(null, null);
                        MainFrameControl.isInSearchMode = false;
                        MainFrameControl.txtMessage.Text = "You are now following " + (lobjRequest.requestData.strFollowName);
                        MainFrameControl.gridMessage.Visibility = Visibility.Visible;
                        MainFrameControl.MessageGridHideTimer.Start();
                        Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---11", LoggingLevel.Error);
                        MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                        ProgressBar.Visibility = Visibility.Collapsed;
                        popupbtnFollow.Visibility = Visibility.Visible;
                        PopupContactCard.IsOpen = false;
                        lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                    }));
            }
        }

        /// <summary>
        /// Users whose type isn't "G" can follow senders they don't follow yet. The button is
        /// swapped for a progress bar and the request is sent on a new thread with the
        /// "NotificationScreen" source, so OnFollowClicked receives the reply. _lock covers only
        /// the check and the thread start.
        /// </summary>
        private void Follow_Click()
        {
            try
            {
                if (MainFrameControl.CurrentSite.userType != "G")
                {
                    Boolean isFollow;
                    lock (_lock)
                    {
                        try
                        {
                            isFollow = ContactCardHelper.GetFollow(NotificationFeedControl.SenderUserId, MainFrameControl);
                            if (isFollow == false)
                            {
                                ProgressBar.Visibility = Visibility.Visible;
                                popupbtnFollow.Visibility = Visibility.Collapsed;
                                Thread followThread = new Thread(() =>
                                {
                                    string name = NotificationFeedControl.UserName;
                                    FenroDorJsonConnector mobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                                    {
                                        mobjConnector.FollowNotificationScreenResponseEvent += new FenroDorJsonConnector.NotifyFollowNotificationScreenResponseEvent(OnFollowClicked);
                                        mobjConnector.setFollowUnFollowFlag(NotificationFeedControl.SenderUserId, true, name, "NotificationScreen");
                                    }
                                });
                                followThread.Start();
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("Follow_Click ex=Lock" + ex.Message, LoggingLevel.Error, null, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" UC_NotificationFeedControl Follow_Click " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Closes the card and opens the hovered sender's profile.
        /// </summary>
        private void VisitProfile_Click()
        {
            PopupContactCard.IsOpen = false;
            GetProfile(NotificationFeedControl.SenderUserId, NotificationFeedControl.UserName);
        }

        /// <summary>
        /// One profile window is shared through the main frame and created when none exists.
        /// profile_Closed clears the reference, so the next call creates a new window.
        /// </summary>
        private void GetProfile(string strSenderUserID, string pstruserName)
        {
            if (MainFrameControl.OtherUserProfileWindow == null)
            {
                MainFrameControl.OtherUserProfileWindow = new ProfileWindow(MainFrameControl, null);
                MainFrameControl.OtherUserProfileWindow.Closed += new EventHandler(profile_Closed);
                MainFrameControl.OtherUserProfileWindow.Owner = MainFrameControl.tabchatscreen as Window;
            }
            MainFrameControl.OtherUserProfileWindow.ShowProfile(false, strSenderUserID, false, false, pstruserName);
        }

        /// <summary>
        /// Removes itself and drops the shared profile window reference.
        /// </summary>
        private void profile_Closed(object sender, EventArgs e)
        {
            if (MainFrameControl.OtherUserProfileWindow != null)
            {
                MainFrameControl.OtherUserProfileWindow.Closed -= new EventHandler(profile_Closed);
            }
            MainFrameControl.OtherUserProfileWindow = null;
        }

        /// <summary>
        /// Builds a chat-type conversation for the sender. The catch block returns null.
        /// </summary>
        private ConversationData GetConVersation(string strSenderUserID, string pstrUserName)
        {
            try
            {
                ConversationData ConversationData = new ConversationData(string.Empty);
                {
                    {
                        ConversationData.userID = strSenderUserID;
                        ConversationData.type = "chat";
                        ConversationData.userName = pstrUserName;
                        return ConversationData;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetConVersation ex_ " + ex.Message, LoggingLevel.Error, null, true);
            }
            return null;
        }

        //Text Events
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hovered row grid's first child must be the TextBlock. Its text is underlined on
            // hover and the underline is removed on leave.
            TextBlock txtblk = (sender as Grid).Children[0] as TextBlock;
            if (txtblk != null)
            {
                txtblk.TextDecorations = System.Windows.TextDecorations.Underline;
            }
            if (txtblk.Name != "privateMessage")
            {
                txtblk.TextDecorations = System.Windows.TextDecorations.Underline;
            }
        }

        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock txtblk = (sender as Grid).Children[0] as TextBlock;
            if (txtblk != null)
            {
                txtblk.TextDecorations = null;
            }
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The action is chosen by the row's visible text, compared in upper case, so the
            // card's labels must read SEND IM, PRIVATE MESSAGE or VIEW PROFILE. A private message
            // is opened only when the domain enables messages.
            TextBlock txtblk = (sender as Grid).Children[0] as TextBlock;
            if (txtblk != null)
            {
                string text = txtblk.Text;
                PopupContactCard.IsOpen = false;
                switch (text.ToUpper())
                {
                    case "SEND IM":
                        SendIM_Click();
                        break;

                    case "PRIVATE MESSAGE":
                        if (MainFrameControl.CurrentSite.domain_enable_messages)
                            PrivateMessage(NotificationFeedControl.SenderUserId, NotificationFeedControl.UserName, NotificationFeedControl.SenderUserProfileImageUrl);
                        break;

                    case "VIEW PROFILE":
                        VisitProfile_Click();
                        break;
                }
            }
        }

        /// <summary>
        /// A new compose window opens each time and the field points at the newest one. Its Closed
        /// handler clears the field.
        /// </summary>
        private void PrivateMessage(string id, string name, string image)
        {
            composewindow = new ComposeWindow(MainFrameControl, "PRIVATEMESSAGE", id, name, image, "False");
            composewindow.Closed += new EventHandler(composewindow_Closed);
            composewindow.Show();
        }

        private void composewindow_Closed(object sender, EventArgs e)
        {
            composewindow = null;
        }

        #region Follow Button Events

        /// <summary>
        /// The follow button runs Follow_Click. On hover its text turns black, and white when the
        /// pointer leaves.
        /// </summary>
        private void popupbtnFollow_Click(object sender, RoutedEventArgs e)
        {
            Follow_Click();
        }

        private void popupbtnFollow_MouseEnter(object sender, MouseEventArgs e)
        {
            popupbtnFollow.Foreground = System.Windows.Media.Brushes.Black;
        }

        private void popupbtnFollow_MouseLeave(object sender, MouseEventArgs e)
        {
            popupbtnFollow.Foreground = System.Windows.Media.Brushes.White;
        }

        #endregion Follow Button Events

        private void PopupContactCard_LayoutUpdated(object sender, EventArgs e)
        {
            if (sender != null)
            {
                Popup popup = sender as Popup;
                Size popupSize = popup.RenderSize;
            }
        }

        #endregion Popup Functions

        /// <summary>
        /// For each item it removes the click and hover handlers, sets UserImage to null on the UI
        /// thread and disposes the item. Then it empties the collection through a synchronous
        /// dispatcher call. The caller keeps the same, now empty, collection; the new instance is
        /// assigned only to the local parameter.
        /// </summary>
        private void ClearList(ObservableCollection<UcNotificationFeedControl> notificationListSourceItems)
        {
            if (notificationListSourceItems != null)
            {
                foreach (UcNotificationFeedControl itemObj in notificationListSourceItems)
                {
                    itemObj.CustomNotificationClicked -= new UcNotificationFeedControl.CustomnotificationClickedHandler(notificationControl_CustomNotificationClicked);
                    if (itemObj.UserImage != null)
                    {
                        itemObj.UserImage.MouseEnter -= new MouseEventHandler(UserImageMouseEnter);
                        itemObj.UserImage.MouseLeave -= new MouseEventHandler(UserImageMouseLeave);
                        var o = itemObj;
                        this.Dispatcher.Invoke(new Action(() => o.UserImage = null));
                    }
                    if (itemObj.TabProfilePlaceHolderGrid != null)
                    {
                        itemObj.TabProfilePlaceHolderGrid.MouseEnter -= new MouseEventHandler(UserImageMouseEnter);
                        itemObj.TabProfilePlaceHolderGrid.MouseLeave -= new MouseEventHandler(UserImageMouseLeave);
                    }

                    itemObj.Dispose();
                }
                if (notificationListSourceItems.Count > 0)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        notificationListSourceItems.Clear();
                        notificationListSourceItems = new ObservableCollection<UcNotificationFeedControl>();
                    }));
                }
            }
        }

        /// <summary>
        /// The badge's Tag holds the sender id set when the card was filled. It opens that profile
        /// in the shared window, which is not given an owner here.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            PopupContactCard.IsOpen = false;
            Image img = sender as Image;
            if (img != null && MainFrameControl.CurrentSite != null)
            {
                if (MainFrameControl.OtherUserProfileWindow == null)
                {
                    MainFrameControl.OtherUserProfileWindow = new ProfileWindow(MainFrameControl, null);
                    MainFrameControl.OtherUserProfileWindow.Closed += new EventHandler(profile_Closed);
                }
                MainFrameControl.OtherUserProfileWindow.ShowProfile(false, img.Tag.ToString(), false, false, "");
            }
        }

        #region Timer

        public delegate void LoadAfterDomainChangeDelegate();

        #endregion Timer

        #region WebBrowser

        /// <summary>
        /// Static one-shot timer. Without a due time it doesn't fire until StartPopupCloseTimer
        /// calls Change, and its callback runs on a thread-pool thread.
        /// </summary>
        public static System.Threading.Timer popupCloseTimer = new System.Threading.Timer(new TimerCallback(ClosePopupCallback));
        private static bool IsMouseIntercept = false;
        private static bool IsTimerOn = false;
        private static bool willNavigateInsidePopup = true;

        /// <summary>
        /// Stops the popup mouse hook only when the instance StartIntercepting turned it on, then
        /// clears the flag.
        /// </summary>
        public static void StopIntercepting()
        {
            if (IsMouseIntercept)
            {
                DorteVan.HelperClasses.InterceptMouse_Popup.StopIntercepting();
            }
            IsMouseIntercept = false;
        }

        public static void StartPopupCloseTimer()
        {
            //reset the timer.
            IsTimerOn = true;
            // Fires once after 1000 ms; a period of -1 turns off repeating.
            popupCloseTimer.Change(1000, -1);
        }

        public static void ResetPopupCloseTimer()
        {
            //reset the timer.
            IsTimerOn = false;
            // A due time of -1 stops a pending firing.
            popupCloseTimer.Change(-1, -1);
        }

        public static void ClosePopUp()
        {
        }

        /// <summary>
        /// Workaround to disable "Script error" message dialog when using WebBrowser control
        /// This method could be called any time after WebBrowser document was loaded
        /// </summary>
        /// <param name="browser">System.Windows.Controls.WebBrowser instance</param>
        /// <param name="silent">true - to hide "script error" messages</param>
        public static void SetSilent(System.Windows.Controls.WebBrowser browser, bool silent)
        {
            // A null browser throws ArgumentNullException.
            if (browser == null)
                throw new ArgumentNullException("browser");

            // get an IOleServiceProvider
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            // Document is null or not a service provider before a page is loaded, and then nothing
            // happens.
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                // Queries the document's service provider with the two ids above for the browser
                // automation object. The HRESULT is not checked, only whether an object came back.
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // Sets the Silent property through a late-bound IDispatch put.
                    webBrowser.GetType().InvokeMember("Silent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }

        /// <summary>
        /// COM service-provider interface used by SetSilent. With PreserveSig a failed QueryService
        /// returns its HRESULT instead of throwing.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
        private interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }

        #region TopStack

        /// <summary>
        /// Stores the clicked grid in the static field, then handles the click like any other item
        /// click.
        /// </summary>
        public void NotificationClick(Grid NotificationGridcont, UcNotificationFeedControl Feedcontrol)
        {
            NotificationGrid = NotificationGridcont;
            Helper.WriteToLogFile("notificationControlClicked 2 -", LoggingLevel.Info);
            notificationControlClicked(Feedcontrol);
        }

        public void notificationControl_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Records the clicked item, selects it in the list and opens its page.
        /// </summary>
        public void notificationControlClicked(UcNotificationFeedControl sender)
        {
            Feedcontrolenter = (UcNotificationFeedControl)sender;
            notificationListView.SelectedItem = Feedcontrolenter;
            ShowPopUp();
        }

        public void PopUpCloseProcess()
        {
        }

        public void PopupReset()
        {
        }

        /// <summary>
        /// Builds the feed page URL from the site URL, "/mlink/feed/" and the Base64 of the UTF-8
        /// FeedId (feed "abc" becomes "YWJj"), with session id, user id and api_key as query
        /// values. It then opens the URL in the default browser. An empty FeedId opens nothing.
        /// </summary>
        public void ShowPopUp()
        {
            try
            {
                if (!string.IsNullOrEmpty(Feedcontrolenter.FeedId))
                {
                    Feedcontrolenter.FlyOutUrl = string.Format("{0}/mlink/feed/{1}?request_token={2}&user_id={3}&api_key={4}", MainFrameControl.CurrentSite.URL, System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Feedcontrolenter.FeedId)), SeldaTra.Constants.SESSION_ID, MainFrameControl.CurrentSite.UserPrimaryID, "YOUR_API_KEY");
                    if (Feedcontrolenter.FlyOutUrl.StartsWith("http") == false)
                    {
                        Feedcontrolenter.FlyOutUrl = "https://" + Feedcontrolenter.FlyOutUrl;
                    }

                    ShowBrowser(Feedcontrolenter.FlyOutUrl);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowPopUp -" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Process.Start with a URL string hands it to the shell, which opens the default browser.
        /// A failure is logged.
        /// </summary>
        public void ShowBrowser(string URL)
        {
            try
            {
                Process.Start(URL);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowBrowser -" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Opens a non-empty URL the same way through a ProcessStartInfo, but only while a site is
        /// set, then calls ClosePopUp.
        /// </summary>
        public void BrowserNavigationDelegate(string Url)
        {
            #region Check Null

            if (MainFrameControl.CurrentSite != null && Url != string.Empty)
            {
                string strRequestUrl = Url;

                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
                {
                    info.FileName = strRequestUrl;
                    try
                    {
                        Process.Start(info);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("BrowserNavigationDelegate::" + ex.Message, LoggingLevel.Error, null, true);
                    }
                }
            }

            #endregion Check Null

            ClosePopUp();
        }

        public bool MousepointerOnWebbrowser(Point scrpoint)
        {
            return false;
        }

        /// <summary>
        /// Sets the static flag that StopIntercepting checks, then starts the popup mouse hook.
        /// </summary>
        public void StartIntercepting()
        {
            IsMouseIntercept = true;
            DorteVan.HelperClasses.InterceptMouse_Popup.StartIntercepting();
        }

        /// <summary>
        /// Popup placement callback that returns the stored Arrowplacement, whatever sizes and
        /// offset it is given.
        /// </summary>
        public CustomPopupPlacement[] ArrowImageplacePopup(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement[] bottomPlace = new CustomPopupPlacement[] { Arrowplacement };

            return bottomPlace;
        }

        public void ScrollWeb(int scrpoint)
        {
        }

        /// <summary>
        /// Runs on a thread-pool thread when popupCloseTimer fires. It clears IsTimerOn and
        /// marshals the close to the application dispatcher at Render priority.
        /// </summary>
        private static void ClosePopupCallback(object state)
        {
            IsTimerOn = false;
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                try
                {
                    ClosePopUp();
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_NotificationFeedList.cs  ClosePopupCallback Ex_" + ex.Message, LoggingLevel.Error);
                }
            }));
        }

        #endregion TopStack

        #endregion WebBrowser

        #region [ New development ]

        /// <summary>
        /// A click in the list runs PopUpCloseProcess while a popup menu is open.
        /// </summary>
        public void notificationListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MainFrame.lastPopupMenu != null)
            {
                PopUpCloseProcess();
            }
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// PopUpCloseProcess also runs when the main window is minimized.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (WindowState.Minimized == Application.Current.MainWindow.WindowState)
            {
                PopUpCloseProcess();
            }
        }

        /// <summary>
        /// Item click handler attached in UpdateNotificationUI. It passes the clicked item on as
        /// the selected feed.
        /// </summary>
        private void notificationControl_CustomNotificationClicked(object sender, System.EventArgs e)
        {
            Helper.WriteToLogFile("notificationControlClicked 3 -", LoggingLevel.Info);
            notificationControlClicked(sender as UcNotificationFeedControl);
        }

        #endregion [ New development ]

        #region [BINDING]

        #region [RESOURCE_BUNDLE_UI_BINDING]

        /**
             * Method: refreshResourceBundleUI() - Used to refresh the UI immediately with appropriate locale/resources after they were changed.
        */

        public void refreshResourceBundleUI()
        {
            // The follow button's background comes from the bundle color
            // "DefaultMSForegroundColor". The constructor calls this right after
            // InitializeComponent.
            popupbtnFollow.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        #endregion [RESOURCE_BUNDLE_UI_BINDING]

        #endregion [BINDING]

        /// <summary>
        /// Both overloads hand the counter update to NotificationHelper, one for a counts table and
        /// one for a full response DataSet.
        /// </summary>
        public void SetAllFeedFilterUnreadCounterValues(DataTable dtNotificationFeedscount)
        {
            notificationHelper.SetAllFeedFilterUnreadCounterValues(dtNotificationFeedscount);
        }

        public void SetAllFeedFilterUnreadCounterValues(DataSet dtNotificationFeedscount)
        {
            notificationHelper.SetAllFeedFilterUnreadCounterValues(dtNotificationFeedscount);
        }

        /// <summary>
        /// Shows the header badge from UnreadNotificationcount ("0" hides it) and recomputes the
        /// mark-all menu. It touches controls, so callers queue it on the dispatcher.
        /// </summary>
        public void setAllFeedFilterUnreadCounterValuesToUI()
        {
            if (UnreadNotificationcount == "0")
            {
                SetUnreadFeedsCountText(UnreadNotificationcount.ToString());
                MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = System.Windows.Visibility.Visible;
                SetUnreadFeedsCountText(UnreadNotificationcount.ToString());
            }
            setMarkAllAsReadMenu();
        }

        #region Search

        /// <summary>
        /// Shows the items whose Content contains the whole search text in lower case, plus items
        /// containing any space-separated word of it. "team lunch" finds "team lunch", "team" or
        /// "lunch". Results are shallow copies, so the main items stay in
        /// notificationControlCollection.
        /// </summary>
        public void Search(string searchText)
        {
            try
            {
                if (searchNotificationControlCollection == null)
                {
                    searchNotificationControlCollection = new ObservableCollection<UcNotificationFeedControl>();
                }
                else
                {
                    searchNotificationControlCollection.Clear();
                }
                var termList = (from e in notificationControlCollection
                                where e.Content.ToLower().Contains(searchText.ToLower())
                                select e).ToList();
                List<string> str = new List<string>();
                if (searchText != string.Empty)
                {
                    str = searchText.Split(' ').ToList();
                    for (int i = 0; i < str.Count; i++)
                    {
                        var termList1 = (from e in notificationControlCollection
                                         where e.Content.ToLower().Contains(str[i])
                                         select e).ToList();
                        foreach (var temp in termList1)
                        {
                            if (!termList.Contains(temp))
                            {
                                termList.Add(temp);
                            }
                        }
                    }
                }

                // The source is set to null before the copies are filled, so the view lets go of
                // the main collection first.
                notificationListView.ItemsSource = null;
                FillNotificationList(termList, searchNotificationControlCollection);

                // NoData is shown when nothing matches.
                if (searchNotificationControlCollection.Count == 0)
                {
                    NoData.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    NoData.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UCNotificationFeedList Search Ex::" + ex.Message, LoggingLevel.Info);
            }
        }

        private void SetBackground(RichTextBox rtb, string stringToSearch, UcNotificationFeedControl control)
        {
            try
            {
                // Gives a yellow background to each word range whose text starts with the search
                // string, ignoring case; an empty string changes nothing.
                if (stringToSearch.Length > 0)
                {
                    var words = ChatScreen.GetAllWordRanges(rtb.Document);
                    Regex regex = new Regex(Regex.Escape(stringToSearch), RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    foreach (var word in words)
                    {
                        if (word.Text.ToLower().StartsWith(stringToSearch.ToLower()))
                        {
                            word.ApplyPropertyValue(TextElement.BackgroundProperty, System.Windows.Media.Brushes.Yellow);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen_Search.cs  SetBackground Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Highlights the first regex match in each text run, stopping at the end of the document
        /// or once more than 20 runs have been handled. The word is used as a regex pattern as
        /// given, so characters such as '.' or '(' act as regex syntax.
        /// </summary>
        private void HighlightWordInRichTextBox(RichTextBox MyTextInput, string word, System.Windows.Media.SolidColorBrush color)
        {
            try
            {
                // Select all text.
                TextRange tr =
                    new TextRange(MyTextInput.Document.ContentStart,
                        MyTextInput.Document.ContentEnd);

                // Use Regex do find Matches for our string
                Regex regToFind = new Regex(word, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                int countfind = 0;

                // go through the whole Textbox char by char
                for (TextPointer position = MyTextInput.Document.ContentStart;
                    position != null;
                    position = position.GetNextContextPosition(LogicalDirection.Forward))
                {
                    // check, if any text in the textbox is there
                    if (position.GetPointerContext(LogicalDirection.Forward) ==
                        TextPointerContext.Text)
                    {
                        // get Matches
                        Match regmatch = regToFind.Match(position.GetTextInRun(LogicalDirection.Forward));
                        // define TextRange on the match
                        TextRange mr = new TextRange(
                            position.GetPositionAtOffset(regmatch.Index,
                                LogicalDirection.Forward),
                            position.GetPositionAtOffset(
                                regmatch.Index + regmatch.Length,
                                LogicalDirection.Backward));
                        mr.ApplyPropertyValue(TextElement.BackgroundProperty, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow));
                        // The scan continues after the highlighted range. A run with no match
                        // gives an empty range at its start, which still counts toward the limit.
                        position = mr.End;
                        countfind++;
                    }
                    // Stops at the end of the document or after 21 runs.
                    if (position.Equals(MyTextInput.Document.ContentEnd) || countfind > 20)
                    {
                        position = null;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen_Search.cs  HighlightWordInRichTextBox Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Adds a shallow copy of each match to the search collection and binds the list to it.
        /// </summary>
        private void FillNotificationList(List<UcNotificationFeedControl> notifications, ObservableCollection<UcNotificationFeedControl> searchNotificationControlCollection)
        {
            foreach (var notification in notifications)
            {
                searchNotificationControlCollection.Add(notification.ShallowCopy(notification, MainFrameControl));
            }
            notificationListView.ItemsSource = searchNotificationControlCollection;
        }

        /// <summary>
        /// Ends a search: the copies are cleared, the main collection is bound again and the header
        /// is shown.
        /// </summary>
        public void setItemSource()
        {
            if (searchNotificationControlCollection != null)
            {
                searchNotificationControlCollection.Clear();
            }
            notificationListView.ItemsSource = notificationControlCollection;
            MainFrameControl.notificationheaderControl.gridNotificationHeader.Visibility = Visibility.Visible;
        }

        #endregion Search

        /// <summary>
        /// Asks the server to mark everything read, not just the loaded items. Nothing changes on
        /// screen until OnMarkEverythingAsRead runs.
        /// </summary>
        public void mnuMarkEverythingAsReadclick()
        {
            FenroDorJsonConnector mobjConnector = null;
            {
                {
                    string response = string.Empty;
                    mobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    {
                        {
                            mobjConnector.MarkEverythingAsReadResponseEvent += new FenroDorJsonConnector.NotifyMarkEverythingAsReadResponseEvent(OnMarkEverythingAsRead);
                            mobjConnector.markEverythingAsRead();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After a reply with ms_response it redraws the badge from the counters already held, then
        /// calls the header refresh, which reloads the list and counts. An error reply is acted on
        /// only for a suspended domain or deactivated user.
        /// </summary>
        public void OnMarkEverythingAsRead(Object sender)
        {
            SoldaFen lobjRequest = (SoldaFen)sender;
            lobjRequest.mobjConnector.MarkEverythingAsReadResponseEvent -= new FenroDorJsonConnector.NotifyMarkEverythingAsReadResponseEvent(OnMarkEverythingAsRead);
            string response = lobjRequest.requestData.strResponse;

            MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();

            if (response != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(response).Tables["error"] != null)
            {
                DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(response);
                bool domainExpired = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                if (domainExpired)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        UpdateNotificationUIDelegate d = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                        d.BeginInvoke(null, null);
                        MainFrameControl.getErrorMessageString(tempDataSet);
                    }));
                }
            }
            else if (response != string.Empty && response != "Error")
            {
                FenroDorJsonConnector mobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                ldsNotificationDataSet = mobjConnector.GetDataSetFromJSON(response);

                if (ldsNotificationDataSet.Tables.Contains("ms_response"))//Success tag returned for mark everything as read
                {
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        setAllFeedFilterUnreadCounterValuesToUI();
                        MainFrameControl.notificationheaderControl.mnuRefresh_Click(null, null);
                    }));
                }
            }
            lobjRequest.nullifySoldaFenDataObject(lobjRequest);
        }

        /// <summary>
        /// Removes the handler before adding it, so Loaded firing more than once leaves a single
        /// subscription to the footer's logout.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainFrameControl.footerUserControl != null)
                {
                    MainFrameControl.footerUserControl._logout -= new UC_FooterControl.Logout(footerUserControl_logout);
                    MainFrameControl.footerUserControl._logout += new UC_FooterControl.Logout(footerUserControl_logout);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UserControl_Loaded ex_ " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Opens the site in the default browser with the session id as request_token, appended
        /// after "?&amp;".
        /// </summary>
        private void ViewFeeds_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string loginURI = MainFrameControl.CurrentSite.URL;
                Process.Start(loginURI + "?&request_token=" + SeldaTra.Constants.SESSION_ID);
            }
            catch (Exception ex1)
            {
                Helper.WriteToLogFile("ViewFeeds_Click ex_ " + ex1.Message, LoggingLevel.Error, null, true);
            }
        }

        #region Upgrade message

        /// <summary>
        /// Hides the upgrade message when its image is clicked.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                gridUpgradeMessage.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex1)
            {
                Helper.WriteToLogFile("Image_MouseLeftButtonUp ex_ " + ex1.Message, LoggingLevel.Error, null, true);
            }
        }

        #endregion Upgrade message

        /// <summary>
        /// Sets the page sent with list requests back to the first page.
        /// </summary>
        internal void ResetPage()
        {
            try
            {
                CurrentPage = 1;
            }
            catch (Exception ex1)
            {
                Helper.WriteToLogFile("ResetPage ex_ " + ex1.Message, LoggingLevel.Error, null, true);
            }
        }
    }
}
