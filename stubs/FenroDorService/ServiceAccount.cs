// Part of the chat-service stand-in (Service.cs): the account, sign-up, invite, settings, profile, problem-report and upgrade-file calls, answered from what was sent and kept.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenroDorService
{
    public partial class Service
    {
        /// <summary>Calls answered without a session; null when the route is not one of them.</summary>
        private Reply OpenRoute(string pstrRoute, Dictionary<string, string> pdicQuery, string pstrBody)
        {
            return null;
        }

        /// <summary>Calls of a logged-in user; null when the route is not one of them.</summary>
        private Reply AccountRoute(User pobjMe, string pstrRoute, Dictionary<string, string> pdicQuery, string pstrBody)
        {
            return null;
        }
    }
}
