namespace DorteVan.Data
{
    /// <summary>
    /// Field names mirror the JSON keys, so renaming a field stops it from being read or written.
    /// </summary>
    public class JSONMessageData
    {
        /// <summary>
        /// Starts with an empty attachment, so a reply without an attachment field still leaves it
        /// non-null.
        /// </summary>
        public JSONMessageData()
        {
            attachment = new JSONAttachmentData();
        }
        //information that should be used in "send_message" call - [start]
        public string user_name;
        public string user_id;
        public string custom_presence;
        public string message;
        public string message_type;
        public string message_sub_type;
        public string created_at;
        public string updated_at;
        public string to_user_name;
        public string platform;
        public string team_id;
        public string team_name;
        public string is_team_chat;
        public JSONAttachmentData attachment;

        //information that should be used in "send_message" call - [end]
        public string msg_delivery_status;

        // expert : Receive Messages When Offline
        public string is_ack_required;
        // expert : Acknowledge Messages
        public string ack_type; // what type of Ack
        /// <summary>
        /// Flags and counts are kept as strings; callers parse them and get null when the key is
        /// absent.
        /// </summary>
        public string is_acked;
        public string conversation_members_count;
        public string workflow_participants_count;
        public string external_image_url;
        public string external_title;
    }

    public class MSResponseMessages
    {
        public MSResponseMessages()
        {
            // Empty rather than null when the reply has no messages.
            messages = new System.Collections.Generic.List<JSONMessageData>();
        }
        public System.Collections.Generic.List<JSONMessageData> messages;
    }
    public class MSResponse
    {
        public MSResponse()
        {
            ms_response = new MSResponseMessages();
        }
        public MSResponseMessages ms_response;
    }

    public class JSONAttachmentData
    {
        public string id = string.Empty;
        public string filename;
        public string content_type;
        public string short_url;
        public string mlink;
        public string preview_url2;
        public string size;
        public string video_url;
    }

    /// <summary>
    /// Reply of /api/chats.json: the conversation and its members.
    /// </summary>
    public class MSResponseConversationData
    {
        public string group_id;
        public string group_state;
        public System.Collections.Generic.List<UserData> members = new System.Collections.Generic.List<UserData>();
    }

    /// <summary>
    /// Reply of the members calls (GetMembersData).
    /// </summary>
    public class MSResponseMembersData
    {
        public System.Collections.Generic.List<UserData> members = new System.Collections.Generic.List<UserData>();
    }

}
