/*
 * Builds and drives the chat view for one conversation. The constructor reads display settings
 * from DocUserConfig, registers the conversation id in ChatManager.conversationList, and lays out
 * the header and previous-messages control according to the conversation type and the "#NEW#"
 * markers. It then starts worker threads that fetch messages and, for ad hoc group chats, the
 * add-member setting. The conversation field, uniqueChatId and lthrFetchThread are shared between
 * the UI thread and these workers. InitializeComponent must run before any named element is
 * touched, and conversation must be assigned before CheckConvoType, AddIntoChatManager and
 * StartThread read it.
 */
namespace DorteVan
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Dynamic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization.Json;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Timers;
    using System.Web;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using DorteVan.Data;
    using System.Runtime.Remoting.Messaging;
    using System.Data;
    using DorteVan.WPFWindow;
    using SeldaTra;
    using DorteVan.WPFWindow.ChatScreen_SubHelper;
    using System.Windows.Controls.Primitives;

    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {

        #region Properties & Variable Declaration for Fetch Messages
        private bool firstTimeFetch = true;
        private string time = string.Empty;
        #endregion

        #region Properties & Variable Declaration

        public DorteVan.WPFWindow.ChatScreen_SubHelper.ChatScreen_Search chatScreen_Search;
        public ChatScreen_AckMessage chatScreen_AckMessage;
        public ChatScreen_ChatEngine chatScreen_ChatEngine;
        public HandleOutlookChatInvitation OutlookChatInvitation;
        public HandleConversationcs handleConversationcs;
        public HyperRealTime hyperRealTime;
        public SetPresenceData setPresenceData;
        public DorteVan.WPFWindow.ChatScreen_SubHelper.ChatScreen_FetchChatMessages chatScreen_FetchChatMessages;
        public ChatScreenProcessData chatScreenProcessData;
        public UploadChatFile_Media uploadChatFile_Media;
        public DownloadChat_Files_Media downloadChat_Files_Media;
        public Sub_ChatScreen sub_ChatScreen;
        public UpdateChatMessage updateChatMessage;
        public UpdateChatMessages updateChatMessages;
        public ReceiveChatMessageControl receiveChatMessageControl;
        public SendChatMessageControl sendChatMessageControl;
        public MenuActions menuActions;
        public SetVideoThumbnailForControl setVideoThumbnailControl;


        /// <summary>
        /// A null IsSpellCheckEnabled in the user document counts as enabled, so spell check is on
        /// until a stored value of false turns it off. Otherwise the nullable value is unboxed by
        /// the cast.
        /// </summary>
        public bool IsSpellCheckEnabled
        {
            get
            {
                if (DocUserConfig.document.IsSpellCheckEnabled == null)
                    return true;
                else
                    return (bool)DocUserConfig.document.IsSpellCheckEnabled;
            }
        }

        /// <summary>
        /// These field initializers read DocUserConfig.document once, when the control is
        /// constructed. Later changes to the document reach the screen only if a setter is called.
        /// Each setter raises PropertyChanged with its own name, and because DataContext is this
        /// control, any binding to that name refreshes.
        /// </summary>
        private int _configuredFontSize = DocUserConfig.document.ConfiguredFontSize;
        public int ConfiguredFontSize
        {
            get { return _configuredFontSize; }
            set
            {
                _configuredFontSize = value;
                OnPropertyChanged("ConfiguredFontSize");
            }
        }

        private string _configuredChatSendBubbleColor = DocUserConfig.document.ConfiguredChatSendBubbleColor;
        public string ConfiguredChatSendBubbleColor
        {
            get { return _configuredChatSendBubbleColor; }
            set
            {
                _configuredChatSendBubbleColor = value;
                OnPropertyChanged("ConfiguredChatSendBubbleColor");
            }
        }

        private string _configuredChatSendBubbleForegroundColor = DocUserConfig.document.ConfiguredChatSendBubbleForegroundColor;
        public string ConfiguredChatSendBubbleForegroundColor
        {
            get { return _configuredChatSendBubbleForegroundColor; }
            set
            {
                _configuredChatSendBubbleForegroundColor = value;
                OnPropertyChanged("ConfiguredChatSendBubbleForegroundColor");
            }
        }

        private string _configuredChatReceiveBubbleColor = DocUserConfig.document.ConfiguredChatReceiveBubbleColor;
        public string ConfiguredChatReceiveBubbleColor
        {
            get { return _configuredChatReceiveBubbleColor; }
            set
            {
                _configuredChatReceiveBubbleColor = value;
                OnPropertyChanged("ConfiguredChatReceiveBubbleColor");
            }
        }

        private string _configuredChatReceiveBubbleForegroundColor = DocUserConfig.document.ConfiguredChatReceiveForegroundBubbleColor;
        public string ConfiguredChatReceiveBubbleForegroundColor
        {
            get { return _configuredChatReceiveBubbleForegroundColor; }
            set
            {
                _configuredChatReceiveBubbleForegroundColor = value;
                OnPropertyChanged("ConfiguredChatReceiveBubbleForegroundColor");
            }
        }


        /// <summary>
        /// Data item to store a chat message
        /// </summary>
        public MessageData currentMessage { get; set; }

        public BitmapImage ChatImageSource = new BitmapImage();

        public bool sendFailMessage;

        /// <summary>
        /// List of absolute path to uploading file names
        /// </summary>
        public List<string> listFileToUpload = new List<string>();

        /// <summary>
        /// Variable holding file ids that need to be removed from current process
        /// </summary>
        public string removeIDs = string.Empty;

        public bool IsDirty { get; set; }

        /// <summary>
        /// The bundle is fetched once per screen through ResourceBundle.GetInstance and kept in
        /// this field.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        public string txtuserorgroupname = string.Empty;

        public string uniqueChatId = string.Empty;


        /// <summary>
        /// Nothing is cached here: every read of MySocketEngine calls SocketEngine.GetInstance
        /// again. Because the property is static, it is reached without a screen instance.
        /// </summary>
        public static SocketEngine MySocketEngine
        {
            get
            {
                return SocketEngine.GetInstance();
            }
        }

        public List<TeamOrFollowersList> teamMembers = new List<TeamOrFollowersList>();
        public string addedOrRemoveIDs = string.Empty;

        /// <summary>
        /// Being readonly fixes only the dictionary reference. Entries can still be added and
        /// removed, and keys must be unique, so adding an existing key throws.
        /// </summary>
        public readonly Dictionary<string, string> sentAttachmentMessages = new Dictionary<string, string>();

        /// <summary>
        /// Dictionary to keep track of sent messages.
        /// </summary>
        public readonly Dictionary<string, UC_ChatSendMessageControl> sentMessages =
            new Dictionary<string, UC_ChatSendMessageControl>();

        /// <summary>
        /// Dictionary to keep track of received messages.
        /// </summary>
        public readonly Dictionary<string, UC_ChatReceiveMessageControl> ReceiveMessages =
            new Dictionary<string, UC_ChatReceiveMessageControl>();


        public List<ImageThumbnail> backdownloadthred = new List<ImageThumbnail>();
        public List<Thread> downloadthread = new List<Thread>();

        /// <summary>
        /// A first-in, first-out queue, so uploads are dequeued in the order they were enqueued.
        /// </summary>
        public Queue<FileUploadInfo> uploadQueue = new Queue<FileUploadInfo>();

        private BrushConverter bc = new BrushConverter();
        public string groupType = string.Empty;
        public string subgroupType = string.Empty;

        #region Message list to be appended
        /// <summary>
        /// Message List to duplicate messages on receiving
        /// </summary>
        public List<MessageData> yetToBeSentMessages = new List<MessageData>();
        #endregion


        #region Timer to hide the Chat Message Grid
        public DispatcherTimer ChatMessageGridHideTimer;
        #endregion

        #region Timer to hide the Chat Send Acknowledgement Grid
        public DispatcherTimer ChatStatusMessageGridHideTimer;
        #endregion

        /// <summary>
        /// Assigned in the constructor. For groupchat and huddle conversations its userID is
        /// cleared there, so code that runs afterwards sees an empty userID for those types.
        /// </summary>
        public ConversationData conversation;

        public bool Isdirtyflagforwidth = false;
        public MainFrame MainFrameControl;
        #region Get current revision set string
        public string currentChangeSetString = string.Empty;
        #endregion
        public int messageRecieveRefreshCounter;
        public int messageSendRefreshCounter;
        public DispatcherTimer showPleaseWaitAnimationTimer;

        #region Previous Message Support

        /// <summary>
        /// Container for Messages loading More
        /// </summary>
        public UC_ChatPreviousMessageControl ucChatPreviousMessageControl;
        #endregion

        #region Peak Unread Message
        public int Unreadchatcount = 0;
        #endregion

        public int deleteMessgaeCount = 0;

        public bool EnabledeleteMessage = false;

        public bool DeleteSelectAll = true;

        public bool tempFlagIsNewChat = false;

        public BackgroundWorker uploadworker;

        public int ShowCreateGroupImageTime = 100;

        #region Property and Variable Declaration for File Uploading
        /// <summary>
        /// StartThread can assign this field up to three times in a row. Only the most recently
        /// started thread stays referenced, and the earlier ones keep running unreferenced.
        /// </summary>
        public Thread lthrFetchThread;
        public bool isUploadCancel;
        public bool IsuploadisinProcess = false;
        public FileUploadInfo currentqinfo;
        public string IMPermission = string.Empty;
        public string CanViewMember = string.Empty;
        public string AddMemeberToGroup = "N";
        public DateTime fileDownloadStartTime;
        #endregion

        #region Variable/ property declaration for Hyper realtime Starts here
        private bool isViewHistoryClick = false;
        private int prevPercentage = 0;
        public Thread lthrThread;
        public bool IsTeamAdmin = false;
        public int revisionCount = 0;
        /// <summary>
        /// Created in the constructor only after StartThread has already started its worker
        /// threads.
        /// </summary>
        public Queue<List<object>> hyperRealtimeQueue;
        private bool TeamChatTooltipPopupIsOpen = false;
        public int currentRevision = 0;
        /// <summary>
        /// Readonly, so it can only be assigned in the constructor. There it becomes a one-shot 60
        /// second timer.
        /// </summary>
        public readonly System.Timers.Timer inactiveDisplayTypingTimer;
        public BackgroundWorker BWHyperRealtime;
        public MessageNotificationEventArgs updateInformation = null;
        #endregion

        public event AutoDestructiveStripStrip _AutoDestructiveStripStrip;

        public FenroDorJsonConnector lobjConnector;

        public Thread lthrThread_search;
        public DataRow[] ldrDataRow_Masterlist;
        public bool IsChatCalliuguelistPresent;

        public bool searchExecuted = false;
        public bool scrollToBottom = false;
        private bool isWorkingClipboard = false;
        public bool leaveConfirmation = false;

        #region Properties & Variable Declaration for Unread message and autoscroll
        public int UnreadMessageCount = 0;
        private bool checkUnfollow;
        #endregion

        public CreateGroup createGroupWindow = null;

        /// <summary>
        /// Assigned in the constructor as a one-shot 5000 ms timer. Being readonly, the instance is
        /// never replaced, only restarted.
        /// </summary>
        private readonly System.Timers.Timer inactiveTypingTimer;
        private bool isKeyEnterUsed = false;
        private bool IsPasteDone = false;
        private bool isTyping = false;

        private string chatTextbox_Text = string.Empty;
        string strCurrentTextBoxString = string.Empty;
        string strTextChanged = string.Empty;
        private string _isAcknowledgementRequired;

        BackgroundWorker mobjBackgroundWorker = null;
        #endregion


        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="conversation"></param>
        public ChatScreen(ConversationData conversation, MainFrame mainFrameControl, MessageNotificationEventArgs updateInformation = null)
        {
            // The whole construction sequence sits in one try block. An exception at any step
            // skips every later step and is only logged, and the DataContext assignment after the
            // block still runs.
            try
            {
                // Creates the XAML-named elements (ChatListBox, gridHeader, btnSendMessage and the
                // others) that CheckConvoType, StartThread and the menu steps below use.
                InitializeComponent();

                InitSubClasses();

                this.updateInformation = updateInformation;

                refreshResourceBundleUI();

                // Both refresh counters start at zero for each new screen.
                messageSendRefreshCounter = 0;
                messageRecieveRefreshCounter = 0;

                // Runs before StartThread, which subscribes again for any conversation whose id
                // and userID are not "#NEW#".
                UnSubscribeForChatEvents();

                InitTimer();

                // Must be set before CheckConvoType, AddIntoChatManager and StartThread, which all
                // read the conversation field.
                this.conversation = conversation;

                MainFrameControl = mainFrameControl;

                InitStrings();

                Settings();

                CheckConvoType();

                // CheckConvoType has already run on the line above, so its "#NEW#" checks saw the
                // original userID. StartThread, which runs later, sees the cleared value for these
                // two types.
                if (conversation.type == "groupchat" || conversation.type == "huddle")
                {
                    conversation.userID = string.Empty;
                }

                AddIntoChatManager();

                #region Getting the last message from local first
                // if we have any local message for this conversation/group then we will first show it instead of waiting for the server.
                if (conversation.messageList != null && conversation.messageList.Count == 1)
                {
                    // This applies only when the list holds exactly one message. With zero or two
                    // or more messages nothing is shown at this point, and a null messageList
                    // skips the block because of the null check.
                    currentMessage = conversation.messageList[0];
                    UpdateChatMessage(conversation.messageList[0]);
                }
                #endregion

                // Starts the worker threads and subscribes to chat events. The work here runs on
                // the UI thread, while the fetches run on new threads.
                StartThread(mainFrameControl);

                CheckMenu(conversation, mainFrameControl);

                hyperRealtimeQueue = new Queue<List<object>>();
                BWHyperRealtime = new BackgroundWorker();
                // The worker gets its DoWork handler here but is not started in the constructor.
                BWHyperRealtime.DoWork += bwHyperRealtime_DoWork;

                // A site whose userType is exactly "G" (the comparison is case-sensitive) gets the
                // reduced menu from DisableMenu.
                if (mainFrameControl.CurrentSite.userType == "G")
                {
                    DisableMenu();
                }

                // AutoReset false makes the timer fire once per Start. A System.Timers.Timer with
                // no SynchronizingObject raises Elapsed on a thread-pool thread, not on the UI
                // thread.
                inactiveTypingTimer = new System.Timers.Timer(5000) { AutoReset = false };
                inactiveTypingTimer.Elapsed += InActive_Timer_Elapsed;
                // 60000 ms is one minute. This timer is also one-shot, so it fires again only
                // after another Start.
                inactiveDisplayTypingTimer = new System.Timers.Timer(60000) { AutoReset = false };
                inactiveDisplayTypingTimer.Elapsed += inactiveDisplayTypingTimer_Elapsed;
            }
            catch (Exception ex) { Helper.WriteToLogFile("ChatScreen constructor" + ex.Message, LoggingLevel.Severe, null, true); }

            // Sits outside the try block, so bindings to this control's properties work even when
            // an earlier step failed and was logged.
            this.DataContext = this;
        }
        #endregion

        #region Window_Loaded
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs on every Loaded event, and WPF can raise Loaded again whenever the control
                // is re-attached to the visual tree.
                CheckAutoDestructMessageSettings();
                // Each link in the chain is checked, so a missing inbox control or helper skips
                // the wiring instead of throwing.
                if (MainFrameControl != null && MainFrameControl.InboxControl != null && MainFrameControl.InboxControl.inboxHelper != null)
                {
                    // Removing the handler before adding it leaves exactly one subscription per
                    // event, even when Loaded fires several times for the same screen.
                    MainFrameControl.InboxControl.inboxHelper._AutoDestructiveStripStripChange -= InboxHelper__AutoDestructiveStripStripChange;
                    MainFrameControl.InboxControl.inboxHelper._AutoDestructiveStripStripChange += InboxHelper__AutoDestructiveStripStripChange;
                    MainFrameControl.InboxControl.inboxHelper._ChatMessageSettingChange -= InboxHelper__ChatMessageSettingChange;
                    MainFrameControl.InboxControl.inboxHelper._ChatMessageSettingChange += InboxHelper__ChatMessageSettingChange;
                }
                // Forces a full garbage collection on every load.
                GC.Collect();
            }
            catch (Exception ex) { Helper.WriteToLogFile("ChatScreen Window_Loaded" + ex.Message, LoggingLevel.Severe, null, true); }
        }
        #endregion

        #region for FenroDorSettings
        /// <summary>
        /// Only a one-to-one chat whose user_type is "G" in any letter case hides the follow menu.
        /// For example, "g" becomes "G" after ToUpper and matches. A null user_type throws inside
        /// ToUpper, and the catch logs it.
        /// </summary>
        private void FenroDorSettings(ConversationData conversation)
        {
            try
            {
                if (conversation.type == "chat")
                {
                    if (conversation.user_type.ToUpper() == "G")
                    {
                        mnuFollow.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex) { Helper.WriteToLogFile("ChatScreen FenroDorSettings" + ex.Message, LoggingLevel.Severe, null, true); }

        }
        #endregion

        #region for AddIntoChatManager
        private void AddIntoChatManager()
        {
            try
            {
                // The lock is held on the shared list itself, so any other code that locks the
                // same list cannot interleave its own check-and-add with this one.
                lock (ChatManager.conversationList)
                {
                    try
                    {
                        // The check prevents duplicate ids. Opening a second screen for an id that
                        // is already listed, such as "abc", leaves one entry.
                        if (!ChatManager.conversationList.Contains(conversation.id))
                        {
                            ChatManager.conversationList.Add(conversation.id);
                        }
                    }
                    catch (Exception ex) { Helper.WriteToLogFile("ChatScreen ex=Lock" + ex.Message, LoggingLevel.Severe, null, true); }
                }
            }
            catch (Exception ex) { Helper.WriteToLogFile("ChatScreen AddIntoChatManager" + ex.Message, LoggingLevel.Severe, null, true); }
        }
        #endregion

        #region CheckConvoType

        private void CheckConvoType()
        {
            try
            {
                // The comparison is against the enum name's string, so conversation.type must
                // match that spelling exactly, case included.
                if (conversation.type != MessageType.outlookchat.ToString())
                {

                    // "#NEW#" in either the id or the userID marks a conversation that does not
                    // exist yet. The else branch then shows the new-conversation header and
                    // disables sending.
                    if (conversation.id != "#NEW#" && conversation.userID != "#NEW#")
                    {
                        ChkPrivateMessageSetting();
                        ucChatPreviousMessageControl = new UC_ChatPreviousMessageControl(this);

                        // The load-more control is shown only when at least ten messages are
                        // already held. For example, nine messages leave it collapsed and ten make
                        // it visible. A null messageList throws here, and the catch logs it.
                        if (conversation.messageList.Count >= 10)
                        {
                            ucChatPreviousMessageControl.SetVisible();
                        }
                        else
                        {
                            ucChatPreviousMessageControl.SetCollapsed();
                        }
                        // Inserting at index zero keeps the load-more control above every message
                        // item in the list.
                        ChatListBox.Items.Insert(0, ucChatPreviousMessageControl);

                        // Only group and huddle conversations get the extra menu entries. Every
                        // other existing, non-outlook type gets false.
                        if (conversation.type == "groupchat" || conversation.type == "huddle")
                        {
                            setMoreMenuVisibility(true);
                        }
                        else
                        {
                            setMoreMenuVisibility(false);
                        }
                    }
                    else
                    {
                        // A conversation that does not exist yet gets the new header, and its
                        // attachment, send and emoji controls are disabled. The attachment and
                        // emoji controls are also dimmed to half opacity.
                        gridNewHeader.Visibility = Visibility.Visible;
                        gridHeader.Visibility = Visibility.Collapsed;
                        gridChatAttachment.IsEnabled = false;
                        gridChatAttachment.Opacity = 0.5;
                        btnSendMessage.IsEnabled = false; ;
                        btnInsertEmojis.IsEnabled = false;
                        btnInsertEmojis.Opacity = 0.5;
                    }
                }
                else
                {
                    if (conversation.id != "#NEW#" && conversation.userID != "#NEW#")
                    {
                        // A null FenrodorUniqueChatID skips the block, so no load-more control is
                        // added.
                        if (FileUtilities.FenrodorUniqueChatID != null)
                        {
                            // For outlookchat conversations the previous-messages control is only
                            // added when FileUtilities.FenrodorUniqueChatID holds this userID.
                            // Otherwise the list starts without it.
                            if (FileUtilities.FenrodorUniqueChatID.Keys.Contains(conversation.userID))
                            {
                                ucChatPreviousMessageControl = new UC_ChatPreviousMessageControl(this);

                                // The same ten-message threshold as the non-outlook branch.
                                if (conversation.messageList.Count >= 10)
                                {
                                    ucChatPreviousMessageControl.SetVisible();
                                }
                                else
                                {
                                    ucChatPreviousMessageControl.SetCollapsed();
                                }
                                ChatListBox.Items.Insert(0, ucChatPreviousMessageControl);

                            }
                        }
                    }
                    else
                    {
                        // The same disabling as the non-outlook branch. The send button is turned
                        // off here without a change to its opacity.
                        gridNewHeader.Visibility = Visibility.Visible;
                        gridHeader.Visibility = Visibility.Collapsed;
                        btnSendMessage.IsEnabled = false;
                        gridChatAttachment.Opacity = 0.5;
                        gridChatAttachment.IsEnabled = false;
                        btnInsertEmojis.IsEnabled = false;
                        btnInsertEmojis.Opacity = 0.5;
                    }
                }

            }
            catch (Exception ex) { Helper.WriteToLogFile("ChatScreen CheckConvoType" + ex.Message, LoggingLevel.Severe, null, true); }
        }
        #endregion

        private void ChkPrivateMessageSetting()
        {
        }

        #region ChangeTextUserNameMargin()
        private void ChangeTextUserNameMargin()
        {
            try
            {
                // Both header text lines move 45 device-independent units to the right, and their
                // other margins are set to zero.
                txtChatUserName.Margin = new Thickness(45, 0, 0, 0);
                txtChatUserActiveAt.Margin = new Thickness(45, 0, 0, 0);
            }
            catch (Exception ex) { Helper.WriteToLogFile("ChatScreen ChangeTextUserNameMargin" + ex.Message, LoggingLevel.Severe, null, true); }
        }
        #endregion

        #region StartThread
        private void StartThread(MainFrame mainFrameControl)
        {
            try
            {
                #region If the Conversation is the following conversation then get the parent conversation data
                if (conversation.type != MessageType.outlookchat.ToString())
                {
                    // An empty id runs FetchConversationData on a new thread. Its exceptions are
                    // caught and logged inside that thread, because a catch on the calling thread
                    // cannot see them.
                    if (conversation.id == string.Empty)
                    {
                        // These threads are created with default settings, which makes them
                        // foreground threads. The process does not exit until they finish.
                        lthrFetchThread = new Thread(() =>
                        {
                            try
                            {
                                FetchConversationData();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("FetchConversationData thread() ex::" + ex.Message, LoggingLevel.Severe, null, true);
                            }
                        });
                        lthrFetchThread.Start();
                    }
                    else
                    {
                        // For an existing id, the worker copies the id into uniqueChatId, queues
                        // the loading overlay and fetches messages, passing true as the third
                        // argument. It then logs an auto-refresh analytics event. uniqueChatId is
                        // therefore written from the worker thread, not the UI thread.
                        lthrFetchThread = new Thread(() =>
                        {
                            uniqueChatId = conversation.id;
                            StartDecryptloading();
                            FetchChatMessages(string.Empty, null, true);
                            GoogleAnalyticsLogger.LogEvent("Message", "Auto Refresh");
                        });
                        lthrFetchThread.Start();
                    }
                }
                else
                {
                    // outlookchat conversations start a message fetch only when their userID is a
                    // key in FileUtilities.FenrodorUniqueChatID. Otherwise no fetch thread is
                    // started.
                    if (FileUtilities.FenrodorUniqueChatID != null)
                    {
                        if (FileUtilities.FenrodorUniqueChatID.Keys.Contains(conversation.userID))
                        {
                            // The same sequence as the non-outlook fetch, except that false is
                            // passed as the third argument and no analytics event is logged.
                            lthrFetchThread = new Thread(() =>
                            {
                                uniqueChatId = conversation.id;
                                StartDecryptloading();
                                FetchChatMessages(string.Empty, null, false);
                            });
                            lthrFetchThread.Start();
                        }
                    }
                }
                #endregion

                // Only conversations that already exist subscribe to chat events. A "#NEW#" screen
                // stays unsubscribed here.
                if (conversation.id != "#NEW#" && conversation.userID != "#NEW#")
                {
                    SubscribeForChatEvents();
                }

                // Runs on the constructor's thread right after the fetch thread starts, so it does
                // not wait for the fetch to finish.
                ChatScreenProcess();

                // The team list button is given both the main frame and this screen before it is
                // used.
                btnTeamList.MainFrameControl = mainFrameControl;
                btnTeamList.ChatScreenObject = this;
                #region Check add member setting for the current login user on the selected convo **for adhoc team only**
                if (conversation.id != "#NEW#" && conversation.userID != "#NEW#")
                {
                    // A thread is started for every existing conversation, but it does work only
                    // when type is "groupchat" and sub_type is exactly "ADHOC". Any other pair
                    // ends the thread at once.
                    lthrFetchThread = new Thread(() =>
                    {
                        if (conversation.type == "groupchat" && conversation.sub_type == "ADHOC")
                        {
                            try
                            {
                                GetAddMemberSetting();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("ChatScreen() ex::" + ex.Message, LoggingLevel.Severe, null, true);
                            }
                        }
                    });
                    lthrFetchThread.Start();
                }
                #endregion
            }
            catch (Exception ex) { Helper.WriteToLogFile("ChatScreen StartThread" + ex.Message, LoggingLevel.Severe, null, true); }
        }
        #endregion

        #region StartDecryptloading
        private void StartDecryptloading()
        {
            try
            {
                // Called from the fetch worker thread, so the UI changes are queued to the
                // dispatcher with BeginInvoke. The call returns at once, without waiting for them
                // to run.
                this.Dispatcher.BeginInvoke((Action)delegate()
                {
                    try
                    {
                        string sPleasewaitText;
                        // The text is "Loading." by default and becomes "Decrypting messages."
                        // when the site plan contains "enterprise" in any letter case. For
                        // example, "Enterprise Gold" becomes "ENTERPRISE GOLD" and matches.
                        sPleasewaitText = "Loading.";
                        if (MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper()))
                        {
                            sPleasewaitText = "Decrypting messages.";
                        }

                        txtPleaseWaitMessage.Text = sPleasewaitText;
                        gridPleaseWait.Visibility = Visibility.Visible;

                        // showPleaseWaitAnimationTimer must be assigned before this delegate runs.
                        // A null timer throws, and the inner catch logs the exception at Debug
                        // level after the overlay has already been made visible.
                        showPleaseWaitAnimationTimer.Start();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChatScreen_FetchChatMessages.cs - RefreshChatMessages 1 Ex_ " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Debug);
                    }
                });
            }
            catch (Exception ex)
            {
                // This outer catch covers only the queuing of the delegate. Exceptions raised
                // while the delegate runs are handled by the inner catch.
                Helper.WriteToLogFile("ChatScreen_FetchChatMessages.cs - RefreshChatMessages 1 Ex_ " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Debug);
            }
        }
        #endregion
    }
}
