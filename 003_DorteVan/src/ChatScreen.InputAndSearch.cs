/*
 * Handles typing in the chat box and the co-worker picker, builds outgoing message objects, and
 * routes attachment, clipboard-paste, link and menu clicks. Keystrokes in the chat box either send
 * (Enter) or send a compose notice and restart inactiveTypingTimer. ChatTextBox_TextChanged copies
 * the text into chatTextbox_Text, which InActive_Timer_Elapsed reads to choose between a paused
 * and an inactive notice. isKeyEnterUsed is set before a send so that the next TextChanged call
 * only clears it and returns. Files wait in listFileToUpload, with controls in stkAttach, until
 * HandleChatFiles sends them and empties both. Several handlers only forward to helper objects
 * when those are non-null.
 */
using Hardcodet.Wpf.TaskbarNotification;
using FenroDorCommons;
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Speech.Synthesis;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WPF = System.Windows.Controls;
using System.ComponentModel;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for ChatScreen.xaml
    /// </summary>
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Enter sends, Shift+Enter is left to the text box, and every other key counts as typing.
        /// If the send button is disabled, every key returns at once, so no compose notice goes out
        /// either.
        /// </summary>
        private void ChatTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (!btnSendMessage.IsEnabled)
                {
                    return;
                }
                if (e.Key == Key.Return)
                {
                    // A Shift+Enter press returns before e.Handled is set, so the text box still
                    // gets the key.
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                    {
                        return;
                    }
                    // Text sends a plain message only when no files are queued. With files queued,
                    // Enter goes to HandleChatFiles, which sends the trimmed text with the files.
                    // If there is no text and no file, nothing is sent, but revisionCount is still
                    // reset.
                    if (ChatTextBox.Text.Trim().Length > 0 && listFileToUpload.Count == 0)
                    {
                        isTyping = false;
                        // This is set before SendChatMessage so that ChatTextBox_TextChanged skips
                        // the change raised when the box is emptied.
                        isKeyEnterUsed = true;
                        SendChatMessage();
                        // Stopping the timer after the send keeps InActive_Timer_Elapsed from
                        // sending a paused or inactive notice for text that has already gone.
                        inactiveTypingTimer.Stop();
                        e.Handled = true;
                        CollapsedUnreadMessageCount();
                    }
                    else if (listFileToUpload.Count > 0)
                    {
                        HandleChatFiles();
                    }
                    revisionCount = 0;
                }
                else
                {
                    // Each key other than Enter sends a compose notice. Restarting the timer moves
                    // the paused/inactive check to one full interval after the last keystroke.
                    SendComposeMessage();
                    inactiveTypingTimer.Stop();
                    inactiveTypingTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatTextBox_PreviewKeyDown Ex: ---" + ex.Message);
            }
        }

        /// <summary>
        /// WithOutText picks between sending the trimmed box text and an empty body. Clipboard
        /// pastes use the empty body, so the files go out without touching the typed text.
        /// </summary>
        private void HandleChatFiles(bool WithOutText = false)
        {
            try
            {
                // In the "#NEW#" conversation, files without text are not sent. The method returns
                // before the list is reset, so the files stay queued for a later Enter.
                if (conversation.userID == "#NEW#" && ChatTextBox.Text.Trim().Length == 0)
                {
                    return;
                }
                isKeyEnterUsed = true;
                isTyping = false;
                if (!WithOutText)
                {
                    UpdataChatFile(ChatTextBox.Text.Trim());
                }
                else
                {
                    UpdataChatFile(string.Empty, WithOutText);
                }
                // Assigning a new list, rather than calling Clear, leaves any earlier reference to
                // the old list unchanged.
                listFileToUpload = new List<string>();
                // All attachment controls are removed so the strip matches the now-empty file
                // list.
                if (stkAttach.Children.Count > 0)
                {
                    stkAttach.Children.RemoveRange(0, stkAttach.Children.Count);
                }
                CollapsedUnreadMessageCount();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("HandleChatFiles Ex: ---" + ex.Message);
            }
        }

        /// <summary>
        /// Copies the text into chatTextbox_Text for the inactivity timer. For the "#NEW#"
        /// conversation, it enables the send button only when the text is non-blank. For other
        /// conversations, it queues a real-time text event.
        /// </summary>
        private void ChatTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                // The flag is consumed here. The change that follows a send is ignored once and
                // chatTextbox_Text is not updated for it. A null conversation also returns early
                // and clears the flag.
                if (isKeyEnterUsed || conversation == null)
                {
                    isKeyEnterUsed = false;
                    return;
                }
                chatTextbox_Text = ChatTextBox.Text;
                if (conversation.userID == "#NEW#")
                {
                    if (ChatTextBox.Text.Trim().Length > 0)
                    {
                        btnSendMessage.IsEnabled = true;
                    }
                    else
                    {
                        btnSendMessage.IsEnabled = false;
                    }
                }
                else
                {
                    // The work is deferred through the dispatcher, so the text read inside the
                    // action is the box content when the action runs, which may be later than the
                    // change that raised this event.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            if (MainFrameControl.hyperRealTimeChat && conversation.type == "chat")
                            {
                                // Each queued entry is a three-item list in a fixed order: the
                                // event args, the text, then the conversation.
                                List<object> hyperEventArgs = new List<object>(3);
                                hyperEventArgs.Add(e);
                                String text = ChatTextBox.Text;
                                hyperEventArgs.Add(text);
                                hyperEventArgs.Add(conversation);

                                // The queue is locked because it is shared with BWHyperRealtime,
                                // which the next step starts.
                                lock (hyperRealtimeQueue)
                                {
                                    try
                                    {
                                        hyperRealtimeQueue.Enqueue(hyperEventArgs);
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("ChatTextBox_TextChanged ex=Lock" + ex.Message);
                                    }
                                }

                                // Only one worker run is started at a time. A BackgroundWorker
                                // throws InvalidOperationException if RunWorkerAsync is called
                                // while it is busy.
                                if (!BWHyperRealtime.IsBusy)
                                {
                                    BWHyperRealtime.RunWorkerAsync();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("ChatTextBox_TextChanged2 ex=Lock" + ex.Message);
                        }
                    }));
                }
                // When the box becomes empty, an inactive notice goes out at once and the timer is
                // stopped, so no paused notice follows.
                if (ChatTextBox.Text.Length == 0 && !isKeyEnterUsed)
                {
                    SendInactiveMessage();
                    inactiveTypingTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatTextBox_TextChanged1 ex=Lock" + ex.Message);
            }
        }

        /// <summary>
        /// Check the message is already present in the HistoryListview
        /// </summary>
        /// <param name="pmsgID"></param>
        /// <returns></returns>
        public bool checkMessageAlreadyInView(string pmsgID)
        {
            // Scans ChatListBox linearly and compares MsgId on sent, received and system message
            // controls, stopping at the first match. A null or empty id returns false without
            // scanning, and items of any other type are skipped.
            bool isMessageAlreadyPresentInChatView = false;
            if (!string.IsNullOrEmpty(pmsgID))
            {
                for (int i = 0; i < ChatListBox.Items.Count; i++)
                {
                    UC_ChatSendMessageControl sentMsgControl = ChatListBox.Items[i] as UC_ChatSendMessageControl;
                    if (sentMsgControl != null && sentMsgControl.MsgId == pmsgID)
                    {
                        isMessageAlreadyPresentInChatView = true;
                        break;
                    }
                    UC_ChatReceiveMessageControl reciveMsgControl = ChatListBox.Items[i] as UC_ChatReceiveMessageControl;
                    if (reciveMsgControl != null && reciveMsgControl.MsgId == pmsgID)
                    {
                        isMessageAlreadyPresentInChatView = true;
                        break;
                    }
                    UC_ChatSystemMessageControl systemMsgControl = ChatListBox.Items[i] as UC_ChatSystemMessageControl;
                    if (systemMsgControl != null && systemMsgControl.MsgId == pmsgID)
                    {
                        isMessageAlreadyPresentInChatView = true;
                        break;
                    }
                }
            }
            return isMessageAlreadyPresentInChatView;
        }

        private void colleagueListBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FocusAutocompletebox();
        }

        private void colleagueListBox_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Setting Handled in the preview focus event cancels the focus change. This stops the
            // ListBoxItem that wraps the AutoCompleteBox from taking focus itself.
            IInputElement focus = e.NewFocus;
            if (focus != null)
            {
                ListBoxItem lbi = focus as ListBoxItem;
                if (lbi != null)
                {
                    AutoCompleteBox auto = lbi.Content as AutoCompleteBox;
                    if (auto != null)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// The list holds ComposeTeamControl chips, and the handlers treat the last index as the
        /// search box. For example, with chips A and B, index 2 is the search box. Delete and
        /// Backspace remove chips, while Left and Right move selection and keyboard focus between
        /// chips and the search box.
        /// </summary>
        private void colleagueListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                ComposeTeamControl senduserControl = colleagueListBox.SelectedItem as ComposeTeamControl;
                if (senduserControl != null)
                {
                    // The index is read before removal so the item that slides into that slot can
                    // be selected. With A, B and the box, deleting A at 0 selects B, now at 0.
                    // Deleting B at 1 leaves the box at 1, which is not a chip, so focus goes to
                    // the search box.
                    int removeAt = colleagueListBox.SelectedIndex;
                    RemoveTeamControl(senduserControl);
                    ComposeTeamControl senduserControlIndex = colleagueListBox.Items[removeAt] as ComposeTeamControl;
                    if (senduserControlIndex != null)
                    {
                        colleagueListBox.SelectedIndex = removeAt;
                    }
                    else
                    {
                        FocusAutocompletebox();
                    }
                }
            }
            else if (e.Key == Key.Back)
            {
                ComposeTeamControl senduserControl = colleagueListBox.SelectedItem as ComposeTeamControl;
                if (senduserControl != null)
                {
                    int removeAt = colleagueListBox.SelectedIndex;
                    RemoveTeamControl(senduserControl);
                    // Backspace moves to the previous chip and gives its container keyboard focus.
                    // Removing the first chip, at index 0, sends focus to the search box instead.
                    if (removeAt != 0)
                    {
                        colleagueListBox.SelectedIndex = removeAt - 1;
                        ComposeTeamControl senduserControlIndex = colleagueListBox.Items[colleagueListBox.SelectedIndex] as ComposeTeamControl;
                        var listboxitem = colleagueListBox.ItemContainerGenerator.ContainerFromItem(senduserControlIndex) as ListBoxItem;

                        Keyboard.Focus(listboxitem);
                    }
                    else
                    {
                        FocusAutocompletebox();
                    }
                }
                else if (string.IsNullOrEmpty(ColleagueSearch.Text))
                {
                    // With no chip selected and an empty search text, Backspace removes the item
                    // just before the selection. With A, B and the box selected at 2, B at index 1
                    // is removed.
                    int removeAtIndex = colleagueListBox.SelectedIndex - 1;
                    if (removeAtIndex > -1)
                    {
                        ComposeTeamControl senduserControlIndex = colleagueListBox.Items[removeAtIndex] as ComposeTeamControl;
                        RemoveTeamControl(senduserControlIndex);
                    }
                }
            }
            else if (e.Key == Key.Left)
            {
                // At the search box position, Left leaves for the previous chip only when the
                // search text is empty, so Left inside typed text still moves the caret. The
                // SelectedIndex check is needed for an empty list, where -1 equals Count - 1.
                if (colleagueListBox.SelectedIndex == colleagueListBox.Items.Count - 1)
                {
                    if ((string.IsNullOrEmpty(ColleagueSearch.SearchText)) && colleagueListBox.Items.Count > 1 && colleagueListBox.SelectedIndex != -1)
                    {
                        ComposeTeamControl senduserControl = colleagueListBox.Items[colleagueListBox.SelectedIndex - 1] as ComposeTeamControl;
                        if (senduserControl != null)
                        {
                            colleagueListBox.SelectedIndex = colleagueListBox.SelectedIndex - 1;
                            ListBoxItem lwi = colleagueListBox.ItemContainerGenerator.ContainerFromItem(senduserControl) as ListBoxItem;
                            Keyboard.Focus(lwi);
                            e.Handled = true;
                        }
                    }
                }
                else if (colleagueListBox.Items.Count > 1 && colleagueListBox.SelectedIndex > 0)
                {
                    ComposeTeamControl senduserControlLeft = colleagueListBox.Items[colleagueListBox.SelectedIndex - 1] as ComposeTeamControl;
                    if (senduserControlLeft != null)
                    {
                        colleagueListBox.SelectedIndex = colleagueListBox.SelectedIndex - 1;
                        ComposeTeamControl senduserControl = colleagueListBox.Items[colleagueListBox.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem lwi = colleagueListBox.ItemContainerGenerator.ContainerFromItem(senduserControl) as ListBoxItem;
                        Keyboard.Focus(lwi);
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == Key.Right)
            {
                // From the last chip, at Count - 2, Right goes to the search box. From any earlier
                // chip it selects and focuses the next chip. At the box itself, Count - 1, nothing
                // happens.
                if (colleagueListBox.Items.Count > 1)
                {
                    if (colleagueListBox.SelectedIndex == colleagueListBox.Items.Count - 2)
                    {
                        FocusAutocompletebox();
                        e.Handled = true;
                    }
                    else if (colleagueListBox.SelectedIndex > -1 && colleagueListBox.SelectedIndex != colleagueListBox.Items.Count - 1)
                    {
                        ComposeTeamControl senduserControlRight = colleagueListBox.Items[colleagueListBox.SelectedIndex + 1] as ComposeTeamControl;
                        if (senduserControlRight != null)
                        {
                            colleagueListBox.SelectedIndex = colleagueListBox.SelectedIndex + 1;
                            ComposeTeamControl senduserControl = colleagueListBox.Items[colleagueListBox.SelectedIndex] as ComposeTeamControl;
                            ListBoxItem lwi = colleagueListBox.ItemContainerGenerator.ContainerFromItem(senduserControl) as ListBoxItem;
                            Keyboard.Focus(lwi);
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        private void ColleagueSearch_DropDownClosing(object sender, System.Windows.Controls.RoutedPropertyChangingEventArgs<bool> e)
        {
            // The chosen suggestion becomes a chip when the drop-down closes. A selected item that
            // is not a TeamOrFollowersList reaches AddTeamControl as null.
            if (ColleagueSearch.SelectedItem != null)
            {
                AddTeamControl(ColleagueSearch.SelectedItem as TeamOrFollowersList);
            }
        }

        private void ColleagueSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            // Placeholder text is recognised by exact string match and cleared. Selecting the last
            // index puts the list selection on the search box position.
            if (ColleagueSearch.Text == "Start typing in a co-worker name or email")
            {
                ColleagueSearch.Text = "";
                ColleagueSearch.Foreground = Brushes.Black;
            }
            colleagueListBox.SelectedIndex = colleagueListBox.Items.Count - 1;
        }

        private void ColleagueSearch_KeyDown(object sender, KeyEventArgs e)
        {
            ShowTeamChatTooltipPopup();
        }

        private void ColleagueSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Return, Tab, Oem1 (the semicolon key on US layouts), Space and comma all act as
            // separators that turn the typed entry into a chip through CreateControl.
            if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Oem1 || e.Key == Key.Space
                || e.Key == Key.OemComma )
            {
                CreateControl();
            }
        }

        private void ColleagueSearch_Loaded(object sender, RoutedEventArgs e)
        {
            ColleagueSearch.Text = "Start typing in a co-worker name or email";
            // The paste hook must go on the TextBox named "Text" inside the control template,
            // because the AutoCompleteBox itself does not receive the paste. If the template has
            // no such part, pasting is not hooked.
            var textbox = ColleagueSearch.Template.FindName("Text", ColleagueSearch) as TextBox;
            if (textbox != null)
            {
                DataObject.AddPastingHandler(textbox, new DataObjectPastingEventHandler(OnPaste));
            }
            // Members are loaded only when the list is empty and the new-conversation header is
            // visible. The load runs later at Render priority, and failures are logged at Info
            // level.
            if (teamMembers.Count == 0 && gridNewHeader.Visibility == Visibility.Visible)
            {
                MainFrameControl.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                {
                    try
                    {
                        SetTeamMemberCombo();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChatScreen.cs  ColleagueSearch_Loaded Ex_" + ex.Message, LoggingLevel.Info, null, false);
                    }
                }));
            }
        }

        private void ColleagueSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            // Any pending typed entry is committed before the placeholder text is restored, so the
            // entry is not lost when focus leaves.
            CreateControl();
            SetDefaultTextAutoComplete();
        }

        private void ColleagueSearch_PreviewDragEnter(object sender, System.Windows.DragEventArgs e)
        {
            e.Effects = DragDropEffects.All;
            e.Handled = true;
        }

        private void ColleagueSearch_TextChanged(object sender, System.Windows.RoutedEventArgs ex)
        {
            // Only the first text change after a paste commits the text. The flag is cleared on
            // every change, so later typing does not trigger CreateControl.
            if (this.IsPasteDone)
            {
                this.IsPasteDone = false;
                CreateControl();
            }
            this.IsPasteDone = false;
        }

        public StackPanel CreateChatMessage(MessageData message)
        {
            // Builds a horizontal row with one wrapping text block, 250 units wide, that reads
            // "userName : body".
            StackPanel stckPanel = new StackPanel();
            stckPanel.Orientation = Orientation.Horizontal;
            TextBlock txtBlockMsg = new TextBlock();
            txtBlockMsg.Width = 250;
            txtBlockMsg.TextWrapping = TextWrapping.Wrap;
            txtBlockMsg.Text = message.userName + " : " + message.body;
            stckPanel.Children.Add(txtBlockMsg);
            return stckPanel;
        }
        /// <summary>
        /// Creates Message.
        /// </summary>
        public MessageData CreateChatMessage(bool clearTextBox = true, bool GiFMessage = false, string GUrl = "", bool WithoutText = false)
        {
            // Returns null unless the frame, current site, conversation and conversation type are
            // all present. The caller must handle null.
            if (MainFrameControl != null && MainFrameControl.CurrentSite != null && conversation != null && conversation.type != null)
            {
                MessageData messages = new MessageData();
                if (!WithoutText)
                {
                    messages.body = ChatTextBox.Text.Trim();
                }
                else
                {
                    messages.body = string.Empty;
                }
                // A GIF message replaces the body with GUrl, whatever the box text. The box is
                // cleared only for a plain text message, so GIF and file-only sends keep the
                // draft.
                if (GiFMessage)
                {
                    messages.body = GUrl;
                }
                if (clearTextBox && !GiFMessage && !WithoutText)
                {
                    ChatTextBox.Text = string.Empty;
                }
                messages.from = MainFrameControl.CurrentSite.UserPrimaryID;
                // The id is the current UTC tick count written as a decimal string.
                messages.id = DateTime.UtcNow.Ticks.ToString();
                if (messages.body.Length > 0)
                {
                    Console.WriteLine("From Client message.id = " + messages.id);
                }
                messages.platform = "13";
                // Acknowledgement fields are set only for non-GIF messages with a non-empty
                // IsAcknowledgementRequired. The member count excludes one member, so five members
                // give "4".
                if (!string.IsNullOrEmpty(IsAcknowledgementRequired) && !GiFMessage)
                {
                    messages.is_ack_required = IsAcknowledgementRequired;
                    messages.conversation_members_count = (conversation.members.Count - 1).ToString();
                    messages.workflow_participants_count = 0.ToString();
                }
                if (!GiFMessage)
                {
                    messages.ack_type = AcknowledgementType;
                }
                // Conversation types are mapped for the wire: "outlookchat" is sent as "chat" and
                // "huddle" as "groupchat". Any other type passes through unchanged.
                if (conversation.type == "outlookchat")
                {
                    messages.type = "chat";
                }
                else if (conversation.type == "huddle")
                {
                    messages.type = "groupchat";
                }
                else
                {
                    messages.type = conversation.type;
                }
                messages.userName = MainFrameControl.CurrentSite.UserName;
                messages.to = conversation.id;
                messages.jid = Constants.SESSION_ID;
                return messages;
            }
            return null;
        }

        /// <summary>
        /// Adds six string columns to the given table and returns that same table. Calling it twice
        /// on one table throws DuplicateNameException, because the column names repeat.
        /// </summary>
        private DataTable createTableforMEssages(DataTable table)
        {
            DataColumn dtcolumn = new DataColumn("chatMessage", typeof(string));
            table.Columns.Add(dtcolumn);

            dtcolumn = new DataColumn("chatUseName", typeof(string));
            table.Columns.Add(dtcolumn);

            dtcolumn = new DataColumn("chatUserPhoto", typeof(string));
            table.Columns.Add(dtcolumn);

            dtcolumn = new DataColumn("chatCreatedat", typeof(string));
            table.Columns.Add(dtcolumn);

            dtcolumn = new DataColumn("isSelfMessage", typeof(string));
            table.Columns.Add(dtcolumn);

            dtcolumn = new DataColumn("chatAckImg", typeof(string));
            table.Columns.Add(dtcolumn);
            return table;
        }


        public void DisableMenu()
        {
        }

        /// <summary>
        /// Calls the ChatScreen_FetchChatMessages.cs class FetchChatMessages function.
        /// </summary>
        public void FetchChatMessages(string createdAt = "", Grid PreviousButtonGrid = null, bool pfetchFromServer = false, bool scrollToBottom = false)
        {
            // Forwards to the fetch helper when it exists. The finally block resets
            // isViewHistoryClick even when the helper is null or the fetch throws.
            try
            {
                if (chatScreen_FetchChatMessages != null)
                {
                    chatScreen_FetchChatMessages.FetchChatMessages(createdAt, PreviousButtonGrid, pfetchFromServer,scrollToBottom);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.cs - FetchChatMessages - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Exception, null, false);
            }
            finally
            {
                isViewHistoryClick = false;
            }
        }

        /// <summary>
        /// Calls the ChatScreen_FetchChatMessages.cs class FetchConversationData function.
        /// </summary>
        public void FetchConversationData()
        {
            try
            {
                if (chatScreen_FetchChatMessages != null)
                {
                    chatScreen_FetchChatMessages.FetchConversationData();
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("FetchConversationData() Chat Screen ex::" + Ex.Message);
            }
        }

        /// <summary>
        /// Get Team Part Of Team members on ChatPage
        /// </summary>
        public void FetchMembersData()
        {
            try
            {
                // Members are fetched only when the member menu has at most one item. The request
                // runs synchronously on the caller's thread.
                if (btnTeamList.lbMemberList.Items.Count <= 1)
                {
                    FenroDorJsonConnector JSONreader = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    string membersData = JSONreader.GetMembersData(conversation.id, groupType, subgroupType);
                    MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                    // An empty or unparsable response keeps the existing conversation.members. The
                    // menu is rebuilt in either case.
                    if (membersData != string.Empty)
                    {
                        JSONMemebersData memberResponse1 = JSON.JSONReader.ConvertJSONToObject<JSONMemebersData>(membersData);
                        if (memberResponse1 != null)
                        {
                            conversation.members = memberResponse1.ms_response.members;
                        }
                    }
                    SetMemberMenuItem();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.cs - FetchMembersData - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Exception, null, false);
                return;
            }
        }

        private void grdclose_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Climbs four parents from the clicked close grid to reach its
            // UC_UploadFileTabControl. This depends on the exact visual nesting of that control.
            UC_UploadFileTabControl uc = (UC_UploadFileTabControl)((Border)((Grid)((Grid)(sender as Grid).Parent).Parent).Parent).Parent;
            if (uc != null)
            {
                // The control is only collapsed, not removed from stkAttach. List.Remove drops
                // only the first matching path, so a file added twice stays queued once.
                uc.Visibility = Visibility.Collapsed;
                string fletoupload = uc.Uploadfileordirpaths.Uploadsrcfilepath;
                if (fletoupload != null && fletoupload != string.Empty)
                {
                    listFileToUpload.Remove(fletoupload);
                }

                // Unsubscribing stops the collapsed control from calling back into this screen.
                uc.grdclose.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(grdclose_MouseLeftButtonUp);
            }
        }

        private void gridAddMemberMenu_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Finds the first tab whose DataContext string is "#NEW#" and displays it. It then
            // adds this conversation's user as a chip there unless that user is already present.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                ChatScreen chatScreen = null;
                for (int i = 0; i < MainFrameControl.tabchatscreen.ChatTabControl.Items.Count; i++)
                {
                    TabItem tabItem = MainFrameControl.tabchatscreen.ChatTabControl.Items[i] as TabItem;
                    if (tabItem.DataContext != null && tabItem.DataContext.ToString() == "#NEW#")
                    {
                        chatScreen = tabItem.Content as ChatScreen;
                        MainFrameControl.DisplayChatScreen(chatScreen.conversation);
                        break;
                    }
                }
                if (chatScreen != null && !chatScreen.checkMemberObjectPresentInTextBox(conversation.userID))
                {
                    chatScreen.AddTeamControl(null, conversation);
                }
            }));

        }

        private void gridAddMemberToTeam_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Switches the header into add-member mode by showing the new header with its close
            // and tick grids.
            gridHeader.Visibility = Visibility.Collapsed;
            gridNewHeader.Visibility = Visibility.Visible;
            addColleaguecloseGrid.Visibility = Visibility.Visible;
            addColleagueTickGrid.Visibility = Visibility.Visible;
        }

        private void gridUnMuteConvo_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.GridUnMuteConvo();
            }
        }

        private void HandleKeyDownEvent(object sender, KeyEventArgs e)
        {
            try
            {
                // On Ctrl+V, copied files are queued and sent at once without text. A copied image
                // is first saved as a PNG temp file and then sent the same way.
                if (e.Key == Key.V && (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    if (System.Windows.Clipboard.ContainsFileDropList())
                    {
                        var files = System.Windows.Clipboard.GetFileDropList();
                        // Only paths that still exist on disk are queued, so entries for deleted
                        // files are dropped silently.
                        foreach (var file in files.Cast<string>().Select(fileName => fileName.ToString()).Where(System.IO.File.Exists))
                        {
                            listFileToUpload.Add(file);
                            CreteUploadControl(file);
                        }
                        HandleChatFiles(WithOutText: true);
                    }
                    else if (System.Windows.Clipboard.ContainsImage())
                    {
                        try
                        {
                            // The clipboard image is read on a separate STA thread, because the
                            // WPF clipboard needs a single-threaded apartment.
                            ThreadStart ts = new ThreadStart(() =>
                            {
                                string strTempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), (DateTime.Now.Ticks) + ".png");
                                // isWorkingClipboard stops overlapping pastes from writing at the
                                // same time. If the save fails, the flag is reset and no file
                                // exists, so nothing gets queued.
                                if (!isWorkingClipboard)
                                    try
                                    {
                                        isWorkingClipboard = true;
                                        using (var fileStream = new FileStream(strTempPath, System.IO.FileMode.Create))
                                        {
                                            var bitmapEncoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                                            bitmapEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(System.Windows.Clipboard.GetImage()));

                                            bitmapEncoder.Save(fileStream);
                                        }
                                    }
                                    catch { isWorkingClipboard = false; }

                                // Queuing and sending run on the MainFrame.Current scheduler, so
                                // listFileToUpload and the attachment controls are changed there
                                // rather than on the STA thread. The flag is cleared when the task
                                // finishes.
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            if (File.Exists(strTempPath))
                                            {
                                                listFileToUpload.Add(strTempPath);
                                                CreteUploadControl(strTempPath);
                                                HandleChatFiles(WithOutText: true);
                                            }
                                            isWorkingClipboard = false;
                                        }
                                        catch { isWorkingClipboard = false; }
                                    },
                                    System.Threading.CancellationToken.None,
                                    TaskCreationOptions.None,
                                    MainFrame.Current);
                            });

                            Thread thread = new Thread(ts);
                            thread.SetApartmentState(ApartmentState.STA);
                            thread.Start();
                        }
                        catch { isWorkingClipboard = false; }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("HandleKeyDownEvent Ex::" + Ex.Message, LoggingLevel.Exception, null, false);
            }
        }

        private void handleStartHuddleConversation(string pconversationID)
        {
            if (handleConversationcs != null)
            {
                handleConversationcs.HandleStartHuddleConversation(pconversationID);
            }
        }

        public void handleStartNewConversation(MessageData pMessageObj, string pstrAttachmentID, string pstrUSERIDs, string pstrMailIDs, string pconversationID, string pConversationScreenName)
        {
            try
            {
                if (handleConversationcs != null)
                {
                    handleConversationcs.HandleStartNewConversation(pMessageObj, pstrAttachmentID, pstrUSERIDs, pstrMailIDs, pconversationID, pConversationScreenName);
                }
            }
            catch(Exception ex)
            {
               Helper.WriteToLogFile("Chat screen handleStartNewConversation"+ ex.Message);
            }
        }

        public void hideTeamMemberGridPlaceHolder(TeamOrFollowersList Teamemberitem)
        {
            // Switches a member entry from placeholder to photo by showing the image, hiding the
            // placeholder, and resetting the colour and initials.
            Teamemberitem.gridProfileImageVisibility = "Visible";
            Teamemberitem.gridProfilePlaceHolderVisibility = "Collapsed";
            Teamemberitem.borderPlaceHolderColor = Helper.ProfilePlaceHolderGridColor[0];
            Teamemberitem.profileName = string.Empty;
        }

        public void hyperLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink messageLink = sender as Hyperlink;
                if (messageLink != null)
                {
                    MessageData messgeData = messageLink.DataContext as MessageData;
                    if (messgeData != null)
                    {
                        // The click is reported with SendFileClickedMessage before the download
                        // opens. The session cookie is appended after a "?", so a URL U opens as U
                        // + "?" + the cookie.
                        string strDownloadURl = messgeData.download_url;
                        if (!string.IsNullOrEmpty(strDownloadURl))
                        {
                            SendFileClickedMessage(messgeData.attachmentName);
                            Helper.StartProcess(strDownloadURl + "?" + Constants.COOKIE);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Chat screen hyperLink_Click" + Ex.Message);
            }
        }

        public void hyperLinkHuddle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink messageLink = sender as Hyperlink;
                if (messageLink != null)
                {
                    MessageData messgeData = messageLink.DataContext as MessageData;
                    if (messgeData != null)
                    {
                        var results = LinkFinder.Find(messgeData.body);
                        // For "EIM" messages, only an absolute http or https link found in the
                        // body is opened.
                        if (messgeData.subType == "EIM")
                        {
                            String extlinkUrl = LinkFinder.FindLink(messgeData.body);
                            Uri extlinkUri;
                            if (Uri.TryCreate(extlinkUrl, UriKind.Absolute, out extlinkUri)
                                && (extlinkUri.Scheme == Uri.UriSchemeHttp || extlinkUri.Scheme == Uri.UriSchemeHttps))
                            {
                                Helper.StartProcess(extlinkUri.AbsoluteUri);
                            }
                        }
                        else if (results.Count > 0)
                        {
                            string url = MainFrameControl.CurrentSite.URL + results[0].Href;
                            if (!url.StartsWith("http"))
                            {
                                url = "https://" + url;
                            }
                            if (!string.IsNullOrEmpty(url))
                            {
                                Helper.StartProcess(url);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.hyperLinkHuddle_Click():- " + ex.Message);
            }
        }

        private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Cancelling an upload sets isUploadCancel, drops all queued uploads, and resets the
            // progress bar, the time text and prevPercentage to zero.
            isUploadCancel = true;
            uploadQueue.Clear();
            ProgressBarGrid.Visibility = Visibility.Hidden;
            totalFilesProgressBar.Value = 0;
            totalFilesProgressBar.Maximum = 0;
            UploadTimeBlock.Text = string.Empty;
            prevPercentage = 0;
        }

        private void imgAttachment_MouseDown(object sender, RoutedEventArgs e)
        {
            AccountConfiguration accntObj = new AccountConfiguration(false);
            if (accntObj != null)
            {
                AccountDocument accObj = accntObj.GetDocumentDetails();
                // With storage location "BOX" and the user not logged into it, a message is shown
                // and no dialog opens. Both values are upper-cased first, so the comparison
                // ignores case.
                if (accObj != null && accObj.storage_location.ToUpper() == "BOX" && accObj.user_logged_into_box.ToUpper() == "FALSE")
                {
                    ConnectorHelper.ShowMessage(Constants.LOGINBOX, "Office Chat",
                    "OK", "Question", MainFrameControl.tabchatscreen);
                    return;
                }
            }

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "All files (*.*)|*.*";
            dlg.Multiselect = true;
            if (dlg.ShowDialog() != true)
            { return; }
            var currentFileItems = dlg.FileNames;
            if (currentFileItems != null)
            {
                // Selected files are only queued and shown as attachment controls. They are sent
                // later by HandleChatFiles when Enter is pressed.
                foreach (var item in currentFileItems)
                {
                    var filename = item;

                    listFileToUpload.Add(filename);
                    CreteUploadControl(filename);
                }
            }
        }

        public void imgClose_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Grid imgGrid = sender as Grid;
            // The close grid's Tag holds its chip. After removal the handler is unsubscribed and
            // focus goes back to the search box.
            var removeItem = imgGrid.Tag as ComposeTeamControl;
            RemoveTeamControl(removeItem);
            removeItem.imgCloseGrid.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(imgClose_MouseLeftButtonUp);
            FocusAutocompletebox();
        }

        private void imgCopyChat_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.ImgCopyChat_MouseLeftButtonDown();
            }
        }

        private void imgstausgridclose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The hide timer is stopped first so it cannot act on the status grid after it has
            // been closed here.
            ChatStatusMessageGridHideTimer.Stop();
            gridStatusMessage.Visibility = Visibility.Collapsed;
        }

        private void InActive_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs when inactiveTypingTimer elapses, and only while loggedInState is 1. If text
            // remains in the box, a paused notice is sent; if the box is empty, an inactive notice
            // is sent.
            if (Constants.loggedInState == 1 && chatTextbox_Text.Length > 0)  //typing message
            {
                SendPausedMessage();
            } 
            else if (Constants.loggedInState == 1) //init state message
            {
                SendInactiveMessage();
            }
        }

    }
}
