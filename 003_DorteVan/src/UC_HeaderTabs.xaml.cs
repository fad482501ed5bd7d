/*
 * This is the header bar of the main window. Six tab handlers choose which MainFrame panel is
 * visible, restyle the tab strip, and pass any text already typed in the footer search box on to
 * the newly shown panel's own search. The selected tab index is kept on
 * MainFrameControl.selectedTab rather than here, so MainFrameControl must be assigned before any
 * tab or menu handler runs. Every tab handler calls setSearchGridAsPerTab first to reset the
 * footer search area. The menu handlers open or reuse single windows (compose, profile,
 * preferences), send presence changes over the push socket, and save sound settings. They also
 * start the log-email flow on a background delegate that returns to the UI thread through the
 * Dispatcher.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DorteVan.OC_SubHelper;
using DorteVan.WPFWindow;
using SeldaTra;
using System.Windows.Input;
using System.Windows.Threading;

namespace DorteVan {
    /// <summary>
    /// Interaction logic for UC_HeaderTabs.xaml
    /// </summary>
    public partial class UC_HeaderTabs : System.Windows.Controls.UserControl,System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Tab indices stored in MainFrameControl.selectedTab. The sync, inbox, team and people
        /// handlers compare against their own constant and do nothing when their tab is already
        /// selected; the notification and messages handlers have no such guard and rerun on every
        /// click.
        /// </summary>
        private const int TAB_NOTIFICATION = 0;
        private const int TAB_SYNCSTATUS = 1;
        private const int TAB_CHAT_CONTACT = 2;
        private const int TAB_CHAT_INBOX = 3;
        private const int TAB_CHAT_TEAM = 4;
        private const int TAB_MESSAGES = 5;

        /// <summary>
        /// The single compose window shared by all compose menu items. composewindow_Closed sets it
        /// back to null, so the next compose click builds a new window instead of activating a
        /// closed one.
        /// </summary>
        public ComposeWindow composewindow;
        /// <summary>
        /// Created on the first My Profile click and cleared in profile_Closed, so one profile
        /// window is reused while it stays open.
        /// </summary>
        public ProfileWindow profile;
        public OC_Sub_HeaderTabs subHeaderTab;
        /// <summary>
        /// Static, so one preferences window is shared by every header instance;
        /// OpenPrefrenceWindow creates it only while this is null.
        /// </summary>
        public static FenroDorPreferencesWindow preferenceWindow;
        /// <summary>
        /// Kept as text rather than bool; setHearderProfileImage writes "False" here and on
        /// CurrentSite once a non-default photo path arrives.
        /// </summary>
        public string has_default_photo = "false";
        /// <summary>
        /// One shared bundle instance; the tab handlers and hover handlers read the highlight
        /// colour key DefaultMSForegroundColor from it.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        private MainFrame mobjMainFrameControl;

        /// <summary>
        /// The setter also hands the same frame to the customStatus child control, so both controls
        /// act on one MainFrame; assign this property rather than the backing field.
        /// </summary>
        public MainFrame MainFrameControl {
            get { return mobjMainFrameControl; }
            set {
                mobjMainFrameControl = value;
                customStatus.MainFrameControl = mobjMainFrameControl;
            }
        }

        public DorteVan.WPFWindow.InviteColleagues invitecall;
        /// <summary>
        /// Set to false in the constructor; nothing in this control reads it.
        /// </summary>
        public bool socketConnectionDown { get; set; }

        /// <summary>
        /// InitializeComponent must run first because InitStrings and SetUIRender write into the
        /// named XAML elements it creates.
        /// </summary>
        public UC_HeaderTabs() {
            InitializeComponent();
            InitStrings();
            refreshResourceBundleUI();
            socketConnectionDown = false;
            SetUIRender();
        }

        /// <summary>
        /// Hides the share, ask, poll and private-message menu entries and their separators, then
        /// builds the sub-header helper. Some items are collapsed twice, which has no further
        /// effect.
        /// </summary>
        private void SetUIRender() {

            mnuShareAnUpdate.Visibility = System.Windows.Visibility.Collapsed;


            mnuUpdateTeam.Visibility = System.Windows.Visibility.Collapsed;
            mnuUpdateFollowers.Visibility = System.Windows.Visibility.Collapsed;
            firstSeparator.Visibility = System.Windows.Visibility.Collapsed;

            mnuAskAQuestion.Visibility = System.Windows.Visibility.Collapsed;
            mnuAskQuestionToTeam.Visibility = System.Windows.Visibility.Collapsed;
            mnuAskQuestionToFollowers.Visibility = System.Windows.Visibility.Collapsed;
            secondSeparator.Visibility = System.Windows.Visibility.Collapsed;

            mnuPrivateMessage.Visibility = System.Windows.Visibility.Collapsed;


            mnuCreatePoll.Visibility = System.Windows.Visibility.Collapsed;
            mnuCreatePollInTeam.Visibility = System.Windows.Visibility.Collapsed;
            mnuCreatePollFollowers.Visibility = System.Windows.Visibility.Collapsed;
            thirdSeparator.Visibility = System.Windows.Visibility.Collapsed;
            mnuAskQuestionToFollowers.Visibility = System.Windows.Visibility.Collapsed;
            mnuCreatePollFollowers.Visibility = System.Windows.Visibility.Collapsed;
            mnuUpdateFollowers.Visibility = System.Windows.Visibility.Collapsed;
            // The helper receives this control, so it can reach the named elements after
            // InitializeComponent has run.
            subHeaderTab = new OC_Sub_HeaderTabs(this);
            subHeaderTab.Init();
            // The more menu starts hidden; moreMenu_MouseLeftButtonUp opens optionmenu only if
            // something else makes it visible again.
            moreMenu.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Builds the two-line button captions by appending text, a LineBreak and text to each
        /// TextBlock. Inlines.Add appends, so a second call would repeat the captions; only the
        /// constructor calls it.
        /// </summary>
        private void InitStrings() {
            Run newRun = new Run();
            newRun.Text = "NEW";
            txtACompose.Inlines.Add("NEW");
            txtACompose.Inlines.Add(new LineBreak());
            txtACompose.Inlines.Add("CHAT");

            

            txtAddUser.Inlines.Add("ADD USERS");
            txtAddUser.Inlines.Add(new LineBreak());
            txtAddUser.Inlines.Add("& GROUPS");

            txtHelp.Inlines.Add("ONLINE");
            txtHelp.Inlines.Add(new LineBreak());
            txtHelp.Inlines.Add("HELP");


            mnuLiveSupport.Header = "Live Chat With OfficeChat Team";


            // A 9-point size keeps the two-line captions inside the header buttons.
            txtACompose.FontSize = 9;
            txtAddUser.FontSize = 9;
            txtHelp.FontSize = 9;

            // These tags override the menu headers when imgcompose_MouseLeftButtonDown picks the
            // compose mode. Changing a tag here changes the mode string given to ComposeWindow.
            mnuUpdateFollowers.Tag = "SHAREANUPDATE";
            mnuAskQuestionToFollowers.Tag = "ASKAQUESTION";
            mnuPrivateMessage.Tag = "PRIVATEMESSAGE";


            mnuUpdateTeam.Tag = "MNUUPDATETEAM";
            mnuAskQuestionToTeam.Tag = "MNUASKQUESTIONTOTEAM";
            mnuCreatePollInTeam.Tag = "MNUCREATEPOLLINTEAM";
            // The quoted prompt shown while no custom status is set; SetPresenceandCustomStatus
            // restores the same string when it receives an empty status.
            customStatus.LoggedInUserCustomStatus.Text = "\"Click to set your custom status\"";
            customStatus.LoggedInUserCustomStatus.ToolTip = "\"Click to set your custom status\"";

            // Header text of the group-creation item; InboxHelper__GroupCanCreate controls whether
            // it is visible.
            mnuTeamConversation.Header = "Create New Group";
        }

        /// <summary>
        /// Shows the file sync panel. The search hand-off and the enabling of the search and select
        /// controls both depend on MainFrame.isFenroDorSyncConfigured.
        /// </summary>
        public void imgTabSync_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                // A click on the tab that is already selected leaves everything as it is.
                if(MainFrameControl.selectedTab != TAB_SYNCSTATUS) {
                    setSearchGridAsPerTab(TAB_SYNCSTATUS);
                    MainFrameControl.selectedTab = TAB_SYNCSTATUS;
                    // The highlight colour comes from the resource bundle, so every tab handler
                    // paints its active tab with the same theme colour.
                    SolidColorBrush brush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
                    gridTabSync.Background = brush;
                    gridTabUpdates.Background = Brushes.Transparent;
                    gridTabChatPeople.Background = Brushes.Transparent;
                    gridTabChatTeam.Background = Brushes.Transparent;
                    GridTabInbox.Background = Brushes.Transparent;
                        gridTabMesages.Background = Brushes.Transparent;
                    // Every other tab panel is collapsed and only gridFileSync is made visible;
                    // each tab handler keeps the same list of panels so that exactly one stays
                    // shown.
                    MainFrameControl.gridNotification.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.notificationheaderControl.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.NotificationControl.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.gridFetchWaitingAnimation.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.gridChatTab.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.GridInboxTab.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.gridFileSync.Visibility = System.Windows.Visibility.Visible;
                    MainFrameControl.gridNotificationmessage.Visibility = System.Windows.Visibility.Collapsed;
                    // The active caption turns black and the other five turn grey (#FF777777); the
                    // other tab handlers use the same scheme.
                    txtFiles.Foreground = Brushes.Black;
                    txtNotification.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtMessages.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtInbox.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtPeople.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtTeam.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));

                                        // The sync summary is opened only when
                                        // Constants.loggedInState is 1; in any other state the
                                        // panel is shown without it.
                                        if(Constants.loggedInState == 1) {
                        MainFrameControl.OpensyncSummary();
                    }    

                  
                    // Pending footer search text moves to the sync header only when sync is
                    // configured, InboxControl exists, the people list has items and the footer
                    // box holds text. Example: footer text "abc" with three colleagues loaded
                    // starts a file search for "abc".
                    if (MainFrame.isFenroDorSyncConfigured) { 

                    if((MainFrameControl.InboxControl != null) && (MainFrameControl.chatColleaguesListControl.colleagueListView_People.Items.Count != 0) && (MainFrameControl.footerUserControl != null) && (MainFrameControl.footerUserControl.txtSearch.Text.Length > 0)) {
                        // The search grid is opened by calling its click handler with null
                        // arguments, then the text is copied and the caret placed after the last
                        // character. After that, the footer starts the file-tab search.
                        MainFrameControl.FileSyncHeader.gridSearch_MouseLeftButtonUp(null, null);
                        MainFrameControl.FileSyncHeader.txtboxSearch.Text = MainFrameControl.footerUserControl.txtSearch.Text;
                        MainFrameControl.FileSyncHeader.txtboxSearch.SelectionStart = MainFrameControl.FileSyncHeader.txtboxSearch.Text.Length;
                        MainFrameControl.footerUserControl.Start_TabFile_Search();
                    }
                    }
                    // When sync is not configured, the sync header's search grid and select menu
                    // are disabled, so a search cannot run against an unconfigured sync.
                    if (MainFrame.isFenroDorSyncConfigured)
                    {
                        MainFrameControl.FileSyncHeader.gridSearch.IsEnabled = true;
                        MainFrameControl.FileSyncHeader.mnuSelect.IsEnabled = true;
                    }
                    else
                    {
                        MainFrameControl.FileSyncHeader.gridSearch.IsEnabled = false;
                        MainFrameControl.FileSyncHeader.mnuSelect.IsEnabled = false;
                    }
                }
            } catch(Exception ex) {
                // The exception is logged and the UI is left as far as it got; selectedTab was
                // already updated above.
                Helper.WriteToLogFile("imgTabSync_MouseLeftButtonDown Ex_::" + ex.Message, true, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Shows the notification feed. Because there is no selectedTab guard, clicking the tab
        /// again reruns the fetch or search logic below.
        /// </summary>
        public void imgTabUpdate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                setSearchGridAsPerTab(TAB_NOTIFICATION);
                MainFrameControl.selectedTab = TAB_NOTIFICATION;
                SolidColorBrush brush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
                gridTabUpdates.Background = brush;
                gridTabChatPeople.Background = Brushes.Transparent;
                gridTabChatTeam.Background = Brushes.Transparent;
                GridTabInbox.Background = Brushes.Transparent;
                gridTabSync.Background = Brushes.Transparent;
                gridTabMesages.Background = Brushes.Transparent;
                txtNotification.Foreground = Brushes.Black;
                txtMessages.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                txtInbox.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                txtPeople.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                txtTeam.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                txtFiles.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));



                // While the fetch animation timer is running, the empty-state panel and the
                // zero-notification label are hidden so they do not show during a fetch still in
                // progress.
                if(MainFrameControl.showAnimationTimer != null && MainFrameControl.showAnimationTimer.IsEnabled) {
                    MainFrameControl.emptyNotificationPanel.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.NotificationControl.lblZeroNotification.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.gridFetchWaitingAnimation.Visibility = System.Windows.Visibility.Visible;
                }

                // The notification grid, its header and the notification control are shown
                // together; the other tab panels are collapsed.
                MainFrameControl.gridNotification.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.notificationheaderControl.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.NotificationControl.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.gridFetchWaitingAnimation.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.gridChatTab.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.GridInboxTab.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.gridFileSync.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.gridNotificationmessage.Visibility = System.Windows.Visibility.Collapsed;

                // An empty notification collection starts a fresh feed load from
                // lastFeed_updated_at. Otherwise, text in the footer search box is handed to the
                // notification header's search, as on the other tabs.
                if(MainFrameControl.NotificationControl.notificationControlCollection.Count == 0) {
                    MainFrameControl.NotificationControl.ShowMangoNotificationFeedTab(string.Empty, 0, MainFrameControl.NotificationControl.lastFeed_updated_at);
                } else if((MainFrameControl.footerUserControl != null) && (!string.IsNullOrEmpty(MainFrameControl.footerUserControl.txtSearch.Text))) {
                    MainFrameControl.notificationheaderControl.gridSearch_MouseLeftButtonUp(null, null);
                    MainFrameControl.notificationheaderControl.txtboxSearch.Text = MainFrameControl.footerUserControl.txtSearch.Text;
                    MainFrameControl.notificationheaderControl.txtboxSearch.SelectionStart = MainFrameControl.notificationheaderControl.txtboxSearch.Text.Length;
                    MainFrameControl.footerUserControl.Start_Tabupdate_Search();
                }
            } catch(Exception ex) {
                Helper.WriteToLogFile("imgTabUpdate_MouseLeftButtonDown Ex_::" + ex.Message, true, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Shows the chat inbox. This is the only tab handler that checks MainFrameControl for null
        /// before using it.
        /// </summary>
        public void gridTabInbox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                if(MainFrameControl != null) {
                    // Clicking the inbox tab while it is already selected is ignored.
                    if(MainFrameControl.selectedTab != TAB_CHAT_INBOX) {

                        setSearchGridAsPerTab(TAB_CHAT_INBOX);
                        MainFrameControl.selectedTab = TAB_CHAT_INBOX;
                        SolidColorBrush brush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
                        GridTabInbox.Background = brush;
                        gridTabChatPeople.Background = Brushes.Transparent;
                        gridTabChatTeam.Background = Brushes.Transparent;
                        gridTabUpdates.Background = Brushes.Transparent;
                        gridTabSync.Background = Brushes.Transparent;
                        gridTabMesages.Background = Brushes.Transparent;

                        MainFrameControl.gridNotification.Visibility = System.Windows.Visibility.Collapsed;
                        MainFrameControl.notificationheaderControl.Visibility = System.Windows.Visibility.Collapsed;
                        MainFrameControl.NotificationControl.Visibility = System.Windows.Visibility.Collapsed;
                        MainFrameControl.gridFetchWaitingAnimation.Visibility = System.Windows.Visibility.Collapsed;
                        MainFrameControl.gridChatTab.Visibility = System.Windows.Visibility.Collapsed;
                        MainFrameControl.gridFileSync.Visibility = System.Windows.Visibility.Collapsed;
                        MainFrameControl.GridInboxTab.Visibility = System.Windows.Visibility.Visible;
                        MainFrameControl.gridNotificationmessage.Visibility = System.Windows.Visibility.Collapsed;
                        txtInbox.Foreground = Brushes.Black;
                        txtNotification.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                        txtMessages.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                        txtPeople.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                        txtTeam.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                        txtFiles.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                        // With no network, the tab still switches visually, but no refresh or
                        // search is started.
                        if(!MainFrameControl.isNetworkAvailable){
                            return;
                        }
                       
                        // A dirty inbox is refreshed silently. A clean one is refreshed only when
                        // the unread filter is on, its list is empty and no search text is
                        // pending, so that an empty unread view gets another fetch.
                        if(MainFrameControl.InboxControl != null && MainFrameControl.InboxControl.IsDirty) {
                            MainFrameControl.SilentRefreshChatInbox();
                        }
                        else
                        {
                            if (MainFrameControl.InboxControl != null && MainFrameControl.InboxControl.mnuUnreadChat.IsChecked && MainFrameControl.InboxControl.InboxList.Items.Count == 0 && MainFrameControl.footerUserControl.txtSearch.Text.Length == 0)
                            {
                                MainFrameControl.SilentRefreshChatInbox();
                            }
                        }
                        // The pending search text is copied into the inbox box before its search
                        // grid is opened here, the reverse of the order used on the sync and
                        // notification tabs. The footer then runs the inbox search.
                        if((MainFrameControl.InboxControl != null) && (MainFrameControl.InboxControl.InboxList.Items.Count != 0) && (MainFrameControl.footerUserControl != null) && (MainFrameControl.footerUserControl.txtSearch.Text.Length > 0)) {
                             
                            MainFrameControl.InboxControl.txtboxSearch.Text = MainFrameControl.footerUserControl.txtSearch.Text;
                            MainFrameControl.InboxControl.gridSearch_MouseLeftButtonUp(null, null);
                            MainFrameControl.InboxControl.txtboxSearch.SelectionStart = MainFrameControl.InboxControl.txtboxSearch.Text.Length;
                            MainFrameControl.footerUserControl.Start_Tabinbox_Search();
                        }

                    }
                }


            } catch(Exception ex) {
                Helper.WriteToLogFile("gridTabInbox_MouseLeftButtonDown Ex_::" + ex.Message, true, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Shows the team view of the shared chat panel; the people tab uses the same gridChatTab
        /// and differs only in the list it shows.
        /// </summary>
        public void imgTabChat_Team_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                if(MainFrameControl.selectedTab != TAB_CHAT_TEAM) {
                    setSearchGridAsPerTab(TAB_CHAT_TEAM);
                    MainFrameControl.selectedTab = TAB_CHAT_TEAM;
                    SolidColorBrush brush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
                    gridTabChatTeam.Background = brush;
                    gridTabChatPeople.Background = Brushes.Transparent;
                    gridTabUpdates.Background = Brushes.Transparent;
                    GridTabInbox.Background = Brushes.Transparent;
                    gridTabSync.Background = Brushes.Transparent;
                    gridTabMesages.Background = Brushes.Transparent;
                    MainFrameControl.gridNotification.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.notificationheaderControl.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.NotificationControl.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.gridFetchWaitingAnimation.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.GridInboxTab.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.gridFileSync.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.gridChatTab.Visibility = System.Windows.Visibility.Visible;
                    MainFrameControl.gridNotificationmessage.Visibility = System.Windows.Visibility.Collapsed;
                    txtTeam.Foreground = Brushes.Black;
                    txtNotification.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtMessages.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtInbox.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtPeople.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtFiles.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    // Offline, the panel switches but neither the colleague refresh nor the search
                    // below runs.
                    if(!MainFrameControl.isNetworkAvailable) {
                        return;
                    }
                    
                    // A missing or empty colleague list is reloaded through the chat menu bar's
                    // refresh handler, called directly with null arguments.
                    if ((MainFrameControl.chatColleaguesListControl.colleagueListView_People == null) || (MainFrameControl.chatColleaguesListControl.colleagueListView_People.Items.Count < 1)) {
                        Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---9", LoggingLevel.ERROR, null, false);
                        MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                    }
                    // With search text, the chat search runs with true for the team view; without
                    // it, the list switches to teams. The people tab passes false and calls
                    // ShowPeople instead.
                    if((MainFrameControl.footerUserControl != null) && (MainFrameControl.footerUserControl.txtSearch.Text.Length > 0)) {
                        MainFrameControl.chatAddMenuBar.txtboxSearch.Text = MainFrameControl.footerUserControl.txtSearch.Text;
                        MainFrameControl.chatAddMenuBar.gridSearch_MouseLeftButtonUp(null, null);
                        MainFrameControl.chatAddMenuBar.txtboxSearch.SelectionStart = MainFrameControl.chatAddMenuBar.txtboxSearch.Text.Length;
                        MainFrameControl.footerUserControl.Start_Tabchat_Search(true);
                      
                    }
                    else
                    {
                        MainFrameControl.chatColleaguesListControl.ShowTeams();
                    }
                    
                }
            } catch(Exception ex) {
                Helper.WriteToLogFile("imgTabChat_Team_MouseLeftButtonDown Ex_::" + ex.Message, true, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Shows the people view of the shared chat panel; it mirrors
        /// imgTabChat_Team_MouseLeftButtonDown apart from the flag and list it uses.
        /// </summary>
        public void imgTabChat_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                if(MainFrameControl.selectedTab != TAB_CHAT_CONTACT) {
                    setSearchGridAsPerTab(TAB_CHAT_CONTACT);
                    MainFrameControl.selectedTab = TAB_CHAT_CONTACT;
                    SolidColorBrush brush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
                    gridTabChatPeople.Background = brush;
                    gridTabChatTeam.Background = Brushes.Transparent;
                    gridTabUpdates.Background = Brushes.Transparent;
                    GridTabInbox.Background = Brushes.Transparent;
                    gridTabSync.Background = Brushes.Transparent;
                    gridTabMesages.Background = Brushes.Transparent;
                    MainFrameControl.gridNotification.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.notificationheaderControl.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.NotificationControl.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.gridFetchWaitingAnimation.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.GridInboxTab.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.gridFileSync.Visibility = System.Windows.Visibility.Collapsed;
                    MainFrameControl.gridChatTab.Visibility = System.Windows.Visibility.Visible;
                    MainFrameControl.gridNotificationmessage.Visibility = System.Windows.Visibility.Collapsed;
                    txtPeople.Foreground = Brushes.Black;
                    txtNotification.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtMessages.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtInbox.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtTeam.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    txtFiles.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                    if(!MainFrameControl.isNetworkAvailable) {
                        return;
                    }


                    if ((MainFrameControl.chatColleaguesListControl.colleagueListView_People == null) || (MainFrameControl.chatColleaguesListControl.colleagueListView_People.Items.Count < 1)) {
                        Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---9", LoggingLevel.ERROR, null, false);
                        MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                    }
                    // Unlike the team tab, this search hand-off also needs InboxControl to exist;
                    // without it the list falls back to ShowPeople even when search text is
                    // present.
                    if((MainFrameControl.InboxControl != null) && (MainFrameControl.footerUserControl != null) && (MainFrameControl.footerUserControl.txtSearch.Text.Length > 0)) {
                        MainFrameControl.chatAddMenuBar.txtboxSearch.Text = MainFrameControl.footerUserControl.txtSearch.Text;
                        MainFrameControl.chatAddMenuBar.gridSearch_MouseLeftButtonUp(null, null);
                        MainFrameControl.chatAddMenuBar.txtboxSearch.SelectionStart = MainFrameControl.chatAddMenuBar.txtboxSearch.Text.Length;
                        MainFrameControl.footerUserControl.Start_Tabchat_Search(false);
                        
                    }
                    else
                    {
                        MainFrameControl.chatColleaguesListControl.ShowPeople();
                    }
                    
                }
            } catch(Exception ex) {
                Helper.WriteToLogFile("imgTabChat_MouseLeftButtonDown Ex_::" + ex.Message, true, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Opens the logged-in user's profile, but only when a site is loaded. The window is
        /// created once, registered on MainFrame as LoggedInUserProfileWindow, and reused until it
        /// closes.
        /// </summary>
        public void mnuMyProfile_Click(object sender , RoutedEventArgs e) {
            if(MainFrameControl.CurrentSite != null) {
                if(profile == null) {
                    profile = new ProfileWindow(MainFrameControl, null);
                    profile.Closed += new EventHandler(profile_Closed);
                    MainFrameControl.LoggedInUserProfileWindow = profile;
                }

                // ShowProfile is called on every click, so a reused window is refreshed for
                // CurrentSite.UserPrimaryID.
                profile.ShowProfile(true, MainFrameControl.CurrentSite.UserPrimaryID);
            }
        }

        /// <summary>
        /// Opens the web portal for the current site in the default handler; isAdmin switches the
        /// path from /my_web_portal to /a.
        /// </summary>
        public void OpenPremiumOnWeb(bool isAdmin=false) {
            try {
                String siteURL = MainFrameControl.CurrentSite.URL;

                if(!siteURL.StartsWith("http")) {
                    siteURL = "https://" + siteURL;
                } else if(!siteURL.StartsWith("https")) {
                    siteURL = siteURL.Replace("http://", "https://");
                }
                String path = "{0}/my_web_portal";
                if (isAdmin)
                {
                    path = "{0}/a";
                }
                ProcessStartInfo psi = new ProcessStartInfo {
                    FileName = String.Format(path, siteURL)
                };
                // The inner try logs a failure to start the browser separately from a failure to
                // build the URL, such as a null CurrentSite.
                try {
                    Process.Start(psi);
                } catch(Exception e) {
                    Helper.WriteToLogFile("OpenPremiumOnWeb ex_1::" + e.Message, LoggingLevel.ERROR, null, true);
                }
            } catch(Exception ex) {
                Helper.WriteToLogFile("OpenPremiumOnWeb" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Shows the user's photo or, when the path is empty, a coloured placeholder with the
        /// user's name. Paths containing \Default, or equal to Constants.STR_DEFAULT_IMAGE_PATH
        /// ignoring case, return early and leave the current image in place.
        /// </summary>
        public void setHearderProfileImage(string actual_preview_URL) {
            try {
                // A null argument throws here and is logged by the outer catch, so the placeholder
                // branch below is reached only with an empty string.
                if(actual_preview_URL.Contains("\\Default") || actual_preview_URL.ToUpper() == Constants.STR_DEFAULT_IMAGE_PATH.ToUpper()) {
                    return;
                }
                    // Dispatcher.Invoke runs the update on the UI thread and blocks the caller
                    // until it finishes, so this method can be called from a background thread.
                    Dispatcher.Invoke((UpdaterDelegate)delegate() {
                        try {
                            has_default_photo = "False";
                            MainFrameControl.CurrentSite.has_default_photo = "False";
                            string imagePath = actual_preview_URL;

                            if(imagePath == null || imagePath == String.Empty) {
                                // The number from getSumOfDigits for the logged-in user id is
                                // appended to the resource key. When it returns 7, the brush comes
                                // from profilePlaceHolderGridColor7. FindResource throws when no
                                // such key exists, and the inner catch logs that.
                                long sum = Helper.getSumOfDigits(Convert.ToInt64(Constants.LOGGED_IN_USER_ID));
                                this.gridProfileImage.Visibility = System.Windows.Visibility.Collapsed;
                                this.gridProfilePlaceHolder.Visibility = System.Windows.Visibility.Visible;
                                this.gridProfilePlaceHolder.Background = (System.Windows.Media.SolidColorBrush)mobjMainFrameControl.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum));
                                string UserNameForPlaceholder = Helper.GetUserNameForPlaceHolder(Constants.LOGGED_IN_USER_NAME, "chat");
                                this.profilePlaceHolderName.Text = UserNameForPlaceholder;
                            } else {
                                
                                // A real photo shows the image grid and hides the placeholder; the
                                // two grids are always switched as a pair.
                                this.imgUser.Source = Helper.GetBitmapImage(imagePath, UriKind.RelativeOrAbsolute);
                                this.gridProfileImage.Visibility = System.Windows.Visibility.Visible;
                                this.gridProfilePlaceHolder.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        } catch(Exception e) {
                            Helper.WriteToLogFile("setHearderProfileImage ex1::" + e.Message, LoggingLevel.ERROR, null, true);
                        }
                    });
            } catch(Exception e) {
                Helper.WriteToLogFile("setHearderProfileImage::" + e.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Upper-cases the presence first, so matching ignores case; a null presence throws,
        /// because nothing here catches it. An unrecognised value leaves the icon and
        /// Constants.AppPresence unchanged, but the custom status below is still applied.
        /// </summary>
        public void SetPresenceandCustomStatus(string customPresence, string CustomStatusText)
        {
            customPresence = customPresence.ToUpper();
            switch (customPresence)
            {
                case "ONLINE":
                    this.imgPresence.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_online.png", UriKind.Absolute);
                    Constants.AppPresence = "Online";
                    break;
                case "OFFLINE":
                    this.imgPresence.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_offline.png", UriKind.Absolute);
                    Constants.AppPresence = "Offline";
                    break;
                case "BUSY":
                    this.imgPresence.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_busy.png", UriKind.Absolute);
                    Constants.AppPresence = "Busy";


                    break;
                case "IDLE":
                    this.imgPresence.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_idle.png", UriKind.Absolute);
                    Constants.AppPresence = "Idle";
                    break;
                // REFRESH shows the unknown icon, records the presence as Offline and marks every
                // colleague offline until fresh presence data arrives.
                case "REFRESH":
                    this.imgPresence.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_unknown.png", UriKind.Absolute);
                    Constants.AppPresence = "Offline";
                    MainFrameControl.chatColleaguesListControl.setAllColleaguesStatusToOffline();
                    break;

            }
            // The global status text is stored before the UI update; mnuBusy_Click,
            // mnuOnline_Click and mnuNewStatus_Click read it later.
            Constants.STR_CUSTOMSTATUS_TEXT = CustomStatusText;
            // A null or empty status brings back the quoted click-to-set prompt in both the text
            // and the tooltip.
            if (!String.IsNullOrEmpty(CustomStatusText))
            {
                this.customStatus.LoggedInUserCustomStatus.Text = CustomStatusText;
                this.customStatus.LoggedInUserCustomStatus.ToolTip = CustomStatusText;


            }
            else
            {
                this.customStatus.LoggedInUserCustomStatus.Text = "\"Click to set your custom status\"";
                this.customStatus.LoggedInUserCustomStatus.ToolTip = "\"Click to set your custom status\"";
            }

            // The display name is refreshed only when a site is loaded and its user name is
            // non-empty; it is passed through GetSpecialCharactersFromString first.
            if (MainFrameControl.CurrentSite != null)
            {
                if (!String.IsNullOrEmpty(MainFrameControl.CurrentSite.UserName))
                {
                    LoggedInUserDisplayName.Text = Helper.GetSpecialCharactersFromString(MainFrameControl.CurrentSite.UserName);
                }
            }
        }

        /// <summary>
        /// Resets the footer search area for a tab change. Empty text shows the Search label, and
        /// non-empty text keeps the text box visible. pselectedTab matters only for the sync tab:
        /// there the grid is disabled while sync is not configured, whatever the text.
        /// </summary>
        public void setSearchGridAsPerTab(int pselectedTab) {

            // Without a footer control there is nothing to reset, so the call returns without
            // effect.
            if(mobjMainFrameControl.footerUserControl != null) { 
            if(mobjMainFrameControl.footerUserControl.txtSearch.Text == string.Empty) {
                    mobjMainFrameControl.footerUserControl.SearchGrid.IsEnabled = true;  
                    mobjMainFrameControl.footerUserControl.lblSearchText.Visibility = System.Windows.Visibility.Visible;
                    mobjMainFrameControl.footerUserControl.txtSearch.Visibility = Visibility.Collapsed;
                    mobjMainFrameControl.footerUserControl.lblSearchText.Content = "Search";
                    mobjMainFrameControl.footerUserControl.lblSearchText.ToolTip = "Search";
                    if(pselectedTab == TAB_SYNCSTATUS)
                    {
                        if (MainFrame.isFenroDorSyncConfigured)
                        {
                            mobjMainFrameControl.footerUserControl.SearchGrid.IsEnabled = true;
                        }
                        else
                        {
                            mobjMainFrameControl.footerUserControl.SearchGrid.IsEnabled = false;
                        }
                    } 

                } else {
                    mobjMainFrameControl.footerUserControl.SearchGrid.IsEnabled = true;  
                    mobjMainFrameControl.footerUserControl.lblSearchText.Visibility = System.Windows.Visibility.Collapsed;
                    mobjMainFrameControl.footerUserControl.txtSearch.Visibility = Visibility.Visible;
                    if(pselectedTab == TAB_SYNCSTATUS)
                    {
                        if (MainFrame.isFenroDorSyncConfigured)
                        {
                            mobjMainFrameControl.footerUserControl.SearchGrid.IsEnabled = true;
                        }
                        else
                        {
                            mobjMainFrameControl.footerUserControl.SearchGrid.IsEnabled = false;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Clearing the field makes the next compose request build a new window.
        /// </summary>
        public void composewindow_Closed(object sender, EventArgs e) {
            composewindow = null;
        }

        /// <summary>
        /// Opens the tabbed chat window. On first use it is created, given its default tab and
        /// shown. Later clicks look for the tab whose DataContext is "#NEW#", display its
        /// conversation, and bring the window forward.
        /// </summary>
        public void gridTabConversationImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if(MainFrameControl.tabchatscreen == null) {
                MainFrameControl.tabchatscreen = new TabChatScreen(MainFrameControl);
                MainFrameControl.tabchatscreen.checkAndAddDefaultTabItem();
                if(MainFrameControl.tabchatscreen.IsActive == false) {
                    MainFrameControl.tabchatscreen.Show();
                    MainFrameControl.tabchatscreen.Activate();
                    MainFrameControl.tabchatscreen.WindowState = WindowState.Normal;
                }
            } else {
                // Only the first "#NEW#" tab is used; the break stops at the first match. When no
                // tab matches, the window is only activated.
                for(int i = 0; i < MainFrameControl.tabchatscreen.ChatTabControl.Items.Count; i++) {
                    TabItem tbItem = (TabItem)(MainFrameControl.tabchatscreen.ChatTabControl.Items[i]);
                    if((tbItem.DataContext != null) && (tbItem.DataContext.ToString() == "#NEW#")) {
                        ChatScreen tbChatScreen = (ChatScreen)(tbItem.Content);
                        MainFrameControl.DisplayChatScreen(tbChatScreen.conversation);
                        break;
                    }
                }

                MainFrameControl.tabchatscreen.Activate();
                MainFrameControl.tabchatscreen.Show();
            }
        }

        /// <summary>
        /// Keeps one ad hoc huddle window on MainFrame. An existing window is shown, activated and
        /// restored only when it is not already active.
        /// </summary>
        private void gridTabHuddle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if(MainFrameControl.adhocHuddleWindow == null) {
                MainFrameControl.adhocHuddleWindow = new AdhocHuddleWindow(MainFrameControl);
                MainFrameControl.adhocHuddleWindow.Show();
            } else {
                if(MainFrameControl.adhocHuddleWindow.IsActive == false) {
                    MainFrameControl.adhocHuddleWindow.Show();
                    MainFrameControl.adhocHuddleWindow.Activate();
                    MainFrameControl.adhocHuddleWindow.WindowState = WindowState.Normal;
                }
            }
        }

        /// <summary>
        /// Opens or reactivates the compose window. sender must be a MenuItem, since the direct
        /// cast throws otherwise. Its Tag, when set, replaces the Header as the mode string; for
        /// example mnuUpdateTeam passes "MNUUPDATETEAM".
        /// </summary>
        private void imgcompose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            MenuItem selectedMenuItem = (MenuItem)sender;
            string headerText = selectedMenuItem.Header.ToString();
            if(selectedMenuItem.Tag != null) {
                headerText = selectedMenuItem.Tag.ToString();
            }
            if(composewindow == null) {
                composewindow = new ComposeWindow(MainFrameControl, headerText , "", "", "", "");
                composewindow.Closed += composewindow_Closed;
                composewindow.Show();
            } else {
                composewindow.Activate();
                composewindow.Show();
            }
        }

        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e) {

        }

        /// <summary>
        /// Sends presence code "4" with the label Busy and the current custom status; the push
        /// socket call is skipped when the socket is null, but the analytics event is still logged.
        /// </summary>
        private void mnuBusy_Click(object sender, RoutedEventArgs e) {
            if(MainFrameControl.mainFrame_Push_Socket != null) {
                MainFrameControl.mainFrame_Push_Socket.SetPresenceStatus(MainFrameControl.CurrentSite.UserPrimaryID, MainFrameControl.CurrentSite.SessionID,
                    MainFrameControl.CurrentSite.UserName, "4", "Busy", Constants.STR_CUSTOMSTATUS_TEXT);
            }
            GoogleAnalyticsLogger.LogEvent("Profile Updated", "Presence changed", "Busy");
        }

        /// <summary>
        /// Clearing goes through MainFrame.SetCustomStatus with an empty string, the same path a
        /// new status takes.
        /// </summary>
        private void mnuClearStatus_Click(object sender, RoutedEventArgs e) {
            MainFrameControl.SetCustomStatus(string.Empty);
        }

        /// <summary>
        /// The original sender is forwarded so that its Tag or Header still selects the compose
        /// mode.
        /// </summary>
        private void mnuComposeMessage_Click(object sender, RoutedEventArgs e) {
            this.imgcompose_MouseLeftButtonDown(sender, null);
        }

        /// <summary>
        /// Reuses the conversation-button logic with null arguments, since that handler does not
        /// read them.
        /// </summary>
        private void mnuConversation_Click(object sender, RoutedEventArgs e) {
            this.gridTabConversationImage_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// Hands the upgrade request to MainFrame, passing its main application window.
        /// </summary>
        private void mnuGuest_Click(object sender, RoutedEventArgs e) {
            MainFrameControl.callUpgradeToEnterpriseAPI(MainFrameControl.mainApplicationWindowObject);
        }

        /// <summary>
        /// Opens the same portal address as OpenPremiumOnWeb(false), with the same https
        /// normalisation and the same split logging of the two failures.
        /// </summary>
        private void mnuHome_Click(object sender, RoutedEventArgs e) {
            try {
                String siteURL = MainFrameControl.CurrentSite.URL;

                if(!siteURL.StartsWith("http")) {
                    siteURL = "https://" + siteURL;
                } else if(!siteURL.StartsWith("https")) {
                    siteURL = siteURL.Replace("http://", "https://");
                }

                ProcessStartInfo psi = new ProcessStartInfo {
                    FileName = String.Format("{0}/my_web_portal", siteURL)
                };
                
                try {
                    Process.Start(psi);
                } catch(Exception exc) {
                    Helper.WriteToLogFile("mnuHome_Click ex_1::" + exc.Message, LoggingLevel.ERROR, null, true);
                }
            } catch(Exception ex) {
                Helper.WriteToLogFile("mnuHome_Click" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Reuses the huddle button logic, which ignores its arguments.
        /// </summary>
        private void mnuHuddleConversation_Click(object sender, RoutedEventArgs e) {
            this.gridTabHuddle_MouseLeftButtonDown(null, null);
        }


        private void mnuInvisible_Click(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Opens a modal status editor seeded with the current custom status text; the caller waits
        /// until it closes.
        /// </summary>
        private void mnuNewStatus_Click(object sender, RoutedEventArgs e) {
            ChangeStatusWindow window = new ChangeStatusWindow(Constants.STR_CUSTOMSTATUS_TEXT, MainFrameControl);
            window.ShowDialog();
        }

        /// <summary>
        /// Sends presence code "3" with the label Online; as with Busy, the analytics event is
        /// logged even when no socket exists.
        /// </summary>
        private void mnuOnline_Click(object sender, RoutedEventArgs e) {
            if(MainFrameControl.mainFrame_Push_Socket != null) {
                MainFrameControl.mainFrame_Push_Socket.SetPresenceStatus(MainFrameControl.CurrentSite.UserPrimaryID, MainFrameControl.CurrentSite.SessionID,
                    MainFrameControl.CurrentSite.UserName, "3", "Online", Constants.STR_CUSTOMSTATUS_TEXT);
            }
            GoogleAnalyticsLogger.LogEvent("Profile Updated", "Presence changed", "Online");
        }

        /// <summary>
        /// The admin item opens the /a path; mnuPremium_WithoutAdmin_Click opens /my_web_portal.
        /// </summary>
        private void mnuPremium_Admin_Click(object sender, RoutedEventArgs e) {
            OpenPremiumOnWeb(true);
        }

        private void mnuPremium_WithoutAdmin_Click(object sender, RoutedEventArgs e) {
            OpenPremiumOnWeb(false);
        }

        /// <summary>
        /// Opens compose in PRIVATEMESSAGE mode only when the domain has messages enabled.
        /// Otherwise the click does nothing; an open compose window is reused whatever mode it
        /// started in.
        /// </summary>
        private void mnuPrivateMessage_Click(object sender, RoutedEventArgs e) {
            if(MainFrameControl.CurrentSite.domain_enable_messages == true) {
                if(composewindow == null) {
                    composewindow = new ComposeWindow(MainFrameControl, "PRIVATEMESSAGE", "", "", "", "");
                    composewindow.Closed += composewindow_Closed;
                    composewindow.Show();
                } else {
                    composewindow.Activate();
                    composewindow.Show();
                }
            }
        }

        /// <summary>
        /// Uses the clicked item's header as the new custom status; the as-cast makes a
        /// non-MenuItem sender a no-op.
        /// </summary>
        private void mnuStatus1_Click(object sender, RoutedEventArgs e) {
            MenuItem freeText = sender as MenuItem;
            if(freeText != null) {
                MainFrameControl.SetCustomStatus(freeText.Header.ToString());
                GoogleAnalyticsLogger.LogEvent("Profile Updated", "Custom status changed", freeText.Header.ToString());
            }
        }

        /// <summary>
        /// Opens the group creation dialog modally; the string arguments are passed as given.
        /// </summary>
        private void mnuTeamConversation_Click(object sender, RoutedEventArgs e) {
            CreateGroup creategroup = new CreateGroup(MainFrameControl, "", "", "B", "Y");
            creategroup.ShowDialog();
        }

        /// <summary>
        /// Declared but not used by any member in this control.
        /// </summary>
        private delegate void DoWorkOneArgDelegateForGetLevelsAndBadges();

        /// <summary>
        /// Raised by the connector when the levels request completes, possibly off the UI thread.
        /// The work is queued on MainFrame's dispatcher at Background priority. The handler first
        /// removes itself from the connector's event, so it runs once per request.
        /// </summary>
        public void OnGetProfileLevelsAndPointsDataResponse(object sender) {
            MainFrameControl.Dispatcher.BeginInvoke((Action)(() => {
                try {
                    // The sender must be the SoldaFen that carries the connector and the response;
                    // any other type throws here, and the catch below logs it.
                    SoldaFen soldaFen = (SoldaFen)sender;
                    soldaFen.mobjConnector.GetProfileLevelsAndPointsDataResponseEvent -= new FenroDorJsonConnector.NotifyGetProfileLevelsAndPointsDataResponseEvent(OnGetProfileLevelsAndPointsDataResponse);
                    string responseData = soldaFen.requestData.strResponse;

                  

                    if(responseData != string.Empty) {
                        // The JSON is parsed twice when an "error" table is present. The second
                        // parse feeds the suspended-domain or deactivated-user check. When that
                        // check is true, the method returns early, so the level UI is left
                        // untouched and nullifySoldaFenDataObject is not called.
                        if(soldaFen.mobjConnector.GetDataSetFromJSON(responseData).Tables["error"] != null) {
                           

                            System.Data.DataSet tempDataSet = soldaFen.mobjConnector.GetDataSetFromJSON(responseData);
                            if(MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet)) {
                                // doLogout runs through delegate BeginInvoke on a thread-pool
                                // thread, while the error message for the data set is produced on
                                // the UI thread.
                                Dispatcher.BeginInvoke((Action)(() => {
                                    try {
                                        UpdateNotificationUIDelegate d = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                        d.BeginInvoke(null, null);
                                        MainFrameControl.getErrorMessageString(tempDataSet);

                                    } catch(Exception e) {
                                        Helper.WriteToLogFile("UC_HeaderTabs.cs  OnGetProfileLevelsAndPointsDataResponse Ex1_" + e.Message, LoggingLevel.ERROR, null, false);
                                    }
                                }));
                                return;
                            }
                        }
                    }
                        

                    // The level UI is filled only when a site is loaded and the response is
                    // neither empty nor the word ERROR in any case.
                    if(MainFrameControl.CurrentSite != null && !String.IsNullOrEmpty(responseData) && responseData.ToUpper() != "ERROR") {
                        System.Data.DataSet dataSetResponse = soldaFen.mobjConnector.GetDataSetFromJSON(responseData);

                        // Only the first row of level_badges is read; an empty table throws on
                        // Rows[0], which the catch logs, and in that case
                        // nullifySoldaFenDataObject is skipped.
                        if(dataSetResponse.Tables.Contains("level_badges")) {

                            DataTable levelBadgeTable = dataSetResponse.Tables["level_badges"];

                            TxtCurrentLevel.Text = levelBadgeTable.Rows[0]["current_level"].ToString();
                            TxtTotalPoints.Text = levelBadgeTable.Rows[0]["total_points"].ToString();
                            // last_level counts as true when its text equals "TRUE" ignoring case.
                            // Below the top level, the progress text is current/next, for example
                            // 40 and 100 give "40/100"; at the top level the text keeps its
                            // previous value.
                            if(!(levelBadgeTable.Rows[0]["last_level"].ToString().ToUpper().Equals(true.ToString().ToUpper()))) {
                                TxtProgressPoints.Text = string.Format("{0}/{1}", levelBadgeTable.Rows[0]["current_points"], levelBadgeTable.Rows[0]["points_to_clear_next_level"]);
                            }
                            double points_to_clear_next_level = 0;
                            double current_points = 0;
                            if(!(levelBadgeTable.Rows[0]["last_level"].ToString().ToUpper().Equals(true.ToString().ToUpper()))) {
                                // When a value does not parse, the bar keeps its previous Maximum
                                // or Value. Example: points_to_clear_next_level 100 and
                                // current_points 40 give a bar at 40 of 100.
                                if(Double.TryParse(levelBadgeTable.Rows[0]["points_to_clear_next_level"].ToString(), out points_to_clear_next_level)) {
                                    ProgressBarPoints.Maximum = points_to_clear_next_level;
                                }
                                if(Double.TryParse(levelBadgeTable.Rows[0]["current_points"].ToString(), out current_points)) {
                                    ProgressBarPoints.Value = current_points;
                                }
                            } else {
                                // At the last level the bar is shown full, at 100 of 100.
                                ProgressBarPoints.Maximum = 100;
                                ProgressBarPoints.Value = 100;
                            }
                            // The first time badges appear, the level badge becomes the bottom
                            // menu item, so the presence item switches to the plain style.
                            if(MainFrameControl.chatAddMenuBar.mnuLevelBadge.Visibility == System.Windows.Visibility.Collapsed) {
                                MainFrameControl.chatAddMenuBar.mnuLevelBadge.Visibility = System.Windows.Visibility.Visible;
                                MainFrameControl.chatAddMenuBar.mnuOnlinePresence.Style = Application.Current.FindResource("SimpleMenuItem") as Style;
                                MainFrameControl.chatAddMenuBar.mnuLevelBadge.Style = Application.Current.FindResource("SimpleBottomMenuItem") as Style;

                            }
                        } else {
                            // Without badge data the badge item and the level progress are hidden,
                            // and the presence item takes the bottom style.
                            MainFrameControl.chatAddMenuBar.mnuLevelBadge.Visibility = System.Windows.Visibility.Collapsed;
                            MainFrameControl.chatAddMenuBar.mnuOnlinePresence.Style = Application.Current.FindResource("SimpleBottomMenuItem") as Style;
                            mnuLevelProgress.Visibility = Visibility.Collapsed;
                        }
                    }
                    // Reached only when no early return and no exception happened; it releases the
                    // request's data object.
                    soldaFen.nullifySoldaFenDataObject(soldaFen);
                    

                } catch(Exception e) {
                    Helper.WriteToLogFile("UC_HeaderTabs.cs  OnGetProfileLevelsAndPointsDataResponse Ex_" + e.Message, LoggingLevel.ERROR, null, false);
                }

            }), DispatcherPriority.Background);

        }

        /// <summary>
        /// Each call builds a new connector, subscribes the response handler and sends the request
        /// for the current user. Nothing is sent when no site is loaded.
        /// </summary>
        private void GetLevelsAndBadges() {
            if(MainFrameControl.CurrentSite != null) {
                FenroDorJsonConnector responseParser = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                responseParser.GetProfileLevelsAndPointsDataResponseEvent += new FenroDorJsonConnector.NotifyGetProfileLevelsAndPointsDataResponseEvent(OnGetProfileLevelsAndPointsDataResponse);
                responseParser.GetProfileLevelsAndPointsData(MainFrameControl.CurrentSite.UserPrimaryID, false);
            }
        }

        private void PresenceMenu_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
     }

        private void PresenceMenu_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Detaches the handler and clears the field, so the next My Profile click creates a new
        /// window.
        /// </summary>
        private void profile_Closed(object sender, EventArgs e) {
            profile.Closed -= new EventHandler(profile_Closed);
            profile = null;
        }

       
        /// <summary>
        /// Entering the header closes the popup menu MainFrame last recorded, unless the
        /// notification list has flagged that a popup click is in progress.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e) {
            if(UC_NotificationFeedsList.IspopupClick == false && MainFrame.lastPopupMenu != null) {
                MainFrame.lastPopupMenu.IsOpen = false;
            }
        }

        private delegate void UpdateNotificationUIDelegate();
        private delegate void UpdateUIDelegate();
        /// <summary>
        /// Used by setHearderProfileImage to pass an anonymous method to Dispatcher.Invoke.
        /// </summary>
        public delegate void UpdaterDelegate();

        /// <summary>
        /// Called once by the constructor; currently does nothing.
        /// </summary>
        public void refreshResourceBundleUI() {
        }



        /// <summary>
        /// Together with TextBlock_MouseLeave, this gives tblkTotalPoint a white hover colour and
        /// brings back #FF595959 on leave.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e) {
            tblkTotalPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
        }

        private void TextBlock_MouseLeave(object sender, MouseEventArgs e) {
            tblkTotalPoint.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF595959"));
        }
        

        private void MnuChangePassword_OnClick(object sender, RoutedEventArgs e) {
            MainFrameControl.ChangePasswordFlowUI(true);
        }
        
        #region mnuInviteColleagues_Click

        /// <summary>
        /// Forwards to ShowInviteColleagues; mnuAddUsers_Click also reaches this with null
        /// arguments, which it ignores.
        /// </summary>
        public void mnuInviteColleagues_Click(object sender, MouseButtonEventArgs e) {
                ShowInviteColleagues();
        }

        #region ShowInviteColleagues , Public method for opening Invite Colleague Email Window
        
        /// <summary>
        /// Creates a new invite window on every call, stores it on MainFrame.inviteColleagues and
        /// shows it modally, so the call returns only after it closes.
        /// </summary>
        private void ShowInviteColleagues() {
            try {
                MainFrameControl.inviteColleagues = new InviteColleagues_Email(MainFrameControl); 
                MainFrameControl.inviteColleagues.ShowDialog();
            } catch(Exception ex) {
                Helper.WriteToLogFile("ChatScreen.ShowInviteColleagues():- " + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }
        #endregion
                

        /// <summary>
        /// Detaches, disposes and clears the invitecall window so that nothing keeps a closed
        /// window alive.
        /// </summary>
        private void invitecall_Closed(object sender, EventArgs e) {
            invitecall.Closed -= new EventHandler(invitecall_Closed);
            invitecall.Dispose();
            invitecall = null;
        }
        #endregion

        /// <summary>
        /// Each enter and leave builds a new 24x24 Image, because the icon is replaced outright;
        /// the enter/leave pairs below swap between the hover and normal pictures.
        /// </summary>
        private void mnuTeamConversation_MouseEnter(object sender, MouseEventArgs e) {
            string imgURL = "pack://application:,,,/Resources/UserControl/chat_startconversation_onhover.png";
            Image tempImage = new Image();
            tempImage.Source = new BitmapImage(new Uri(imgURL, UriKind.Absolute));
            tempImage.Width = 24;
            tempImage.Height = 24;
            mnuTeamConversation.Icon = tempImage;
        }

        /// <summary>
        /// Forwards the sender so that the poll item's Tag or Header sets the compose mode.
        /// </summary>
        private void mnuCreatePollFollowers_Click(object sender, RoutedEventArgs e) {
            this.imgcompose_MouseLeftButtonDown(sender, null);
        }

        private void mnuTeamConversation_MouseLeave(object sender, MouseEventArgs e) {
            string imgURL = "pack://application:,,,/Resources/UserControl/chat_startconversation.png";
            Image tempImage = new Image();
            tempImage.Source = new BitmapImage(new Uri(imgURL, UriKind.Absolute));
            tempImage.Width = 24;
            tempImage.Height = 24;
            mnuTeamConversation.Icon = tempImage;
        }

        private void mnuPrivateMessage_MouseEnter(object sender, MouseEventArgs e) {
            string imgURL = "pack://application:,,,/Resources/UserControl/Menu_privateMessage_onhover.png";
            Image tempImage = new Image();
            tempImage.Source = new BitmapImage(new Uri(imgURL, UriKind.Absolute));
            tempImage.Width = 24;
            tempImage.Height = 24;
            mnuPrivateMessage.Icon = tempImage;
        }

        private void mnuPrivateMessage_MouseLeave(object sender, MouseEventArgs e) {
            string imgURL = "pack://application:,,,/Resources/UserControl/Menu_privateMessage.png";
            Image tempImage = new Image();
            tempImage.Source = new BitmapImage(new Uri(imgURL, UriKind.Absolute));
            tempImage.Width = 24;
            tempImage.Height = 24;
            mnuPrivateMessage.Icon = tempImage;
        }

        private void mnuConversation_MouseEnter(object sender, MouseEventArgs e) {
            string imgURL = "pack://application:,,,/Resources/UserControl/Menu_startChat_onhover.png";
            Image tempImage = new Image();
            tempImage.Source = new BitmapImage(new Uri(imgURL, UriKind.Absolute));
            tempImage.Width = 24;
            tempImage.Height = 24;
            mnuConversation.Icon = tempImage;
        }

        private void mnuConversation_MouseLeave(object sender, MouseEventArgs e) {
            string imgURL = "pack://application:,,,/Resources/UserControl/Menu_startChat.png";
            Image tempImage = new Image();
            tempImage.Source = new BitmapImage(new Uri(imgURL, UriKind.Absolute));
            tempImage.Width = 24;
            tempImage.Height = 24;
            mnuConversation.Icon = tempImage;
        }

        /// <summary>
        /// The hovered item comes from sender; the 30-pixel left margin keeps the icon in line with
        /// the nested submenu layout used on leave too.
        /// </summary>
        private void mnuUpdateTeam_MouseEnter(object sender, MouseEventArgs e) {
            MenuItem item = sender as MenuItem;
            string imgURL = "pack://application:,,,/Resources/UserControl/Menu_teamMessage_onhover.png";
            Image tempImage = new Image();
            tempImage.Source = new BitmapImage(new Uri(imgURL, UriKind.Absolute));
            tempImage.Width = 24;
            tempImage.Height = 24;
            tempImage.Margin = new System.Windows.Thickness(30, 0, 0, 0);
            item.Icon = tempImage;
        }

        private void mnuUpdateTeam_MouseLeave(object sender, MouseEventArgs e) {
            MenuItem item = sender as MenuItem;
            string imgURL = "pack://application:,,,/Resources/UserControl/Menu_teamMessage.png";
            Image tempImage = new Image();
            tempImage.Source = new BitmapImage(new Uri(imgURL, UriKind.Absolute));
            tempImage.Width = 24;
            tempImage.Height = 24;
            tempImage.Margin = new System.Windows.Thickness(30, 0, 0, 0);
            item.Icon = tempImage;
        }

        private void mnuUpdateFollowers_MouseEnter(object sender, MouseEventArgs e) {
            MenuItem item = sender as MenuItem;
            string imgURL = "pack://application:,,,/Resources/UserControl/Menu_updateFollowers_onhover.png";
            Image tempImage = new Image();
            tempImage.Source = new BitmapImage(new Uri(imgURL, UriKind.Absolute));
            tempImage.Width = 24;
            tempImage.Height = 24;
            tempImage.Margin = new System.Windows.Thickness(30, 0, 0, 0);
            item.Icon = tempImage;
        }

        private void mnuUpdateFollowers_MouseLeave(object sender, MouseEventArgs e) {
            MenuItem item = sender as MenuItem;
            string imgURL = "pack://application:,,,/Resources/UserControl/Menu_updateFollowers.png";
            Image tempImage = new Image();
            tempImage.Source = new BitmapImage(new Uri(imgURL, UriKind.Absolute));
            tempImage.Width = 24;
            tempImage.Height = 24;
            tempImage.Margin = new System.Windows.Thickness(30, 0, 0, 0);
            item.Icon = tempImage;
        }

        /// <summary>
        /// Like the other compose menu items, this forwards sender so its tag reaches
        /// ComposeWindow.
        /// </summary>
        private void mnuAskQuestionToFollowers_Click(object sender, RoutedEventArgs e) {
            this.imgcompose_MouseLeftButtonDown(sender, null);
        }

        private void mnuUpdateTeam_Click(object sender, RoutedEventArgs e) {
            this.imgcompose_MouseLeftButtonDown(sender, null);
        }

       

        private void mnuAskQuestionToTeam_Click(object sender, RoutedEventArgs e) {
            this.imgcompose_MouseLeftButtonDown(sender, null);
        }

        private void mnuCreatePollInTeam_Click(object sender, RoutedEventArgs e) {
            this.imgcompose_MouseLeftButtonDown(sender, null);
        }

       

        

        /// <summary>
        /// Logout is handled by the footer control's own handler.
        /// </summary>
        private void mnuLogout_Click(object sender, RoutedEventArgs e) {
            MainFrameControl.footerUserControl.mnuLogout_Click(null, null);
        }

        #region UpdateInvitePricacy
        /// <summary>
        /// UpdateInvitePricacy
        /// </summary>
        /// <param name="InvitePrivacy"></param>
        internal void UpdateInvitePricacy(String InvitePrivacy) {
            // Invite privacy "D" hides Add Users unless the user type is "S", compared ignoring
            // case. Any other value shows it when a site is loaded. Either way CheckMenuVisibility
            // then decides whether the add button itself stays visible.
            try {
                if(InvitePrivacy.ToUpper().Equals("D") && MainFrameControl.CurrentSite.userType.ToUpper() != "S") {
                    mnuAddUsers.Visibility = System.Windows.Visibility.Collapsed;
                } else {
                    if((MainFrameControl != null) && (MainFrameControl.CurrentSite != null)) {
                        String ProfileLabelPlural = String.Empty;
                        if((MainFrameControl.CurrentSite != null) && !String.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_plural)) {
                            ProfileLabelPlural = MainFrameControl.CurrentSite.profile_label_plural;
                        }
                        mnuAddUsers.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                CheckMenuVisibility();
            } catch(Exception ex) {
                Helper.WriteToLogFile("ChatScreen.UpdateInvitePricacy():- " + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }
        #endregion

        #region LiveChat Section
        /// <summary>
        /// Hover swaps the help icon and uses the theme colour for its caption; LiveChat_MouseLeave
        /// brings back the normal icon and #FF353535.
        /// </summary>
        private void LiveChat_MouseEnter(object sender , MouseEventArgs e) {
            try {

                imgLiveChat.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Header/help2x_hover.png", UriKind.RelativeOrAbsolute);
                txtHelp.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            } catch(Exception ex) {
                Helper.WriteToLogFile("Footer LiveChat_MouseEnter Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        private void LiveChat_MouseLeave(object sender , MouseEventArgs e) {
            try {
                imgLiveChat.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Header/help2x.png", UriKind.RelativeOrAbsolute);
                txtHelp.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF353535"));
            } catch(Exception ex) {
                Helper.WriteToLogFile("Footer LiveChat_MouseLeave Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// The same hover swap as the help button, for the add-users button and its caption.
        /// </summary>
        private void gridnviteColleagues_MouseEnter(object sender , MouseEventArgs e) {

            try {
                imgHuddle.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Header/add2x_hover.png", UriKind.RelativeOrAbsolute);
                txtAddUser.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            } catch(Exception ex) {
                Helper.WriteToLogFile("ChatScreen.gridnviteColleagues_MouseEnter():- " + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }

        private void gridnviteColleagues_MouseLeave(object sender , MouseEventArgs e) {
            try {
                imgHuddle.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Header/add2x.png", UriKind.RelativeOrAbsolute);
                txtAddUser.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF353535"));
            } catch(Exception ex) {
                Helper.WriteToLogFile("ChatScreen.gridnviteColleagues_MouseLeave():- " + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// The same hover swap, for the new-chat button.
        /// </summary>
        private void gridMoreMenu_MouseEnter(object sender , MouseEventArgs e) {
            try {
                imgCompose.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Header/newchat2x_hover.png", UriKind.RelativeOrAbsolute);
                txtACompose.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            } catch(Exception ex) {
                Helper.WriteToLogFile("ChatScreen.gridMoreMenu_MouseEnter():- " + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }

        private void gridMoreMenu_MouseLeave(object sender , MouseEventArgs e) {
            try {
                imgCompose.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Header/newchat2x.png", UriKind.RelativeOrAbsolute);
                txtACompose.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF353535"));
            } catch(Exception ex) {
                Helper.WriteToLogFile("ChatScreen.gridMoreMenu_MouseLeave():- " + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }
        /// <summary>
        /// Clicking the more-menu area opens the optionmenu submenu in code.
        /// </summary>
        private void moreMenu_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                optionmenu.IsSubmenuOpen = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.moreMenu_MouseLeftButtonUp():- " + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }
       
        #endregion
        #region Menu

        #region mnuNotificationSound_Click
        /// <summary>
        /// mnuNotificationSound_Click
        /// </summary>
        /// <param name="sender">mnuNotificationSound_Click as sender</param>
        /// <param name="e">mnuNotificationSound_Click as e</param>
        private void mnuNotificationSound_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox value is saved to the user config first, then copied to the main
            // window's matching item and to MainFrame's flag, so all three agree after each click.
            DocUserConfig.document.notificationSound = mnuNotificationSound.IsChecked;
            DocUserConfig.SaveUserDocumentConfig();
            MainFrameControl.mainApplicationWindowObject.mnuNotificationSound.IsChecked = mnuNotificationSound.IsChecked;
            MainFrameControl.notificationSoundEnable = mnuNotificationSound.IsChecked;
        }
        #endregion

        #region mnuChatSound_Click
        /// <summary>
        /// mnuChatSound_Click
        /// </summary>
        /// <param name="sender">mnuChatSound_Click as sender</param>
        /// <param name="e">mnuChatSound_Click as e</param>
        private void mnuChatSound_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the notification sound: save, mirror on the main window, then update
            // MainFrame.ChatSoundEnable.
            DocUserConfig.document.ChatSound = mnuChatSound.IsChecked;
            DocUserConfig.SaveUserDocumentConfig();
            MainFrameControl.mainApplicationWindowObject.mnuChatSound.IsChecked = mnuChatSound.IsChecked;
            MainFrameControl.ChatSoundEnable = mnuChatSound.IsChecked;
        }
        #endregion

        #region MnuSSLInfo_Click
        /// <summary>
        /// MnuSSLInfo_Click
        /// </summary>
        /// <param name="sender">Mnu SSLInfo_Click as sender</param>
        /// <param name="e">Mnu SSLInfo_Click as e</param>
        private void MnuSSLInfo_Click(object sender, RoutedEventArgs e)
        {
            // MainFrame opens the security level information window.
            MainFrameControl.OpenSecurityLevelInfoWindow();
        }
        #endregion

        #region mnuAutoOpenChatWindow_Click
        /// <summary>
        /// mnuAutoOpenChatWindow_Click
        /// </summary>
        /// <param name="sender">mnuAutoOpenChatWindow_Click as sender</param>
        /// <param name="e">mnuAutoOpenChatWindow_Click as e</param>
        private void mnuAutoOpenChatWindow_Click(object sender, RoutedEventArgs e)
        {
            // This setting is only saved to the user config; nothing else is updated here.
            DocUserConfig.document.ChatScreenAutoOpenOnMessage = mnuAutoOpenChatWindow.IsChecked;
            DocUserConfig.SaveUserDocumentConfig();
        }
        #endregion

        #region mnuAdminPortal_Click
        /// <summary>
        /// mnuAdminPortal_Click
        /// </summary>
        /// <param name="sender">mnuAdminPortal_Click as sender</param>
        /// <param name="e">mnuAdminPortal_Click as e</param>
        private void mnuAdminPortal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The main window handler is called only when a frame and a site exist.
                if ((MainFrameControl != null) && (MainFrameControl.CurrentSite != null))
                {
                    MainFrameControl.mainApplicationWindowObject.mnuAdminPortal_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer mnuAdminPortal_Click Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        #endregion

        #region mnuHelp_Click
        /// <summary>
        /// mnuHelp_Click
        /// </summary>
        /// <param name="sender">mnuHelp_Click as sender</param>
        /// <param name="e">mnuHelp_Click as e</param>
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help page in the default browser; mnuOnlineHelp_Click opens the same
            // address.
            Helper.LaunchURLInDefaultBrowser("http://product-site.example/help/");
        }
        #endregion

        #region mnuPauseSync_Click
        /// <summary>
        /// mnuPauseSync_Click
        /// </summary>
        /// <param name="sender">mnuPauseSync_Click as sender</param>
        /// <param name="e">mnuPauseSync_Click as e</param>
        private void mnuPauseSync_Click(object sender, RoutedEventArgs e)
        {
            // Flips the pause checkbox on the sync activity control. IsChecked is a nullable bool,
            // so a null value stays null after negation.
            MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked = !MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked;
        }
        #endregion

        #region mnuSyncSummary_Click
        /// <summary>
        /// mnuSyncSummary_Click
        /// </summary>
        /// <param name="sender">mnuSyncSummary_Click as sender</param>
        /// <param name="e">mnuSyncSummary_Click as e</param>
        private void mnuSyncSummary_Click(object sender, RoutedEventArgs e)
        {
            // Forwards to the main window's sync summary handler with null arguments.
            MainFrameControl.mainApplicationWindowObject.mnuSyncSummary_Click(null, null);
        }
        #endregion

        #region mnuNotificationPopup_Click
        /// <summary>
        /// mnuNotificationPopup_Click
        /// </summary>
        /// <param name="sender">mnuNotificationPopup_Click as sender</param>
        /// <param name="e">mnuNotificationPopup_Click as e</param>
        private void mnuNotificationPopup_Click(object sender, RoutedEventArgs e)
        {
            // Forwards to the main window's popup menu handler.
            MainFrameControl.mainApplicationWindowObject.mnupopup_Click(null, null);
        }
        #endregion

        #region mnuRestartSync_Click
        /// <summary>
        /// mnuRestartSync_Click
        /// </summary>
        /// <param name="sender">mnuRestartSync_Click as sender</param>
        /// <param name="e">mnuRestartSync_Click as e</param>
        private void mnuRestartSync_Click(object sender, RoutedEventArgs e)
        {
            // Forwards to the main window's restart-sync handler.
            MainFrameControl.mainApplicationWindowObject.mnuRestart_Sync_Click(null, null);
        }
        #endregion


        #region mnuEmailSyncLogs_Click
        /// <summary>
        /// mnuEmailSyncLogs_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void mnuEmailSyncLogs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds and sends the logs for the current site URL and e-mail address; a missing
                // site throws and is logged below.
                String strCurrentSiteUrl = MainFrameControl.CurrentSite.URL;
                String strCurrentLoggedInUserID = MainFrameControl.CurrentSite.EmailID;
                SendLogToHub.CreateLogs(strCurrentSiteUrl, strCurrentLoggedInUserID, false, MainFrameControl);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mnuEmailSyncLogs_Click ex_1::" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        #endregion

        /// <summary>
        /// Signature for the background work of the log-email and report flows, started with
        /// delegate BeginInvoke on a thread-pool thread.
        /// </summary>
        delegate void DoLogWork(String strDomain, String strUserID);
           
        /// <summary>
        /// Runs on a background thread, started from mnuContactSupport_Click. It builds the log
        /// e-mail, then queues UpdateEmailLogUI on this control's dispatcher, because that method
        /// touches UI elements.
        /// </summary>
        public void doEmailLog(String strDomainURL, String strLoginID)
        {
            MainFrameControl.createEMailwithLogs(strDomainURL, strLoginID);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoLogWork(UpdateEmailLogUI), strDomainURL, strLoginID);
        }
        /// <summary>
        /// Finishes a log-email run on the UI thread. It reads MainFrame.errorInAttachingLogFile:
        /// -1 means the logs were too large, 1 means the default failure message is shown, and 0
        /// leaves the dialog alone. It then resets the shared flags and deletes the LOGS copy under
        /// the download location.
        /// </summary>
        public void UpdateEmailLogUI(String strDomainURL, String strLoginID)
        {
            MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Collapsed;
            if (MainFrame.errorInAttachingLogFile == -1)
            {
                String sLogFilesDir = Helper.GetBelveTecApplicationDataPath() + "\\LOGS\\";
                // The user is offered to open the LOGS folder; the path is worked out before the
                // message box, and the folder is opened only when the result is YES.
                ConnectorHelper.ShowMessage("The file's size is too big to attach to email. Please view log folder and delete some older files.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "ViewCancel", "Question", MainFrameControl.mainApplicationWindowObject);
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    try
                    {
                        Process.Start("explorer.exe", sLogFilesDir);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("syncList_MouseDoubleClick ex_1::" + ex.Message, LoggingLevel.ERROR, null, true);
                    }
                }
            }
            else if (MainFrame.errorInAttachingLogFile == 1)
            {
                MainFrameControl.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
            }
            // Any value above -1, including 0, logs the failed-attachment analytics event.
            if (MainFrame.errorInAttachingLogFile > -1)
            {
                GoogleAnalyticsLogger.LogEvent("Global Actions", "Email Logs to Support", "Failed : Error in Attaching log file");
            }
            // Resetting these shared flags lets mnuContactSupport_Click start a new run, since it
            // checks createEmailwithLogsIsInProcess.
            MainFrame.errorInAttachingLogFile = 0;
            MainFrame.createEmailwithLogsIsInProcess = false;
            MainFrame.emailLogFilePath = string.Empty;
            try {
                string sLogFilesDir = Constants.STR_DEFAULT_DOWNLOAD_LOCATION + "\\LOGS\\";
                DirectoryInfo logDir = new DirectoryInfo(sLogFilesDir);

                // Deletes the LOGS folder under the download location recursively; any error
                // during deletion is ignored.
                if(Directory.Exists(sLogFilesDir)) {
                    logDir.Delete(true);
                }
            } catch(Exception) { }
           
        }
        /// <summary>
        /// With a site loaded, a SecurityLevelInfo is built for the upgrade path; with none, the
        /// user is told to sign in. The analytics event is logged after the try block, so it is
        /// sent even when an exception occurred.
        /// </summary>
        public void mnuUpgradeNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String url = String.Empty;
                if (MainFrameControl.CurrentSite != null)
                {
                    if (MainFrameControl.CurrentSite.CurrentSiteNavigationPath.StartsWith("http"))
                    {
                        if (MainFrameControl.CurrentSite.CurrentSiteNavigationPath.StartsWith("https"))
                        {
                            url = MainFrameControl.CurrentSite.CurrentSiteNavigationPath;
                        }
                        else
                        {
                            MainFrameControl.CurrentSite.CurrentSiteNavigationPath.Replace("http://", "https://");
                        }
                    }
                    else
                    {
                        String.Concat("https://", MainFrameControl.CurrentSite.CurrentSiteNavigationPath);
                    }
                    new SecurityLevelInfo(MainFrameControl, "/mobile/domain/upgrade/initiate", false);
                }
                else 
                {
                    ConnectorHelper.ShowMessage("Please sign in to upgrade", "Office Chat", "OK", "Exclamation", MainFrameControl.mainApplicationWindowObject);
                }
                
                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mnuUpgradeNow_Click Exception_  : " + ex.Message, LoggingLevel.ERROR, null, true);
            }
            GoogleAnalyticsLogger.LogEvent("Account Management", "Upgrade Now");
        }
        /// <summary>
        /// Reports a problem with the domain and login ID taken from the login form fields. With
        /// Outlook installed, MainFrame.ReportAProblem runs on a thread-pool thread while "Please
        /// wait..." is shown. Without Outlook, or when any step throws, the default failure message
        /// is shown instead.
        /// </summary>
        public void mnuReportAProblem_Click(object sender, RoutedEventArgs e)
        {
            String strCurrentSiteUrl = MainFrameControl.loginUserControl.txtDomainURL.Text;
            String strCurrentLoggedInUserID = MainFrameControl.loginUserControl.txtLoginID.Text;
            try
            {
                // Unlike contact support, this does not check createEmailwithLogsIsInProcess, so
                // repeated clicks can start more than one run.
                if (MainFrame.isOutlookInstalled)
                {
                    MainFrame.emailLogFilePath = String.Empty;
                    MainFrameControl.txtMessage.Text = "Please wait...";
                    
                    MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                    DoLogWork doWork = new DoLogWork(MainFrameControl.ReportAProblem);
                    doWork.BeginInvoke(strCurrentSiteUrl, strCurrentLoggedInUserID, null, null);
                }
                else
                {
                    MainFrame.emailLogFilePath = String.Empty;
                    MainFrameControl.txtMessage.Text = "Please wait...";
                    MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                    MainFrameControl.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
                    GoogleAnalyticsLogger.LogEvent("Global Actions", "Report a Problem", "Outlook not available.");
                }
               
            }
            catch
            {
                MainFrame.emailLogFilePath = String.Empty;
                MainFrameControl.txtMessage.Text = "Please wait...";
                MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
                GoogleAnalyticsLogger.LogEvent("Global Actions", "Report a Problem", "Cannot start Microsoft Office Outlook");
            }
        }

        /// <summary>
        /// Opens the same help address as mnuHelp_Click.
        /// </summary>
        private void mnuOnlineHelp_Click(object sender, RoutedEventArgs e)
        {
            Helper.LaunchURLInDefaultBrowser("http://product-site.example/help/");
        }
        #region  Menu :  Advance Setting 
         /// <summary>
        /// mnuAdvanceSetting_Click
        /// </summary>
        /// <param name="sender">mnuAdvanceSetting_Click as sender</param>
        /// <param name="e">mnuAdvanceSetting_Click as e</param>
        public void mnuAdvanceSetting_Click(object sender, RoutedEventArgs e)
        {
            // An empty tab name makes OpenPrefrenceWindow use the parameterless window
            // constructor.
            OpenPrefrenceWindow(String.Empty);
          
        }

        /// <summary>
        /// Shows the shared preferences window modally, opened on strTabName. A non-empty name is
        /// passed to the constructor, and SetTab is called with it either way. If the static field
        /// already holds a window, that window is only raised and activated.
        /// </summary>
        public void OpenPrefrenceWindow(String strTabName)
        {
            try
            {
                if (preferenceWindow == null)
                {
                    if(String.IsNullOrEmpty(strTabName)) {
                        preferenceWindow = new FenroDorPreferencesWindow();
                    } else {
                        preferenceWindow = new FenroDorPreferencesWindow(strTabName);
                    }
                    preferenceWindow.MainFrameControl = MainFrameControl;
                    preferenceWindow.Owner = MainFrameControl.mainApplicationWindowObject;
                    // Marks the open as coming from the header rather than the system tray menu
                    // before the dialog is shown.
                    MainFrameControl.launchFromSystemTrayMenu = false;
                    preferenceWindow.Topmost = true;
                    preferenceWindow.SetTab(strTabName);
                    // ShowDialog blocks here until the window closes, with MainFrame's main
                    // application window as its owner.
                    preferenceWindow.ShowDialog();
                }
                else
                {
                    preferenceWindow.Topmost = true;
                    preferenceWindow.Activate();
                }                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer OpenPrefrenceWindow Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        #endregion
        
        #region UserControl_Loaded
        /// <summary>
        /// UserControl_Loaded
        /// </summary>
        /// <param name="sender">UserControl_Loaded as sender</param>
        /// <param name="e">UserControl_Loaded as e</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loads the header photo from the stored account document, then subscribes to the
                // visibility and inbox events. Any exception ends the handler early and is logged.
                SetImageProfile();
                AccountConfiguration objAccount = new AccountConfiguration(false);
                if (objAccount != null)
                {
                    AccountDocument docSections = objAccount.GetDocumentDetails();
                    if (docSections != null)
                    {
                        setHearderProfileImage(docSections.puserPhoto);
                    }
                }
                // WPF can raise Loaded more than once; removing each handler before adding it
                // keeps exactly one subscription per event.
                IsVisibleChanged -= new DependencyPropertyChangedEventHandler(UC_HeaderTabs_IsVisibleChanged);
                IsVisibleChanged += new DependencyPropertyChangedEventHandler(UC_HeaderTabs_IsVisibleChanged);
                InboxHelper._GroupCanCreate -= new InboxHelper.GroupCanCreate(InboxHelper__GroupCanCreate);
                InboxHelper._GroupCanCreate += new InboxHelper.GroupCanCreate(InboxHelper__GroupCanCreate);
                // Needs MainFrameControl.InboxControl to exist; if it is null the remaining steps
                // are skipped, because the exception is caught below.
                MainFrameControl.InboxControl.inboxHelper._AutoDestructiveStripStripChange -= InboxHelper__AutoDestructiveStripStripChange;
                MainFrameControl.InboxControl.inboxHelper._AutoDestructiveStripStripChange += InboxHelper__AutoDestructiveStripStripChange;
                // Currently does nothing.
                CheckEnableModule();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer UserControl_Loaded Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        #endregion
        public void CheckEnableModule()
        {
        }
        /// <summary>
        /// Raised by InboxHelper with whether the user may create groups. Users of type "S" keep
        /// the item visible even when Create is false. Others lose both the item and the second
        /// separator, and CheckMenuVisibility then updates the add button.
        /// </summary>
        private void InboxHelper__GroupCanCreate(bool Create)
        {
            try
            {
                if (Create)
                {
                    mnuTeamConversation.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {

                    if (MainFrameControl.CurrentSite.userType.ToUpper() == "S")
                    {
                        mnuTeamConversation.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        mnuTeamConversation.Visibility = System.Windows.Visibility.Collapsed;
                        secondSeparator.Visibility = Visibility.Collapsed;
                    }
                }
                CheckMenuVisibility();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer InboxHelper__GroupCanCreate Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }

        }

        /// <summary>
        /// Reloads the header photo from the account document whenever visibility changes. It tests
        /// this control's own Visibility property, not the new IsVisible value carried in e.
        /// </summary>
        private void UC_HeaderTabs_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (this.Visibility == System.Windows.Visibility.Visible)
                {
                    AccountConfiguration objAccount = new AccountConfiguration(false);
                    if (objAccount != null)
                    {
                        AccountDocument docSections = objAccount.GetDocumentDetails();
                        if (docSections != null)
                        {
                            setHearderProfileImage(docSections.puserPhoto);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer UC_HeaderTabs_IsVisibleChanged Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// InboxHelper raises this to show or hide the self-destruct menu item.
        /// </summary>
        private void InboxHelper__AutoDestructiveStripStripChange(bool Show)
        {
            try
            {
                if (Show)
                {
                    mnuSelefdesturct.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    mnuSelefdesturct.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer InboxHelper__AutoDestructiveStripStripChange Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        #region SetImageProfile
        /// <summary>
        /// SetImageProfile
        /// </summary>
        private void SetImageProfile()
        {
            try
            {
                LoggedInUserDisplayName.Visibility = Visibility.Visible;
                this.profilePlaceHolderName.FontSize = 14;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer SetImageProfile Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        #endregion

        /// <summary>
        /// E-mails logs to support with the domain and login ID from the login form. With Outlook
        /// installed, a new run starts only when none is in progress, and doEmailLog does the work
        /// on a thread-pool thread. Without Outlook, or on any exception, the default failure
        /// message is shown and an analytics event records why.
        /// </summary>
        public void mnuContactSupport_Click(object sender, RoutedEventArgs e)
        {
            String strCurrentSiteUrl = MainFrameControl.loginUserControl.txtDomainURL.Text;
            String strCurrentLoggedInUserID = MainFrameControl.loginUserControl.txtLoginID.Text;
            try
            {
                if (MainFrame.isOutlookInstalled)
                {
                    // UpdateEmailLogUI resets this flag when a run finishes; a click during a run
                    // is ignored.
                    if (!MainFrame.createEmailwithLogsIsInProcess)
                    {
                        MainFrame.emailLogFilePath = String.Empty;
                        MainFrameControl.txtMessage.Text = "Please wait...";
                        MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                        DoLogWork doWork = new DoLogWork(doEmailLog);
                        doWork.BeginInvoke(strCurrentSiteUrl, strCurrentLoggedInUserID, null, null);
                    }
                }
                else
                {
                    MainFrame.emailLogFilePath = String.Empty;
                    MainFrameControl.txtMessage.Text = "Please wait...";
                    MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                    MainFrameControl.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
                    GoogleAnalyticsLogger.LogEvent("Global Actions", "Email Logs to Support", "Outlook not available.");
                }
            }
            catch
            {
                MainFrame.emailLogFilePath = String.Empty;
                MainFrameControl.txtMessage.Text = "Please wait...";
                MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
                GoogleAnalyticsLogger.LogEvent("Global Actions", "Email Logs to Support", "Cannot start Microsoft Office Outlook");
            }
        }

        
        /// <summary>
        /// Opens the live chat page in a SecurityLevelInfo window; any exception is discarded
        /// without logging.
        /// </summary>
        private void mnuLiveSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SecurityLevelInfo security = new SecurityLevelInfo(MainFrameControl, "/live_chat", "Live Chat");
                security.Show();
            }
            catch (Exception)
            {
            }
        }
        #region UpdateString 
        /// <summary>
        /// Update UI String
        /// </summary>
        /// <param name="People"></param>
        /// <param name="Team"></param>
        internal void UpdateString(String People, String Team)
        {
            try 
            {
                txtPeople.Text = People.ToUpper();
                txtTeam.Text = Team.ToUpper();
            } catch(Exception ex) {
                Helper.WriteToLogFile("Footer UpdateString Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        #endregion


        /// <summary>
        /// Shows the messages panel. Like the notification tab it has no selected-tab guard, and on
        /// every click it either loads the message tab when it is empty or hands the footer search
        /// text to its own search.
        /// </summary>
        private void gridTabMessages_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                setSearchGridAsPerTab(TAB_MESSAGES);
                MainFrameControl.selectedTab = TAB_MESSAGES; SolidColorBrush brush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
                gridTabMesages.Background = brush;
                gridTabChatTeam.Background = Brushes.Transparent;
                gridTabUpdates.Background = Brushes.Transparent;
                GridTabInbox.Background = Brushes.Transparent;
                gridTabSync.Background = Brushes.Transparent;
                gridTabChatPeople.Background = Brushes.Transparent;
                txtMessages.Foreground = Brushes.Black;
                txtNotification.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                txtInbox.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                txtPeople.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                txtTeam.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));
                txtFiles.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF777777"));

                MainFrameControl.gridNotificationmessage.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.gridNotification.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.notificationheaderControl.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.NotificationControl.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.gridFetchWaitingAnimation.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.gridChatTab.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.GridInboxTab.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.gridFileSync.Visibility = System.Windows.Visibility.Collapsed;

                // An empty message collection triggers a load; otherwise pending footer search
                // text opens the message search, copies the text, moves the caret to the end and
                // starts the footer's message search.
                if (MainFrameControl.NotificationControlMessage.NotificationControlCollection.Count == 0)
                {
                    MainFrameControl.NotificationControlMessage.ShowMangoNotificationMessageTab();
                }
                else if ((MainFrameControl.footerUserControl != null) && (!string.IsNullOrEmpty(MainFrameControl.footerUserControl.txtSearch.Text)))
                {
                    MainFrameControl.NotificationControlMessage.gridSearch_MouseLeftButtonUp(null, null);
                    MainFrameControl.NotificationControlMessage.txtboxSearch.Text = MainFrameControl.footerUserControl.txtSearch.Text;
                    MainFrameControl.NotificationControlMessage.txtboxSearch.SelectionStart = MainFrameControl.NotificationControlMessage.txtboxSearch.Text.Length;
                    MainFrameControl.footerUserControl.Start_TabMessag_Search();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer gridTabMessages_MouseLeftButtonDown Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Opens the support submenu and formats the contact-support header from
        /// Constants.STRTEXT_SUPPORT and BrandName_Support each time it opens.
        /// </summary>
        private void LiveChat_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                optionmenu_support.IsSubmenuOpen=true;
                mnuContactSupport.Header = String.Format(Constants.STRTEXT_SUPPORT, Constants.BrandName_Support);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer LiveChat_MouseUp Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        /// <summary>
        /// Sets the unread badge on the messages tab. "NEW" in any case shows "New" in a 30-wide
        /// badge. A positive number shows in a 24-wide badge, with anything above 99 shown as "99+"
        /// (150 gives "99+"). Zero or a negative number hides the badge. Non-numeric text throws,
        /// and the badge is left as it was.
        /// </summary>
        internal void SetMessageCount(String privateMessageCount)
        {
            try
            {
                if (privateMessageCount.ToUpper().Equals("NEW"))
                {
                    UnreadMessagesCount_Messages.Text = "New";
                    UnreadCountBorder_Messages.Width = 30;
                    UnreadCountBorder_Messages.Visibility = Visibility.Visible;
                }
                else
                {

                    int temp = Convert.ToInt32(privateMessageCount);
                    if (temp > 0)
                    {
                        UnreadCountBorder_Messages.Visibility = Visibility.Visible;
                        UnreadMessagesCount_Messages.Text = privateMessageCount;
                        if (temp > 99)
                        {
                            UnreadMessagesCount_Messages.Text = "99+";
                        }
                        UnreadCountBorder_Messages.Width = 24;
                    }
                    else
                    {
                        UnreadCountBorder_Messages.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer SetMessageCount Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Sets the unread badge on the notification tab by the same rules as SetMessageCount:
        /// "New" at width 30, counts above 99 as "99+" at width 24, and zero or less hidden.
        /// </summary>
        internal void SetNotificationCount(String NotificationMessageCount)
        {
            try
            {
                if (NotificationMessageCount.ToUpper().Equals("NEW"))
                {
                    UnreadFeedsCount.Text = "New";
                    UnreadFeedsCountBorder.Width = 30;
                    UnreadFeedsCountBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    int temp = Convert.ToInt32(NotificationMessageCount);
                    if (String.IsNullOrEmpty(NotificationMessageCount))
                    {
                        UnreadFeedsCount.Tag = "0";
                    }
                    if (temp > 0)
                    {
                        UnreadFeedsCountBorder.Visibility = Visibility.Visible;
                        UnreadFeedsCount.Text = NotificationMessageCount;
                        if (temp > 99)
                        {
                            UnreadFeedsCount.Text = "99+";
                        }
                        UnreadFeedsCountBorder.Width = 24;
                    }
                    else
                    {
                        UnreadFeedsCountBorder.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer SetNotificationCount Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        #endregion

        /// <summary>
        /// Clicking the new-chat button goes through mnuConversation_Click, which opens or raises
        /// the tabbed chat window.
        /// </summary>
        private void gridMoreMenu_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.mnuConversation_Click(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer SetNotificationCount Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        /// <summary>
        /// Add Users opens the modal invite window through mnuInviteColleagues_Click.
        /// </summary>
        private void mnuAddUsers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.mnuInviteColleagues_Click(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Footer SetNotificationCount Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Clicking the add button opens its _optionmenu submenu in code, like the more-menu button
        /// does for optionmenu.
        /// </summary>
        private void gridnviteColleagues_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _optionmenu.IsSubmenuOpen = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.moreMenu_MouseLeftButtonUp():- " + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Whenever Add Users changes visibility, the add button is checked again so it hides once
        /// all its items are collapsed.
        /// </summary>
        private void mnuAddUsers_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                CheckMenuVisibility();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.mnuAddUsers_IsVisibleChanged():- " + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Hides the whole add button when all of its menu items are collapsed, so the header
        /// never shows a button that opens an empty menu. Any other visible item added to
        /// _optionmenu would need to count here too.
        /// </summary>
        private void CheckMenuVisibility()
        {
            if (mnuAddUsers.Visibility == Visibility.Collapsed && mnuTeamConversation.Visibility == Visibility.Collapsed && mnuHuddleConversation.Visibility == Visibility.Collapsed)
            {
                gridnviteColleagues.Visibility = Visibility.Collapsed;
            }
            else 
            {
                gridnviteColleagues.Visibility = Visibility.Visible;
            }
        }
    }
}//End namespace
