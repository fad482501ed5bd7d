/*
 * Request body that asks for the conversation with one user. Each constructor creates its child
 * object, so callers only set chat.user_id.
 */
namespace DorteVan.Data
{
    /// <summary>
    /// Request for the conversation with one user: {"ms_request":{"chat":{"user_id":...}}}.
    /// </summary>
    public class JSONChatRequest
    {
        public JSONChatRequest()
        {
            ms_request = new MSRequestChat();
        }
        public MSRequestChat ms_request;
    }

    public class MSRequestChat
    {
        public MSRequestChat()
        {
            chat = new ChatRequestUser();
        }
        public ChatRequestUser chat;
    }

    public class ChatRequestUser
    {
        public string user_id;
    }
}
