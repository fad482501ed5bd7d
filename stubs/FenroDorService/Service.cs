// Stands in for the chat service the desktop program (003) talks to: HTTPS on 127.0.0.1 with a test
// certificate, serving the calls of FenroDorJsonConnector with the fields its callers read, answered
// from what it was sent (kept in memory). The account is on the free plan unless the caller sets
// Plan/PremiumAccount; the upgrade check offers a version only when the caller sets UpgradeVersion.
// The login answer names the push listener of the same process (PushServer.cs, PushAddress).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace FenroDorService
{
    public partial class Service : IDisposable
    {
        public const string COOKIE_NAME = "_felix_session_id";

        public string Plan = "basic_free";
        public bool PremiumAccount;
        public string UpgradeVersion = string.Empty, UpgradeURL = string.Empty, UpgradeCRC = string.Empty;
        public bool UpgradeForce, UpgradeSilent;

        private partial class User { public string id, email, password, name; }
        private partial class Message { public string user_id, message, created_at; }
        private partial class Conversation { public string id, name; public bool group; public List<string> members = new List<string>(); public List<Message> messages = new List<Message>(); public Dictionary<string, int> unread = new Dictionary<string, int>(); public long updated_at; }
        private partial class Notification { public string id, user_id, sender_id, context, text; public bool read; public long updated_at; }
        private class Reply { public int status = 200; public string type = "application/json", body = string.Empty, cookie; public byte[] bytes; }

        private readonly TcpListener mobjListener;
        private readonly X509Certificate2 mobjCertificate = TestCertificate.Load();
        private readonly object mobjLock = new object();
        private readonly List<User> mlstUsers = new List<User>();
        private readonly Dictionary<string, string> mdicSessions = new Dictionary<string, string>();
        private readonly List<Conversation> mlstConversations = new List<Conversation>();
        private readonly List<Notification> mlstNotifications = new List<Notification>();
        private readonly JArray marrFolders = new JArray();
        private int mintNextID = 100;
        private long mlngLastTime;

        /// <summary>Listens on the port given, or on a free one (Port, URL).</summary>
        public Service(int pintPort = 0)
        {
            mobjListener = new TcpListener(IPAddress.Loopback, pintPort);
            mobjListener.Start();
            Port = ((IPEndPoint)mobjListener.LocalEndpoint).Port;
            new Thread(() => Accept(mobjListener, Serve)) { IsBackground = true }.Start();
            StartPush();
        }

        public int Port { get; private set; }
        public string URL { get { return "https://127.0.0.1:" + Port; } }

        /// <summary>An account that can log in; returns its user id.</summary>
        public string AddUser(string pstrEmail, string pstrPassword, string pstrName)
        {
            lock (mobjLock)
            {
                User lobjUser = new User { id = NextID(), email = pstrEmail, password = pstrPassword, name = pstrName };
                mlstUsers.Add(lobjUser);
                return lobjUser.id;
            }
        }

        public void Dispose()
        {
            mobjListener.Stop();
            StopPush();
        }

        #region HTTP
        /// <summary>Serves each connection of the listener on a thread of its own until the listener is stopped (HTTP and push).</summary>
        private static void Accept(TcpListener pobjListener, Action<TcpClient> pobjServe)
        {
            try
            {
                while (true)
                {
                    TcpClient lobjClient = pobjListener.AcceptTcpClient();
                    new Thread(() => pobjServe(lobjClient)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void Serve(TcpClient pobjClient)
        {
            try
            {
                using (pobjClient)
                using (SslStream lobjStream = new SslStream(pobjClient.GetStream()))
                {
                    lobjStream.AuthenticateAsServer(mobjCertificate, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                    string[] larrHead = ReadHead(lobjStream).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    Dictionary<string, string> ldicHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string lstrLine in larrHead.Skip(1).Where(l => l.Contains(':')))
                        ldicHeaders[lstrLine.Substring(0, lstrLine.IndexOf(':')).Trim()] = lstrLine.Substring(lstrLine.IndexOf(':') + 1).Trim();
                    if (Header(ldicHeaders, "Expect").ToLower() == "100-continue")
                        Write(lobjStream, "HTTP/1.1 100 Continue\r\n\r\n");
                    // Only a body sized by Content-Length is read here. A request sent with
                    // chunked transfer encoding, which HTTP/1.1 allows, gets an empty body in this
                    // stub.
                    byte[] lbytBody = new byte[int.Parse("0" + Header(ldicHeaders, "Content-Length"))];
                    for (int lintRead = 0, n; lintRead < lbytBody.Length && (n = lobjStream.Read(lbytBody, lintRead, lbytBody.Length - lintRead)) > 0; lintRead += n) { }
                    Match lobjCookie = Regex.Match(Header(ldicHeaders, "Cookie"), COOKIE_NAME + "=([^;\\s]+)");
                    string[] larrLine = larrHead[0].Split(' ');
                    Reply lobjReply;
                    try
                    {
                        lock (mobjLock)
                        {
                            int lintNotifications = mlstNotifications.Count;
                            lobjReply = Route(larrLine[0], larrLine[1], lobjCookie.Success ? lobjCookie.Groups[1].Value : null, Encoding.UTF8.GetString(lbytBody), Header(ldicHeaders, "Content-Type"), lbytBody);
                            PushNotifications(lintNotifications);
                        }
                    }
                    catch (Exception ex)
                    {
                        lobjReply = Error(400, "BAD_REQUEST", ex.Message);
                    }
                    byte[] lbytReply = lobjReply.bytes ?? Encoding.UTF8.GetBytes(lobjReply.body);
                    // The stub answers one request per connection and then closes it (Connection:
                    // close). HTTP/1.1 keeps connections open by default, so a client that reuses
                    // a connection must open a new one for each request here.
                    Write(lobjStream, "HTTP/1.1 " + lobjReply.status + " " + (lobjReply.status == 200 ? "OK" : ((HttpStatusCode)lobjReply.status).ToString()) +
                        "\r\nContent-Type: " + lobjReply.type + "; charset=utf-8\r\nContent-Length: " + lbytReply.Length + "\r\nConnection: close\r\n" +
                        (lobjReply.cookie == null ? string.Empty : "Set-Cookie: " + COOKIE_NAME + "=" + lobjReply.cookie + "; path=/\r\n") + "\r\n");
                    lobjStream.Write(lbytReply, 0, lbytReply.Length);
                    lobjStream.Flush();
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("FenroDorService: " + ex.Message);
            }
        }

        private static string ReadHead(Stream pobjStream)
        {
            StringBuilder lobjHead = new StringBuilder();
            int lintByte;
            while ((lintByte = pobjStream.ReadByte()) >= 0)
            {
                lobjHead.Append((char)lintByte);
                if (lobjHead.Length >= 4 && lobjHead.ToString(lobjHead.Length - 4, 4) == "\r\n\r\n")
                    break;
            }
            return lobjHead.ToString();
        }

        private static string Header(Dictionary<string, string> pdicHeaders, string pstrName)
        {
            string lstrValue;
            return pdicHeaders.TryGetValue(pstrName, out lstrValue) ? lstrValue : string.Empty;
        }

        private static void Write(Stream pobjStream, string pstrText)
        {
            byte[] lbytText = Encoding.ASCII.GetBytes(pstrText);
            pobjStream.Write(lbytText, 0, lbytText.Length);
        }
        #endregion

        #region Router
        private Reply Route(string pstrMethod, string pstrTarget, string pstrSession, string pstrBody, string pstrContentType, byte[] pbytBody)
        {
            int lintQuery = pstrTarget.IndexOf('?');
            string lstrPath = lintQuery < 0 ? pstrTarget : pstrTarget.Substring(0, lintQuery);
            Dictionary<string, string> ldicQuery = (lintQuery < 0 ? string.Empty : pstrTarget.Substring(lintQuery + 1)).Split('&').Where(p => p.Length > 0)
                .Select(p => p.Split(new[] { '=' }, 2)).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.First().Length > 1 ? Uri.UnescapeDataString(g.First()[1].Replace('+', ' ')) : string.Empty);
            string lstrUserID;
            if (lstrPath == "/api/login.json")
                return Login(JObject.Parse(pstrBody)["ms_request"]["user"]);
            Reply lobjOpen = OpenRoute(pstrMethod + " " + lstrPath, ldicQuery, pstrBody);
            if (lobjOpen != null)
                return lobjOpen;
            if (pstrSession == null || !mdicSessions.TryGetValue(pstrSession, out lstrUserID))
                return Error(401, "INVALID_SESSION", "Session expired");
            User lobjMe = mlstUsers.First(u => u.id == lstrUserID);
            string lstrRoute = pstrMethod + " " + lstrPath;
            switch (lstrRoute)
            {
                case "POST /api/logout.json":
                    mdicSessions.Remove(pstrSession);
                    SessionChanged(lobjMe, false);
                    return new Reply();
                case "GET /api/configuration.xml":
                    return new Reply { type = "application/xml", body = "<ms_response><domain><domain_id type=\"integer\">1</domain_id><is_synched_domain>N</is_synched_domain><invitation_privacy>A</invitation_privacy><can_invite_without_company_email>N</can_invite_without_company_email><domain_plan>" + SecurityElement.Escape(Plan) + "</domain_plan></domain></ms_response>" };
                case "GET /api/users/colleagues.json":
                    string lstrQuery = Query(ldicQuery, "query").ToLower();
                    return Json(new JObject { ["users"] = new JArray(mlstUsers.Where(u => u != lobjMe && (u.name + " " + u.email).ToLower().Contains(lstrQuery)).Select(u => Presence(u, new JObject {
                        ["id"] = u.id, ["name"] = Uri.EscapeDataString(u.name), ["email"] = u.email, ["user_type"] = "U", ["image_url"] = string.Empty }))) });
                case "GET /api/conversations.json":
                case "GET /api/conversations/unread.json":
                    return Inbox(lobjMe, ldicQuery, lstrPath.Contains("unread"));
                case "POST /api/conversations.json":
                    return StartConversation(lobjMe, JObject.Parse(pstrBody)["ms_request"]["conversation"]);
                case "POST /api/chats.json":
                    User lobjOther = mlstUsers.FirstOrDefault(u => u.id == (string)JObject.Parse(pstrBody)["ms_request"]["chat"]["user_id"]);
                    if (lobjOther == null)
                        return Error(404, "NOT_FOUND", "No such user");
                    Conversation lobjChat = Pair(lobjMe, lobjOther);
                    return Json(new JObject { ["group_id"] = lobjChat.id, ["group_state"] = "false", ["members"] = Members(lobjChat) });
                case "GET /api/chats/get_history.json":
                    return History(lobjMe, ldicQuery);
                case "POST /api/feeds/direct_messages.json":
                    JToken lobjFeed = JObject.Parse(pstrBody)["ms_request"]["feed"];
                    foreach (string lstrTo in lobjFeed["users"].Select(t => (string)t).Where(id => mlstUsers.Any(u => u.id == id)))
                        mlstNotifications.Add(new Notification { id = NextID(), user_id = lstrTo, sender_id = lobjMe.id, context = lobjMe.name + " sent you a private message", text = (string)lobjFeed["body"], updated_at = Now() / 1000, reminder_source = "MESSAGE" });
                    return new Reply();
                case "PUT /api/users/notifications/mark_as_read.json":
                    string[] larrIDs = Query(ldicQuery, "ids").Split(',');
                    return MarkRead(lobjMe, mlstNotifications.Where(n => n.user_id == lobjMe.id && larrIDs.Contains(n.id)), new JObject { ["feed"] = new JObject { ["id"] = Query(ldicQuery, "ids") } });
                case "GET /api/folders.json":
                    return Json(new JObject { ["transaction_id"] = null, ["folders"] = marrFolders });
                case "POST /api/folders.json":
                    JObject lobjFolder = new JObject { ["id"] = NextID(), ["name"] = JObject.Parse(pstrBody)["ms_request"]["folder"]["name"] };
                    marrFolders.Add(lobjFolder);
                    return Json(new JObject { ["folder"] = lobjFolder });
                case "POST /api/version/check_silent_upgrade.xml":
                    return Upgrade(pstrBody);
            }
            Reply lobjMore = AccountRoute(lobjMe, lstrRoute, ldicQuery, pstrBody) ?? ConversationRoute(lobjMe, lstrRoute, ldicQuery, pstrBody)
                ?? FileRoute(lobjMe, lstrRoute, ldicQuery, pstrContentType, pbytBody);
            if (lobjMore != null)
                return lobjMore;
            Match lobjMembers = Regex.Match(lstrRoute, @"^GET /api/conversations/(\d+)/members\.json$");
            if (lobjMembers.Success)
                return Json(new JObject { ["members"] = Members(mlstConversations.FirstOrDefault(c => c.id == lobjMembers.Groups[1].Value) ?? new Conversation()) });
            if (Regex.IsMatch(lstrRoute, @"^GET /api(/v2)?/users/notifications(/unread|/direct_messages)?\.json$"))
                return Notifications(lobjMe, ldicQuery, lstrPath.Contains("/unread") || Query(ldicQuery, "filter") == "U");
            return Error(404, "NOT_FOUND", "Not found");
        }
        #endregion

        #region Answers
        private Reply Login(JToken pobjUser)
        {
            User lobjUser = UserByEmail((string)pobjUser["username"]);
            if (lobjUser == null || lobjUser.password != Base64((string)pobjUser["password"]))
                return Error(401, "AUTHENTICATION_ERROR", "Login Failed");
            string lstrSession = Guid.NewGuid().ToString("N");
            Reply lobjReply = Json(new JObject { ["user"] = new JObject {
                ["id"] = lobjUser.id, ["name"] = lobjUser.name, ["email"] = lobjUser.email, ["user_type"] = "U", ["image_url"] = string.Empty,
                ["has_default_photo"] = "true", ["is_first_login"] = "false", ["has_premium_account"] = PremiumAccount ? "true" : "false",
                ["session_id"] = lstrSession, ["push_url"] = PushAddress, ["push_secondary_url"] = PushAddress } });
            lobjReply.cookie = lstrSession;
            mdicSessions[lstrSession] = lobjUser.id;
            SessionChanged(lobjUser, true);
            return lobjReply;
        }

        private Reply Inbox(User pobjMe, Dictionary<string, string> pdicQuery, bool pblnUnread)
        {
            long llngFrom;
            bool lblnOlder = long.TryParse(Query(pdicQuery, "updated_from"), out llngFrom);
            List<Conversation> llstMine = mlstConversations.Where(c => c.members.Contains(pobjMe.id)).ToList();
            IEnumerable<Conversation> llstPage = llstMine.Where(c => (!pblnUnread || Unread(c, pobjMe) > 0) && (!lblnOlder || c.updated_at < llngFrom))
                .OrderByDescending(c => c.updated_at).Take(lblnOlder ? int.MaxValue : 50);
            return Json(new JObject { ["unread_count"] = llstMine.Sum(c => Unread(c, pobjMe)).ToString(), ["show_upgrade"] = Plan.IndexOf("enterprise", StringComparison.OrdinalIgnoreCase) < 0 ? "true" : "false", ["domain_plan"] = Plan,
                ["conversations"] = new JArray(llstPage.Select(c => new JObject {
                ["id"] = c.id, ["name"] = Uri.EscapeDataString(Name(c, pobjMe)), ["is_group"] = c.group ? "true" : "false", ["other_user_id"] = c.group ? string.Empty : Other(c, pobjMe),
                ["creator_id"] = c.members[0], ["last_message"] = c.messages.Count > 0 ? c.messages.Last().message : string.Empty, ["last_message_id"] = c.messages.Count > 0 ? c.messages.Last().created_at : string.Empty,
                ["updated_at"] = c.updated_at.ToString(), ["unread_count"] = Unread(c, pobjMe).ToString() })) });
        }

        private Reply StartConversation(User pobjMe, JToken pobjConversation)
        {
            List<string> llstIDs = MemberIDs(pobjConversation).Where(id => id != pobjMe.id).ToList();
            if (llstIDs.Count == 0)
                return Error(200, "INVALID_MEMBERS", "Please add at least one member.");
            string lstrName = (string)pobjConversation["name"];
            Conversation lobjConversation = llstIDs.Count == 1 && string.IsNullOrEmpty(lstrName) ? Pair(pobjMe, mlstUsers.First(u => u.id == llstIDs[0])) : null;
            if (lobjConversation == null)
            {
                lobjConversation = new Conversation { id = NextID(), group = true, updated_at = Now() / 1000, members = new[] { pobjMe.id }.Concat(llstIDs).ToList() };
                lobjConversation.name = string.IsNullOrEmpty(lstrName) ? string.Join(", ", lobjConversation.members.Select(UserName)) : lstrName;
                mlstConversations.Add(lobjConversation);
            }
            string lstrText = (string)pobjConversation["invite_msg"];
            if (!string.IsNullOrEmpty(lstrText))
                PushChat(pobjMe, lobjConversation, AddMessage(lobjConversation, pobjMe, lstrText));
            JObject lobjAnswer = new JObject { ["id"] = lobjConversation.id, ["name"] = Name(lobjConversation, pobjMe) };
            ConversationStarted(pobjMe, lobjConversation, pobjConversation, lobjAnswer);
            return Json(new JObject { ["conversation"] = lobjAnswer });
        }

        private Reply History(User pobjMe, Dictionary<string, string> pdicQuery)
        {
            Conversation lobjConversation = Group(pobjMe, Query(pdicQuery, "conversation_id")) ?? new Conversation();
            int lintLimit;
            long llngBefore;
            bool lblnOlder = long.TryParse(Query(pdicQuery, "created_at"), out llngBefore);
            List<Message> llstMessages = lobjConversation.messages.Where(m => !lblnOlder || long.Parse(m.created_at) < llngBefore).ToList();
            if (int.TryParse(Query(pdicQuery, "limit"), out lintLimit))
                llstMessages = llstMessages.Skip(Math.Max(0, llstMessages.Count - Math.Abs(lintLimit))).ToList();
            if (!lblnOlder)
            {
                PushHistoryRead(pobjMe, lobjConversation);
                lobjConversation.unread[pobjMe.id] = 0;
            }
            return Json(new JObject { ["messages"] = new JArray(llstMessages.Select(m => new JObject {
                ["user_id"] = m.user_id, ["user_name"] = Uri.EscapeDataString(UserName(m.user_id)), ["message"] = m.message,
                ["message_type"] = lobjConversation.group ? "groupchat" : "chat", ["created_at"] = m.created_at, ["team_id"] = lobjConversation.id, ["attachment"] = m.attachment })) });
        }

        private Reply Notifications(User pobjMe, Dictionary<string, string> pdicQuery, bool pblnUnread)
        {
            List<Notification> llstMine = mlstNotifications.Where(n => n.user_id == pobjMe.id).Reverse().ToList();
            List<Notification> llstShown = llstMine.Where(n => !pblnUnread || !n.read).ToList();
            int lintLimit, lintPage, lintOffset;
            if (!int.TryParse(Query(pdicQuery, "limit"), out lintLimit))
                lintLimit = int.MaxValue;
            int lintSkip = int.TryParse(Query(pdicQuery, "page"), out lintPage) ? (lintPage - 1) * lintLimit : int.TryParse(Query(pdicQuery, "offset"), out lintOffset) ? lintOffset : 0;
            return Json(new JObject { ["total_count"] = llstShown.Count.ToString(), ["unread_counts"] = UnreadCounts(pobjMe),
                ["notifications"] = new JArray(llstShown.Skip(lintSkip).Take(lintLimit).Select(n => new JObject {
                ["id"] = n.id, ["feed_id"] = n.id, ["sender_id"] = n.sender_id, ["sender_name"] = UserName(n.sender_id), ["image_url"] = string.Empty,
                ["notification_context"] = n.context, ["notification_str"] = n.text, ["mlink"] = string.Empty, ["is_read"] = n.read ? "true" : "false", ["updated_at"] = n.updated_at.ToString() })) });
        }

        private Reply Upgrade(string pstrBody)
        {
            XmlDocument lobjRequest = new XmlDocument();
            lobjRequest.LoadXml(pstrBody);
            XmlNode lobjVersion = lobjRequest.SelectSingleNode("//app_version");
            Version lobjOffered, lobjCurrent;
            bool lblnOffer = Version.TryParse(UpgradeVersion, out lobjOffered) && !(lobjVersion != null && Version.TryParse(lobjVersion.InnerText, out lobjCurrent) && lobjCurrent >= lobjOffered);
            string lstrBody = !lblnOffer ? string.Empty : "<version_url>" + SecurityElement.Escape(UpgradeURL) + "</version_url><version_number>" + SecurityElement.Escape(UpgradeVersion) + "</version_number><crc>" + SecurityElement.Escape(UpgradeCRC) +
                "</crc><force_update>" + UpgradeForce.ToString().ToLower() + "</force_update><silent_update>" + UpgradeSilent.ToString().ToLower() + "</silent_update>";
            return new Reply { type = "application/xml", body = "<ms_response>" + lstrBody + "</ms_response>" };
        }
        #endregion

        #region Helpers
        /// <summary>Adds the user's presence, as the colleague lists read it, to the user's answer.</summary>
        private JObject Presence(User pobjUser, JObject pobjAnswer)
        {
            pobjAnswer["presence_string"] = pobjUser.presence_status;
            pobjAnswer["presence_option_id"] = pobjUser.presence_show;
            pobjAnswer["custom_status"] = Uri.EscapeDataString(pobjUser.presence_custom);
            return pobjAnswer;
        }

        /// <summary>Lets the conversation routes keep what else was sent with a new conversation and add to the answer.</summary>
        partial void ConversationStarted(User pobjMe, Conversation pobjConversation, JToken pobjRequest, JObject pobjAnswer);

        private static Reply Json(JObject pobjResponse)
        {
            return new Reply { body = new JObject { ["ms_response"] = pobjResponse }.ToString(Newtonsoft.Json.Formatting.None) };
        }

        private User UserByEmail(string pstrEmail)
        {
            return mlstUsers.FirstOrDefault(u => string.Equals(u.email, pstrEmail, StringComparison.OrdinalIgnoreCase));
        }

        private static string Base64(string pstrValue)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(pstrValue ?? string.Empty));
        }

        /// <summary>A plain success answer with the message the caller shows.</summary>
        private static Reply Success(string pstrMessage)
        {
            return Json(new JObject { ["success"] = new JObject { ["message"] = pstrMessage } });
        }

        /// <summary>The error shape the connector checks: an "error" table with message and error_code.</summary>
        private static Reply Error(int pintStatus, string pstrCode, string pstrMessage)
        {
            return new Reply { status = pintStatus, body = new JObject { ["ms_errors"] = new JObject { ["error"] = new JObject { ["message"] = pstrMessage, ["error_code"] = pstrCode } } }.ToString(Newtonsoft.Json.Formatting.None) };
        }

        private static string Query(Dictionary<string, string> pdicQuery, string pstrName)
        {
            string lstrValue;
            return pdicQuery.TryGetValue(pstrName, out lstrValue) ? lstrValue : string.Empty;
        }

        private Conversation Pair(User pobjMe, User pobjOther)
        {
            Conversation lobjConversation = mlstConversations.FirstOrDefault(c => !c.group && c.members.Contains(pobjMe.id) && c.members.Contains(pobjOther.id));
            if (lobjConversation == null)
            {
                lobjConversation = new Conversation { id = NextID(), updated_at = Now() / 1000, members = new List<string> { pobjMe.id, pobjOther.id } };
                mlstConversations.Add(lobjConversation);
            }
            return lobjConversation;
        }

        /// <summary>The conversation of that id the user belongs to, or null.</summary>
        private Conversation Group(User pobjMe, string pstrID)
        {
            return mlstConversations.FirstOrDefault(c => c.id == pstrID && c.members.Contains(pobjMe.id));
        }

        /// <summary>Keeps a message sent to the conversation; each other member has one more unread.</summary>
        private Message AddMessage(Conversation pobjConversation, User pobjMe, string pstrText)
        {
            Message lobjMessage = new Message { user_id = pobjMe.id, message = pstrText, created_at = Now().ToString() };
            pobjConversation.messages.Add(lobjMessage);
            pobjConversation.updated_at = Now() / 1000;
            foreach (string lstrMember in pobjConversation.members.Where(m => m != pobjMe.id))
                pobjConversation.unread[lstrMember] = Unread(pobjConversation, lstrMember) + 1;
            return lobjMessage;
        }

        private JArray Members(Conversation pobjConversation)
        {
            return new JArray(mlstUsers.Where(u => pobjConversation.members.Contains(u.id)).Select(u => new JObject { ["id"] = u.id, ["name"] = u.name, ["email"] = u.email }));
        }

        private string Other(Conversation pobjConversation, User pobjMe)
        {
            return pobjConversation.members.FirstOrDefault(m => m != pobjMe.id) ?? pobjMe.id;
        }

        private string Name(Conversation pobjConversation, User pobjMe)
        {
            return pobjConversation.group ? pobjConversation.name : UserName(Other(pobjConversation, pobjMe));
        }

        private string UserName(string pstrID)
        {
            return mlstUsers.Where(u => u.id == pstrID).Select(u => u.name).FirstOrDefault() ?? string.Empty;
        }

        private static int Unread(Conversation pobjConversation, User pobjMe)
        {
            return Unread(pobjConversation, pobjMe.id);
        }

        private static int Unread(Conversation pobjConversation, string pstrUserID)
        {
            int lintCount;
            return pobjConversation.unread.TryGetValue(pstrUserID, out lintCount) ? lintCount : 0;
        }

        private string NextID()
        {
            return (mintNextID++).ToString();
        }

        /// <summary>Milliseconds since 1970, never the same twice (a message's created_at is its id).</summary>
        private long Now()
        {
            mlngLastTime = Math.Max(mlngLastTime + 1, (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
            return mlngLastTime;
        }
        #endregion
    }
}
