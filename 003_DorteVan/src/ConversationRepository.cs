using System.Collections.Generic;
using DorteVan.Data;

namespace DorteVan
{
    /// <summary>
    /// The conversations known in this session, looked up by id or by the other user's id.
    /// MainFrame loads and saves the list with the chat history file.
    /// </summary>
    public static class ConversationRepository
    {
        public static List<ConversationData> conversationList = new List<ConversationData>();

        public static void AddConversation(ConversationData pobjConversation)
        {
            if (pobjConversation != null && !conversationList.Contains(pobjConversation))
                conversationList.Add(pobjConversation);
        }

        public static ConversationData GetConversation(string pstrConversationID)
        {
            return conversationList.Find(c => c != null && c.id == pstrConversationID);
        }

        public static ConversationData GetConversationWithUserID(string pstrUserID)
        {
            return conversationList.Find(c => c != null && c.userID == pstrUserID);
        }

        public static void RemoveConversation(ConversationData pobjConversation)
        {
            conversationList.Remove(pobjConversation);
        }

        public static void RemoveConversation(string pstrConversationID)
        {
            conversationList.RemoveAll(c => c != null && c.id == pstrConversationID);
        }

        public static void ResetConversationList()
        {
            conversationList.Clear();
        }
    }
}
