// Part of the chat-service stand-in (Service.cs): the team, group, notification, reminder, integration and huddle calls, answered from what was sent and kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace FenroDorService
{
    public partial class Service
    {
        /// <summary>A group's settings (the create-group window's defaults until others are sent), its admins, and whether it was started as a huddle.</summary>
        private partial class Conversation { public Dictionary<string, string> settings = new Dictionary<string, string> { ["im_permission"] = "B", ["other_member_invite"] = "Y", ["can_view_member"] = "B" }; public List<string> admins = new List<string>(); public bool huddle; }

        /// <summary>The calls on one conversation the caller belongs to ({id} stands for its id); refused when there is none.</summary>
        private static readonly string[] marrGroupCalls = { "GET /api/teams/{id}.json", "PUT /api/conversations/{id}.json", "GET /api/conversations/{id}/settings.json", "POST /api/conversations/{id}/manage.json",
            "DELETE /api/conversations/{id}/leave.json", "GET /api/conversations/{id}/integrations.json", "GET /api/huddles/{id}/start.json" };

        /// <summary>A group's fields as the team lists and settings read them, by name (there is no default team, and a group left is not kept as removed).</summary>
        private static readonly Dictionary<string, Func<Conversation, User, JToken>> mdicTeamFields = new Dictionary<string, Func<Conversation, User, JToken>>
        {
            ["id"] = (c, u) => c.id,
            ["name"] = (c, u) => Uri.EscapeDataString(c.name),
            ["creator_id"] = (c, u) => c.members[0],
            ["conv_sub_type"] = (c, u) => c.huddle ? "H" : "A",
            ["image_url"] = (c, u) => c.image_url ?? string.Empty,
            ["photo"] = (c, u) => c.image_url ?? string.Empty,
            ["coworkers_count"] = (c, u) => c.members.Count,
            ["is_default"] = (c, u) => "false",
            ["state"] = (c, u) => "A",
            ["can_post"] = (c, u) => c.members.Contains(u.id) ? "Y" : "N",
            ["is_team_admin"] = (c, u) => c.admins.Contains(u.id) ? "true" : "false",
            ["updated_at"] = (c, u) => c.updated_at.ToString()
        };

        /// <summary>Calls of a logged-in user; null when the route is not one of them.</summary>
        private Reply ConversationRoute(User pobjMe, string pstrRoute, Dictionary<string, string> pdicQuery, string pstrBody)
        {
            Match lobjID = Regex.Match(pstrRoute, @"/(\d+)([/.])");
            string lstrCall = lobjID.Success ? pstrRoute.Replace(lobjID.Value, "/{id}" + lobjID.Groups[2].Value) : pstrRoute;
            Conversation lobjGroup = lobjID.Success ? Group(pobjMe, lobjID.Groups[1].Value) : null;
            if (marrGroupCalls.Contains(lstrCall) && lobjGroup == null)
                return Error(404, "NOT_FOUND", "No such conversation");
            JToken lobjRequest = pstrBody.Trim().StartsWith("{") ? JObject.Parse(pstrBody)["ms_request"] : null;
            switch (lstrCall)
            {
                #region Chat tab
                case "GET /api/conversations/get_teams_colleagues.json":
                    return Json(new JObject { ["users"] = new JArray(mlstUsers.Where(u => u != pobjMe).Select(u => Presence(u, new JObject { ["id"] = u.id, ["name"] = Uri.EscapeDataString(u.name), ["email"] = u.email, ["photo"] = string.Empty }))),
                        ["conversations"] = new JArray(Groups(pobjMe).Select(c => Team(c, pobjMe, "id creator_id coworkers_count is_default name photo other_member_invite can_view_member is_team_admin im_permission updated_at"))) });
                case "GET /api/teams.json":
                    return Json(new JObject { ["teams"] = new JArray(Groups(pobjMe).Select(c => Team(c, pobjMe, "id creator_id conv_sub_type name image_url state"))) });
                case "GET /api/teams/search.json":
                    string lstrQuery = Query(pdicQuery, "query").ToLower();
                    return Json(new JObject { ["teams"] = new JArray(mlstConversations.Where(c => c.group && c.name.ToLower().Contains(lstrQuery)).Select(c => Team(c, pobjMe, "id creator_id conv_sub_type name image_url can_post"))) });
                case "GET /api/teams/{id}.json":
                    return Json(new JObject { ["team"] = Team(lobjGroup, pobjMe, "id conv_sub_type name image_url") });
                case "GET /desktop/{id}/users.json":
                    User lobjUser = mlstUsers.FirstOrDefault(u => u.id == Query(pdicQuery, "user_id"));
                    return lobjUser == null ? Error(404, "NOT_FOUND", "No such user") : Json(new JObject { ["user"] = Presence(lobjUser, new JObject {
                        ["id"] = lobjUser.id, ["name"] = lobjUser.name, ["email"] = lobjUser.email, ["image_url"] = string.Empty, ["has_default_photo"] = "true" }) });
                #endregion

                #region Groups
                case "POST /api/groups/rename.json":
                    return Rename(Group(pobjMe, ((string)lobjRequest["group"]["convId"] ?? string.Empty).Trim()), ((string)lobjRequest["group"]["name"] ?? string.Empty).Trim());
                case "PUT /api/conversations/{id}.json":
                    KeepSettings(lobjGroup, lobjRequest["conversation"]);
                    return Json(new JObject { ["id"] = lobjGroup.id });
                case "GET /api/conversations/{id}/settings.json":
                    return Json(new JObject { ["conversation"] = Team(lobjGroup, pobjMe, "other_member_invite is_team_admin can_view_member im_permission") });
                case "POST /api/conversations/{id}/manage.json":
                    return Manage(pobjMe, lobjGroup, lobjRequest["conversation"]);
                case "DELETE /api/conversations/{id}/leave.json":
                    Drop(lobjGroup, new[] { pobjMe.id });
                    return Json(new JObject { ["id"] = lobjGroup.id });
                case "GET /api/conversations/{id}/integrations.json":
                    return Json(new JObject { ["integrations"] = new JArray() });
                case "GET /api/huddles/{id}/start.json":
                    return Json(new JObject { ["huddle_url"] = HuddleURL(lobjGroup) });
                #endregion

                #region Notifications and reminders
                case "PUT /api/v2/feeds/{id}/mark_feed_as_read.json":
                    List<Notification> llstFeed = mlstNotifications.Where(n => n.user_id == pobjMe.id && n.id == lobjID.Groups[1].Value).ToList();
                    return llstFeed.Count == 0 ? Error(404, "NOT_FOUND", "No such feed") : MarkRead(pobjMe, llstFeed, new JObject { ["feed"] = new JObject { ["id"] = llstFeed[0].id } });
                case "GET /api/feeds/mark_all_as_read.json":
                    string[] larrIDs = Query(pdicQuery, "ids").Split(',');
                    return MarkRead(pobjMe, mlstNotifications.Where(n => n.user_id == pobjMe.id && larrIDs.Contains(n.id)), new JObject());
                case "PUT /api/users/notifications/mark_all_as_read.json":
                    return MarkRead(pobjMe, mlstNotifications.Where(n => n.user_id == pobjMe.id), new JObject { ["success"] = "true" });
                case "POST /api/v2/reminders/snooze_reminder.json":
                case "POST /api/v2/reminders/update_on_dismiss.json":
                    if (string.IsNullOrEmpty((string)lobjRequest["id"]))
                        return Error(404, "NOT_FOUND", "No such reminder");
                    return Success(lobjRequest["soonze_time"] == null ? "Reminder dismissed." : "Reminder snoozed for " + (string)lobjRequest["soonze_time"] + " " + (string)lobjRequest["soonze_time_type"] + ".");
                #endregion
            }
            return null;
        }

        /// <summary>Keeps the settings and image sent with a new group (its creator its first admin); a huddle is answered with the URL to join it.</summary>
        partial void ConversationStarted(User pobjMe, Conversation pobjConversation, JToken pobjRequest, JObject pobjAnswer)
        {
            if (pobjConversation.group)
            {
                KeepSettings(pobjConversation, pobjRequest);
                pobjConversation.image_url = (string)pobjRequest["conv_image_url"] ?? string.Empty;
                pobjConversation.admins.Add(pobjMe.id);
            }
            if ((string)pobjRequest["start_huddle"] == "Y")
            {
                pobjConversation.huddle = true;
                pobjAnswer["huddle_url"] = HuddleURL(pobjConversation);
            }
        }

        #region Groups
        private IEnumerable<Conversation> Groups(User pobjMe)
        {
            return mlstConversations.Where(c => c.group && c.members.Contains(pobjMe.id));
        }

        private JObject Team(Conversation pobjGroup, User pobjMe, string pstrFields)
        {
            return new JObject(pstrFields.Split(' ').Select(f => new JProperty(f, pobjGroup.settings.ContainsKey(f) ? pobjGroup.settings[f] : mdicTeamFields[f](pobjGroup, pobjMe))));
        }

        /// <summary>The settings a request carries (the others stay).</summary>
        private static void KeepSettings(Conversation pobjGroup, JToken pobjRequest)
        {
            foreach (string lstrSetting in pobjGroup.settings.Keys.Where(f => !string.IsNullOrEmpty((string)pobjRequest[f])).ToList())
                pobjGroup.settings[lstrSetting] = (string)pobjRequest[lstrSetting];
        }

        /// <summary>The group's new name; refused for an empty name, as the windows refuse it.</summary>
        private Reply Rename(Conversation pobjGroup, string pstrName)
        {
            if (pobjGroup == null)
                return Error(200, "NOT_FOUND", "No such conversation");
            if (pstrName == string.Empty)
                return Error(200, "INVALID_NAME", "Please enter group name.");
            pobjGroup.name = pstrName;
            return Success("Group renamed.");
        }

        /// <summary>Members added (refused unless the group lets members invite or the caller is its admin) and removed, and an admin made or unmade.</summary>
        private Reply Manage(User pobjMe, Conversation pobjGroup, JToken pobjRequest)
        {
            List<string> llstAdd = MemberIDs(pobjRequest).Where(id => !pobjGroup.members.Contains(id)).ToList();
            if (llstAdd.Count > 0 && pobjGroup.settings["other_member_invite"] != "Y" && !pobjGroup.admins.Contains(pobjMe.id))
                return Error(200, "NOT_ALLOWED", "Only group admins can add members to this group.");
            pobjGroup.members.AddRange(llstAdd);
            JToken lobjAdmin = pobjRequest["team_admin_action"];
            if (lobjAdmin != null && pobjGroup.members.Contains((string)lobjAdmin["user_id"]))
            {
                pobjGroup.admins.Remove((string)lobjAdmin["user_id"]);
                if ((string)lobjAdmin["user_type"] == "G")
                    pobjGroup.admins.Add((string)lobjAdmin["user_id"]);
            }
            Drop(pobjGroup, (pobjRequest["remove_member_ids"] ?? new JArray()).Select(t => (string)t).ToList());
            return Json(new JObject { ["conversation"] = new JObject { ["id"] = pobjGroup.id } });
        }

        /// <summary>The known users a request names by id (add_member_ids) or e-mail (member_email_ids).</summary>
        private IEnumerable<string> MemberIDs(JToken pobjRequest)
        {
            return (pobjRequest["add_member_ids"] ?? new JArray()).Select(t => (string)t)
                .Concat((pobjRequest["member_email_ids"] ?? new JArray()).Select(e => UserByEmail((string)e)?.id))
                .Where(id => mlstUsers.Any(u => u.id == id)).Distinct();
        }

        /// <summary>Takes members out of a group; a group left with nobody is gone.</summary>
        private void Drop(Conversation pobjGroup, ICollection<string> pcolIDs)
        {
            pobjGroup.members.RemoveAll(pcolIDs.Contains);
            pobjGroup.admins.RemoveAll(pcolIDs.Contains);
            if (pobjGroup.members.Count == 0)
                mlstConversations.Remove(pobjGroup);
        }

        private string HuddleURL(Conversation pobjConversation)
        {
            return URL + "/huddles/" + pobjConversation.id;
        }
        #endregion

        #region Notifications
        /// <summary>Marks the notifications read and answers with the unread counts that remain.</summary>
        private Reply MarkRead(User pobjMe, IEnumerable<Notification> pcolRead, JObject pobjAnswer)
        {
            pcolRead.ToList().ForEach(n => n.read = true);
            pobjAnswer["unread_counts"] = UnreadCounts(pobjMe);
            return Json(pobjAnswer);
        }

        /// <summary>The unread counts as the notification list reads them.</summary>
        private JObject UnreadCounts(User pobjMe)
        {
            string lstrUnread = mlstNotifications.Count(n => n.user_id == pobjMe.id && !n.read).ToString();
            return new JObject { ["notifications_count"] = lstrUnread, ["all_count"] = lstrUnread, ["direct_messages_count"] = lstrUnread };
        }
        #endregion
    }
}
