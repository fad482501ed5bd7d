/*
 * Declares an internal class in DorteVan.Manager with no members.
 */
using DorteVan.Data;

namespace DorteVan.Manager
{
    class ConversationManager
    {
    }
}
