using System.Net.NetworkInformation;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Kinds of rows in the colleague list's "chatType" column, under the names the list code
    /// uses; the values are those of Constants.chatType for the same rows.
    /// </summary>
    public enum ChatType
    {
        CONTACTSELF = Constants.chatType.SUGGESTED,
        CONTACT = Constants.chatType.FRIEND,
        CONTACTGROUP = Constants.chatType.CHATROOM,
        GroupChat = Constants.chatType.CHATROOM,
        Directchat = Constants.chatType.OUTLOOK
    }

    /// <summary>Groups of the colleague list's "NetworkContactsType" column (sorted by it).</summary>
    public enum NetworkContactsType
    {
        All = 0,
        Linkedin = 3
    }

    public static class NetworkStatus
    {
        public static bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }

    /// <summary>
    /// Conversation kinds the chat screen compares conversation.type with, by name.
    /// </summary>
    public enum MessageType { outlookchat }

    public enum EnumChatType { groupchat }
}
