/*
 * Routes chat engine notifications (acknowledgements, sent messages and received messages) to the
 * matching rows of the inbox list. Each handler queues its work on the inbox control's Dispatcher
 * with BeginInvoke. The queued work uses the full inbox collection if it is non-null and has
 * items, and otherwise the unread-only collection. It filters rows by conversation id and passes
 * them to UpdateSendMessage or UpdateReceiveMessage. When no row matches, both helpers silently
 * refresh the inbox unless the unread-only menu item is checked. Errors are written to the log
 * file and not rethrown.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DorteVan
{
    #region InboxData
    /// <summary>
    /// Holds a DataSet and a firstTime flag that starts as false.
    /// </summary>
    public class InboxData
    {
        public DataSet dataSet;
        public bool firstTime = false;
    }
    #endregion

    /// <summary>
    /// Holds the event handlers the inbox uses to react to chat engine activity. Every handler
    /// reads its collections and controls through the shared InboxHelper.
    /// </summary>
    internal class InboxHelper_Message_Send_Receive
    {
        /// <summary>
        /// Shared helper that supplies uC_Inbox, both row collections and SilentRefreshChatInbox;
        /// all methods below reach the UI through it.
        /// </summary>
        private InboxHelper inboxHelper;

        /// <summary>
        /// Stores the helper without checking it. A null value makes each handler fail at its first
        /// access, and the outer catch logs that failure.
        /// </summary>
        public InboxHelper_Message_Send_Receive(InboxHelper inboxHelper)
        {
            this.inboxHelper = inboxHelper;
        }

        #region Events

        /// <summary>
        /// Applies a delivery or read acknowledgement to the one-to-one inbox rows of the
        /// acknowledged conversation.
        /// </summary>
        public void ChatEngine_ackRecieveEvent(object sender, AckNotificationEventArgs updateInformation)
        {
            try
            {
                // BeginInvoke only queues the lambda, so the outer try covers just the queuing.
                // Exceptions raised later on the UI thread are caught and logged by the inner try.
                inboxHelper.uC_Inbox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // The unread-only collection is searched only when the full collection is
                        // null or empty. If updateInformation or its ack is null, both conditions
                        // fail and nothing happens.
                        if (inboxHelper.inboxControlCollection != null && inboxHelper.inboxControlCollection.Count > 0 &&
                            updateInformation != null && updateInformation.ack != null)
                        {
                            // The query is lazy, so Convert.ToInt32 runs once per row while the
                            // foreach enumerates. For example, a conversation_id of "42" selects
                            // rows whose id is 42. A non-numeric id throws FormatException, which
                            // the inner catch logs.
                            IEnumerable<UC_InboxControl> queryInbox = inboxHelper.inboxControlCollection.Where(x => x.id == Convert.ToInt32(updateInformation.ack.conversation_id));
                            foreach (UC_InboxControl item in queryInbox)
                            {
                                // Group rows are skipped, so acknowledgements affect only
                                // one-to-one conversations.
                                if (item != null && item.group == false)
                                {
                                    // An ack updates a row only when it names that row's last
                                    // message, or when its id is the empty string, which matches
                                    // any such row. With Last_message_id "m7", an ack for "m7" is
                                    // applied and an ack for "m6" is ignored.
                                    if (item.Last_message_id.Equals(updateInformation.ack.id) || updateInformation.ack.id == "")
                                    {
                                        item.UpdateAck(updateInformation);
                                    }
                                }
                            }
                        }
                        else if (inboxHelper.inboxUnreadOnlyControlCollection != null && inboxHelper.inboxUnreadOnlyControlCollection.Count > 0
                            && updateInformation != null && updateInformation.ack != null)
                        {
                            // Repeats the same filtering and matching against the unread-only
                            // rows.
                            IEnumerable<UC_InboxControl> queryInbox = inboxHelper.inboxUnreadOnlyControlCollection.Where(x => x.id == Convert.ToInt32(updateInformation.ack.conversation_id));
                            foreach (UC_InboxControl item in queryInbox)
                            {
                                if (item != null && item.group == false)
                                {
                                    if (item.Last_message_id.Equals(updateInformation.ack.id) || updateInformation.ack.id == "")
                                    {
                                        item.UpdateAck(updateInformation);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngine_ackRecieveEvent = " + ex.Message);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngine_ackRecieveEvent = " + ex.Message);
            }
        }

        /// <summary>
        /// Updates inbox rows after the local user sends a message. Rows are matched on message.to,
        /// the recipient or group id.
        /// </summary>
        public void ChatEngineMessageSentEvent(object sender, MessageNotificationEventArgs updateInformation)
        {
            try
            {
                inboxHelper.uC_Inbox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (inboxHelper.inboxControlCollection != null && inboxHelper.inboxControlCollection.Count > 0
                            && updateInformation != null && updateInformation.message != null)
                        {
                            // "chat" and "groupchat" run the same query and both pass IsGroup
                            // false. Any other message type leaves the inbox untouched.
                            if (updateInformation.message.type == "chat")
                            {
                                IEnumerable<UC_InboxControl> queryInbox = inboxHelper.inboxControlCollection.Where(x => x.id == Convert.ToInt32(updateInformation.message.to));
                                UpdateSendMessage(queryInbox, updateInformation, false);
                            }
                            else if (updateInformation.message.type == "groupchat")
                            {
                                IEnumerable<UC_InboxControl> queryInbox = inboxHelper.inboxControlCollection.Where(x => x.id == Convert.ToInt32(updateInformation.message.to));
                                UpdateSendMessage(queryInbox, updateInformation, false);
                            }
                        }
                        else if (inboxHelper.inboxUnreadOnlyControlCollection != null && inboxHelper.inboxUnreadOnlyControlCollection.Count > 0
                            && updateInformation != null && updateInformation.message != null)
                        {
                            // Mirrors the branch above for the unread-only collection.
                            if (updateInformation.message.type == "chat")
                            {
                                IEnumerable<UC_InboxControl> queryInbox = inboxHelper.inboxUnreadOnlyControlCollection.Where(x => x.id == Convert.ToInt32(updateInformation.message.to));
                                UpdateSendMessage(queryInbox, updateInformation, false);
                            }
                            else if (updateInformation.message.type == "groupchat")
                            {
                                IEnumerable<UC_InboxControl> queryInbox = inboxHelper.inboxUnreadOnlyControlCollection.Where(x => x.id == Convert.ToInt32(updateInformation.message.to));
                                UpdateSendMessage(queryInbox, updateInformation, false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngineMessageSentEvent = " + ex.Message);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngineMessageSentEvent = " + ex.Message);
            }
        }

        /// <summary>
        /// Handles an incoming message. It may be another user's message, or an echo of the current
        /// user's own message coming back from the engine.
        /// </summary>
        public void ChatEngine_MessageRecieveEvent(object sender, MessageNotificationEventArgs updateInformation)
        {
            try
            {
                inboxHelper.uC_Inbox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        #region Check error code CONV_003
                        // Runs before the null checks below. If updateInformation or its message
                        // is null, CheckConv003 catches the resulting exception, logs it and
                        // returns false, and the conditions below then skip all processing. The
                        // return value is not used here.
                        CheckConv003(updateInformation);
                        #endregion

                        if (inboxHelper.inboxControlCollection != null && inboxHelper.inboxControlCollection.Count > 0
                           && updateInformation != null && updateInformation.message != null)
                        {
                            if (updateInformation.message.type == "chat")
                            {
                                // The conversation key comes from message.to for received chat
                                // messages too, the same field the sent handler uses.
                                int userId = Convert.ToInt32(updateInformation.message.to);
                                IEnumerable<UC_InboxControl> queryInbox = inboxHelper.inboxControlCollection.Where(x => x.id == userId);

                                // A message whose sender equals the current site's UserPrimaryID
                                // is the user's own message, so it is treated as sent. If
                                // uC_Inbox, MainFrameControl or CurrentSite is null, neither
                                // branch runs and the message is dropped.
                                if (inboxHelper.uC_Inbox != null &&
                                    inboxHelper.uC_Inbox.MainFrameControl != null &&
                                    inboxHelper.uC_Inbox.MainFrameControl.CurrentSite != null &&
                                    updateInformation.message.from == inboxHelper.uC_Inbox.MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    UpdateSendMessage(queryInbox, updateInformation, false);
                                }
                                else if (inboxHelper.uC_Inbox != null &&
                                    inboxHelper.uC_Inbox.MainFrameControl != null &&
                                    inboxHelper.uC_Inbox.MainFrameControl.CurrentSite != null &&
                                    updateInformation.message.from != inboxHelper.uC_Inbox.MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    // A message from another user updates its row as received.
                                    UpdateReceiveMessage(queryInbox, updateInformation, false);

                                    #region Flash window
                                    // Empty bodies update the row but never flash the window.
                                    if (!string.IsNullOrEmpty(updateInformation.message.body))
                                    {
                                        FlashMainWindow();
                                    }
                                    #endregion

                                }
                            }
                            else if (updateInformation.message.type == "groupchat")
                            {
                                // Group messages do not get the sender comparison. Every groupchat
                                // message, including the user's own, goes through the receive path
                                // with IsGroup true and may flash the window.
                                int userId = Convert.ToInt32(updateInformation.message.to);
                                IEnumerable<UC_InboxControl> queryInbox = inboxHelper.inboxControlCollection.Where(x => x.id == userId);
                                UpdateReceiveMessage(queryInbox, updateInformation, true);
                                #region Flash window
                                if (!string.IsNullOrEmpty(updateInformation.message.body))
                                {
                                    FlashMainWindow();
                                }
                                #endregion
                            }
                        }
                        else if (inboxHelper.inboxUnreadOnlyControlCollection != null && inboxHelper.inboxUnreadOnlyControlCollection.Count > 0
                            && updateInformation != null && updateInformation.message != null)
                        {
                            // Mirrors the chat and groupchat handling above for the unread-only
                            // collection.
                            if (updateInformation.message.type == "chat")
                            {
                                int userId = Convert.ToInt32(updateInformation.message.to);
                                IEnumerable<UC_InboxControl> queryInbox = inboxHelper.inboxUnreadOnlyControlCollection.Where(x => x.id == userId);
                                if (inboxHelper.uC_Inbox != null &&
                                    inboxHelper.uC_Inbox.MainFrameControl != null &&
                                    inboxHelper.uC_Inbox.MainFrameControl.CurrentSite != null &&
                                    updateInformation.message.from == inboxHelper.uC_Inbox.MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    UpdateSendMessage(queryInbox, updateInformation, false);
                                }
                                else if (inboxHelper.uC_Inbox != null &&
                                    inboxHelper.uC_Inbox.MainFrameControl != null &&
                                    inboxHelper.uC_Inbox.MainFrameControl.CurrentSite != null &&
                                    updateInformation.message.from != inboxHelper.uC_Inbox.MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    UpdateReceiveMessage(queryInbox, updateInformation, false);

                                    #region Flash window
                                    if (!string.IsNullOrEmpty(updateInformation.message.body))
                                    {
                                        FlashMainWindow();
                                    }
                                    #endregion

                                }
                            }
                            else if (updateInformation.message.type == "groupchat")
                            {
                                int userId = Convert.ToInt32(updateInformation.message.to);
                                IEnumerable<UC_InboxControl> queryInbox = inboxHelper.inboxUnreadOnlyControlCollection.Where(x => x.id == userId);
                                UpdateReceiveMessage(queryInbox, updateInformation, true);
                                #region Flash window
                                if (!string.IsNullOrEmpty(updateInformation.message.body))
                                {
                                    FlashMainWindow();
                                }
                                #endregion
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngine_MessageRecieveEvent = " + ex.Message);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngine_MessageRecieveEvent = " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Flashes the main application window only when auto-opening the chat screen on a message
        /// is disabled and no chat screen tab exists. A new FlashWindowHelper is built on each call
        /// from the current Application and the main window object.
        /// </summary>
        private void FlashMainWindow()
        {
            try
            {
                if (!DocUserConfig.document.ChatScreenAutoOpenOnMessage && inboxHelper.uC_Inbox.MainFrameControl.tabchatscreen == null)
                {
                    DorteVan.HelperClasses.FlashWindowHelper flasherHelper = new DorteVan.HelperClasses.FlashWindowHelper(System.Windows.Application.Current, inboxHelper.uC_Inbox.MainFrameControl.mainApplicationWindowObject);
                    flasherHelper.FlashApplicationWindow();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper_Message_Send_Receive FlashMainWindow = " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the message carries error code CONV_003. The comparison ignores case
        /// because error_code is upper-cased first. If a chat screen tab is open, the sender and
        /// the error text are passed to its ChangeGroupSetting. The method still returns true when
        /// no tab is open. A null message or error_code ends in the catch, which logs and returns
        /// false.
        /// </summary>
        private bool CheckConv003(MessageNotificationEventArgs pmessage)
        {
            try
            {
                if (pmessage.message.error_code.ToUpper().Equals("CONV_003"))
                {
                    if (inboxHelper != null && inboxHelper.uC_Inbox.MainFrameControl != null && inboxHelper.uC_Inbox.MainFrameControl.tabchatscreen != null)
                    { inboxHelper.uC_Inbox.MainFrameControl.tabchatscreen.ChangeGroupSetting(pmessage.message.from, pmessage.message.error_message); }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReceiveChatMessageControl.cs CheckConv003::" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Pushes a sent message into each matched row. Count() evaluates the lazy query once and
        /// the foreach evaluates it again, so the id filter runs twice. A null inboxMessage throws
        /// here, and the catch logs it.
        /// </summary>
        private void UpdateSendMessage(IEnumerable<UC_InboxControl> inboxMessage, MessageNotificationEventArgs updateInformation, bool IsGroup = false)
        {
            try
            {
                if (inboxMessage.Count() == 0)
                {
                    // When no row exists for the conversation, the inbox is refreshed silently
                    // instead of updating a row. This is skipped while the unread-only view is
                    // selected.
                    if (inboxHelper.uC_Inbox != null && inboxHelper.uC_Inbox.mnuUnreadChat.IsChecked == false)
                        inboxHelper.SilentRefreshChatInbox(false);
                }

                foreach (UC_InboxControl item in inboxMessage)
                {
                    if (item != null)
                    {
                        // The message and the group flag are passed to the row, which updates its
                        // own display.
                        item.UpdateInboxControler(updateInformation.message, IsGroup);
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper_Message_Send_Receive UpdateSendMessage = " + ex.Message);
            }
        }

        /// <summary>
        /// Pushes a received message into each matched row, then reacts to certain message
        /// subtypes. All of this is skipped when the rows, the event args or the message are null.
        /// </summary>
        private void UpdateReceiveMessage(IEnumerable<UC_InboxControl> inboxMessage, MessageNotificationEventArgs updateInformation, bool IsGroup = false)
        {
            try
            {
                if (inboxMessage != null && updateInformation != null && updateInformation.message != null)
                {
                    // Uses the same rule as UpdateSendMessage: no matching row means a silent
                    // refresh, unless the unread-only view is checked.
                    if (inboxMessage.Count() == 0)
                    {
                        if (inboxHelper.uC_Inbox != null && inboxHelper.uC_Inbox.mnuUnreadChat.IsChecked == false)
                            inboxHelper.SilentRefreshChatInbox(false);
                    }

                    // Copying the matches into a list evaluates the filter once. The loop then
                    // walks this fixed snapshot instead of enumerating the live collection while
                    // rows are updated.
                    List<UC_InboxControl> numbers = inboxMessage.ToList<UC_InboxControl>();
                    for (int i = 0; i < numbers.Count(); i++)
                    {
                        UC_InboxControl item = numbers[i];
                        if (item != null)
                        {
                            item.UpdateInboxControler(updateInformation.message, IsGroup);
                        }

                    }

                    // Subtype "ACM" reloads the team list through GetTeams after the rows are
                    // updated.
                    if (updateInformation.message.subType == "ACM" && inboxHelper.uC_Inbox != null &&
                        inboxHelper.uC_Inbox.MainFrameControl != null &&
                        inboxHelper.uC_Inbox.MainFrameControl.chatAddMenuBar != null)
                    {
                        inboxHelper.uC_Inbox.MainFrameControl.chatColleaguesListControl.GetTeams();
                    }
                    // Subtype "LEC" triggers a silent inbox refresh. It also refreshes the
                    // add-menu bar by calling its image click handler directly, with a null sender
                    // and null event args. The two subtype checks are independent, but one message
                    // can satisfy only one of them.
                    if (updateInformation.message.subType == "LEC" && inboxHelper.uC_Inbox != null &&
                        inboxHelper.uC_Inbox.MainFrameControl != null &&
                        inboxHelper.uC_Inbox.MainFrameControl.chatColleaguesListControl != null)
                    {
                        inboxHelper.SilentRefreshChatInbox(false);
                        inboxHelper.uC_Inbox.MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper_Message_Send_Receive UpdateReceiveMessage = " + ex.Message);
            }

        }


    }
}
