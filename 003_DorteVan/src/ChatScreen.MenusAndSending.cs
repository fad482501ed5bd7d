/*
 * Runs the chat screen's menu commands, file drag-and-drop, outgoing chat-state notices and
 * file-upload progress, mostly by forwarding to helper objects such as menuActions,
 * sub_ChatScreen, chatScreen_AckMessage and uploadChatFile_Media after a null check. Compose,
 * paused, inactive and file-clicked notices are built with CreateChatMessage, encoded by
 * PulseRequestEncoder and handed to ChatEngine.SendChatMessage, and the shared isTyping flag
 * limits compose notices to one per typing run. Dropped files collect in listFileToUpload,
 * UpdataChatFile turns each into a send control plus an upload job, and worker_ProgressChanged
 * tracks the combined progress, starts the next job from uploadQueue and sends yetToBeSentMessages
 * once uploads end or are cancelled. SubscribeForChatEvents attaches the ack, message and presence
 * handlers to ChatEngine, and UnSubscribeForChatEvents detaches them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.Data;
using SeldaTra;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using DataObject = System.Windows.DataObject;
using ListBox = System.Windows.Controls.ListBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Panel = System.Windows.Controls.Panel;
using RichTextBox = System.Windows.Controls.RichTextBox;
using ToolTip = System.Windows.Controls.ToolTip;

namespace DorteVan
{
    public partial class ChatScreen : UserControl, INotifyPropertyChanged
    {

         /// <summary>
         /// A System.Timers timer raises Elapsed on a thread-pool thread, so the hide is marshalled
         /// to the Dispatcher; touching TypingGrid directly from here would throw a cross-thread
         /// exception.
         /// </summary>
         private void inactiveDisplayTypingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if ((TypingGrid.Visibility == Visibility.Visible))
                {
                    TypingGrid.Visibility = Visibility.Hidden;

                }
            }));
            
        }

      /// <summary>
      /// The clicked item's DataContext decides the action: the "#NEWUSER#" entry switches the
      /// header into add-colleague mode, and any other UserData opens a one-to-one "chat" with that
      /// user through the colleagues list control.
      /// </summary>
      private void MembersList_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = e.OriginalSource as MenuItem;
            if (item != null)
            {
                UserData objAC = item.DataContext as UserData;
                if (objAC != null)
                {
                    // Return early so none of the chat-opening code runs for this entry; the
                    // header grids are swapped to show the add-colleague close and tick controls.
                    if (objAC.id == "#NEWUSER#")
                    {
                        gridHeader.Visibility = Visibility.Collapsed;
                        gridNewHeader.Visibility = Visibility.Visible;
                        addColleaguecloseGrid.Visibility = Visibility.Visible;
                        addColleagueTickGrid.Visibility = Visibility.Visible;
                        return;
                    }
                    else
                    {
                        // The conversation is created with an empty id and only carries the user
                        // id, name and type, so InitiliazeChatScreen must look up or create the
                        // actual conversation itself.
                        ConversationData conversation = new ConversationData(string.Empty);
                        conversation.userID = objAC.id;
                        conversation.userName = objAC.name;
                        conversation.type = "chat";
                        MainFrameControl.chatColleaguesListControl.InitiliazeChatScreen(conversation);
                    }
                }
            }
        }
        private void mnuCopyChat_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the copy-icon handler; it is passed null sender and args, so that handler
            // must not read either of them.
            imgCopyChat_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// Like the other menu handlers below, this only forwards to menuActions and does nothing
        /// while menuActions is null.
        /// </summary>
        private void mnuDeleteConv_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.DeleteConv();
            }
        }
        private void mnuFollow_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.FollowClick();
            }
        }

        /// <summary>
        /// Opens an https address built from the current site's host, a huddles path and the
        /// conversation id with the system's default handler; any failure, including a null site or
        /// conversation, is caught and logged.
        /// </summary>
        private void mnuHuddle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string url = "https://" + MainFrameControl.CurrentSite.URL + "/huddles/" + conversation.id;
                Process.Start(url);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("mnuHuddle_Click " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        private void mnuLeaveChat_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.LeaveClick(sender, e);
            }
        }

        private void mnuMuteConvo_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.MuteConvo(sender, e);
            }
        }

        public void mnuRefreshChat_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.RefreshChat(sender, e);
            }
        }
        private void mnuRenameChat_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.RenameChat(sender, e);
            }
        }

        private void mnuSetGroupPicture_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.SetGroupPictureChat(sender, e);
            }
        }

        /// <summary>
        /// A failure inside SettingInvite is not rethrown; instead a "Fail to save settings."
        /// notice is shown and ChatMessageGridHideTimer is started so the notice later hides
        /// itself.
        /// </summary>
        private void mnuSettingInvite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (menuActions != null)
                {
                    menuActions.SettingInvite(sender, e);
                }
            }
            catch (Exception)
            {
                // BeginInvoke queues the UI update on the Dispatcher, so the notice appears after
                // this handler returns rather than inside it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    setTeamMemberBackground(false);
                    gridChatMessage.Visibility = Visibility.Visible;
                    txtChatMessage.Text = "Fail to save settings.";
                    ChatMessageGridHideTimer.Start();
                }));
            }
        }

        /// <summary>
        /// Removes team chips one at a time: each pass looks only at the item at index 0, removes
        /// it if it is a ComposeTeamControl and then calls itself again; once index 0 is empty or
        /// not a chip, the close button is hidden and focus returns to the autocomplete box.
        /// </summary>
        private void newHeadercloseGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool checkteamexist = false;
            // The loop body always breaks on its first pass, so only index 0 is ever examined; an
            // empty list skips the loop and falls through to the hide branch.
            for (int i = 0; i < colleagueListBox.Items.Count; i++)
            {
                ComposeTeamControl remove = colleagueListBox.Items[i] as ComposeTeamControl;
                if (remove == null)
                    break;
                RemoveTeamControl(remove);
                checkteamexist = true;
                break;
            }
            if (checkteamexist)
                newHeadercloseGrid_MouseLeftButtonDown(null, null);
            else
            {
                newHeadercloseGrid.Visibility = Visibility.Collapsed;
                FocusAutocompletebox();
            }
        }

        /// <summary>
        /// Only text pastes set IsPasteDone; pastes with no text format leave the flag unchanged.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            bool isText = e.SourceDataObject.GetDataPresent(DataFormats.Text, true);
            if (!isText) return;
            string text = e.SourceDataObject.GetData(DataFormats.Text) as string;
            IsPasteDone = true;
        }

        /// <summary>
        /// Detaches itself from the profile window before clearing MainFrameControl's reference, so
        /// the closed window no longer keeps this screen reachable through the event.
        /// </summary>
        public void profile_Closed(object sender, EventArgs e)
        {
            if (MainFrameControl.OtherUserProfileWindow != null)
            {
                MainFrameControl.OtherUserProfileWindow.Closed -= profile_Closed;
            }

            MainFrameControl.OtherUserProfileWindow = null;
        }

        /// <summary>
        /// Leaves rename mode by restoring the normal header: the info grid returns, the edit grid
        /// collapses, and the member menu, view-members entry, more menu and close button become
        /// usable again.
        /// </summary>
        private void renameConvCloseGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            setTeamMemberBackground(false);
            gridUserEditInfo.Visibility = Visibility.Collapsed;
            gridUserInfo.Visibility = Visibility.Visible;
            gridMemberMenu.IsEnabled = true;
            mnuViewMembers.IsEnabled = true;
            gridMoreMenu.Visibility = Visibility.Visible;
            closeGrid.Visibility = Visibility.Visible;
        }

        private void renameConvGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.RenameConv(sender, e);
            }
        }
        /// <summary>
        /// Queues every dropped path that is not a directory for upload and creates its upload
        /// control, then calls HandleChatFiles once for the whole batch; nothing is accepted while
        /// the conversation's userID is "#NEW#".
        /// </summary>
        private void ReteriveDropData(IDataObject e)
        {
            if (conversation.userID == "#NEW#")
            {
                return;
            }
            DataObject dataObject = e as DataObject;
            if (dataObject.ContainsFileDropList())
            {
                StringCollection files = dataObject.GetFileDropList();
                StringBuilder builder = new StringBuilder();
                string filepath;
                foreach (string file in files)
                {
                    // Folders are skipped rather than expanded, so dropping a folder together with
                    // two files queues only the two files.
                    if (!Directory.Exists(file))
                    {
                        filepath = file;
                        listFileToUpload.Add(filepath);
                        CreteUploadControl(filepath);
                    }
                }
                HandleChatFiles(true);
            }
        }

        private void SendChatMessage()
        {
            if (handleConversationcs != null)
            {
                handleConversationcs.SendChatMessage();
            }
        }

        /// <summary>
        /// Sends at most one compose notice per typing run: isTyping stays true until
        /// SendPausedMessage or SendInactiveMessage clears it, so repeated calls meanwhile send
        /// nothing; conversations with an empty id never send one.
        /// </summary>
        private void SendComposeMessage()
        {
            if ((isTyping != true) && (conversation.id != string.Empty))
            {
                isTyping = true;
                // The arguments false, false and an empty string are the same ones the paused,
                // inactive and file-clicked notices use to build a bare notice addressed to this
                // conversation.
                MessageData message = CreateChatMessage(false, false, "");
                string composeMessageRequest = PulseRequestEncoder.CreateComposeMessageRequest(message);
                ChatEngine.SendChatMessage(composeMessageRequest);
            }
        }

        /// <summary>
        /// Tells the conversation which attachment was opened; the work is queued on the Dispatcher
        /// so it can be called from any thread, and it is skipped when there is no conversation or
        /// its id is empty.
        /// </summary>
        private void SendFileClickedMessage(string attachmentName)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if ((conversation != null) && (conversation.id != string.Empty))
                {
                    MessageData message = CreateChatMessage(false, false, "");
                    if (message != null)
                    {
                        message.attachmentName = attachmentName;
                        string fileClickedMessageRequest = PulseRequestEncoder.CreateFileClickedMessageRequest(message);
                        ChatEngine.SendChatMessage(fileClickedMessageRequest);
                    }
                }
            }));
        }

        /// <summary>
        /// Unlike the paused notice, this uses Dispatcher.Invoke, so the caller waits until the
        /// notice is sent and isTyping is cleared; exceptions are logged, not rethrown.
        /// </summary>
        public void SendInactiveMessage()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if ((conversation != null) && (conversation.id != string.Empty))
                    {
                        MessageData message = CreateChatMessage(false, false, "");
                        if (message != null)
                        {
                            string inactiveMessageRequest = PulseRequestEncoder.CreateInactiveMessageRequest(message);
                            ChatEngine.SendChatMessage(inactiveMessageRequest);
                        }
                        // isTyping is reset even if CreateChatMessage returned null, so the next
                        // keystroke can start a new compose notice.
                        isTyping = false;
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ChatScreen.cs - SendInactiveMessage - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
                }
            }));
        }
        /// <summary>
        /// Queued on the Dispatcher; clears isTyping so the next keystroke sends a fresh compose
        /// notice through SendComposeMessage.
        /// </summary>
        private void SendPausedMessage()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if ((conversation != null) && (conversation.id != string.Empty))
                {
                    MessageData message = CreateChatMessage(false, false, "");
                    if (message != null)
                    {
                        string pausedMessageRequest = PulseRequestEncoder.CreatePausedMessageRequest(message);
                        ChatEngine.SendChatMessage(pausedMessageRequest);
                    }
                    isTyping = false;
                }
            }));
        }
        /// <summary>
        /// Builds the outgoing message for one uploaded file, adds it to the chat list and to the
        /// conversation, and returns its send control with the file up/down icon hidden; it returns
        /// null when the encoder gives no request or no control is produced.
        /// </summary>
        private UC_ChatSendMessageControl SendUploadChatMessage(string PreviewURL, string text = "", bool WithOutText = false)
        {
            MessageData Message = CreateChatMessage(true, false, string.Empty, WithOutText);
            Message.preview_small = PreviewURL;
            Message.subType = "UFO";
            Message.contentType = "Sendimage";
            Message.body = text;
            // The extension check is made case-insensitive by upper-casing, so "design.psd" and
            // "DESIGN.PSD" both get the "Sendpsd" content type, while any other file stays
            // "Sendimage".
            if (Path.GetExtension(PreviewURL).ToUpper().Equals(".PSD"))
            {
                Message.contentType = "Sendpsd";
            }
            // The encoded request is only checked for null here; the message is added to the list
            // and the conversation only when encoding succeeds.
            string message = PulseRequestEncoder.CreateMessageRequest(Message);
            if (message != null)
            {
                object chatMessageControl = UpdateChatMessage(Message, false);
                conversation.AddMessage(Message);
                if (chatMessageControl != null)
                {
                    ((UC_ChatSendMessageControl)(chatMessageControl)).imgfileupdown.Visibility = Visibility.Hidden;
                    return (UC_ChatSendMessageControl)chatMessageControl;
                }
            }
            return null;
        }

        /// <summary>
        /// Flushes messages held back while uploads ran: each is re-addressed to the current
        /// conversation id before encoding, and the whole list is cleared afterwards, so a message
        /// whose encoding returns null is dropped rather than kept.
        /// </summary>
        public void SendYetToBeSentMessages()
        {
            if ((conversation != null) && (conversation.id != string.Empty))
            {
                foreach (MessageData message in yetToBeSentMessages)
                {
                    message.to = conversation.id;
                    string pulseMessageRequest = PulseRequestEncoder.CreateMessageRequest(message);
                    if (pulseMessageRequest != null)
                    {
                        ChatEngine.SendChatMessage(pulseMessageRequest);
                    }
                }
                yetToBeSentMessages.Clear();
            }
        }

        public void SetBottomMenuItem(MenuItem mnu)
        {
                mnu.Style = (Style)MainFrameControl.FindResource("SimpleBottomMenuItem");
        }

        public void SetTopMenuItem(MenuItem mnu)
        {
                mnu.Style = (Style)MainFrameControl.FindResource("SimpleTopMenuItem");
        }

        /// <summary>
        /// Fills a typing indicator with the sender's name and picture; nothing happens while the
        /// colleagues list control is null, and the time text is set only when isTypedMessage is
        /// false.
        /// </summary>
        public void setChatMessageControl(MessageData pmessage, TypingControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage = false)
        {
            try
            {
                if (null == MainFrameControl.chatColleaguesListControl)
                {
                    return;
                }
                pucChatMessageControl.RecieveMessageGrid.Visibility = Visibility.Visible;
                pucChatMessageControl.txtchatUseName.Text = pmessage.userName;
                setProfileImageOrPlaceHolderForTypingControl(pucChatMessageControl, pmessage);
                if (!isTypedMessage)
                {
                    // msgID is parsed as a long and divided by 1000 with integer division before
                    // conversion, so a msgID of 5123 is passed on as 5; a non-numeric msgID
                    // throws, and the catch below logs it.
                    pucChatMessageControl.txtchatReceiveTime.Text = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(pmessage.msgID) / 1000), false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.cs - setChatMessageControl - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        private void setProfileImageOrPlaceHolderForTypingControl(TypingControl pucChatMessageControl, MessageData pmessage)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetProfileImageOrPlaceHolderForTypingControl(pucChatMessageControl, pmessage);
            }
        }
        /// <summary>
        /// Keeps the earlier-messages control at the top of ChatListBox: the first one found is
        /// taken out, made visible and reinserted at index 0; if none exists, a new one is created
        /// and stored in ucChatPreviousMessageControl.
        /// </summary>
        public void SetChatPreviousMessageControl()
        {
            bool previousMessageControlFound = false;
            for (int i = 0; i < ChatListBox.Items.Count; ++i)
            {
                UC_ChatPreviousMessageControl ucChatPreviousMessageControlFound = ChatListBox.Items[i] as UC_ChatPreviousMessageControl;
                if (null != ucChatPreviousMessageControlFound)
                {
                    // Removing before inserting avoids placing the same element in the list twice,
                    // which a WPF ItemsControl does not allow.
                    ChatListBox.Items.Remove(ucChatPreviousMessageControlFound);
                    ucChatPreviousMessageControlFound.SetVisible();
                    ChatListBox.Items.Insert(0, ucChatPreviousMessageControlFound);
                    previousMessageControlFound = true;
                    break;
                }
            }
            if (!previousMessageControlFound)
            {
                ucChatPreviousMessageControl = new UC_ChatPreviousMessageControl(this);
                ucChatPreviousMessageControl.SetVisible();
                ChatListBox.Items.Insert(0, ucChatPreviousMessageControl);
            }
        }

        public void setComposeOrPausedActivity(MessageNotificationEventArgs updateInformation, double pOpacity)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetComposeOrPausedActivity(updateInformation, pOpacity);
            }
        }

        public void setInactiveActivity(MessageNotificationEventArgs updateInformation)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetInactiveActivity(updateInformation);
            }
        }

        public void setMessageStatusToSeen(string messagedID)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.SetMessageStatusToSeen(messagedID);
            }
        }

        public void setPresenceImagetoControl(System.Windows.Controls.Image image, string presence_id, string presence_string)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetPresenceImagetoControl(image, presence_id, presence_string);
            }
        }
        /// <summary>
        /// Exceptions from the receive-control helper are logged with the message text only and not
        /// rethrown, so one bad message does not stop the caller.
        /// </summary>
        public void setReceiveChatMessageControl(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage = false)
        {
            try
            {
                if (receiveChatMessageControl != null)
                {
                    receiveChatMessageControl.SetReceiveChatMessageControl(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setReceiveChatMessageControl" + ex.Message, LoggingLevel.Error);
            }
        }
        public void setSendChatMessageControl(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage = false)
        {
            if (sendChatMessageControl != null)
            {
                sendChatMessageControl.SetSendChatMessageControl(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
            }
        }

        public void SetSimpleMenuItem(MenuItem mnu)
        {
            mnu.Style = (Style)MainFrameControl.FindResource("SimpleMenuItem");
        }

        /// <summary>
        /// Copies the body and the message id onto the system-message control; the id lets later
        /// lookups find the control by message.
        /// </summary>
        public void setSystemMessageControl(MessageData message, UC_ChatSystemMessageControl ucSystemMessageControl)
        {
            ucSystemMessageControl.txtblkSystemMessage.Text = message.body;
            ucSystemMessageControl.MsgId = message.msgID;
        }
        /// <summary>
        /// Switches a team member row to its placeholder look; the DataRow must have
        /// gridProfilePlaceHolderColor and ProfileNameForPlaceholder columns, otherwise the indexer
        /// throws ArgumentException.
        /// </summary>
        public void setTeamMemberGridPlaceHolder(TeamOrFollowersList Teamemberitem, DataRow dataRow)
        {
            Teamemberitem.gridProfileImageVisibility = "Collapsed";
            Teamemberitem.gridProfilePlaceHolderVisibility = "Visible";
            Teamemberitem.borderPlaceHolderColor = dataRow["gridProfilePlaceHolderColor"].ToString();
            Teamemberitem.profileName = dataRow["ProfileNameForPlaceholder"].ToString();
        }

        /// <summary>
        /// endTime must be in the exact yyyy-MM-dd HH:mm:ss form, otherwise ParseExact throws a
        /// FormatException that is not caught here; a parsed value is shown as an abbreviated
        /// month, day and 12-hour time with AM or PM, and is also kept in the time field.
        /// </summary>
        public void setToolTipForMute(string endTime)
        {
            // A null or empty end time means no end is known, so the tooltip only says the
            // conversation is muted.
            if (endTime != string.Empty && endTime != null)
            {
                DateTime muteendtime = DateTime.ParseExact(endTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                time = muteendtime.ToString("MMM d, h:mm tt");
                imageMute.ToolTip = string.Format("This conversation is muted until {0}", time);
            }
            else
            {
                imageMute.ToolTip = "This conversation is muted";
            }
        }

        public void setVideoThumbnailForControl(object pucChatMessageControl, MessageData pmessage, bool isSent)
        {
            try
            {
                if (setVideoThumbnailControl != null)
                {
                    setVideoThumbnailControl.SetVideoThumbnailForcontrol(pucChatMessageControl, pmessage, isSent);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setVideoThumbnailForControl " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Closes the popup when called without a control; with a control it opens the popup next
        /// to that chip's close button only when colleagueListBox holds exactly two items, the
        /// popup is not already open and the conversation is not a "groupchat".
        /// </summary>
        public void ShowTeamChatTooltipPopup(ComposeTeamControl teamControl = null)
        {
            if (teamControl == null)
            {
                TeamChatTooltipPopup.IsOpen = false;
            }
            if (teamControl != null)
            {
                // Items.Count minus one equals one only when Count is 2, so with three items the
                // popup stays as it was.
                if ((this.colleagueListBox.Items.Count - 1).Equals(1) && !TeamChatTooltipPopupIsOpen && conversation.type != "groupchat")
                {
                    TeamChatTooltipPopup.PlacementTarget = teamControl.imgCloseGrid;
                    TeamChatTooltipPopup.IsOpen = true;
                }
            }
            // The flag is copied from the popup itself after every call, so it matches the real
            // state even when neither branch changed it.
            TeamChatTooltipPopupIsOpen = TeamChatTooltipPopup.IsOpen;
        }
        /// <summary>
        /// Removing each handler before adding it keeps a single subscription when this runs more
        /// than once; removing a handler that was never added is a no-op for C# events.
        /// </summary>
        private void SubscribeForChatEvents()
        {
            ChatEngine.AckRecieveEvent -= ChatEngine_ackRecieveEvent;
            ChatEngine.MessageRecieveEvent -= ChatEngine_messageRecieveEvent;
            ChatEngine.PresenceRecieveEvent -= ChatEngine_presenceRecieveEvent;

            ChatEngine.AckRecieveEvent += ChatEngine_ackRecieveEvent;
            ChatEngine.MessageRecieveEvent += ChatEngine_messageRecieveEvent;
            ChatEngine.PresenceRecieveEvent += ChatEngine_presenceRecieveEvent;
        }

        private void totalFilesProgressBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void TypingGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
          
        }

        private void unmuteConvo_Click(object sender, RoutedEventArgs e)
        {
            gridUnMuteConvo_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// Must be called when the screen goes away, since ChatEngine's events otherwise keep a
        /// reference to this screen and keep delivering to it.
        /// </summary>
        public void UnSubscribeForChatEvents()
        {
            ChatEngine.AckRecieveEvent -= ChatEngine_ackRecieveEvent;
            ChatEngine.MessageRecieveEvent -= ChatEngine_messageRecieveEvent;
            ChatEngine.PresenceRecieveEvent -= ChatEngine_presenceRecieveEvent;
        }
        /// <summary>
        /// Sends every file in listFileToUpload: each gets a send control from
        /// SendUploadChatMessage and an upload job, and the text goes only with the first file,
        /// e.g. three files with "hi" send "hi", then empty, then empty.
        /// </summary>
        public void UpdataChatFile(string text = "", bool WithOutText = false)
        {
            string messagebody = string.Empty;
            if (text != string.Empty)
                messagebody = text;
            if (listFileToUpload != null)
            {
                for (int i = 0; i < listFileToUpload.Count; i++)
                {
                    try
                    {
                        // If SendUploadChatMessage returns null, reading FileControl throws and
                        // the catch below logs the path and moves on to the next file.
                        UC_ChatSendMessageControl sendctrl = SendUploadChatMessage(listFileToUpload[i], messagebody, WithOutText);
                        // A null FileControl.Tag selects the image-style refresh icon; any tag
                        // selects the file-style one, matching the two progress layouts in
                        // worker_ProgressChanged.
                        if (sendctrl.FileControl.Tag == null)
                        {
                            sendctrl.imguploadRefreshSend.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            sendctrl.fileimgRefreshSend.Visibility = System.Windows.Visibility.Visible;
                        }
                        FileUploadInfo info = new FileUploadInfo(listFileToUpload[i], conversation.id, MainFrameControl.CurrentSite.UserPrimaryID, MainFrameControl.CurrentSite.UserName, sendctrl, IsAcknowledgementRequired, AcknowledgementType);
                        UploadChatFile(info, messagebody);
                        messagebody = string.Empty;
                        // The analytics dimension is set per file before the event is logged, so
                        // each "Attachment Sent" event is tagged as a new, team or one-to-one
                        // chat; other conversation types leave the previous value in place.
                        if (conversation.userID == "#NEW#")
                        {
                            SeldaTra.GoogleAnalyticsLogger.SetCustomDimension(1, "New Chat");
                        }
                        else
                        {
                            switch (conversation.type)
                            {
                                case "groupchat":
                                    SeldaTra.GoogleAnalyticsLogger.SetCustomDimension(1, "Team Chat");
                                    break;

                                case "chat":
                                    SeldaTra.GoogleAnalyticsLogger.SetCustomDimension(1, "1-1 Chat");
                                    break;
                            }
                        }

                        // The file extension is logged as the event label, e.g. ".pdf".
                        SeldaTra.GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", System.IO.Path.GetExtension(info.FilePath));
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("UpdataChatFile " + ex.Message + " :: " + listFileToUpload[i].ToString(), LoggingLevel.Error, null, true);
                    }
                }
            }
        }
        private void UpdateAckStatus(AckData ack)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.UpdateAckStatus(ack);
            }
        }

        /// <summary>
        /// Returns the control the helper added or updated, or null when updateChatMessage is not
        /// set; it also triggers the one-time colleague-list check on every call.
        /// </summary>
        public object UpdateChatMessage(MessageData message, bool isSent = false)
        {
            object chatMessageControl = null;
            if (updateChatMessage != null)
            {
                chatMessageControl = updateChatMessage.UpdateChatMessageInList(message, isSent);
                CheckisUnfollowUser(chatMessageControl);
            }
            return chatMessageControl;
        }
        /// <summary>
        /// Runs its check only once per screen because checkUnfollow is set before the lookup; when
        /// no matching row is found, the chat list is rebuilt on a new thread.
        /// </summary>
        private void CheckisUnfollowUser(object sendorreceivecontrol)
        {
            try
            {
                if (!checkUnfollow)
                {
                    checkUnfollow = true;
                    List<DataRow> datarow = GetDataRowfromMasterorColleaguesList();
                    if (datarow.Count == 0)
                    {
                        lthrThread = new Thread(() =>
                        {
                            SeldaTra.Helper.WriteToLogFile("CheckisUnfollowUser Not present in chatColleagueMasterList", LoggingLevel.Error, null, true);
                            MainFrameControl.chatColleaguesListControl.createChatList(conversation.type, this);
                        });
                        // The thread is set to STA because WPF objects can only be created on
                        // single-threaded apartment threads.
                        lthrThread.SetApartmentState(ApartmentState.STA);
                        lthrThread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CheckisUnfollowUser " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        public void AddItemToChatList(UC_ChatSendMessageControl ucChatsendMessageControl) 
        {
            try
            {
                this.ChatListBox.Items.Add(ucChatsendMessageControl);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddItemToChatList Ex_::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        public void UpdateChatMessages(List<MessageData> messages)
        {
            if (updateChatMessages != null)
            {
                updateChatMessages.UpdateChatMessagesList(messages);
            }
        }

        /// <summary>
        /// Matches list rows by reference: DataContext is typed as object, so == compares
        /// references, and only the row bound to this exact UserData instance has its presence icon
        /// updated.
        /// </summary>
        private void UpdatePresence(UserData user)
        {
            foreach (UC_TeamMemberControl Teamemberlistitem in btnTeamList.lbMemberList.Items)
            {
                if (Teamemberlistitem != null)
                {
                    if (Teamemberlistitem.DataContext != null)
                    {
                        if (Teamemberlistitem.DataContext == user)
                        {
                            setPresenceImagetoControl(Teamemberlistitem.imgPresence, user.presence_option_id, user.presence_string);
                            break;
                        }
                    }
                }
            }
        }
       

        /// <summary>
        /// Copies the new status and option onto the matching member before refreshing that
        /// member's row; for a one-to-one chat whose userID matches the sender, the header presence
        /// is updated too, using the sender name after URI unescaping and special-character
        /// handling.
        /// </summary>
        private void UpdatePresenceStatus(PresenceData presence)
        {
            if (conversation != null)
            {
                if (conversation.members != null && conversation.members.Count > 0)
                {
                    foreach (UserData member in conversation.members)
                    {
                        if (member.id == presence.from)
                        {
                            member.presence_string = presence.status;
                            member.presence_option_id = presence.show;
                            UpdatePresence(member);
                            break;
                        }
                    }
                }
                if (conversation.userID == presence.from)
                {
                    setPresenceImage(presence.status, Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(presence.userName)), true, presence.activeAt, "#");
                }
            }
        }

        private void UploadChatFile(FileUploadInfo info, string body)
        {
            if (uploadChatFile_Media != null)
            {
                uploadChatFile_Media.UploadChatFile(info, body);
            }
        }
        private void UploadFile(FileUploadInfo info)
        {
            if (uploadChatFile_Media != null)
            {
                uploadChatFile_Media.UploadFile(info, string.Empty);
            }
        }

        /// <summary>
        /// Blocks drops when the document store is BOX and the account reports it is not logged in
        /// there, showing a message instead; otherwise the dropped data goes to ReteriveDropData.
        /// </summary>
        private void Window_Drop(object sender, System.Windows.DragEventArgs e)
        {
            {
                AccountConfiguration acfg = new AccountConfiguration(false);
                var box = acfg.GetDocumentDetails();
                if (box != null)
                {
                    if (box.storage_location.ToUpper() == "BOX")
                    {
                        if (box.user_logged_into_box.ToUpper() == "FALSE")
                        {
                            SeldaTra.ConnectorHelper.ShowMessage(SeldaTra.Constants.LOGINBOX, "Office Chat", "OK", "Question", MainFrameControl.tabchatscreen);
                            return;
                        }
                    }
                }
                ReteriveDropData(e.Data);
            }
        }

        /// <summary>
        /// Runs on the Dispatcher and sums the progress of all files: each report adds the change
        /// from the previous percentage to totalFilesProgressBar, so with Maximum 200 and reports
        /// of 30, 70 and 100 for the first file, the bar reaches 100, and a next file reporting 20
        /// brings it to 120.
        /// </summary>
        public void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsuploadisinProcess = true;
                // A percentage of 100 is left over from the finished file, so it is reset to 0
                // here before the next file's first report is added; without this that report
                // would be subtracted.
                if (prevPercentage == 100)
                {
                    prevPercentage = 0;
                }
                // On cancel, the worker is asked to stop, pending jobs are dropped, the bar is
                // reset and held-back messages are sent.
                if (isUploadCancel)
                {
                    BackgroundWorker worker = sender as BackgroundWorker;
                    if (worker != null)
                        worker.CancelAsync();

                        uploadQueue.Clear();
                    
                    ProgressBarGrid.Visibility = System.Windows.Visibility.Hidden;
                    totalFilesProgressBar.Value = 0;
                    totalFilesProgressBar.Maximum = 0;
                    UploadTimeBlock.Text = string.Empty;
                    isUploadCancel = false;
                    IsuploadisinProcess = false;
                    SendYetToBeSentMessages();
                }
                else
                {

                    UC_ChatSendMessageControl ctrl = null;
                    if (currentqinfo != null)
                    {
                        ctrl = currentqinfo.SendMessageControl as UC_ChatSendMessageControl;
                        // A null FileControl.Tag shows the image progress bar; otherwise the file
                        // progress border is used, the same split as UpdataChatFile.
                        if (ctrl.FileControl.Tag == null)
                        {
                            ctrl.SendProgressBar.Visibility = System.Windows.Visibility.Visible;
                            ctrl.imageProgressBar.Value = e.ProgressPercentage;
                        }
                        else
                        {
                            ctrl.brderfilepogress.Visibility = System.Windows.Visibility.Visible;
                            ctrl.fileProgressBar.Value = e.ProgressPercentage;
                        }
                    }
                    totalFilesProgressBar.Value = totalFilesProgressBar.Value + (e.ProgressPercentage - prevPercentage);
                    prevPercentage = e.ProgressPercentage;
                    // Reaching Maximum means all files are done, so the bar is hidden and reset
                    // and the held-back messages go out.
                    if (totalFilesProgressBar.Value == totalFilesProgressBar.Maximum)
                    {
                        ProgressBarGrid.Visibility = System.Windows.Visibility.Hidden;
                        totalFilesProgressBar.Value = 0;
                        totalFilesProgressBar.Maximum = 0;
                        IsuploadisinProcess = false;
                        UploadTimeBlock.Text = string.Empty;
                        SendYetToBeSentMessages();
                    }
                    else if (e.ProgressPercentage == 100)
                    {
                        if (uploadQueue.Count > 0)
                        {
                            IsuploadisinProcess = true;
                            currentqinfo = uploadQueue.Dequeue();
                            UploadFile(currentqinfo);
                        }
                    }
                    // The time estimate is recomputed from Maximum, Value and the start time on
                    // every report once any progress exists.
                    if (totalFilesProgressBar.Value > 0)
                    {
                        double[] value = { totalFilesProgressBar.Maximum, totalFilesProgressBar.Value };
                        UploadTimeBlock.Text = Helper.GetTotalTimeleftString(Helper.CalculateTotalFileDownloadTime(value, fileDownloadStartTime));
                    }
                }
            }));
        }

        #region Acknowledgement based events
        public string AcknowledgementType { get; set; }
        /// <summary>
        /// The setter also shows the acknowledgement icon, but only for the exact string "TRUE"
        /// (true.ToString().ToUpper()); "True" or "true" collapse it.
        /// </summary>
        public string IsAcknowledgementRequired
        {
            get { return _isAcknowledgementRequired; }
            set
            {
                _isAcknowledgementRequired = value;
                ImgAcknowledgementRequired.Visibility = _isAcknowledgementRequired == true.ToString().ToUpper() ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public void GetChatAcknowledgmentReport(object sender)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.GetChatAcknowledgmentReport(sender);
            }
        }

        public void SetAckedMsgReportStatus(MessageData message, UC_ChatSendMessageControl ucChatSendMessage)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.SetAckedMsgReportStatus(message, ucChatSendMessage);
            }
        }

        public void SetAckedMsgReportStatus(MessageData message, UC_ChatReceiveMessageControl ucChatReceiveMessage)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.SetAckedMsgReportStatus(message, ucChatReceiveMessage);
            }
        }

        public void ShowChatAcknowledgmentReportWindow(string lstrMessagesJson, object sender)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.ShowChatAcknowledgmentReportWindow(lstrMessagesJson, sender);
            }
        }

        /// <summary>
        /// Every column made here has the string data type, whatever name it is given.
        /// </summary>
        public DataColumn SetNewColumn(string pstrColumnName)
        {
            DataColumn col = new DataColumn(pstrColumnName);
            col.DataType = typeof(string);
            return col;
        }
        #endregion
        #region Event(Acknowledgement based)
        internal void ChatMessageControl_MessageTap(object sender, System.Windows.RoutedEventArgs e)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.ChatMessageControl_MessageTap(sender, e);
            }
        }

        /// <summary>
        /// Shows the spinner, then calls GetAcknowledgedData asynchronously through the delegate's
        /// BeginInvoke so the UI thread does not wait; the entered initials and the control's
        /// message id are passed along.
        /// </summary>
        internal void ChatMessageControlOnMessageInitialsEntered(object sender, RoutedEventArgs e)
        {
            UC_ChatReceiveMessageControl ucReceiveMessageControl = sender as UC_ChatReceiveMessageControl;

            if (ucReceiveMessageControl != null)
            {
                string pinitials = ucReceiveMessageControl.txtInitAckForMsgBody.Text;
                ucReceiveMessageControl.UCRecieveCircularProgressBar.Visibility = Visibility.Visible;
                DoWorkDelegateforAcknowledgedData ackInitdele = new DoWorkDelegateforAcknowledgedData(GetAcknowledgedData);
                ackInitdele.BeginInvoke(ucReceiveMessageControl.MsgId, pinitials, ucReceiveMessageControl, null, null);
                SeldaTra.GoogleAnalyticsLogger.LogEvent("Ack Message Acknowledged", "Initials based");
            }
        }

        public void GetAcknowledgedData(string pmsgID, string pinitials, UC_ChatReceiveMessageControl ucReceiveControl)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.GetAcknowledgedData(pmsgID, pinitials, ucReceiveControl);
            }
        }
        #endregion
    }
}
