using System;
using System.Data;
using System.Threading.Tasks;
using DorteVan;
using SeldaTra;
using Xunit;

namespace Client.Tests
{
    /// <summary>The desktop program's connector against the service stand-in: a fresh service, users and profile per test.</summary>
    public sealed class ServiceEnv : IDisposable
    {
        public readonly TempAppData Temp = new TempAppData();
        public readonly FenroDorService.Service Service = new FenroDorService.Service();
        /// <summary>
        /// These are the ids AddUser returns, compared against the id, user_id and sender_id
        /// columns. Cy's id is not kept; tests find Cy by email.
        /// </summary>
        public readonly string Ann, Bob;

        public ServiceEnv()
        {
            // This runs before any user is added or any connector is built by a test.
            new DocUserConfig().InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            Ann = Service.AddUser("ann@corp.example", "pw-ann", "Ann Lee");
            Bob = Service.AddUser("bob@corp.example", "pw-bob", "Bob Roe");
            Service.AddUser("cy@corp.example", "pw-cy", "Cy Poe");
        }

        public string Url { get { return Service.URL; } }
        public FenroDorJsonConnector Connector() { return new FenroDorJsonConnector(Url); }

        /// <summary>What the login screen's StartLogin does: a queued login answered through LoginResponseEvent.</summary>
        public SoldaFen LogIn(string email, string password)
        {
            FenroDorJsonConnector connector = Connector();
            var answer = new TaskCompletionSource<object>();
            connector.FormName = "AddAccount";
            // TrySetResult keeps only the first answer, so a later event does not throw.
            connector.LoginResponseEvent += s => answer.TrySetResult(s);
            FenroDorJsonConnector.loginRequestRetryCounter = 1;
            connector.Authenticate(Url + "/api/login.json", email, password, "NormalLogin", false, null, true);
            return Answer(answer);
        }

        public static SoldaFen Answer(TaskCompletionSource<object> answer)
        {
            // If no answer event arrives within 20 s, the test fails with this message instead of
            // hanging.
            Assert.True(answer.Task.Wait(20000), "no answer event");
            // The handlers pass the event's argument as object. The cast fails if an event hands
            // over anything but a SoldaFen.
            return (SoldaFen)answer.Task.Result;
        }

        public void Dispose()
        {
            // Both values are static and LogIn fills COOKIE, so they are reset here; otherwise the
            // next test would start with this test's session.
            Constants.COOKIE = Constants.SESSION_ID = string.Empty;
            // The service is disposed before the temporary folder is removed.
            Service.Dispose();
            Temp.Dispose();
        }
    }

    public class ConnectorJobsTests
    {
        [Fact]
        public void LogIn_KeepsSessionCookie_LogOut_EndsTheSession()
        {
            using (var env = new ServiceEnv())
            {
                SoldaFen login = env.LogIn("bob@corp.example", "pw-bob");
                // A successful login stores the cookie as "_felix_session_id=<id>". SESSION_ID
                // holds the part after '=', so "_felix_session_id=abc" gives "abc".
                Assert.StartsWith("_felix_session_id=", Constants.COOKIE);
                Assert.Equal(Constants.COOKIE.Split('=')[1], Constants.SESSION_ID);
                DataTable user = login.mobjConnector.GetLoginDetails(login.requestData.strResponse);
                Assert.Equal(env.Bob, user.Rows[0]["id"].ToString());
                Assert.Equal("bob@corp.example", user.Rows[0]["email"].ToString());

                FenroDorJsonConnector connector = env.Connector();
                var answer = new TaskCompletionSource<object>();
                connector.LogoutResponseEvent += s => answer.TrySetResult(s);
                connector.LogoutSession(env.Url + "/api/logout.json", false);
                SoldaFen logout = ServiceEnv.Answer(answer);
                Assert.Equal(string.Empty, logout.requestData.strServerError);
                // The reply carries no "error" table when the logout is accepted.
                Assert.False(connector.GetDataSetFromJSON(logout.requestData.strResponse).Tables.Contains("error"));

                // A different user logs in and looks Bob up. Offline shows the logout ended Bob's
                // session, where the colleagues test sees a logged-in Bob as Online.
                env.LogIn("ann@corp.example", "pw-ann");
                DataTable users = ColleagueSearch(env, "bob");
                Assert.Equal("Offline", users.Rows[0]["presence_string"].ToString());
            }
        }

        private static DataTable ColleagueSearch(ServiceEnv env, string query)
        {
            FenroDorJsonConnector connector = env.Connector();
            string response = connector.getSearchColleaguesList(query);
            // An empty serverError means the call itself failed neither in transport nor with an
            // HTTP error.
            Assert.Equal(string.Empty, connector.serverError);
            return connector.GetDataSetFromJSON(response).Tables["users"];
        }

        [Fact]
        public void Colleagues_AreTheOtherUsers_WithNameAndPresence()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("bob@corp.example", "pw-bob");
                env.LogIn("ann@corp.example", "pw-ann");
                // The empty query lists every colleague: two rows, because the caller (Ann) is
                // left out of her own search.
                DataTable users = ColleagueSearch(env, string.Empty);
                Assert.Equal(2, users.Rows.Count);
                DataRow bob = users.Select("id='" + env.Bob + "'")[0];
                // The name is compared after Uri.UnescapeDataString, so a percent-encoded
                // "Bob%20Roe" reads as "Bob Roe".
                Assert.Equal("Bob Roe", Uri.UnescapeDataString(bob["name"].ToString()));
                Assert.Equal("bob@corp.example", bob["email"].ToString());
                Assert.Equal("Online", bob["presence_string"].ToString());
                // Cy never logged in, so Cy's presence stays Offline.
                Assert.Equal("Offline", users.Select("email='cy@corp.example'")[0]["presence_string"].ToString());
            }
        }

        [Fact]
        public void Message_SentInNewConversation_IsFetchedBackByTheOtherUser()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                FenroDorJsonConnector connector = env.Connector();
                // Recipients go as a list of quoted ids. The quotes inside the message check that
                // it survives the JSON round trip unchanged.
                DataSet started = connector.GetDataSetFromJSON(connector.StartNewConversation("\"" + env.Bob + "\"", string.Empty, "Lunch at \"noon\"?", string.Empty));
                string conversation = started.Tables["conversation"].Rows[0]["id"].ToString();

                env.LogIn("bob@corp.example", "pw-bob");
                connector = env.Connector();
                DataRow inbox = connector.GetDataSetFromJSON(connector.GetInboxData()).Tables["conversations"].Rows[0];
                Assert.Equal(conversation, inbox["id"].ToString());
                // The one message Ann sent is still unread for Bob.
                Assert.Equal("1", inbox["unread_count"].ToString());
                DataTable messages = connector.GetDataSetFromJSON(connector.GetConversationMessages(conversation, 10, string.Empty)).Tables["messages"];
                Assert.Equal(1, messages.Rows.Count);
                Assert.Equal("Lunch at \"noon\"?", messages.Rows[0]["message"].ToString());
                Assert.Equal(env.Ann, messages.Rows[0]["user_id"].ToString());
            }
        }

        [Fact]
        public void NotificationsFeed_HoldsThePrivateMessageSent()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                FenroDorJsonConnector connector = env.Connector();
                var posted = new TaskCompletionSource<object>();
                connector.PostPrivateMessageResponseEvent += s => posted.TrySetResult(s);
                connector.postPrivateMessage(string.Empty, "See the report", string.Empty, "\"" + env.Bob + "\"", string.Empty, "False");
                // An empty strServerError is the only success check on the post; its body is not
                // read.
                Assert.Equal(string.Empty, ServiceEnv.Answer(posted).requestData.strServerError);

                env.LogIn("bob@corp.example", "pw-bob");
                connector = env.Connector();
                var feed = new TaskCompletionSource<object>();
                connector.NotificationFeedListResponseEvent += s => feed.TrySetResult(s);
                connector.getNotificationFeedList(string.Empty, 1, true);
                DataSet page = connector.GetDataSetFromJSON(ServiceEnv.Answer(feed).requestData.strResponse);
                Assert.NotNull(page.Tables["ms_response"]);
                DataRow notification = page.Tables["notifications"].Rows[0];
                Assert.Equal("See the report", notification["notification_str"].ToString());
                Assert.Equal(env.Ann, notification["sender_id"].ToString());
                // The private message shows up as the single unread notification.
                Assert.Equal("1", page.Tables["unread_counts"].Rows[0]["notifications_count"].ToString());
            }
        }

        /// <summary>The compose window's team update (postNewFeed_grouporProj); its post is queued with no answer event, so the team feed is read until it shows.</summary>
        [Fact]
        public void TeamUpdate_WithAWindowsPath_ReachesTheTeamFeedUnchanged()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                FenroDorJsonConnector connector = env.Connector();
                connector.postNewFeed_grouporProj(string.Empty, "Notes are in C:\\share\\plan.docx", "team", "459576", string.Empty, "False");
                // The test polls up to 100 times at 100 ms, about 10 s, and stops as soon as the
                // team feed holds a post. Assert.Single then fails if it is still empty or holds
                // more than one.
                for (int i = 0; i < 100 && env.Service.TeamFeed("459576").Count == 0; i++)
                    System.Threading.Thread.Sleep(100);
                // The backslashes of the path must arrive as sent, with no escaping added or lost.
                Assert.Equal("Notes are in C:\\share\\plan.docx", (string)Assert.Single(env.Service.TeamFeed("459576"))["body"]);
            }
        }

        /// <summary>checkForClientUpdates stops at its WMI read of the MAC address under Mono, so its request is sent here as it sends it.</summary>
        private static RequestData CheckForUpgrade(ServiceEnv env, string version)
        {
            FenroDorJsonConnector connector = env.Connector();
            var answer = new TaskCompletionSource<object>();
            connector.ClientUpgradeResponseEvent += s => answer.TrySetResult(s);
            // The XML sends the version under test as app_version. The answer comes through
            // ClientUpgradeResponseEvent, whose requestData carries the parsed offer.
            DorteVan.SoldaFenWrapper.GetInstance(connector, false, env.Url, env.Url + "/api/version/check_silent_upgrade.xml").GetResponseUsingQueue("POST",
                "<ms_request><check_for_upgrade><app_type>OfficeChat</app_type><app_version>" + version + "</app_version><email_id>ann@corp.example</email_id></check_for_upgrade></ms_request>", string.Empty, TransactionType.ETransClientUpgrade);
            return ServiceEnv.Answer(answer).requestData;
        }

        [Fact]
        public void UpgradeCheck_ReadsTheOfferedVersion_OnlyWhenNewer()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                // The service's offer is set before the check, so its answer carries these values.
                env.Service.UpgradeVersion = "2.5.0.0";
                env.Service.UpgradeURL = "https://127.0.0.1/setup/OfficeChatSetup.exe";
                env.Service.UpgradeCRC = "1234abcd";
                env.Service.UpgradeSilent = true;
                RequestData offer = CheckForUpgrade(env, "2.4.9.0");
                Assert.True(offer.versionFound);
                Assert.Equal("2.5.0.0", offer.strVersionNumber);
                Assert.Equal(env.Service.UpgradeURL, offer.strVersionURL);
                Assert.Equal("1234abcd", offer.crc);
                Assert.True(offer.silentUpdate);
                Assert.False(offer.forceUpdate);

                // An equal version is not newer, so no offer is found.
                Assert.False(CheckForUpgrade(env, "2.5.0.0").versionFound);
            }
        }

        [Fact]
        public void WrongPassword_IsRefused_ByTheLoginReader_AndTheReLoginHandler()
        {
            using (var env = new ServiceEnv())
            {
                SoldaFen login = env.LogIn("ann@corp.example", "wrong");
                // A refused login leaves the cookie empty.
                Assert.Equal(string.Empty, Constants.COOKIE);
                // The login reader returns "Login Failed" in the first cell of the first row
                // instead of user details.
                Assert.Equal("Login Failed", login.mobjConnector.GetLoginDetails(login.requestData.strResponse).Rows[0][0].ToString());

                FenroDorJsonConnector connector = env.Connector();
                var refused = new TaskCompletionSource<object>();
                InvalidSessionHandler.NotifyInvalidUsernamePasswordEvent handler = s => refused.TrySetResult(true);
                // The event is static and outlives the test, so the handler is removed in finally
                // even when an assert fails.
                InvalidSessionHandler.invalidUsernamePasswordEvent += handler;
                try
                {
                    // With the connector's own handler attached, the refused "ReLogin" answer goes
                    // through the re-login path. The test expects that path to raise
                    // invalidUsernamePasswordEvent.
                    connector.ReLoginResponseEvent += connector.OnReLoggedIn;
                    connector.Authenticate(env.Url + "/api/login.json", "ann@corp.example", "wrong", "ReLogin", false, null);
                    Assert.True(refused.Task.Wait(20000));
                    // The refusal leaves no session id set.
                    Assert.Equal(string.Empty, Constants.SESSION_ID);
                }
                finally
                {
                    InvalidSessionHandler.invalidUsernamePasswordEvent -= handler;
                }
            }
        }

        [Fact]
        public void ExpiredSession_LogsInAgain_WithTheStoredAccount()
        {
            using (var env = new ServiceEnv())
            {
                // The account, with Ann's password, is stored before the session expires. At the
                // end, the session id read back from this configuration must match the renewed
                // one.
                new AccountConfiguration(false).Add("Ann Lee", env.Url, "ann@corp.example", "pw-ann", "", "", 1, true, false, false, false, false, "", true, "", "Ann Lee", env.Ann, "", "", "ann@corp.example", "U", "", "basic_free", "", "", "", "", 0, false, "", "", "", false, false, false, false, "", "", false, false, "", "", "", "", "", "");
                env.LogIn("ann@corp.example", "pw-ann");
                // An unknown session id in the cookie makes the next request come back
                // unauthorized.
                Constants.COOKIE = "_felix_session_id=expired";
                // The push handler only sets a flag. The flag is read after the inbox event has
                // been awaited.
                bool pushRestarted = false;
                var inboxRefresh = new TaskCompletionSource<object>();
                InvalidSessionHandler.NotifyInvalidSessionEvent push = s => pushRestarted = true;
                InvalidSessionHandler.NotifyInvalidSessionEventInboxTab inbox = s => inboxRefresh.TrySetResult(true);
                InvalidSessionHandler.restartPushEngine += push;
                InvalidSessionHandler.invalidSessionEventInboxTab += inbox;
                try
                {
                    FenroDorJsonConnector connector = env.Connector();
                    // The failing call itself returns an empty string and records 401UNAUTHORIZED.
                    // The new login runs afterwards and signals through the inbox event.
                    Assert.Equal(string.Empty, connector.GetInboxData());
                    Assert.Equal("401UNAUTHORIZED", connector.serverError);
                    Assert.True(inboxRefresh.Task.Wait(20000));
                    Assert.True(pushRestarted);
                    Assert.NotEqual("expired", Constants.SESSION_ID);
                    Assert.Equal(Constants.SESSION_ID, new AccountConfiguration(false).GetDocumentDetails().pSessionID);
                    // A fresh connector's inbox call now succeeds with the renewed session.
                    Assert.NotNull(connector.GetDataSetFromJSON(env.Connector().GetInboxData()).Tables["ms_response"]);
                }
                finally
                {
                    InvalidSessionHandler.restartPushEngine -= push;
                    InvalidSessionHandler.invalidSessionEventInboxTab -= inbox;
                }
            }
        }

        [Fact]
        public void EmptyFields_AreRefused_BeforeTheServiceIsCalled()
        {
            using (var env = new ServiceEnv())
            {
                FenroDorJsonConnector connector = env.Connector();
                Assert.Equal(string.Empty, connector.ForgotPassword(string.Empty, string.Empty));
                // serverError stays empty, because no request reaches the service.
                Assert.Equal(string.Empty, connector.serverError);
            }
        }
    }
}
