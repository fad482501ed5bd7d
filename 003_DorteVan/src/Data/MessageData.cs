/*
 * Defines a flat, cloneable record of message fields, mostly text, plus a few flags and integer
 * hyper_ offsets, so a message can be copied and changed without touching the one it came from.
 */
namespace DorteVan.Data
{
    /// <summary>
    /// A chat message as the program shows and passes it on: from the server's JSON, from a push
    /// message or typed by the user. Text fields start empty, never null.
    /// </summary>
    public class MessageData : System.ICloneable
    {
        /// <summary>
        /// MemberwiseClone makes a shallow copy, but every member is a string, bool or int, so
        /// setting any property on the copy leaves the source unchanged.
        /// </summary>
        public MessageData Clone()
        {
            return (MessageData)MemberwiseClone();
        }

        /// <summary>
        /// The explicit ICloneable form forwards to the typed Clone, so code holding the object as
        /// ICloneable gets the same copy, typed as object.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// msgID and id are separate properties, and nothing here links them, so each is set and
        /// read on its own.
        /// </summary>
        public string msgID { get; set; } = string.Empty;
        public string id { get; set; } = string.Empty;
        public string type { get; set; } = string.Empty;
        public string subType { get; set; } = string.Empty;
        public string contentType { get; set; } = string.Empty;
        public string message_sub_type { get; set; } = string.Empty;
        public string body { get; set; } = string.Empty;
        public string from { get; set; } = string.Empty;
        public string to { get; set; } = string.Empty;
        public string userName { get; set; } = string.Empty;
        public string userImage { get; set; } = string.Empty;
        public string convName { get; set; } = string.Empty;
        public string groupImage { get; set; } = string.Empty;
        public string jid { get; set; } = string.Empty;
        public string guid { get; set; } = string.Empty;
        public string platform { get; set; } = string.Empty;
        /// <summary>
        /// Counts, sizes and yes/no values such as count, size, isRealUser and is_acked are kept as
        /// raw text, not parsed, so callers must convert them and handle empty text.
        /// </summary>
        public string count { get; set; } = string.Empty;
        public string isRealUser { get; set; } = string.Empty;
        public string otherUserId { get; set; } = string.Empty;
        public string otherUserName { get; set; } = string.Empty;
        public string addedUserIds { get; set; } = string.Empty;
        public string removedUserIds { get; set; } = string.Empty;
        public string muteEndTime { get; set; } = string.Empty;
        public string msg_delivery_status { get; set; } = string.Empty;
        public string is_ack_required { get; set; } = string.Empty;
        public string ack_type { get; set; } = string.Empty;
        public string is_acked { get; set; } = string.Empty;
        public string is_team_chat { get; set; } = string.Empty;
        public string conversation_members_count { get; set; } = string.Empty;
        public string workflow_participants_count { get; set; } = string.Empty;
        public string attachmentId { get; set; } = string.Empty;
        public string attachmentName { get; set; } = string.Empty;
        public string contentId { get; set; } = string.Empty;
        public string size { get; set; } = string.Empty;
        public string download_url { get; set; } = string.Empty;
        public string preview_small { get; set; } = string.Empty;
        public string preview_medium { get; set; } = string.Empty;
        public string videoURL { get; set; } = string.Empty;
        public string videoURLMobile { get; set; } = string.Empty;
        public string mlink { get; set; } = string.Empty;
        public string error_code { get; set; } = string.Empty;
        public string error_message { get; set; } = string.Empty;
        public string hyper_action { get; set; } = string.Empty;
        public string hyper_changeSet { get; set; } = string.Empty;
        /// <summary>
        /// These flags start false when not set.
        /// </summary>
        public bool isCompose { get; set; }
        public bool isPaused { get; set; }
        public bool isInactive { get; set; }
        /// <summary>
        /// The hyper_ revision and offsets start at 0, so a value never set reads the same as a
        /// real 0.
        /// </summary>
        public int hyper_revision { get; set; }
        public int hyper_from_offset { get; set; }
        public int hyper_to_offset { get; set; }
        public int hyper_delete_offset { get; set; }
    }
}
