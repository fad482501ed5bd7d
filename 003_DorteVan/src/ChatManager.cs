using System.Collections.Generic;

namespace DorteVan
{
    /// <summary>
    /// Shared static list with no locking; every caller sees and changes the same instance.
    /// </summary>
    public static class ChatManager
    {
        /// <summary>
        /// The conversation list
        /// </summary>
        public static List<string> conversationList = new List<string>();
    }
}
