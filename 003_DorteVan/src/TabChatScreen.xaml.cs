/*
 * Hosts a window of chat tabs: each TabItem carries a ChatScreen as its content and a
 * TabScreenHeader as its header, and its DataContext holds the string key that callers use to find
 * it. Most public methods scan ChatTabControl.Items, match a tab by that key, by conversation id
 * or by uniqueChatId, and forward the work to the matching ChatScreen, often through the
 * dispatcher. A static DispatcherTimer refreshes one-to-one presence every minute from the
 * colleague master DataTable, and a "#NEW#" placeholder tab is kept after the conversation tabs.
 * Network changes set per-screen IsDirty flags, which later selection or reconnection reads and
 * clears. Closing saves the window position, stops the timer and disposes every screen.
 */
#region Namespaces

using FenroDorCommons;
using DorteVan.Data;
using DorteVan.WPFWindow;
using SeldaTra;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static SeldaTra.ConnectorHelper;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Linq;
using static DorteVan.MainFrame;
#endregion

namespace DorteVan
{
    #region TabChatScreen
    /// <summary>
    /// Interaction logic for TabChatScreen.xaml
    /// </summary>
    public partial class TabChatScreen : Window, IDisposable
    {
        #region Fields and Properties

        #region Private Fields

        // Opacity for selected Chat Tab
        private double SelectedTabOpacity = 1;

        /// <summary>
        /// contains a reference of the Main Frames
        /// </summary>
        private MainFrame mainFrameControl;

        // Opacity for mouse over
        private Double MouseoverTabOpecity = 0.75;

        // Opacity for when tab not selecte
        private double UnselctedTabOpacity = 0.5;

        /// <summary>
        /// TabScreenHeaderControl
        /// </summary>
        private TabScreenHeader tabheader;

        /// <summary>
        /// Selected tab Conversation Id
        /// </summary>
        public string SelectedTabConversationId = string.Empty;

        /// <summary>
        /// the flag value to decide if chat screen is in logout process or not
        /// </summary>
        public bool logoutProcessStarted;

        /// <summary>
        /// contains the Grid for doc control
        /// </summary>
        private Grid dockgrid;

        /// <summary>
        /// contains the status if this control is docked or not
        /// </summary>
        public bool IsinDockState;

        /// <summary>
        /// Image for un-docking of chat screen
        /// </summary>
        private Image imgUnDock;

        /// <summary>
        /// Pointer position relative to dockgrid, taken when the left border is pressed; the move
        /// handler subtracts the current X from this X to get the width change.
        /// </summary>
        private Point mouseDownPos;

        /// <summary>
        /// Window bounds when the left-border drag began. Each move is computed against these fixed
        /// values rather than the live size, so the width changes do not add up from one move to
        /// the next.
        /// </summary>
        private Rect OrigRect = new Rect();

        /// <summary>
        /// True from a left-border press until its release, and only set while dockgrid is
        /// non-null. It gates both the move handler and the release logic.
        /// </summary>
        private bool mouseDown;

        /// <summary>
        /// FIFO of acknowledgement DataRows. SetAckedMsgCount fills it and StartAck drains it one
        /// row at a time. The queue is non-generic, so each dequeued item is cast back to DataRow.
        /// </summary>
        private Queue q = new Queue();

        /// <summary>
        /// Shared by every instance. The constructor creates it only while it is null, and
        /// Window_Closed stops it, unhooks it and sets it back to null, so the next window opened
        /// creates a fresh timer bound to that window.
        /// </summary>
        public static DispatcherTimer mobjUpdateActiveAtTimer = null;

        /// <summary>
        /// Static, so one lock object serves every window even though each window has its own queue
        /// instance. It guards the Enqueue in SetAckedMsgCount.
        /// </summary>
        private static object lockQueue = new object();

        /// <summary>
        /// emojiBoard
        /// </summary>
        public EmojiBoard_GIF emojiBoard;

        /// <summary>
        /// Set by Window_LocationChanged, which is attached only after Window_Loaded has placed the
        /// window. SaveWindowPosition persists the bounds only when this is true, so a window that
        /// never moved keeps the previously stored position.
        /// </summary>
        private bool _LocationChanged;

        private BackgroundWorker bw;

        /// <summary>
        /// Resource bundle obtained from ResourceBundle.GetInstance when the instance is created.
        /// refreshResourceBundleUI reads the left border colour from it.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        #endregion

        #endregion

        #region Functionalities

        #region Constructor

        /// <summary>
        /// Constructor for Initialize the Controls
        /// </summary>
        public TabChatScreen(MainFrame pmainFrameControl)
        {

            // InitializeComponent must run first so that the named XAML elements, such as
            // FrameLeftBorder and gridNetworkUnavailable, exist before refreshResourceBundleUI and
            // the status check below use them.
            InitializeComponent();
            refreshResourceBundleUI();
            mainFrameControl = pmainFrameControl;
            // Only the first window to be built while the static timer is null creates and starts
            // it. Later windows reuse it, so its Tick handler stays bound to the instance that
            // created it until Window_Closed nulls it.
            if (mobjUpdateActiveAtTimer == null)
            {
                mobjUpdateActiveAtTimer = new DispatcherTimer();
                mobjUpdateActiveAtTimer.Interval = TimeSpan.FromMinutes(1);
                mobjUpdateActiveAtTimer.Tick += new EventHandler(mobjUpdateActiveAtTimer_Tick);
                mobjUpdateActiveAtTimer.Start();
            }
            // When the socket engine reports no connection at construction, the
            // network-unavailable banner is shown at once and the retry countdown text is copied
            // from the main frame. This is a one-time copy, not a binding.
            if (!SocketEngineStatus.GetStatus())
            {
                this.gridNetworkUnavailable.Visibility = Visibility.Visible;
                if (mainFrameControl != null)
                {
                    this.txtRetryTimer.Text = mainFrameControl.txtRetryTimer.Text;
                }
            }
            // Logs the runtime type name of this window as the screen name.
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        /// <summary>
        /// Stops the timer, resets it to one minute and restarts it before doing the refresh, so
        /// the next tick is counted from now. DispatcherTimer raises Tick on its dispatcher thread,
        /// so the refresh can touch the tab controls directly.
        /// </summary>
        private void mobjUpdateActiveAtTimer_Tick(object sender, EventArgs e)
        {
            mobjUpdateActiveAtTimer.Stop();
            mobjUpdateActiveAtTimer.Interval = TimeSpan.FromMinutes(1);
            mobjUpdateActiveAtTimer.Start();
            updateActiveAtPresenceValue();
        }

        private void updateActiveAtPresenceValue()
        {
            // For each tab whose ChatScreen holds a one-to-one "chat" conversation, this finds the
            // colleague's row in the main frame's master DataTable by chatColleagueID and type. It
            // then pushes values from that row to both the chat screen's presence image and the
            // main frame's profile screen.
            try
            {
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    // Each tab has its own try block, so a failure on one tab is logged and the
                    // loop goes on with the next tab.
                    try
                    {
                        TabItem item = ChatTabControl.Items[i] as TabItem;
                        if (null != item.Header)
                        {
                            TabScreenHeader header = item.Header as TabScreenHeader;
                            ChatScreen chatScreen = item.Content as ChatScreen;

                            if (mainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null && chatScreen != null &&
                                    chatScreen.conversation != null && chatScreen.conversation.type == "chat")
                            {
                                string convoid = chatScreen.conversation.userID;
                                // Single quotes in the id are doubled so the DataTable.Select
                                // filter stays a valid string literal; for example, O'Neil becomes
                                // O''Neil. A null userID becomes an empty filter value.
                                DataRow[] filteredRows = mainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + (convoid ?? string.Empty).Replace("'", "''") + "' and chatconversation_type='chat'");
                                if (filteredRows.Length > 0)
                                {
                                    // Only the first matching row is used, and its values are read
                                    // by column position. The master table's column order must
                                    // therefore stay fixed, and reading index 39 needs at least 40
                                    // columns; a shorter row throws, and the error is logged for
                                    // that tab only.
                                    chatScreen.setPresenceImage(filteredRows[0].ItemArray[5].ToString(), filteredRows[0].ItemArray[2].ToString(), false, filteredRows[0].ItemArray[39].ToString(), filteredRows[0].ItemArray[3].ToString());
                                    mainFrameControl.setPresenceInProfileScreen(convoid, filteredRows[0].ItemArray[3].ToString(), filteredRows[0].ItemArray[5].ToString(), filteredRows[0].ItemArray[29].ToString(), filteredRows[0].ItemArray[39].ToString());
                                }
                            }
                        }
                    }
                    catch (Exception ex1)
                    {
                        Helper.WriteToLogFile("updateActiveAtPresenceValue1 Ex_" + ex1.Message.ToString(), LoggingLevel.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("updateActiveAtPresenceValue Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Event Handler for selct the chat to display in the centre
        /// </summary>
        /// <param name="sender">object which invoke the event</param>
        /// <param name="e">Arguments for the event</param>
        private void ChatTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // tabheader still points at the previously selected header, so this step dims that
                // header before the new selection is highlighted.
                if (tabheader != null)
                {
                    tabheader.tabGrid.Opacity = UnselctedTabOpacity;
                }

                TabItem TabitemSelected = ChatTabControl.SelectedItem as TabItem;

                if (TabitemSelected != null)
                {
                    ChatScreen chatScreen = TabitemSelected.Content as ChatScreen;

                    if (chatScreen != null)
                    {
                        // Dispatcher.Invoke is synchronous, and SelectionChanged is raised on the
                        // UI thread, so this block runs inline. A screen marked dirty while
                        // offline is reloaded on selection only when _isNetworkAvailable is true;
                        // otherwise it stays dirty for the reconnect path.
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            try
                            {
                                if (_isNetworkAvailable && chatScreen.IsDirty)
                                {
                                    chatScreen.RefreshChatMessages();
                                    chatScreen.IsDirty = false;
                                }
                            }
                            catch (Exception ex1)
                            {
                                Helper.WriteToLogFile("ChatTabControl_SelectionChanged 1 Ex_" + ex1.Message.ToString(), LoggingLevel.Error);
                            }
                        }));


                        // When the tab had unread messages, a LayoutUpdated handler is attached so
                        // the list scrolls to the bottom once it has been laid out. The handler
                        // removes itself after running once.
                        if (chatScreen.Unreadchatcount > 0)
                        {
                            chatScreen.ChatListBox.LayoutUpdated += new EventHandler(ChatListBox_LayoutUpdated);
                        }

                        // Selecting a tab counts as reading it: the unread count resets to zero
                        // and the header badge is updated with that zero.
                        chatScreen.Unreadchatcount = 0;
                        TabScreenHeader header = TabitemSelected.Header as TabScreenHeader;
                        header.SetChatUnreadCount(chatScreen.Unreadchatcount);

                        // The newly selected header becomes tabheader, so the next selection
                        // change can dim it, and it is shown at full opacity.
                        TabScreenHeader tabheader1 = TabitemSelected.Header as TabScreenHeader;
                        tabheader = tabheader1;
                        tabheader.tabGrid.Opacity = SelectedTabOpacity;

                        // The arrow and bubble styling are applied here only when the tab is
                        // already loaded. For a tab that is still loading, tabitem_Loaded
                        // repositions the arrow instead.
                        if (TabitemSelected.IsLoaded)
                        {
                            this.ChangeArrowposition();
                            UpdateRichtextboxWidth(chatScreen, this.ActualWidth);
                        }

                        // This work runs on a new STA thread so that the socket call and the
                        // notification scan do not block the UI. SelectedTabConversationId is
                        // written from that thread, and any UI change from it has to go through
                        // the dispatcher.
                        System.Threading.ThreadStart getDataModelStart = delegate ()
                        {
                            try
                            {
                                // This branch covers real conversations only: the id must be
                                // non-empty and non-null and the userID non-null. The placeholder
                                // tab, with its empty id, falls through to the "#NEW#" branch
                                // below.
                                if (null != chatScreen.conversation && chatScreen.conversation.id != string.Empty && chatScreen.conversation.id != null && chatScreen.conversation.userID != null)
                                {
                                    SelectedTabConversationId = chatScreen.conversation.id;
                                    string user_LoginID = chatScreen.conversation.userID;
                                    // An empty userID is sent as "0" in the readable-chat notice.
                                    if (string.Empty == user_LoginID)
                                    {
                                        user_LoginID = "0";
                                    }

                                    // Send Ready to Consume Chat
                                    if (mainFrameControl.mainFrame_Push_Socket != null)
                                        mainFrameControl.mainFrame_Push_Socket.SendReadableChat(null, chatScreen.conversation.id, user_LoginID, chatScreen.conversation.type);
                                    // The scan runs only when the main frame's collection holds
                                    // more than one entry. Group and huddle messages are matched
                                    // on their to field against the conversation id, and other
                                    // messages on their from field against the userID.
                                    if (mainFrameControl.MessageControlCollection != null && mainFrameControl.MessageControlCollection.Count > 1)
                                    {
                                        ObservableCollection<MessageData> MessageControlCollection_Temp = new ObservableCollection<MessageData>();

                                        bool f1 = false;
                                        string fromTo = string.Empty;
                                        string userToCheck = string.Empty;
                                        for (int i = 0; i < mainFrameControl.MessageControlCollection.Count; i++)
                                        {
                                            MessageData mData = mainFrameControl.MessageControlCollection[i];
                                            if (mData.type.ToUpper() == "groupchat".ToUpper() || mData.type.ToUpper() == "huddle".ToUpper())
                                            {
                                                fromTo = mData.to;
                                                userToCheck = chatScreen.conversation.id;
                                            }
                                            else
                                            {
                                                fromTo = mData.from;
                                                userToCheck = chatScreen.conversation.userID;
                                            }
                                            if (fromTo.ToUpper() != userToCheck)
                                            {
                                                MessageControlCollection_Temp.Add(mData);
                                            }
                                            else
                                            {
                                                f1 = true;
                                            }
                                        }

                                        // f1 records whether any queued message belongs to this
                                        // conversation. When one does and toasts are configured
                                        // not to auto-hide, the tray balloon is closed, because
                                        // the user is now viewing that chat.
                                        if (f1 && DocUserConfig.document.NotificationToasterDntAutoHide)
                                        {
                                            if (mainFrameControl.mainApplicationWindowObject.MyNotifyIcon != null)
                                                mainFrameControl.mainApplicationWindowObject.MyNotifyIcon.CloseBalloon();
                                        }
                                    }
                                }
                                else if (chatScreen != null && chatScreen.conversation != null && chatScreen.conversation.userID == "#NEW#")
                                {
                                    // The placeholder tab records "#NEW#" as the selected
                                    // conversation and hides its options grid. BeginInvoke is
                                    // required here because this code runs on the worker thread,
                                    // not the UI thread.
                                    this.SelectedTabConversationId = "#NEW#";
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate ()
                                    {
                                        chatScreen.gridChatOptions.Visibility = Visibility.Collapsed;
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("ChatTabControl_SelectionChanged 2 Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                            }
                        };

                        // STA apartment state is set before Start. The thread is not joined, so
                        // the selection handler returns before this work finishes.
                        Thread t0 = new Thread(getDataModelStart);
                        t0.SetApartmentState(ApartmentState.STA);
                        t0.Start();

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("updateActiveAtPresenceValue11 Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        private void ChatListBox_LayoutUpdated(object sender, EventArgs e)
        {

            // A one-shot handler: it scrolls the list of the currently selected tab to the bottom
            // through its template part "ChatScrollViewer", then unsubscribes. Removing a newly
            // created delegate works because delegate equality compares the target and the method.
            // If the selection changed in the meantime, the scroll and the unsubscribe act on the
            // new tab's list.
            try
            {
                if (ChatTabControl != null)
                {
                    TabItem TabitemSelected = ChatTabControl.SelectedItem as TabItem;

                    if (TabitemSelected != null)
                    {
                        ChatScreen chatScreen = TabitemSelected.Content as ChatScreen;

                        if (chatScreen != null)
                        {
                            ScrollViewer scrollViewer = chatScreen.ChatListBox.Template.FindName("ChatScrollViewer", chatScreen.ChatListBox) as ScrollViewer;

                            if (scrollViewer != null)
                            {
                                scrollViewer.ScrollToBottom();
                            }
                            chatScreen.ChatListBox.LayoutUpdated -= new EventHandler(ChatListBox_LayoutUpdated);
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                Helper.WriteToLogFile("ChatListBox_LayoutUpdated Ex_" + ex1.Message.ToString(), LoggingLevel.Error);
            }
        }

        #region METHODS

        /// <summary>
        /// Add New chat Screen tab
        /// </summary>
        /// <param name="chatmsg">chat Screen Object</param>	
        public void AddChatScreen(ChatScreen objChatScreen, bool IsFocused)
        {
            // Builds a header and a TabItem for the screen and hooks the hover and load handlers.
            // It then sets the photo or placeholder, the tooltip and the DataContext key, and adds
            // the tab. The tab is either selected or its unread count is incremented, and finally
            // the "#NEW#" placeholder is moved back to the end.
            try
            {
                TabScreenHeader HeaderControl = new TabScreenHeader();
                TabItem tabitem = new TabItem();
                tabitem.Loaded += new RoutedEventHandler(tabitem_Loaded);
                tabitem.MouseEnter += new MouseEventHandler(tabitem_MouseEnter);
                tabitem.MouseLeave += new MouseEventHandler(tabitem_MouseLeave);

                try
                {
                    // For a conversation flagged as having a default photo, the colleague list
                    // recomputes the flag; group chats are looked up by conversation id and others
                    // by userID. Errors in this photo setup are swallowed so the tab is still
                    // added.
                    if (objChatScreen.conversation.has_default_photo)
                    {
                        if (objChatScreen.conversation.type == "groupchat")
                        {
                            objChatScreen.conversation.has_default_photo = mainFrameControl.chatColleaguesListControl.SetHasDefaultPhotoFlag(objChatScreen.conversation.id, objChatScreen.conversation.type);
                        }
                        else
                        {
                            objChatScreen.conversation.has_default_photo = mainFrameControl.chatColleaguesListControl.SetHasDefaultPhotoFlag(objChatScreen.conversation.userID, objChatScreen.conversation.type);
                        }
                    }

                    if (!objChatScreen.conversation.has_default_photo)
                    {
                        HeaderControl.imgchatUserPhoto.Source = objChatScreen.ChatImageSource;
                    }
                    else
                    {
                        objChatScreen.setPlaceHolderGrid(HeaderControl, objChatScreen.conversation);
                    }
                }
                catch (Exception)
                {
                }

                // The tooltip uses the name shown in the screen's own name text when that text
                // block exists, and the conversation's userName otherwise.
                if (objChatScreen != null && objChatScreen.txtChatUserName != null)
                {
                    HeaderControl.ToolTip = objChatScreen.txtChatUserName.Text;
                }
                else
                {
                    HeaderControl.ToolTip = objChatScreen.conversation.userName;
                }
                tabitem.Header = HeaderControl;
                tabitem.Content = objChatScreen;

                // The DataContext key is chosen as follows: a groupchat with an id uses the id;
                // any other conversation with an id uses userID when it is non-empty and the id
                // otherwise; an empty id always uses userID. For example, a chat with id "c1" and
                // userID "u7" is keyed "u7". Lookups by key elsewhere depend on this rule.
                if (!string.Empty.Equals(objChatScreen.conversation.id))
                {
                    if (objChatScreen.conversation.type == "groupchat")
                    {
                        tabitem.DataContext = objChatScreen.conversation.id;
                        HeaderControl.SetGroupSettings();
                    }
                    else
                    {
                        if (!string.Empty.Equals(objChatScreen.conversation.userID))
                        {
                            tabitem.DataContext = objChatScreen.conversation.userID;
                        }
                        else
                        {
                            tabitem.DataContext = objChatScreen.conversation.id;
                        }
                        // Non-group tabs start with the offline status image and keep it until a
                        // presence update changes it.
                        HeaderControl.imgStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_offline.png", UriKind.Absolute);
                    }
                }
                else
                {
                    tabitem.DataContext = objChatScreen.conversation.userID;
                }


                objChatScreen.closeGrid.MouseLeftButtonDown += new MouseButtonEventHandler(closeGrid_MouseLeftButtonDown);
                ChatTabControl.Items.Add(tabitem);
                // The new tab is selected when the caller asks for focus or when it is the only
                // tab; selecting it fires SelectionChanged. Otherwise it is added in the
                // background with its unread badge raised by one.
                if (IsFocused || ChatTabControl.Items.Count == 1)
                {
                    ChatTabControl.SelectedItem = tabitem;

                    // UpdateLayout forces a synchronous layout pass, so the selected tab is
                    // measured before the placeholder tab is rearranged.
                    tabitem.UpdateLayout();
                }
                else
                {
                    objChatScreen.Unreadchatcount++;
                    HeaderControl.SetChatUnreadCount(objChatScreen.Unreadchatcount);
                }

                // Runs after every add, so the placeholder tab ends up after the newly added tab.
                checkAndAddDefaultTabItem();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddChatScreen Ex_::" + ex.Message, LoggingLevel.Error);
            }
        }

        private void closeGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void tabitem_MouseLeave(object sender, MouseEventArgs e)
        {
            // When the pointer leaves an unselected tab, its header goes back to the unselected
            // opacity of 0.5. The selected tab keeps full opacity.
            try
            {
                TabItem tabitem = sender as TabItem;
                if (!tabitem.IsSelected)
                {
                    TabScreenHeader tabHeader = tabitem.Header as TabScreenHeader;
                    tabHeader.tabGrid.Opacity = UnselctedTabOpacity;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("tabitem_MouseLeave Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        private void tabitem_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering over an unselected tab raises its header to 0.75 opacity. A selected tab
            // stays at full opacity.
            try
            {
                TabItem tabitem = sender as TabItem;
                if (!tabitem.IsSelected)
                {
                    TabScreenHeader tabHeader = tabitem.Header as TabScreenHeader;
                    tabHeader.tabGrid.Opacity = MouseoverTabOpecity;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("tabitem_MouseEnter Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        private void tabitem_Loaded(object sender, RoutedEventArgs e)
        {
            // Whichever tab raised Loaded, this re-applies full opacity to the currently selected
            // tab and queues an arrow repositioning.
            try
            {
                if (ChatTabControl.SelectedItem != null)
                {
                    TabItem tabitem = (TabItem)ChatTabControl.SelectedItem;
                    if (tabitem.IsSelected)
                    {
                        TabScreenHeader tabHeader = tabitem.Header as TabScreenHeader;
                        tabHeader.tabGrid.Opacity = SelectedTabOpacity;
                    }
                    this.ChangeArrowposition();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("tabitem_Loaded Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// call back fo the widnow resize event
        /// </summary>
        /// <param name="sender">object refrence to the window</param>
        /// <param name="e">sizechanged arrgument</param>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The arrow is repositioned on every size change. On a width change, every screen is
            // flagged for restyling, but only the selected screen is restyled now, with the new
            // width minus 50. The other screens keep the flag until a later UpdateRichtextboxWidth
            // call on them, such as the one made when a loaded tab is selected.
            try
            {
                ChangeArrowposition();
                if (e.WidthChanged)
                {
                    ChatScreen chatScreen = null;
                    if (ChatTabControl.SelectedItem != null)
                    {
                        TabItem TabitemSelected = (TabItem)ChatTabControl.SelectedItem;
                        chatScreen = TabitemSelected.Content as ChatScreen;
                    }

                    for (int i = 0; i < ChatTabControl.Items.Count; i++)
                    {
                        TabItem item = ChatTabControl.Items[i] as TabItem;
                        ChatScreen chatScreen1 = item.Content as ChatScreen;
                        chatScreen1.Isdirtyflagforwidth = true;
                    }
                    UpdateRichtextboxWidth(chatScreen, e.NewSize.Width - 50);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_SizeChanged TAB chat screen = " + ex.Message, LoggingLevel.Error);
            }
        }

        public void ChangeArrowposition()
        {
            // Queued with BeginInvoke, so it runs after the current layout work. The margin is
            // reset to zero first. Then the header's origin, translated to the window root, gives
            // an X offset, and the arrow's left margin becomes |X| + 11; for example, a header at
            // X 120 puts the arrow at a margin of 131.
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    if (ChatTabControl.SelectedItem != null)
                    {
                        TabItem tabitem = (TabItem)ChatTabControl.SelectedItem;
                        tabitem.UpdateLayout();
                        TabScreenHeader tabHeader = tabitem.Header as TabScreenHeader;
                        ChatScreen chatScreen = tabitem.Content as ChatScreen;
                        chatScreen.imgarrow.Margin = new Thickness(0, 0, 0, 0);

                        Point position = tabHeader.TranslatePoint(new Point(0, 0), null);
                        double pos = Math.Abs(position.X);
                        chatScreen.imgarrow.Margin = new Thickness(pos + 11, 0, 0, 0);
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ChangeArrowposition TAB chat screen = " + ex.Message, LoggingLevel.Error);
                }
            }));
        }

        public void UpdateRichtextboxWidth(ChatScreen ChatScreenobj, double width)
        {
            // Runs on the dispatcher, and only while the screen's Isdirtyflagforwidth flag is set.
            // The flag check sits outside the loop, so a single pass restyles every message. The
            // flag is cleared at the first non-GIF message that gets restyled.
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    if (null != ChatScreenobj && ChatScreenobj.Isdirtyflagforwidth == true)
                    {
                        for (int i = 0; i < ChatScreenobj.ChatListBox.Items.Count; i++)
                        {

                            UC_ChatSendMessageControl chatSendMessageControl = ChatScreenobj.ChatListBox.Items[i] as UC_ChatSendMessageControl;

                            // Send controls are tested first. Any item that is not a non-GIF send
                            // control falls into the receive branch; a GIF send control then fails
                            // the cast to a receive control and is left alone.
                            if (null != chatSendMessageControl && CheckGif(chatSendMessageControl.Sentmessage) == false)
                            {
                                bool isone = false;
                                if (chatSendMessageControl.txtTotalAcknowlegedStatus.Text.ToString() != string.Empty)
                                {
                                    isone = true;
                                }

                                ChatScreenobj.Isdirtyflagforwidth = false;
                                // Colours are parsed from the configured strings with
                                // BrushConverter each time. A string that cannot be parsed throws,
                                // which ends the whole pass; the error is logged.
                                chatSendMessageControl.grdshareBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleColor);
                                chatSendMessageControl.brdSendMSGGrid.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleColor);
                                chatSendMessageControl.FileControlBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleColor);
                                chatSendMessageControl.HuddeleControl.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleColor);
                                chatSendMessageControl.HuddleControl.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleColor);
                                chatSendMessageControl.txtSendBlock.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleForegroundColor);
                                chatSendMessageControl.filename.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleForegroundColor);
                            }
                            else
                            {
                                UC_ChatReceiveMessageControl chatReceiveMessageControl = ChatScreenobj.ChatListBox.Items[i] as UC_ChatReceiveMessageControl;

                                if (null != chatReceiveMessageControl && CheckGif(chatReceiveMessageControl.Receivemessage) == false)
                                {
                                    bool isone = false;
                                    if (chatReceiveMessageControl.txtTotalAcknowlegedStatus.Text.ToString() != string.Empty)
                                    {
                                        isone = true;
                                    }

                                    ChatScreenobj.Isdirtyflagforwidth = false;
                                    chatReceiveMessageControl.brdShare.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
                                    chatReceiveMessageControl.grdshareBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
                                    chatReceiveMessageControl.brdrReceiveMSGGrid.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
                                    chatReceiveMessageControl.FileControlBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
                                    chatReceiveMessageControl.HuddeleControl.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
                                    chatReceiveMessageControl.HuddleControl.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
                                    chatReceiveMessageControl.txtReceiveBlock.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveForegroundBubbleColor);
                                    chatReceiveMessageControl.filename.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveForegroundBubbleColor);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("TabChatScreen.cs  UpdateRichtextboxWidth Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }
            }));
        }

        private bool CheckGif(MessageData messageData)
        {
            // Returns true when either message_sub_type or subType equals "GIF" after
            // upper-casing, so "gif" also matches. A null messageData throws inside the try block,
            // which is logged, and the method then returns false.
            try
            {

                if (messageData.message_sub_type != null && messageData.message_sub_type.ToUpper() == "GIF")
                {
                    return true;
                }
                else if (messageData.subType != null && messageData.subType.ToUpper() == "GIF")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabChatScreen.cs  CheckGif Ex_" + ex.Message, LoggingLevel.Error, null, false);
            }

            return false;
        }

        public void SetChatScreenObject(string chatID, ConversationData conversationData = null)
        {
            // Finds the first tab whose DataContext key equals chatID. If the window is not active
            // it is shown and activated, and it is restored to normal state. Selecting the tab
            // then fires SelectionChanged.
            try
            {
                bool matchingChatScreenFound = false;
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    TabItem item = ChatTabControl.Items[i] as TabItem;

                    if (null != item.DataContext)
                    {
                        if (item.DataContext.ToString() == chatID)
                        {
                            if (!this.IsActive)
                            {
                                this.Show();
                                this.Activate();
                            }
                            this.WindowState = System.Windows.WindowState.Normal;
                            ChatTabControl.SelectedItem = item;
                            matchingChatScreenFound = true;
                            break;
                        }
                    }
                }


                // When no tab matches, the conversation is removed from ConversationRepository: by
                // the object when one is supplied, and by the id otherwise.
                if (!matchingChatScreenFound)
                {
                    if (conversationData != null)
                    {
                        ConversationRepository.RemoveConversation(conversationData);
                    }
                    else
                    {
                        ConversationRepository.RemoveConversation(chatID);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetChatScreenObject Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        public bool RefreshChatScreen(string chatID)
        {
            // Matches by uniqueChatId rather than by the DataContext key. It refreshes the first
            // matching screen and returns true; it returns false when no tab matches or when the
            // outer loop fails. Tabs with a null DataContext are skipped, and an error on one tab
            // is logged without stopping the scan.
            try
            {
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    try
                    {
                        TabItem item = ChatTabControl.Items[i] as TabItem;

                        if (null != item.DataContext)
                        {
                            TabScreenHeader header = item.Header as TabScreenHeader;
                            ChatScreen chatScreen = item.Content as ChatScreen;

                            if (chatScreen.uniqueChatId == chatID)
                            {
                                chatScreen.RefreshChatMessages();
                                return true;
                            }
                        }
                    }
                    catch (Exception ex1)
                    {
                        Helper.WriteToLogFile("RefreshChatScreen TabchatScreen Ex_" + ex1.Message.ToString(), LoggingLevel.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshChatScreen Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// this function used for change the  tabDatacontect with given email id and new value given to tabDatacontext
        /// </summary>
        /// <param name="stremailID"></param>
        /// <param name="strNewDataContextValue"></param>
        public void updateTabDataContext(string stremailID, string strNewDataContextValue)
        {
            // Re-keys the first tab whose DataContext equals stremailID, so later key lookups find
            // it under the new value. A tab with a null DataContext throws, and that ends the
            // loop; the error is logged.
            try
            {
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    TabItem item = ChatTabControl.Items[i] as TabItem;

                    if (item.DataContext.ToString() == stremailID)
                    {
                        item.DataContext = strNewDataContextValue;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("updateTabDataContext Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Call back function when the window get get close
        /// </summary>
        /// <param name="sender">object refrence to the window</param>
        /// <param name="e">Closed event argument</param>
        private void Window_Closed(object sender, EventArgs e)

        {
            try
            {
                // Saves the chat history config, the window position and the last receive time
                // before anything is torn down, because the position check reads the live window
                // size and state.
                MainFrame.SaveChatHistoryConfigfile();
                SaveWindowPosition();
                SaveLastReceveTime();

                // Stopping the timer, unhooking it and setting it to null lets the next
                // TabChatScreen create its own timer in its constructor.
                if (mobjUpdateActiveAtTimer != null)
                {
                    mobjUpdateActiveAtTimer.Stop();
                    mobjUpdateActiveAtTimer.Tick -= mobjUpdateActiveAtTimer_Tick;
                    mobjUpdateActiveAtTimer = null;
                }

                if (null != ChatTabControl)
                {
                    // SelectionChanged is detached before the screens are disposed and the items
                    // cleared, so that clearing the tabs does not run selection logic against
                    // screens that are being disposed.
                    ChatTabControl.SelectionChanged -= new SelectionChangedEventHandler(ChatTabControl_SelectionChanged);
                    for (int i = 0; i < ChatTabControl.Items.Count; i++)
                    {
                        TabItem item = ChatTabControl.Items[i] as TabItem;

                        if (item.Content is ChatScreen)
                        {
                            ChatScreen chatScreen = item.Content as ChatScreen;

                            chatScreen.Window_Closing(null, null);
                            chatScreen.Dispose();
                            item.Content = null;
                        }
                    }
                    ChatTabControl.Items.Clear();
                }

                // When the main frame is not logging out, its reference to this window is cleared
                // here. During logout that reference is left in place.
                if (null != mainFrameControl && !mainFrameControl.isInLogoutProcess)
                {
                    mainFrameControl.tabchatscreen = null;

                    SeldaTra.Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from Window_Closed TabChatscreen", LoggingLevel.Error, null, false);
                }
                
                // Dispose then unhooks and clears what is left. Items were already cleared above,
                // so its per-tab loop finds nothing, and it sets ChatTabControl and the main frame
                // link to null.
                this.Dispose();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closed TabchatScreen Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        private void SaveWindowPosition()
        {
            try
            {
                // Persists the bounds as "left,top,height,width" in invariant culture, in the
                // order Window_Loaded reads them back. This happens only when the window is not
                // maximized, has moved since load, is not docked, and its size differs from the
                // default. On a 1920×1080 virtual screen the default is 576 wide (30%) by 648 high
                // (60%), and a window at exactly that size is not saved.
                if (this.WindowState != WindowState.Maximized)
                {
                    if (_LocationChanged)
                    {
                        if (this.Height != System.Windows.SystemParameters.VirtualScreenHeight * 60 / 100 ||
                            this.Width != System.Windows.SystemParameters.VirtualScreenWidth * 30 / 100)
                        {
                            if (!IsinDockState)
                            {
                                string strChatWinPos = this.Left.ToString(CultureInfo.InvariantCulture) + "," + this.Top.ToString(CultureInfo.InvariantCulture) + "," + this.Height.ToString(CultureInfo.InvariantCulture) + "," + this.Width.ToString(CultureInfo.InvariantCulture);
                                Constants.ChatWindowPos = strChatWinPos;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closed SaveWindowPosition Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        public void SaveLastReceveTime()
        {
            try
            {
                // Copies the last message receive time from Constants into the user config
                // document.
                DocUserConfig.document.lastMessageReceiveTime = Constants.LAST_MESSAGE_RECEIVE_TIME;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closed SaveLastReceveTime Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Starts as false and is set only by NetworkChange_NetworkAvailabilityChanged.
        /// SelectionChanged reads it before reloading a dirty screen, so dirty screens are not
        /// reloaded on selection until this handler has reported the network as available.
        /// </summary>
        bool _isNetworkAvailable;
        public void NetworkChange_NetworkAvailabilityChanged(Boolean isNetworkAvailable)
        {
            try
            {
                _isNetworkAvailable = isNetworkAvailable;
                // On reconnect, only the selected tab is reloaded at once, if it is dirty, and
                // sendFailMessage is set before that reload. Other dirty tabs are reloaded when
                // they are next selected. The banner is hidden and the send button is re-enabled.
                if (isNetworkAvailable)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {

                            TabItem selectedTab = ChatTabControl.SelectedItem as TabItem;
                            if (selectedTab != null)
                            {
                                ChatScreen chatScreen = selectedTab.Content as ChatScreen;
                                if (chatScreen != null)
                                {
                                    if (chatScreen.IsDirty == true)
                                    {
                                        chatScreen.sendFailMessage = true;
                                        chatScreen.RefreshChatMessages();
                                        chatScreen.IsDirty = false;
                                        chatScreen.gridDelete.IsEnabled = true;
                                    }
                                }
                            }

                            gridNetworkUnavailable.Visibility = System.Windows.Visibility.Collapsed;
                            mainFrameControl.setbtnSendMessageState(true);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("TabChat NetworkChange_NetworkAvailabilityChanged Ex_::" + ex.Message, true, LoggingLevel.Error, null, true);
                        }
                    }));
                }
                else
                {
                    // The offline branch changes UI elements directly instead of through the
                    // dispatcher, so it must be called on the UI thread; otherwise the resulting
                    // exception is caught and logged. Every screen is marked dirty and its delete
                    // control is disabled.
                    mainFrameControl.setbtnSendMessageState(false);
                    gridNetworkUnavailable.Visibility = System.Windows.Visibility.Visible;
                    foreach (ChatScreen chatScreen in ChatTabControl.Items.OfType<TabItem>().Select(tabItem => tabItem.Content).OfType<ChatScreen>())
                    {
                        chatScreen.IsDirty = true;
                        chatScreen.gridDelete.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closed NetworkChange_NetworkAvailabilityChanged Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Set the presence online indicator
        /// </summary>
        public void RefreshPresenceStatus()
        {
            try
            {
                // Group chats and huddles are skipped. A one-to-one screen whose own lookup
                // returns a row with more than 39 columns gets its presence set directly, with the
                // name column unescaped as a URI string and then passed through Helper. Otherwise
                // the chat list for that screen is rebuilt on a separate STA thread.
                foreach (ChatScreen chatScreen in ChatTabControl.Items.OfType<TabItem>().Select(tabItem => tabItem.Content).OfType<ChatScreen>())
                {
                    if (chatScreen.conversation.type != "groupchat" && chatScreen.conversation.type != "huddle")
                    {
                        List<DataRow> filteredRows = chatScreen.GetDataRowfromMasterorColleaguesList();
                        if (null != filteredRows && filteredRows.Any() && filteredRows[0].ItemArray.Length > 39)
                        {
                            chatScreen.setPresenceImage(filteredRows[0].ItemArray[5].ToString(), Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(filteredRows[0].ItemArray[2].ToString())), false, filteredRows[0].ItemArray[39].ToString(), filteredRows[0].ItemArray[3].ToString());
                        }
                        else
                        {
                            System.Threading.ThreadStart getDataModelStart = delegate ()
                            {
                                // The foreach variable is a fresh variable on each iteration in C#
                                // 5 and later, so each thread captures its own screen.
                                mainFrameControl.chatColleaguesListControl.createChatList(chatScreen.conversation.type, chatScreen);
                            };
                            System.Threading.Thread t0 = new System.Threading.Thread(getDataModelStart);
                            t0.SetApartmentState(ApartmentState.STA);
                            t0.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshPresenceStatus Ex_::" + ex.Message, true, LoggingLevel.Error, null, true);
            }
        }

        #endregion

        /// <summary>
        /// Event Handler for closing the Window
        /// </summary>
        /// <param name="sender">object which invoke the event</param>
        /// <param name="e">Arguments for the event</param>
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Close raises the Closed event, and Window_Closed then does the saving and teardown.
            Close();
        }

        /// <summary>
        /// Event Handler for minimized the Window
        /// </summary>
        /// <param name="sender">object which invoke the event</param>
        /// <param name="e">Arguments for the event</param>
        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Event Handler for maximized the Window
        /// </summary>
        /// <param name="sender">object which invoke the event</param>
        /// <param name="e">Arguments for the event</param>
        private void Grid_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            // Maximizes the window and swaps the maximize button for the restore button. The
            // restore handler below reverses both steps.
            this.WindowState = System.Windows.WindowState.Maximized;
            gridScreenMaximize.Visibility = Visibility.Collapsed;
            gridScreenRestore.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Event Handler for back to original size of Window
        /// </summary>
        /// <param name="sender">object which invoke the event</param>
        /// <param name="e">Arguments for the event</param>
        private void Grid_MouseLeftButtonDown_3(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Normal;
            gridScreenRestore.Visibility = Visibility.Collapsed;
            gridScreenMaximize.Visibility = Visibility.Visible;
        }

        public void stopCreateChatListThread()
        {
            try
            {
                // Forwards the stop request to each screen. A tab whose content is not a
                // ChatScreen makes the call throw, which ends the loop; the error is logged.
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    TabItem item = ChatTabControl.Items[i] as TabItem;
                    ChatScreen chatScreen = item.Content as ChatScreen;
                    chatScreen.stopCreateChatListThread();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closed stopCreateChatListThread Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        public void imgDock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        public void imgUnDock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }



        private void FrameLeftBorder_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The left-border drag only starts while dockgrid is non-null. Capturing the mouse
                // keeps move events arriving even when the pointer leaves the border.
                if (dockgrid != null)
                {
                    mouseDown = true;
                    mouseDownPos = e.GetPosition(dockgrid);

                    FrameLeftBorder.CaptureMouse();
                    OrigRect.X = this.Left;
                    OrigRect.Y = this.Top;
                    OrigRect.Width = this.Width;
                    OrigRect.Height = this.Height;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closed FrameLeftBorder_MouseDown_1 Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }

        }

        private void FrameLeftBorder_MouseMove_1(object sender, MouseEventArgs e)
        {
            try
            {
                // The width grows as the pointer moves left: diff = pressX − currentX. For
                // example, a starting width of 350 with the press at X 10 and the pointer now at X
                // −40 gives diff 50 and width 400. The result is clamped to MinWidth and MaxWidth.
                if (dockgrid != null && mouseDown == true)
                {
                    Point pt = e.GetPosition(this.dockgrid);
                    double diff = mouseDownPos.X - pt.X;
                    double width = OrigRect.Width + diff;
                    if (width < this.MinWidth)
                    {
                        width = this.MinWidth;
                    }
                    else if (width > this.MaxWidth)
                    {
                        width = this.MaxWidth;
                    }
                    // Left is shifted by the change in width, so the right edge stays in place
                    // while the left edge follows the pointer.
                    var newRct = new Rect(OrigRect.Left + (OrigRect.Width - width), this.Top, width, this.Height);
                    DoResize(newRct);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closed FrameLeftBorder_MouseMove_1 Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }



        /// <summary>
        /// The size is set before the position. Any assignment that throws is logged, and the
        /// remaining assignments are skipped.
        /// </summary>
        private void DoResize(Rect rect)
        {
            try
            {
                this.Width = rect.Width;
                this.Height = rect.Height;
                this.Top = rect.Top;
                this.Left = rect.Left;
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closed DoResize Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        private void FrameLeftBorder_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Ending the drag releases the capture and registers the window again as a
                // right-edge app bar, using the new width.
                if (mouseDown == true)
                {
                    mouseDown = false;
                    FrameLeftBorder.ReleaseMouseCapture();
                    AppBarFunctions.SetAppBar(this, ABEdge.ABE_RIGHT);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closed FrameLeftBorder_MouseUp_1 Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }


        public ChatScreen checkAndAddDefaultTabItem()

        {
            // Keeps the "#NEW#" placeholder after the other tabs. If it exists, it is removed and
            // added again at the end; if it does not, a new one is built and added. The new
            // ChatScreen is returned only when one was built; null is returned when the
            // placeholder was moved or an error occurred. For example, tabs [A, #NEW#] with B just
            // added become [A, B, #NEW#].
            try
            {
                bool flag = false;
                ChatScreen chatScreen = null;
                int index = 0;
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    TabItem item = ChatTabControl.Items[i] as TabItem;
                    // While the main frame's removeAddTab is true, the scan only looks for the
                    // placeholder so it can remove it and clear the flag. Because flag stays
                    // false, a fresh placeholder is then built below. If no placeholder exists,
                    // removeAddTab stays true.
                    if (mainFrameControl.removeAddTab == true)
                    {
                        if (null != item.DataContext)
                        {
                            if (item.DataContext.ToString() == "#NEW#")
                            {
                                mainFrameControl.removeAddTab = false;
                                ChatTabControl.Items.Remove(item);
                                flag = false;
                                index = 0;
                                break;
                            }
                        }
                        continue;
                    }
                    if (null != item.DataContext)
                    {
                        if (item.DataContext.ToString() == "#NEW#")
                        {
                            flag = true;
                            index = i;
                            break;
                        }
                    }
                }
                if (!flag)
                {
                    ConversationData conversation = null;
                    // The placeholder conversation has userID "#NEW#", type "chat" and no default
                    // photo, so its header shows the plus image. When its id is empty, the key
                    // below becomes "#NEW#", which is the value the search above looks for.
                    conversation = new ConversationData(string.Empty);
                    conversation.userID = "#NEW#";
                    conversation.type = "chat";
                    conversation.has_default_photo = false;
                    chatScreen = new ChatScreen(conversation, mainFrameControl, null);
                    chatScreen.ChatImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_plus.png", UriKind.Absolute));
                    TabScreenHeader HeaderControl = new TabScreenHeader();
                    TabItem tabitem = new TabItem();
                    tabitem.Loaded += new RoutedEventHandler(tabitem_Loaded);
                    tabitem.MouseEnter += new MouseEventHandler(tabitem_MouseEnter);
                    tabitem.MouseLeave += new MouseEventHandler(tabitem_MouseLeave);

                    try
                    {
                        if (chatScreen.conversation.has_default_photo == false)
                        {
                            HeaderControl.imgchatUserPhoto.Source = chatScreen.ChatImageSource;
                        }
                        else
                        {
                            chatScreen.setPlaceHolderGrid(HeaderControl, chatScreen.conversation);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    HeaderControl.ToolTip = "New Conversation";
                    HeaderControl.gridProfileImage.OpacityMask = null;
                    tabitem.Header = HeaderControl;
                    tabitem.Content = chatScreen;

                    if (string.Empty != chatScreen.conversation.id)
                    {
                        if (string.Empty != chatScreen.conversation.userID)
                        {
                            tabitem.DataContext = chatScreen.conversation.userID;
                        }
                        else
                        {
                            tabitem.DataContext = chatScreen.conversation.id;
                        }
                    }
                    else
                    {
                        tabitem.DataContext = chatScreen.conversation.userID;
                    }
                    ChatTabControl.Items.Add(tabitem);
                }
                else
                {
                    // Removing the tab and adding it again moves it to the last position while
                    // keeping the same TabItem and ChatScreen.
                    TabItem selectedTab = ChatTabControl.Items[index] as TabItem;
                    ChatTabControl.Items.Remove(selectedTab);
                    ChatTabControl.Items.Add(selectedTab);
                }
                return chatScreen;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Closed checkAndAddDefaultTabItem Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            return null;
        }

        public void UpdateChatImageThumbnailAndAddSytemMessage(string id, string imageurl, string systemMessage, string toUserID)
        {
            try
            {
                // An empty id is ignored, but null is not, because null does not equal
                // string.Empty. The update itself is queued on the dispatcher, and only the first
                // tab whose key matches the id is changed.
                if (id == string.Empty)
                {
                    return;
                }
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        for (int i = 0; i < ChatTabControl.Items.Count; i++)
                        {
                            TabItem item = ChatTabControl.Items[i] as TabItem;
                            if (item != null && item.DataContext.ToString() == id)
                            {
                                TabScreenHeader HeaderControl =
                                (TabScreenHeader)item.Header;
                                ChatScreen chatScreen =
                                (ChatScreen)item.Content;
                                // A null imageurl passes the outer check and loads the default
                                // user picture. An empty imageurl leaves the image untouched, and
                                // any other value is loaded as given.
                                if (imageurl != string.Empty)
                                {
                                    if (null == imageurl ||
                                    imageurl == string.Empty)
                                    {
                                        chatScreen.ChatImageSource =
                                        Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png",
                                        UriKind.RelativeOrAbsolute);
                                    }
                                    else
                                    {
                                        chatScreen.ChatImageSource =
                                        Helper.GetBitmapImage(imageurl,
                                        UriKind.RelativeOrAbsolute);
                                    }
                                    HeaderControl.imgchatUserPhoto.Source
                                        = chatScreen.ChatImageSource;
                                    // Once a real image is set, the default-photo placeholder grid
                                    // is hidden. The flag is then recomputed from the colleague
                                    // list just below, which can set it to true again.
                                    if (chatScreen.conversation.has_default_photo)
                                    {
                                        chatScreen.conversation.has_default_photo = false;
                                        HeaderControl.gridProfileImage.Visibility = Visibility.Visible;
                                        HeaderControl.tabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
                                    }
                                }
                                if (chatScreen.conversation.type == "groupchat")
                                {
                                    chatScreen.conversation.has_default_photo =
                                          mainFrameControl.chatColleaguesListControl.SetHasDefaultPhotoFlag(chatScreen.conversation.id, chatScreen.conversation.type);
                                }
                                else
                                {
                                    chatScreen.conversation.has_default_photo =
                                       mainFrameControl.chatColleaguesListControl.SetHasDefaultPhotoFlag(chatScreen.conversation.userID, chatScreen.conversation.type);
                                }
                                // A system message is added to the list unless toUserID is "-1" or
                                // the message is empty.
                                if (toUserID != "-1" && systemMessage != String.Empty)
                                {
                                    UC_ChatSystemMessageControl MessageControl =
                                     new UC_ChatSystemMessageControl(chatScreen, null);
                                    MessageControl.txtblkSystemMessage.Text = systemMessage;
                                    chatScreen.ChatListBox.Items.Add(MessageControl);
                                }
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("TabChatScreen.cs  UpdateChatImageThumbnailAndAddSytemMessage Ex_" + ex.Message, LoggingLevel.Error, null, false);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateChatImageThumbnailAndAddSytemMessage" + ex.Message, LoggingLevel.Error);
            }
        }

        public void UpdateChatImageOnRefresh(string id, string imageurl)
        {
            try
            {
                // Follows the same image rules as UpdateChatImageThumbnailAndAddSytemMessage, but
                // each tab has its own error handling, a null conversation is guarded against, and
                // the screen's profile images are refreshed after the update.
                if (id == string.Empty)
                {
                    return;
                }
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        if (null != ChatTabControl)
                        {
                            for (int i = 0; i < ChatTabControl.Items.Count; i++)
                            {
                                try
                                {
                                    TabItem item = ChatTabControl.Items[i] as TabItem;
                                    if (item != null && item.DataContext.ToString() == id)
                                    {
                                        TabScreenHeader HeaderControl =
                                        (TabScreenHeader)item.Header;
                                        ChatScreen chatScreen =
                                        (ChatScreen)item.Content;
                                        if (imageurl != string.Empty)
                                        {
                                            if (null == imageurl ||
                                            imageurl == string.Empty)
                                            {
                                                chatScreen.ChatImageSource =
                                                Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png",
                                                UriKind.RelativeOrAbsolute);
                                            }
                                            else
                                            {
                                                chatScreen.ChatImageSource =
                                                Helper.GetBitmapImage(imageurl,
                                                UriKind.RelativeOrAbsolute);
                                            }
                                            HeaderControl.imgchatUserPhoto.Source
                                                = chatScreen.ChatImageSource;
                                            if (chatScreen.conversation != null && chatScreen.conversation.has_default_photo)
                                            {
                                                chatScreen.conversation.has_default_photo = false;
                                                HeaderControl.gridProfileImage.Visibility = Visibility.Visible;
                                                HeaderControl.tabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
                                            }
                                        }
                                        if (chatScreen.conversation != null)
                                        {
                                            if (chatScreen.conversation.type == "groupchat")
                                            {
                                                chatScreen.conversation.has_default_photo =
                                                    mainFrameControl.chatColleaguesListControl.SetHasDefaultPhotoFlag(chatScreen.conversation.id, chatScreen.conversation.type);
                                            }
                                            else
                                            {
                                                chatScreen.conversation.has_default_photo =
                                                mainFrameControl.chatColleaguesListControl.SetHasDefaultPhotoFlag(chatScreen.conversation.userID, chatScreen.conversation.type);
                                            }
                                        }
                                        chatScreen.setProfileImagesAfterRefresh();
                                        break;
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    Helper.WriteToLogFile("UpdateChatImageOnRefresh---1::" + ex1.Message, LoggingLevel.Error);
                                }
                            }
                        }
                        // The notification control is told about the new image whether or not any
                        // tab matched the id.
                        if (mainFrameControl != null && mainFrameControl.NotificationControl != null)
                        {
                            mainFrameControl.NotificationControl.UpdateUserImage(id, imageurl, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("TabChatScreen.cs  UpdateChatImageOnRefresh Ex_" + ex.Message, LoggingLevel.Error, null, false);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateChatImageOnRefresh" + ex.Message, LoggingLevel.Error);
            }
        }

        #region Load
        /// <summary>
        /// Call back function when window gets loaded
        /// </summary>
        /// <param name="sender">object reference to the window</param>
        /// <param name="e">RoutedEvent argument</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the position saved as "left,top,height,width" in invariant culture; for
                // example, "100,50,600,400" gives height 600 and width 400. It is applied only
                // when the left and top strings are not "0" and the size fits inside the virtual
                // screen. Otherwise the default size of 60% by 30% is used and the position is
                // left as it is.
                string strChatWinPos = "0,0";
                strChatWinPos = Constants.ChatWindowPos;

                if (!string.IsNullOrEmpty(strChatWinPos))
                {
                    string[] chatPos = strChatWinPos.Split(',');
                    double availableScreenHeight = System.Windows.SystemParameters.VirtualScreenHeight;
                    double availableScreenWidth = System.Windows.SystemParameters.VirtualScreenWidth;
                    double left = Convert.ToDouble(chatPos[0], CultureInfo.InvariantCulture);
                    double top = Convert.ToDouble(chatPos[1], CultureInfo.InvariantCulture);
                    // Index 3 is read as the width and index 2 as the height, matching the order
                    // SaveWindowPosition writes. A stored string with fewer than four parts throws
                    // here; the error is logged, and the LocationChanged hook below is then never
                    // attached.
                    double width = Convert.ToDouble(chatPos[3], CultureInfo.InvariantCulture);
                    double height = Convert.ToDouble(chatPos[2], CultureInfo.InvariantCulture);
                    if (chatPos[0] != "0" && chatPos[1] != "0" && height < availableScreenHeight && width < availableScreenWidth)
                    {
                        this.Height = height;
                        this.Width = width;
                        Left = left;
                        Top = top;
                    }
                    else
                    {
                        double Height = availableScreenHeight * 60 / 100;
                        double Width = availableScreenWidth * 30 / 100;
                        this.Height = Height;
                        this.Width = Width;
                    }
                    mnuDock.Visibility = Visibility.Visible;
                    mnuUnDock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // With no stored position, the window is placed beside the main application
                    // window.
                    OpenWindowMindowsSide();
                }
                // LocationChanged is attached only after the initial placement, so that placement
                // is not counted as a move by the user.
                this.LocationChanged += Window_LocationChanged;

                System.GC.Collect();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Loaded TabchatScreen" + ex.Message, LoggingLevel.Error);
            }
        }

        private void OpenWindowMindowsSide()
        {
            try
            {

                // Uses the monitor that contains the main window's top-left corner. The chat
                // window goes to the left of the main window if there is room, otherwise to its
                // right, otherwise at the main window's left edge; Top is always 100 below the
                // main window's top. For example, on a monitor spanning 0 to 1920, with the main
                // window at left 1000 and a chat window 500 wide, the chat window gets Left 500.
                if (mainFrameControl != null && mainFrameControl.mainApplicationWindowObject != null)
                {
                    double mainWindowleft = mainFrameControl.mainApplicationWindowObject.Left;
                    double top = mainFrameControl.mainApplicationWindowObject.Top;
                    double mainWindowWidth = mainFrameControl.mainApplicationWindowObject.Width;
                    double mainWindowHeight = mainFrameControl.mainApplicationWindowObject.Height;

                    var monitorInfo = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)mainWindowleft, (int)top));
                    System.Drawing.Rectangle monitor = monitorInfo.Bounds;

                    double leftSpace = mainWindowleft - monitor.Left;
                    double rightSpace = (monitor.Left + monitor.Width) - (mainWindowleft + mainWindowWidth);

                    if (leftSpace >= this.Width)
                    {
                        this.Left = mainWindowleft - this.Width;
                        this.Top = top + 100;
                    }
                    else if (rightSpace >= this.Width)
                    {
                        this.Left = mainWindowleft + mainWindowWidth;
                        this.Top = top + 100;
                    }
                    else
                    {
                        this.Top = top + 100;
                        this.Left = mainWindowleft;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Loaded OpenWindowMindowsSide" + ex.Message, LoggingLevel.Error);
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                // Marks the window as moved so that SaveWindowPosition will persist its bounds.
                _LocationChanged = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabChat Window_LocationChanged" + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        public void setProfileImagesInChatScreen(string strPreview_URL = null)
        {
            // Queued on the dispatcher. For each tab it refreshes the profile images and the team
            // member combo, the typing-indicator image for one-to-one chats, and the member menu
            // for group chats that have members while the send box is enabled. There is a single
            // try block, so one failing tab stops the updates for the tabs after it.
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    for (int i = 0; i < ChatTabControl.Items.Count; i++)
                    {
                        TabItem item = ChatTabControl.Items[i] as TabItem;
                        if (item != null)
                        {
                            TabScreenHeader HeaderControl = (TabScreenHeader)item.Header;
                            ChatScreen chatScreen = (ChatScreen)item.Content;
                            chatScreen.setProfileImagesAfterRefresh();
                            chatScreen.SetTeamMemberCombo(null);
                            if (chatScreen.conversation.type == "chat")
                            {
                                chatScreen.setProfileImageForTypingIndicator(strPreview_URL);
                            }

                            if (chatScreen.conversation.type == "groupchat" && chatScreen.conversation.members != null && chatScreen.conversation.members.Count > 0)
                            {
                                if (chatScreen.gridSendBox.IsEnabled)
                                {
                                    chatScreen.SetMemberMenuItem(false);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("TabchatScreen setProfileImagesInChatScreen Ex_" + ex.Message, LoggingLevel.Error);
                }
            }));
        }

        public void setChatUnreadCountToZero(string conversationId)
        {
            // Matches by conversation id rather than by the DataContext key, and resets only the
            // first match's count and badge.
            try
            {
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    TabItem item = ChatTabControl.Items[i] as TabItem;
                    ChatScreen chatScreen = (ChatScreen)item.Content;
                    if (chatScreen.conversation.id == conversationId)
                    {
                        TabScreenHeader HeaderControl = (TabScreenHeader)item.Header;
                        chatScreen.Unreadchatcount = 0;
                        HeaderControl.SetChatUnreadCount(0);
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabchatScreen setChatUnreadCountToZero Ex_" + ex.Message, LoggingLevel.Error);
            }

        }

        public void DeleteConversationFromPush(string conversationId)
        {
            // Invokes the close handler of every tab whose conversation id matches. It then
            // triggers the add-menu bar refresh whether or not any tab matched.
            try
            {
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    TabItem item = ChatTabControl.Items[i] as TabItem;
                    ChatScreen chatScreen = (ChatScreen)item.Content;
                    if (chatScreen.conversation.id == conversationId)
                    {
                        chatScreen.imgClose_MouseLeftButtonDown(null, null);
                    }

                }
                Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---21", LoggingLevel.Error, null, false);
                mainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DeleteConversationFromPush" + ex.Message, LoggingLevel.Error);
            }
        }

        public void UpdateChatScreenName(string id, string pchatScreenName)
        {
            try
            {
                // An empty id is ignored. For the first tab whose key matches, a non-empty name
                // sets the placeholder text from Helper.GetUserNameForPlaceHolder and sets the
                // tooltip to the name. A null name also passes the check.
                if (id == string.Empty)
                {
                    return;
                }
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        for (int i = 0; i < ChatTabControl.Items.Count; i++)
                        {
                            TabItem item = ChatTabControl.Items[i] as TabItem;
                            if (item != null && item.DataContext.ToString() == id)
                            {
                                TabScreenHeader HeaderControl = item.Header as TabScreenHeader;
                                ChatScreen chatScreen = item.Content as ChatScreen;
                                if (pchatScreenName != string.Empty)
                                {
                                    HeaderControl.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(pchatScreenName, chatScreen.conversation.type);
                                    HeaderControl.ToolTip = pchatScreenName;
                                }
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("TabChatScreen.cs  UpdateChatScreenName Ex_" + ex.Message, LoggingLevel.Error, null, false);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateChatImageOnRefresh" + ex.Message, LoggingLevel.Error);
            }
        }


        #endregion

        #endregion



        ~TabChatScreen()
        {
        }

        #region Dispose
        public void Dispose()
        {
            // Each tab's handlers are removed twice, once with new delegates and once with method
            // groups. Removing a handler that is not subscribed does nothing, so the repeat is
            // harmless. The screens are closed and disposed before the items are cleared.
            if (null != ChatTabControl)
            {
                CleanEmoji();
                ChatTabControl.SelectionChanged -= ChatTabControl_SelectionChanged;
                if (ChatTabControl.Items != null && ChatTabControl.Items.Count > 0)
                {
                    foreach (var item in ChatTabControl.Items.OfType<TabItem>().Select(item => item).Cast<TabItem>())
                    {
                        item.Loaded -= new RoutedEventHandler(tabitem_Loaded);
                        item.MouseEnter -= new MouseEventHandler(tabitem_MouseEnter);
                        item.MouseLeave -= new MouseEventHandler(tabitem_MouseLeave);
                        item.Loaded -= tabitem_Loaded;
                        item.MouseEnter -= tabitem_MouseEnter;
                        item.MouseLeave -= tabitem_MouseLeave;


                        if (item.Content is ChatScreen)
                        {

                            ChatScreen chatScreen = item.Content as ChatScreen;
                            chatScreen.ChatListBox.LayoutUpdated -= ChatListBox_LayoutUpdated;
                            chatScreen.Window_Closing(null, null);
                            chatScreen.Dispose();
                            item.Content = null;
                        }
                    }
                    ChatTabControl.Items.Clear();
                }
                // With ChatTabControl set to null, a second call to Dispose skips this block.
                // Later calls to methods that use the control throw, and most of them catch and
                // log the exception.
                ChatTabControl = null;
            }
            // Unlike Window_Closed, this clears the main frame's reference to this window even
            // during logout.
            if (null != mainFrameControl)
            {
                mainFrameControl.tabchatscreen = null;
            }
            mainFrameControl = null;
            tabheader = null;
            dockgrid = null;
            imgUnDock = null;

            System.GC.Collect();
        }

        private void CleanEmoji()
        {
        }

        #endregion


        #region Language

        public void refreshResourceBundleUI()
        {
            // Sets the left border background from the "DefaultMSForegroundColor" entry of the
            // common resource bundle, converted by Helper.
            this.FrameLeftBorder.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        #endregion

        #region Key Event
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Escape acts only when the selected screen has no trimmed text and no pending
                // uploads. If the first tab is selected, exactly two tabs exist (one conversation
                // plus the placeholder) and the conversation has an id, the whole window closes.
                // Otherwise only that tab closes, and the placeholder, which has an empty id, is
                // left open.
                if (e.Key == Key.Escape)
                {
                    // A SelectedIndex of −1 makes this indexer throw; the exception is caught and
                    // logged.
                    if (ChatTabControl.Items[ChatTabControl.SelectedIndex] is TabItem)
                    {
                        TabItem item = ChatTabControl.Items[ChatTabControl.SelectedIndex] as TabItem;

                        if (item.Content is ChatScreen)
                        {
                            ChatScreen ChatScreenTabItem = item.Content as ChatScreen;
                            if (string.IsNullOrEmpty(ChatScreenTabItem.ChatTextBox.Text.Trim()) && ChatScreenTabItem.listFileToUpload.Count <= 0)
                            {
                                if (ChatTabControl.SelectedIndex == 0 && ChatTabControl.Items.Count == 2 && !string.IsNullOrEmpty(((ChatScreen)item.Content).conversation.id))
                                {
                                    this.Close();
                                }
                                else if (!string.IsNullOrEmpty(((ChatScreen)item.Content).conversation.id))
                                {
                                    ((ChatScreen)item.Content).imgClose_MouseLeftButtonDown(null, null);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabchatScreen Window_KeyUp Ex_" + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        #region Chat Setting
        public void SetFontSizeAsConfigured()
        {
            try
            {
                // Copies the five configured font and colour values into every screen, then flags
                // each screen and queues its restyle separately on the dispatcher.
                foreach (var chatScreen in ChatTabControl.Items.OfType<TabItem>().Select(item => item.Content).OfType<ChatScreen>())
                {
                    chatScreen.ConfiguredFontSize = DocUserConfig.document.ConfiguredFontSize;
                    chatScreen.ConfiguredChatSendBubbleColor = DocUserConfig.document.ConfiguredChatSendBubbleColor;
                    chatScreen.ConfiguredChatReceiveBubbleColor = DocUserConfig.document.ConfiguredChatReceiveBubbleColor;
                    chatScreen.ConfiguredChatSendBubbleForegroundColor = DocUserConfig.document.ConfiguredChatSendBubbleForegroundColor;
                    chatScreen.ConfiguredChatReceiveBubbleForegroundColor = DocUserConfig.document.ConfiguredChatReceiveForegroundBubbleColor;
                    chatScreen.Isdirtyflagforwidth = true;
                    UpdateRichtextboxWidth(chatScreen, this.ActualWidth);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabchatScreen SetFontSizeAsConfigured Ex_" + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        /// <summary>
        /// This Method helps to check whether the Chat Screen is opened for particular message
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        internal bool IsChatScreenOpenForMessageId(string msgId)
        {
            // Dispatcher.Invoke is synchronous, so the flag is set before this method returns,
            // whatever thread calls it. The method returns false when the control is null, when no
            // screen's conversation id equals msgId, or when an error occurs.
            bool isChatScreenOpenForMessageId = false;

            this.Dispatcher.Invoke(new System.Action(() =>
            {
                try
                {
                    if (ChatTabControl != null)
                    {
                        isChatScreenOpenForMessageId = ChatTabControl.Items.OfType<TabItem>().Select(item1 => item1.Content).OfType<ChatScreen>().Where(chatScreen => chatScreen.conversation != null).Any(chatScreen => chatScreen.conversation.id == msgId);
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("TabchatScreen IsChatScreenOpenForMessageId Ex_" + ex.Message, LoggingLevel.Error);
                }
            }));

            return isChatScreenOpenForMessageId;
        }

        #region Dock mode changes

        private void mnuDock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the main window is docked, the footer's undock handler is called first. The
                // chat window is then set to 350 wide and registered as a right-edge app bar,
                // hidden from the taskbar, and given its left resize border.
                if (MainWindow.isInDockState == true)
                {
                    mainFrameControl.footerUserControl.imgUnDock_MouseLeftButtonDown(null, null);
                }

                this.Width = 350;
                AppBarFunctions.SetAppBar(this, ABEdge.ABE_RIGHT);

                mnuDock.Visibility = Visibility.Collapsed;
                mnuUnDock.Visibility = Visibility.Visible;
                ShowInTaskbar = false;
                IsinDockState = true;
                FrameLeftBorder.Visibility = System.Windows.Visibility.Visible;
                var window = this;
                window.WindowState = WindowState.Normal;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabchatScreen mnuDock_Click Ex_" + ex.Message, LoggingLevel.Error);
            }

        }

        private void mnuUnDock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unregisters the app bar, swaps the menu items back, shows the window in the
                // taskbar again, hides the resize border and sets the width to 475.
                AppBarFunctions.SetAppBar(this, ABEdge.ABE_NONE);
                mnuDock.Visibility = Visibility.Visible;
                mnuUnDock.Visibility = Visibility.Collapsed;

                IsinDockState = false;
                ShowInTaskbar = true;
                FrameLeftBorder.Visibility = System.Windows.Visibility.Collapsed;
                this.Width = 475;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabchatScreen mnuUnDock_Click Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void mnuChatThemes_Click(object sender, RoutedEventArgs e)
        {
            // Opens the preferences window on the tab keyed "SettingChatThemeTab".
            mainFrameControl.headertabUserControl.OpenPrefrenceWindow("SettingChatThemeTab");
        }

        public void setAllOnGoingChatMessageStatusToFail()
        {
            // Has no error handling of its own, so a null ChatTabControl or a failing screen
            // throws to the caller.
            foreach (var chatScreen in ChatTabControl.Items.OfType<TabItem>().Select(tabItem => tabItem.Content).OfType<ChatScreen>())
            {
                chatScreen.setAllOnGoingChatMessageStatusToFail();
            }
        }

        private void mnuDockImg_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each hover builds a new Image from the pack URI and the "Image24StyleHighQuality"
            // style and replaces the menu icon. The leave handler restores the normal image in the
            // same way.
            string strImg = "pack://application:,,,/Resources/UserControl/app_dock_hover.png";
            Image menuDock = new Image();
            menuDock.Source = new BitmapImage(new Uri(strImg, UriKind.Absolute));
            menuDock.Style = this.FindResource("Image24StyleHighQuality") as Style; ;
            mnuDock.Icon = menuDock;
        }

        private void mnuDockImg_MouseLeave(object sender, MouseEventArgs e)
        {
            string strImg = "pack://application:,,,/Resources/UserControl/app_dock.png";
            Image menuDock = new Image();
            menuDock.Source = new BitmapImage(new Uri(strImg, UriKind.Absolute));
            menuDock.Style = this.FindResource("Image24StyleHighQuality") as Style; ;
            mnuDock.Icon = menuDock;
        }

        private void mnuUnDock_MouseEnter(object sender, MouseEventArgs e)
        {
            string strImg = "pack://application:,,,/Resources/UserControl/app_undock_hover.png";
            Image menuUnDock = new Image();
            menuUnDock.Source = new BitmapImage(new Uri(strImg, UriKind.Absolute));
            menuUnDock.Style = this.FindResource("Image24StyleHighQuality") as Style; ;
            mnuUnDock.Icon = menuUnDock;
        }

        private void mnuUnDock_MouseLeave(object sender, MouseEventArgs e)
        {
            string strImg = "pack://application:,,,/Resources/UserControl/app_undock.png";
            Image menuUnDock = new Image();
            menuUnDock.Source = new BitmapImage(new Uri(strImg, UriKind.Absolute));
            menuUnDock.Style = this.FindResource("Image24StyleHighQuality") as Style; ;
            mnuUnDock.Icon = menuUnDock;
        }

        private void mnuChatThemes_MouseEnter(object sender, MouseEventArgs e)
        {
            string strImg = "pack://application:,,,/Resources/UserControl/chat_colorTheme_onhover.png";
            Image menuChatThemes = new Image();
            menuChatThemes.Source = new BitmapImage(new Uri(strImg, UriKind.Absolute));
            menuChatThemes.Style = this.FindResource("Image24StyleHighQuality") as Style; ;
            mnuChatThemes.Icon = menuChatThemes;
        }

        private void mnuChatThemes_MouseLeave(object sender, MouseEventArgs e)
        {
            string strImg = "pack://application:,,,/Resources/UserControl/chat_colorTheme.png";
            Image menuChatThemes = new Image();
            menuChatThemes.Source = new BitmapImage(new Uri(strImg, UriKind.Absolute));
            menuChatThemes.Style = this.FindResource("Image24StyleHighQuality") as Style; ;
            mnuChatThemes.Icon = menuChatThemes;
        }

        #endregion
        internal void DeleteMessage(string strUserId, string ids, string type)
        {
            try
            {
                // Routes by type: "chat" and "groupchat" each have their own helper, and any other
                // type is ignored.
                if (type == "chat")
                {
                    DeleteChatMessage(strUserId, ids, type);
                }
                else if (type == "groupchat")
                {
                    DeleteChatMessage_Group(strUserId, ids, type);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DeleteMessage_Group" + ex.Message, LoggingLevel.Error);
            }
        }

        private void DeleteChatMessage_Group(string strUserId, string ids, string type)
        {
            try
            {
                // Compares strUserId with each group tab's conversation id and deletes the given
                // ids in every matching screen, not just the first.
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    TabItem item = ChatTabControl.Items[i] as TabItem;
                    if (item.Header != null)
                    {
                        ChatScreen chatScreen = item.Content as ChatScreen;
                        if (chatScreen != null && chatScreen.conversation != null && chatScreen.conversation.type == "groupchat")
                        {
                            if (chatScreen.conversation.id == strUserId)
                            {
                                chatScreen.DeleteChatMessage(ids);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabChat DeleteChatMessage" + ex.Message, LoggingLevel.Error);
            }
        }

        private void DeleteChatMessage(string strUserId, string ids, string type)
        {
            try
            {
                // Compares strUserId with each one-to-one tab's conversation id and deletes the
                // given ids in every matching screen.
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    TabItem item = ChatTabControl.Items[i] as TabItem;
                    if (item.Header != null)
                    {
                        ChatScreen chatScreen = item.Content as ChatScreen;
                        if (chatScreen != null && chatScreen.conversation != null && chatScreen.conversation.type == "chat")
                        {
                            if (chatScreen.conversation.id == strUserId)
                            {
                                chatScreen.DeleteChatMessage(ids);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabChat DeleteChatMessage" + ex.Message, LoggingLevel.Error);
            }
        }

        private void hlinkRetry_Click(object sender, RoutedEventArgs e)
        {
            // Logs the current socket status and passes the retry request on to the main frame.
            if (null != mainFrameControl)
            {
                Helper.WriteToLogFile("TabChatScreen hlinkRetry_Click" + SocketEngineStatus.GetStatus(), true, LoggingLevel.Error, null, true);
                mainFrameControl.RetryConnection_Click(null, null);
            }
        }

        public void ChangeGroupSetting(string convoID, string errorString = "You are not authorized to send IM in this conversation.")
        {
            // Queued on the dispatcher. A matching group tab is switched to its no-send state, and
            // the message is shown, only when errorString is non-empty and the no-send grid is
            // currently collapsed. The message therefore appears once per switch, and an empty
            // errorString changes nothing.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    for (int i = 0; i < ChatTabControl.Items.Count; i++)
                    {
                        TabItem item = ChatTabControl.Items[i] as TabItem;
                        if (item.Header != null)
                        {

                            ChatScreen chatScreen = item.Content as ChatScreen;
                            if (chatScreen != null && chatScreen.conversation != null && chatScreen.conversation.type == "groupchat")
                            {
                                if (chatScreen.conversation.id == convoID)
                                {
                                    if (!(string.IsNullOrEmpty(errorString)) && chatScreen.gridNoSend.Visibility == Visibility.Collapsed)
                                    {
                                        chatScreen.gridSendBox.Visibility = Visibility.Collapsed;
                                        chatScreen.gridNoSend.Visibility = Visibility.Visible;
                                        ShowMessage(errorString, "Office Chat", "OK", "Error", mainFrameControl.mainApplicationWindowObject);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("TabChat ChangeGroupSetting" + ex.Message, LoggingLevel.Error);
                }
            }));
        }

        internal void ChatIMGroup(string ID, string setting)
        {
            try
            {
                // Runs on the caller's thread and sets IMPermission on every group tab whose
                // conversation id matches.
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    TabItem item = ChatTabControl.Items[i] as TabItem;
                    if (item.Header != null)
                    {

                        ChatScreen chatScreen = item.Content as ChatScreen;
                        if (chatScreen != null && chatScreen.conversation != null && chatScreen.conversation.type == "groupchat")
                        {
                            if (chatScreen.conversation.id == ID)
                            {
                                chatScreen.IMPermission = setting;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabChat ChangeGroupSetting" + ex.Message, LoggingLevel.Error);
            }

        }

        internal void LeaveGroup(string ID)
        {
            try
            {
                // Calls the after-leave handling on every group tab whose conversation id matches.
                for (int i = 0; i < ChatTabControl.Items.Count; i++)
                {
                    TabItem item = ChatTabControl.Items[i] as TabItem;
                    if (item.Header != null)
                    {
                        ChatScreen chatScreen = item.Content as ChatScreen;
                        if (chatScreen != null && chatScreen.conversation != null && chatScreen.conversation.type == "groupchat")
                        {
                            if (chatScreen.conversation.id == ID)
                            {
                                chatScreen.AfterLeaveGroup();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabChat LeaveGroup" + ex.Message, LoggingLevel.Error);
            }
        }


        internal void ChatMessageSettingChange(string PrivateSetting, string TeamSetting)
        {
            try
            {
                // Queued on the dispatcher. Each screen gets the new settings first, and the
                // site's delete settings are stored afterwards; if the loop throws, the site
                // values are not updated.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        for (int i = 0; i < ChatTabControl.Items.Count; i++)
                        {
                            TabItem item = ChatTabControl.Items[i] as TabItem;
                            if (item.Header != null)
                            {
                                ChatScreen chatScreen = item.Content as ChatScreen;
                                if (chatScreen != null)
                                {
                                    chatScreen.ChangeMessageSetting(PrivateSetting, TeamSetting);
                                }
                            }
                        }
                        mainFrameControl.CurrentSite.domain_setting_delete_chat = PrivateSetting;
                        mainFrameControl.CurrentSite.domain_setting_delete_team = TeamSetting;
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("TabChat ChatMessageSettingChange1" + ex.Message, LoggingLevel.Error);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabChat ChatMessageSettingChange" + ex.Message, LoggingLevel.Error);
            }
        }

        internal void SetAckedMsgCount(DataRow dataRow)
        {
            try
            {
                // The row must have "msgID", "to" and "from" columns. Only the Enqueue is inside
                // the lock; the count check and StartAck run outside it.
                lock(lockQueue)
                {
                    q.Enqueue(dataRow);
                    Console.WriteLine("Enqueue ID = "+ dataRow["msgID"].ToString());
                }

                if (q.Count > 0)
                {
                    StartAck();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabchatScreen SetAckedMsgCount Ex_" + ex.Message, LoggingLevel.Error);

            }
        }

        private bool running = false;
        private void StartAck()
        {
            try
            {
                // The running flag blocks re-entry. Each call dequeues one row, applies it, and
                // calls itself again while rows remain, clearing the flag first so the recursive
                // call gets past the guard. For example, three queued rows give three nested
                // calls, one per row.
                if (!running)
                {
                    running = true;
                    DataRow dataRow = (DataRow)q.Dequeue();
                    SetAckedMsg(dataRow);

                    if (q.Count > 0)
                    {
                        running = false;
                        StartAck();
                    }
                    running = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabchatScreen StartAck Ex_" + ex.Message, LoggingLevel.Error);

            }

        }

        private void SetAckedMsg(DataRow dataRow)
        {

            // Looks for tabs whose conversation id equals the row's "to" value, then for list
            // items whose MsgId equals its "msgID". A matching sent message gets its report status
            // updated.
            try
            {
                Console.WriteLine("1 ID = " + dataRow["msgID"].ToString());
                foreach (var tab in ChatTabControl.Items)
                {

                    TabItem item = tab as TabItem;
                    if (item != null)
                    {
                        ChatScreen chatScreen = item.Content as ChatScreen;
                        if (chatScreen != null && chatScreen.conversation.id == dataRow["to"].ToString())
                        {
                            foreach (var data in chatScreen.ChatListBox.Items)
                            {
                                if (data is UC_ChatSendMessageControl)
                                {
                                    UC_ChatSendMessageControl SendMessageControl = (UC_ChatSendMessageControl)data;
                                    Console.WriteLine("2 ID = " + dataRow["msgID"].ToString());
                                    Console.WriteLine("3 ID = " + SendMessageControl.MsgId);
                                    if (SendMessageControl != null)
                                    {
                                        if (SendMessageControl.MsgId.Equals(dataRow["msgID"].ToString()))
                                        {
                                            Console.WriteLine("4 ID = " + SendMessageControl.MsgId);
                                            chatScreen.SetAckedMsgReportStatus(dataRow, SendMessageControl);
                                        }
                                    }
                                }
                                else if (data is UC_ChatReceiveMessageControl)
                                {
                                    UC_ChatReceiveMessageControl ChatReceiveMessageControl = (UC_ChatReceiveMessageControl)data;
                                    if (ChatReceiveMessageControl != null)
                                    {
                                        if (ChatReceiveMessageControl.MsgId.Equals(dataRow["msgID"].ToString()))
                                        {
                                            // When the acknowledgement comes from the current
                                            // user, any pending acknowledgement input is completed
                                            // first: the tap prompt if it is visible, otherwise
                                            // the initials grid. Acknowledgements from others are
                                            // applied only when the acknowledgement panel is
                                            // visible.
                                            if (mainFrameControl.CurrentSite.UserPrimaryID.Equals(dataRow["from"].ToString()))
                                            {
                                                if (ChatReceiveMessageControl.txtTapAckForMsgBody.Visibility == Visibility.Visible)
                                                {
                                                    chatScreen.ChatMessageControl_MessageTap(ChatReceiveMessageControl, null);
                                                }
                                                else if (ChatReceiveMessageControl.grdInitAckForMsgBody.Visibility == Visibility.Visible)
                                                {
                                                    chatScreen.ChatMessageControlOnMessageInitialsEntered(ChatReceiveMessageControl, null);
                                                }
                                                chatScreen.SetAckedMsg(dataRow, ChatReceiveMessageControl);
                                            }
                                            else if (ChatReceiveMessageControl.PnlAcknowledgement.Visibility == Visibility.Visible)
                                            {
                                                chatScreen.SetAckedMsg(dataRow, ChatReceiveMessageControl);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TabchatScreen SetAckedMsg Ex_" + ex.Message, LoggingLevel.Error);

            }

        }

    }
    #endregion
}
