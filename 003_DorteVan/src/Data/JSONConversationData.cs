/*
 * Holds conversation data in ms_response, which the constructor creates so it starts non-null.
 */
namespace DorteVan.Data
{
    public class JSONConversationData
    {
        public JSONConversationData()
        {
            ms_response = new MSResponseConversationData();
        }
        public MSResponseConversationData ms_response;
    }
}
