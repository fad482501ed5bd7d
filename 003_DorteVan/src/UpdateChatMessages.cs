/*
 * Adds a batch of earlier chat messages to the chat screen's list box, inserting each new control
 * near the top rather than appending it. UpdateChatMessagesList skips messages already in view or
 * without an id. It builds system controls itself and hands normal messages to NormalMessage, then
 * ties a date separator computed from the numeric message id to index 1. Every insert goes to
 * index 0 on an empty list and to index 1 otherwise, so the first item stays fixed and each new
 * insert pushes the earlier ones down. After the loop, the previous-messages control is shown or
 * collapsed depending on batch size.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Windows;


namespace DorteVan
{
    public class UpdateChatMessages
     {
         /// <summary>
         /// Screen holding the list box, conversation, current message and current user; when it is
         /// null, the whole batch is ignored.
         /// </summary>
         private ChatScreen chatScreen = null;
         public UpdateChatMessages(ChatScreen chatScreen)
         {
             this.chatScreen = chatScreen;
         }
       
        /// <summary>
        /// This method update ,add chat messages from system message for all at a time
        /// </summary>
        /// <param name="messages"></param>
         public void UpdateChatMessagesList(List<MessageData> messages)
         {
             try
             {
                 if (chatScreen != null)
                 {
                     // A null list throws here and is logged by the outer catch. Failures of a
                     // single message are caught inside the loop, so the remaining messages are
                     // still processed.
                     foreach (var message in messages)
                     {
                         try
                         {
                             //Check if message is already in view pane or not by matching msg id with already added messages
                             var isMessageAlreadyAdded = chatScreen.checkMessageAlreadyInView(message.msgID);
                             if (isMessageAlreadyAdded)
                             {
                                 continue;
                             }
                             // If the screen's currentMessage is the message now being loaded, it
                             // is cleared.
                             if (chatScreen.currentMessage != null && chatScreen.currentMessage.msgID == message.msgID)
                                 chatScreen.currentMessage = null;
                             // Uses the same ten subtypes as IsSystemMessage on the live path.
                             bool IsSystemMessageType = GetHandleSystemMessage(message);
                             // A message with an empty or null id gets neither a control nor a
                             // date separator.
                             if (message.msgID != string.Empty && message.msgID != null)
                             {
                                 //If message is not system message i.e Normal message 
                                 if (!IsSystemMessageType)
                                 {
                                     NormalMessage(message);
                                 }
                                 else
                                 {
                                     //Checking if new system message is a group chat video file is converted message or normal system message
                                     if (message.subType != "VCC")
                                     {
                                         // Converted-video messages build no control here. Other
                                         // system subtypes are inserted like normal messages, at
                                         // index 0 on an empty list and at 1 otherwise.
                                         UC_ChatSystemMessageControl uc = new UC_ChatSystemMessageControl(chatScreen, message);
                                         chatScreen.setSystemMessageControl(message, uc);

                                         if (chatScreen.ChatListBox.Items.Count == 0)
                                         {
                                             chatScreen.ChatListBox.Items.Insert(0, uc);
                                         }
                                         else
                                         {
                                             chatScreen.ChatListBox.Items.Insert(1, uc);
                                         }
                                     }
                                 }

                                 //Setting control for previous messages and date seprator control
                                 var date = string.Empty;
                                 // The id is parsed as a number and divided by 1000 before
                                 // conversion, so "1700000000123" passes 1700000000. A non-numeric
                                 // id throws here, after the control has already been inserted,
                                 // and only that message's separator is skipped.
                                 DateTime timestamp = SeldaTra.Helper.GetDateTime(Convert.ToInt64(message.msgID) / 1000);
                                 // Today gives "Today". A date strictly after the day seven days
                                 // back gives the weekday name, so three days ago gives that day's
                                 // name. Seven or more days back gives the "MMM d" form.
                                 if ((timestamp.Date).Equals(DateTime.Today.Date))
                                     date = "Today";
                                 else if (timestamp.Date.CompareTo(DateTime.Today.AddDays(-7)) > 0)
                                     date = timestamp.DayOfWeek.ToString();
                                 else
                                     date = timestamp.ToString("MMM d");
                                 // The previous-messages control is set up before the separator is
                                 // tied to index 1, which after a non-empty insert holds the item
                                 // just added.
                                 chatScreen.SetChatPreviousMessageControl();
                                 chatScreen.SetDateSeprator(1, date, false, timestamp.ToString("MMM d"));                                   
                             }

                         }
                         catch (System.Exception objEx)
                         {
                             SeldaTra.Helper.WriteToLogFile("UpdateChatMessages Ex_::" + objEx.Message + " :: " + objEx.StackTrace, LoggingLevel.Error);
                         }

                     }
                     //setting if more messages control is to be displayed or not 
                     if (chatScreen.ucChatPreviousMessageControl != null)
                     {
                         
                         // The count covers the whole batch, including skipped duplicates: ten or
                         // more messages show the previous-messages control, and nine or fewer
                         // collapse it.
                         if (messages != null && messages.Count >= 10)
                         {                            
                             chatScreen.ucChatPreviousMessageControl.SetVisible();
                         }
                         else
                         {
                             chatScreen.ucChatPreviousMessageControl.SetCollapsed();
                         }
                     }
                 }
             }
             catch (System.Exception objEx)
             {
                 SeldaTra.Helper.WriteToLogFile("UpdateChatMessages.cs UpdateChatMessagesList ::" + objEx.Message + " :: " + objEx.StackTrace, LoggingLevel.Error);
             }

         }
        
        /// <summary>
        /// Handle normal message for update chat ,adding normal messages
        /// </summary>
        /// <param name="message"></param>
         private void NormalMessage(MessageData message)
         {
             try
             {
                 // Needs the screen, the main frame and the current site; if any of them is null,
                 // the message is ignored without logging.
                 if (chatScreen != null && chatScreen.MainFrameControl != null && chatScreen.MainFrameControl.CurrentSite!=null)
                 {
                     //Check if message is sent message or received message
                     if (message.from == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                     {
                         //If msg is file or image or video attachment then added message as file message and for text message only as usual
                         if (message.attachmentId != string.Empty && message.download_url != string.Empty)
                         {
                             // For a sent attachment, the clone always gets subType "UFO" and is
                             // registered after the control is inserted. It is registered with
                             // isSent false, as on every batch path.
                             MessageData clonemessage = new MessageData();
                             UC_ChatSendMessageControl objSendMessageControl = new UC_ChatSendMessageControl(message);
                             clonemessage = message.Clone();
                             clonemessage.subType = "UFO";
                             chatScreen.SetAckedMsgReportStatus(message, objSendMessageControl);
                             // Group chats and huddles start with the half ack icon on the file
                             // control; every other conversation type starts with the full icon.
                             if (chatScreen.conversation.type == "groupchat" || chatScreen.conversation.type == "huddle")
                             {
                                 objSendMessageControl.fileimgHalfAck.Visibility = System.Windows.Visibility.Visible;
                                 objSendMessageControl.fileimgFullAck.Visibility = System.Windows.Visibility.Collapsed;
                             }
                             else
                             {
                                 objSendMessageControl.fileimgHalfAck.Visibility = System.Windows.Visibility.Collapsed;
                                 objSendMessageControl.fileimgFullAck.Visibility = System.Windows.Visibility.Visible;
                             }

                             if (chatScreen.ChatListBox.Items.Count == 0)
                             {
                                 chatScreen.ChatListBox.Items.Insert(0, objSendMessageControl);
                             }
                             else
                             {                                 
                                 chatScreen.ChatListBox.Items.Insert(1, objSendMessageControl);
                             }
                             // The body is assigned to the clone only when it is non-empty and
                             // contains no anchor tag.
                             if (message.body != string.Empty && !message.body.Contains("<a target='_blank' href=\""))
                             {
                                 clonemessage.body = message.body;
                             }                             
                             chatScreen.setSendChatMessageControl(clonemessage, objSendMessageControl, false);

                         }
                         else
                         {
                             UC_ChatSendMessageControl objSendMessageControl = new UC_ChatSendMessageControl(message);                             
                             chatScreen.SetAckedMsgReportStatus(message, objSendMessageControl);
                             chatScreen.setSendChatMessageControl(message, objSendMessageControl, false);
                             
                             // Delivery status is compared case-insensitively. "seen" or "SEEN"
                             // shows the full ack, and anything else, including null, shows the
                             // half ack.
                             if (message.msg_delivery_status != null && message.msg_delivery_status.ToUpper() == "SEEN")
                             {
                                 objSendMessageControl.imgFullAck.Visibility = Visibility.Visible;
                                 objSendMessageControl.imgHalfAck.Visibility = Visibility.Collapsed;
                             }
                             else
                             {
                                 objSendMessageControl.imgHalfAck.Visibility = Visibility.Visible;
                                 objSendMessageControl.imgFullAck.Visibility = Visibility.Collapsed;
                             }
                             if (chatScreen.ChatListBox.Items.Count == 0)
                             {
                                 chatScreen.ChatListBox.Items.Insert(0, objSendMessageControl);
                             }
                             else
                             {
                                 chatScreen.ChatListBox.Items.Insert(1, objSendMessageControl);
                             }

                             // Called with false after insertion; the live path passes true.
                             objSendMessageControl.CheckGifControl(false);
                         }
                     }
                     else
                     {
                         //Check if acknowledgement is required or not fro mthe user
                         if (chatScreen.IsAckRequired(message))
                         {
                             // Messages that need acknowledgement get the acknowledgement display
                             // and are inserted without SetAckedMsgReportStatus or CheckControl.
                             UC_ChatReceiveMessageControl objRecieveMessageControl = new UC_ChatReceiveMessageControl(message);
                             chatScreen.DisplayReceiveMessageAcknowledgementStatus(message, objRecieveMessageControl);
                             chatScreen.setReceiveChatMessageControl(message, objRecieveMessageControl, false);
                             //insert the message
                             if (chatScreen.ChatListBox.Items.Count == 0)
                             {
                                 chatScreen.ChatListBox.Items.Insert(0, objRecieveMessageControl);
                             }
                             else
                             {
                                 chatScreen.ChatListBox.Items.Insert(1, objRecieveMessageControl);
                             }
                         }
                         else
                         {
                             UC_ChatReceiveMessageControl objRecieveMessageControl = new UC_ChatReceiveMessageControl(message);
                             //If msg is file or image or video attachment then added message as file message and for text message only as usual

                             if (message.attachmentId != string.Empty && message.download_url != string.Empty)
                             {
                                 MessageData clonemessage = new MessageData();
                                 clonemessage = message.Clone();
                                 clonemessage.subType = "UFO";
                                 // The report status is always set; the acknowledgement display is
                                 // added only when IsAcked returns true for the message.
                                 chatScreen.SetAckedMsgReportStatus(message, objRecieveMessageControl);
                                 //Dispaly acknowldgement for conversatuion
                                 if (chatScreen.IsAcked(message))
                                 {
                                     chatScreen.DisplayReceiveMessageAcknowledgementStatus(message, objRecieveMessageControl);
                                 }
                                 if (message.body != string.Empty && !message.body.Contains("<a target='_blank' href=\""))
                                 {
                                     clonemessage.body = message.body;
                                 }

                                 chatScreen.setReceiveChatMessageControl(clonemessage, objRecieveMessageControl, false);
                                 //insert message
                                 if (chatScreen.ChatListBox.Items.Count == 0)
                                 {
                                     chatScreen.ChatListBox.Items.Insert(0, objRecieveMessageControl);
                                 }
                                 else
                                 {
                                     chatScreen.ChatListBox.Items.Insert(1, objRecieveMessageControl);
                                 }

                             }
                             else
                             {
                                 // Received text is inserted first. The ack display follows only
                                 // when IsAcked holds, and CheckControl(false) runs last.
                                 UC_ChatReceiveMessageControl objRecieveMessageControl1 = new UC_ChatReceiveMessageControl(message);
                                 chatScreen.SetAckedMsgReportStatus(message, objRecieveMessageControl1);
                                 chatScreen.setReceiveChatMessageControl(message, objRecieveMessageControl1, false);
                                 if (chatScreen.ChatListBox.Items.Count == 0)
                                 {
                                     chatScreen.ChatListBox.Items.Insert(0, objRecieveMessageControl1);
                                 }
                                 else
                                 {
                                     chatScreen.ChatListBox.Items.Insert(1, objRecieveMessageControl1);
                                 }

                                 //Dispaly acknowldgement for conversatuion
                                 if (chatScreen.IsAcked(message))
                                 {
                                     chatScreen.DisplayReceiveMessageAcknowledgementStatus(message, objRecieveMessageControl1);
                                 }

                                 objRecieveMessageControl1.CheckControl(false);
                             }
                         }
                     }


                 }
             }
             catch (System.Exception objEx)
             {
                 SeldaTra.Helper.WriteToLogFile("UpdateChatMessages.cs NormalMessage ::" + objEx.Message + " :: " + objEx.StackTrace, LoggingLevel.Error);
             }
         }

         /// <summary>
         /// Returns true for the ten system subtypes, matching IsSystemMessage on the live path; a
         /// null or unknown subType gives false.
         /// </summary>
         private bool GetHandleSystemMessage(MessageData message)
         {
             try
             {                
                    if (message.subType == "ACM" || message.subType == "CAG" ||
                    message.subType == "CRN" || message.subType == "LEC"
                    || message.subType == "UTP" || message.subType == "RRM" || message.subType == "VCC" || message.subType == "UMC" || message.subType == "UUC" || message.subType == "ULH")
                    {
                        return true;
                    }
             }
             catch (System.Exception objEx)
             {
                 SeldaTra.Helper.WriteToLogFile("UpdateChatMessages.cs GetHandleSystemMessage ::" + objEx.Message + " :: " + objEx.StackTrace, LoggingLevel.Error);
             }              

                 return false;

         }
         

     }
}
