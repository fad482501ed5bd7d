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

    /// <summary>What a chat acknowledgement (read receipt) push message carries.</summary>
    public class AckData
    {
        public string conversation_id = string.Empty;
    }
}
