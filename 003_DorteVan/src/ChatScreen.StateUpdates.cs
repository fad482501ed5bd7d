/*
 * Keeps one chat conversation's view in step with server and user events. It refreshes and trims
 * the message list, adds or removes conversation members through FenroDorJsonConnector, and
 * updates the mute menu, tab tooltip, presence, auto-delete strip and the animated please-wait
 * text. It also tears the screen down when the window closes. Many public methods are guards that
 * forward to a helper object (sub_ChatScreen, menuActions, setPresenceData,
 * chatScreen_FetchChatMessages, chatScreen_ChatEngine, hyperRealTime) only when that helper is
 * non-null, so calling them earlier does nothing. Work that touches controls is queued on the
 * Dispatcher with BeginInvoke, while history fetches, huddle start and group-name updates run off
 * the UI thread. Window_Closing relies on a fixed order: send the inactive notice, trim the
 * messages, drop the conversation from ChatManager.conversationList under its lock, then reset the
 * thread and unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DorteVan.Data;
using SeldaTra;
using static SeldaTra.Helper;
using System.Resources;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for ChatScreen.xaml
    /// </summary>
    public partial class ChatScreen : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        #region Fields

        private bool interruptedFlag = false;

        #endregion Fields

        #region Methods


        /// <summary>
        /// Asks the fetch helper to reload the messages and resets DeleteMessgaeCount to zero. When
        /// chatScreen_FetchChatMessages is null, neither the reload nor the counter reset happens.
        /// </summary>
        public void RefreshChatMessages()
        {
            if (chatScreen_FetchChatMessages != null)
            {
                chatScreen_FetchChatMessages.RefreshChatMessages();
                DeleteMessgaeCount = 0;
            }
        }

        /// <summary>
        /// Reapplies colours taken from CommonResourceBundle. The progress border and the
        /// please-wait text share the DefaultMSForegroundColor key, and the send button uses
        /// DefaultOfficeChatSendControl. A new SolidColorBrush is built on each call.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            this.brdProgressBar.Background = new System.Windows.Media.SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.txtPleaseWaitMessage.Foreground = new System.Windows.Media.SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));

            this.btnSendMessage.Background = new System.Windows.Media.SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultOfficeChatSendControl")));
        }

        /// <summary>
        /// Drops a sent-message entry only once its control reports isVideoConverted. Any entry
        /// whose control is not converted stays in sentMessages.
        /// </summary>
        public void removeControlFromSentMessage(UC_ChatSendMessageControl pControl, string messagedID)
        {
            // Callers may pass a null control with just the ID, and the control is then looked up
            // in sentMessages by that key.
            if (pControl == null && sentMessages.ContainsKey(messagedID))
            {
                pControl = sentMessages[messagedID];
            }

            if (pControl != null && pControl.isVideoConverted)
            {
                if (sentMessages.ContainsKey(messagedID))
                {
                    sentMessages.Remove(messagedID);
                }
            }
        }

        /// <summary>
        /// Removes strUserID from the conversation by calling AddRemoveMembersToConversation with
        /// empty add lists and the user as the remove list. The whole callback is queued at
        /// Background priority, so the request runs on the UI thread when the queue reaches it.
        /// </summary>
        public void RemoveMembersFromConversation(string strUserID)
        {
            this.Dispatcher.BeginInvoke(
                new Action(
                delegate()
                {
                    FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    string result = jsonConnector.AddRemoveMembersToConversation(conversation.id, string.Empty, string.Empty, strUserID);
                    // An "error" table in the reply is first checked for a suspended domain or
                    // deactivated user. If that check returns true, logout is started, the error
                    // is shown and the method returns before any member refresh.
                    if (result != string.Empty && jsonConnector.GetDataSetFromJSON(result).Tables["error"] != null)
                    {
                        DataSet tempDataSet = jsonConnector.GetDataSetFromJSON(result);
                        bool retvalue = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (retvalue)
                        {
                            this.Dispatcher.BeginInvoke(new Action(delegate()
                            {
                                UpdateNotificationUIDelegate updateticket = MainFrameControl.footerUserControl.doLogout;
                                updateticket.BeginInvoke(null, null);
                                MainFrameControl.getErrorMessageString(tempDataSet);
                            }));
                            return;
                        }
                    }

                    // An error that is not a suspension falls through to here. Only a reply that
                    // contains a "conversation" table refreshes the member UI, so any other reply
                    // leaves the screen as it was.
                    if (result != string.Empty)
                    {
                        DataSet resultDataset = jsonConnector.GetDataSetFromJSON(result);
                        if (resultDataset.Tables["conversation"] != null)
                        {
                            // Closes the add-colleague header first, then clears the member list
                            // (only when the conversation is not muted) before FetchMembersData
                            // and SetTeamMemberCombo run.
                            addColleaguecloseGrid_MouseLeftButtonDown(null, null);
                            if (!conversation.mute)
                            {
                                btnTeamList.lbMemberList.Items.Clear();
                            }
                            FetchMembersData();
                            newHeadercloseGrid_MouseLeftButtonDown(null, null);
                            SetTeamMemberCombo(null);
                            GoogleAnalyticsLogger.LogEvent("Invitations", "Remove from Team", "1");
                        }
                    }
                }), DispatcherPriority.Background, null);
        }

        /// <summary>
        /// Returns false when sub_ChatScreen is null, otherwise whatever the helper reports.
        /// </summary>
        public bool removePreviousMessages(ChatScreen pchatScreenObj)
        {
            bool flag = false;
            if (sub_ChatScreen != null)
            {
                flag = sub_ChatScreen.removePreviousMessages(pchatScreenObj);
            }
            return flag;
        }

        /// <summary>
        /// Moves a chosen colleague out of the selected list and back into teamMembers, so the
        /// colleague can be picked again from the search box. A null control is ignored.
        /// </summary>
        public void RemoveTeamControl(ComposeTeamControl Teamcontrol)
        {
            if (Teamcontrol != null)
            {
                colleagueListBox.Items.Remove(Teamcontrol);
                teamMembers.Add(Teamcontrol.DataContext as TeamOrFollowersList);
                // teamMembers was changed in place, and assigning the same reference again is not
                // a property change. Clearing ItemsSource first makes the search box rebind to the
                // updated list.
                ColleagueSearch.ItemsSource = null;
                ColleagueSearch.ItemsSource = teamMembers;
                ColleagueSearch.SelectedItem = null;
                ShowTeamChatTooltipPopup(null);
                sub_ChatScreen.CheckCanGroupCreate(colleagueListBox);
            }
        }

        /// <summary>
        /// Keeps only the last 10 entries of messageList. For example, 25 messages give
        /// RemoveRange(0, 15), which leaves indices 15 to 24. messageListDictionary is cleared
        /// entirely rather than trimmed. Lists of 10 or fewer are left untouched, and any
        /// exception, such as a null conversation, is only logged.
        /// </summary>
        public void ResetmessageListCount()
        {
            try
            {
                if (conversation.messageList.Count > 10)
                {
                    conversation.messageList.RemoveRange(0, conversation.messageList.Count - 10);
                    conversation.messageListDictionary.Clear();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ResetmessageListCount Ex: ---" + ex.Message, LoggingLevel.INFO);
            }
        }

        /// <summary>
        /// Forwards to sub_ChatScreen.ResetThread. Failures are logged at DEBUG level with the
        /// stack trace and are not rethrown, which lets Window_Closing continue.
        /// </summary>
        public void ResetThread()
        {
            try
            {
                if (sub_ChatScreen != null)
                {
                    sub_ChatScreen.ResetThread();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.cs - ResetThread - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Sends the queued file attachments through sendChatMessageControl, if that control
        /// exists.
        /// </summary>
        public void sendFileChatMessage()
        {
            if (sendChatMessageControl != null)
            {
                sendChatMessageControl.SendFileChatMessage();
            }
        }

        /// <summary>
        /// Mute-state menu updates are delegated to menuActions and skipped while it is null.
        /// </summary>
        public void SetAfterMuteMenuItem()
        {
            if(menuActions != null)
            {
                menuActions.SetAfterMuteMenuItem();
            }
        }

        public void SetAfterUnMuteMenuItem()
        {
            if (menuActions != null)
            {
                menuActions.SetAfterUnMuteMenuItem();
            }
        }

        /// <summary>
        /// Shows the initials placeholder instead of the profile picture on a received message. The
        /// background brush is found by resource key "profilePlaceHolderGridColor" plus the digit
        /// sum of from; a sum of 7, for example, looks up "profilePlaceHolderGridColor7".
        /// FindResource throws if no resource has that key, and Convert.ToInt16 throws if the sum
        /// exceeds Int16.MaxValue.
        /// </summary>
        public void setChatReceiveControlPlaceHolder(UC_ChatReceiveMessageControl pucChatMessageControl, string from)
        {
            pucChatMessageControl.gridProfileImage.Visibility = Visibility.Collapsed;
            pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Visible;

            Int64 sum = Helper.getSumOfDigits(from);
            pucChatMessageControl.BorderPlaceHolder.Background = (SolidColorBrush)this.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum));

            // The initials come from the name already shown on the control, using the "chat"
            // conversation type.
            string txtuser = Helper.GetUserNameForPlaceHolder(pucChatMessageControl.txtchatUseName.Text, "chat");
            pucChatMessageControl.profilePlaceHolderName.Text = txtuser;
        }

        public void setChatReceiveControlProfileImage(UC_ChatReceiveMessageControl pucChatMessageControl)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetChatReceiveControlProfileImage(pucChatMessageControl);
            }
        }

        public void setDataToConversation(string chatUserID)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetDataToConversation(chatUserID);
            }
        }

        /// <summary>
        /// Inserts a date separator at Position only when Date is non-empty and
        /// IsDateSepratorPresent accepts it for this send or receive side. Position must be between
        /// 0 and the item count, or Insert throws. Items from Position onward shift down by one.
        /// </summary>
        public void SetDateSeprator(int Position, string Date, bool IsSendorReceive, string strActualDate)
        {
            if (Date != null && Date != string.Empty && Date != "" && IsDateSepratorPresent(Date, IsSendorReceive))
            {
                UC_ChatDateSepratorControl sepratorControl = new UC_ChatDateSepratorControl();
                sepratorControl.DateSapratorGrid.Visibility = Visibility.Visible;
                sepratorControl.DatesepratorTextblk.Text = Date;
                sepratorControl.tblkActualDate.Text = strActualDate;
                ChatListBox.Items.Insert(Position, sepratorControl);
            }
        }

        /// <summary>
        /// Restores the grey hint text in the colleague search box when its dropdown is closed or
        /// an item is selected, and colleagueListBox holds exactly one item.
        /// </summary>
        public void SetDefaultTextAutoComplete()
        {
            if (!ColleagueSearch.IsDropDownOpen || ColleagueSearch.SelectedItem != null)
            {
                if (colleagueListBox.Items.Count == 1)
                {
                    ColleagueSearch.Text = "Start typing in a co-worker name or email";
                    ColleagueSearch.Foreground = System.Windows.Media.Brushes.Gray;
                }
            }
        }

        /// <summary>
        /// startDownloadThread defaults to true and is passed straight to menuActions.
        /// </summary>
        public void SetMemberMenuItem(bool startDownloadThread = true)
        {
            if (menuActions != null)
            {
                menuActions.SetMemberMenuItem(startDownloadThread);
            }
        }

        public void setMenuBaseOnRemoveIDs(string addedOrRemoveIDs)
        {
            if (menuActions != null)
            {
                menuActions.setMenuBaseOnRemoveIDs(addedOrRemoveIDs);
            }
        }

        public void setMoreMenuVisibility(bool flag)
        {
            if (menuActions != null)
            {
                menuActions.setMoreMenuVisibility(flag);
            }
        }


        /// <summary>
        /// Set the chat screen header and place_Holder_Grid value in 
        /// chat screen.To show the place holder and auto delete messge grid
        /// </summary>
        public void setPlaceHolderGrid(TabScreenHeader Tabheader, ConversationData conversation)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetPlaceHolderGrid(Tabheader, conversation);
            }
        }

        /// <summary>
        /// Presence changes are forwarded to setPresenceData only when it has been created.
        /// </summary>
        public void setPresenceImage(string pstatusText, string puserName, bool showPresencePopup, string strActiveAt, string strPresenceString)
        {
            if (setPresenceData != null)
            {
                setPresenceData.SetPresenceImage(pstatusText, puserName, showPresencePopup, strActiveAt, strPresenceString);
            }
        }

        /// <summary>
        /// Exceptions from the helper are logged at INFO level and swallowed.
        /// </summary>
        public void setProfileImageForTypingIndicator(string strPreview_URL = null)
        {
            try
            {
                if (sub_ChatScreen != null)
                {
                    sub_ChatScreen.SetProfileImageForTypingIndicator(strPreview_URL);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.setProfileImageForTypingIndicator():- " + ex.Message, LoggingLevel.INFO);
            }
        }

        /// <summary>
        /// Reloads profile pictures for every received-message control in ChatListBox, skipping
        /// other item types and messages whose subType is "EIM". Each item has its own try block,
        /// so one failure is logged and the loop goes on.
        /// </summary>
        public void setProfileImagesAfterRefresh()
        {
            for (int i = 0; i < ChatListBox.Items.Count; i++)
            {
                try
                {
                    UC_ChatReceiveMessageControl receiveControl = ChatListBox.Items[i] as UC_ChatReceiveMessageControl;
                    if (receiveControl != null && receiveControl.Receivemessage.subType != "EIM")
                    {
                        setChatReceiveControlProfileImage(receiveControl);
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ChatScreen.setProfileImagesAfterRefresh():- " + ex.Message, LoggingLevel.INFO);
                }
            }
        }

        /// <summary>
        /// Passing true opens the member popup and paints the list light grey. Passing false closes
        /// the popup and reapplies the "GridWithBackground" style.
        /// </summary>
        public void setTeamMemberBackground(bool flag)
        {
            btnTeamList.MemberListPopup.IsOpen = flag;
            if (!flag)
            {
                btnTeamList.LayoutRoot.Style = (Style)this.FindResource("GridWithBackground");
            }
            else
            {
                btnTeamList.LayoutRoot.Background = System.Windows.Media.Brushes.LightGray;
            }
        }

        /// <summary>
        /// A null message throws ArgumentNullException, which the catch below logs at once, so a
        /// null argument only produces a log line.
        /// </summary>
        public void SetToolTipForTabItem(MessageData message)
        {
            try
            {
                if (message == null)
                {
                    throw new ArgumentNullException("message");
                }

                // The update is queued on the Dispatcher, and it returns early when
                // MainFrameControl is null by the time it runs.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (MainFrameControl == null)//after putting the solution in thread sometime the MainFrameControl is null
                        return;

                    TabItem tabitem = this.Parent as TabItem;
                    if (tabitem != null && conversation != null)
                    {
                        TabScreenHeader tabheader = tabitem.Header as TabScreenHeader;
                        if (tabheader != null)
                        {
                            tabheader.ToolTip = message.convName;
                            // For group chats and huddles the conversation name replaces userName,
                            // so the placeholder initials below are built from the group name.
                            if (conversation.type == "groupchat" || conversation.type == "huddle")
                            {
                                conversation.userName = message.convName;
                            }
                            if (conversation.has_default_photo)
                            {
                                tabheader.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(conversation.userName, conversation.type);
                            }
                        }
                    }

                    // The colleague list's group name is updated on a new STA thread that is not
                    // joined. The dispatcher callback returns without waiting for that update to
                    // finish.
                    Thread threaBrBtn = new Thread(delegate ()
                    {
                        if (MainFrameControl != null)
                        {
                            MainFrameControl.chatColleaguesListControl.setGroupName(message.to, message.convName);
                        }
                    });
                    threaBrBtn.SetApartmentState(ApartmentState.STA);
                    threaBrBtn.Start();
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, LoggingLevel.INFO);
            }
        }


        /// <summary>
        /// Animates the please-wait text by adding one dot per tick. Take the text
        /// "Refreshing....": removing "Refreshing." leaves "...", so the count is 3 and becomes 4,
        /// and PadRight(15) gives "Refreshing." followed by four more dots. When the count reaches
        /// 6, the next tick resets it to 0, so the cycle has seven frames. If the text holds the
        /// other message, nothing is removed, the count is usually 6 or more, and the text resets
        /// to the plain base message.
        /// </summary>
        public void showPleaseWaitAnimationTimer_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Helper.WriteToLogFile("Inside showPleaseWaitAnimationTimer_Tick ----ChatScreen", LoggingLevel.DEBUG);
                string strMessage = "Refreshing.";

                // "Decrypting messages." is shown only for sites whose domain_plan contains
                // "enterprise" in any case, on the first fetch, and when the chat is not new.
                if (MainFrameControl.CurrentSite != null && MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper())
                    && !tempFlagIsNewChat && firstTimeFetch)
                {
                    strMessage = "Decrypting messages.";
                }

                int counter = txtPleaseWaitMessage.Text.ToString().Replace(strMessage, string.Empty).Length;
                if (counter < 6)
                {
                    counter++;
                }
                else
                {
                    counter = 0;
                }
                txtPleaseWaitMessage.Text = strMessage.PadRight(strMessage.Length + counter, '.');
            }));
        }

        /// <summary>
        /// Aborts lthrThread only while it is running. A null or finished thread is ignored.
        /// </summary>
        public void stopCreateChatListThread()
        {
            if (lthrThread != null && lthrThread.IsAlive)
                lthrThread.Abort();
        }

        /// <summary>
        /// Finds the open tab whose DataContext text equals the conversation's id or userID and
        /// stops that tab's ChatScreen timer, which may be a different screen from this one. It
        /// stops at the first match.
        /// </summary>
        public void stopPleaseWaitTimer(ConversationData conversationID)
        {
            for (int i = 0; i < MainFrameControl.tabchatscreen.ChatTabControl.Items.Count; i++)
            {
                TabItem myTabItem = MainFrameControl.tabchatscreen.ChatTabControl.Items[i] as TabItem;
                if (myTabItem.DataContext != null)
                {
                    if (myTabItem.DataContext.ToString() == conversationID.id || myTabItem.DataContext.ToString() == conversationID.userID)
                    {
                        ChatScreen chatscreen = myTabItem.Content as ChatScreen;
                        chatscreen.showPleaseWaitAnimationTimer.Stop();
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Hides the huddle progress bar. On success, the URL is opened in the default browser with
        /// "?send_join_url=Y" appended as-is. On failure, pstrHuddleJoiningURL carries the error
        /// text, and an empty value falls back to UNEXPECTED_ERROR_MESSAGE.
        /// </summary>
        public void UpdateHuddleUI(bool phuddleSuccess, string pstrHuddleJoiningURL)
        {
            ProgressBarHuddle.Visibility = Visibility.Collapsed;

            if (phuddleSuccess)
            {
                Helper.LaunchURLInDefaultBrowser(pstrHuddleJoiningURL + "?send_join_url=Y");
            }
            else
            {
                // Show error message
                if (pstrHuddleJoiningURL != string.Empty)
                {
                    ConnectorHelper.ShowMessage(pstrHuddleJoiningURL, "Office Chat", "OK", "Error", MainFrameControl.tabchatscreen);
                }
                else
                {
                    ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "Office Chat", "OK", "Error", MainFrameControl.tabchatscreen);
                }
            }
        }

        /// <summary>
        /// A result of "OK" in any case means the group is now muted: it shows gridMuteConvo, sets
        /// the unmute label and icon, and calls SetAfterMuteMenuItem. Any other non-null value,
        /// including empty, selects the unmuted state. A null result throws in ToUpper and is only
        /// logged, which skips the common reset below.
        /// </summary>
        public void UpdateUI(string result)
        {
            try
            {
                if (result != string.Empty && result.ToUpper() == "OK")
                {
                    gridMuteConvo.Visibility = Visibility.Visible;
                    this.mnuMuteConvo.Header = "Unmute Group".ToUpper();
                    this.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/unmute.png");
                    this.SetAfterMuteMenuItem();
                }
                else
                {
                    gridMuteConvo.Visibility = Visibility.Collapsed;
                    this.mnuMuteConvo.Header = "Mute Group".ToUpper();
                    this.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/mute.png");
                }
                // The common reset hides the upload progress, closes the member popup and brings
                // the info header and menus back.
                ProgressBarUpload.Visibility = Visibility.Collapsed;
                setTeamMemberBackground(false);
                gridUserEditInfo.Visibility = Visibility.Collapsed;
                gridUserInfo.Visibility = Visibility.Visible;
                gridMemberMenu.IsEnabled = true;
                mnuViewMembers.IsEnabled = true;
                gridMoreMenu.Visibility = Visibility.Visible;
                closeGrid.Visibility = Visibility.Visible;
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("ChatScreen UpdateUI Mute/UnMute Ex_: " + exc.ToString(), LoggingLevel.INFO, null, false);
            }


        }

        /// <summary>
        /// isViewHistoryClick is set before the fetch thread starts, so further clicks do nothing
        /// while it remains true.
        /// </summary>
        public void ViewChatHistory_Button_Click(object sender, RoutedEventArgs e)
        {

            // Direct message history fetch request is in progress. Don't allow to click next (previous) button
            if (!isViewHistoryClick)
            {
                isViewHistoryClick = true;
                lthrFetchThread = new Thread(() =>
                {
                    // A conversation without an id makes the fetch thread return without fetching
                    // anything.
                    if (conversation.id != string.Empty)
                    {
                        // The msgID of the first entry in messageList is passed to
                        // FetchChatMessages. scrollToBottom is honoured once and then set to
                        // false, so later history pages do not scroll to the bottom.
                        if (conversation.messageList.Count > 0)
                        {
                            FetchChatMessages(conversation.messageList[0].msgID, sender as Grid, false, scrollToBottom);
                            scrollToBottom = false;
                        }
                        else
                            FetchChatMessages(string.Empty, sender as Grid, false, false);
                    }
                });

                lthrFetchThread.Start();

                // The analytics event is logged when the thread starts, not when the fetch
                // finishes.
                GoogleAnalyticsLogger.LogEvent("Message", "History Fetched", null);
            }
        }

        /// <summary>
        /// Unsent text in the box triggers SendInactiveMessage before teardown. The screen then
        /// flags any upload as cancelled and zeroes the unread count.
        /// </summary>
        public void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!string.IsNullOrEmpty(ChatTextBox.Text.Trim()))
            {
                SendInactiveMessage();
            }

            this.isUploadCancel = true;
            this.Unreadchatcount = 0;

            ResetmessageListCount();

            bool lockTaken = false;
            try
            {
                // Monitor.Enter with lockTaken is the pattern the lock statement expands to. Exit
                // runs in finally only if the lock was acquired, and other code locking
                // conversationList waits for this removal.
                System.Threading.Monitor.Enter(ChatManager.conversationList, ref lockTaken);
                try
                {
                    // Both id and userID are removed, matching the two keys that
                    // stopPleaseWaitTimer also compares.
                    ChatManager.conversationList.Remove(conversation.id);
                    ChatManager.conversationList.Remove(conversation.userID);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("Window_Closing ex=Lock" + ex.Message, LoggingLevel.INFO);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(ChatManager.conversationList);
                }
            }

            // The thread reset and event unsubscription run only after the conversation has left
            // the shared list.
            ResetThread();
            UnSubscribeForChatEvents();
        }

        /// <summary>
        /// Hides the strip and turns AutoDestructMessage_ChatScreen off, so
        /// CheckAutoDestructMessageSettings keeps it hidden until that setting is true again.
        /// </summary>
        private void imgCloseAutodestructGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                gridAutoDeleteMessage.Visibility = System.Windows.Visibility.Collapsed;
                DocUserConfig.document.AutoDestructMessage_ChatScreen = false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.imgCloseAutodestructGrid_MouseLeftButtonDown():- " + ex.Message, LoggingLevel.INFO);
            }
        }

        /// <summary>
        /// Shows the auto-delete strip only for auto-destruct accounts that still have the
        /// chat-screen flag on, and only on a conversation with an id. A duration of "R" in any
        /// case uses STR_MESSAGEDELETE_R. Other durations are hours: under 24 they show as hours,
        /// otherwise as whole days by integer division, so 1 gives "1 hour", 24 and 36 both give "1
        /// day", and 72 gives "3 days".
        /// </summary>
        private void CheckAutoDestructMessageSettings()
        {
            try
            {
                if (DocUserConfig.document.IsAutoDestructAccount && DocUserConfig.document.AutoDestructMessage_ChatScreen && this.conversation != null && this.conversation.id != string.Empty)
                {
                    gridAutoDeleteMessage.Visibility = System.Windows.Visibility.Visible;

                    if (DocUserConfig.document.AutoDestructDuration.ToUpper().Equals("R"))
                        txtAutoDelete.Text = Constants.STR_MESSAGEDELETE_R;
                    else
                    {
                        // A non-numeric duration throws here. The exception is logged, and the
                        // strip, already made visible, keeps its previous text.
                        int time = Convert.ToInt32(DocUserConfig.document.AutoDestructDuration);

                        if (time < 24)
                        {
                            if (time == 1)
                            {
                                txtAutoDelete.Text = string.Format(Constants.STR_MESSAGEDELETE_TIME, time, "hour");
                            }
                            else
                            {
                                txtAutoDelete.Text = string.Format(Constants.STR_MESSAGEDELETE_TIME, time, "hours");
                            }
                        }
                        else
                        {
                            time /= 24;

                            if (time == 1)
                            {
                                txtAutoDelete.Text = string.Format(Constants.STR_MESSAGEDELETE_TIME, time, "day");
                            }
                            else
                            {
                                txtAutoDelete.Text = string.Format(Constants.STR_MESSAGEDELETE_TIME, time, "days");
                            }
                        }
                    }
                    // Removing the handler before adding it keeps at most one subscription from
                    // this method, however often it runs.
                    _AutoDestructiveStripStrip -= ChatScreen__AutoDestructiveStripStrip;
                    _AutoDestructiveStripStrip += ChatScreen__AutoDestructiveStripStrip;
                }
                else
                {
                    gridAutoDeleteMessage.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.CheckAutoDestructMessageSettings():- " + ex.Message, LoggingLevel.INFO);
            }
        }

        /// <summary>
        /// Forwards private and team setting changes to the tab screen when MainFrameControl and
        /// its tabchatscreen exist.
        /// </summary>
        private void InboxHelper__ChatMessageSettingChange(string PrivateSetting, string TeamSetting)
        {
            try
            {
                if (MainFrameControl != null && MainFrameControl.tabchatscreen != null)
                    MainFrameControl.tabchatscreen.ChatMessageSettingChange(PrivateSetting, TeamSetting);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.InboxHelper__ChatMessageSettingChange():- " + ex.Message, LoggingLevel.INFO);
            }
        }

        /// <summary>
        /// True re-runs the settings check, and false acts like the close icon, which also clears
        /// the chat-screen flag.
        /// </summary>
        private void InboxHelper__AutoDestructiveStripStripChange(bool Show)
        {
            if (Show)
            {
                CheckAutoDestructMessageSettings();
            }
            else
            {
                imgCloseAutodestructGrid_MouseLeftButtonDown(null, null);
            }
        }

        /// <summary>
        /// Same branch as the InboxHelper handler above, but wrapped so that failures are logged.
        /// </summary>
        private void ChatScreen__AutoDestructiveStripStrip(bool Show)
        {
            try
            {
                if (Show)
                {
                    CheckAutoDestructMessageSettings();
                }
                else
                {
                    imgCloseAutodestructGrid_MouseLeftButtonDown(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.ChatScreen__AutoDestructiveStripStrip():- " + ex.Message, LoggingLevel.INFO);
            }
        }
        private void _mnuCopyChat_Click(object sender, RoutedEventArgs e)
        {
            imgCopyChat_MouseLeftButtonDown(null, null);
        }

        private void _mnuCreateGroupConversation_Click(object sender, RoutedEventArgs e)
        {
            gridAddMemberMenu_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// Shows the huddle progress bar and starts handleStartHuddleConversation asynchronously
        /// with the conversation id as the first argument and null as the second. UpdateHuddleUI is
        /// the method here that hides this bar again.
        /// </summary>
        private void _mnuHuddle_Click(object sender, RoutedEventArgs e)
        {
            ProgressBarHuddle.Visibility = Visibility.Visible;
            DoWorkTwoArgDelegate startHuddleDelegate = new DoWorkTwoArgDelegate(handleStartHuddleConversation);
            startHuddleDelegate.BeginInvoke(this.conversation.id, null, null);
        }

        private void _mnuinfo_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.Mnuinfo_Click();
            }
        }

        /// <summary>
        /// Hides the earlier-messages control, shows the please-wait grid, and starts the dot
        /// animation before asking for a refresh. Clearing tempFlagIsNewChat lets the tick handler
        /// choose the decrypting label. If the fetch helper is null, the grid is shown but no
        /// refresh runs.
        /// </summary>
        private void _mnuRefreshChat_Click(object sender, RoutedEventArgs e)
        {
            if (ucChatPreviousMessageControl != null)
            {
                ucChatPreviousMessageControl.Visibility = Visibility.Hidden;
            }
            gridPleaseWait.Visibility = Visibility.Visible;
            tempFlagIsNewChat = false;
            showPleaseWaitAnimationTimer.Start();
            RefreshChatMessages();
        }

        /// <summary>
        /// Returns from add-colleague mode to the normal header and also closes the new-header
        /// panel.
        /// </summary>
        private void addColleaguecloseGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridNewHeader.Visibility = Visibility.Collapsed;
            addColleaguecloseGrid.Visibility = Visibility.Collapsed;
            addColleagueTickGrid.Visibility = Visibility.Collapsed;
            gridHeader.Visibility = Visibility.Visible;
            newHeadercloseGrid_MouseLeftButtonDown(null, null);
        }


        /// <summary>
        /// Sends the colleagues gathered by GetUserIDs as user IDs and email addresses to add.
        /// Nothing is sent when both lists are empty.
        /// </summary>
        private void addColleagueTickGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string strUSERIDs = string.Empty;
            string strMailIDs = string.Empty;
            int membercount = -1;
            string usersnameadded = string.Empty;
            string emailsaded = string.Empty;

            GetUserIDs(out strUSERIDs, out strMailIDs, out membercount, out usersnameadded, out emailsaded);
            if (strUSERIDs != string.Empty || strMailIDs != string.Empty)
            {
                this.Dispatcher.BeginInvoke(
                    new Action(
                    delegate()
                    {
                        FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                        string result = jsonConnector.AddRemoveMembersToConversation(conversation.id, strUSERIDs, strMailIDs, string.Empty);

                        // Uses the same suspension and deactivation check as
                        // RemoveMembersFromConversation: a true result logs out and stops here.
                        if (result != string.Empty && jsonConnector.GetDataSetFromJSON(result).Tables["error"] != null)
                        {
                            DataSet tempDataSet = jsonConnector.GetDataSetFromJSON(result);
                            bool retvalue = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            if (retvalue)
                            {
                                this.Dispatcher.BeginInvoke(new Action(delegate()
                                {
                                    UpdateNotificationUIDelegate updateticket = MainFrameControl.footerUserControl.doLogout;
                                    updateticket.BeginInvoke(null, null);
                                    MainFrameControl.getErrorMessageString(tempDataSet);
                                }));
                                return;
                            }
                        }

                        if (result != string.Empty)
                        {
                            // The invite event with membercount is logged for any non-empty reply,
                            // before success is known.
                            GoogleAnalyticsLogger.LogEvent("Invitations", "Invite to Team", membercount.ToString());
                            DataSet resultDataset = jsonConnector.GetDataSetFromJSON(result);
                            if (resultDataset.Tables["conversation"] != null)
                            {
                                addColleaguecloseGrid_MouseLeftButtonDown(null, null);
                                // For an unmuted ADHOC conversation the member list is only
                                // cleared. Every other case clears it, refetches the members and
                                // rebuilds the member combo.
                                if (!conversation.mute && conversation.sub_type == "ADHOC")
                                {
                                    btnTeamList.lbMemberList.Items.Clear();
                                }
                                else
                                {
                                    btnTeamList.lbMemberList.Items.Clear();
                                    FetchMembersData();
                                    SetTeamMemberCombo(null);
                                }

                                newHeadercloseGrid_MouseLeftButtonDown(null, null);
                            }
                            else if (resultDataset.Tables["error"] != null)
                            {
                                String errorMessage = resultDataset.Tables["error"].Rows[0]["message"].ToString();
                                addColleaguecloseGrid_MouseLeftButtonDown(null, null);
                                ConnectorHelper.ShowMessage(errorMessage, "Office Chat", "OK", "Error", MainFrameControl.tabchatscreen);
                                AddMemeberToGroup = "N";
                                SetMemberMenuItem();
                            }
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background, null);
            }
        }

        /// <summary>
        /// Typed text takes precedence over queued files, so when both exist this click sends only
        /// the text. A null event argument is accepted, so code can call this directly. The
        /// revision count reset, popup close and refocus run in every case, even when nothing was
        /// sent.
        /// </summary>
        public void btnSendMessage_Click(object sender, RoutedEventArgs e)
        {
            if (ChatTextBox.Text.Trim().Length > 0)
            {
                isTyping = false;
                SendChatMessage();
                inactiveTypingTimer.Stop();
                if (e != null)
                {
                    e.Handled = true;
                }
            }
            else if (listFileToUpload.Count > 0)
            {
                isTyping = false;
                this.sendFileChatMessage();
                if (e != null)
                {
                    e.Handled = true;
                }
            }

            revisionCount = 0;
            setTeamMemberBackground(false);

            ChatTextBox.Focus();
        }
        private void btnSendMessage_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Puts the button text back to white when the pointer leaves.
        /// </summary>
        private void btnSendMessage_MouseLeave(object sender, MouseEventArgs e)
        {
            this.btnSendMessage.Foreground = System.Windows.Media.Brushes.White;
        }
        
        /// <summary>
        /// Background worker body. It delegates to hyperRealTime and logs any exception instead of
        /// letting the worker fail.
        /// </summary>
        private void bwHyperRealtime_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (hyperRealTime != null)
                {
                    hyperRealTime.DoWork(sender, e);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.bwHyperRealtime_DoWork():- " + ex.Message, LoggingLevel.INFO);
            }
        }

        /// <summary>
        /// Acknowledgements arrive off the UI thread and are queued on the Dispatcher. Only those
        /// whose conversation_id matches this conversation are applied.
        /// </summary>
        private void ChatEngine_ackRecieveEvent(object sender, AckNotificationEventArgs updateInformation)
        {
            this.Dispatcher.BeginInvoke(
                new Action(
                delegate()
                {
                    if ((this.conversation != null && updateInformation.ack.conversation_id == this.conversation.id))
                    {
                        this.UpdateAckStatus(updateInformation.ack);
                    }
                }), null);
        }

        /// <summary>
        /// Unlike the ack and presence handlers, this one forwards on the raising thread without
        /// marshaling to the Dispatcher.
        /// </summary>
        private void ChatEngine_messageRecieveEvent(object sender, MessageNotificationEventArgs updateInformation)
        {
            if (chatScreen_ChatEngine != null)
            {
                chatScreen_ChatEngine.ChatEngine_messageRecieveEvent(sender, updateInformation);
            }
        }
        
        /// <summary>
        /// Presence updates are queued on the Dispatcher without any conversation filter.
        /// </summary>
        private void ChatEngine_presenceRecieveEvent(object sender, PresenceNotificationEventArgs updateInformation)
        {
            this.Dispatcher.BeginInvoke (
                new Action(
                delegate()
                {
                    UpdatePresenceStatus(updateInformation.presence);
                }), null);
        }

        private void ChatListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Stopping the timer inside the tick makes the hide fire once for each Start.
        /// </summary>
        private void ChatMessageGridHideTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside ChatScreen ChatMessageGridHideTimer_Tick ----", LoggingLevel.DEBUG);
            gridChatMessage.Visibility = Visibility.Collapsed;
            ChatMessageGridHideTimer.Stop();
        }

        private void ChatScreen_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Same one-shot pattern as the chat message timer, applied to the status message grid.
        /// </summary>
        private void ChatStatusMessageGridHideTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside ChatScreen 2 ChatStatusMessageGridHideTimer_Tick ----", LoggingLevel.DEBUG);
            gridStatusMessage.Visibility = Visibility.Collapsed;
            ChatStatusMessageGridHideTimer.Stop();
        }

        /// <summary>
        /// Accepts every drop effect and marks the event handled, which stops the DragEnter routing
        /// before it reaches the text box's own handlers.
        /// </summary>
        private void ChatTextBox_PreviewDragEnter(object sender, System.Windows.DragEventArgs e)
        {
            e.Effects = System.Windows.DragDropEffects.All;
            e.Handled = true;
        }

        private void ChatTextBox_PreviewDrop(object sender, System.Windows.DragEventArgs e)
        {
        }

        /// <summary>
        /// Clears the hint label while the box has focus.
        /// </summary>
        private void ChatTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            lblEnterText.Content = string.Empty;
        }
        /// <summary>
        /// Restores the hint only if the box is left empty.
        /// </summary>
        private void ChatTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ChatTextBox.Text == string.Empty)
            {
                lblEnterText.Content = "Type message here...";
            }
        }

        #endregion Methods
    }


}
