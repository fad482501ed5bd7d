/*
 * Routes the chat engine's live messages to one open chat screen and updates that screen for each
 * kind. ChatEngine_messageRecieveEvent moves each message onto the screen's UI thread and drops
 * any message meant for another conversation. It then tries the kinds in a fixed order: typing or
 * paused notices, inactive notices, server refusals of this screen's own messages, the server's
 * copy of a message sent here, and finally new messages. ApplyTypedText keeps the typed-text
 * preview of each typist in step with the revisions carried by typing notices, and it reads and
 * updates the screen's currentRevision.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Live messages the chat engine hands a chat screen: typing notices (with the typed text in
    /// hyper real-time chat), delivery of the screen's own messages and messages from others.
    /// </summary>
    public class ChatScreen_ChatEngine
    {
        /// <summary>
        /// The screen whose conversation, controls and sent-message table every handler reads and
        /// updates.
        /// </summary>
        private ChatScreen chatScreen;

        public ChatScreen_ChatEngine(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        private bool IsForThisConversation(MessageData message)
        {
            ConversationData conversation = chatScreen.conversation;
            // A message belongs here when it is addressed to the conversation id. In a one-to-one
            // "chat" conversation it also belongs here when it comes from the other user to this
            // user's primary id. With no conversation or an empty id, nothing matches.
            return conversation != null && conversation.id != string.Empty &&
                   (message.to == conversation.id || (conversation.type == "chat" && message.from == conversation.userID && message.to == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID));
        }

        internal void ChatEngine_messageRecieveEvent(object sender, MessageNotificationEventArgs updateInformation)
        {
            MessageData message = updateInformation.message;
            // The handler touches WPF controls, so all work is queued on the screen's dispatcher,
            // and the engine's thread does not wait for it.
            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (chatScreen.MainFrameControl == null || !IsForThisConversation(message))
                    {
                        return;
                    }
                    // Decides whether a notice came from this user, whose own typing must not
                    // show, and whether a message may be one of this screen's pending sends.
                    bool fromMe = message.from == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID;
                    if (message.isCompose || message.isPaused)
                    {
                        if (!fromMe)
                        {
                            // A paused notice passes 0.5 and a composing notice passes 1.
                            chatScreen.setComposeOrPausedActivity(updateInformation, message.isPaused ? 0.5 : 1);
                            ApplyTypedText(message);
                        }
                        return;
                    }
                    if (message.isInactive)
                    {
                        if (!fromMe)
                        {
                            chatScreen.setInactiveActivity(updateInformation);
                        }
                        return;
                    }
                    UC_ChatSendMessageControl sent = null;
                    // Only this user's messages that carry an id can match an entry in
                    // sentMessages. Any other message of this user falls through and is shown as a
                    // new message.
                    if (fromMe && !string.IsNullOrEmpty(message.id))
                    {
                        chatScreen.sentMessages.TryGetValue(message.id, out sent);
                    }
                    // The error check comes before the delivery branch, so a refused message never
                    // gets the delivered mark.
                    if (!string.IsNullOrEmpty(message.error_code))
                    {
                        // The server refused a message of this screen.
                        if (sent != null)
                        {
                            sent.ShowMessageFailed();
                        }
                        return;
                    }
                    if (sent != null)
                    {
                        // The server's copy of a message sent here: it gets its id and the delivered mark.
                        sent.MsgId = message.msgID;
                        if (sent.Sentmessage != null)
                        {
                            sent.Sentmessage.msgID = message.msgID;
                        }
                        // The retry and close marks are hidden and the half-acknowledged mark is
                        // shown. Nothing is added to the conversation, because the message is
                        // already on screen.
                        sent.imgRefreshSend.Visibility = Visibility.Collapsed;
                        sent.imgChatClose.Visibility = Visibility.Collapsed;
                        sent.imgHalfAck.Visibility = Visibility.Visible;
                        return;
                    }
                    if (!fromMe)
                    {
                        // A real message from the other side makes the same call as an inactive
                        // notice.
                        chatScreen.setInactiveActivity(updateInformation);
                    }
                    chatScreen.currentMessage = message;
                    chatScreen.UpdateChatMessage(message, false);
                    chatScreen.conversation.AddMessage(message);
                    chatScreen.SetToolTipForTabItem(message);
                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown, so one bad message does not stop later
                    // ones.
                    Helper.WriteToLogFile("ChatScreen_ChatEngine ChatEngine_messageRecieveEvent " + ex.Message, LoggingLevel.Error);
                }
            }));
        }

        /// <summary>
        /// Hyper real-time chat: the change carried by a typing notice is applied to the text shown
        /// for that typist, in revision order.
        /// </summary>
        private void ApplyTypedText(MessageData message)
        {
            // Stale or repeated revisions are skipped. currentRevision is one value for the whole
            // screen, so a notice whose revision is at or below the highest one seen is ignored,
            // whoever sent it.
            if (!chatScreen.MainFrameControl.hyperRealTimeChat || string.IsNullOrEmpty(message.hyper_action) || message.hyper_revision <= chatScreen.currentRevision)
            {
                return;
            }
            chatScreen.currentRevision = message.hyper_revision;
            foreach (object child in chatScreen.TypingListBox.Children)
            {
                TypingControl typing = child as TypingControl;
                if (typing == null || typing.txtUserID.Text != message.from)
                    continue;
                // The "•••" placeholder stands for empty text, so edits apply to an empty string.
                string text = typing.txtReceiveBlock.Text == "•••" ? string.Empty : typing.txtReceiveBlock.Text;
                int from = Math.Max(0, Math.Min(message.hyper_from_offset, text.Length));
                // Offsets are clamped to the text. For example, with "hello", a from-offset of 2,
                // a delete count of 10 and the changeSet "y": from is 2, removed is min(10, 3) =
                // 3, and the result is "hey".
                int removed = Math.Max(0, Math.Min(message.hyper_delete_offset, text.Length - from));
                text = text.Remove(from, removed).Insert(from, message.hyper_changeSet ?? string.Empty);
                typing.txtReceiveBlock.Text = text.Length == 0 ? "•••" : text;
            }
        }
    }
}
