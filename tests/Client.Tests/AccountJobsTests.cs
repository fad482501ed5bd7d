using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorteVan;
using FenroDorCommons.Interfaces;
using SeldaTra;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Resolution;
using Xunit;

namespace Client.Tests
{
    /// <summary>The account jobs of the desktop program and the sign-up wizard against the service stand-in.</summary>
    public class AccountJobsTests
    {
        /// <summary>The message of the "success" or "error" table, as MainFrame_ChangePswd and the invite window read them.</summary>
        private static string Message(FenroDorJsonConnector connector, string response, string table)
        {
            DataSet reply = connector.GetDataSetFromJSON(response);
            return reply.Tables.Contains(table) ? reply.Tables[table].Rows[0]["message"].ToString() : null;
        }

        private static bool LoggedIn(ServiceEnv env, string email, string password)
        {
            env.LogIn(email, password);
            return Constants.COOKIE != string.Empty;
        }

        [Fact]
        public void ChangePassword_NewPasswordLogsIn_OldNoMore()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                FenroDorJsonConnector connector = env.Connector();
                string response = connector.changePassword("pw-ann", "pw-new");
                Assert.Null(Message(connector, response, "error"));
                Assert.NotEmpty(Message(connector, response, "success"));

                Assert.False(LoggedIn(env, "ann@corp.example", "pw-ann"));
                Assert.True(LoggedIn(env, "ann@corp.example", "pw-new"));
            }
        }

        /// <summary>What OC_Sub_SignUp_StartSignUp calls and reads: the check, the account created on the free domain, then the login at its address with the mailed password.</summary>
        [Fact]
        public void SignUp_OnAFreeDomain_CreatesAnAccountThatLogsIn()
        {
            using (var env = new ServiceEnv())
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(env.Url);
                DataRow check = connector.GetDataSetFromJSON(connector.CheckDomainAvailability("dan@newco.example", "false")).Tables["ms_response"].Rows[0];
                Assert.True(Convert.ToBoolean(check["available"].ToString()));
                Assert.False(Convert.ToBoolean(check["public_domain"].ToString()));
                Assert.Equal("newco", check["domain_name"].ToString());

                DataRow created = connector.GetDataSetFromJSON(connector.CreateDomain("dan@newco.example", "newco")).Tables["ms_response"].Rows[0];
                Assert.Equal("DOMAIN_CREATED", created["success_type"].ToString());
                Assert.Equal(env.Url, created["domain_url"].ToString());
                SoldaFen login = env.LogIn("dan@newco.example", env.Service.LastMail("dan@newco.example").Split(' ').Last());
                Assert.Equal("dan@newco.example", login.mobjConnector.GetLoginDetails(login.requestData.strResponse).Rows[0]["email"].ToString());

                Assert.False(Convert.ToBoolean(connector.GetDataSetFromJSON(connector.CheckDomainAvailability("eve@newco.example", "false")).Tables["ms_response"].Rows[0]["available"].ToString()));
            }
        }

        private static string Invite(ServiceEnv env, string emailIDs)
        {
            FenroDorJsonConnector connector = env.Connector();
            var answer = new TaskCompletionSource<object>();
            connector.SendFenroDorInvitationResponseEvent += s => answer.TrySetResult(s);
            connector.sendFenroDorInvitation(env.Url + "/api/users.json", emailIDs, string.Empty, false);
            return ServiceEnv.Answer(answer).requestData.strResponse;
        }

        /// <summary>As InviteColleagues_Email sends the rows ("email | name") and reads the answer.</summary>
        [Fact]
        public void Invite_KeepsNewColleagues_AndNamesAnExistingMember()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                FenroDorJsonConnector connector = env.Connector();
                string response = Invite(env, "\"dan@corp.example | Dan Fox\",\"eve@corp.example | Eve Kim\"");
                Assert.Null(Message(connector, response, "error"));
                Assert.Contains("dan@corp.example", Message(connector, response, "success"));
                DataTable colleagues = connector.GetDataSetFromJSON(env.Connector().getSearchColleaguesList("corp")).Tables["users"];
                Assert.Equal("Dan Fox", Uri.UnescapeDataString(colleagues.Select("email='dan@corp.example'")[0]["name"].ToString()));
                Assert.Single(colleagues.Select("email='eve@corp.example'"));

                Assert.Contains("bob@corp.example", Message(connector, Invite(env, "\"bob@corp.example | Bob Roe\""), "error"));
            }
        }

        /// <summary>
        /// What SendLogToHub sends, through the connector's calls of the same shape (SendLogToHub holds
        /// a MainFrame and does not load under Mono): the hub account's login and its session_id as
        /// the cookie, post_login, the zipped logs uploaded on their own, the report posted to the team.
        /// </summary>
        [Fact]
        public void ProblemReport_ReachesTheTeamFeed_WithTheLogsAttached()
        {
            using (var env = new ServiceEnv())
            {
                env.Service.AddUser("log-uploader", "<PASSWORD>", "Log uploader");
                SoldaFen login = env.LogIn("log-uploader", "<PASSWORD>");
                DataTable user = FenroDorJsonConnector.GetDataSetFromJSON(login.requestData.strResponse, string.Empty).Tables["user"];
                Constants.COOKIE = "_felix_session_id=" + user.Rows[0]["session_id"];
                FenroDorJsonConnector connector = env.Connector();
                connector.GetServerResponseForAuthenticate(env.Url);
                Assert.Equal(string.Empty, connector.serverError);

                string zip = Helper.createLogFolderAsZIP("Client 2.4 on test machine");
                BackgroundWorker worker = new BackgroundWorker();
                string fileID = FenroDorJsonConnector.GetDataSetFromJSON(connector.UploadcomposeFile(zip, "899126", ref worker), "info").Tables["info"].Rows[1]["id"].ToString();
                connector.postNewFeed_grouporProj(fileID, "Client 2.4 on \"test\" machine", "team", "459576", "DEFAULT", "false");

                for (int i = 0; i < 200 && env.Service.TeamFeed("459576").Count == 0; i++)
                    Thread.Sleep(100);
                var post = Assert.Single(env.Service.TeamFeed("459576"));
                Assert.Equal("log-uploader", (string)post["email"]);
                Assert.Equal("Client 2.4 on &#34;test&#34; machine", (string)post["body"]);
                Assert.Equal(fileID, (string)post["attachments"][0]);
            }
        }

        [Fact]
        public void Refused_WrongCurrentPassword_MalformedOrEmptyEmail()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                FenroDorJsonConnector connector = env.Connector();
                Assert.NotEmpty(Message(connector, connector.changePassword("not-mine", "pw-new"), "error"));
                Assert.True(LoggedIn(env, "ann@corp.example", "pw-ann"));

                // The wizard's service as SignupController resolves it from the login screen's container
                // (its steps open windows through Application.Current, which Mono lacks).
                UnityContainer container = new UnityContainer();
                container.RegisterType<IMangoDataService, FenroDorJsonConnector>(new ContainerControlledLifetimeManager(), new InjectionConstructor("https://ms.teamtalk.example"));
                IMangoDataService wizard = container.Resolve<IMangoDataService>(new ParameterOverride("pstrServerURL", env.Url));
                var check = wizard.CheckDomainAvailability("dan.newco.example").ms_response;
                Assert.False(check.valid || check.available || check.public_domain);
                Assert.Equal("Please enter a valid e-mail address.", Assert.Throws<Exception>(() => wizard.SignUpWithEmailId(string.Empty, string.Empty)).Message);
            }
        }
    }
}
