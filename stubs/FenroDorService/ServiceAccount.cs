// Part of the chat-service stand-in (Service.cs): the account, sign-up, invite, settings, profile, problem-report and upgrade-file calls, answered from what was sent and kept.
// Mail the service would send (a new account's or a reset password) and posts to a team's feed are kept and printed on the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace FenroDorService
{
    public partial class Service
    {
        /// <summary>The domain key a user signed up with or was invited to; null for users added from the command line (their e-mail's domain).</summary>
        private partial class User { public string domain; public JObject settings = new JObject(); }

        private class Feed { public string id, user_id, team_id, body; public string[] attachments; }

        private readonly Dictionary<string, string> mdicMail = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Feed> mlstFeeds = new List<Feed>();
        private string mstrSetupFile;

        #region Public
        /// <summary>Offers the version with the setup file: the upgrade check answers its URL here and the CRC-32 of its bytes.</summary>
        public void OfferUpgrade(string pstrVersion, string pstrSetupFile)
        {
            lock (mobjLock)
            {
                mstrSetupFile = Path.GetFullPath(pstrSetupFile);
                UpgradeVersion = pstrVersion;
                UpgradeURL = URL + SetupPath();
                UpgradeCRC = Crc32(File.ReadAllBytes(mstrSetupFile));
            }
        }

        /// <summary>The last mail sent to the address (its password), or null.</summary>
        public string LastMail(string pstrEmail)
        {
            lock (mobjLock)
            {
                string lstrMail;
                return mdicMail.TryGetValue(pstrEmail, out lstrMail) ? lstrMail : null;
            }
        }

        /// <summary>The posts kept for the team's feed: author's e-mail, body and attachment ids.</summary>
        public JArray TeamFeed(string pstrTeamID)
        {
            lock (mobjLock)
                return new JArray(mlstFeeds.Where(f => f.team_id == pstrTeamID).Select(f => new JObject {
                    ["id"] = f.id, ["email"] = mlstUsers.First(u => u.id == f.user_id).email, ["body"] = f.body, ["attachments"] = new JArray(f.attachments) }));
        }
        #endregion

        #region Routes
        /// <summary>Calls answered without a session; null when the route is not one of them.</summary>
        private Reply OpenRoute(string pstrRoute, Dictionary<string, string> pdicQuery, string pstrBody)
        {
            switch (pstrRoute)
            {
                case "POST /api/forgot_password.json":
                    User lobjUser = UserByEmail((string)JObject.Parse(pstrBody)["ms_request"]["user"]["email"]);
                    if (lobjUser == null)
                        return Error(200, "NOT_FOUND", "No account was found for this e-mail address.");
                    NewPassword(lobjUser);
                    return Success("Your new password has been sent to " + lobjUser.email);
                case "POST /api/domain/available.json":
                    return DomainAvailable((string)JObject.Parse(pstrBody)["ms_request"]["email"]);
                case "POST /api/domain/signup.json":
                    JToken lobjSignup = JObject.Parse(pstrBody)["ms_request"];
                    return SignUp((string)lobjSignup["email"], (string)lobjSignup["oc_domain_url"]);
            }
            if (mstrSetupFile != null && pstrRoute == "GET " + SetupPath())
                return new Reply { type = "application/octet-stream", bytes = File.ReadAllBytes(mstrSetupFile) };
            return null;
        }

        /// <summary>Calls of a logged-in user; null when the route is not one of them.</summary>
        private Reply AccountRoute(User pobjMe, string pstrRoute, Dictionary<string, string> pdicQuery, string pstrBody)
        {
            switch (pstrRoute)
            {
                case "PUT /api/users/change_password.json":
                    JToken lobjPasswords = JObject.Parse(pstrBody)["ms_request"]["user"];
                    string lstrOld = Base64((string)lobjPasswords["old_password"]), lstrNew = Base64((string)lobjPasswords["new_password"]);
                    if (lstrOld != pobjMe.password || lstrNew == string.Empty)
                        return Error(200, "INVALID_PASSWORD", lstrNew == string.Empty ? "The new password cannot be empty." : "The current password is not correct.");
                    if (lstrNew == lstrOld)
                        return Error(200, "PASSWORD_NOT_CHANGED", "PASSWORD_NOT_CHANGED");
                    pobjMe.password = lstrNew;
                    return Success("Your password has been changed.");
                case "POST /api/users.json":
                    return Invite(pobjMe, JObject.Parse(pstrBody)["ms_request"]["user"]["email"]["ids"].Select(t => (string)t));
                case "GET /api/v2/get_user_settings.json":
                    return Json((JObject)pobjMe.settings.DeepClone());
                case "POST /api/v2/set_user_settings.json":
                    JProperty lobjGroup = ((JObject)JObject.Parse(pstrBody)["ms_request"]).Properties().First();
                    if (!(pobjMe.settings[lobjGroup.Name] is JObject))
                        pobjMe.settings[lobjGroup.Name] = new JObject();
                    ((JObject)pobjMe.settings[lobjGroup.Name]).Merge(lobjGroup.Value);
                    return Json(new JObject { ["message"] = ((JObject)lobjGroup.Value).Properties().First().Value });
                case "POST /api/post_login.json":
                    return new Reply();
                case "POST /api/feeds.json":
                    JToken lobjFeed = JObject.Parse(pstrBody)["ms_request"]["feed"];
                    Feed lobjPost = new Feed { id = NextID(), user_id = pobjMe.id, team_id = (string)lobjFeed["team_id"] ?? string.Empty, body = (string)lobjFeed["body"], attachments = lobjFeed["attachments"].Select(t => (string)t).ToArray() };
                    mlstFeeds.Add(lobjPost);
                    Console.WriteLine("Feed of team " + lobjPost.team_id + ", from " + pobjMe.email + ", attachments [" + string.Join(",", lobjPost.attachments) + "]: " + lobjPost.body);
                    return new Reply();
            }
            Match lobjProfile = Regex.Match(pstrRoute, @"^GET /api/users/(\d+)\.json$");
            if (lobjProfile.Success)
            {
                User lobjUser = mlstUsers.FirstOrDefault(u => u.id == lobjProfile.Groups[1].Value);
                return lobjUser == null ? Error(404, "NOT_FOUND", "No such user") : Json(new JObject { ["user"] = Presence(lobjUser, new JObject { ["id"] = lobjUser.id, ["name"] = lobjUser.name, ["email"] = lobjUser.email }) });
            }
            return null;
        }
        #endregion

        #region Sign-up and invitations
        /// <summary>An e-mail's domain is known when a user has it; a user's own address lists the service's URL as the domain to log in to.</summary>
        private Reply DomainAvailable(string pstrEmail)
        {
            bool lblnValid = IsEmail(pstrEmail);
            string lstrKey = lblnValid ? EmailDomain(pstrEmail) : string.Empty;
            User lobjAdmin = mlstUsers.FirstOrDefault(u => Domain(u) == lstrKey), lobjMember = UserByEmail(pstrEmail);
            JObject lobjAnswer = new JObject { ["domain_name"] = lstrKey, ["public_domain"] = false, ["available"] = lblnValid && lobjAdmin == null && lobjMember == null, ["valid"] = lblnValid, ["privacy"] = "A" };
            if (lobjMember != null)
                lobjAnswer["domain_urls"] = new JArray(URL);
            else if (lblnValid && lobjAdmin != null)
            {
                lobjAnswer["domain_suggestions"] = Suggestion(lstrKey);
                lobjAnswer["domain"] = new JObject { ["admin"] = lobjAdmin.name };
            }
            return Json(lobjAnswer);
        }

        /// <summary>Creates the account on a new domain (the e-mail's one when none is asked for) and mails its password.</summary>
        private Reply SignUp(string pstrEmail, string pstrDomain)
        {
            if (!IsEmail(pstrEmail))
                return Error(200, "INVALID_EMAIL", "Please enter a valid e-mail address.");
            string lstrKey = string.IsNullOrEmpty(pstrDomain) ? EmailDomain(pstrEmail) : pstrDomain.ToLower();
            User lobjUser = UserByEmail(pstrEmail);
            string lstrType = lobjUser != null ? "USER_ALREADY_PRESENT" : mlstUsers.Any(u => Domain(u) == lstrKey) ? "DOMAIN_ALREADY_EXISTING" : "DOMAIN_CREATED";
            JObject lobjAnswer = new JObject { ["success_type"] = lstrType, ["domain_key"] = lobjUser != null ? Domain(lobjUser) : lstrKey, ["domain_url"] = URL };
            if (lstrType == "DOMAIN_CREATED")
            {
                lobjUser = new User { id = NextID(), email = pstrEmail, name = pstrEmail.Split('@')[0], domain = lstrKey };
                mlstUsers.Add(lobjUser);
                NewPassword(lobjUser);
                lobjAnswer["message"] = "Your password has been sent to " + pstrEmail;
            }
            else
            {
                lobjAnswer["message"] = lobjUser != null ? pstrEmail + " is already a member." : "The domain " + lstrKey + " already exists.";
                lobjAnswer["domain_suggestions"] = Suggestion((string)lobjAnswer["domain_key"]);
            }
            return Json(lobjAnswer);
        }

        /// <summary>Keeps each new address ("email | name") as an invited user of the inviter's domain; members and malformed addresses are named in an error.</summary>
        private Reply Invite(User pobjMe, IEnumerable<string> plstInvited)
        {
            List<string> llstSent = new List<string>(), llstRefused = new List<string>();
            foreach (string[] larrInvite in plstInvited.Select(s => s.Split('|').Select(p => p.Trim()).ToArray()))
            {
                if (!IsEmail(larrInvite[0]))
                    llstRefused.Add(larrInvite[0] + " is not a valid e-mail address.");
                else if (UserByEmail(larrInvite[0]) != null)
                    llstRefused.Add(larrInvite[0] + " is already a member.");
                else
                {
                    mlstUsers.Add(new User { id = NextID(), email = larrInvite[0], name = larrInvite.Length > 1 && larrInvite[1] != string.Empty ? larrInvite[1] : larrInvite[0], domain = Domain(pobjMe) });
                    llstSent.Add(larrInvite[0]);
                }
            }
            string lstrSent = llstSent.Count > 0 ? "Invitation sent to " + string.Join(", ", llstSent) + "." : string.Empty;
            if (llstRefused.Count > 0 || llstSent.Count == 0)
                return Error(200, "INVITATION_FAILED", llstRefused.Count > 0 ? string.Join(" ", llstRefused.Concat(new[] { lstrSent })).Trim() : "Please enter an e-mail address.");
            return Success(lstrSent);
        }
        #endregion

        #region Helpers
        private static bool IsEmail(string pstrEmail)
        {
            return pstrEmail != null && Regex.IsMatch(pstrEmail, @"^[^@\s|]+@[^@\s.]+(\.[^@\s.]+)+$");
        }

        /// <summary>The first label of the e-mail's domain: "ann@corp.example" gives "corp".</summary>
        private static string EmailDomain(string pstrEmail)
        {
            return pstrEmail.Substring(pstrEmail.IndexOf('@') + 1).Split('.')[0].ToLower();
        }

        private static string Domain(User pobjUser)
        {
            return pobjUser.domain ?? EmailDomain(pobjUser.email);
        }

        /// <summary>The first free domain key made of the key and a number.</summary>
        private string Suggestion(string pstrKey)
        {
            return Enumerable.Range(2, int.MaxValue - 2).Select(n => pstrKey + n).First(k => !mlstUsers.Any(u => Domain(u) == k));
        }

        /// <summary>Gives the user a new password and mails it.</summary>
        private void NewPassword(User pobjUser)
        {
            pobjUser.password = Guid.NewGuid().ToString("N").Substring(0, 10);
            mdicMail[pobjUser.email] = "Your password is " + pobjUser.password;
            Console.WriteLine("Mail to " + pobjUser.email + ": " + mdicMail[pobjUser.email]);
        }

        private string SetupPath()
        {
            return "/setup/" + Uri.EscapeDataString(Path.GetFileName(mstrSetupFile));
        }

        /// <summary>CRC-32 of the bytes as eight hex digits, the form the client's CRC check compares.</summary>
        private static string Crc32(byte[] pbytData)
        {
            uint luintCrc = 0xFFFFFFFF;
            foreach (byte lbytByte in pbytData)
            {
                luintCrc ^= lbytByte;
                for (int k = 0; k < 8; k++)
                    luintCrc = (luintCrc & 1) != 0 ? (luintCrc >> 1) ^ 0xEDB88320 : luintCrc >> 1;
            }
            return (~luintCrc).ToString("X8");
        }
        #endregion
    }
}
