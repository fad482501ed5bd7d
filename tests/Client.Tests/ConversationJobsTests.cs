/*
 * Drives the chat tab's group, team and notification calls through FenroDorJsonConnector against a
 * ServiceEnv. Users are switched with LogIn, and the tests take a new connector after a switch.
 * Each test builds its own ServiceEnv in a using block, so no group or message carries over to the
 * next test. Calls that return their answer give JSON that GetDataSetFromJSON turns into named
 * tables. Calls that answer through an event are awaited with a TaskCompletionSource handed to
 * ServiceEnv.Answer, whose requestData.strResponse holds the JSON. The two helpers create a group
 * the way the create-group window does and read a group's member table.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DorteVan;
using SeldaTra;
using Xunit;

namespace Client.Tests
{
    /// <summary>The chat tab's groups and teams and the notification marks, as their windows call the connector, against the service stand-in.</summary>
    public class ConversationJobsTests
    {
        /// <summary>What the create-group window sends (StartCreateGroup): the chosen ids, the name, the image and the three settings.</summary>
        private static string CreateGroup(ServiceEnv env, string ids, string emails, string name, string imPermission = "G", string addMember = "N", string viewMember = "G")
        {
            FenroDorJsonConnector connector = env.Connector();
            // The name is encoded with Helper.SetSpecialCharactersFromString before it is sent;
            // readers undo it with Uri.UnescapeDataString and then
            // Helper.GetSpecialCharactersFromString, and the first test checks that round trip
            // with quotes and an ampersand.
            DataSet created = connector.GetDataSetFromJSON(connector.StartNewConversation(ids, emails, "https://127.0.0.1/team.png", Helper.SetSpecialCharactersFromString(name), imPermission, addMember, viewMember));
            // The new group's id is read from the first row of the conversation table, so this
            // helper is only used where creation is expected to succeed; a refused create has no
            // conversation table at all.
            return created.Tables["conversation"].Rows[0]["id"].ToString();
        }

        /// <summary>
        /// Reads a group's members with GetMembersData, passing the fixed strings groupchat and
        /// ADHOC as they stand; the rows come back in the members table.
        /// </summary>
        private static DataTable Members(ServiceEnv env, string group)
        {
            FenroDorJsonConnector connector = env.Connector();
            return connector.GetDataSetFromJSON(connector.GetMembersData(group, "groupchat", "ADHOC")).Tables["members"];
        }

        [Fact]
        public void Group_Created_IsListedInTheChatTab_WithTheSettingsSentKept()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                // Members are given two ways: env.Bob by id in the ids argument and a third user
                // by quoted email in the emails argument; the group is created by env.Ann.
                string group = CreateGroup(env, env.Bob, "\"cy@corp.example\"", "Q3 \"Plan\" & Co");

                // The chat tab is then read from the side of a member who did not create the
                // group.
                env.LogIn("bob@corp.example", "pw-bob");
                FenroDorJsonConnector connector = env.Connector();
                var fetched = new TaskCompletionSource<object>();
                connector.AdhocListResponseEvent += s => fetched.TrySetResult(s);
                // The office chat list answers through AdhocListResponseEvent, and its response
                // text is URL-escaped, hence the UnescapeDataString before parsing.
                connector.getOnlineColleaguesListForOfficeChat();
                DataSet tab = connector.GetDataSetFromJSON(Uri.UnescapeDataString(ServiceEnv.Answer(fetched).requestData.strResponse));
                // The users are compared after sorting, so the check holds in whatever order the
                // rows arrive; the logged-in member is not among them.
                Assert.Equal(new[] { "ann@corp.example", "cy@corp.example" }, tab.Tables["users"].Rows.Cast<DataRow>().Select(r => r["email"].ToString()).OrderBy(e => e));
                DataRow row = tab.Tables["conversations"].Rows[0];
                Assert.Equal("Q3 \"Plan\" & Co", Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(row["name"].ToString())));
                // coworkers_count 3 is the creator plus env.Bob plus the user added by email; G,
                // N, G are the CreateGroup defaults kept as sent; is_team_admin is "false" for
                // this viewer, who did not create the group.
                Assert.Equal(new[] { group, env.Ann, "3", "https://127.0.0.1/team.png", "G", "N", "G", "false" },
                    new[] { "id", "creator_id", "coworkers_count", "photo", "im_permission", "other_member_invite", "can_view_member", "is_team_admin" }.Select(c => row[c].ToString()));

                // The new group also shows up as a team, with conv_sub_type A.
                DataRow team = connector.GetDataSetFromJSON(connector.getTeamGroupinfoList(group)).Tables["team"].Rows[0];
                Assert.Equal("A", team["conv_sub_type"].ToString());
                var teams = new TaskCompletionSource<object>();
                connector.TeamGroupListResponseEvent += s => teams.TrySetResult(s);
                connector.getTeamGroupList();
                Assert.Equal(group, connector.GetDataSetFromJSON(ServiceEnv.Answer(teams).requestData.strResponse).Tables["teams"].Rows[0]["id"].ToString());
                // getTeamALL searches by text: "plan" finds the group named with "Plan", so the
                // match ignores case, and the group is among those with can_post Y for this
                // member.
                Assert.Equal(group, connector.GetDataSetFromJSON(connector.getTeamALL("plan")).Tables["teams"].Select("can_post = 'Y'")[0]["id"].ToString());
                // A search that matches nothing leaves no teams table in the answer, rather than
                // an empty one.
                Assert.Null(connector.GetDataSetFromJSON(connector.getTeamALL("lunch")).Tables["teams"]);
            }
        }

        [Fact]
        public void Group_Renamed_TheInboxShowsTheNewName()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                string group = CreateGroup(env, env.Bob, string.Empty, "Launch");
                FenroDorJsonConnector connector = env.Connector();
                // The new name is encoded the same way as at creation; a successful rename answers
                // with a non-empty message in the success table.
                DataSet renamed = connector.GetDataSetFromJSON(connector.renameConversation(group, Helper.SetSpecialCharactersFromString("Launch <v2>")));
                Assert.NotEqual(string.Empty, renamed.Tables["success"].Rows[0]["message"].ToString());

                // The inbox has a single conversation here, and its name needs the same two-step
                // decode to give back the angle brackets.
                DataRow inbox = connector.GetDataSetFromJSON(env.Connector().GetInboxData()).Tables["conversations"].Rows[0];
                Assert.Equal("Launch <v2>", Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(inbox["name"].ToString())));
            }
        }

        [Fact]
        public void Group_MembersAddedAndRemoved_AndTheSettingThatStopsMembersAdding()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                // The group is created with the add-member setting Y, and the test later switches
                // it to N.
                string group = CreateGroup(env, env.Bob, string.Empty, "Ops", addMember: "Y");
                FenroDorJsonConnector connector = env.Connector();
                // After the group, the arguments are ids to add, emails to add and ids to remove:
                // this call adds the emailed user and removes env.Bob, leaving the creator and the
                // emailed user in that order.
                Assert.NotNull(connector.GetDataSetFromJSON(connector.AddRemoveMembersToConversation(group, string.Empty, "\"cy@corp.example\"", "\"" + env.Bob + "\"")).Tables["conversation"]);
                Assert.Equal(new[] { "ann@corp.example", "cy@corp.example" }, Members(env, group).Rows.Cast<DataRow>().Select(r => r["email"].ToString()));

                // The creator turns member invites off; the answer carries an ms_response table.
                Assert.NotNull(connector.GetDataSetFromJSON(connector.PutIAddMemberSetting(group, "N")).Tables["ms_response"]);
                // The next checks run as the emailed member, who did not create the group.
                env.LogIn("cy@corp.example", "pw-cy");
                connector = env.Connector();
                // The member sees other_member_invite as N.
                Assert.Equal("N", connector.GetDataSetFromJSON(connector.GetMemberInviteSetting(group)).Tables["conversation"].Rows[0]["other_member_invite"].ToString());
                // Adding env.Bob by id as that member is refused: the answer has no conversation
                // table, only an error with a message, and the member count stays at 2.
                DataSet refused = connector.GetDataSetFromJSON(connector.AddRemoveMembersToConversation(group, "\"" + env.Bob + "\"", string.Empty, string.Empty));
                Assert.Null(refused.Tables["conversation"]);
                Assert.NotEqual(string.Empty, refused.Tables["error"].Rows[0]["message"].ToString());
                Assert.Equal(2, Members(env, group).Rows.Count);
            }
        }

        [Fact]
        public void GroupWithoutName_OrWithNobody_IsRefused_WithTheMessageTheWindowShows()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                string group = CreateGroup(env, env.Bob, string.Empty, "Ops");
                FenroDorJsonConnector connector = env.Connector();
                // A rename to an empty name is refused with the exact text the window shows.
                DataSet unnamed = connector.GetDataSetFromJSON(connector.renameConversation(group, string.Empty));
                Assert.Equal("Please enter group name.", unnamed.Tables["error"].Rows[0]["message"].ToString());
                // The inbox still shows the old name; no special characters are involved, so
                // unescaping alone is enough.
                Assert.Equal("Ops", Uri.UnescapeDataString(connector.GetDataSetFromJSON(connector.GetInboxData()).Tables["conversations"].Rows[0]["name"].ToString()));

                // With no ids and no emails, the create is refused even though a name and settings
                // are given: the answer has an error table and no conversation table.
                DataSet nobody = connector.GetDataSetFromJSON(connector.StartNewConversation(string.Empty, string.Empty, string.Empty, "Empty", "B", "Y", "B"));
                Assert.Null(nobody.Tables["conversation"]);
                Assert.NotEqual(string.Empty, nobody.Tables["error"].Rows[0]["message"].ToString());
            }
        }

        [Fact]
        public void MarkAsRead_OneThenSomeThenEverything_TheUnreadCountsFall()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                // Three direct messages from env.Ann give env.Bob three notifications to mark.
                foreach (string text in new[] { "One", "Two", "Three" })
                {
                    FenroDorJsonConnector sender = env.Connector();
                    var posted = new TaskCompletionSource<object>();
                    sender.PostPrivateMessageResponseEvent += s => posted.TrySetResult(s);
                    // Each message goes through its own connector and is awaited through
                    // PostPrivateMessageResponseEvent before the next one is sent.
                    sender.postPrivateMessage(string.Empty, text, string.Empty, "\"" + env.Bob + "\"", string.Empty, "False");
                    ServiceEnv.Answer(posted);
                }
                env.LogIn("bob@corp.example", "pw-bob");
                FenroDorJsonConnector connector = env.Connector();
                var feed = new TaskCompletionSource<object>();
                connector.NotificationFeedListResponseEvent += s => feed.TrySetResult(s);
                // The feed ids are read in the order the notifications table lists them.
                connector.getNotificationFeedList(string.Empty, 1, true);
                string[] ids = connector.GetDataSetFromJSON(ServiceEnv.Answer(feed).requestData.strResponse).Tables["notifications"].Rows.Cast<DataRow>().Select(r => r["feed_id"].ToString()).ToArray();

                var one = new TaskCompletionSource<object>();
                connector.markFeedAsReadResponseEvent += s => one.TrySetResult(s);
                // Marking one feed answers with that feed's table, and notifications_count falls
                // from 3 to 2.
                connector.markFeedAsRead(ids[0], string.Empty);
                DataSet first = connector.GetDataSetFromJSON(ServiceEnv.Answer(one).requestData.strResponse);
                Assert.NotNull(first.Tables["feed"]);
                Assert.Equal("2", first.Tables["unread_counts"].Rows[0]["notifications_count"].ToString());

                var some = new TaskCompletionSource<object>();
                connector.MarkAllFeedsAsReadResponseEvent += s => some.TrySetResult(s);
                // markAllFeedsAsRead is given the second feed id; afterwards all_count shows 1
                // left.
                connector.markAllFeedsAsRead(ids[1]);
                Assert.Equal("1", connector.GetDataSetFromJSON(ServiceEnv.Answer(some).requestData.strResponse).Tables["unread_counts"].Rows[0]["all_count"].ToString());

                var everything = new TaskCompletionSource<object>();
                connector.MarkEverythingAsReadResponseEvent += s => everything.TrySetResult(s);
                // markEverythingAsRead takes no id; its answer has an ms_response table and
                // notifications_count drops to 0.
                connector.markEverythingAsRead();
                DataSet all = connector.GetDataSetFromJSON(ServiceEnv.Answer(everything).requestData.strResponse);
                Assert.True(all.Tables.Contains("ms_response"));
                Assert.Equal("0", all.Tables["unread_counts"].Rows[0]["notifications_count"].ToString());
            }
        }
    }
}
