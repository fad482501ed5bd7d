/*
 * Loads and shows the messages of one chat conversation, choosing between a local history file,
 * the in-memory message list and a server request. FetchChatMessages makes that choice;
 * FetchFromServer passes a count of 10 to the server, handles account and device errors, merges
 * new messages into the conversation's list and dictionary, and then posts the display and scroll
 * work to the UI dispatcher. GetMessages redraws from the in-memory list alone.
 * RefreshChatMessages clears the cached state and forces a server fetch on a new thread, and
 * FetchConversationData first resolves the conversation id for a contact before loading messages.
 * State is shared through the ChatScreen instance, and FetchChatMessages and FetchFromServer also
 * use the static FenrodorDirtyConversationList, which marks conversations whose next fetch must go
 * to the server.
 */
namespace DorteVan.WPFWindow.ChatScreen_SubHelper
{
    using JSON;
    using DorteVan.Data;
    using DorteVan.Properties;
    using SeldaTra;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;



    /// <summary>
    /// Holds the fetch logic for one ChatScreen; every method reads and writes that screen's
    /// conversation, list box and wait indicator, and the class keeps no state of its own beyond
    /// the screen reference.
    /// </summary>
    public class ChatScreen_FetchChatMessages
    {
        /// <summary>
        /// The screen whose conversation and controls are updated; methods return early when it is
        /// null, apart from GetMessages and GetLastMessageIDFromUI, which use it directly.
        /// </summary>
        private ChatScreen chatScreen;
        public ChatScreen_FetchChatMessages(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }
        /// <summary>
        /// Picks the source of messages. A non-empty createdAt, pfetchFromServer set, a
        /// conversation id in FenrodorDirtyConversationList, or an empty message list that the
        /// history file cannot fill each send the call to FetchFromServer; otherwise GetMessages
        /// redraws from memory on the UI thread. Example: createdAt "" with 0 cached messages and a
        /// history file that yields 3 stays local, unless the id is marked dirty or
        /// pfetchFromServer is true.
        /// </summary>
        internal void FetchChatMessages(string createdAt, System.Windows.Controls.Grid PreviousButtonGrid, bool pfetchFromServer, bool scrollToBottom = false)
        {

            try
            {
                if (this.chatScreen == null)
                    return;
                // Conversations whose id or userID is still "#NEW#" have nothing to fetch yet, so
                // the call does nothing.
                if ((this.chatScreen.conversation == null) || (this.chatScreen.conversation.id == "#NEW#") || (this.chatScreen.conversation.userID == "#NEW#"))
                    return;

                // The pfetchFromServer argument is folded into this local flag below rather than
                // used directly, so the dirty-list check can also set it.
                bool fetchFromServer = false;
                if (createdAt != "")
                    fetchFromServer = true;

                else if ((this.chatScreen.conversation != null) && (this.chatScreen.conversation.messageList != null) && (createdAt == "") && (this.chatScreen.conversation.messageList.Count == 0))
                {
                    // Only when createdAt is empty and the list is empty does it try the saved
                    // history file; the returned list replaces the conversation's list.
                    this.chatScreen.conversation.messageList = this.chatScreen.MainFrameControl.loadChatHistoryFromFile(this.chatScreen.conversation);
                    // An empty history file leaves nothing to show, so the server is asked
                    // instead.
                    if (this.chatScreen.conversation.messageList.Count == 0)
                    { fetchFromServer = true; }
                }
                if ((pfetchFromServer == true) || FileUtilities.FenrodorDirtyConversationList.Contains(this.chatScreen.conversation.id))
                {
                    fetchFromServer = true;

                    // The dirty mark is consumed here: it forces one server fetch and is removed
                    // so later calls can use the cache again. FetchFromServer adds it back when a
                    // fetched page does not contain the last message shown.
                    if (FileUtilities.FenrodorDirtyConversationList.Contains(this.chatScreen.conversation.id))
                        FileUtilities.FenrodorDirtyConversationList.Remove(this.chatScreen.conversation.id);

                }

                // The server path runs directly on the calling thread, making its request through
                // FenroDorJsonConnector; the local path is posted to the dispatcher at Background
                // priority because GetMessages works on the list box.
                if (fetchFromServer)
                    FetchFromServer(fetchFromServer, createdAt, PreviousButtonGrid, scrollToBottom);
                else
                    this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            GetMessages(createdAt);
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("ChatScreen.cs - FetchChatMessages 3- " + Ex.Message + " :: " + Ex.StackTrace, LoggingLevel.Warning, null, true);
                        }
                    }), DispatcherPriority.Background);

            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen_FetchChatMessages.cs FetchChatMessages" + Ex.Message, LoggingLevel.Warning, null, true);
                // The failure is logged and then rethrown, so callers see it; errors inside the
                // posted GetMessages call are only logged, because they happen later on the UI
                // thread.
                throw;
            }

        }

        /// <summary>
        /// Delegate type used to start the footer's doLogout asynchronously through BeginInvoke
        /// instead of calling it inline.
        /// </summary>
        public delegate void UpdateNotificationUIDelegate();

        /// <summary>
        /// Requests one page of messages for the conversation and merges it in. Whatever path is
        /// taken, including the early returns for a suspended account or a device wipe, the finally
        /// block runs StopTimer so the wait indicator is hidden. Exceptions are logged and not
        /// rethrown, unlike in FetchChatMessages.
        /// </summary>
        private void FetchFromServer(bool fetchFromServer, string createdAt, System.Windows.Controls.Grid PreviousButtonGrid, bool scrollToBottom = false)
        {
            try
            {
                fetchFromServer = false;

                if (this.chatScreen == null)
                    return;

                {
                    // A new connector is built for each call from the current site's URL.
                    FenroDorJsonConnector conn = new FenroDorJsonConnector(this.chatScreen.MainFrameControl.CurrentSite.URL);

                    // Asks for 10 messages of this conversation, passing createdAt through
                    // unchanged; an empty createdAt is treated below as a refresh.
                    string response = conn.GetConversationMessages(this.chatScreen.conversation.id, 10, createdAt);


                    // The same response is parsed into a DataSet for the error checks, and
                    // separately into MSResponse objects further down for the messages.
                    System.Data.DataSet tempDataSet = conn.GetDataSetFromJSON(response);

                    // An "error" table in the response is checked for a suspended domain or
                    // deactivated user; in that case logout is started on the UI thread and the
                    // method returns without touching the messages.
                    if (response != string.Empty && conn.GetDataSetFromJSON(response).Tables["error"] != null)
                    {
                        if (this.chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet))
                        {
                            this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    UpdateNotificationUIDelegate notf = new UpdateNotificationUIDelegate(this.chatScreen.MainFrameControl.footerUserControl.doLogout);
                                    // doLogout is started through the delegate's BeginInvoke so
                                    // this dispatcher callback does not wait for it; the error
                                    // data is then passed to getErrorMessageString.
                                    notf.BeginInvoke(null, null);

                                    this.chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                }
                                catch (Exception Ex)
                                {

                                    Helper.WriteToLogFile("ChatScreen_FetchChatMessage.cs  FetchFromServer Ex_" + Ex.Message, LoggingLevel.Warning);
                                }
                            }));
                            return;

                        }
                    }


                    // A response with both "ms_errors" and "access" tables goes to DeviceWipeOut
                    // with the first access row's message and status, and the method returns; when
                    // the access table has no message column, processing continues as a normal
                    // response.
                    if (tempDataSet != null && response != string.Empty && tempDataSet.Tables.Contains("ms_errors") && tempDataSet.Tables.Contains("access"))
                    {
                        try
                        {


                            if (tempDataSet.Tables["access"].Columns.Contains("message"))
                            {
                                this.chatScreen.MainFrameControl.updateUI_Login_Logout.DeviceWipeOut(tempDataSet.Tables["access"].Rows[0]["message"].ToString(), tempDataSet.Tables["access"].Rows[0]["status"].ToString(), "", "");

                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An access table with no rows or no status column throws inside the
                            // try and lands here; it is only logged and processing continues.
                            Helper.WriteToLogFile("InboxHelper.cs  IsError Ex_" + ex.Message, LoggingLevel.Warning);
                        }

                    }
                    // Read before the list box is cleared below, so it holds the id of the last
                    // item shown before this fetch; each fetched id is compared with it.
                    string lastMessageIDInUI = GetLastMessageIDFromUI();
                    bool isLastMessageIDMatch = false;

                    this.chatScreen.MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                    // An empty or whitespace response counts as a failed fetch: the else branch
                    // near the end hides the wait indicator and sets IsDirty, and cached messages
                    // stay as they are.
                    if (response.Trim() != string.Empty)
                    {
                        if (createdAt == string.Empty)//createdAt empty means refresh
                        {
                            //clear up the lists, so that refresh refetches all the items from the server, else duplication
                            if (this.chatScreen.conversation.messageList.Count != 1)
                            {

                                // A refresh discards the cached list and the dedupe dictionary,
                                // since otherwise every fetched message would be skipped as
                                // already known; a list holding exactly one message is left in
                                // place.
                                this.chatScreen.conversation.messageList.Clear();
                                this.chatScreen.conversation.messageListDictionary.Clear();
                                // Invoke, not BeginInvoke, so the list box is already empty before
                                // new messages are merged and posted; the dictionary is cleared
                                // again on the UI thread.
                                this.chatScreen.Dispatcher.Invoke(new Action(() =>
                                {
                                    try
                                    {
                                        if (this.chatScreen.ChatListBox != null)
                                        {
                                            this.chatScreen.ChatListBox.Items.Clear();
                                        }

                                        if (this.chatScreen.conversation != null)
                                            this.chatScreen.conversation.messageListDictionary.Clear();
                                    }
                                    catch (Exception Ex)
                                    {

                                        Helper.WriteToLogFile("ChatScreen_FetchChatMessage.cs  FetchFromServer1 Ex_" + Ex.Message, LoggingLevel.Warning);
                                    }
                                }));
                            }

                        }

                        
                        // Collects only messages not already in messageListDictionary, in the
                        // order the server returned them.
                        List<MessageData> arrangedMessageData = new List<MessageData>();
                        // A null result from parsing falls through to the branch that only hides
                        // the wait indicator.
                        MSResponse resObj = JSON.JSONReader.ConvertJSONToObject<MSResponse>(response);

                        if (resObj != null)
                        {


                            // A page with no messages goes to the else branch, which hides the
                            // previous-message button grid or control.
                            if (resObj.ms_response != null && resObj.ms_response.messages.Count != 0)
                            {

                                foreach (JSONMessageData chatData in resObj.ms_response.messages)
                                {
                                    MessageData msgData = new MessageData();
                                    // Missing flags default to text: false.ToString().ToUpper()
                                    // gives "FALSE" and 0.ToString() gives "0", so these fields
                                    // and ack_type are never null.
                                    msgData.is_acked = chatData.is_acked ?? false.ToString().ToUpper();
                                    msgData.ack_type = chatData.ack_type ?? "";
                                    msgData.is_ack_required = chatData.is_ack_required ?? false.ToString().ToUpper();
                                    msgData.conversation_members_count = chatData.conversation_members_count ?? 0.ToString();
                                    msgData.workflow_participants_count = chatData.workflow_participants_count ?? 0.ToString();
                                    

                                    // uniqueChatId is overwritten with each message's team_id, so
                                    // after the loop it holds the last one processed, including
                                    // messages skipped just below.
                                    this.chatScreen.uniqueChatId = chatData.team_id;
                                    if (chatData.message != null)
                                    {
                                        msgData.body = Helper.GetSpecialCharactersFromString(chatData.message);
                                    }
                                    else
                                    {
                                        if (chatData.attachment != null && chatData.attachment.id != string.Empty)
                                        {
                                            msgData.body = string.Empty;
                                        }
                                        else//if there is no message and no attachment, then ignore the message, as nothing to display
                                        {
                                            // Skipping here also keeps the message out of the
                                            // dictionary and out of the lastMessageIDInUI
                                            // comparison.
                                            continue;
                                        }
                                    }

                                    msgData.from = chatData.user_id;
                                    // created_at serves as the message id; it is the key for
                                    // duplicate checks and for the match with the last message
                                    // shown.
                                    msgData.msgID = chatData.created_at;
                                    msgData.platform = chatData.platform;
                                    msgData.subType = chatData.message_sub_type;
                                    // to is always the current conversation id, not a field taken
                                    // from the server message.
                                    msgData.to = this.chatScreen.conversation.id;

                                    msgData.type = chatData.message_type;
                                    msgData.msg_delivery_status = chatData.msg_delivery_status;

                                    if (chatData.is_team_chat != null)
                                    {
                                        msgData.is_team_chat = chatData.is_team_chat;
                                    }
                                    if (chatData.user_name != null)
                                    {
                                        // The user name arrives URL-escaped, so it is unescaped
                                        // before the special-character conversion; a missing name
                                        // becomes an empty string.
                                        msgData.userName = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(chatData.user_name));
                                    }
                                    else
                                    {
                                        msgData.userName = string.Empty;
                                    }
                                    // Attachment fields are copied only when the attachment has a
                                    // non-empty id, the same test used above to keep messages that
                                    // have no text.
                                    if (chatData.attachment != null && chatData.attachment.id != string.Empty)
                                    {
                                        msgData.attachmentId = chatData.attachment.id;
                                        msgData.attachmentName = chatData.attachment.filename;
                                        msgData.contentId = chatData.attachment.id;
                                        msgData.contentType = chatData.attachment.content_type;
                                        msgData.download_url = chatData.attachment.short_url;
                                        msgData.mlink = chatData.attachment.mlink;
                                        msgData.preview_small = chatData.attachment.preview_url2;
                                        msgData.size = chatData.attachment.size;
                                        msgData.videoURL = chatData.attachment.video_url;
                                    }
                                    // For "EIM" sub-type messages the display name falls back to
                                    // external_title and then to Constants.STR_UNKNOWNUSER, and
                                    // the picture falls back to a bundled image when
                                    // external_image_url is empty.
                                    if (chatData.message_sub_type == "EIM")
                                    {
                                        if (string.IsNullOrEmpty(chatData.user_name))
                                        {
                                            if (!string.IsNullOrEmpty(chatData.external_title))
                                            {
                                                msgData.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(chatData.external_title));
                                            }
                                            else
                                            {
                                                msgData.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Constants.STR_UNKNOWNUSER));
                                            }
                                        }
                                        else
                                        {
                                            msgData.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(chatData.user_name));
                                        }
                                        if (!string.IsNullOrEmpty(chatData.external_image_url))
                                        {
                                            msgData.groupImage = chatData.external_image_url;
                                        }
                                        else
                                        {
                                            msgData.groupImage = "pack://application:,,,/Resources/UserControl/s.png";
                                        }
                                    }

                                    // messageListDictionary maps message id to conversation id and
                                    // acts as the seen-set; a message already present is not added
                                    // again, so overlapping pages do not create duplicate entries.
                                    if (!this.chatScreen.conversation.messageListDictionary.ContainsKey(msgData.msgID))
                                    {
                                        arrangedMessageData.Add(msgData);
                                        this.chatScreen.conversation.messageListDictionary.Add(msgData.msgID, this.chatScreen.conversation.id);
                                    }
                                    // The match is checked even for messages already in the
                                    // dictionary, so a page that repeats the last shown message
                                    // still counts as connected.
                                    if (msgData.msgID == lastMessageIDInUI)
                                    {
                                        isLastMessageIDMatch = true;
                                    }
                                }

                                // New messages are prepended in server order, then the local copy
                                // is reversed for display; the screen therefore shows messageList
                                // in reverse, which GetMessages repeats by reversing its copy.
                                // Example: a page [A,B,C] makes messageList start A,B,C and is
                                // handed to the UI as C,B,A.
                                this.chatScreen.conversation.messageList.InsertRange(0, arrangedMessageData);
                                arrangedMessageData.Reverse();

                                // If the screen showed a message that this page does not contain,
                                // the conversation is marked dirty so the next FetchChatMessages
                                // goes to the server instead of the cache; the Contains check
                                // keeps the id from being added twice.
                                if ((!(string.IsNullOrEmpty(lastMessageIDInUI))) && (!(isLastMessageIDMatch)) && !FileUtilities.FenrodorDirtyConversationList.Contains(this.chatScreen.conversation.id))
                                {
                                    FileUtilities.FenrodorDirtyConversationList.Add(this.chatScreen.conversation.id);
                                }
                            }
                            else
                            {

                                this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        // A button grid passed by the caller is hidden in
                                        // preference to the screen's own previous-message control.
                                        if (PreviousButtonGrid != null)
                                        {
                                            PreviousButtonGrid.Visibility = Visibility.Collapsed;
                                        }
                                        else if (this.chatScreen.ucChatPreviousMessageControl != null)
                                        {
                                            this.chatScreen.ucChatPreviousMessageControl.Visibility = Visibility.Collapsed;
                                        }
                                        if (this.chatScreen.showPleaseWaitAnimationTimer != null)
                                        {
                                            this.chatScreen.showPleaseWaitAnimationTimer.Stop();
                                            this.chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;

                                            if (this.chatScreen.ucChatPreviousMessageControl != null)
                                            {
                                                this.chatScreen.ucChatPreviousMessageControl.Visibility = Visibility.Visible;
                                            }

                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        Helper.WriteToLogFile("ChatScreen.cs - FetchChatMessages 1 - " + Ex.Message + " :: " + Ex.StackTrace, LoggingLevel.Warning, null, true);
                                    }
                                }));
                            }


                            // Posted to the main frame's dispatcher; it runs for any non-null
                            // parsed response, including an empty page, in which case
                            // UpdateChatMessages receives an empty list.
                            this.chatScreen.MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    this.chatScreen.UpdateChatMessages(arrangedMessageData);
                                    if (this.chatScreen.showPleaseWaitAnimationTimer != null)
                                    {
                                        this.chatScreen.showPleaseWaitAnimationTimer.Stop();
                                        this.chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;

                                        if (this.chatScreen.ucChatPreviousMessageControl != null)
                                        {
                                            this.chatScreen.ucChatPreviousMessageControl.Visibility = Visibility.Visible;
                                        }

                                    }

                                    // The scroll viewer is looked up by name inside the list box
                                    // template; if the template has no "ChatScrollViewer", no
                                    // scrolling is done.
                                    ScrollViewer scrlViewer = this.chatScreen.ChatListBox.Template.FindName("ChatScrollViewer", this.chatScreen.ChatListBox) as ScrollViewer;

                                    if (scrlViewer != null)
                                    {
                                        // ExtentHeight is read before UpdateLayout, so it still
                                        // reflects the content before the new messages were laid
                                        // out; after the layout pass the difference is the height
                                        // that was added.
                                        double prevHeight = scrlViewer.ExtentHeight;
                                        this.chatScreen.ChatListBox.UpdateLayout();

                                        if (createdAt == string.Empty || scrollToBottom) //refresh or sending a message
                                        {
                                            // On refresh the list scrolls to the bottom when it
                                            // has items; with scrollToBottom set it scrolls to the
                                            // bottom regardless of the item count.
                                            if (this.chatScreen.ChatListBox.Items.Count > 0 || scrollToBottom)
                                            {
                                                scrlViewer.ScrollToBottom();
                                            }
                                        }
                                        else if (this.chatScreen.ChatListBox.Items.Count > 11)
                                        {

                                            // Keeps the previously visible messages in place when
                                            // new content is added above them. Example: an extent
                                            // of 1200 before and 2000 after gives offset 800,
                                            // which is where the old first message now starts.
                                            scrlViewer.ScrollToVerticalOffset(scrlViewer.ExtentHeight - prevHeight);

                                        }
                                        else
                                        {
                                            // With 11 or fewer items the list is simply scrolled
                                            // to the top.
                                            scrlViewer.ScrollToTop();
                                        }
                                    }
                                    if (this.chatScreen.EnabledeleteMessage)
                                    {
                                        // When delete mode is enabled, it is applied again by
                                        // calling the menu handler with null sender and arguments
                                        // after the list is updated.
                                        this.chatScreen.mnuDeleteMessage_Click(null, null);
                                    }


                                    this.chatScreen.ChatTextBox.Focus();

                                    if (this.chatScreen.sendFailMessage)
                                    {
                                        // The flag is cleared before sendFailedChatMessagesFirst
                                        // is called, so each fetch triggers that resend at most
                                        // once.
                                        this.chatScreen.sendFailMessage = false;
                                        Helper.WriteToLogFile("ChatScreen_FetchChatMessages.cs FetchFromServer sendFailMessage TRUE****", LoggingLevel.Warning);
                                        this.chatScreen.sendFailedChatMessagesFirst();
                                    }
                                }
                                catch (Exception Ex)
                                {
                                    Helper.WriteToLogFile("ChatScreen.cs - FetchChatMessages 2- " + Ex.Message + " :: " + Ex.StackTrace, LoggingLevel.Warning, null, true);
                                }
                            }));


                        }
                        else
                        {

                            // A response that fails to parse only hides the wait indicator;
                            // IsDirty is not set here, unlike the empty-response case.
                            this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    this.chatScreen.showPleaseWaitAnimationTimer.Stop();
                                    this.chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;
                                }
                                catch (Exception Ex)
                                {
                                    Helper.WriteToLogFile("ChatScreen_FetchChatMessage.cs  FetchFromServer Ex1_" + Ex.Message, LoggingLevel.Warning);
                                }
                            }));
                        }
                    }
                    else
                    {
                        // An empty response leaves the cached messages untouched and sets IsDirty
                        // on the screen.
                        this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                this.chatScreen.showPleaseWaitAnimationTimer.Stop();
                                this.chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;
                                this.chatScreen.IsDirty = true;
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteToLogFile("ChatScreen_FetchChatMessage.cs  FetchFromServer Ex2_" + Ex.Message, LoggingLevel.Warning);
                            }
                        }));
                    }

                    // Group chats and huddles reload their member data after every fetch that
                    // reaches this point, whether or not the response was empty.
                    if (this.chatScreen.conversation.type == "groupchat" || this.chatScreen.conversation.type == "huddle")
                    {
                        this.chatScreen.FetchMembersData();
                    }
                }

            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ChatScreen_FetchChatMessages.cs - FetchFromServer 2- " + Ex.Message + " :: " + Ex.StackTrace, LoggingLevel.Error);
            }
            finally
            {

                StopTimer();
            }
        }

        /// <summary>
        /// Redraws from the in-memory list without any request; FetchChatMessages posts it to the
        /// UI thread. The list is copied before reversing so the conversation's own order is kept.
        /// Scrolling follows the same rules as FetchFromServer, without the scrollToBottom option.
        /// </summary>
        private void GetMessages(string createdAt)
        {
            List<MessageData> messageDataList = new List<MessageData>(this.chatScreen.conversation.messageList);
            messageDataList.Reverse();
            this.chatScreen.UpdateChatMessages(messageDataList);

            // StopTimer only posts its work, so the wait indicator is hidden after this method has
            // returned.
            StopTimer();
            ScrollViewer scrlViewer = this.chatScreen.ChatListBox.Template.FindName("ChatScrollViewer", this.chatScreen.ChatListBox) as ScrollViewer;

            if (scrlViewer != null)
            {
                // Read before the layout pass so the difference after UpdateLayout is the height
                // of content added since.
                double prevHeight = scrlViewer.ExtentHeight;
                this.chatScreen.ChatListBox.UpdateLayout();

                if (createdAt == string.Empty) //refresh or sending a message
                {
                    if (this.chatScreen.ChatListBox.Items.Count > 0)
                    {
                        scrlViewer.ScrollToBottom();
                    }
                }
                else//PreviousMessage fetch
                {
                    if (this.chatScreen.ChatListBox.Items.Count > 11)
                    {

                        scrlViewer.ScrollToVerticalOffset(scrlViewer.ExtentHeight - prevHeight);

                    }
                    else
                    {
                        scrlViewer.ScrollToTop();
                    }
                }
            }
            this.chatScreen.ChatTextBox.Focus();

            if (this.chatScreen.conversation.type == "groupchat" || this.chatScreen.conversation.type == "huddle")
            {
                // A known member list just enables the member menu item; an empty one triggers
                // FetchMembersData.
                if (this.chatScreen.conversation.members.Count > 0)
                {
                    this.chatScreen.SetMemberMenuItem(true);
                }
                else
                {
                    this.chatScreen.FetchMembersData();
                }
            }
        }
        /// <summary>
        /// Posts the hiding of the wait indicator to the UI dispatcher, so it can be called from
        /// the fetch thread; a null timer means nothing is hidden or shown.
        /// </summary>
        private void StopTimer()
        {
            if (this.chatScreen != null)
            {
                this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (this.chatScreen.showPleaseWaitAnimationTimer != null)
                        {
                            this.chatScreen.showPleaseWaitAnimationTimer.Stop();
                            this.chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;
                            if (this.chatScreen.ucChatPreviousMessageControl != null)
                            {
                                this.chatScreen.ucChatPreviousMessageControl.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChatScreen_FetchChatMessage.cs  FetchFromServer Ex2_" + ex.Message, LoggingLevel.Warning);
                    }
                }));
            }
        }
        /// <summary>
        /// Returns the MsgId of the last item in ChatListBox when that item is a receive, send or
        /// system message control, and an empty string for an empty list or any other item type;
        /// FetchFromServer uses it to detect a gap between the screen and a fetched page.
        /// </summary>
        public string GetLastMessageIDFromUI()
        {
            String msgId = String.Empty;
            if (this.chatScreen.ChatListBox.Items.Count == 0)
                return msgId;
            if (this.chatScreen.ChatListBox.Items[this.chatScreen.ChatListBox.Items.Count - 1] is UC_ChatReceiveMessageControl)
            {
                msgId = ((DorteVan.UC_ChatReceiveMessageControl)(this.chatScreen.ChatListBox.Items[this.chatScreen.ChatListBox.Items.Count - 1])).MsgId;
            }
            else if (this.chatScreen.ChatListBox.Items[this.chatScreen.ChatListBox.Items.Count - 1] is UC_ChatSendMessageControl)
            {
                msgId = ((DorteVan.UC_ChatSendMessageControl)this.chatScreen.ChatListBox.Items[this.chatScreen.ChatListBox.Items.Count - 1]).MsgId;
            }
            else if (this.chatScreen.ChatListBox.Items[this.chatScreen.ChatListBox.Items.Count - 1] is UC_ChatSystemMessageControl)
            {
                msgId = ((DorteVan.UC_ChatSystemMessageControl)this.chatScreen.ChatListBox.Items[this.chatScreen.ChatListBox.Items.Count - 1]).MsgId;
            }

            return msgId;
        }


        /// <summary>
        /// Resets the screen's cached messages and members, then forces a server fetch on a new
        /// thread stored in lthrFetchThread; early returns match the guards in FetchChatMessages.
        /// </summary>
        public void RefreshChatMessages()
        {
            try
            {
                if (this.chatScreen == null)
                    return;

                if ((this.chatScreen.conversation == null) || (this.chatScreen.conversation.id == "#NEW#") || (this.chatScreen.conversation.userID == "#NEW#"))
                    return;

                if (chatScreen.ucChatPreviousMessageControl != null)
                {
                    // The previous-message control is shown only when at least 10 messages are
                    // cached, the same count FetchFromServer requests; the count is read before
                    // the list is cleared below, so it reflects the messages held before the
                    // refresh.
                    if (chatScreen.conversation.messageList.Count >= 10)
                    {
                        chatScreen.ucChatPreviousMessageControl.SetVisible();
                    }
                    else
                    {
                        chatScreen.ucChatPreviousMessageControl.SetCollapsed();
                    }
                    // The control is kept as the first list box item and inserted only if it is
                    // not already there.
                    if (!chatScreen.ChatListBox.Items.Contains(chatScreen.ucChatPreviousMessageControl))
                    {
                        chatScreen.ChatListBox.Items.Insert(0, chatScreen.ucChatPreviousMessageControl);
                    }
                }

                // Only the message list and members are cleared here; messageListDictionary is not
                // cleared in this method.
                this.chatScreen.conversation.messageList.Clear();
                this.chatScreen.conversation.members.Clear();
                this.chatScreen.btnTeamList.lbMemberList.Items.Clear();
                // A placeholder entry showing the loading text, with its image and presence
                // indicator hidden, becomes the only entry in the member list after this reset.
                UC_TeamMemberControl ucTeamMember = new UC_TeamMemberControl();
                ucTeamMember.MainFrameControl = chatScreen.MainFrameControl;
                ucTeamMember.chatScreenObj = chatScreen;
                ucTeamMember.txtTeamMember.Text = "Loading, please Wait...";
                ucTeamMember.gridImage.Visibility = System.Windows.Visibility.Collapsed;
                ucTeamMember.imgPresence.Visibility = Visibility.Collapsed;
                chatScreen.btnTeamList.lbMemberList.Items.Add(ucTeamMember);
                chatScreen.currentMessage = null;


                // The fetch runs on a new thread so the request does not block the UI; the UI
                // changes inside it go through the dispatcher.
                chatScreen.lthrFetchThread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                string text = "Refreshing.";
                                this.chatScreen.txtPleaseWaitMessage.Text = text;
                                chatScreen.gridPleaseWait.Visibility = System.Windows.Visibility.Visible;
                                chatScreen.showPleaseWaitAnimationTimer.Start();

                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("ChatScreen_FetchChatMessages.cs - RefreshChatMessages 1 Ex_ " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
                            }
                        }));

                        // The wait message is posted first; the fetch is skipped when the
                        // conversation id is empty, and is called with createdAt "" and
                        // pfetchFromServer true to force a server refresh.
                        if (chatScreen.conversation.id != string.Empty)
                        {
                            this.chatScreen.FetchChatMessages("", null, true, false);
                        }

                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteToLogFile("ChatScreen_FetchChatMessages.cs - RefreshChatMessages 2 Ex_ " + Ex.Message + " :: " + Ex.StackTrace, LoggingLevel.Error);
                    }
                }
                ));
                this.chatScreen.lthrFetchThread.Start();
                // The manual refresh event is logged right after the thread starts, not after the
                // fetch finishes.
                GoogleAnalyticsLogger.LogEvent("Message", "Manual Refresh");

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen_FetchChatMessages.cs - RefreshChatMessages 3 Ex_ " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Finds the conversation id for the contact in userID, from the FenrodorUniqueChatID map or
        /// from the server. It registers the conversation, loads its messages and sends queued
        /// messages.
        /// </summary>
        public void FetchConversationData()
        {
            try
            {
                if (this.chatScreen == null)
                    return;

                if ((this.chatScreen.conversation == null) || (this.chatScreen.conversation.id == "#NEW#") || (this.chatScreen.conversation.userID == "#NEW#"))
                    return;

                // A cached userID-to-conversation mapping in FenrodorUniqueChatID avoids the
                // server request entirely.
                if (FileUtilities.FenrodorUniqueChatID != null && FileUtilities.FenrodorUniqueChatID.Keys.Contains(this.chatScreen.conversation.userID))
                {
                    this.chatScreen.conversation.id = FileUtilities.FenrodorUniqueChatID[(this.chatScreen.conversation.userID)];
                    this.chatScreen.uniqueChatId = this.chatScreen.conversation.id;
                    ConversationRepository.AddConversation(this.chatScreen.conversation);
                    // The id is added to the shared ChatManager.conversationList under a lock on
                    // that list and only if absent, so it appears once.
                    lock ((ChatManager.conversationList))
                    {
                        try
                        {
                            if (!(ChatManager.conversationList.Contains(this.chatScreen.conversation.id)))
                            {
                                ChatManager.conversationList.Add(this.chatScreen.conversation.id);
                            }
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("FetchConversationData ex=Lock" + Ex.Message, LoggingLevel.Warning, null, true);
                        }
                    }
                    // Messages are loaded, with pfetchFromServer false, before queued outgoing
                    // messages are sent.
                    this.chatScreen.FetchChatMessages("", null, false, false);
                    this.chatScreen.SendYetToBeSentMessages();
                }
                else
                {
                    // Without a cached mapping, a chat request carrying the contact's userID is
                    // sent and the response supplies the conversation id, state and members.
                    JSONChatRequest chatR = new JSONChatRequest();
                    chatR.ms_request.chat.user_id = this.chatScreen.conversation.userID;
                    string requestString = JSON.JSONWriter.ConvertObjectToJSON<JSONChatRequest>(chatR);
                    FenroDorJsonConnector conn = new FenroDorJsonConnector(this.chatScreen.MainFrameControl.CurrentSite.URL);
                    string response = conn.GetConversationData(requestString);
                    this.chatScreen.MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                    if (response.Trim() != string.Empty)//if there was no error from the server, then only perform updates
                    {
                        JSONConversationData tempConversationData = JSON.JSONReader.ConvertJSONToObject<JSONConversationData>(response);
                        if (tempConversationData != null)
                        {
                            this.chatScreen.conversation.id = tempConversationData.ms_response.group_id;
                            // The tab control's selected conversation id is filled in only if it
                            // is still empty.
                            if (this.chatScreen.MainFrameControl != null && this.chatScreen.MainFrameControl.tabchatscreen != null && this.chatScreen.MainFrameControl.tabchatscreen != null && string.IsNullOrEmpty(this.chatScreen.MainFrameControl.tabchatscreen.SelectedTabConversationId))
                            {
                                this.chatScreen.MainFrameControl.tabchatscreen.SelectedTabConversationId = this.chatScreen.conversation.id;
                            }
                            // The mapping is cached for later calls, except when the contact is
                            // the current user's own primary id or the key is already present.
                            if (this.chatScreen.MainFrameControl.CurrentSite.UserPrimaryID != this.chatScreen.conversation.userID && FileUtilities.FenrodorUniqueChatID != null && !(FileUtilities.FenrodorUniqueChatID.Keys.Contains(this.chatScreen.conversation.userID)))
                            {
                                FileUtilities.FenrodorUniqueChatID.Add(this.chatScreen.conversation.userID, this.chatScreen.conversation.id);
                            }
                            this.chatScreen.uniqueChatId = this.chatScreen.conversation.id;
                            this.chatScreen.conversation.group_state = tempConversationData.ms_response.group_state;
                            this.chatScreen.conversation.members = tempConversationData.ms_response.members;
                            ConversationRepository.AddConversation(this.chatScreen.conversation);
                            lock ((ChatManager.conversationList))
                            {
                                try
                                {
                                    if (!(ChatManager.conversationList.Contains(this.chatScreen.conversation.id)))
                                    {
                                        ChatManager.conversationList.Add(this.chatScreen.conversation.id);
                                    }
                                }
                                catch (Exception Ex)
                                {
                                    Helper.WriteToLogFile("FetchConversationData ex=Lock" + Ex.Message, LoggingLevel.Warning, null, true);
                                }
                            }
                            this.chatScreen.FetchChatMessages("", null, false, false);
                            this.chatScreen.SendYetToBeSentMessages();
                        }
                        else
                        {

                            // A response that cannot be parsed hides the wait indicator, sets
                            // IsDirty, and logs the raw response with the conversation's user
                            // name.
                            this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    this.chatScreen.showPleaseWaitAnimationTimer.Stop();
                                    this.chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;
                                    this.chatScreen.IsDirty = true;
                                }
                                catch (Exception Ex)
                                {
                                    Helper.WriteToLogFile("ChatScreen_FetchChatMessage.cs  FetchConversationData Ex_" + Ex.Message, LoggingLevel.Warning);
                                }
                            }));
                            Helper.WriteToLogFile("FetchConversationData else - 1::" + response + "::" + this.chatScreen.conversation.userName, LoggingLevel.Error);
                        }

                    }
                    else
                    {

                        // An empty response is handled the same way as one that cannot be parsed.
                        this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                this.chatScreen.showPleaseWaitAnimationTimer.Stop();
                                this.chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;
                                this.chatScreen.IsDirty = true;
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteToLogFile("ChatScreen_FetchChatMessage.cs  FetchConversationData Ex1_" + Ex.Message, LoggingLevel.Warning);
                            }
                        }));
                        Helper.WriteToLogFile("FetchConversationData else - 2::" + response + "::" + this.chatScreen.conversation.userName, LoggingLevel.Error);
                    }
                }

            }
            catch (Exception Ex)
            {
                // Any exception also hides the wait indicator and sets IsDirty, then is logged and
                // not rethrown.
                this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        this.chatScreen.showPleaseWaitAnimationTimer.Stop();
                        this.chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;
                        this.chatScreen.IsDirty = true;
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChatScreen_FetchChatMessage.cs  FetchConversationData Ex2_" + ex.Message, LoggingLevel.Warning);
                    }
                }));
                Helper.WriteToLogFile("ChatScreen_FetchChatMessages.cs - FetchConversationData 2- " + Ex.Message + " :: " + Ex.StackTrace, LoggingLevel.Error);
            }
        }
    }
}
