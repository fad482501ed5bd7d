/*
 * Turns one live chat message at a time into a control in the chat screen's list box.
 * UpdateChatMessageInList drops messages that are already shown. It sends the system subtypes to
 * SystemMessage and all other messages to SendReceiveMessage. It then ties a "Today" date
 * separator to the newest item and, for sent messages, scrolls to the end. The branches hand their
 * controls to one of three AddMessage overloads, which apply delete mode and append to
 * ChatListBox. SystemMessage also rewrites mute texts, queues member and menu changes on the
 * dispatcher, and applies video thumbnails to controls already listed. All state lives on the
 * ChatScreen passed to the constructor.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DorteVan
{
   public class UpdateChatMessage
    {
       /// <summary>
       /// Screen whose list box, message maps, menus and current user every method reads or
       /// changes; when it is null, UpdateChatMessageInList does nothing and returns null.
       /// </summary>
       private ChatScreen chatScreen = null;
       public UpdateChatMessage(ChatScreen chatScreen)
       {
           this.chatScreen = chatScreen;
       }

       /// <summary>
       /// This method update ,add chat messages from system message for one by one[Live message]
       /// </summary>
       /// <param name="message"></param>
       /// <param name="isSent"></param>
       /// <returns></returns>
       public object UpdateChatMessageInList(MessageData message, bool isSent = false)
       {
           object sendorreceivecontrol = null;
           
           try
           {               
               if (chatScreen != null)
               {
                   //Check if message is already in view pane or not by matching msg id with already added messages
                   if (chatScreen.checkMessageAlreadyInView(message.msgID) && message.subType != "VCC")
                   {
                       // A message whose id is already in view is ignored and null is returned,
                       // except the video-converted subtype, which has to pass because it updates
                       // a control that is already listed.
                       return null;
                   }
                   // Only SendReceiveMessage returns a new control. SystemMessage returns the
                   // incoming null unchanged, so every system message gives a null result to the
                   // caller.
                   bool IsSystemMessageType = IsSystemMessage(message);
                   if (!IsSystemMessageType)
                   {
                       sendorreceivecontrol = SendReceiveMessage(message, isSent, sendorreceivecontrol);
                   }
                   else
                   {
                       sendorreceivecontrol = SystemMessage(message, isSent, sendorreceivecontrol);
                   }
                   var date = "Today";
                   // Items.Count - 1 is the last item, normally the one just appended, so the
                   // separator always gets the "Today" label and today's date in "MMM d" form; on
                   // an empty list the index passed is -1.
                   chatScreen.SetDateSeprator(chatScreen.ChatListBox.Items.Count - 1, date, true, DateTime.Today.Date.ToString("MMM d"));

                   //hack to scroll to end
                   if (isSent && chatScreen.ChatListBox.Items.Count > 0)
                   {
                       // Only sent messages scroll. The list box template has to contain an
                       // element named ChatScrollViewer; if FindName finds none, the scroll is
                       // skipped.
                       System.Windows.Controls.ScrollViewer sv = chatScreen.ChatListBox.Template.FindName("ChatScrollViewer", chatScreen.ChatListBox) as ScrollViewer;
                       if (sv != null) { sv.ScrollToBottom(); }
                   }
               }
           }
           catch (Exception objEx)
           {
               // Any failure is logged, and whatever control was built before it (possibly null)
               // is still returned.
               Helper.WriteToLogFile("UpdateChatMessage.cs UpdateChatMessage" + objEx.Message, LoggingLevel.Error);
           }
           return sendorreceivecontrol;
       }

       /// <summary>
       /// This method updates,add system messages for one by one.[Live message]
       /// </summary>
       /// <param name="message"></param>
       /// <param name="isSent"></param>
       /// <param name="sendorreceivecontrol"></param>
       /// <returns></returns>
       private object SystemMessage(MessageData message, bool isSent, object sendorreceivecontrol)
       {
           // The body is rewritten before the control is built, so the control shows the mute
           // text. A muteEndTime that does not match the exact pattern throws in ParseExact; the
           // outer catch logs it, and no control is added for that message.
           try
           {
               string finalMuteMessage = string.Empty;
               //Checking if new system message is a group chat video file is converted message or normal system message
               if (message.subType != "VCC")
               {
                   if (message.subType == "UMC")
                   {
                       if (message.muteEndTime != string.Empty && message.muteEndTime != null)
                       {
                           // Parsed with the invariant culture in a fixed 24-hour pattern and
                           // shown in 12-hour form, so a stored time of 14:05:00 reads as 2:05 PM
                           // after the abbreviated month and day.
                           DateTime dt = DateTime.ParseExact(message.muteEndTime, "yyyy-MM-dd HH:mm:ss",System.Globalization.CultureInfo.InvariantCulture);
                           string dateTimeMute = dt.ToString("MMM d, h:mm tt");
                           finalMuteMessage = string.Format("This conversation is muted until {0}." +
                                                                        " New message will no longer be automatically received." +
                                                                        " Use 'Refresh Conversation' from the above menu to get new message" +
                                                                        " or 'Unmute' to start receiving messages again", dateTimeMute);
                       }
                       else
                       {
                           // A null or empty end time gives the same notice without an end time.
                           finalMuteMessage = "This conversation is muted." +
                                               " New message will no longer be automatically received." +
                                               " Use 'Refresh Conversation' from the above menu to get new message" +
                                               " or 'Unmute' to start receiving messages again";
                               
                       }
                       message.body = finalMuteMessage;
                   }
                   if (message.subType == "UUC")
                   {
                       // Unmute also shows the notice banner, resets the member background and
                       // starts the timer that hides the banner. It then calls the refresh menu
                       // handler directly with null sender and arguments.
                       message.body = "This conversation is no longer muted";
                       chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
                       chatScreen.txtChatMessage.Text = "This conversation is no longer muted";
                       chatScreen.setTeamMemberBackground(false);
                       chatScreen.ChatMessageGridHideTimer.Start(); 
                       chatScreen.mnuRefreshChat_Click(null, null);
                   }
                   
                   // The control is registered with the screen first and then appended to the end
                   // of the list.
                   UC_ChatSystemMessageControl ucSystemMessageControl = new UC_ChatSystemMessageControl(chatScreen, message);
                   chatScreen.setSystemMessageControl(message, ucSystemMessageControl);

                   AddMessage(ucSystemMessageControl);
                   //Add members ,remove members and leave conversation message handling to update view pane
                   if (message.subType == "ACM" || message.subType == "RRM" || message.subType == "LEC" || message.subType == "UMC")
                   {
                       // Member and menu changes are queued with BeginInvoke. They run after this
                       // method has returned and the control is already in the list, and their
                       // exceptions are caught and logged inside the queued action.
                       this.chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                       {
                           try
                           {
                               chatScreen.btnTeamList.lbMemberList.Items.Clear();
                               // The member list is always cleared. The add and mute subtypes
                               // fetch members again and clear teamMembers. Leave clears
                               // teamMembers without a fetch, and remove does neither.
                               if (message.subType != "RRM")
                               {
                                   if (message.subType != "LEC")
                                   {
                                       chatScreen.FetchMembersData();
                                   }
                                   chatScreen.teamMembers.Clear();
                                   chatScreen.SetTeamMemberCombo(null);
                               }
                               // Reset first, so that subtypes other than add and remove leave it
                               // empty and skip the current-user branch below.
                               chatScreen.addedOrRemoveIDs = string.Empty;
                               //Fetch members for added or removed messages
                               //Set controls in view pane accordingly
                               //Disabled View pane for leave conversation and remove member messages and fort current users
                               //Enabled view pane for added members for current users
                               //Set tootlips for added member and removed members
                               if (message.subType == "ACM")
                               {
                                   chatScreen.addedOrRemoveIDs = message.addedUserIds;
                               }
                               else if (message.subType == "RRM")
                               {
                                   chatScreen.addedOrRemoveIDs = message.removedUserIds;
                               }
                               if (chatScreen.MainFrameControl.tabchatscreen != null && message.subType == "CRN")
                               {
                                   try
                                   {
                                       chatScreen.MainFrameControl.tabchatscreen.RefreshChatScreen(chatScreen.conversation.id);
                                   }
                                   catch(Exception objEx)
                                   {
                                       SeldaTra.Helper.WriteToLogFile("WhtsnewChat  Ex_" + objEx.Message.ToString(), SeldaTra.LoggingLevel.Error);
                                   }
                               }
                               // The id string has to equal the current user's primary id exactly;
                               // a value holding several ids does not match. When it does not
                               // match, the else branch checks whether the current user sent the
                               // message.
                               if (chatScreen.addedOrRemoveIDs != string.Empty
                                   && chatScreen.addedOrRemoveIDs == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                               {
                                   if (message.subType == "ACM")
                                   {
                                       // Acts only while the send box is disabled, so a repeated
                                       // add notice changes nothing. The mute bar comes back only
                                       // if the conversation is muted, and the copy item switches
                                       // to the multi-item style.
                                       if (!chatScreen.gridSendBox.IsEnabled)
                                       {
                                           chatScreen.mnuLeaveChat.Visibility = Visibility.Visible;
                                           chatScreen.mnuFourthSeparator.Visibility = Visibility.Visible;
                                           chatScreen.mnuRefreshChat.Visibility = Visibility.Visible;
                                           chatScreen.mnuMuteConvo.Visibility = Visibility.Visible;
                                           chatScreen.btnTeamList.Visibility = Visibility.Visible;
                                           chatScreen.mnuAddMembers.Visibility = Visibility.Visible;
                                           chatScreen.gridSendBox.IsEnabled = true;
                                           if (chatScreen.conversation.mute) chatScreen.gridMuteConvo.Visibility = System.Windows.Visibility.Visible;

                                           chatScreen.mnuCopyChat.Style = (System.Windows.Style)chatScreen.FindResource("SimpleMenuItem");
                                       }
                                   }
                                   else if (message.subType == "RRM")
                                   {
                                       // Mirror of the add case, acting only while sending is
                                       // enabled. It hides the same menus plus the add-member
                                       // grid, disables the send box, hides a visible mute bar and
                                       // switches the copy item to the single-item style.
                                       if (chatScreen.gridSendBox.IsEnabled)
                                       {
                                           chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;
                                           chatScreen.mnuMuteConvo.Visibility = Visibility.Collapsed;
                                           chatScreen.btnTeamList.Visibility = Visibility.Collapsed;
                                           chatScreen.gridAddMemberToTeam.Visibility = Visibility.Collapsed;
                                           chatScreen.mnuAddMembers.Visibility = Visibility.Collapsed;
                                           chatScreen.mnuRefreshChat.Visibility = Visibility.Collapsed;
                                           chatScreen.gridSendBox.IsEnabled = false;                                         
                                           if (chatScreen.gridMuteConvo.Visibility == System.Windows.Visibility.Visible)
                                               chatScreen.gridMuteConvo.Visibility = System.Windows.Visibility.Collapsed;
                                           chatScreen.mnuCopyChat.Style = (System.Windows.Style)chatScreen.FindResource("SimpleSingleMenuItem");
                                       }
                                   }
                               }
                               else if (message.from == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                               {
                                   if (message.subType == "LEC" || message.subType == "UMC")
                                   {
                                       // Leave and mute messages sent by the current user get red
                                       // text and keep their id on the control. Mute also turns
                                       // both separators red and sets the mute tooltip; leave runs
                                       // AfterLeaveGroup.
                                       ucSystemMessageControl.txtblkSystemMessage.Foreground = new SolidColorBrush(Colors.Red);

                                       ucSystemMessageControl.MsgId = message.msgID; 
                                       if (message.subType == "UMC")
                                       {
                                           ucSystemMessageControl.systemMesseageSeparatorLeft.Background = Brushes.Red;
                                           ucSystemMessageControl.systemMesseageSeparatorRight.Background = Brushes.Red;
                                           chatScreen.setToolTipForMute(message.muteEndTime);
                                       }
                                       if (message.subType == "LEC")
                                       {
                                           chatScreen.AfterLeaveGroup();                                           
                                       }
                                   }
                               }
                           }
                           catch (Exception objEx)
                           {
                               Helper.WriteToLogFile("UpdateChatMessage.cs  SystemMessage Ex_" + objEx.Message, LoggingLevel.Error, null, false);
                           }
                       }));
                   }
                   else if (message.subType == "CRN")
                   {
                       // For this subtype only the tab item's tooltip is updated, with no
                       // dispatcher work.
                       chatScreen.SetToolTipForTabItem(message);
                   }
               }
               else
               {
                   // Converted-video path. A sent attachment is found through
                   // sentAttachmentMessages, keyed by attachment id, whose value is the sent
                   // message id. A missing or empty mapping falls back to the received controls
                   // keyed by msgID.
                   string sendAttachMessageid = string.Empty;
                   if (chatScreen.sentAttachmentMessages.ContainsKey(message.attachmentId))
                   {
                       sendAttachMessageid = chatScreen.sentAttachmentMessages[message.attachmentId];
                   }
                   if (sendAttachMessageid != string.Empty)
                   {
                       // The mapping is removed, so a later conversion notice for the same
                       // attachment goes to the receive lookup instead.
                       if (chatScreen.sentAttachmentMessages.ContainsKey(message.attachmentId))
                           chatScreen.sentAttachmentMessages.Remove(message.attachmentId);
                       if (chatScreen.sentMessages.ContainsKey(sendAttachMessageid))
                       {
                           var sendcontrol = chatScreen.sentMessages[sendAttachMessageid];
                           // The control is marked converted and removed from the pending sent
                           // messages before the thumbnail is set; the final true marks it as a
                           // sent control.
                           sendcontrol.isVideoConverted = true;
                           chatScreen.removeControlFromSentMessage(sendcontrol, sendAttachMessageid);
                           chatScreen.setVideoThumbnailForControl(sendcontrol, message, true);
                       }
                   }
                   else
                   {
                       if (chatScreen.ReceiveMessages.ContainsKey(message.msgID))
                       {
                           var receivedcontrol = chatScreen.ReceiveMessages[message.msgID];
                           // Removed from ReceiveMessages before the thumbnail is set, so a second
                           // notice with the same id finds nothing to update.
                           chatScreen.ReceiveMessages.Remove(message.msgID);
                           chatScreen.setVideoThumbnailForControl(receivedcontrol, message, false);

                       }
                   }
               }
           }
           catch (Exception objEx)
           {
               Helper.WriteToLogFile("UpdateChatMessage.cs SystemMessage" + objEx.Message, LoggingLevel.Error);
           }
           // The value passed in is returned untouched.
           return sendorreceivecontrol;

       }

       /// <summary>
       /// This method updates,add send or recieve messages for one by one.[Live message]
       /// </summary>
       /// <param name="message"></param>
       /// <param name="isSent"></param>
       /// <param name="sendorreceivecontrol"></param>
       /// <returns></returns>
       private object SendReceiveMessage(MessageData message, bool isSent, object sendorreceivecontrol)
       {
           // A message counts as outgoing when its sender equals the current user's primary id;
           // every other message is treated as received.
           try
           {
               //Check for sent message or received message 
               if (message.from == this.chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
               {
                   // An attachment message that is not yet of the file subtype is cloned. The
                   // clone's subType is cleared while its control is built and then set to "UFO"
                   // before registration. The body is assigned to the clone only when it contains
                   // no anchor tag.
                   if (message.subType != "UFO" && message.attachmentId != string.Empty && message.download_url != string.Empty)
                   {
                       UC_ChatSendMessageControl objSendMessageControl = new UC_ChatSendMessageControl(message);
                       sendorreceivecontrol = objSendMessageControl;
                       MessageData clonemessage = new MessageData();
                       clonemessage = message.Clone();
                       clonemessage.subType = "";
                       if (!message.body.Contains("<a target='_blank' href=\""))
                       {
                           clonemessage.body = message.body;
                       }
                       // The control built from the clone replaces the first one; it is the one
                       // that gets ack-marked, registered, appended and returned.
                       objSendMessageControl = new UC_ChatSendMessageControl(clonemessage);
                       sendorreceivecontrol = objSendMessageControl;
                       clonemessage.subType = "UFO";
                       chatScreen.SetAckedMsgReportStatus(message, objSendMessageControl);
                       chatScreen.setSendChatMessageControl(clonemessage, objSendMessageControl, isSent);
                       AddMessage(objSendMessageControl);
                   }
                   else if (message != null && message.msgID != null && (!chatScreen.conversation.messageListDictionary.ContainsKey(message.msgID)))
                   {
                       // A plain outgoing message is added only when its id is not in the
                       // conversation's messageListDictionary. Otherwise nothing is added and the
                       // result stays null.
                       UC_ChatSendMessageControl objSendMessageControl = new UC_ChatSendMessageControl(message);
                       sendorreceivecontrol = objSendMessageControl;
                       chatScreen.SetAckedMsgReportStatus(message, objSendMessageControl);
                       chatScreen.setSendChatMessageControl(message, objSendMessageControl, isSent);
                       AddMessage(objSendMessageControl);
                       // Runs after the control is in the list, with true on this live path; the
                       // batch path passes false.
                       objSendMessageControl.CheckGifControl(true);
                   }                     
                   
               }
               else
               {
                   // Messages that need acknowledgement take this path first, whether or not they
                   // carry an attachment.
                   if (chatScreen.IsAckRequired(message))
                   {
                       UC_ChatReceiveMessageControl objRecieveMessageControl = new UC_ChatReceiveMessageControl(message);
                       sendorreceivecontrol = objRecieveMessageControl;
                       chatScreen.DisplayReceiveMessageAcknowledgementStatus(message, objRecieveMessageControl);
                       chatScreen.SetAckedMsgReportStatus(message, objRecieveMessageControl);
                       chatScreen.setReceiveChatMessageControl(message, objRecieveMessageControl, isSent);
                       // Unlike the other receive paths, CheckControl runs before the control is
                       // appended, and with false.
                       objRecieveMessageControl.CheckControl(false);
                       AddMessage(objRecieveMessageControl);
                       // The ack type is matched case-insensitively, so "t" logs the click-based
                       // event and "s" the initials-based one. A null ack_type throws after the
                       // control has been added, and the outer catch logs it.
                       switch (message.ack_type.ToUpper())
                       { 
                           case "T":
                               GoogleAnalyticsLogger.LogEvent("Ack Message Received", "Click based");
                               break;
                           case "S":
                               GoogleAnalyticsLogger.LogEvent("Ack Message Received", "Initials based");
                               break;
                           default:
                               break;

                       }
                   }
                   else
                   if (message.subType != "UFO" && message.attachmentId != string.Empty && message.download_url != string.Empty)
                   {
                       MessageData clonemessage = new MessageData();
                       clonemessage = message.Clone();
                       clonemessage.subType = "";
                       if (!message.body.Contains("<a target='_blank' href=\""))
                       {
                           clonemessage.body = message.body;
                       }
                       // The control is built from the original message. The clone, with subType
                       // "UFO", is used only for registering the control.
                       UC_ChatReceiveMessageControl objRecieveMessageControl = new UC_ChatReceiveMessageControl(message);
                       sendorreceivecontrol = objRecieveMessageControl;
                       clonemessage.subType = "UFO";
                       chatScreen.SetAckedMsgReportStatus(message, objRecieveMessageControl);
                       chatScreen.setReceiveChatMessageControl(clonemessage, objRecieveMessageControl, isSent);
                       AddMessage(objRecieveMessageControl);
                   }
                   else
                   {
                       UC_ChatReceiveMessageControl objRecieveMessageControl = new UC_ChatReceiveMessageControl(message);
                       sendorreceivecontrol = objRecieveMessageControl;
                       chatScreen.setReceiveChatMessageControl(message, objRecieveMessageControl, isSent);
                       AddMessage(objRecieveMessageControl);
                       // Plain received text gets CheckControl(true) after it has been appended.
                       objRecieveMessageControl.CheckControl(true);
                   }

               }//end of else
           }
           catch (Exception objEx)
           {
               Helper.WriteToLogFile("UpdateChatMessage.cs SendReceiveMessage" + objEx.Message, LoggingLevel.Error);
           }
           return sendorreceivecontrol;
       }

       /// <summary>
       /// Delete mode is applied before the control is appended, so new items match the ones
       /// already listed. Only this overload calls IncreaseCount, after the add; a failure is
       /// logged and the count is not raised.
       /// </summary>
       private void AddMessage(UC_ChatReceiveMessageControl ucChatReceiveMessageControl)
       {
           try
           {
               if (chatScreen.EnabledeleteMessage)
               {
                   ucChatReceiveMessageControl.CheckForDelete();
               }
               chatScreen.ChatListBox.Items.Add(ucChatReceiveMessageControl);
               ucChatReceiveMessageControl.IncreaseCount();
           }
           catch (Exception objEx)
           {
               Helper.WriteToLogFile("UpdateChatMessage.cs AddMessage Receive " + objEx.Message, LoggingLevel.Error);
           }
       }

       /// <summary>
       /// Reports whether any part of the element's rendered area overlaps its direct visual
       /// parent. A hidden element gives false, and a parent that is not a FrameworkElement throws
       /// ArgumentNullException. The render rectangle is mapped into the parent's coordinates and
       /// tested against the parent's size: an item at y 500 with height 40 spans 500 to 540, which
       /// misses 0 to 400 in a 400-high parent, so the result is false.
       /// </summary>
       public bool IsUserVisible(UIElement element)
       {
           if (!element.IsVisible)
               return false;

           var container = VisualTreeHelper.GetParent(element) as FrameworkElement;
           if (container == null) throw new ArgumentNullException("container");

           Rect bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.RenderSize.Width, element.RenderSize.Height));
           Rect rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
           return rect.IntersectsWith(bounds);
       }

       /// <summary>
       /// Same order as the receive overload, without IncreaseCount; on failure the control is not
       /// listed and the error is logged.
       /// </summary>
       private void AddMessage(UC_ChatSendMessageControl ucChatsendMessageControl)
       {
           try
           {
               if (chatScreen.EnabledeleteMessage)
               {
                   ucChatsendMessageControl.CheckForDelete();
               }
               this.chatScreen.ChatListBox.Items.Add(ucChatsendMessageControl);
           }
           catch (Exception objEx)
           {
               Helper.WriteToLogFile("UpdateChatMessage.cs AddMessage Send" + objEx.Message, LoggingLevel.Error);
           }
       }

       private void AddMessage(UC_ChatSystemMessageControl ucSystemMessageControl)
       {
           // System controls follow the same steps: delete mode first, then the append.
           try
           {
               if (chatScreen.EnabledeleteMessage)
               {
                   ucSystemMessageControl.CheckForDelete();
               }
               this.chatScreen.ChatListBox.Items.Add(ucSystemMessageControl);
           }
           catch (Exception objEx)
           {
               Helper.WriteToLogFile("UpdateChatMessage.cs AddMessage system" + objEx.Message, LoggingLevel.Error);
           }
       }       

       /// <summary>
       /// Check if message is syatem message or not??
       /// </summary>
       /// <param name="message"></param>
       private bool IsSystemMessage(MessageData message)
       {
           try
           {
               // Ten subtypes count as system messages, the same ten that GetHandleSystemMessage
               // checks on the batch path. A null or unknown subType falls through to false.
               if (message.subType == "ACM" || message.subType == "CAG" ||
               message.subType == "CRN" || message.subType == "LEC"
               || message.subType == "UTP" || message.subType == "RRM" || message.subType == "VCC" || message.subType == "UMC" || message.subType == "UUC" || message.subType == "ULH")
               {
                   return true;
               }
           }
           catch (Exception objEx)
           {
               Helper.WriteToLogFile("UpdateChatMessage.cs IsSystemMessage" + objEx.Message, LoggingLevel.Error);
           }
              

           return false;

       }
    }
}
