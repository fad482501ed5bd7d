// Part of the chat-service stand-in (Service.cs): the team, group, notification, reminder, integration and huddle calls, answered from what was sent and kept.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenroDorService
{
    public partial class Service
    {
        /// <summary>Calls of a logged-in user; null when the route is not one of them.</summary>
        private Reply ConversationRoute(User pobjMe, string pstrRoute, Dictionary<string, string> pdicQuery, string pstrBody)
        {
            return null;
        }
    }
}
