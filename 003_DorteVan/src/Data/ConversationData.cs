using System;
using System.Collections.Generic;
using SeldaTra;

namespace DorteVan.Data
{
    /// <summary>
    /// ConversationData is a class to store the conversations along with participents and other relevant 
    /// data.
    /// </summary>
    [Serializable]
    public class ConversationData:ICloneable
    {
        public string id;
        public string creator_id;
        public string userID;
        public string userName;
        public string group_state;
        public string type;
        public string sub_type;
        public List<UserData> members; // Members of the converdation
        public List<MessageData> messageList;
        public Dictionary<string, string> messageListDictionary;
        public bool mute;
        public string mute_end_time;
        public int coworkerCount;
        public string is_default;
        public string user_type;
        public bool is_chat_module_enable;
        public string removeIDs = string.Empty; // If any members name was removed in a conversation
        public bool has_default_photo = true;

        // presence_option_id values of the server.
        public enum Presence { Offline = 2 }

        /// <summary>
        /// ConversationData class constructor.
        /// </summary>
        /// <param name="conversationID">string</param>
        public ConversationData(string conversationID)
        {
            // Strings start empty rather than null, collections start empty, and coworkerCount
            // starts at 1.
            id = conversationID;
            creator_id = string.Empty;
            userID = string.Empty;
            userName = string.Empty;
            group_state = string.Empty;
            type = string.Empty;
            sub_type = string.Empty;
            messageList = new List<MessageData>();
            members = new List<UserData>();
            messageListDictionary = new Dictionary<string, string>();
            mute = false;
            mute_end_time = string.Empty;
            is_default = string.Empty;
            has_default_photo = true;
            coworkerCount = 1;
            user_type = string.Empty;
            is_chat_module_enable = true;
        }

        /// <summary>
        /// AddMessage addes a message to the conversation.
        /// </summary>
        /// <param name="message">MessageData</param>
        public void AddMessage(MessageData message)
        {
            // Messages with a null or already recorded msgID are ignored. Duplicates are detected
            // only through messageListDictionary, which records only messages not from
            // LOGGED_IN_USER_ID.
            if (message != null && message.msgID != null && !messageListDictionary.ContainsKey(message.msgID))
            {
                messageList.Add(message);
                if (message.from != Constants.LOGGED_IN_USER_ID)
                {
                    // Maps msgID to this conversation's id.
                    messageListDictionary.Add(message.msgID, id);
                }
            }
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// MemberwiseClone is shallow: the copy shares members, messageList and
        /// messageListDictionary with the original, so AddMessage on either changes both.
        /// </summary>
        public ConversationData Clone()
        {
            return (ConversationData)this.MemberwiseClone();
        }
    }
}
