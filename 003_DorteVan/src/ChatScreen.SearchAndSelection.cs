using DorteVan.Data;
using DorteVan.WPFWindow;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DorteVan
{
    /// <summary>
    /// Handlers that InitializeComponent wires and the members other chat classes call. Most hand
    /// on to the helper objects (menuActions, sub_ChatScreen, chatScreen_Search).
    /// </summary>
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Delete selection
        private void SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.DeteleBulkSelectAll();
            }
        }

        private void SelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // A message control clears DeleteSelectAll while it unticks select-all itself, so only a
            // user's untick clears every message.
            if (DeleteSelectAll && sub_ChatScreen != null)
            {
                sub_ChatScreen.DeteleBulkUnSelectAll();
            }
        }

        private void btnDeleteSelction_Click(object sender, RoutedEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.DeleteSelection();
            }
        }

        private void btnCancelSelection_Click(object sender, RoutedEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.CancelDeleteSelection();
            }
        }

        private void btnDeleteSelction_MouseEnter(object sender, MouseEventArgs e)
        {
            btnDeleteSelction.Opacity = 0.8;
        }

        private void btnDeleteSelction_MouseLeave(object sender, MouseEventArgs e)
        {
            btnDeleteSelction.Opacity = 1;
        }

        public void mnuDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.MnuDeleteMessage();
            }
        }

        /// <summary>
        /// Removes the messages another client deleted (ids comma-separated) from the list and
        /// from the conversation.
        /// </summary>
        public void DeleteChatMessage(string ids)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    foreach (string id in ids.Split(','))
                    {
                        for (int i = ChatListBox.Items.Count - 1; i >= 0; i--)
                        {
                            object item = ChatListBox.Items[i];
                            string msgId = item is UC_ChatSendMessageControl ? ((UC_ChatSendMessageControl)item).MsgId
                                : item is UC_ChatReceiveMessageControl ? ((UC_ChatReceiveMessageControl)item).MsgId
                                : item is UC_ChatSystemMessageControl ? ((UC_ChatSystemMessageControl)item).MsgId : null;
                            if (msgId != null && msgId == id)
                            {
                                ChatListBox.Items.RemoveAt(i);
                            }
                        }
                        if (conversation != null)
                        {
                            conversation.messageList.RemoveAll(m => m.msgID == id);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ChatScreen DeleteChatMessage " + ex.Message, LoggingLevel.Error);
                }
            }));
        }
        #endregion

        #region Search
        private void gridSearchButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (chatScreen_Search != null)
            {
                chatScreen_Search.gridSearchButton_MouseLeftButtonDown();
            }
        }

        private void imgCancelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (chatScreen_Search != null)
            {
                chatScreen_Search.imgCancelSearch_MouseLeftButtonDown(sender, e);
            }
        }

        private void gridSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtSearch.Focus();
        }

        /// <summary>
        /// Escape closes the search bar; any other key first clears the gray "Search" prompt.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                imgCancelSearch_MouseLeftButtonDown(null, null);
            }
            else if (txtSearch.Foreground == Brushes.Gray)
            {
                txtSearch.Text = string.Empty;
                txtSearch.Foreground = Brushes.Black;
            }
        }

        private void txtSearch_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (chatScreen_Search != null)
            {
                chatScreen_Search.txtSearch_PreviewKeyUp(sender, e);
            }
        }

        private void btnSearchOnWeb_Click(object sender, RoutedEventArgs e)
        {
            if (chatScreen_Search != null)
            {
                chatScreen_Search.btnSearchOnWeb_Click();
            }
        }

        private void btnSearchOnWeb_MouseEnter(object sender, MouseEventArgs e)
        {
            btnSearchOnWeb.Opacity = 0.8;
        }

        private void btnSearchOnWeb_MouseLeave(object sender, MouseEventArgs e)
        {
            btnSearchOnWeb.Opacity = 1;
        }

        /// <summary>
        /// Words of a document as ranges (runs of letters, digits and underscores).
        /// </summary>
        public static IEnumerable<TextRange> GetAllWordRanges(FlowDocument document)
        {
            // Collected first, so callers may format the ranges while they walk them.
            List<TextRange> ranges = new List<TextRange>();
            for (TextPointer pointer = document.ContentStart; pointer != null; pointer = pointer.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (pointer.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    string run = pointer.GetTextInRun(LogicalDirection.Forward);
                    foreach (Match match in Regex.Matches(run, @"\w+"))
                    {
                        ranges.Add(new TextRange(pointer.GetPositionAtOffset(match.Index), pointer.GetPositionAtOffset(match.Index + match.Length)));
                    }
                }
            }
            return ranges;
        }

        public void ScrollToItem(object item)
        {
            ChatListBox.ScrollIntoView(item);
        }

        /// <summary>
        /// Takes the search highlight off every message text box that the search marks.
        /// </summary>
        public void clearSearchBackgroundProperty()
        {
            try
            {
                foreach (object item in ChatListBox.Items)
                {
                    RichTextBox[] boxes = null;
                    UC_ChatSendMessageControl send = item as UC_ChatSendMessageControl;
                    UC_ChatReceiveMessageControl receive = item as UC_ChatReceiveMessageControl;
                    if (send != null)
                        boxes = new RichTextBox[] { send.txtSendBlock, send.txtSendBlock_File, send.txtSendBlock_Img };
                    else if (receive != null)
                        boxes = new RichTextBox[] { receive.txtReceiveBlock, receive.txtSendBlock_File, receive.txtSendBlock_Img };
                    if (boxes == null)
                        continue;
                    foreach (RichTextBox rtb in boxes.Where(b => b != null))
                    {
                        new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd).ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Transparent);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen clearSearchBackgroundProperty " + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        #region Unread messages and scrolling
        private ScrollViewer ChatScrollViewer
        {
            get { return ChatListBox.Template == null ? null : ChatListBox.Template.FindName("ChatScrollViewer", ChatListBox) as ScrollViewer; }
        }

        /// <summary>
        /// A message that arrives while the list is scrolled up is counted in the new-message
        /// strip; at the bottom it is seen at once.
        /// </summary>
        public void IncreaseUnreaadCount()
        {
            ScrollViewer viewer = ChatScrollViewer;
            if (viewer != null && viewer.VerticalOffset < viewer.ScrollableHeight)
            {
                UnreadMessageCount++;
                NewMessageCount.Text = UnreadMessageCount == 1 ? "1 new message" : UnreadMessageCount + " new messages";
                gridUnreadMessage.Visibility = Visibility.Visible;
            }
        }

        public void CollapsedUnreadMessageCount()
        {
            UnreadMessageCount = 0;
            gridUnreadMessage.Visibility = Visibility.Collapsed;
        }

        private void gridUnreadMessage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ScrollViewer viewer = ChatScrollViewer;
            if (viewer != null)
            {
                viewer.ScrollToBottom();
            }
            CollapsedUnreadMessageCount();
        }

        private void listBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer viewer = e.OriginalSource as ScrollViewer;
            if (viewer != null && UnreadMessageCount > 0 && viewer.VerticalOffset >= viewer.ScrollableHeight)
            {
                CollapsedUnreadMessageCount();
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The pointer under the selected tab header follows the header when the screen resizes.
            if (MainFrameControl != null && MainFrameControl.tabchatscreen != null)
            {
                MainFrameControl.tabchatscreen.ChangeArrowposition();
            }
        }
        #endregion

        #region Failed messages
        /// <summary>
        /// Sent messages still waiting for the server are marked failed (the socket is gone).
        /// </summary>
        public void setAllOnGoingChatMessageStatusToFail()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (UC_ChatSendMessageControl control in sentMessages.Values)
                {
                    if (control.imgRefreshSend.Visibility == Visibility.Visible)
                    {
                        control.ShowMessageFailed();
                    }
                }
            }));
        }

        /// <summary>
        /// Sends again every message marked failed, before anything new is sent.
        /// </summary>
        public void sendFailedChatMessagesFirst()
        {
            try
            {
                foreach (UC_ChatSendMessageControl control in sentMessages.Values)
                {
                    if (control.imgChatClose.Visibility != Visibility.Visible || control.Sentmessage == null)
                        continue;
                    control.Sentmessage.to = conversation.id;
                    string request = PulseRequestEncoder.CreateMessageRequest(control.Sentmessage);
                    if (request != null)
                    {
                        control.imgChatClose.Visibility = Visibility.Collapsed;
                        control.imgRefreshSend.Visibility = Visibility.Visible;
                        ChatEngine.SendChatMessage(request);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen sendFailedChatMessagesFirst " + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        #region Attachments
        /// <summary>
        /// Box-stored files are opened through the view URL the server gives for them.
        /// </summary>
        public void GetAttachmentURL(string attachmentId)
        {
            string site = MainFrameControl.CurrentSite.URL;
            Thread thread = new Thread(() =>
            {
                try
                {
                    FenroDorJsonConnector connector = new FenroDorJsonConnector(site);
                    DataSet ds = connector.GetDataSetFromJSON(connector.GetAttachmentURL(attachmentId));
                    DataTable table = ds == null ? null : ds.Tables.Cast<DataTable>().FirstOrDefault(t => t.Columns.Contains("url") && t.Rows.Count > 0);
                    if (table != null)
                    {
                        Helper.StartProcess(table.Rows[0]["url"].ToString());
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new Action(FileNotExistsMessage));
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ChatScreen GetAttachmentURL " + ex.Message, LoggingLevel.Error);
                }
            });
            thread.Start();
        }

        private void imgCloseNoIM_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridNoSend.Visibility = Visibility.Collapsed;
            gridGroupCreate.Visibility = Visibility.Collapsed;
        }

        private void gridUpdate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mnuRefreshChat_Click(null, null);
        }
        #endregion

        #region Acknowledgement
        /// <summary>
        /// Shows the icon of the chosen acknowledgement kind: a timer for auto-delete ("D"), a tick
        /// for click ("T") or initials ("S").
        /// </summary>
        public void SetActType()
        {
            try
            {
                string type = AcknowledgementType == null ? string.Empty : AcknowledgementType.ToUpper();
                if (type == string.Empty)
                {
                    ImgAcknowledgementRequired.ToolTip = null;
                    return;
                }
                ImgAcknowledgementRequired.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(ChatScreen_AckMessage.AckImage(type), UriKind.Absolute));
                ImgAcknowledgementRequired.ToolTip = type == "D" ? "Deleted after it is read" : type == "S" ? "Acknowledge with initials" : "Acknowledgement required";
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen SetActType " + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        #region Menus
        public void setMuteMenuIcon(string pimagePath)
        {
            if (menuActions != null)
            {
                menuActions.setMuteMenuIcon(pimagePath);
            }
        }

        public void mnuAddMembers_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.mnuAddMembers_Click();
            }
        }

        /// <summary>
        /// Opens the group settings (the group dialog in its change-details mode); the member
        /// settings fetch refreshes it while it is open.
        /// </summary>
        public void mnuSetGroupSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                createGroupWindow = new CreateGroup(this);
                createGroupWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen mnuSetGroupSettings_Click " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                createGroupWindow = null;
            }
        }

        private void mnuConfigureIntegrations_Click(object sender, RoutedEventArgs e)
        {
            Intergrations integrations = new Intergrations(this);
            integrations.Owner = MainFrameControl.tabchatscreen;
            integrations.ShowDialog();
        }

        private void _mnuViewFiles_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null) menuActions._mnuViewFiles_Click();
        }

        private void mnuViewFiles_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null) menuActions.mnuViewFiles_Click();
        }

        private void mnuViewMembers_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null) menuActions.mnuViewMembers_Click();
        }

        private void _mnuDeleteMessage_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuDeleteMessage_MouseEnter(); }
        private void _mnuDeleteMessage_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuDeleteMessage_MouseLeave(); }
        private void _mnuHuddle_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuHuddle_MouseEnter(); }
        private void _mnuHuddle_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuHuddle_MouseLeave(); }
        private void _mnuViewFiles_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuViewFiles_MouseEnter(); }
        private void _mnuViewFiles_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuViewFiles_MouseLeave(); }
        private void _mnuinfo_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuinfo_MouseEnter(); }
        private void _mnuinfo_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuinfo_MouseLeave(); }
        private void mnuAddMembers_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuAddMembers_MouseEnter(); }
        private void mnuAddMembers_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuAddMembers_MouseLeave(); }
        private void mnuConfigureIntegrations_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuConfigureIntegrations_MouseEnter(); }
        private void mnuConfigureIntegrations_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuConfigureIntegrations_MouseLeave(); }
        private void mnuDeleteMessage_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuDeleteMessage_MouseEnter(); }
        private void mnuDeleteMessage_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuDeleteMessage_MouseLeave(); }
        private void mnuFollow_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuFollow_MouseEnter(); }
        private void mnuFollow_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuFollow_MouseLeave(); }
        private void mnuHuddle_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuHuddle_MouseEnter(); }
        private void mnuHuddle_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuHuddle_MouseLeave(); }
        private void mnuLeaveChat_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuLeaveChat_MouseEnter(); }
        private void mnuLeaveChat_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuLeaveChat_MouseLeave(); }
        private void mnuMuteConvo_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuMuteConvo_MouseEnter(); }
        private void mnuMuteConvo_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuMuteConvo_MouseLeave(); }
        private void mnuRefreshChat_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuRefreshChat_MouseLeave(); }
        private void mnuSetGroupSettings_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuSetting_MouseEnter(); }
        private void mnuViewFiles_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuViewFiles_MouseEnter(); }
        private void mnuViewFiles_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuViewFiles_MouseLeave(); }
        private void mnuViewMembers_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuViewMembers_MouseEnter(); }
        private void mnuViewMembers_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuViewMembers_MouseLeave(); }
        #endregion
    }
}
