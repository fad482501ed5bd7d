/*
 * A WPF chat-screen control that builds the helper objects for one conversation, forwards most
 * work to them, and handles the screen's timers, menus, attachment clicks, video playback and
 * member chips. Each helper gets this control as a back-reference, and the public wrappers here
 * check for null before forwarding, so calls made after Dispose do nothing or return a default.
 * Dispose runs in a fixed order: it detaches event handlers, does the UI clean-up on the main
 * frame's dispatcher, then removes the conversation from the shared lists under a lock. After that
 * it stops the timers and threads, clears the queues, and finally drops the helper references.
 */
using DorteVan.Data;
using DorteVan.WPFWindow.ChatScreen_SubHelper;
using SeldaTra;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using static DorteVan.Data.ConversationData;
using Color = System.Drawing.Color;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Interop;
using static DorteVan.InboxHelper;
using System.Security.Cryptography;
using System.Windows.Resources;

// ReSharper disable once CheckNamespace
namespace DorteVan
{
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Creates the three dispatcher timers: two 5000 ms timers for hiding the message grids,
        /// and a 100 ms timer for the please-wait animation. Exceptions are logged and not
        /// rethrown, so a failure here can leave some timers null.
        /// </summary>
        private void InitTimer()
        {
            try
            {
                ChatMessageGridHideTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(5000)
                };
                ChatMessageGridHideTimer.Tick += ChatMessageGridHideTimer_Tick;

                ChatStatusMessageGridHideTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(5000)
                };
                ChatStatusMessageGridHideTimer.Tick += ChatStatusMessageGridHideTimer_Tick;

                showPleaseWaitAnimationTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(100),
                };
                // Removing the handler before adding it means the tick handler is attached exactly
                // once, even if this method runs again on the same timer.
                showPleaseWaitAnimationTimer.Tick -= showPleaseWaitAnimationTimer_Tick;
                showPleaseWaitAnimationTimer.Tick += showPleaseWaitAnimationTimer_Tick;

                // The please-wait animation starts only for a conversation whose id and userID are
                // both something other than the "#NEW#" marker. Otherwise, or when conversation is
                // null, the wait grid is hidden at once.
                if (conversation != null && conversation.id != "#NEW#" && conversation.userID != "#NEW#")
                {
                    showPleaseWaitAnimationTimer.Start();
                }
                else
                {
                    gridPleaseWait.Visibility = Visibility.Hidden;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen InitTimer" + ex.Message);
            }
        }

        /// <summary>
        /// Each helper is built with this control as its back-reference, so helpers can reach the
        /// screen's controls and state. ClearSubClass sets the same fields back to null during
        /// Dispose.
        /// </summary>
        private void InitSubClasses()
        {
            try
            {
                chatScreen_Search = new ChatScreen_Search(this);
                sub_ChatScreen = new Sub_ChatScreen(this);
                updateChatMessage = new UpdateChatMessage(this);
                updateChatMessages = new UpdateChatMessages(this);
                receiveChatMessageControl = new ReceiveChatMessageControl(this);
                sendChatMessageControl = new SendChatMessageControl(this);
                menuActions = new MenuActions(this);
                setVideoThumbnailControl = new SetVideoThumbnailForControl(this);
                downloadChat_Files_Media = new DownloadChat_Files_Media(this);
                uploadChatFile_Media = new UploadChatFile_Media(this);
                chatScreenProcessData = new ChatScreenProcessData(this);
                chatScreen_FetchChatMessages = new ChatScreen_FetchChatMessages(this);
                setPresenceData = new SetPresenceData(this);
                hyperRealTime = new HyperRealTime(this);
                handleConversationcs = new HandleConversationcs(this);
                OutlookChatInvitation = new HandleOutlookChatInvitation(this);
                chatScreen_ChatEngine = new ChatScreen_ChatEngine(this);
                chatScreen_AckMessage = new ChatScreen_AckMessage(this);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen InitSubClasses" + ex.Message);
            }
        }

        /// <summary>
        /// Keeps the delete-selection button in step with the count. Zero disables it and shows the
        /// plain label. A count of 3 enables it and shows "Delete Selected (3)".
        /// </summary>
        public int DeleteMessgaeCount
        {
            get { return deleteMessgaeCount; }

            set
            {
                deleteMessgaeCount = value;
                if (deleteMessgaeCount == 0)
                {
                    btnDeleteSelction.Content = "Delete Selected";
                    btnDeleteSelction.IsEnabled = false;
                }
                else
                {
                    btnDeleteSelction.Content = "Delete Selected (" + deleteMessgaeCount + ")";
                    btnDeleteSelction.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Forwards to the menu helper, and does nothing once the helper has been cleared by
        /// Dispose. Exceptions from the helper are logged and swallowed.
        /// </summary>
        public void CheckMenu(ConversationData conversation, MainFrame mainFrameControl)
        {
            try
            {
                if (menuActions != null)
                {
                    menuActions.CheckMenu(conversation, mainFrameControl);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen CheckMenu" + ex.Message);
            }
        }

        /// <summary>
        /// Returns the menu helper's answer. It returns false when the helper is null or throws.
        /// </summary>
        public bool CheckDeleteMenuChatSetting()
        {
            try
            {
                if (menuActions != null)
                {
                    return menuActions.CheckDeleteMenuChatSetting();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen CheckDeleteMenuChatSetting" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Same pattern as CheckDeleteMenuChatSetting: it returns false when the menu helper is
        /// gone or fails.
        /// </summary>
        public bool CheckDeleteMenuGroupSetting()
        {
            try
            {
                if (menuActions != null)
                {
                    return menuActions.CheckDeleteMenuGroupSetting();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen CheckDeleteMenuGroupSetting" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Sets menu and grid visibility from the current site and the account document. An
        /// exception partway through is logged and leaves the remaining visibilities unchanged.
        /// </summary>
        private void Settings()
        {
            try
            {
                // The acknowledgement grid is only ever made visible here, never hidden, and only
                // when message settings are on and the user type is not "G".
                if (MainFrameControl.CurrentSite.msg_settings && MainFrameControl.CurrentSite.userType != "G")
                {
                    gridChatAcknowledgement.Visibility = Visibility.Visible;
                }


                AccountConfiguration objAccountConfiguration = new AccountConfiguration(false);

                if (objAccountConfiguration != null)
                {
                    // The account document is re-read on each call. A null document collapses both
                    // huddle menu items and leaves the other visibility settings below in effect.
                    AccountDocument _accountDocument = objAccountConfiguration.GetDocumentDetails();

                    if (_accountDocument != null && _accountDocument.huddle_enabled)
                    {
                        mnuHuddle.Visibility = Visibility.Visible;
                        _mnuHuddle.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        mnuHuddle.Visibility = Visibility.Collapsed;
                        _mnuHuddle.Visibility = Visibility.Collapsed;
                    }
                    mnuViewFiles.Visibility = Visibility.Visible;
                    _mnuViewFiles.Visibility = Visibility.Visible;
                    mnuConfigureIntegrations.Visibility = Visibility.Visible;
                }
                // The group-settings menu is shown whatever the account document holds.
                mnuSetGroupSetting.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen Settings" + ex.Message);
            }
        }

        /// <summary>
        /// Sets menu headers and tooltips. It has no try/catch, so a null conversation or
        /// is_default throws to the caller.
        /// </summary>
        private void InitStrings()
        {
            string profile_label_plural = string.Empty;
            // Falls back to "Co-workers" when there is no current site or its plural label is
            // empty. For example, a site label of "Staff" gives the tooltip "Add Staff".
            if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_plural))
            {
                profile_label_plural = "Co-workers";
            }
            else
            {
                profile_label_plural = MainFrameControl.CurrentSite.profile_label_plural;
            }
            string profile_label_singular = string.Empty;
            if (MainFrameControl.CurrentSite != null && !string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_singular))
            {
                profile_label_singular = MainFrameControl.CurrentSite.profile_label_singular;
            }

            mnuFollow.Header = "Follow".ToUpper();

            imgAddMemberToTeamMenu.ToolTip = string.Format("Add {0}", profile_label_plural);

            imgrenameConvTick.ToolTip = "Save Group Name".ToUpper();

            mnuSetGroupSetting.Header = "Group Settings".ToUpper();
            mnuDeleteConv.Header = "Delete Group".ToUpper();
            mnuLeaveChat.Header = "Leave Group".ToUpper();


            ColleagueSearch.Text = "Start typing in a co-worker name or email";
            ((FrameworkElement)ColleagueSearch).ToolTip = "Start typing in a co-worker name or email";
            imgaddColleagueTick.ToolTip = "Add Members".ToUpper();
            mnuViewFiles.Header = "Group Files".ToUpper();
            mnuViewMembers.Header = "Group Members".ToUpper();

            // Compares case-insensitively, so "true", "True" and "TRUE" all hide the leave option
            // for a default conversation.
            if (conversation.is_default.ToUpper() == "TRUE")
            {
                mnuLeaveChat.Visibility = Visibility.Collapsed;
            }
        }
        #region Destructor
        ~ChatScreen()
        {

        }
        #endregion
        /// <summary>
        /// Forwards to the sub-helper; pconversation is optional and is passed through as null when
        /// omitted.
        /// </summary>
        public void AddTeamControl(TeamOrFollowersList Teamselecteditem, ConversationData pconversation = null)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.AddTeamControl(Teamselecteditem, pconversation);
            }
        }

        /// <summary>
        /// Delegates the screen's processing to the data helper, and does nothing after Dispose has
        /// cleared it.
        /// </summary>
        public void ChatScreenProcess()
        {
            if (chatScreenProcessData != null)
            {
                chatScreenProcessData.ChatScreenProcess();
            }
        }

        /// <summary>
        /// Scans the member chips in the colleague list box for one whose data-context ID equals
        /// pUserID, and stops at the first match. Items that are not ComposeTeamControl are
        /// skipped, and an empty list gives false.
        /// </summary>
        public bool checkMemberObjectPresentInTextBox(string pUserID)
        {
            bool retVal = false;
            for (int i = 0; i < colleagueListBox.Items.Count; i++)
            {
                ComposeTeamControl selTextBox = colleagueListBox.Items[i] as ComposeTeamControl;
                if (selTextBox != null)
                {
                    TeamOrFollowersList selTextBoxData = selTextBox.DataContext as TeamOrFollowersList;

                    if (selTextBoxData.ID == pUserID)
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Forwards the optional email IDs string unchanged to the sub-helper.
        /// </summary>
        public void CreateControl(string pemailIDs = null)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.CreateControl(pemailIDs);
            }
        }

        /// <summary>
        /// Adds an upload tile for one file to the attachment panel and makes the panel visible.
        /// Errors are logged with the full exception at error level.
        /// </summary>
        public void CreteUploadControl(string Filename)
        {
            try
            {
                UploadFilesorFolderList pupload = new UploadFilesorFolderList();
                pupload.Uploadsrcfilepath = Filename;


                UC_UploadFileTabControl uc = new UC_UploadFileTabControl(MainFrameControl, pupload);
                if (uc != null)
                {
                    stkAttach.Visibility = Visibility.Visible;

                    //File Attach Section
                    uc.HorizontalAlignment = HorizontalAlignment.Stretch;
                    // The tile's close area is wired to this control's handler, so closing a tile
                    // is handled here and not inside the tile.
                    uc.grdclose.MouseLeftButtonUp += grdclose_MouseLeftButtonUp;
                    // Binding the tile's width to the panel's ActualWidth makes the tile follow
                    // the panel's width as it resizes.
                    Binding binding = new Binding("ActualWidth") { Source = stkAttach };
                    uc.SetBinding(WidthProperty, binding);
                    stkAttach.Children.Add(uc);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen CreteUploadControl---()::" + ex, LoggingLevel.ERROR);
            }
        }

        // Free managed resources
        public void Dispose()
        {
            try
            {
                #region -----Desctructor area----
                // Detaching these handlers first stops timer ticks, worker callbacks and
                // profile-window events from reaching this control while it is being torn down.
                if (MainFrameControl.OtherUserProfileWindow != null)
                {
                    MainFrameControl.OtherUserProfileWindow.Closed -= profile_Closed;
                }
                if (mobjBackgroundWorker != null)
                {
                    mobjBackgroundWorker.DoWork -= mobjBackgroundWorker_DoWork;
                }
                if (ChatMessageGridHideTimer != null)
                {
                    ChatMessageGridHideTimer.Tick -= ChatMessageGridHideTimer_Tick;
                }
                if (ChatStatusMessageGridHideTimer != null)
                {
                    ChatStatusMessageGridHideTimer.Tick -= ChatStatusMessageGridHideTimer_Tick;
                }
                if (showPleaseWaitAnimationTimer != null)
                {
                    showPleaseWaitAnimationTimer.Tick -= showPleaseWaitAnimationTimer_Tick;
                }
                if (inactiveTypingTimer != null)
                {
                    inactiveTypingTimer.Elapsed -= InActive_Timer_Elapsed;
                }
                if (inactiveDisplayTypingTimer != null)
                {
                    inactiveDisplayTypingTimer.Elapsed -= inactiveDisplayTypingTimer_Elapsed;
                }
                if (BWHyperRealtime != null)
                {
                    BWHyperRealtime.DoWork -= bwHyperRealtime_DoWork;
                }

                UnSubscribeForChatEvents();


                if (uploadworker != null)
                {
                    uploadworker.ProgressChanged -= worker_ProgressChanged;
                }

                ResetThread();


                // Invoke is synchronous, so the UI clean-up finishes before MainFrameControl is
                // set to null further down. CleanEmoji inside this block still needs
                // MainFrameControl.
                MainFrameControl.Dispatcher.Invoke(new Action(() =>
                {

                    try
                    {
                        CleanEmoji();

                        // Each message control has its handlers detached and its image references
                        // cleared before it is disposed and removed. That way no handler is left
                        // pointing back at this screen.
                        var i = ChatListBox.Items.Count;
                        for (var j = 0; j < i; j++)
                        {
                            object chatControl = ChatListBox.Items[j];
                            if (chatControl is UC_ChatReceiveMessageControl)
                            {
                                UC_ChatReceiveMessageControl uCReceiveControl = chatControl as UC_ChatReceiveMessageControl;
                                uCReceiveControl.AcknowledgementReportRequest -= pucChatMessageControl_AcknowledgementReportRequest;
                                uCReceiveControl.MessageTap -= ChatMessageControl_MessageTap;
                                uCReceiveControl.MessageInitialsEntered -= ChatMessageControlOnMessageInitialsEntered;
                                uCReceiveControl.imgshare.MouseLeftButtonUp -= imgshare_MouseLeftButtonUp;
                                uCReceiveControl.imgVideoPlay.MouseLeftButtonUp -= imgshare_MouseLeftButtonUp;
                                uCReceiveControl.FileControl.MouseLeftButtonUp -= FileControl_MouseLeftButtonUp;
                                uCReceiveControl.imgshare = null;
                                uCReceiveControl.imgVideoPlay = null;
                                uCReceiveControl.imgfile = null;
                                uCReceiveControl.imgchatUserPhoto = null;
                            }
                            else if (chatControl is UC_ChatSendMessageControl)
                            {
                                UC_ChatSendMessageControl uCSendControl = chatControl as UC_ChatSendMessageControl;
                                uCSendControl.AcknowledgementReportRequest -= pucChatMessageControl_AcknowledgementReportRequest;
                                uCSendControl.imgshare.MouseLeftButtonUp -= imgshare_MouseLeftButtonUp;
                                uCSendControl.imgVideoPlay.MouseLeftButtonUp -= imgshare_MouseLeftButtonUp;
                                uCSendControl.FileControl.MouseLeftButtonUp -= FileControl_MouseLeftButtonUp;
                                uCSendControl.imgshare = null;
                                uCSendControl.imgVideoPlay = null;
                                uCSendControl.imgfile = null;
                                uCSendControl.ImgAcknowledgement = null;
                            }

                            if (chatControl is IDisposable)
                            {
                                IDisposable disposableControl = chatControl as IDisposable;
                                disposableControl.Dispose();
                            }
                        }

                        // Items are removed one at a time from the front. The Clear that follows
                        // only runs if any items remain after the loop.
                        while (ChatListBox.Items.Count > 0)
                        {
                            ChatListBox.Items.RemoveAt(0);

                        }

                        if (ChatListBox.Items.Count > 0)
                        {
                            ChatListBox.Items.Clear();
                        }

                        ChatListBox.Items.Refresh();

                        if (btnTeamList != null)
                        {
                            btnTeamList.Dispose();
                            btnTeamList = null;
                        }

                        // Each member chip's close handler is detached before the list is cleared.
                        foreach (var item in colleagueListBox.Items)
                        {
                            if (item is ComposeTeamControl)
                            {
                                ComposeTeamControl uc = item as ComposeTeamControl;
                                uc.imgCloseGrid.MouseLeftButtonUp -= imgClose_MouseLeftButtonUp;
                            }
                        }

                        if (colleagueListBox.Items != null && colleagueListBox.Items.Count > 0)
                        {
                            colleagueListBox.Items.Clear();
                        }

                        if (ColleagueSearch != null)
                        {
                            ColleagueSearch.ItemsSource = null;
                        }

                        ClearBinding();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChatScreen---Dispose()--1::" + ex, LoggingLevel.ERROR);
                    }
                }));

                // The conversation is removed from the shared conversation list under both its id
                // and its userID, so neither key keeps it reachable.
                if (conversation != null)
                {
                    // The list object itself is the lock. lockWasTaken ensures Monitor.Exit runs
                    // only if the lock was actually acquired.
                    bool lockWasTaken = false;
                    var temp = ChatManager.conversationList;
                    try
                    {
                        Monitor.Enter(temp, ref lockWasTaken);

                        ChatManager.conversationList.Remove(conversation.id);
                        ChatManager.conversationList.Remove(conversation.userID);
                    }
                    finally
                    {
                        if (lockWasTaken) { Monitor.Exit(temp); }
                    }

                    conversation.messageList.Clear();
                    conversation.messageListDictionary.Clear();
                    if (conversation.members != null)
                    {
                        conversation.members.Clear();
                    }

                    // The repository copy is looked up by id before the field is set to null,
                    // because the id is needed for the lookup. That copy is then emptied and
                    // removed as well.
                    ConversationData convData = ConversationRepository.GetConversation(conversation.id);
                    conversation = null;
                    if (convData != null)
                    {
                        convData.messageList.Clear();
                        convData.messageListDictionary.Clear();
                        if (convData.members != null)
                        {
                            convData.members.Clear();
                        }
                        ConversationRepository.RemoveConversation(convData);
                    }
                }
                // Done only after the dispatcher work above, which used MainFrameControl for its
                // dispatcher and inside CleanEmoji.
                MainFrameControl = null;

                if (sentMessages != null)
                {
                    sentMessages.Clear();
                }

                if (yetToBeSentMessages != null)
                {
                    yetToBeSentMessages.Clear();
                }

                currentMessage = null;

                // The typing timers raise Elapsed and are disposed. The dispatcher timers below
                // are stopped by setting IsEnabled to false and then set to null.
                if (inactiveTypingTimer != null)
                {
                    inactiveTypingTimer.Dispose();
                }
                if (inactiveDisplayTypingTimer != null)
                {
                    inactiveDisplayTypingTimer.Dispose();
                }
                if (ChatMessageGridHideTimer != null)
                {
                    ChatMessageGridHideTimer.IsEnabled = false;
                    ChatMessageGridHideTimer = null;
                }
                if (ChatStatusMessageGridHideTimer != null)
                {
                    ChatStatusMessageGridHideTimer.IsEnabled = false;
                    ChatStatusMessageGridHideTimer = null;
                }

                //Stop createchathreadlist
                stopCreateChatListThread();

                if (showPleaseWaitAnimationTimer != null)
                {
                    showPleaseWaitAnimationTimer.IsEnabled = false;
                }

                if (listFileToUpload != null)
                {
                    listFileToUpload.Clear();
                }
                if (teamMembers != null)
                {
                    foreach (TeamOrFollowersList i in teamMembers)
                    {
                        i.Dispose();
                    }
                    teamMembers.Clear();
                    teamMembers = null;
                }

                if (uploadQueue != null)
                {
                    uploadQueue.Clear();
                }

                if (hyperRealtimeQueue != null)
                {
                    hyperRealtimeQueue.Clear();
                }

                if (sentAttachmentMessages != null)
                {
                    sentAttachmentMessages.Clear();
                }

                if (ReceiveMessages != null)
                {
                    ReceiveMessages.Clear();
                }

                ucChatPreviousMessageControl = null;

                ChatImageSource = null;
                currentqinfo = null;

                if (BWHyperRealtime != null)
                {
                    BWHyperRealtime.Dispose();
                }

                // Search and fetch threads still running at this point are aborted.
                if (lthrThread_search != null && lthrThread_search.IsAlive)
                {
                    lthrThread_search.Abort();
                }
                if (lthrFetchThread != null && lthrFetchThread.IsAlive)
                {
                    lthrFetchThread.Abort();
                }

                showPleaseWaitAnimationTimer.Stop();
                showPleaseWaitAnimationTimer = null;


                // ClearList empties the download and upload lists. ClearSubClass runs last, so
                // nothing above loses a helper it still needs.
                ClearList();
                ClearSubClass();


                #endregion

                GC.Collect();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen---Dispose()::" + ex, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Removes every binding set on the list boxes, the more-menu elements and this control.
        /// Each call is independent, but a throw stops the remaining ones.
        /// </summary>
        private void ClearBinding()
        {
            try
            {
                BindingOperations.ClearAllBindings(colleagueListBox);
                BindingOperations.ClearAllBindings(gridMoreMenuchat);
                BindingOperations.ClearAllBindings(moreMenuChat);
                BindingOperations.ClearAllBindings(ChatListBox);
                BindingOperations.ClearAllBindings(this);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen---ClearBinding()::" + ex, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Nulls every helper built in InitSubClasses, plus the resource bundle. The public
        /// wrappers check these fields, so later calls become no-ops or return their defaults.
        /// </summary>
        private void ClearSubClass()
        {
            try
            {
                chatScreen_Search = null;
                sub_ChatScreen = null;
                updateChatMessage = null;
                updateChatMessages = null;
                receiveChatMessageControl = null;
                sendChatMessageControl = null;
                menuActions = null;
                setVideoThumbnailControl = null;
                downloadChat_Files_Media = null;
                uploadChatFile_Media = null;
                chatScreenProcessData = null;
                chatScreen_FetchChatMessages = null;
                setPresenceData = null;
                hyperRealTime = null;
                handleConversationcs = null;
                OutlookChatInvitation = null;
                chatScreen_ChatEngine = null;
                chatScreen_AckMessage = null;
                resBundle = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ClearSubClass---Dispose()::" + ex, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Detaches the two InboxHelper events only when the main frame, its inbox control and the
        /// inbox helper are all present. It must run while MainFrameControl is still set.
        /// </summary>
        private void CleanEmoji()
        {
            try
            {
                if (MainFrameControl != null &&
                    MainFrameControl.InboxControl != null
                    && MainFrameControl.InboxControl.inboxHelper != null)
                {
                    MainFrameControl.InboxControl.inboxHelper._AutoDestructiveStripStripChange -= InboxHelper__AutoDestructiveStripStripChange;
                    MainFrameControl.InboxControl.inboxHelper._ChatMessageSettingChange -= InboxHelper__ChatMessageSettingChange;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen---CleanEmoji()::" + ex, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Clears the download, upload, hyper-realtime and pending-send lists, skipping any that
        /// are null.
        /// </summary>
        private void ClearList()
        {
            try
            {
                if (backdownloadthred != null)
                {
                    backdownloadthred.Clear();
                }
                if (downloadthread != null)
                {
                    downloadthread.Clear();
                }
                if (uploadQueue != null)
                {
                    uploadQueue.Clear();
                }
                if (hyperRealtimeQueue != null)
                {
                    hyperRealtimeQueue.Clear();
                }
                if (yetToBeSentMessages != null)
                {
                    yetToBeSentMessages.Clear();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen---ClearList()::" + ex, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Forwards the control, the message and the optional preview flag and save location to the
        /// download helper. Failures are logged by message only.
        /// </summary>
        public void DownloadChatFiles(object chatmessagecontrol, MessageData Messagedata, bool IsVideoPreview = false, string selectLocation = "")
        {
            try
            {
                if (downloadChat_Files_Media != null)
                {
                    downloadChat_Files_Media.DownloadChatFiles(chatmessagecontrol, Messagedata, IsVideoPreview, selectLocation);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownloadChatFiles ex::" + ex.Message);
            }
        }

        /// <summary>
        /// Only shows the member list box; it never hides it.
        /// </summary>
        public void EnableTeamWrapPanel()
        {
            colleagueListBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The clicked grid carries the message in Tag and the message control in DataContext.
        /// Nothing happens unless both are set.
        /// </summary>
        public void FileControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Grid mg = sender as Grid;

            try
            {
                if (mg.Tag != null && mg.DataContext != null)
                {
                    // Video content goes straight to PlayVideo. Other files are downloaded when
                    // CheckBox_Client is false; otherwise the attachment URL is requested by
                    // attachmentId.
                    if ((mg.Tag as MessageData).contentType.StartsWith("video"))
                        PlayVideo((mg.Tag as MessageData).download_url);
                    else if (!CheckBox_Client())
                    {
                        DownloadChatFiles(mg.DataContext, mg.Tag as MessageData);
                    }
                    else
                    {
                        GetAttachmentURL((mg.Tag as MessageData).attachmentId);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FileControl_MouseLeftButtonUp ex::" + ex.Message);
            }
        }

        /// <summary>
        /// Shows the "file does not exist" notice, and starts the 5000 ms timer whose tick hides it
        /// again.
        /// </summary>
        public void FileNotExistsMessage()
        {
            gridChatMessage.Visibility = Visibility.Visible;
            txtChatMessage.Text = "File Does Not Exist !!";
            ChatMessageGridHideTimer.Start();

        }

        /// <summary>
        /// Looks up the template part named "Text" inside the autocomplete box. If the template has
        /// not been applied, FindName returns null and nothing gets focus.
        /// </summary>
        public void FocusAutocompletebox()
        {
            TextBox autoSearch = ColleagueSearch.Template.FindName("Text", ColleagueSearch) as TextBox;
            if (autoSearch != null)
            {
                autoSearch.Focus();
            }
        }

        public void GetAddMemberSetting()
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.GetAddMemberSetting();
            }
        }

        /// <summary>
        /// Returns null once the sub-helper has been cleared.
        /// </summary>
        public List<DataRow> GetDataRowfromMasterorColleaguesList()
        {
            if (sub_ChatScreen != null)
            {
                var palreadydata = sub_ChatScreen.GetDataRowfromMasterorColleaguesList();
                return palreadydata;
            }
            return null;
        }

        /// <summary>
        /// The output does not depend on shortFormat. A date of 5 March 14:07 formats as "Mar 05
        /// 2:07 PM" under an English culture, since month and AM/PM names follow the current
        /// culture.
        /// </summary>
        public string GetDateFormat(DateTime pdtFileDate, bool shortFormat = false)
        {
            string strFileDate = string.Empty;
            strFileDate = pdtFileDate.ToString("MMM dd h:mm tt");
            return strFileDate;
        }

        /// <summary>
        /// Returns null when the sub-helper is gone; otherwise it returns whatever the helper
        /// returns.
        /// </summary>
        public TeamOrFollowersList getTeamControlFromTeamMemberList(ConversationData pconversation)
        {
            TeamOrFollowersList objCreateTeamMember = null;
            if (sub_ChatScreen != null)
            {
                objCreateTeamMember = sub_ChatScreen.getTeamControlFromTeamMemberList(pconversation);
                return objCreateTeamMember;
            }
            return objCreateTeamMember;
        }


        /// <summary>
        /// Splits the member chips into email entries (where ID equals Name) and user-ID entries,
        /// and builds each group into a quoted, comma-joined string. The results come back through
        /// the out parameters; the returned string is the empty string set at the start.
        /// </summary>
        public string GetUserIDs(out string pstrUserIDs, out string pstrMailIDs, out int pMemberCount, out string pConversationID, out string pconversatinScreenName)
        {
            string UserIds = string.Empty;
            pstrUserIDs = string.Empty;
            pstrMailIDs = string.Empty;
            pMemberCount = 0;
            pConversationID = string.Empty;
            pconversatinScreenName = string.Empty;

            for (int j = 0; j < colleagueListBox.Items.Count; j++)
            {
                ComposeTeamControl selTextBox = colleagueListBox.Items[j] as ComposeTeamControl;
                if (selTextBox != null)
                {
                    TeamOrFollowersList selTextBoxData = selTextBox.DataContext as TeamOrFollowersList;
                    // An entry whose ID equals its Name is treated as an email address. For
                    // example, chips "a@x" and "u1" (whose name differs) give pstrMailIDs
                    // "\"a@x\"", pstrUserIDs "\"u1\"" and a count of 2.
                    if (selTextBoxData.ID == selTextBoxData.Name)
                    {
                        pMemberCount = pMemberCount + 1;
                        if (pstrMailIDs == string.Empty)
                        {
                            pstrMailIDs = "\"" + selTextBoxData.ID;
                        }
                        else
                        {
                            pstrMailIDs = pstrMailIDs + "\",\"" + selTextBoxData.ID;
                        }
                    }
                    else
                    {
                        pMemberCount = pMemberCount + 1;
                        if (pstrUserIDs == string.Empty)
                        {
                            pstrUserIDs = "\"" + selTextBoxData.ID;
                        }
                        else
                        {
                            pstrUserIDs = pstrUserIDs + "\",\"" + selTextBoxData.ID;
                        }
                    }
                    // The conversation ID and screen name are kept only when exactly one chip has
                    // been counted. A second chip blanks them again, so they survive only for a
                    // single member.
                    if (pMemberCount == 1)
                    {
                        pConversationID = selTextBoxData.Conversation_ID;
                        pconversatinScreenName = selTextBoxData.Name;
                    }
                    else
                    {
                        pConversationID = string.Empty;
                        pconversatinScreenName = string.Empty;
                    }

                }

            }
            // Adds the closing quote only to a non-empty list, so an empty group stays the empty
            // string.
            if (pstrMailIDs != string.Empty)
            {
                pstrMailIDs = pstrMailIDs + "\"";
            }
            if (pstrUserIDs != string.Empty)
            {
                pstrUserIDs = pstrUserIDs + "\"";
            }
            return UserIds;
        }

        /// <summary>
        /// Passes the message body and attachment ID to the invitation helper, if it still exists.
        /// </summary>
        public void handleOutlookChatInvitation(string pstrMessagebody, string pstrAttachmentID)
        {
            if (OutlookChatInvitation != null)
            {
                OutlookChatInvitation.handleOutlookInvitation(pstrMessagebody, pstrAttachmentID);
            }
        }

        /// <summary>
        /// Forwards the chip-close click to the sub-helper with the original sender and event
        /// arguments.
        /// </summary>
        public void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.imgClose_MouseLeftButtonDown(sender, e);
            }
        }

        public void imgshare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Reads the account document on each call. It returns true when the storage location is
        /// "BOX" (case-insensitive) and user_logged_into_box is either "TRUE" or "FALSE". Any other
        /// value, a null document or an exception gives false.
        /// </summary>
        public bool CheckBox_Client()
        {
            try
            {
                AccountConfiguration objAccountConfiguration = new AccountConfiguration(false);
                if (objAccountConfiguration != null)
                {
                    AccountDocument _accountDocument = objAccountConfiguration.GetDocumentDetails();
                    if (_accountDocument != null)
                    {
                        if (_accountDocument.storage_location.ToUpper() == "BOX" && _accountDocument.user_logged_into_box.ToUpper() == "FALSE")
                        {
                            return true;
                        }
                        else if (_accountDocument.storage_location.ToUpper() == "BOX" && _accountDocument.user_logged_into_box.ToUpper() == "TRUE")
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl CheckBox_Client" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Looks for a date-separator control whose text equals Date. If one is found and
        /// IsSendorReceive is true, it returns false. If one is found and IsSendorReceive is false,
        /// it removes that separator and returns true. If none is found, it returns true.
        /// </summary>
        public bool IsDateSepratorPresent(string Date, bool IsSendorReceive)
        {
            for (int i = 0; i < ChatListBox.Items.Count; i++)
            {
                UC_ChatDateSepratorControl ucDateSeprator = ChatListBox.Items[i] as UC_ChatDateSepratorControl;
                if (ucDateSeprator != null && ucDateSeprator.DatesepratorTextblk.Text == Date)
                {
                    if (IsSendorReceive)
                        return false;
                    else
                    {
                        ChatListBox.Items.Remove(ucDateSeprator);
                        return true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name, but only when at least one handler
        /// is subscribed.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// Starts wmplayer.exe with the cached local copy of the video when the cache has an entry
        /// for the URL and that file exists. Otherwise it starts wmplayer.exe with the remote URL.
        /// A failure to start the process is logged without rethrowing.
        /// </summary>
        public void PlayVideo(string download_url)
        {
            try
            {
                if (FileUtilities.FenrodorShareChatImages_Cache != null && download_url != null
                   && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(download_url) && FileUtilities.FenrodorShareChatImages_Cache[download_url] != null
                   && File.Exists(FileUtilities.FenrodorShareChatImages_Cache[download_url]))
                {

                    // The path is wrapped in double quotes, so a path containing spaces arrives as
                    // a single argument.
                    ProcessStartInfo startInfo = new ProcessStartInfo("wmplayer.exe", "\"" + FileUtilities.FenrodorShareChatImages_Cache[download_url] + "\"");

                    try
                    {
                        Process.Start(startInfo);
                    }
                    catch (Exception ex_1)
                    {
                        Helper.WriteToLogFile("PlayVideo ex_1::" + ex_1.Message);
                    }
                }
                else
                {
                    // Double quotes in the URL become %22, so they cannot close the quoted
                    // argument early. The URL then gets "?" and the cookie constant appended; for
                    // example a"b becomes a%22b? followed by the cookie. A null download_url
                    // throws here, and the outer catch logs it.
                    download_url = download_url.Replace("\"", "%22") + "?" + SeldaTra.Constants.COOKIE;
                    ProcessStartInfo startInfo = new ProcessStartInfo("wmplayer.exe", "\"" + download_url + "\"");

                    try
                    {
                        Process.Start(startInfo);
                    }
                    catch (Exception ex_1)
                    {
                        Helper.WriteToLogFile("PlayVideo ex_2::" + ex_1.Message);
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PlayVideo ex::" + ex.Message);
            }
        }
    }
}
