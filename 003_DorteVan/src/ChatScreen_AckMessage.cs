/*
 * Handles acknowledgements for one chat screen. Tapping or typing initials on a received message
 * starts a server call on a worker thread, and the result is applied through the screen's
 * dispatcher. Pushed acknowledgements and loaded messages update the counts on sent messages and
 * the mark on received ones, while seen pushes switch one-to-one delivery marks. The report is
 * fetched in the background and shown in a modal grid window.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    /// <summary>
    /// Acknowledgements of a chat screen: the reader's click or initials on a message that asks
    /// for one, the counts shown on sent messages, seen marks and the report of who acknowledged.
    /// </summary>
    public class ChatScreen_AckMessage
    {
        /// <summary>
        /// The owning screen, which supplies the site, the dispatcher, the banner controls and the
        /// sent-message map.
        /// </summary>
        private ChatScreen chatScreen;
        /// <summary>
        /// Gives lambdas a concrete delegate type so Dispatcher.BeginInvoke can take them.
        /// </summary>
        private delegate void UpdaterDelegate();

        public ChatScreen_AckMessage(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// "D" in any case, or null treated as empty, chooses between the timer icon and the light
        /// acknowledgement icon; the result is an absolute pack URI.
        /// </summary>
        internal static string AckImage(string ackType)
        {
            string image = (ackType ?? string.Empty).ToUpper() == "D" ? "timerBlack.png" : "ChatAcknowledgementLight.png";
            return "pack://application:,,,/Resources/UserControl/" + image;
        }

        /// <summary>
        /// A received message that waits for the reader's acknowledgement hides its body behind a
        /// click prompt, or an initials box for "S".
        /// </summary>
        internal void DisplayReceiveMessageAcknowledgementStatus(MessageData pmessage, UC_ChatReceiveMessageControl control)
        {
            // ack_type is compared upper-cased, and null counts as empty, so "s" also asks for
            // initials.
            bool initials = (pmessage.ack_type ?? string.Empty).ToUpper() == "S";
            // The body stays hidden behind the prompt until the acknowledgement succeeds.
            control.Textborder.Visibility = Visibility.Collapsed;
            control.grdMsgBodyAckRequired.Visibility = Visibility.Visible;
            control.grdInitAckForMsgBody.Visibility = initials ? Visibility.Visible : Visibility.Collapsed;
            control.txtTapAckForMsgBody.Text = initials ? "Type your initials to acknowledge and read this message" : "Click here to acknowledge and read this message";
            // The delete note appears only for "D", even though its text is always set.
            control.stackStrDeletePreview.Visibility = (pmessage.ack_type ?? string.Empty).ToUpper() == "D" ? Visibility.Visible : Visibility.Collapsed;
            control.txtDeletehelptxt.Text = "This message is deleted after it is read";
        }

        /// <summary>
        /// The reader has acknowledged: the body shows and the acknowledgement mark replaces the prompt.
        /// </summary>
        internal void DisplayAckedMessageStatus(UC_ChatReceiveMessageControl control, MessageData pmessage)
        {
            control.grdMsgBodyAckRequired.Visibility = Visibility.Collapsed;
            control.Textborder.Visibility = Visibility.Visible;
            control.UCRecieveCircularProgressBar.Visibility = Visibility.Collapsed;
            control.PnlAcknowledgement.Visibility = Visibility.Visible;
            // A null message falls back to the light icon, because AckImage receives null.
            control.ImgAcknowledgement.Source = new BitmapImage(new Uri(AckImage(pmessage == null ? null : pmessage.ack_type), UriKind.Absolute));
            if (pmessage != null)
            {
                // Stored as "TRUE", the same upper-cased form the other flags use.
                pmessage.is_acked = true.ToString().ToUpper();
            }
        }

        internal void ChatMessageControl_MessageTap(object sender, RoutedEventArgs e)
        {
            UC_ChatReceiveMessageControl control = sender as UC_ChatReceiveMessageControl;
            if (control == null)
            {
                return;
            }
            // Hidden again by the dispatcher callback in GetAcknowledgedData.
            control.UCRecieveCircularProgressBar.Visibility = Visibility.Visible;
            // Null initials select the click-based server call.
            Thread thread = new Thread(() => GetAcknowledgedData(control.MsgId, null, control));
            thread.Start();
            // Logged when the request starts, before the server has answered.
            GoogleAnalyticsLogger.LogEvent("Ack Message Acknowledged", "Click based");
        }

        /// <summary>
        /// Sends the acknowledgement (with initials when given) and shows the result. Runs off the
        /// UI thread.
        /// </summary>
        internal void GetAcknowledgedData(string pmsgID, string pinitials, UC_ChatReceiveMessageControl control)
        {
            // Null means success, and every failure path sets a text.
            string error = null;
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                string result = pinitials == null ? connector.GetAcknowledgedMessage(pmsgID) : connector.GetAcknowledgedMessageForInitials(pmsgID, pinitials);
                DataSet ds = connector.GetDataSetFromJSON(result);
                // A response that does not parse gives the generic text, and an error table gives
                // the server's own message.
                if (ds == null)
                    error = "Sorry! Unable to acknowledge the message at this time. Please try again!";
                else if (ds.Tables["error"] != null)
                    error = ds.Tables["error"].Rows[0]["message"].ToString();
            }
            catch (Exception ex)
            {
                error = "Sorry! Unable to acknowledge the message at this time. Please try again!";
                Helper.WriteToLogFile("ChatScreen_AckMessage GetAcknowledgedData " + ex.Message, LoggingLevel.Error);
            }
            // Runs on a worker thread, so UI changes go through the chat screen's dispatcher.
            chatScreen.Dispatcher.BeginInvoke(new UpdaterDelegate(() =>
            {
                control.UCRecieveCircularProgressBar.Visibility = Visibility.Collapsed;
                if (error == null)
                {
                    // Success uses the control's own received message and not the id.
                    DisplayAckedMessageStatus(control, control.Receivemessage);
                    return;
                }
                // The initials box is cleared for a retry, and the error shows in the chat banner
                // until ChatMessageGridHideTimer hides it.
                control.txtInitAckForMsgBody.Text = string.Empty;
                chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                chatScreen.txtChatMessage.Text = error;
                chatScreen.ChatMessageGridHideTimer.Start();
            }));
        }

        /// <summary>
        /// An acknowledgement pushed for a received message: the current user's own (from another
        /// device) opens it here too; someone else's adds one to the count shown.
        /// </summary>
        internal void SetAckedMsg(DataRow dataRow, UC_ChatReceiveMessageControl control)
        {
            // If the pushed sender equals the current user's primary ID, the acknowledgement came
            // from this user.
            if (chatScreen.MainFrameControl.CurrentSite.UserPrimaryID.Equals(dataRow["from"].ToString()))
            {
                DisplayAckedMessageStatus(control, control.Receivemessage);
            }
            else
            {
                // Adds one to whatever TryToParse makes of the shown count.
                control.txtTotalAcknowlegedStatus.Text = (chatScreen.TryToParse(control.txtTotalAcknowlegedStatus.Text) + 1).ToString();
            }
        }

        internal void SetAckedMsgReportStatus(DataRow dataRow, UC_ChatSendMessageControl control)
        {
            // A pushed acknowledgement adds to the running count, which is then shown again.
            control.AcknowlegedCount++;
            ShowSentCount(control);
        }

        /// <summary>
        /// A sent message that asked for acknowledgement shows "acknowledged/members"; a read-once
        /// message read by everyone is marked done.
        /// </summary>
        internal void SetAckedMsgReportStatus(MessageData message, UC_ChatSendMessageControl control)
        {
            if (!IsAckRequested(message))
            {
                return;
            }
            // For a loaded message the server's participant count replaces the count rather than
            // adding to it.
            control.AcknowlegedCount = chatScreen.TryToParse(message.workflow_participants_count);
            ShowSentCount(control);
        }

        internal void SetAckedMsgReportStatus(MessageData message, UC_ChatReceiveMessageControl control)
        {
            // Marked only when acknowledgement was requested and the screen reports this message
            // as acknowledged.
            if (IsAckRequested(message) && chatScreen.IsAcked(message))
            {
                DisplayAckedMessageStatus(control, message);
                control.txtTotalAcknowlegedStatus.Text = chatScreen.TryToParse(message.workflow_participants_count).ToString();
            }
        }

        internal void DisplaySendMessageAcknowledgementStatus(MessageData pmessage, UC_ChatSendMessageControl control)
        {
            SetAckedMsgReportStatus(pmessage, control);
        }

        /// <summary>
        /// "Y" or "TRUE" in any case counts as requested; null, "N" and anything else do not.
        /// </summary>
        private static bool IsAckRequested(MessageData message)
        {
            string required = (message.is_ack_required ?? string.Empty).ToUpper();
            return required == "Y" || required == true.ToString().ToUpper();
        }

        private void ShowSentCount(UC_ChatSendMessageControl control)
        {
            MessageData message = control.Sentmessage;
            // Without a message the member count is 0, so only the bare count shows.
            int members = message == null ? 0 : chatScreen.TryToParse(message.conversation_members_count);
            control.PnlAcknowledgement.Visibility = Visibility.Visible;
            // A count of 2 with 5 members shows "2/5"; with 0 members it shows "2".
            control.txtTotalAcknowlegedStatus.Text = members > 0 ? control.AcknowlegedCount + "/" + members : control.AcknowlegedCount.ToString();
            // Read-once messages are tagged "DONE" once the count reaches the member count, as at
            // 5/5.
            if (message != null && (message.ack_type ?? string.Empty).ToUpper() == "D" && members > 0 && control.AcknowlegedCount >= members)
            {
                control.ImgAcknowledgement.Tag = "DONE";
            }
        }

        /// <summary>
        /// The other person of a one-to-one chat has seen a sent message.
        /// </summary>
        internal void SetMessageStatusToSeen(string messagedID)
        {
            UC_ChatSendMessageControl control;
            // Falls back to scanning for a control whose MsgId matches when the id is not a key.
            if (!chatScreen.sentMessages.TryGetValue(messagedID, out control))
            {
                control = chatScreen.sentMessages.Values.FirstOrDefault(c => c.MsgId == messagedID);
            }
            if (control != null)
            {
                // The full mark replaces the retry, close and half marks.
                control.imgRefreshSend.Visibility = Visibility.Collapsed;
                control.imgChatClose.Visibility = Visibility.Collapsed;
                control.imgHalfAck.Visibility = Visibility.Collapsed;
                control.imgFullAck.Visibility = Visibility.Visible;
                if (control.Sentmessage != null)
                {
                    control.Sentmessage.msg_delivery_status = "Seen";
                }
            }
        }

        /// <summary>
        /// A seen mark for one message, or (empty id) for everything sent in the chat; group chats
        /// keep the delivered mark.
        /// </summary>
        internal void UpdateAckStatus(AckData ack)
        {
            // Huddles return here too, not only group chats.
            if (chatScreen.conversation.type == "groupchat" || chatScreen.conversation.type == "huddle")
            {
                return;
            }
            if (string.IsNullOrEmpty(ack.id))
            {
                // A copy of the keys is enumerated, marking every sent message seen.
                foreach (string id in chatScreen.sentMessages.Keys.ToList())
                {
                    SetMessageStatusToSeen(id);
                }
            }
            else
            {
                SetMessageStatusToSeen(ack.id);
            }
        }

        internal void pucChatMessageControl_AcknowledgementReportRequest(object sender, RoutedEventArgs e)
        {
            GetChatAcknowledgmentReport(sender);
        }

        internal void GetChatAcknowledgmentReport(object sender)
        {
            // Works for both sent and received controls; any other sender gives no id and nothing
            // happens.
            UC_ChatSendMessageControl send = sender as UC_ChatSendMessageControl;
            UC_ChatReceiveMessageControl receive = sender as UC_ChatReceiveMessageControl;
            string msgId = send != null ? send.MsgId : receive != null ? receive.MsgId : null;
            if (string.IsNullOrEmpty(msgId))
            {
                return;
            }
            // Read on the UI thread before the worker starts.
            string url = chatScreen.MainFrameControl.CurrentSite.URL;
            Thread thread = new Thread(() =>
            {
                try
                {
                    string json = new FenroDorJsonConnector(url).GetAcknowledgementReport(msgId);
                    // The JSON is handed back to the UI thread, where the window is built;
                    // failures are only logged.
                    chatScreen.Dispatcher.BeginInvoke(new UpdaterDelegate(() => ShowChatAcknowledgmentReportWindow(json, sender)));
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ChatScreen_AckMessage GetChatAcknowledgmentReport " + ex.Message, LoggingLevel.Error);
                }
            });
            thread.Start();
        }

        /// <summary>
        /// Lists the report rows (who acknowledged, and when) in a plain window.
        /// </summary>
        internal void ShowChatAcknowledgmentReportWindow(string lstrMessagesJson, object sender)
        {
            try
            {
                DataSet ds = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL).GetDataSetFromJSON(lstrMessagesJson);
                // Picks the last table with rows that is not "error": with tables "response" (1
                // row) and "data" (3 rows), "data" is listed.
                DataTable table = ds == null ? null : ds.Tables.Cast<DataTable>().LastOrDefault(t => t.Rows.Count > 0 && t.TableName != "error");
                if (table == null)
                {
                    chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                    chatScreen.txtChatMessage.Text = "No acknowledgement yet.";
                    chatScreen.ChatMessageGridHideTimer.Start();
                    return;
                }
                // Owned by tabchatscreen and centred on it; the read-only grid generates its
                // columns from the table.
                Window report = new Window
                {
                    Title = "Acknowledgement report",
                    Width = 420,
                    Height = 300,
                    Owner = chatScreen.MainFrameControl.tabchatscreen,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Content = new DataGrid { ItemsSource = table.DefaultView, IsReadOnly = true }
                };
                // Modal: the call returns only after the report window is closed.
                report.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen_AckMessage ShowChatAcknowledgmentReportWindow " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
