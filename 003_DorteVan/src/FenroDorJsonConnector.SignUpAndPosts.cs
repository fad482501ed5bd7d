/*
 * Sends sign-up, invite, feed-setting, folder-sync and feed-posting requests to the server, and
 * exposes ten notification events whose Raise methods call the registered handlers. Each request
 * method builds a JSON body by string concatenation, passes free-text values through
 * EscapeJsonValue, appends an API path to mstrServerURL, gets a SoldaFenWrapper from GetInstance
 * and stamps it with FormName. The sign-up and lookup methods call GetResponse and either return
 * the reply text or deserialize it. The remaining methods pass a TransactionType to
 * GetResponseUsingQueue, ignore its result and return an empty string. All requests share the
 * mblnIsTimerRequest flag and the serverError field.
 */
using System;
using FenroDorCommons;
using FenroDorCommons.Interfaces;
using FenroDorCommons.Model;
using FenroDorCommons.Model.SignUp.CreateAccount;
using FenroDorCommons.Model.SignUp.DomainAvailability;
using DorteVan;
using Newtonsoft.Json;
using System.Linq;
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using System.Data.SQLite;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace DorteVan
{
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        public delegate void NotifyLoginResponseEvent(object sender);
        public delegate void NotifyGoogleAuthLoginResponseEvent(object sender);
        public delegate void NotifyNotificationFeedListResponseEvent(object sender);
        public delegate void NotifyNotificationUnReadFeedListResponseEvent(object sender);
        public delegate void NotifyClientUpgradeResponseEvent(object sender);
        public delegate void NotifyFollowNotificationScreenResponseEvent(object sender);
        public delegate void NotifyFollowChatScreenResponseEvent(object sender);
        public delegate void NotifyFollowProfileScreenResponseEvent(object sender);
        public delegate void NotifyPostPrivateMessageResponseEvent(object sender);
        public delegate void NotifymarkFeedAsReadResponseEvent(object sender);
        // Invocation lists behind the events below.
        private NotifyLoginResponseEvent xw;
        /// <summary>
        /// Each field backs exactly one private event below. Only that event's accessors and its
        /// Raise method touch it.
        /// </summary>
        private NotifyGoogleAuthLoginResponseEvent xx;
        private NotifyNotificationFeedListResponseEvent xy;
        private NotifyNotificationUnReadFeedListResponseEvent xz;
        private NotifyClientUpgradeResponseEvent ya;
        private NotifyFollowNotificationScreenResponseEvent yb;
        private NotifyFollowChatScreenResponseEvent yc;
        private NotifyFollowProfileScreenResponseEvent yd;
        private NotifyPostPrivateMessageResponseEvent ye;
        private NotifymarkFeedAsReadResponseEvent yf;

        /// <summary>
        /// Produces the inside of a JSON string literal so it can be spliced between quotes in a
        /// hand-built body. JsonConvert.ToString returns the value already quoted and escaped, and
        /// Substring drops the first and last character, which are those quotes. Example: a"b
        /// becomes "a\"b" and then a\"b. Null is treated as empty, so it yields an empty string.
        /// </summary>
        private static string EscapeJsonValue(string value)
        {
            string quoted = JsonConvert.ToString(value ?? string.Empty);
            return quoted.Substring(1, quoted.Length - 2);
        }

        /// <summary>
        /// The emails argument is placed into the ids array as is, so the caller must pass
        /// already-quoted, comma-separated JSON strings such as "a@x","b@y". Only msg is escaped
        /// here.
        /// </summary>
        public string SendInvite(string emails, string msg)
        {
            // A null or empty email list returns an empty string before any request is built, so
            // no invite call reaches the server.
            if (string.IsNullOrEmpty(emails))
            {
                return "";
            }

            string post = "{\"ms_request\":{\"user\":{\"personal_note\":\"" + EscapeJsonValue(msg) + "\",\"email\":" + "{\"ids\":[" + emails + "]}}}}";

            string url = mstrServerURL + "/api/users.json";

            SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            loSoldaFen.mstrFormName = FormName;
            // This is a synchronous call. The server reply is returned untrimmed, and failures are
            // not wrapped here.
            string response = loSoldaFen.GetResponse(POST_METHOD, post, out serverError, false);

            return response;
        }
        /// <summary>
        /// This function is to check the domain available or not
        /// </summary>
        public string CheckDomainAvailability(string signupEmailId, string send_suspended="true")
        {
            string response = "";
            try
            {

                // The key value is sent literally as it appears here.
                string post = "{\"ms_request\":{\"email\":\"" + EscapeJsonValue(signupEmailId) + "\",\"api_key\":\"" + "SIGNUP_API_KEY_PLACEHOLDER" + "\"}}";

                // send_suspended is appended to the query string without encoding. With the
                // default it reads ?send_suspended=true.
                string url = mstrServerURL + "/api/domain/available.json?send_suspended=" + send_suspended;

                SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
                loSoldaFen.mstrFormName = FormName;
                response = loSoldaFen.GetResponse(POST_METHOD, post, out serverError, false).Trim();
            }
            catch (Exception ex)
            {
                // The wrapped exception carries the reply text when one was captured. When the
                // failure happens before response is assigned, it falls back to the original
                // exception's message, and the original is kept as InnerException.
                if (string.IsNullOrEmpty(response))
                {
                    response = ex.Message;
                }

                throw new Exception(response, ex);
            }

            return response;
        }
        /// <summary>
        /// Sends the same body and URL as the interface SignUpWithEmailId, but returns the trimmed
        /// raw reply without checking it for an error. An empty signupDomain is sent as an empty
        /// oc_domain_url, and name is always sent empty.
        /// </summary>
        public string CreateDomain(string signupEmailId, string signupDomain = "")
        {
            string response = "";
            try
            {

                string post = "{\"ms_request\":{\"api_key\":\"" + "SIGNUP_API_KEY_PLACEHOLDER" + "\",\"email\":\"" + EscapeJsonValue(signupEmailId) + "\",\"name\":\"\",\"oc_domain_url\":\"" + EscapeJsonValue(signupDomain) + "\"}}";

                string url = string.Format("{0}/api/domain/signup.json", mstrServerURL);

                SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
                loSoldaFen.mstrFormName = FormName;
                response = loSoldaFen.GetResponse(POST_METHOD, post, out serverError, false).Trim();
            }
            catch (Exception ex)
            {
                if (string.IsNullOrEmpty(response))
                {
                    response = ex.Message;
                }

                throw new Exception(response, ex);
            }

            return response;
        }
        /// <summary>
        /// This function is to check the domain available or not
        /// </summary>
        FenroDorCommons.Model.SignUp.DomainAvailability.RootObject IMangoDataService.CheckDomainAvailability(string signupEmailId)
        {
            FenroDorCommons.Model.SignUp.DomainAvailability.RootObject domainRoot = null;
            string response = "";
            try
            {
                // Braces are doubled because string.Format treats single braces as placeholders.
                // {{ and }} become literal { and }.
                string post = string.Format("{{\"ms_request\":{{\"email\":\"{0}\",\"api_key\":\"{1}\"}}}}", EscapeJsonValue(signupEmailId), "SIGNUP_API_KEY_PLACEHOLDER");

                string url = mstrServerURL + "/api/domain/available.json";

                SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
                loSoldaFen.mstrFormName = FormName;
                response = loSoldaFen.GetResponse(POST_METHOD, post, out serverError, false).Trim();
                // The check is a case-insensitive substring match. Any reply containing "error"
                // anywhere, even inside a value, takes this branch and is not parsed as a domain
                // result.
                if (response.ToLower().Contains("error"))
                {
                    var errorMsg = MangoHelper.Deserialize<FenroDorCommons.Model.RootObject>(response);
                    // When the reply contains "error" but has no ms_errors.error, nothing is
                    // thrown and domainRoot stays null, so the caller receives null.
                    if (errorMsg?.ms_errors?.error != null)
                    {
                        // response is cleared so the catch block takes its message from the
                        // exception just thrown. The caller's exception then carries the server's
                        // error message, with this exception as its inner exception.
                        response = "";
                        throw new Exception(errorMsg.ms_errors.error.message);
                    }
                }
                else
                {
                    domainRoot = MangoHelper.Deserialize<FenroDorCommons.Model.SignUp.DomainAvailability.RootObject>(response);
                }
            }
            catch (Exception ex)
            {
                if (string.IsNullOrEmpty(response))
                {
                    response = ex.Message;
                }
                throw new Exception(response, ex);
            }

            // Returns null if the error branch was taken without a thrown error. Otherwise it
            // returns whatever the deserializer produced for the reply.
            return domainRoot;
        }

        /// <summary>
        /// This function is to sign up using the email id
        /// </summary>
        FenroDorCommons.Model.SignUp.CreateAccount.RootObject IMangoDataService.SignUpWithEmailId(string signupEmailId, string signupDomain = "")
        {
            FenroDorCommons.Model.SignUp.CreateAccount.RootObject createSignupRoot = null;
            {
                string response = "";
                try
                {
                    // The fields are api_key, email, an empty name, and oc_domain_url, which is
                    // the escaped signupDomain or empty.
                    string post = string.Format("{{\"ms_request\":{{\"api_key\":\"{0}\",\"email\":\"{1}\",\"name\":\"\",\"oc_domain_url\":\"{2}\"}}}}", "SIGNUP_API_KEY_PLACEHOLDER", EscapeJsonValue(signupEmailId), EscapeJsonValue(signupDomain));

                    string url = string.Format("{0}/api/domain/signup.json", mstrServerURL);

                    SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
                    loSoldaFen.mstrFormName = FormName;
                    response = loSoldaFen.GetResponse(POST_METHOD, post, out serverError, false).Trim();
                    if (response.ToLower().Contains("error"))
                    {
                        var errorMsg = MangoHelper.Deserialize<FenroDorCommons.Model.RootObject>(response);
                        if (errorMsg?.ms_errors?.error != null)
                        {
                            response = "";
                            throw new Exception(errorMsg.ms_errors.error.message);
                        }
                    }
                    else
                    {
                        createSignupRoot = MangoHelper.Deserialize<FenroDorCommons.Model.SignUp.CreateAccount.RootObject>(response);
                    }
                }
                catch (Exception ex)
                {
                    if (string.IsNullOrEmpty(response))
                    {
                        response = ex.Message;
                    }

                    throw new Exception(response, ex);
                }

                return createSignupRoot;
            }
        }

        /// <summary>
        /// This function is to check the domain associated with the email or not
        /// </summary>
        public string CheckDomainAssociatedWithEmail(string signupEmailId)
        {
            string post = "{\"ms_request\":{\"user\":{\"email\":\"" + EscapeJsonValue(signupEmailId) + "\"},\"api_key\":\"" + "SIGNUP_API_KEY_PLACEHOLDER" + "\"}}";

            string url = string.Format("{0}/api/domain/available_domain_for_email.json", mstrServerURL);

            SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            loSoldaFen.mstrFormName = FormName;
            string response = loSoldaFen.GetResponse(POST_METHOD, post, out serverError, false);
            // Trim removes surrounding whitespace from the reply. A null reply would throw here.
            return response.Trim();
        }


        /// <summary>
        /// The flag does two jobs: it selects the push_on_desktop value and it is copied to the
        /// wrapper's updateUI. The request is queued as a PUT, and the method returns an empty
        /// string whatever the outcome.
        /// </summary>
        public string setPushOnDesktopFlag(bool flag)
        {
            string url = string.Format("{0}/api/feeds/update_feed_settings.json", mstrServerURL);

            SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            loSoldaFen.mstrFormName = FormName;
            TransactionType transactionType = TransactionType.ETransUpdateFeedSettings;
            // updateUI must be set before GetResponseUsingQueue so the queued request carries the
            // intended value.
            loSoldaFen.updateUI = flag;
            // The value is sent as the JSON string "true" or "false" rather than a boolean, with
            // an empty transaction_id.
            string post = "{\"ms_request\":{\"transaction_id\":\"\", \"push_on_desktop\":\"true\"}}";

            if (false == flag)
            {
                post = "{\"ms_request\":{\"transaction_id\":\"\", \"push_on_desktop\":\"false\"}}";
            }
            loSoldaFen.GetResponseUsingQueue(PUT_METHOD, post, serverError, transactionType, false);
            return string.Empty;
        }

        /// <summary>
        /// Queues a POST that reports one attachment's folder as synced. The platform is fixed to
        /// Windows, and the queued result is not read here.
        /// </summary>
        public string MarkFolderSynched(string attachmentID)
        {
            string url = mstrServerURL + "/api/sync_users/mark_folder_synched.json";

            string post = "{\"ms_request\":{\"web_sync\":{\"attachment_id\":\"" + EscapeJsonValue(attachmentID) + "\",\"platform\":\"Windows\"}}}";

            SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            loSoldaFen.mstrFormName = FormName;
            loSoldaFen.GetResponseUsingQueue(POST_METHOD, post, serverError, TransactionType.ETransMarkFolderSynched, false);
            return string.Empty;
        }

        /// <summary>
        /// This is a GET with an empty body. The platform filter travels in the query string
        /// instead of the body.
        /// </summary>
        public string GetPendingSyncFoldersList()
        {
            string url = mstrServerURL + "/api/sync_users/pending_sync.json?platform=Windows";

            string post = string.Empty;

            SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            loSoldaFen.mstrFormName = FormName;
            loSoldaFen.GetResponseUsingQueue(GET_METHOD, post, serverError, TransactionType.ETransGetPendingSyncFoldersList, false);
            return string.Empty;
        }

        /// <summary>
        /// Queues a GET for the hash tag list under ETransGetHashTagList and returns an empty
        /// string straight away.
        /// </summary>
        public string GetHashTagList()
        {
            string url = mstrServerURL + "/api/hash_tags.json";

            string post = string.Empty;

            SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            loSoldaFen.mstrFormName = FormName;
            loSoldaFen.GetResponseUsingQueue(GET_METHOD, post, serverError, TransactionType.ETransGetHashTagList, false);
            return string.Empty;
        }

        // to post a question or comment to followers of yours
        public string postAQuestionToFollowers(string pstrAttachmentIDs, string pstrcomment)
        {
            string response = string.Empty;

            // Order matters here. Double quotes become &#34; before escaping, so the server
            // receives the entity rather than an escaped quote; escaping first would turn \" into
            // \&#34;. CRLF is folded to LF so a Windows line break reaches the JSON as a single
            // \n. pstrcomment must not be null.
            pstrcomment = pstrcomment.Replace("\"", "&#34;");
            pstrcomment = EscapeJsonValue(pstrcomment.Replace("\r\n", "\n"));

            // Turns a comma-separated ID list into quoted, escaped JSON array items. Example:
            // 12,34 becomes "12","34", giving attachments:["12","34"]. Spaces are kept, so 12, 34
            // yields "12"," 34". An empty string leaves the array empty, while null passes this
            // check and fails at Split.
            if (pstrAttachmentIDs != string.Empty)
            {
                pstrAttachmentIDs = "\"" + string.Join("\",\"", pstrAttachmentIDs.Split(',').Select(id => EscapeJsonValue(id))) + "\"";
            }

            string post;
            // The attachments array comes first and the message second.
            post = "{\"ms_request\":{\"feed\":{\"attachments\":[" + pstrAttachmentIDs + "],\"message\":\"" + pstrcomment + "\"}}}";

            string url = mstrServerURL + "/api/feeds/ask_question.json";

            SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            loSoldaFen.mstrFormName = FormName;

            loSoldaFen.GetResponseUsingQueue(POST_METHOD, post, serverError, TransactionType.ETransPostNewFeed, false);

            return response;
        }
        /// <summary>
        /// Posts to the same ask_question endpoint as postAQuestionToFollowers, but adds
        /// conversation_id and visibility so the post goes to a specific group or project. It uses
        /// the same comment and attachment preparation, and pstrcomment must not be null.
        /// </summary>
        public string postAQuestionInGrouporProject(string pstrAttachmentIDs, string pstrcomment, string GroupType, string pstrProjorGroupIds, string privacyType)
        {
            string response = string.Empty;
            SoldaFenWrapper loSoldaFen;
            string post = string.Empty;

            pstrcomment = pstrcomment.Replace("\"", "&#34;");
            pstrcomment = EscapeJsonValue(pstrcomment.Replace("\r\n", "\n"));

            if (pstrAttachmentIDs != string.Empty)
            {
                pstrAttachmentIDs = "\"" + string.Join("\",\"", pstrAttachmentIDs.Split(',').Select(id => EscapeJsonValue(id))) + "\"";
            }
            // pstrProjorGroupIds is sent as a single escaped string in conversation_id. A
            // comma-separated value is not split into an array.
            post = "{\"ms_request\":{\"feed\":{\"attachments\":[" + pstrAttachmentIDs + "],\"message\":\"" + pstrcomment + "\",\"conversation_id\":\"" + EscapeJsonValue(pstrProjorGroupIds) + "\",\"visibility\":\"" + EscapeJsonValue(privacyType) + "\"}}}";

            if (post != string.Empty)
            {
                string url = mstrServerURL + "/api/feeds/ask_question.json";
                loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
                loSoldaFen.mstrFormName = FormName;

                // The post is queued as ETransPostNewFeedInGroup, and the empty response variable
                // is returned.
                loSoldaFen.GetResponseUsingQueue(POST_METHOD, post, serverError, TransactionType.ETransPostNewFeedInGroup, false);
                return response;
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a poll post for poll.json from the same escaped comment and attachment list as
        /// the question methods. Every poll option is sent as a JSON string, so the flags and the
        /// close time must already be in the text form the server expects. It is queued under
        /// ETransPostNewFeedInGroup, the same transaction type as a group question.
        /// </summary>
        public string postAPollFeed(string pstrAttachmentIDs, string pstrcomment, string GroupType, string pstrProjorGroupIds, string pstrallowmultiplevote, string pstrClosePollTime, string pstrisCustomLabel, string pstrCustomLabels, string allowComment, string privacyType)
        {
            string response = string.Empty;
            SoldaFenWrapper loSoldaFen;
            string post = string.Empty;

            pstrcomment = pstrcomment.Replace("\"", "&#34;");
            pstrcomment = EscapeJsonValue(pstrcomment.Replace("\r\n", "\n"));

            if (pstrAttachmentIDs != string.Empty)
            {
                pstrAttachmentIDs = "\"" + string.Join("\",\"", pstrAttachmentIDs.Split(',').Select(id => EscapeJsonValue(id))) + "\"";
            }

            // GroupType goes into feed_type. custom_labels is sent as one escaped string, so any
            // list format inside it is the caller's to build. Example: a multiple-vote value of
            // true becomes "allow_multiple_vote": "true". Attachments are placed last in the feed
            // object.
            post = "{\"ms_request\":{\"feed\":{\"message\":\"" + pstrcomment + "\",\"conversation_id\":\"" + EscapeJsonValue(pstrProjorGroupIds) + "\",\"feed_type\": \"" + EscapeJsonValue(GroupType) + "\",\"visibility\":\"" + EscapeJsonValue(privacyType) + "\",\"allow_multiple_vote\": \"" + EscapeJsonValue(pstrallowmultiplevote) + "\",\"close_poll_time\": \"" + EscapeJsonValue(pstrClosePollTime) + "\",\"custom_labels\": \"" + EscapeJsonValue(pstrCustomLabels) + "\",\"is_custom_label\": \"" + EscapeJsonValue(pstrisCustomLabel) + "\",\"allow_comment\":\""+ EscapeJsonValue(allowComment) + "\",\"attachments\":[" + pstrAttachmentIDs + "]}}}";

            if (post != string.Empty)
            {
                string url = mstrServerURL + "/api/feeds/poll.json";
                loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
                loSoldaFen.mstrFormName = FormName;

                loSoldaFen.GetResponseUsingQueue(POST_METHOD, post, serverError, TransactionType.ETransPostNewFeedInGroup, false);
                return response;
            }
            return string.Empty;
        }
        /// <summary>
        /// The private event gives the public accessors a single place to change the backing
        /// delegate.
        /// </summary>
        private event NotifyLoginResponseEvent _LoginResponseEvent
        {
            add { xw += value; }
            remove { xw -= value; }
        }
        /// <summary>
        /// The add accessor removes the handler before adding it. Subscribing the same handler
        /// twice therefore leaves one copy and it runs once per raise, and removing a handler that
        /// was never added does nothing.
        /// </summary>
        public event NotifyLoginResponseEvent LoginResponseEvent
        {
            add { _LoginResponseEvent -= value; _LoginResponseEvent += value; }
            remove { _LoginResponseEvent -= value; }
        }
        /// <summary>
        /// Calls the handlers synchronously on the raising thread, in subscription order, passing
        /// sender unchanged. With no subscribers nothing happens.
        /// </summary>
        public void RaiseLoginResponseEvent(object sender)
        {
            if (xw != null) xw(sender);
        }

        private event NotifyGoogleAuthLoginResponseEvent _GoogleAuthLoginResponseEvent
        {
            add { xx += value; }
            remove { xx -= value; }
        }
        /// <summary>
        /// Same remove-then-add rule as LoginResponseEvent, so each handler is registered at most
        /// once.
        /// </summary>
        public event NotifyGoogleAuthLoginResponseEvent GoogleAuthLoginResponseEvent
        {
            add { _GoogleAuthLoginResponseEvent -= value; _GoogleAuthLoginResponseEvent += value; }
            remove { _GoogleAuthLoginResponseEvent -= value; }
        }
        /// <summary>
        /// Synchronous call of the Google sign-in handlers. It does nothing when none are
        /// registered.
        /// </summary>
        public void RaiseGoogleAuthLoginResponseEvent(object sender)
        {
            if (xx != null) xx(sender);
        }


        private event NotifyNotificationFeedListResponseEvent _NotificationFeedListResponseEvent
        {
            add { xy += value; }
            remove { xy -= value; }
        }
        /// <summary>
        /// The remove-then-add rule keeps each handler registered at most once.
        /// </summary>
        public event NotifyNotificationFeedListResponseEvent NotificationFeedListResponseEvent
        {
            add { _NotificationFeedListResponseEvent -= value; _NotificationFeedListResponseEvent += value; }
            remove { _NotificationFeedListResponseEvent -= value; }
        }
        /// <summary>
        /// Calls the feed-list handlers in order. An exception from one handler stops the later
        /// ones.
        /// </summary>
        public void RaiseNotificationFeedListResponseEvent(object sender)
        {
            if (xy != null) xy(sender);
        }

        private event NotifyNotificationUnReadFeedListResponseEvent _NotificationUnReadFeedListResponseEvent
        {
            add { xz += value; }
            remove { xz -= value; }
        }
        /// <summary>
        /// The remove-then-add rule keeps each handler registered at most once.
        /// </summary>
        public event NotifyNotificationUnReadFeedListResponseEvent NotificationUnReadFeedListResponseEvent
        {
            add { _NotificationUnReadFeedListResponseEvent -= value; _NotificationUnReadFeedListResponseEvent += value; }
            remove { _NotificationUnReadFeedListResponseEvent -= value; }
        }
        /// <summary>
        /// Synchronous call of the unread-list handlers. It does nothing when there are none.
        /// </summary>
        public void RaiseNotificationUnReadFeedListResponseEvent(object sender)
        {
            if (xz != null) xz(sender);
        }
        private event NotifyClientUpgradeResponseEvent _ClientUpgradeResponseEvent
        {
            add { ya += value; }
            remove { ya -= value; }
        }
        /// <summary>
        /// The remove-then-add rule keeps each handler registered at most once.
        /// </summary>
        public event NotifyClientUpgradeResponseEvent ClientUpgradeResponseEvent
        {
            add { _ClientUpgradeResponseEvent -= value; _ClientUpgradeResponseEvent += value; }
            remove { _ClientUpgradeResponseEvent -= value; }
        }
        /// <summary>
        /// Synchronous call of the client-upgrade handlers. It does nothing when there are none.
        /// </summary>
        public void RaiseClientUpgradeResponseEvent(object sender)
        {
            if (ya != null) ya(sender);
        }

        private event NotifyFollowNotificationScreenResponseEvent _FollowNotificationScreenResponseEvent
        {
            add { yb += value; }
            remove { yb -= value; }
        }
        /// <summary>
        /// The remove-then-add rule keeps each handler registered at most once.
        /// </summary>
        public event NotifyFollowNotificationScreenResponseEvent FollowNotificationScreenResponseEvent
        {
            add { _FollowNotificationScreenResponseEvent -= value; _FollowNotificationScreenResponseEvent += value; }
            remove { _FollowNotificationScreenResponseEvent -= value; }
        }
        /// <summary>
        /// Synchronous call of the handlers, passing sender as given.
        /// </summary>
        public void RaiseFollowNotificationScreenResponseEvent(object sender)
        {
            if (yb != null) yb(sender);
        }

        private event NotifyFollowChatScreenResponseEvent _FollowChatScreenResponseEvent
        {
            add { yc += value; }
            remove { yc -= value; }
        }
        /// <summary>
        /// The remove-then-add rule keeps each handler registered at most once.
        /// </summary>
        public event NotifyFollowChatScreenResponseEvent FollowChatScreenResponseEvent
        {
            add { _FollowChatScreenResponseEvent -= value; _FollowChatScreenResponseEvent += value; }
            remove { _FollowChatScreenResponseEvent -= value; }
        }
        /// <summary>
        /// Synchronous call of the chat-screen handlers. It does nothing when there are none.
        /// </summary>
        public void RaiseFollowChatScreenResponseEvent(object sender)
        {
            if (yc != null) yc(sender);
        }

        private event NotifyFollowProfileScreenResponseEvent _FollowProfileScreenResponseEvent
        {
            add { yd += value; }
            remove { yd -= value; }
        }
        /// <summary>
        /// The remove-then-add rule keeps each handler registered at most once.
        /// </summary>
        public event NotifyFollowProfileScreenResponseEvent FollowProfileScreenResponseEvent
        {
            add { _FollowProfileScreenResponseEvent -= value; _FollowProfileScreenResponseEvent += value; }
            remove { _FollowProfileScreenResponseEvent -= value; }
        }
        /// <summary>
        /// Synchronous call of the profile-screen handlers, passing sender as given.
        /// </summary>
        public void RaiseFollowProfileScreenResponseEvent(object sender)
        {
            if (yd != null) yd(sender);
        }

        private event NotifyPostPrivateMessageResponseEvent _PostPrivateMessageResponseEvent
        {
            add { ye += value; }
            remove { ye -= value; }
        }
        /// <summary>
        /// The remove-then-add rule keeps each handler registered at most once.
        /// </summary>
        public event NotifyPostPrivateMessageResponseEvent PostPrivateMessageResponseEvent
        {
            add { _PostPrivateMessageResponseEvent -= value; _PostPrivateMessageResponseEvent += value; }
            remove { _PostPrivateMessageResponseEvent -= value; }
        }
        /// <summary>
        /// Synchronous call of the private-message handlers. It does nothing when there are none.
        /// </summary>
        public void RaisePostPrivateMessageResponseEvent(object sender)
        {
            if (ye != null) ye(sender);
        }

        private event NotifymarkFeedAsReadResponseEvent _markFeedAsReadResponseEvent
        {
            add { yf += value; }
            remove { yf -= value; }
        }
        /// <summary>
        /// The remove-then-add rule keeps each handler registered at most once.
        /// </summary>
        public event NotifymarkFeedAsReadResponseEvent markFeedAsReadResponseEvent
        {
            add { _markFeedAsReadResponseEvent -= value; _markFeedAsReadResponseEvent += value; }
            remove { _markFeedAsReadResponseEvent -= value; }
        }
        /// <summary>
        /// Synchronous call of the mark-as-read handlers, in subscription order.
        /// </summary>
        public void RaisemarkFeedAsReadResponseEvent(object sender)
        {
            if (yf != null) yf(sender);
        }
    }
}
