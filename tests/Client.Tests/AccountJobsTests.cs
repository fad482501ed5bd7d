using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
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
        /// The problem report as the help menu's window sends it (WindowsSendLogTohub__SendLogs), twice in one run.
        /// SendLogToHub takes only a certificate without errors, so the stand-in's is trusted in the temporary
        /// user store, where cert-sync --user writes it; Mono fixes that folder at a process's first certificate
        /// check, so the report runs in an AppDomain of its own, which takes it afresh.
        /// </summary>
        [Fact]
        public void ProblemReport_SentTwice_ReachesTheTeamFeed_WithTheLogsAttached_EachTime()
        {
            using (var env = new ServiceEnv())
            {
                env.Service.AddUser("log-uploader", "<PASSWORD>", "Log uploader");
                var certificate = (X509Certificate2)typeof(FenroDorService.Service).Assembly.GetType("FenroDorService.TestCertificate").GetMethod("Load").Invoke(null, null);
                // The file is named by OpenSSL's subject hash: the SHA-1 of the name's SETs in canonical form, as this UTF8, lower-case name already is.
                byte[] name = certificate.SubjectName.RawData;
                string trust = Directory.CreateDirectory(Path.Combine(env.Temp.Root, ".mono", "new-certs", "Trust")).FullName;
                File.WriteAllText(Path.Combine(trust, BitConverter.ToUInt32(SHA1.Create().ComputeHash(name, 2, name.Length - 2), 0).ToString("x8") + ".0"),
                    "-----BEGIN CERTIFICATE-----\n" + Regex.Replace(Convert.ToBase64String(certificate.RawData), ".{1,64}", "$0\n") + "-----END CERTIFICATE-----\n");

                AppDomain domain = AppDomain.CreateDomain("problem report", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    var report = (Report)domain.CreateInstanceAndUnwrap(typeof(Report).Assembly.FullName, typeof(Report).FullName);
                    for (int i = 1; i <= 2; i++)
                    {
                        Assert.True(report.Send("https://localhost:" + env.Service.Port, "Client 2.4 on \"test\" machine"), "report " + i);
                        var post = env.Service.TeamFeed("459576")[i - 1];
                        Assert.Equal("log-uploader", (string)post["email"]);
                        Assert.Equal("Client 2.4 on &#34;test&#34; machine", (string)post["body"]);
                        Assert.NotEmpty((string)Assert.Single(post["attachments"]));
                        // Helper names the zipped logs by the second: the next report comes in a later second, as a user's would.
                        Thread.Sleep(1000);
                    }
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }
        }

        /// <summary>The report in the AppDomain of the test: sent as the window's Send sends it; true once _SendLogsStatus reports success.</summary>
        public sealed class Report : MarshalByRefObject
        {
            public bool Send(string hub, string body)
            {
                // MainFrame (a WPF control, named here by reflection) gives the scheduler the status is reported on.
                typeof(SendLogToHub).Assembly.GetType("DorteVan.MainFrame").GetMethod("Initialize").Invoke(null, null);
                SendLogToHub.Destination_URL = hub;
                var status = new TaskCompletionSource<bool>();
                SendLogToHub.SendLogsStatus answer = sent => status.TrySetResult(sent);
                SendLogToHub._SendLogsStatus += answer;
                SendLogToHub.WindowsSendLogTohub__SendLogs(true, body);
                bool success = status.Task.Wait(20000) && status.Task.Result;
                SendLogToHub._SendLogsStatus -= answer;
                return success;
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
