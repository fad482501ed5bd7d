/*
 * Shows one inbox conversation as a row. The constructor reads the conversation's columns through
 * Column, fills the public fields and sets the name, last message, time, unread badge, mute icon
 * and profile image. Later, UpdateInboxControler, UpdateAck, MarkAsRead, Mute and UnMute change
 * what the row shows as events arrive. SetUnread keeps unreadCount, the unread flag, the badge and
 * the bold name in step. ShellCopy builds a fresh control from the same row and then copies the
 * live state onto it, because the row still holds the values from load time.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DorteVan.Data;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// One conversation row of the inbox, built from a row of the "conversations" table.
    /// </summary>
    public partial class UC_InboxControl : UserControl
    {
        public int id;
        public int other_user_id;
        public bool group;
        public string creator_id = string.Empty;
        public bool is_muted;
        public string mute_end_time = string.Empty;
        public string sub_type = string.Empty;
        public string is_default = string.Empty;
        public bool unread;
        public string Last_message_id = string.Empty;
        /// <summary>Unix time of the last activity; the paging cursor.</summary>
        public long Last_UpdateTime;

        /// <summary>
        /// Used to reach MainFrameControl.CurrentSite when telling the user's own messages from
        /// others, and passed on to copies.
        /// </summary>
        private UC_Inbox uC_Inbox;
        /// <summary>
        /// Kept so ShellCopy can rebuild the control from the same columns.
        /// </summary>
        private DataRow conversationRow;
        /// <summary>Longest last-message text shown.</summary>
        private int maxMessageLength;
        /// <summary>
        /// The base that UpdateInboxControler adds one to for each message from someone else.
        /// </summary>
        private int unreadCount;
        /// <summary>
        /// The last value given to SetProfileImage, reused by ShellCopy.
        /// </summary>
        private string profileImageURL = string.Empty;

        public UC_InboxControl(DataRow conversation, UC_Inbox uC_Inbox, int maxMessageLength)
        {
            InitializeComponent();
            this.uC_Inbox = uC_Inbox;
            this.conversationRow = conversation;
            this.maxMessageLength = maxMessageLength;
            try
            {
                // The id column is converted directly, so a missing or non-numeric id throws. The
                // catch then logs it, and every field set after this line keeps its default.
                id = Convert.ToInt32(conversation["id"]);
                // Only the text "true", in any case, makes a group; a missing column gives an
                // empty string and so false.
                group = Column(conversation, "is_group").ToLower() == "true";
                // TryParse leaves 0 when the column is empty or not a number.
                int.TryParse(Column(conversation, "other_user_id"), out other_user_id);
                name.Text = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Column(conversation, "name")));
                creator_id = Column(conversation, "creator_id");
                is_default = Column(conversation, "is_default");
                sub_type = Column(conversation, "sub_type");
                mute_end_time = Column(conversation, "mute_end_time");
                Last_message_id = Column(conversation, "last_message_id");
                // This is parsed before SetLastMessage because that method formats txtTime from
                // it; a value of 0 leaves the time blank.
                long.TryParse(Column(conversation, "updated_at"), out Last_UpdateTime);
                int.TryParse(Column(conversation, "unread_count"), out unreadCount);
                SetLastMessage(Helper.GetSpecialCharactersFromString(Column(conversation, "last_message")));
                SetUnread(unreadCount);
                if (Column(conversation, "is_muted").ToLower() == "true")
                    Mute();
                ImgStatus.Visibility = group ? Visibility.Collapsed : Visibility.Visible;
                // This must run after id and name.Text are set, because the placeholder initials
                // and colour come from them.
                SetProfileImage(Column(conversation, "photo"), group);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_InboxControl ctor = " + ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// The Contains check avoids the exception an unknown column name would raise, and DBNull
        /// also becomes an empty string, so callers never get null.
        /// </summary>
        private static string Column(DataRow row, string column)
        {
            if (row.Table.Columns.Contains(column) && row[column] != DBNull.Value)
                return Convert.ToString(row[column]);
            return string.Empty;
        }

        private void SetLastMessage(string text)
        {
            // With maxMessageLength 30, a 45-character text keeps its first 30 characters.
            if (text.Length > maxMessageLength)
                text = text.Substring(0, maxMessageLength);
            txtLastMessage.Text = text;
            // The format is a 12-hour time with AM/PM, followed by the abbreviated month and the
            // day.
            txtTime.Text = Last_UpdateTime > 0 ? UcNotificationFeedControl.GetDateTime(Last_UpdateTime).ToString("hh:mm tt, MMM dd") : string.Empty;
        }

        private void SetUnread(int count)
        {
            unreadCount = count;
            unread = count > 0;
            txtUnread.Text = count.ToString();
            // A count of 0 hides the badge and sets the name to normal weight; a count of 3 shows
            // "3" with the name in bold.
            UnreadBorder.Visibility = unread ? Visibility.Visible : Visibility.Collapsed;
            name.FontWeight = unread ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Shows a message sent or received in this conversation as its last one.
        /// </summary>
        public void UpdateInboxControler(MessageData message, bool isGroup)
        {
            try
            {
                // A message with neither a body nor an attachment name leaves the row unchanged.
                if (message == null || (string.IsNullOrEmpty(message.body) && string.IsNullOrEmpty(message.attachmentName)))
                    return;
                Last_message_id = message.id;
                // The arrival time is stored in seconds since the Unix epoch (UTC), not the
                // message's own time, and it also moves the paging cursor.
                Last_UpdateTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                string text = string.IsNullOrEmpty(message.body) ? message.attachmentName : message.body;
                // When there is no CurrentSite, isSelf is false, so the message counts as unread.
                bool isSelf = uC_Inbox.MainFrameControl.CurrentSite != null && message.from == uC_Inbox.MainFrameControl.CurrentSite.UserPrimaryID;
                if (isGroup && !isSelf && !string.IsNullOrEmpty(message.userName))
                    text = message.userName + ": " + text;
                SetLastMessage(text);
                // A new last message has not been acknowledged yet; UpdateAck shows the icon
                // again.
                ImgAck.Visibility = Visibility.Collapsed;
                // Only messages from others raise the unread count.
                if (!isSelf)
                    SetUnread(unreadCount + 1);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_InboxControl UpdateInboxControler = " + ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// The other user has read the last message.
        /// </summary>
        public void UpdateAck(AckNotificationEventArgs updateInformation)
        {
            ImgAck.Visibility = Visibility.Visible;
        }

        public void MarkAsRead()
        {
            SetUnread(0);
        }

        public void Mute()
        {
            is_muted = true;
            ImgMute.Visibility = Visibility.Visible;
        }

        public void UnMute()
        {
            is_muted = false;
            ImgMute.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Without an image URL the row shows the name's initials on a colour picked from the id.
        /// </summary>
        public void SetProfileImage(string Preview_URL, bool isGroup)
        {
            try
            {
                // A null URL is treated the same as an empty one.
                profileImageURL = Preview_URL ?? string.Empty;
                // Only a well-formed absolute URL loads an image; a relative or malformed value
                // falls back to the placeholder.
                if (profileImageURL != string.Empty && Uri.IsWellFormedUriString(profileImageURL, UriKind.Absolute))
                {
                    ImgProfile.Source = new BitmapImage(new Uri(profileImageURL, UriKind.Absolute));
                    ProfilePlaceHolder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ImgProfile.Source = null;
                    txtProfilePlaceHolder.Text = Helper.GetUserNameForPlaceHolder(name.Text, isGroup ? "groupchat" : "chat").ToUpper();
                    // The colour is the Helper.ProfilePlaceHolderGridColor entry at the index that
                    // Helper.getSumOfDigits returns for the id's text, turned into a brush from
                    // its string form.
                    ProfilePlaceHolder.Background = (Brush)new BrushConverter().ConvertFromString(Convert.ToString(Helper.ProfilePlaceHolderGridColor[Convert.ToInt16(Helper.getSumOfDigits(id.ToString()))]));
                    ProfilePlaceHolder.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_InboxControl SetProfileImage = " + ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// True when the last message holds the text, ignoring case.
        /// </summary>
        public bool ContaindSearch(string searchText)
        {
            // Only the last message text is searched, not the name. An empty search text matches
            // every row, because IndexOf returns 0 for it.
            return txtLastMessage.Text.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// A new row for the same conversation, showing what this one shows.
        /// </summary>
        public UC_InboxControl ShellCopy()
        {
            // The constructor shows the row's load-time values; the lines that follow overwrite
            // them with what this control shows now, such as an unread count raised by later
            // messages.
            UC_InboxControl copy = new UC_InboxControl(conversationRow, uC_Inbox, maxMessageLength);
            copy.Last_message_id = Last_message_id;
            copy.Last_UpdateTime = Last_UpdateTime;
            // This runs after Last_UpdateTime is copied, because SetLastMessage formats the time
            // from it.
            copy.SetLastMessage(txtLastMessage.Text);
            copy.SetUnread(unreadCount);
            copy.ImgAck.Visibility = ImgAck.Visibility;
            copy.ImgStatus.Source = ImgStatus.Source;
            if (is_muted) copy.Mute(); else copy.UnMute();
            copy.SetProfileImage(profileImageURL, group);
            return copy;
        }
    }
}
