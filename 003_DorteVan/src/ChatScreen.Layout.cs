/*
 * Builds the chat screen's whole visual tree in code. InitializeComponent first creates every
 * named control and attaches its event handlers, then arranges them with a few local layout
 * helpers into one DockPanel set as the control's Content. Header bars stack at the top; typing,
 * upload progress, notices and the send box stack at the bottom; the message list fills the space
 * between. Most optional bars start Collapsed or Hidden and stay reachable through the fields kept
 * here. A nested class holds display data for a team or follower entry and drops its image and
 * menu references on disposal.
 */
using FenroDorCommons;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Speech.Synthesis;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Control = System.Windows.Controls.Control;
using Image = System.Windows.Controls.Image;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Label = System.Windows.Controls.Label;
using ListBox = System.Windows.Controls.ListBox;
using MDataFormats = System.Windows.DataFormats;
using MDragDropEffects = System.Windows.DragDropEffects;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using WPoint = System.Windows.Point;
using ProgressBar = System.Windows.Controls.ProgressBar;
using ScrollEventArgs = System.Windows.Controls.Primitives.ScrollEventArgs;
using Separator = System.Windows.Controls.Separator;
using Unity;
using Application = System.Windows.Application;
using Timer = System.Timers.Timer;
using UserControl = System.Windows.Controls.UserControl;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using System.Windows.Media.Animation;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for ChatScreen.xaml
    /// </summary>
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {
        internal Image imgarrow;
        /// <summary>
        /// Bar for multi-select deletion: select-all, delete (disabled at start), cancel and a
        /// collapsed progress ring in one horizontal row.
        /// </summary>
        internal Border gridDelete;
        internal CheckBox chkSelectAll;
        internal Button btnDeleteSelction;
        internal Button btnCancelSelection;
        internal CircularProgressBar ProgressBarDelete;
        internal Border gridSearch;
        internal Image btnSearch;
        /// <summary>
        /// KeyUp and KeyDown both call txtSearch_KeyDown, so that handler sees each keystroke
        /// twice.
        /// </summary>
        internal TextBox txtSearch;
        internal StackPanel gridSearchButtons;
        internal Grid imgCancelSearch;
        internal Button btnSearchOnWeb;
        internal Border gridNewHeader;
        /// <summary>
        /// Lays its items out in a WrapPanel with horizontal scrolling off, capped at 110 high; its
        /// first item is the ColleagueSearch input itself.
        /// </summary>
        internal ListBox colleagueListBox;
        internal AutoCompleteBox ColleagueSearch;
        /// <summary>
        /// Holds a fixed hint inside a yellow border; nothing here opens it.
        /// </summary>
        internal Popup TeamChatTooltipPopup;
        internal Grid newHeadercloseGrid;
        internal Image imgnewHeaderClose;
        internal Grid addColleagueTickGrid;
        internal Image imgaddColleagueTick;
        internal Grid addColleaguecloseGrid;
        internal Image imgaddColleagueClose;
        /// <summary>
        /// The status icon and the name and last-active lines share one cell, with a 20-pixel text
        /// margin clearing the 16-wide icon; the rename editor overlays that cell and starts
        /// collapsed.
        /// </summary>
        internal Border gridHeader;
        internal Grid gridSearchButton;
        internal Grid gridMemberMenu;
        internal UC_TeamMemberList btnTeamList;
        internal Grid gridAddMemberToTeam;
        internal Image imgAddMemberToTeamMenu;
        internal CircularProgressBar ProgressBarHuddle;
        internal Grid gridUserEditInfo;
        internal TextBox txtbxRename;
        internal Grid renameConvGrid;
        internal Image imgrenameConvTick;
        internal Grid renameConvCloseGrid;
        internal Image imgRenameConvClose;
        internal Grid gridUserInfo;
        internal Image imgStatus;
        internal TextBlock txtChatUserName;
        internal TextBlock txtChatUserActiveAt;
        internal Grid gridMuteConvo;
        /// <summary>
        /// Has one root item, MUTED, whose only child is unmuteConvo; the surrounding gridMuteConvo
        /// starts collapsed.
        /// </summary>
        internal Menu imageMute;
        internal MenuItem unmuteConvo;
        internal Grid gridUpdate;
        internal Image imgUpdate;
        internal Grid gridMoreMenuchat;
        /// <summary>
        /// This menu and moreMenu sit side by side in the header, each under its own MORE root;
        /// _mnuHuddle and mnuHuddle share mnuHuddle_Click, as do the two delete-message items.
        /// </summary>
        internal Menu moreMenuChat;
        internal MenuItem _mnuHuddle;
        internal MenuItem _mnuinfo;
        internal MenuItem _mnuViewFiles;
        internal Separator mnuFirstSeparator;
        internal MenuItem _mnuRefreshChat;
        internal MenuItem _mnuCopyChat;
        internal MenuItem _mnuDeleteMessage;
        internal MenuItem _mnuCreateGroupConversation;
        internal Image _mnuHuddleImg;
        internal MenuItem mnuFollow;
        internal CircularProgressBar ProgressBarUpload;
        internal Grid gridMoreMenu;
        internal Menu moreMenu;
        internal MenuItem mnuAddMembers;
        internal Image mnuAddMembersImg;
        internal Separator _mnuSeparator;
        internal MenuItem mnuSetGroupSetting;
        internal Image mnuSetGroupSettingImg;
        internal MenuItem mnuViewFiles;
        internal MenuItem mnuViewMembers;
        internal Image mnuViewMembersImg;
        internal Separator _mnuSecondSeparator;
        internal MenuItem mnuMuteConvo;
        internal Image mnuMuteConvoImg;
        internal Separator mnuSecondSeparator;
        internal MenuItem mnuRefreshChat;
        internal MenuItem mnuCopyChat;
        internal MenuItem mnuDeleteMessage;
        internal Separator mnuThirdSeparator;
        internal MenuItem mnuHuddle;
        internal Image mnuHuddleImg;
        internal MenuItem mnuConfigureIntegrations;
        internal Separator mnuFourthSeparator;
        internal MenuItem mnuLeaveChat;
        internal MenuItem mnuDeleteConv;
        internal Grid closeGrid;
        internal Image imgClose;
        internal Grid gridAutoDeleteMessage;
        internal TextBlock txtAutoDelete;
        internal Image imgCloseAutodestructGrid;
        /// <summary>
        /// Its template is replaced by a ScrollViewer named ChatScrollViewer around an
        /// ItemsPresenter, with horizontal scrolling off; scroll changes are caught through
        /// AddHandler on the routed ScrollChanged event that bubbles up from that viewer.
        /// </summary>
        internal ListBox ChatListBox;
        /// <summary>
        /// Starts Hidden rather than Collapsed, so it keeps its height and the list above keeps its
        /// size when typing shows; ProgressBarGrid does the same.
        /// </summary>
        internal Grid TypingGrid;
        internal StackPanel TypingListBox;
        internal Grid ProgressBarGrid;
        internal Border brdProgressBar;
        internal ProgressBar totalFilesProgressBar;
        internal TextBlock UploadFileCountBlock;
        internal TextBlock UploadTimeBlock;
        internal Border gridUnreadMessage;
        internal TextBlock NewMessageCount;
        internal Grid gridChatMessage;
        internal Border MessagePanel;
        internal TextBlock txtChatMessage;
        internal Grid gridPleaseWait;
        internal TextBlock txtPleaseWaitMessage;
        internal Border gridStatusMessage;
        internal Image imgstausgridMessage;
        internal TextBlock txtStatusMessage;
        internal Image imgstausgridclose;
        internal ScrollViewer Singleuplodscroll;
        internal WrapPanel stkAttach;
        internal Border gridSend;
        internal Grid gridSendBox;
        internal Grid gridChatOptions;
        internal Grid gridChatAcknowledgement;
        internal Grid gridAttachment;
        internal Image imgAttachment;
        internal Image ImgAcknowledgementRequired;
        internal Grid gridChatAttachment;
        internal Grid btnInsertEmojis;
        internal StackPanel searchPanel;
        /// <summary>
        /// Placeholder drawn over ChatTextBox in the same grid cell; its panel has hit testing off,
        /// so clicks reach the text box.
        /// </summary>
        internal Label lblEnterText;
        internal TextBox ChatTextBox;
        internal Button btnSendMessage;
        /// <summary>
        /// Shares one cell with gridSendBox and gridGroupCreate and covers the send row when shown;
        /// both notices close through imgCloseNoIM_MouseLeftButtonDown.
        /// </summary>
        internal Grid gridNoSend;
        internal Run txtHelpSendBox;
        internal Grid gridGroupCreate;

        /// <summary>
        /// Creation and handler wiring come first and layout second, so every field is non-null
        /// before a helper touches it. The hit helper draws a 12-pixel gray glyph into the given
        /// image, or into a fresh one when null. It also gives the grid a Transparent background,
        /// since a grid with no background ignores clicks on its empty area. dockRight adds the
        /// right element first, so the fill element is the last child and takes the remaining
        /// width. Root likewise adds messageArea last, so it fills between top and bottom.
        /// </summary>
        public void InitializeComponent()
        {
            Loaded += Window_Loaded;
            Drop += Window_Drop;
            PreviewDragEnter += ChatTextBox_PreviewDragEnter;
            PreviewDragOver += ChatTextBox_PreviewDragEnter;
            PreviewKeyDown += HandleKeyDownEvent;
            SizeChanged += UserControl_SizeChanged;

            imgarrow = new Image();
            gridDelete = new Border();

            chkSelectAll = new CheckBox();
            chkSelectAll.Checked += SelectAll_Checked;
            chkSelectAll.Unchecked += SelectAll_Unchecked;

            btnDeleteSelction = new Button();
            btnDeleteSelction.MouseEnter += btnDeleteSelction_MouseEnter;
            btnDeleteSelction.MouseLeave += btnDeleteSelction_MouseLeave;
            btnDeleteSelction.Click += btnDeleteSelction_Click;

            btnCancelSelection = new Button();
            btnCancelSelection.Click += btnCancelSelection_Click;

            ProgressBarDelete = new CircularProgressBar();

            gridSearch = new Border();
            gridSearch.MouseLeftButtonDown += gridSearch_MouseLeftButtonDown;

            btnSearch = new Image();

            txtSearch = new TextBox();
            txtSearch.KeyUp += txtSearch_KeyDown;
            txtSearch.KeyDown += txtSearch_KeyDown;
            txtSearch.PreviewKeyUp += txtSearch_PreviewKeyUp;

            gridSearchButtons = new StackPanel();

            imgCancelSearch = new Grid();
            imgCancelSearch.MouseLeftButtonDown += imgCancelSearch_MouseLeftButtonDown;

            btnSearchOnWeb = new Button();
            btnSearchOnWeb.MouseEnter += btnSearchOnWeb_MouseEnter;
            btnSearchOnWeb.MouseLeave += btnSearchOnWeb_MouseLeave;
            btnSearchOnWeb.Click += btnSearchOnWeb_Click;

            gridNewHeader = new Border();

            colleagueListBox = new ListBox();
            colleagueListBox.PreviewKeyDown += colleagueListBox_PreviewKeyDown;
            colleagueListBox.PreviewGotKeyboardFocus += colleagueListBox_PreviewGotKeyboardFocus;
            colleagueListBox.MouseLeftButtonDown += colleagueListBox_MouseLeftButtonDown;

            ColleagueSearch = new AutoCompleteBox();
            ColleagueSearch.LostFocus += ColleagueSearch_LostFocus;
            ColleagueSearch.Loaded += ColleagueSearch_Loaded;
            ColleagueSearch.GotFocus += ColleagueSearch_GotFocus;
            ColleagueSearch.Populating += TeamSearch_Populating;
            ColleagueSearch.PreviewDragEnter += ColleagueSearch_PreviewDragEnter;
            ColleagueSearch.PreviewDragOver += ColleagueSearch_PreviewDragEnter;
            ColleagueSearch.KeyUp += ColleagueSearch_KeyUp;
            ColleagueSearch.TextChanged += ColleagueSearch_TextChanged;
            ColleagueSearch.DropDownClosing += ColleagueSearch_DropDownClosing;
            ColleagueSearch.KeyDown += ColleagueSearch_KeyDown;

            TeamChatTooltipPopup = new Popup();

            newHeadercloseGrid = new Grid();
            newHeadercloseGrid.MouseLeftButtonDown += newHeadercloseGrid_MouseLeftButtonDown;
            imgnewHeaderClose = new Image();

            addColleagueTickGrid = new Grid();
            addColleagueTickGrid.MouseLeftButtonDown += addColleagueTickGrid_MouseLeftButtonDown;
            imgaddColleagueTick = new Image();

            addColleaguecloseGrid = new Grid();
            addColleaguecloseGrid.MouseLeftButtonDown += addColleaguecloseGrid_MouseLeftButtonDown;
            imgaddColleagueClose = new Image();

            gridHeader = new Border();

            gridSearchButton = new Grid();
            gridSearchButton.MouseLeftButtonDown += gridSearchButton_MouseLeftButtonDown;

            gridMemberMenu = new Grid();
            btnTeamList = new UC_TeamMemberList();

            gridAddMemberToTeam = new Grid();
            gridAddMemberToTeam.MouseLeftButtonDown += gridAddMemberToTeam_MouseLeftButtonDown;
            imgAddMemberToTeamMenu = new Image();

            ProgressBarHuddle = new CircularProgressBar();

            gridUserEditInfo = new Grid();
            txtbxRename = new TextBox();

            renameConvGrid = new Grid();
            renameConvGrid.MouseLeftButtonDown += renameConvGrid_MouseLeftButtonDown;
            imgrenameConvTick = new Image();

            renameConvCloseGrid = new Grid();
            renameConvCloseGrid.MouseLeftButtonDown += renameConvCloseGrid_MouseLeftButtonDown;
            imgRenameConvClose = new Image();

            gridUserInfo = new Grid();
            imgStatus = new Image();
            txtChatUserName = new TextBlock();
            txtChatUserActiveAt = new TextBlock();

            gridMuteConvo = new Grid();
            imageMute = new Menu();
            unmuteConvo = new MenuItem();
            unmuteConvo.Click += unmuteConvo_Click;

            gridUpdate = new Grid();
            gridUpdate.MouseLeftButtonUp += gridUpdate_MouseLeftButtonUp;
            imgUpdate = new Image();

            gridMoreMenuchat = new Grid();
            moreMenuChat = new Menu();

            _mnuHuddle = new MenuItem();
            _mnuHuddle.Click += mnuHuddle_Click;
            _mnuHuddle.MouseEnter += _mnuHuddle_MouseEnter;
            _mnuHuddle.MouseLeave += _mnuHuddle_MouseLeave;

            _mnuinfo = new MenuItem();
            _mnuinfo.Click += _mnuinfo_Click;
            _mnuinfo.MouseEnter += _mnuinfo_MouseEnter;
            _mnuinfo.MouseLeave += _mnuinfo_MouseLeave;

            _mnuViewFiles = new MenuItem();
            _mnuViewFiles.Click += _mnuViewFiles_Click;
            _mnuViewFiles.MouseEnter += _mnuViewFiles_MouseEnter;
            _mnuViewFiles.MouseLeave += _mnuViewFiles_MouseLeave;

            mnuFirstSeparator = new Separator();

            _mnuRefreshChat = new MenuItem();
            _mnuRefreshChat.Click += _mnuRefreshChat_Click;
            _mnuRefreshChat.MouseEnter += _mnuRefreshChat_MouseEnter;
            _mnuRefreshChat.MouseLeave += _mnuRefreshChat_MouseLeave;

            _mnuCopyChat = new MenuItem();
            _mnuCopyChat.Click += _mnuCopyChat_Click;
            _mnuCopyChat.MouseEnter += _mnuCopyChat_MouseEnter;
            _mnuCopyChat.MouseLeave += _mnuCopyChat_MouseLeave;

            _mnuDeleteMessage = new MenuItem();
            _mnuDeleteMessage.Click += mnuDeleteMessage_Click;
            _mnuDeleteMessage.MouseEnter += _mnuDeleteMessage_MouseEnter;
            _mnuDeleteMessage.MouseLeave += _mnuDeleteMessage_MouseLeave;

            _mnuCreateGroupConversation = new MenuItem();
            _mnuCreateGroupConversation.Click += _mnuCreateGroupConversation_Click;
            _mnuCreateGroupConversation.MouseEnter += _mnuCreateGroupConversation_MouseEnter;
            _mnuCreateGroupConversation.MouseLeave += _mnuCreateGroupConversation_MouseLeave;

            _mnuHuddleImg = new Image();

            mnuFollow = new MenuItem();
            mnuFollow.Click += mnuFollow_Click;
            mnuFollow.MouseEnter += mnuFollow_MouseEnter;
            mnuFollow.MouseLeave += mnuFollow_MouseLeave;

            ProgressBarUpload = new CircularProgressBar();

            gridMoreMenu = new Grid();
            moreMenu = new Menu();

            mnuAddMembers = new MenuItem();
            mnuAddMembers.Click += mnuAddMembers_Click;
            mnuAddMembers.MouseEnter += mnuAddMembers_MouseEnter;
            mnuAddMembers.MouseLeave += mnuAddMembers_MouseLeave;
            mnuAddMembersImg = new Image();

            _mnuSeparator = new Separator();

            mnuSetGroupSetting = new MenuItem();
            mnuSetGroupSetting.Click += mnuSetGroupSettings_Click;
            mnuSetGroupSetting.MouseEnter += mnuSetGroupSettings_MouseEnter;
            mnuSetGroupSetting.MouseLeave += mnuSetGroupSettings_MouseLeave;
            mnuSetGroupSettingImg = new Image();

            mnuViewFiles = new MenuItem();
            mnuViewFiles.Click += mnuViewFiles_Click;
            mnuViewFiles.MouseEnter += mnuViewFiles_MouseEnter;
            mnuViewFiles.MouseLeave += mnuViewFiles_MouseLeave;

            mnuViewMembers = new MenuItem();
            mnuViewMembers.Click += mnuViewMembers_Click;
            mnuViewMembers.MouseEnter += mnuViewMembers_MouseEnter;
            mnuViewMembers.MouseLeave += mnuViewMembers_MouseLeave;
            mnuViewMembersImg = new Image();

            _mnuSecondSeparator = new Separator();

            mnuMuteConvo = new MenuItem();
            mnuMuteConvo.Click += mnuMuteConvo_Click;
            mnuMuteConvo.MouseEnter += mnuMuteConvo_MouseEnter;
            mnuMuteConvo.MouseLeave += mnuMuteConvo_MouseLeave;
            mnuMuteConvoImg = new Image();

            mnuSecondSeparator = new Separator();

            mnuRefreshChat = new MenuItem();
            mnuRefreshChat.Click += mnuRefreshChat_Click;
            mnuRefreshChat.MouseEnter += mnuRefreshChat_MouseEnter;
            mnuRefreshChat.MouseLeave += mnuRefreshChat_MouseLeave;

            mnuCopyChat = new MenuItem();
            mnuCopyChat.Click += mnuCopyChat_Click;
            mnuCopyChat.MouseEnter += mnuCopyChat_MouseEnter;
            mnuCopyChat.MouseLeave += mnuCopyChat_MouseLeave;

            mnuDeleteMessage = new MenuItem();
            mnuDeleteMessage.Click += mnuDeleteMessage_Click;
            mnuDeleteMessage.MouseEnter += mnuDeleteMessage_MouseEnter;
            mnuDeleteMessage.MouseLeave += mnuDeleteMessage_MouseLeave;

            mnuThirdSeparator = new Separator();

            mnuHuddle = new MenuItem();
            mnuHuddle.Click += mnuHuddle_Click;
            mnuHuddle.MouseEnter += mnuHuddle_MouseEnter;
            mnuHuddle.MouseLeave += mnuHuddle_MouseLeave;
            mnuHuddleImg = new Image();

            mnuConfigureIntegrations = new MenuItem();
            mnuConfigureIntegrations.Click += mnuConfigureIntegrations_Click;
            mnuConfigureIntegrations.MouseEnter += mnuConfigureIntegrations_MouseEnter;
            mnuConfigureIntegrations.MouseLeave += mnuConfigureIntegrations_MouseLeave;

            mnuFourthSeparator = new Separator();

            mnuLeaveChat = new MenuItem();
            mnuLeaveChat.Click += mnuLeaveChat_Click;
            mnuLeaveChat.MouseEnter += mnuLeaveChat_MouseEnter;
            mnuLeaveChat.MouseLeave += mnuLeaveChat_MouseLeave;

            mnuDeleteConv = new MenuItem();
            mnuDeleteConv.Click += mnuDeleteConv_Click;
            mnuDeleteConv.MouseEnter += mnuDeleteConv_MouseEnter;
            mnuDeleteConv.MouseLeave += mnuDeleteConv_MouseLeave;

            closeGrid = new Grid();
            closeGrid.MouseLeftButtonDown += imgClose_MouseLeftButtonDown;
            imgClose = new Image();

            gridAutoDeleteMessage = new Grid();
            txtAutoDelete = new TextBlock();
            Grid autoDeleteCloseGrid = new Grid();
            autoDeleteCloseGrid.MouseLeftButtonDown += imgCloseAutodestructGrid_MouseLeftButtonDown;
            imgCloseAutodestructGrid = new Image();

            ChatListBox = new ListBox();
            ChatListBox.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(listBox_ScrollChanged));
            ChatListBox.SelectionChanged += ChatListBox_SelectionChanged;

            TypingGrid = new Grid();
            TypingGrid.IsVisibleChanged += TypingGrid_IsVisibleChanged;
            TypingListBox = new StackPanel();

            ProgressBarGrid = new Grid();
            ProgressBarGrid.IsVisibleChanged += totalFilesProgressBar_IsVisibleChanged;
            brdProgressBar = new Border();
            totalFilesProgressBar = new ProgressBar();
            UploadFileCountBlock = new TextBlock();
            UploadTimeBlock = new TextBlock();
            Image progressCloseImage = new Image();
            progressCloseImage.MouseDown += Image_MouseDown;

            gridUnreadMessage = new Border();
            gridUnreadMessage.MouseLeftButtonUp += gridUnreadMessage_MouseLeftButtonUp;
            NewMessageCount = new TextBlock();

            gridChatMessage = new Grid();
            MessagePanel = new Border();
            txtChatMessage = new TextBlock();

            gridPleaseWait = new Grid();
            txtPleaseWaitMessage = new TextBlock();

            gridStatusMessage = new Border();
            imgstausgridMessage = new Image();
            txtStatusMessage = new TextBlock();
            Grid statusCloseGrid = new Grid();
            statusCloseGrid.MouseLeftButtonDown += imgstausgridclose_MouseLeftButtonDown;
            imgstausgridclose = new Image();

            Singleuplodscroll = new ScrollViewer();
            stkAttach = new WrapPanel();

            gridSend = new Border();
            gridSendBox = new Grid();
            gridChatOptions = new Grid();

            gridChatAcknowledgement = new Grid();
            gridChatAcknowledgement.MouseDown += imgAcknowledgement_MouseDown;

            gridAttachment = new Grid();
            gridAttachment.MouseDown += imgAttachment_MouseDown;
            imgAttachment = new Image();

            ImgAcknowledgementRequired = new Image();
            ImgAcknowledgementRequired.MouseLeftButtonUp += mnuEditAck_Click;

            gridChatAttachment = new Grid();
            gridChatAttachment.MouseDown += imgAttachment_MouseDown;

            btnInsertEmojis = new Grid();
            btnInsertEmojis.MouseLeftButtonUp += MenuItem_OnChatTextBox_Click;

            searchPanel = new StackPanel();
            lblEnterText = new Label();

            ChatTextBox = new TextBox();
            ChatTextBox.PreviewKeyDown += ChatTextBox_PreviewKeyDown;
            ChatTextBox.TextChanged += ChatTextBox_TextChanged;
            ChatTextBox.PreviewDrop += ChatTextBox_PreviewDrop;
            ChatTextBox.GotFocus += ChatTextBox_GotFocus;
            ChatTextBox.LostFocus += ChatTextBox_LostFocus;

            btnSendMessage = new Button();
            btnSendMessage.MouseEnter += btnSendMessage_MouseEnter;
            btnSendMessage.MouseLeave += btnSendMessage_MouseLeave;
            btnSendMessage.Click += btnSendMessage_Click;

            gridNoSend = new Grid();
            txtHelpSendBox = new Run();
            Hyperlink helpLink = new Hyperlink();
            helpLink.RequestNavigate += Hyperlink_RequestNavigate;
            Grid noSendCloseGrid = new Grid();
            noSendCloseGrid.MouseLeftButtonDown += imgCloseNoIM_MouseLeftButtonDown;

            gridGroupCreate = new Grid();
            Grid groupCreateCloseGrid = new Grid();
            groupCreateCloseGrid.MouseLeftButtonDown += imgCloseNoIM_MouseLeftButtonDown;

            // Placement, in the plainest layout: header rows on top, the message list in the
            // middle, typing, progress, notices and the send box below. Images get a drawn glyph
            // so the grids around them can be clicked.
            Func<string, ImageSource> glyph = path => new DrawingImage(new GeometryDrawing(null, new Pen(Brushes.Gray, 1.5), Geometry.Parse(path)));
            const string close = "M0,0 L10,10 M10,0 L0,10", tick = "M0,5 L4,9 L10,1", search = "M7,7 L11,11 M0,4 A4,4 0 1 1 8,4 A4,4 0 1 1 0,4";
            Func<Grid, string, Image, Grid> hit = (grid, path, image) =>
            {
                image = image ?? new Image();
                image.Width = image.Height = 12;
                image.Margin = new Thickness(4);
                image.Source = glyph(path);
                grid.Background = Brushes.Transparent;
                grid.Children.Add(image);
                return grid;
            };
            Func<Orientation, UIElement[], StackPanel> stack = (orientation, children) =>
            {
                StackPanel panel = new StackPanel { Orientation = orientation };
                foreach (UIElement child in children) panel.Children.Add(child);
                return panel;
            };
            Func<UIElement, UIElement, DockPanel> dockRight = (right, fill) =>
            {
                DockPanel dock = new DockPanel();
                DockPanel.SetDock(right, Dock.Right);
                dock.Children.Add(right);
                dock.Children.Add(fill);
                return dock;
            };
            Func<string, Control[], MenuItem> menuRoot = (header, items) =>
            {
                MenuItem root = new MenuItem { Header = header };
                foreach (Control item in items) root.Items.Add(item);
                return root;
            };

            imgarrow.Source = glyph("M0,6 L6,0 L12,6");
            imgarrow.Width = 12;
            imgarrow.HorizontalAlignment = HorizontalAlignment.Left;

            chkSelectAll.Content = "Select All";
            btnDeleteSelction.Content = "Delete Selected";
            btnDeleteSelction.IsEnabled = false;
            btnCancelSelection.Content = "Cancel";
            ProgressBarDelete.Visibility = Visibility.Collapsed;
            gridDelete.Child = stack(Orientation.Horizontal, new UIElement[] { chkSelectAll, btnDeleteSelction, btnCancelSelection, ProgressBarDelete });
            gridDelete.Visibility = Visibility.Collapsed;

            btnSearch.Source = glyph(search);
            btnSearch.Width = 12;
            DockPanel.SetDock(btnSearch, Dock.Left);
            gridSearchButtons.Orientation = Orientation.Horizontal;
            gridSearchButtons.Children.Add(hit(imgCancelSearch, close, null));
            btnSearchOnWeb.Content = "Search on web";
            gridSearchButtons.Children.Add(btnSearchOnWeb);
            DockPanel searchRow = dockRight(gridSearchButtons, txtSearch);
            searchRow.Children.Insert(0, btnSearch);
            gridSearch.Child = searchRow;
            gridSearch.Visibility = Visibility.Collapsed;

            colleagueListBox.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            ScrollViewer.SetHorizontalScrollBarVisibility(colleagueListBox, ScrollBarVisibility.Disabled);
            colleagueListBox.MaxHeight = 110;
            ColleagueSearch.MinWidth = 250;
            colleagueListBox.Items.Add(ColleagueSearch);
            TeamChatTooltipPopup.Child = new Border { Background = Brushes.LightYellow, Padding = new Thickness(6), Child = new TextBlock { Text = "Add one more co-worker to start a group conversation" } };
            newHeadercloseGrid.Visibility = addColleagueTickGrid.Visibility = addColleaguecloseGrid.Visibility = Visibility.Collapsed;
            gridNewHeader.Child = dockRight(stack(Orientation.Horizontal, new UIElement[] { hit(newHeadercloseGrid, close, imgnewHeaderClose), hit(addColleagueTickGrid, tick, imgaddColleagueTick), hit(addColleaguecloseGrid, close, imgaddColleagueClose) }), colleagueListBox);
            gridNewHeader.Visibility = Visibility.Collapsed;

            imgStatus.Width = 16;
            imgStatus.HorizontalAlignment = HorizontalAlignment.Left;
            imgStatus.VerticalAlignment = VerticalAlignment.Center;
            StackPanel userTexts = stack(Orientation.Vertical, new UIElement[] { txtChatUserName, txtChatUserActiveAt });
            userTexts.Margin = new Thickness(20, 0, 0, 0);
            gridUserInfo.Children.Add(imgStatus);
            gridUserInfo.Children.Add(userTexts);
            gridUserEditInfo.Children.Add(dockRight(stack(Orientation.Horizontal, new UIElement[] { hit(renameConvGrid, tick, imgrenameConvTick), hit(renameConvCloseGrid, close, imgRenameConvClose) }), txtbxRename));
            gridUserEditInfo.Visibility = Visibility.Collapsed;
            Grid userArea = new Grid();
            userArea.Children.Add(gridUserInfo);
            userArea.Children.Add(gridUserEditInfo);

            unmuteConvo.Header = "UNMUTE";
            imageMute.Items.Add(menuRoot("MUTED", new[] { unmuteConvo }));
            gridMuteConvo.Children.Add(imageMute);
            gridMuteConvo.Visibility = Visibility.Collapsed;
            gridMemberMenu.Children.Add(btnTeamList);
            _mnuHuddle.Header = mnuHuddle.Header = "HUDDLE";
            _mnuinfo.Header = "INFO";
            _mnuViewFiles.Header = "FILES";
            _mnuRefreshChat.Header = mnuRefreshChat.Header = "REFRESH";
            _mnuCopyChat.Header = mnuCopyChat.Header = "COPY CHAT";
            _mnuDeleteMessage.Header = mnuDeleteMessage.Header = "DELETE MESSAGES";
            _mnuCreateGroupConversation.Header = "CREATE GROUP";
            mnuAddMembers.Header = "ADD MEMBERS";
            mnuMuteConvo.Header = "MUTE GROUP";
            mnuConfigureIntegrations.Header = "INTEGRATIONS";
            _mnuHuddle.Icon = _mnuHuddleImg;
            mnuAddMembers.Icon = mnuAddMembersImg;
            mnuSetGroupSetting.Icon = mnuSetGroupSettingImg;
            mnuViewMembers.Icon = mnuViewMembersImg;
            mnuMuteConvo.Icon = mnuMuteConvoImg;
            mnuHuddle.Icon = mnuHuddleImg;
            moreMenuChat.Items.Add(menuRoot("MORE", new Control[] { _mnuHuddle, _mnuinfo, _mnuViewFiles, mnuFirstSeparator, _mnuRefreshChat, _mnuCopyChat, _mnuDeleteMessage, _mnuCreateGroupConversation, mnuFollow }));
            gridMoreMenuchat.Children.Add(moreMenuChat);
            moreMenu.Items.Add(menuRoot("MORE", new Control[] { mnuAddMembers, _mnuSeparator, mnuSetGroupSetting, mnuViewFiles, mnuViewMembers, _mnuSecondSeparator, mnuMuteConvo, mnuSecondSeparator, mnuRefreshChat, mnuCopyChat, mnuDeleteMessage, mnuThirdSeparator, mnuHuddle, mnuConfigureIntegrations, mnuFourthSeparator, mnuLeaveChat, mnuDeleteConv }));
            gridMoreMenu.Children.Add(moreMenu);
            ProgressBarHuddle.Visibility = ProgressBarUpload.Visibility = Visibility.Collapsed;
            StackPanel headerButtons = stack(Orientation.Horizontal, new UIElement[] { gridMuteConvo, hit(gridUpdate, "M9,5 A4,4 0 1 1 5,1 L8,1", imgUpdate), hit(gridSearchButton, search, null), gridMemberMenu, hit(gridAddMemberToTeam, "M5,0 L5,10 M0,5 L10,5", imgAddMemberToTeamMenu), ProgressBarHuddle, ProgressBarUpload, gridMoreMenuchat, gridMoreMenu, hit(closeGrid, close, imgClose) });
            gridHeader.Child = dockRight(headerButtons, userArea);

            gridAutoDeleteMessage.Children.Add(txtAutoDelete);
            hit(autoDeleteCloseGrid, close, imgCloseAutodestructGrid).HorizontalAlignment = HorizontalAlignment.Right;
            gridAutoDeleteMessage.Children.Add(autoDeleteCloseGrid);
            gridAutoDeleteMessage.Visibility = Visibility.Collapsed;

            FrameworkElementFactory chatScroll = new FrameworkElementFactory(typeof(ScrollViewer), "ChatScrollViewer");
            chatScroll.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            chatScroll.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            ChatListBox.Template = new ControlTemplate(typeof(ListBox)) { VisualTree = chatScroll };
            ChatListBox.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            txtPleaseWaitMessage.HorizontalAlignment = HorizontalAlignment.Center;
            txtPleaseWaitMessage.VerticalAlignment = VerticalAlignment.Center;
            gridPleaseWait.Children.Add(txtPleaseWaitMessage);
            gridPleaseWait.Visibility = Visibility.Collapsed;
            Grid messageArea = new Grid();
            messageArea.Children.Add(ChatListBox);
            messageArea.Children.Add(gridPleaseWait);

            TypingGrid.Children.Add(TypingListBox);
            TypingGrid.Visibility = Visibility.Hidden;
            progressCloseImage.Width = progressCloseImage.Height = 12;
            progressCloseImage.Source = glyph(close);
            totalFilesProgressBar.Height = 6;
            brdProgressBar.Child = dockRight(progressCloseImage, stack(Orientation.Vertical, new UIElement[] { totalFilesProgressBar, stack(Orientation.Horizontal, new UIElement[] { UploadFileCountBlock, UploadTimeBlock }) }));
            ProgressBarGrid.Children.Add(brdProgressBar);
            ProgressBarGrid.Visibility = Visibility.Hidden;
            gridUnreadMessage.Child = NewMessageCount;
            gridUnreadMessage.Visibility = Visibility.Collapsed;
            MessagePanel.Child = txtChatMessage;
            gridChatMessage.Children.Add(MessagePanel);
            gridChatMessage.Visibility = Visibility.Collapsed;
            DockPanel statusRow = dockRight(hit(statusCloseGrid, close, imgstausgridclose), txtStatusMessage);
            statusRow.Children.Insert(0, imgstausgridMessage);
            DockPanel.SetDock(imgstausgridMessage, Dock.Left);
            gridStatusMessage.Child = statusRow;
            gridStatusMessage.Visibility = Visibility.Collapsed;
            Singleuplodscroll.MaxHeight = 120;
            Singleuplodscroll.Content = stkAttach;
            stkAttach.Visibility = Visibility.Collapsed;

            gridChatAcknowledgement.Visibility = Visibility.Collapsed;
            hit(gridChatAcknowledgement, "M5,0 L5,6 M5,8 L5,10", null);
            gridAttachment.Visibility = Visibility.Collapsed;
            hit(gridChatAttachment, "M3,9 L3,3 A2,2 0 0 1 7,3 L7,8", imgAttachment);
            ImgAcknowledgementRequired.Width = ImgAcknowledgementRequired.Height = 12;
            ImgAcknowledgementRequired.Source = glyph(tick);
            ImgAcknowledgementRequired.Visibility = Visibility.Collapsed;
            hit(btnInsertEmojis, "M0,5 A5,5 0 1 1 10,5 A5,5 0 1 1 0,5 M3,6 A2,2 0 0 0 7,6", null);
            gridChatOptions.Children.Add(stack(Orientation.Horizontal, new UIElement[] { gridChatAcknowledgement, gridAttachment, ImgAcknowledgementRequired, gridChatAttachment, btnInsertEmojis }));
            DockPanel.SetDock(gridChatOptions, Dock.Left);
            ChatTextBox.AcceptsReturn = true;
            ChatTextBox.TextWrapping = TextWrapping.Wrap;
            ChatTextBox.MaxHeight = 100;
            lblEnterText.Content = "Type message here...";
            lblEnterText.Foreground = Brushes.Gray;
            searchPanel.IsHitTestVisible = false;
            searchPanel.Children.Add(lblEnterText);
            Grid textArea = new Grid();
            textArea.Children.Add(ChatTextBox);
            textArea.Children.Add(searchPanel);
            btnSendMessage.Content = "SEND";
            DockPanel sendRow = dockRight(btnSendMessage, textArea);
            sendRow.Children.Insert(0, gridChatOptions);
            gridSendBox.Children.Add(sendRow);
            helpLink.Inlines.Add("Learn more");
            TextBlock noSendText = new TextBlock { TextWrapping = TextWrapping.Wrap };
            noSendText.Inlines.Add(txtHelpSendBox);
            noSendText.Inlines.Add(" ");
            noSendText.Inlines.Add(helpLink);
            gridNoSend.Children.Add(dockRight(hit(noSendCloseGrid, close, null), noSendText));
            gridNoSend.Visibility = Visibility.Collapsed;
            gridGroupCreate.Children.Add(dockRight(hit(groupCreateCloseGrid, close, null), new TextBlock { Text = "Only admins can start a conversation with more members.", TextWrapping = TextWrapping.Wrap }));
            gridGroupCreate.Visibility = Visibility.Collapsed;
            Grid sendArea = new Grid();
            sendArea.Children.Add(gridSendBox);
            sendArea.Children.Add(gridNoSend);
            sendArea.Children.Add(gridGroupCreate);
            gridSend.Child = sendArea;

            DockPanel root = new DockPanel();
            StackPanel top = stack(Orientation.Vertical, new UIElement[] { imgarrow, gridDelete, gridSearch, gridNewHeader, gridHeader, gridAutoDeleteMessage });
            StackPanel bottom = stack(Orientation.Vertical, new UIElement[] { TypingGrid, ProgressBarGrid, gridUnreadMessage, gridChatMessage, gridStatusMessage, Singleuplodscroll, gridSend });
            DockPanel.SetDock(top, Dock.Top);
            DockPanel.SetDock(bottom, Dock.Bottom);
            root.Children.Add(top);
            root.Children.Add(bottom);
            root.Children.Add(messageArea);
            Content = root;
        }

        /// <summary>
        /// Property bag for one team or follower entry; visibility and color values are kept as
        /// strings.
        /// </summary>
        public class TeamOrFollowersList : IDisposable
        {
            public string borderPlaceHolderColor { get; set; }
            public string Conversation_ID { get; set; }
            public string gridProfileImageVisibility { get; set; }
            public string gridProfilePlaceHolderVisibility { get; set; }
            public string hasDefaultPhoto { get; set; }
            public string ID { get; set; }
            public BitmapImage Imagebitmap { get; set; }
            public string ImageFilePath { get; set; }
            public Boolean ISguestUserPresent { get; set; }
            public MenuItem MenuItem { get; set; }
            public string Name { get; set; }
            public string NameandEmail { get; set; }
            public string profileName { get; set; }
            public string TeamType { get; set; }

            /// <summary>
            /// Only drops the image and menu references; nothing else is released.
            /// </summary>
            public void Dispose()
            {
                Imagebitmap = null;
                MenuItem = null;
            }

            /// <summary>
            /// Runs the same clearing at collection. Dispose doesn't suppress finalization, so this
            /// also runs after an explicit Dispose and just sets null references to null again.
            /// </summary>
            ~TeamOrFollowersList()
            {
                Dispose();
            }
        }
    }
}
