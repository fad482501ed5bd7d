using DorteVan.Data;
using SeldaTra;
using System;

namespace DorteVan
{
    /// <summary>
    /// A chat started from Outlook: the invitation text (and the mail's attachment, uploaded
    /// before) goes to the contact's conversation, which is created first when there is none.
    /// </summary>
    public class HandleOutlookChatInvitation
    {
        private ChatScreen chatScreen;

        public HandleOutlookChatInvitation(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        internal void handleOutlookInvitation(string pstrMessagebody, string pstrAttachmentID)
        {
            try
            {
                MessageData message = chatScreen.CreateChatMessage(false, false, "", true);
                if (message == null)
                {
                    return;
                }
                // A null body or attachment ID becomes empty.
                message.body = pstrMessagebody ?? string.Empty;
                message.attachmentId = pstrAttachmentID ?? string.Empty;
                // Here only an empty id means no conversation; "#NEW#" is not checked.
                if (string.IsNullOrEmpty(chatScreen.conversation.id))
                {
                    // Quoted to match the form HandleStartNewConversation trims. One ID with no
                    // comma makes a one-to-one chat.
                    string userID = "\"" + chatScreen.conversation.userID + "\"";
                    System.Threading.Thread thread = new System.Threading.Thread(() => chatScreen.handleStartNewConversation(message, message.attachmentId, userID, string.Empty, string.Empty, chatScreen.conversation.userName));
                    thread.Start();
                    return;
                }
                chatScreen.UpdateChatMessage(message, true);
                chatScreen.conversation.AddMessage(message);
                // Unlike Send, this is not held back while an upload runs.
                string request = PulseRequestEncoder.CreateMessageRequest(message);
                if (request != null)
                {
                    ChatEngine.SendChatMessage(request);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("HandleOutlookChatInvitation handleOutlookInvitation " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
