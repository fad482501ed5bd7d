/*
 * Shows a toaster for three kinds of item and lets the user page through recent ones: feed or
 * system notifications held in a DataSet, chat messages held in MessageData, and presence changes
 * held as a four-string list. Each constructor appends its item to the MainFrame's shared
 * NotificationCollectionPopup, trims that collection, points CurrentPointer at the newest entry
 * and calls the matching InitData overload. That overload fills the avatar or coloured initials
 * placeholder, the body text and the header labels, and sets MODE. The left and right arrows
 * reload neighbouring entries through the same overloads, so MODE and the stored item fields
 * follow what is on screen; the click handler reads them to open a link or a chat. Mouse enter,
 * leave and close handlers drive the close timer of the parent TaskbarIcon balloon.
 */
using DorteVan.Data;
using DorteVan.HelperClasses;
using SeldaTra;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    public partial class UC_CommonNotificationPopup : UserControl
    {
        /// <summary>
        /// Owner window whose NotificationCollectionPopup, colleague list, mention tags and
        /// notification control are read and changed throughout; every constructor sets it before
        /// anything else runs.
        /// </summary>
        public MainFrame MainFrameControl;
        public System.Windows.Controls.Primitives.Popup popup;
        /// <summary>
        /// Balloon owner assigned from outside; CloseTaskIcon uses it only when
        /// GetParentTaskbarIcon finds no parent icon for this control.
        /// </summary>
        public Hardcodet.Wpf.TaskbarNotification.TaskbarIcon taskbarIcon_local;
        public int emojiCount = 0;
        /// <summary>
        /// DataSet of the notification on screen in Notification mode; the click and read/unread
        /// handlers read its "param" and "feedMessage" tables.
        /// </summary>
        DataSet ds;
        /// <summary>
        /// Set by a click on the toaster and cleared by ClosePopup, so PopUpCloseProcess runs once
        /// per click; MouseLeave also reads it to choose between restarting the close timer and
        /// StartIntercepting.
        /// </summary>
        bool Ispopclicked = false;
        /// <summary>
        /// Set once CloseTaskIcon starts, so a late MouseEnter no longer resets the balloon close
        /// timer.
        /// </summary>
        bool isClosing = false;
        /// <summary>
        /// Index into MainFrameControl.NotificationCollectionPopup of the item on screen; it runs
        /// from 0 (oldest kept) to Count - 1 (newest).
        /// </summary>
        int CurrentPointer = 0;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Chat message on screen in Messages mode; OpenChat builds or looks up the conversation
        /// from its to, from, type and name fields.
        /// </summary>
        MessageData pMsgObject;
        /// <summary>
        /// Contact ID and name of the presence item on screen, used by the click handler in
        /// Presence mode to open that contact's chat.
        /// </summary>
        String strID;
        String pstruserName;
        String pstatusText;
        /// <summary>
        /// Kind of item on screen. Each InitData overload sets it, and it picks which branch of
        /// OnClick_PreviewMouseLeftButtonUp runs.
        /// </summary>
        CurrentMode MODE;

        enum CurrentMode
        {
            Notification, Messages, Presence
        }

        /// <summary>
        /// Builds the toaster for a DataSet notification. Nothing is queued or shown when ds is
        /// null. After the add and trim, CurrentPointer points at the new last entry, and the left
        /// arrow appears only when older entries exist. Any failure, including one from
        /// InitializeComponent, is logged rather than thrown.
        /// </summary>
        public UC_CommonNotificationPopup(MainFrame mainFrame, DataSet ds, bool isMentionTagAvailable)
        {
            try
            {
                InitializeComponent();
                MainFrameControl = mainFrame;
                this.ds = ds;
                if (ds != null)
                {
                    if (MainFrameControl.NotificationCollectionPopup == null)
                        MainFrameControl.NotificationCollectionPopup = new System.Collections.ObjectModel.ObservableCollection<Object>();
                    // The collection is shared by every toaster instance, so entries queued by
                    // earlier toasters stay reachable through the arrows.
                    MainFrameControl.NotificationCollectionPopup.Add(ds);
                    CheckCount();
                    // Both arrows start collapsed; the right one stays hidden because the new item
                    // is the newest, and it only appears after the user steps left.
                    gridimgLeft.Visibility = System.Windows.Visibility.Collapsed;
                    gridimgRight.Visibility = System.Windows.Visibility.Collapsed;
                    if (MainFrameControl.NotificationCollectionPopup.Count > 1)
                        gridimgLeft.Visibility = System.Windows.Visibility.Visible;
                    CurrentPointer = MainFrameControl.NotificationCollectionPopup.Count - 1;
                    InitData(ds);
                    MODE = CurrentMode.Notification;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup UC_CommonNotificationPopup " + ex.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Builds the toaster for an incoming chat message. It follows the same queue, trim, arrow
        /// and pointer steps as the DataSet constructor, but sets MODE before rendering and has no
        /// null guard on the message.
        /// </summary>
        public UC_CommonNotificationPopup(MainFrame mainFrame, MessageData pMsgObject)
        {
            try
            {
                InitializeComponent();
                MainFrameControl = mainFrame;
                this.pMsgObject = pMsgObject;
                MODE = CurrentMode.Messages;
                if (MainFrameControl.NotificationCollectionPopup == null)
                    MainFrameControl.NotificationCollectionPopup = new System.Collections.ObjectModel.ObservableCollection<Object>();
                MainFrameControl.NotificationCollectionPopup.Add(pMsgObject);
                CheckCount();
                gridimgLeft.Visibility = System.Windows.Visibility.Collapsed;
                gridimgRight.Visibility = System.Windows.Visibility.Collapsed;
                if (MainFrameControl.NotificationCollectionPopup.Count > 1)
                    gridimgLeft.Visibility = System.Windows.Visibility.Visible;
                CurrentPointer = MainFrameControl.NotificationCollectionPopup.Count - 1;
                InitData(pMsgObject);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup UC_CommonNotificationPopup1 " + ex.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Builds the toaster for a presence change such as "name is status". The four values are
        /// queued as a List&lt;string&gt; in the fixed order ID, name, status, image, and the arrow
        /// handlers read pres[0] to pres[3] in that same order.
        /// </summary>
        public UC_CommonNotificationPopup(MainFrame mainFrame, String strID, String pstruserName, String pstatusText, String pstruserImage)
        {
            try
            {
                InitializeComponent();
                MainFrameControl = mainFrame;
                this.strID = strID;
                this.pstruserName = pstruserName;
               
                MODE = CurrentMode.Presence;
                if (MainFrameControl.NotificationCollectionPopup == null)
                    MainFrameControl.NotificationCollectionPopup = new System.Collections.ObjectModel.ObservableCollection<Object>();
                List<String> lstPresence = new List<string>();
                lstPresence.Add(strID);
                lstPresence.Add(pstruserName);
                lstPresence.Add(pstatusText);
                lstPresence.Add(pstruserImage);
                MainFrameControl.NotificationCollectionPopup.Add(lstPresence);
                CheckCount();
                gridimgLeft.Visibility = System.Windows.Visibility.Collapsed;
                gridimgRight.Visibility = System.Windows.Visibility.Collapsed;
                if (MainFrameControl.NotificationCollectionPopup.Count > 1)
                    gridimgLeft.Visibility = System.Windows.Visibility.Visible;
                CurrentPointer = MainFrameControl.NotificationCollectionPopup.Count - 1;
                InitData(strID, pstruserName, pstatusText, pstruserImage);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup UC_CommonNotificationPopup " + ex.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Caps the shared collection by dropping entries from the front, the oldest. Each
        /// constructor adds one item before calling this, so a collection that reaches 21 loses
        /// index 0 and is back to 20 before CurrentPointer is computed.
        /// </summary>
        private void CheckCount()
        {
            try
            {
                if (MainFrameControl.NotificationCollectionPopup.Count > 20)
                {
                    for (int i = 20; i < MainFrameControl.NotificationCollectionPopup.Count; i++)
                        MainFrameControl.NotificationCollectionPopup.RemoveAt(0);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup CheckCount " + ex.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a quoted DataTable.Select filter
        /// literal; for example O'Neil becomes O''Neil. A null value is returned as null.
        /// </summary>
        private static String EscapeFilterValue(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #region Presence Init Data

        /// <summary>
        /// Renders a presence item and stores its ID and name for the click handler. The coloured
        /// initials placeholder is used only when the contact's colleague row says
        /// has_default_photo is TRUE; otherwise the photo grid is shown.
        /// </summary>
        void InitData(String strID, String pstruserName, String pstatusText, String pstruserImage)
        {
            try
            {
                this.strID = strID;
                this.pstruserName = pstruserName;

                String hasDefaultPhoto = String.Empty;
                // The lookup is skipped for an empty ID or before the colleague master list is
                // loaded; hasDefaultPhoto then stays empty and the photo grid is used.
                if (strID != String.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    DataRow[] chatRows = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + EscapeFilterValue(strID) + "' and chatconversation_type='chat'");
                    if (chatRows.Length > 0)
                    {
                        hasDefaultPhoto = chatRows[0]["has_default_photo"].ToString();
                    }
                }
                long sum = 0;

                if (hasDefaultPhoto != String.Empty && hasDefaultPhoto.ToUpper() == "TRUE")
                {
                    tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Visible;
                    gridProfileImage.Visibility = System.Windows.Visibility.Hidden;
                    sum = SeldaTra.Helper.getSumOfDigits(strID);
                    // The resource key is the prefix followed by the number getSumOfDigits returns
                    // for the ID; for example, a result of 7 looks up
                    // profilePlaceHolderGridColor7.
                    tabProfilePlaceHolderGrid.Background = (SolidColorBrush)MainFrameControl.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum));

                    String strRName = pstruserName;
                    String tabPlaceholderName = SeldaTra.Helper.GetUserNameForPlaceHolder(strRName, "chat");

                    profilePlaceHolderName.Text = tabPlaceholderName;
                }
                else
                {
                    tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Collapsed;
                    gridProfileImage.Visibility = System.Windows.Visibility.Visible;
                }

                // With an empty name the sentence would start with " is", so only the status text
                // is shown then.
                String convName = string.Format("{0} is {1}", pstruserName, pstatusText);

                if (String.IsNullOrEmpty(pstruserName))
                    convName = pstatusText;
                SetText(convName);

                String strImagePath = string.Empty;
                strImagePath = MainFrameControl.GetImagePath(strID, "chat");
                // When no local image path is known but the presence event carried an image, the
                // thumbnail loader is started with hasDefaultPhoto "false" so it fetches that
                // image for Imguser.
                if (strImagePath == String.Empty && pstruserImage != String.Empty)
                {
                    strImagePath = pstruserImage;
                    UpdateImage(strID, pstruserImage, "false");
                }
                else
                {
                    // File.Exists is false for a pack URI, so an empty path becomes the default
                    // user image and keeps it. With an empty name every path here ends as the
                    // group image.
                    if (strImagePath == String.Empty)
                        strImagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";

                    if (!System.IO.File.Exists(strImagePath))
                        strImagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                    if (String.IsNullOrEmpty(pstruserName))
                        strImagePath = "pack://application:,,,/Resources/UserControl/chat_defaultgroup.png";
                }

                // For the signed-in user's own presence, the picture already shown in the header
                // is reused instead of loading a file.
                if (strID == MainFrameControl.CurrentSite.UserPrimaryID && MainFrameControl.headertabUserControl != null)
                {
                    Imguser.Source = MainFrameControl.headertabUserControl.imgUser.Source;
                }
                else
                {
                    Imguser.Source = Helper.GetBitmapImage(strImagePath, UriKind.RelativeOrAbsolute);
                }
                // Team name, sender line and read/unread icon have no meaning for presence, so
                // they are hidden; they are shown again if the user pages to a message.
                txtTeamname.Visibility = System.Windows.Visibility.Hidden;
                txtUsername.Visibility = System.Windows.Visibility.Hidden;
                imgReadUnread.Visibility = System.Windows.Visibility.Hidden;

                MODE = CurrentMode.Presence;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup InitData " + ex.ToString(), LoggingLevel.Error);
            }
        }

        #endregion

        #region Messages Init Data

        /// <summary>
        /// Renders a chat message. The conversation ID is the "to" of a groupchat and the "from" of
        /// any other type; together with the type, it selects the colleague row and the avatar. A
        /// message with link markup is shortened to the text around its first link.
        /// </summary>
        void InitData(MessageData pMsgObject)
        {
            try
            {
                this.pMsgObject = pMsgObject;

                String strConversationID = string.Empty;
                string strChannelType = string.Empty;

                if (pMsgObject.type == "groupchat")
                    strConversationID = pMsgObject.to;
                else
                    strConversationID = pMsgObject.from;
                strChannelType = pMsgObject.type;

                String hasDefaultPhoto = String.Empty;
                if (strConversationID != String.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    // Unlike the other overloads, the filter matches the message's own type, so
                    // group and huddle rows are found as well as one-to-one chats.
                    DataRow[] chatRows = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + EscapeFilterValue(strConversationID) + "' and chatconversation_type='" + EscapeFilterValue(strChannelType) + "'");
                    if (chatRows.Length > 0)
                    {
                        hasDefaultPhoto = chatRows[0]["has_default_photo"].ToString();
                    }
                }
                long sum = 0;

                if (hasDefaultPhoto != String.Empty && hasDefaultPhoto.ToUpper() == "TRUE")
                {
                    tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Visible;
                    gridProfileImage.Visibility = System.Windows.Visibility.Hidden;
                    sum = SeldaTra.Helper.getSumOfDigits(strConversationID);
                    tabProfilePlaceHolderGrid.Background = (SolidColorBrush)MainFrameControl.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum));

                    String strRName = pMsgObject.convName;
                    String tabPlaceholderName = SeldaTra.Helper.GetUserNameForPlaceHolder(strRName, pMsgObject.type);

                    profilePlaceHolderName.Text = tabPlaceholderName;
                }
                else
                {
                    tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Collapsed;
                    gridProfileImage.Visibility = System.Windows.Visibility.Visible;
                }

                String strBodyMessage = pMsgObject.body;

                // Only anchor markup is rewritten; plain bodies are passed to SetText unchanged,
                // and the sender line reads "name says..".
                if ((strBodyMessage.Contains("<a target=")) || (strBodyMessage.Contains("<a href=")))
                {
                    StringBuilder msgToShow = new StringBuilder();
                    List<LinkItem> _linkitem = LinkFinder.Find(strBodyMessage);
                    // Keeps the text before the first link found, plus a space. For a 20-character
                    // body whose link value is 10 characters starting at index 5, characters 0 to
                    // 4 are kept here.
                    msgToShow.Append(strBodyMessage.Substring(0, strBodyMessage.IndexOf(_linkitem[0].Value))).Append(" ");

                    String lastMessage = string.Empty;

                    if (pMsgObject.subType == "EIM")
                    {
                        lastMessage = "View Details";
                    }
                    else
                    {
                        lastMessage = "Click";
                    }
                    int length = strBodyMessage.IndexOf(_linkitem[0].Value);
                    // Takes the text after the link: start = index + link length and count = body
                    // length - link length - index. In the 20-character example that is start 15
                    // and count 5, the last five characters, which are appended after "Click" or
                    // "View Details".
                    lastMessage += strBodyMessage.Substring(length + (_linkitem[0].Value.Length), (strBodyMessage.Length) - (_linkitem[0].Value.Length) - length);
                    // For the UJH subtype nothing after the link is appended and the sender line
                    // shows the bare user name; for any other subtype the trailing text is added
                    // and the sender line reads "name says..".
                    if (pMsgObject.subType != "UJH")
                    {
                        msgToShow.Append(lastMessage);
                        txtUsername.Text = String.Format("{0} says..", pMsgObject.userName);
                    }
                    else
                    {
                        if (lastMessage.Length > 1)
                        {                            
                            txtUsername.Text = pMsgObject.userName;
                        }
                    }
                    strBodyMessage = msgToShow.ToString();
                }
                else
                {
                    txtUsername.Text = String.Format("{0} says..", pMsgObject.userName);
                }
                SetText(strBodyMessage);
                txtUsername.Visibility = System.Windows.Visibility.Visible;

                String strImagePath = string.Empty;
                // Groups and huddles take their image from the conversation ("to") and show the
                // conversation name; one-to-one chats take the sender's image and hide the team
                // name. The comparison ignores case.
                if (pMsgObject.type.ToUpper() == "groupchat".ToUpper() || pMsgObject.type.ToUpper() == "huddle".ToUpper())
                {
                    strImagePath = MainFrameControl.GetImagePath(pMsgObject.to, pMsgObject.type);
                    txtTeamname.Text = pMsgObject.convName;
                    txtTeamname.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    strImagePath = MainFrameControl.GetImagePath(pMsgObject.from, pMsgObject.type);
                    txtTeamname.Visibility = System.Windows.Visibility.Hidden;
                }
                if (strImagePath == String.Empty)
                    strImagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";

                // A pack URI or a missing file fails File.Exists, so an empty path ends as the
                // default image for the type: group, huddle or user.
                if (!File.Exists(strImagePath))
                {
                    if (pMsgObject.type.ToUpper() == "groupchat".ToUpper())
                    {
                        strImagePath = "pack://application:,,,/Resources/UserControl/chat_defaultgroup.png";
                    }
                    else if (pMsgObject.type.ToUpper() == "huddle".ToUpper())
                    {
                        strImagePath = "pack://application:,,,/Resources/UserControl/huddleTabdefault.png";
                    }
                    else
                    {
                        strImagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                    }
                }


                // A message the signed-in user sent in a chat or huddle reuses the header picture;
                // a groupchat still shows the group image.
                if (pMsgObject.from == MainFrameControl.CurrentSite.UserPrimaryID && MainFrameControl.headertabUserControl != null && pMsgObject.type != "groupchat")
                {
                    Imguser.Source = MainFrameControl.headertabUserControl.imgUser.Source;
                }
                else
                {
                    Imguser.Source = Helper.GetBitmapImage(strImagePath, UriKind.RelativeOrAbsolute);
                }

                // Message toasters have no tooltip. GetIndentFeed sets one up only for DataSet
                // notifications.
                ToolTipService.SetIsEnabled(Maingrid, false);

                imgReadUnread.Visibility = System.Windows.Visibility.Hidden;

                MODE = CurrentMode.Messages;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup InitData " + ex.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Renders text into rtbNotificationBody through Send_Receive_TextHelper by wrapping it in
        /// a throwaway MessageData. The field is replaced with whatever GetData returns. Errors are
        /// logged with the message only.
        /// </summary>
        internal void SetText(String strBodyMessage)
        {
            try
            {
                MessageData msg = new MessageData();
                msg.body = strBodyMessage;
                DorteVan.HelperClasses.Send_Receive_TextHelper tt = new HelperClasses.Send_Receive_TextHelper(this, msg, rtbNotificationBody);
                rtbNotificationBody = tt.GetData();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetText ex_ " + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion
        /// <summary>
        /// Renders a DataSet notification in one of two layouts. A set with both "Message" and
        /// "notification" tables is a feed item: sender, name, photo and mention flag come from the
        /// "Message", "param" and "feedMessage" tables. A set with only "notification" takes
        /// sender, name, body and image from that table's first row. Any other shape renders
        /// nothing, but MODE still becomes Notification.
        /// </summary>
        void InitData(DataSet ds)
        {
            try
            {
                this.ds = ds;
                if (ds.Tables.Contains("Message") && ds.Tables.Contains("notification"))
                {
                    String strSenderUserID = ds.Tables["Message"].Rows[0]["fromUser"].ToString();
                    String pstruserName = string.Empty;
                    String hasDefaultPhoto = String.Empty;
                    String tabProfilePlaceholderImageVisibility = String.Empty;
                    String chatScreenName = String.Empty;
                    String strMessages = ds.Tables["notification"].Rows[0]["message"].ToString();
                    String strNotification = ds.Tables["notification"].Rows[0]["notification_Text"].ToString();

                    string strAbsPath = string.Empty;



                    DataRow[] dr;

                    // The "param" table holds name/value rows; the sender's display name and
                    // medium photo URL are read from it when present.
                    if (ds.Tables.Contains("param"))
                    {
                        dr = ds.Tables["param"].Select("name = 'from_user_name'");
                        if (dr != null && dr.Length > 0)
                        {
                            pstruserName = dr[0]["value"].ToString();
                        }
                    }

                    DataRow[] dr1;
                    if (ds.Tables.Contains("param"))
                    {
                        dr1 = ds.Tables["param"].Select("name = 'from_user_photo_medium'");
                        if (dr1 != null && dr1.Length > 0)
                        {
                            strAbsPath = dr1[0]["value"].ToString();
                        }
                    }

                    if (strSenderUserID != String.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                    {
                        DataRow[] chatRows = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + EscapeFilterValue(strSenderUserID) + "' and chatconversation_type='chat'");
                        if (chatRows.Length > 0)
                        {
                            hasDefaultPhoto = chatRows[0]["has_default_photo"].ToString();
                        }

                    }


                    // The second lookup also reads the row's profile-image visibility and its
                    // screen name, upper-cased, which feed the placeholder choice below.
                    if (strSenderUserID != String.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                    {
                        DataRow[] chatRows = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + EscapeFilterValue(strSenderUserID) + "' and chatconversation_type='chat'");
                        if (chatRows.Length > 0)
                        {
                            hasDefaultPhoto = chatRows[0]["has_default_photo"].ToString();
                            tabProfilePlaceholderImageVisibility = chatRows[0]["gridProfileImageVisibility"].ToString().ToUpper();
                            chatScreenName = chatRows[0]["chatScreenname"].ToString().ToUpper();
                        }
                    }

                    // A sender missing from the colleague list still gets initials from the name
                    // carried in the notification.
                    if (chatScreenName == String.Empty)
                        chatScreenName = pstruserName;

                    long sum = 0;

                    // Initials are shown when the sender has no colleague row (empty flag), when
                    // the row says the photo is default, or when its stored profile-image
                    // visibility is "COLLAPSED".
                    if (hasDefaultPhoto == String.Empty || hasDefaultPhoto.ToUpper() == "TRUE" || tabProfilePlaceholderImageVisibility.ToUpper() == System.Windows.Visibility.Collapsed.ToString().ToUpper())
                    {
                        tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Visible;
                        gridProfileImage.Visibility = System.Windows.Visibility.Hidden;
                        sum = SeldaTra.Helper.getSumOfDigits(strSenderUserID);
                        tabProfilePlaceHolderGrid.Background = (SolidColorBrush)this.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum));

                        String strRName = chatScreenName;
                        String tabPlaceholderName = SeldaTra.Helper.GetUserNameForPlaceHolder(strRName, "chat");

                        profilePlaceHolderName.Text = tabPlaceholderName;
                    }
                    else
                    {
                        tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Collapsed;
                        gridProfileImage.Visibility = System.Windows.Visibility.Visible;
                    }

                    bool isMention = false;
                    try
                    {
                        if (ds.Tables.Contains("feedMessage"))
                        {
                            // A missing table, row or column here only leaves isMention false; the
                            // empty catch keeps the rest of the rendering going.
                            String strIsMantion = ds.Tables["feedMessage"].Rows[0]["isMention"].ToString();
                            if (strIsMantion.ToUpper().Equals("Y"))
                            {
                                isMention = true;
                            }
                        }
                    }
                    catch
                    {

                    }

                    txtTeamname.Visibility = System.Windows.Visibility.Hidden;
                    txtUsername.Visibility = System.Windows.Visibility.Hidden;
                    
                    ReadUnreadVisiblity();

                    GetIndentFeed(pstruserName, strMessages, strNotification, isMention);

                    // Starts the avatar load last. With the flag "false" a background thumbnail
                    // load is queued; an empty or "TRUE" flag sets the default picture.
                    UpdateImage(strSenderUserID, strAbsPath, hasDefaultPhoto);
                }
                else if (ds.Tables.Contains("notification"))
                {
                    String strFrom = ds.Tables["notification"].Rows[0]["sender_user_id"].ToString();
                    String pstruserName = ds.Tables["notification"].Rows[0]["user_name"].ToString();
                    String hasDefaultPhoto = String.Empty;
                    String tabProfilePlaceholderImageVisibility = String.Empty;
                    String chatScreenName = String.Empty;
                    // The same body text is used both as the displayed content and as the tooltip.
                    String strMessages = ds.Tables["notification"].Rows[0]["body"].ToString();

                    String strNotification = ds.Tables["notification"].Rows[0]["body"].ToString();

                    String strUserImage = ds.Tables["notification"].Rows[0]["image_url"].ToString();

                    if (strFrom != String.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                    {
                        DataRow[] chatRows = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + EscapeFilterValue(strFrom) + "' and chatconversation_type='chat'");
                        if (chatRows.Length > 0)
                        {
                            hasDefaultPhoto = chatRows[0]["has_default_photo"].ToString();
                        }
                    }

                    if (strFrom != String.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                    {
                        DataRow[] chatRows = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + EscapeFilterValue(strFrom) + "' and chatconversation_type='chat'");
                        if (chatRows.Length > 0)
                        {
                            hasDefaultPhoto = chatRows[0]["has_default_photo"].ToString();
                            tabProfilePlaceholderImageVisibility = chatRows[0]["gridProfileImageVisibility"].ToString().ToUpper();
                            chatScreenName = chatRows[0]["chatScreenname"].ToString().ToUpper();
                        }
                    }


                    long sum = 0;

                    if (hasDefaultPhoto == String.Empty || hasDefaultPhoto.ToUpper() == "TRUE" || tabProfilePlaceholderImageVisibility.ToUpper() == System.Windows.Visibility.Collapsed.ToString().ToUpper())
                    {
                        tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Visible;
                        gridProfileImage.Visibility = System.Windows.Visibility.Hidden;
                        sum = SeldaTra.Helper.getSumOfDigits(strFrom);
                        // The colour key is built the same way as in the feed branch, from the
                        // digit sum of the sender ID.
                        tabProfilePlaceHolderGrid.Background = (SolidColorBrush)this.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum));

                        // chatScreenName stays empty for a sender missing from the colleague list,
                        // because this branch has no fallback name.
                        String strRName = chatScreenName;
                        String tabPlaceholderName = SeldaTra.Helper.GetUserNameForPlaceHolder(strRName, "chat");

                        profilePlaceHolderName.Text = tabPlaceholderName;
                    }
                    else
                    {
                        tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Collapsed;
                        gridProfileImage.Visibility = System.Windows.Visibility.Visible;
                    }

                    txtTeamname.Visibility = System.Windows.Visibility.Hidden;
                    txtUsername.Visibility = System.Windows.Visibility.Hidden;
                    
                    ReadUnreadVisiblity();

                    GetIndentFeed(pstruserName, strMessages, strNotification, false);

                    UpdateImage(strFrom, strUserImage, hasDefaultPhoto);
                }
                MODE = CurrentMode.Notification;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup InitData " + ex.ToString(), LoggingLevel.Error);
            }

        }
        /// <summary>
        /// Fills Imguser for one sender. Only the exact text "false", ignoring case, queues an
        /// ImageThumbnail background job that loads UserImage into Imguser. Any other value,
        /// including empty, sets the bundled default user picture at once.
        /// </summary>
        private void UpdateImage(String strID, String UserImage, String hasDefaultPhoto)
        {
            try
            {
                if (hasDefaultPhoto.ToLower() == "false")
                {
                    List<ImageThumbnailList> imageThumbnailList = new List<ImageThumbnailList>();
                    ImageThumbnailList imgThumbnailList = new ImageThumbnailList();
                    imgThumbnailList.ImageControl = Imguser;
                    imgThumbnailList.SenderUserId = strID;
                    strID = imgThumbnailList.SenderUserId;
                    imgThumbnailList.SenderUserProfileImageURL = UserImage;
                    imgThumbnailList.userControl = this;
                    imageThumbnailList.Add(imgThumbnailList);
                    ImageThumbnail imgThumbnail = new ImageThumbnail(imageThumbnailList, MainFrameControl);
                    imgThumbnail.CallBacgroundThredtoSetThumbnail();
                }
                else
                {
                    Imguser.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup UpdateImage " + ex.ToString(), LoggingLevel.Error);
            }
        }
        #region Feed Init Data

        /// <summary>
        /// Puts the notification text in the body and sets up the hover tooltip. Mention chips are
        /// built only when the caller reports a mention, the text contains "@" and mention tags are
        /// loaded; otherwise the text goes through SetText. With empty content the body is left as
        /// it was.
        /// </summary>
        public void GetIndentFeed(string pstrUserName, string pstrContent, String notificationToolTip, bool isMentionTagAvailable)
        {
            if (pstrContent != String.Empty && !String.IsNullOrEmpty(pstrContent))
            {
                if (isMentionTagAvailable && pstrContent.Contains("@") && MainFrameControl.MentionTags != null)
                {
                    FormatMentionsUi(pstrContent);
                }
                else
                {
                    SetText(pstrContent);
                }
            }


            // A non-empty tooltip is placed to the left of this control and stays up for 7000 ms;
            // an empty one disables the tooltip on Maingrid.
            if (!String.IsNullOrEmpty(notificationToolTip) && notificationToolTip != "")
            {
                ToolTipService.SetPlacementTarget(Maingrid, this);
                ToolTipService.SetPlacement(Maingrid, System.Windows.Controls.Primitives.PlacementMode.Left);
                ToolTipService.SetShowDuration(Maingrid, 7000);
                tooltiptextblock.Text = notificationToolTip;
            }
            else
            {
                ToolTipService.SetIsEnabled(Maingrid, false);
                return;
            }
        }
        #endregion


        public void SetNotifyIconUnreadcount()
        {
        }

        public void ReadUnreadVisiblity()
        {
        }

        /// <summary>
        /// Reapplies the border colour of both toaster borders from the resource bundle's
        /// DefaultMSForegroundColor entry.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            brdPopupNotification.BorderBrush = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            brdSetting.BorderBrush = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        /// <summary>
        /// Acts on whatever item is on screen, by MODE. It marks the toaster as clicked first, so a
        /// later ClosePopup or MouseLeave knows the user interacted. When
        /// NotificationToasterDntAutoHide is set, each branch closes the balloon after acting.
        /// </summary>
        private void OnClick_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Ispopclicked = true;

                if (MODE == CurrentMode.Notification)
                {
                    if (ds != null && ds.Tables.Contains("param"))
                    {
                        // The target link is the "param" row named mlink. An empty result makes
                        // dr[0] throw, and the exception is logged by the outer catch.
                        DataRow[] dr = ds.Tables["param"].Select("name = 'mlink'");
                        if (dr != null)
                        {
                            String strLink = dr[0]["value"].ToString();
                            Uri linkUri;
                            // Only absolute http or https links are opened. When the link's host
                            // matches the current site's host, ignoring case, the session ID is
                            // appended as a request_token query parameter; links to other hosts
                            // are opened as they are.
                            if (Uri.TryCreate(strLink, UriKind.Absolute, out linkUri) && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
                            {
                                System.Diagnostics.Process.Start(string.Equals(linkUri.Host, new UriBuilder(MainFrameControl.CurrentSite.URL).Host, StringComparison.OrdinalIgnoreCase) ? strLink + "?&request_token=" + SeldaTra.Constants.SESSION_ID : strLink);
                            }
                            else
                            {
                                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup OnClick_PreviewMouseLeftButtonUp link is not an http or https address", LoggingLevel.Error);
                            }
                            if (DocUserConfig.document.NotificationToasterDntAutoHide)
                            {
                                CloseTaskIcon();
                            }
                        }
                    }
                }
                else if (MODE == CurrentMode.Messages)
                {
                    OpenChat();
                    if (DocUserConfig.document.NotificationToasterDntAutoHide)
                    {
                        CloseTaskIcon();
                    }
                }
                else if (MODE == CurrentMode.Presence)
                {
                    // Opens the stored chat with this contact, or, when the repository has none, a
                    // new one-to-one chat object built from the presence item's ID and name.
                    ConversationData cdata = null;
                    cdata = ConversationRepository.GetConversation(strID);
                    if (cdata == null)
                    {
                        cdata = new ConversationData(String.Empty);
                        cdata.userID = strID;
                        cdata.type = "chat";
                        cdata.userName = pstruserName;
                    }
                    MainFrameControl.DisplayChatScreen(cdata);
                    if (DocUserConfig.document.NotificationToasterDntAutoHide)
                    {
                        CloseTaskIcon();
                    }
                }


            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup OnClick_PreviewMouseLeftButtonUp " + ex.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Opens the chat for the message on screen. The lookup uses pMsgObject.to; when nothing is
        /// found, a new conversation is built with id = to, userID = from and a type of groupchat,
        /// huddle or chat. Group and huddle chats take the conversation name, and one-to-one chats
        /// take the sender's name.
        /// </summary>
        private void OpenChat()
        {
            try
            {
                ConversationData cdata = null;
                cdata = ConversationRepository.GetConversation(pMsgObject.to);
                if (cdata == null)
                {
                    cdata = new ConversationData(String.Empty);
                    cdata.id = pMsgObject.to.ToString();
                    cdata.userID = pMsgObject.from.ToString();
                    if (pMsgObject.type.ToUpper() == "groupchat".ToUpper())
                    {
                        cdata.type = "groupchat";
                        cdata.userName = pMsgObject.convName.ToString();
                    }
                    else if (pMsgObject.type.ToUpper() == "huddle".ToUpper())
                    {
                        cdata.type = "huddle";
                        cdata.userName = pMsgObject.convName.ToString();
                    }
                    else
                    {
                        cdata.type = "chat";
                        cdata.userName = pMsgObject.userName;
                    }
                }

                MainFrameControl.DisplayChatScreen(cdata);
                // Closes the main window's notify-icon balloon when one exists and the auto-hide
                // setting is on.
                if (MainFrameControl.mainApplicationWindowObject.MyNotifyIcon != null && SeldaTra.DocUserConfig.document.NotificationToasterDntAutoHide)
                {
                    MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.CloseBalloon();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup OnClick_PreviewMouseLeftButtonUp " + ex.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Closes the Popup that hosts this control; if the parent is anything else, nothing
        /// happens.
        /// </summary>
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            System.Windows.Controls.Primitives.Popup popup = Parent as System.Windows.Controls.Primitives.Popup;
            if (popup != null)
                popup.IsOpen = false;

        }
        /// <summary>
        /// Shows the previous entry in the shared collection by dispatching on its runtime type to
        /// the matching InitData overload, then moves the pointer. The left arrow hides at index 0,
        /// so CurrentPointer - 1 stays in range while it is visible; a wrong index throws and is
        /// logged before the pointer moves.
        /// </summary>
        private void imgLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {


                if (MainFrameControl.NotificationCollectionPopup[CurrentPointer - 1] is DataSet)
                {
                    DataSet ds = (DataSet)MainFrameControl.NotificationCollectionPopup[CurrentPointer - 1];

                    InitData(ds);

                }
                else if (MainFrameControl.NotificationCollectionPopup[CurrentPointer - 1] is MessageData)
                {
                    MessageData md = (MessageData)MainFrameControl.NotificationCollectionPopup[CurrentPointer - 1];
                    InitData(md);
                }
                else if (MainFrameControl.NotificationCollectionPopup[CurrentPointer - 1] is List<string>)
                {
                    List<string> pres = (List<string>)MainFrameControl.NotificationCollectionPopup[CurrentPointer - 1];
                    InitData(pres[0], pres[1], pres[2], pres[3]);
                }

                // The pointer moves even when the entry matched none of the three types, so it
                // keeps its place in the list.
                CurrentPointer--;
                if (CurrentPointer == 0)
                    gridimgLeft.Visibility = System.Windows.Visibility.Collapsed;
                gridimgRight.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup imgLeft_MouseDown " + ex.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Mirror of imgLeft_MouseDown: it shows the next, newer entry and hides the right arrow
        /// once the pointer reaches Count - 1.
        /// </summary>
        private void imgRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                if (MainFrameControl.NotificationCollectionPopup[CurrentPointer + 1] is DataSet)
                {
                    DataSet ds = (DataSet)MainFrameControl.NotificationCollectionPopup[CurrentPointer + 1];

                    InitData(ds);

                }
                else if (MainFrameControl.NotificationCollectionPopup[CurrentPointer + 1] is MessageData)
                {
                    MessageData md = (MessageData)MainFrameControl.NotificationCollectionPopup[CurrentPointer + 1];
                    InitData(md);
                }
                else if (MainFrameControl.NotificationCollectionPopup[CurrentPointer + 1] is List<string>)
                {
                    List<string> pres = (List<string>)MainFrameControl.NotificationCollectionPopup[CurrentPointer + 1];
                    InitData(pres[0], pres[1], pres[2], pres[3]);
                }
                CurrentPointer++;
                if (CurrentPointer + 1 == MainFrameControl.NotificationCollectionPopup.Count)
                    gridimgRight.Visibility = System.Windows.Visibility.Collapsed;
                gridimgLeft.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup imgRight_MouseDown " + ex.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Marks the current feed item as read using the first "feedMessage" row's feedId and, if
        /// that column exists, its notificationId. The icon is collapsed before the call. A DataSet
        /// without that table throws, and the exception is logged.
        /// </summary>
        private void imgReadUnread_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                String strFeedID = ds.Tables["feedMessage"].Rows[0]["feedId"].ToString();
                String strNotificationID = string.Empty;
                if (ds.Tables["feedMessage"].Columns.Contains("notificationId"))
                {
                    strNotificationID = ds.Tables["feedMessage"].Rows[0]["notificationId"].ToString();
                }

                imgReadUnread.Visibility = System.Windows.Visibility.Collapsed;
                MainFrameControl.NotificationControl.markasReadClicked(strFeedID, strNotificationID);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_CommonNotificationPopup imgReadUnread_MouseLeftButtonUp " + ex.ToString(), LoggingLevel.Error);
            }
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseTaskIcon();
        }
        /// <summary>
        /// Closes the toaster. The order matters: ClosePopup runs the click follow-up first, and
        /// isClosing is set before the balloon closes, so MouseEnter no longer resets the timer.
        /// The parent TaskbarIcon is preferred and taskbarIcon_local is the fallback. With neither
        /// available, the exception is logged.
        /// </summary>
        public void CloseTaskIcon()
        {
            try
            {
                SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
                ClosePopup();
                Hardcodet.Wpf.TaskbarNotification.TaskbarIcon ticonObject = Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this);
                isClosing = true;
                if (ticonObject != null)
                {
                    if (ticonObject.CustomBalloon != null)
                        ticonObject.CloseBalloon();
                }
                else if (taskbarIcon_local.CustomBalloon != null)
                    taskbarIcon_local.CloseBalloon();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CloseTaskIcon ex_ " + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Runs the notification control's close process only after a click, and clears the flag so
        /// a second call does nothing.
        /// </summary>
        public void ClosePopup()
        {
            if (Ispopclicked)
            {
                Ispopclicked = false;
                if (MainFrameControl.NotificationControl != null)
                    MainFrameControl.NotificationControl.PopUpCloseProcess();
            }
        }

        /// <summary>
        /// Opens preferences on the notification settings tab; any failure is ignored.
        /// </summary>
        private void gridOptionMenu_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MainFrameControl.headertabUserControl.OpenPrefrenceWindow("SettingNotificationTab");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Hovering keeps the balloon open by resetting its close timer, unless closing has already
        /// begun.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (isClosing)
                return;

            Hardcodet.Wpf.TaskbarNotification.TaskbarIcon ticonObject = Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this);
            if (ticonObject != null)
                ticonObject.ResetBalloonCloseTimer();
        }

        /// <summary>
        /// Only acts when NotificationToasterDntAutoHide is set. If the toaster was not clicked,
        /// the 6-second close timer restarts; after a click, the notification control's
        /// StartIntercepting is called instead.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (DocUserConfig.document.NotificationToasterDntAutoHide)
            {
                if (!Ispopclicked)
                {
                    StartTimer();
                }
                else
                {
                    MainFrameControl.NotificationControl.StartIntercepting();
                }

            }
        }

        /// <summary>
        /// Queued on the control's Dispatcher, so the timer restart runs on the UI thread; it
        /// restarts the parent balloon's close timer at 6000 ms when a parent icon exists.
        /// </summary>
        public void StartTimer()
        {
            //for timer to close popup
            Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate
            {
                Hardcodet.Wpf.TaskbarNotification.TaskbarIcon ticonObject = Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this);
                if (ticonObject != null)
                    ticonObject.RestartBalloonCloseTimer(6000);
            }));
        }

        #region Mentions Rendering
        /// <summary>
        /// Wraps a UI element so it sits inline in a FlowDocument paragraph, vertically centred on
        /// the text baseline.
        /// </summary>
        private static InlineUIContainer GetNewInlineUiContainer(UIElement childObject)
        {
            return new InlineUIContainer
            {
                BaselineAlignment = System.Windows.BaselineAlignment.Center,
                Child = childObject
            };
        }
        private static Paragraph GetNewParagraph()
        {
            return new Paragraph
            {
                LineHeight = 0.04
            };
        }
        private static Run GetNewRun(string text)
        {
            return new Run
            {
                Text = text
            };
        }
        private static TextBlock GetNewTextBlock(string textBlock)
        {
            return new TextBlock
            {
                Text = textBlock,
                TextWrapping = System.Windows.TextWrapping.WrapWithOverflow
            };
        }
        /// <summary>
        /// Rebuilds the body with mention chips. It clears existing blocks and collapses every run
        /// of whitespace to one space. Each word containing "@" is matched, ignoring case, against
        /// "@" plus each row's UserMention. A matched word becomes a Border chip; text between
        /// chips is gathered into plain Runs.
        /// </summary>
        private void FormatMentionsUi(string notificationContent)
        {
            if (rtbNotificationBody.Document != null && rtbNotificationBody.Document.Blocks != null)
                rtbNotificationBody.Document.Blocks.Clear();

            notificationContent = Regex.Replace(notificationContent, @"\s+", " ").Trim();

            if (String.IsNullOrEmpty(notificationContent))
                return;

            // The whitespace collapse has already turned every \r and \n into a space, so this
            // split yields one element and one paragraph is built.
            var contentParagraphs = notificationContent.Split(new char[] { '\r', '\n' });

            foreach (string contentParagraph in contentParagraphs)
            {
                Paragraph para = GetNewParagraph();
                string[] splittedContent = contentParagraph.Split(' ');
                string contentBeforeMention = String.Empty;
                foreach (string word in splittedContent)
                {
                    var wordToAppend = word;

                    if (wordToAppend.Contains("@"))
                    {
                        bool isCommaPresent = false;
                        bool isApostrophePresent = false;
                        // Trailing punctuation is removed before matching. For "@bob," the comma
                        // is stripped and the lookup uses "@bob"; on a match the paragraph gets
                        // the chip, then ",", then " ".
                        if (wordToAppend.EndsWith(","))
                        {
                            wordToAppend = wordToAppend.Substring(0, wordToAppend.Length - 1);
                            isCommaPresent = true;
                        }
                        if (wordToAppend.EndsWith("'s"))
                        {
                            wordToAppend = wordToAppend.Substring(0, wordToAppend.Length - 2);
                            isApostrophePresent = true;
                        }

                        // Text gathered before a mention is flushed as a plain Run, so it keeps
                        // its place ahead of the chip.
                        if (!String.IsNullOrEmpty(contentBeforeMention))
                        {
                            para.Inlines.Add(GetNewRun(contentBeforeMention));
                            contentBeforeMention = "";
                        }

                        bool isMentionFound = false;
                        for (int i = 0; i < MainFrameControl.MentionTags.Rows.Count; i++)
                        {
                            if (wordToAppend.Equals("@" + MainFrameControl.MentionTags.Rows[i]["UserMention"], StringComparison.OrdinalIgnoreCase))
                            {
                                var mentionControl = GetMentionControl(MainFrameControl.MentionTags.Rows[i]);
                                para.Inlines.Add(GetNewInlineUiContainer(mentionControl));
                                para.Inlines.Add(isCommaPresent ? "," : " ");
                                para.Inlines.Add(isApostrophePresent ? "'s " : " ");
                                isMentionFound = true;
                                break;
                            }
                        }
                        // An unmatched "@" word is treated as ordinary text, in its trimmed form.
                        if (!isMentionFound)
                        {
                            contentBeforeMention = String.Format("{0}{1} ", contentBeforeMention, wordToAppend);
                        }
                    }
                    else
                    {
                        contentBeforeMention = String.Format("{0}{1} ", contentBeforeMention, wordToAppend);
                    }
                }
                // Only text after the last mention goes through GetMessages, which can add emoji
                // to the paragraph.
                if (!string.IsNullOrEmpty(contentBeforeMention))
                {
                    para = GetMessages(contentBeforeMention, para);
                }
                rtbNotificationBody.Document.Blocks.Add(para);
            }
        }
        /// <summary>
        /// Adds msg to para through Send_Receive_TextHelper.GetMessageWithEmoji and returns the
        /// resulting paragraph; if that throws, the error is logged and para is returned as it was.
        /// </summary>
        public Paragraph GetMessages(String msg, Paragraph para)
        {
            try
            {

                Send_Receive_TextHelper sOtherHelper = new Send_Receive_TextHelper();
                if (sOtherHelper != null)
                {
                    return sOtherHelper.GetMessageWithEmoji(msg, para);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_InboxControl GetMessages = " + ex.Message, LoggingLevel.Error);
            }
            return para;
        }
        /// <summary>
        /// Builds the chip for one mention row showing its HumanMention text. The row's Id is
        /// compared with the logged-in user ID to pick the self or other background and foreground
        /// brushes. The chip has 3-pixel rounded corners and 3,2,3,2 padding.
        /// </summary>
        private Border GetMentionControl(DataRow mention)
        {
            var mentionTextBlock = GetNewTextBlock(mention["HumanMention"].ToString());
            var isLoggedInUser = mention["Id"].ToString() == Constants.LOGGED_IN_USER_ID;
            var backgroundColor = (SolidColorBrush)(isLoggedInUser ? this.FindResource("MentionText_BackgroundColor_ForLoggedInUser") : this.FindResource("MentionText_BackgroundColor_ForUser"));
            var foregroundColor = (SolidColorBrush)(isLoggedInUser ? this.FindResource("MentionText_ForegroundColor_ForLoggedInUser") : this.FindResource("MentionText_ForegroundColor_ForUser"));

            mentionTextBlock.Foreground = foregroundColor;

            return new Border
            {
                CornerRadius = new System.Windows.CornerRadius(3),
                Padding = new System.Windows.Thickness(3, 2, 3, 2),
                Background = backgroundColor,
                Child = mentionTextBlock
            };
        }
        #endregion
    }
}
