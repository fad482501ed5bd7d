/*
 * Holds member data in ms_response, which the constructor creates so it starts non-null.
 */
namespace DorteVan.Data
{
    public class JSONMemebersData
    {
        public JSONMemebersData()
        {
            ms_response = new MSResponseMembersData();
        }
        public MSResponseMembersData ms_response;
    }
}
