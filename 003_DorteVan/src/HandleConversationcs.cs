using DorteVan.Data;
using SeldaTra;
using System;
using System.Data;
using System.Linq;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Sending from a chat screen: text and GIF messages, the first message of a new
    /// conversation, and starting a huddle.
    /// </summary>
    public class HandleConversationcs
    {
        private ChatScreen chatScreen;

        public HandleConversationcs(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        internal void SendChatMessage()
        {
            // Send drops a null message or one with an empty body without showing it.
            Send(chatScreen.CreateChatMessage());
        }

        internal void SendGifChatMessage(string URL)
        {
            MessageData message = chatScreen.CreateChatMessage(false, true, URL);
            if (message != null)
            {
                // The subtype is set only when a message was created; Send then drops a null one.
                message.subType = "GIF";
            }
            Send(message);
        }

        /// <summary>
        /// Shows the message at once and sends it. A new conversation is created first; while an
        /// upload runs the message waits in yetToBeSentMessages.
        /// </summary>
        private void Send(MessageData message)
        {
            try
            {
                if (message == null || message.body.Length == 0)
                {
                    return;
                }
                ConversationData conversation = chatScreen.conversation;
                // "#NEW#" in either the id or the user ID marks a conversation not yet created on
                // the server.
                if (conversation.id == "#NEW#" || conversation.userID == "#NEW#")
                {
                    string userIDs, mailIDs, conversationID, screenName;
                    int count;
                    chatScreen.GetUserIDs(out userIDs, out mailIDs, out count, out conversationID, out screenName);
                    // Text and GIF messages carry no attachment.
                    string attachment = string.Empty;
                    // The server call runs on its own thread. Because of the return, the
                    // acknowledgement reset below is skipped for new conversations.
                    System.Threading.Thread thread = new System.Threading.Thread(() => chatScreen.handleStartNewConversation(message, attachment, userIDs, mailIDs, conversationID, screenName));
                    thread.Start();
                    return;
                }
                // Shown and stored before sending, so the message appears even when it is held
                // back or its request is null.
                chatScreen.UpdateChatMessage(message, true);
                conversation.AddMessage(message);
                if (chatScreen.IsuploadisinProcess)
                {
                    // A held message is not encoded now; it waits in the list.
                    chatScreen.yetToBeSentMessages.Add(message);
                }
                else
                {
                    string request = PulseRequestEncoder.CreateMessageRequest(message);
                    // A null request means the message is shown but not sent.
                    if (request != null)
                    {
                        ChatEngine.SendChatMessage(request);
                    }
                }
                // An acknowledgement request is for one message only.
                chatScreen.AcknowledgementType = string.Empty;
                // Stored as the string "FALSE".
                chatScreen.IsAcknowledgementRequired = false.ToString().ToUpper();
                // Logged for held messages too.
                GoogleAnalyticsLogger.LogEvent("Message", "Sent", conversation.type);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("HandleConversationcs Send " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Creates the conversation with the chosen members (or uses the one given) and opens it;
        /// the message goes with it. Runs off the UI thread.
        /// </summary>
        internal void HandleStartNewConversation(MessageData pMessageObj, string pstrAttachmentID, string pstrUSERIDs, string pstrMailIDs, string pconversationID, string pConversationScreenName)
        {
            string error = null;
            ConversationData conversation = null;
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                // A null message sends an empty body.
                string result = connector.StartNewConversation(pstrUSERIDs, pstrMailIDs, pMessageObj == null ? string.Empty : pMessageObj.body, pstrAttachmentID);
                DataSet ds = connector.GetDataSetFromJSON(result);
                if (ds != null && ds.Tables["conversation"] != null && ds.Tables["conversation"].Rows.Count > 0)
                {
                    DataRow row = ds.Tables["conversation"].Rows[0];
                    conversation = new ConversationData(row["id"].ToString());
                    // Single means no mail IDs and one user ID. For example, "\"u1\"" gives a chat
                    // with user u1 (quotes trimmed), while "\"u1\",\"u2\"" gives a group chat with
                    // an empty user ID.
                    bool single = string.IsNullOrEmpty(pstrMailIDs) && pstrUSERIDs.Count(c => c == ',') == 0;
                    conversation.type = single ? "chat" : "groupchat";
                    conversation.userID = single ? pstrUSERIDs.Trim('"') : string.Empty;
                    // The screen name comes first, then the server's name column, and empty when
                    // neither exists.
                    conversation.userName = !string.IsNullOrEmpty(pConversationScreenName) ? pConversationScreenName : row.Table.Columns.Contains("name") ? row["name"].ToString() : string.Empty;
                }
                else
                {
                    // The server's own error message if it sent one, else the generic message.
                    error = ds != null && ds.Tables["error"] != null ? ds.Tables["error"].Rows[0]["message"].ToString() : Constants.UNEXPECTED_ERROR_MESSAGE;
                }
            }
            catch (Exception ex)
            {
                error = Constants.UNEXPECTED_ERROR_MESSAGE;
                Helper.WriteToLogFile("HandleConversationcs HandleStartNewConversation " + ex.Message, LoggingLevel.Error);
            }
            // Runs on a worker thread, so all UI work is posted to the chat screen's dispatcher.
            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (conversation == null)
                {
                    ConnectorHelper.ShowMessage(error, "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                    return;
                }
                // The compose screen is closed and the new conversation opened in its place.
                MainFrame mainFrame = chatScreen.MainFrameControl;
                chatScreen.imgClose_MouseLeftButtonDown(null, null);
                mainFrame.DisplayChatScreen(conversation);
            }));
        }

        /// <summary>
        /// Starts the huddle of a conversation; the answer carries the URL to join it.
        /// </summary>
        internal void HandleStartHuddleConversation(string pconversationID)
        {
            bool success = false;
            string text = string.Empty;
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                DataSet ds = connector.GetDataSetFromJSON(connector.StartHuddleConversationWithID(pconversationID));
                // An error table wins even if the answer also holds a URL.
                if (ds != null && ds.Tables["error"] != null)
                {
                    text = ds.Tables["error"].Rows[0]["message"].ToString();
                }
                else if (ds != null)
                {
                    foreach (DataTable table in ds.Tables)
                    {
                        // Tables are checked in dataset order. The first column whose name
                        // contains "url" in any case counts (for example "joinURL"). A table with
                        // such a column but no rows is passed over.
                        DataColumn column = table.Columns.Cast<DataColumn>().FirstOrDefault(c => c.ColumnName.ToLower().Contains("url"));
                        if (column != null && table.Rows.Count > 0)
                        {
                            text = table.Rows[0][column].ToString();
                            // An empty URL counts as failure.
                            success = text != string.Empty;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("HandleConversationcs HandleStartHuddleConversation " + ex.Message, LoggingLevel.Error);
            }
            // After an exception, success is false and the text is empty.
            chatScreen.Dispatcher.BeginInvoke(new Action(() => chatScreen.UpdateHuddleUI(success, text)));
        }
    }
}
