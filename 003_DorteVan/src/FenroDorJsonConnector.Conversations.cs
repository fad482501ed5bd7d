/*
 * Builds JSON request bodies and endpoint URLs for conversation, profile, reminder, file upload,
 * folder sync, acknowledgement and account calls. Each call goes through a SoldaFenWrapper from
 * SoldaFenWrapper.GetInstance, which receives this connector, mblnIsTimerRequest and
 * mstrServerURL. Most methods copy FormName onto the wrapper and then take one of two paths.
 * GetResponse returns the server text and writes the shared serverError field through its out
 * parameter. GetResponseUsingQueue is the other path; after it, the method returns an empty string
 * and the caller gets no server text. Where a screen name is passed, it only selects which
 * TransactionType value goes with the call. Free text passes through JsonStringValue before it
 * goes inside JSON string literals, while id lists and numeric ids are concatenated as given.
 */
namespace DorteVan
{
    #region

    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using FenroDorCommons.Interfaces;
    using SeldaTra;
    using System.ComponentModel;

    #endregion

    /// <summary>
    /// This class help to transfer API request and recive response from server
    /// </summary>
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        /// <summary>
        /// Create a new conversation
        /// </summary>
        /// <param name="pstrMemberUserIDs">Member user ids</param>
        /// <param name="pstrMemberEmailIDs">Member email ids</param>
        /// <param name="pinviteMessage">Invite message</param>
        /// <param name="pattachementID">Attachment id</param>
        /// <returns>Return server response</returns>
        public string StartNewConversation(string pstrMemberUserIDs, string pstrMemberEmailIDs, string pinviteMessage, string pattachementID)
        {
            // Create responce variable
            string strResult = string.Empty;
            // Trim start and end comma
            pstrMemberUserIDs = pstrMemberUserIDs.Trim().TrimStart(',').TrimEnd(',');
            // Whitespace is trimmed before the commas, so " ,12,34, " becomes ",12,34," and then
            // "12,34". TrimStart and TrimEnd remove every leading or trailing comma, not just one.
            // A null argument throws NullReferenceException here. Both lists are then placed
            // between square brackets without escaping, so they must already be valid JSON array
            // elements, with email ids quoted.
            pstrMemberEmailIDs = pstrMemberEmailIDs.Trim().TrimStart(',').TrimEnd(',');
            // Create Request
            string strRequest = "{\"ms_request\":{\"conversation\":{\"add_member_ids\":[" + pstrMemberUserIDs +
                                "], \"member_email_ids\":[" + pstrMemberEmailIDs + "], \"invite_msg\" : \"" +
                                JsonStringValue(pinviteMessage) + "\", \"msg_attachment_id\":\"" + JsonStringValue(pattachementID) + "\"}}}";
            // The conversation is created by a POST to the conversations collection. The invite
            // text and attachment id are escaped. A null for either becomes an empty JSON string,
            // because JsonStringValue returns the null and string concatenation treats null as
            // empty.
            string strURLRequest = mstrServerURL + "/api/conversations.json";
            // Get responce from server
            SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest,mstrServerURL, strURLRequest);
            // FormName is copied onto the wrapper before the request is sent. Nearly every method
            // below repeats this assignment.
            objMangoReqWrap.mstrFormName = FormName;            
            // GetResponse runs synchronously and its raw text is returned unchanged, with no
            // parsing here. serverError is a field passed as out, so each synchronous call in this
            // class overwrites it with the latest request's error value.
            strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            return strResult;
        }

        /// <summary>
        /// Create a new conversation
        /// </summary>
        /// <param name="pstrMemberUserIDs">Member user ids</param>
        /// <param name="pstrMemberEmailIDs">Member email ids</param>
        /// <param name="pConvoImg">conversation image</param>
        /// <param name="pConvoName">conversation name</param>
        /// <param name="pConvoImSetting">conversation message setting</param>
        /// <param name="pConvoAddmember">conversation add member setting</param>
        /// <param name="pConvoViewmember">conversation view member setting</param>
        /// <param name="inviteMsg">conversation invite message setting</param>
        /// <returns>Return server response</returns>
        public string StartNewConversation(string pstrMemberUserIDs, string pstrMemberEmailIDs, string pConvoImg, string pConvoName, string pConvoImSetting, string pConvoAddmember, string pConvoViewmember, string inviteMsg = "")
        {
            // Create responce variable
            string strResult = string.Empty;
            // Trim start and end comma
            pstrMemberUserIDs = pstrMemberUserIDs.Trim().TrimStart(',').TrimEnd(',');
            // Uses the same comma trimming as the shorter overload, so ",a,b," becomes "a,b". The
            // body adds image URL, member visibility, message permission, invite permission and
            // name, each escaped. inviteMsg defaults to an empty string, which gives "invite_msg"
            // : "" when it is omitted.
            pstrMemberEmailIDs = pstrMemberEmailIDs.Trim().TrimStart(',').TrimEnd(',');
            // Create Request
            string strRequest = "{\"ms_request\":{\"conversation\":{\"add_member_ids\":[" + pstrMemberUserIDs + "], \"member_email_ids\":[" + pstrMemberEmailIDs + "], \"conv_image_url\" : \"" + JsonStringValue(pConvoImg) + "\", \"can_view_member\" : \"" + JsonStringValue(pConvoViewmember) + "\", \"im_permission\" : \"" + JsonStringValue(pConvoImSetting) + "\", \"other_member_invite\" : \"" + JsonStringValue(pConvoAddmember) + "\",\"invite_msg\" : \"" +
                JsonStringValue(inviteMsg) + "\", \"name\":\"" + JsonStringValue(pConvoName) + "\"}}}";
            // Both StartNewConversation overloads POST to the same endpoint; they differ only in
            // which fields the conversation object carries.
            string strURLRequest = mstrServerURL + "/api/conversations.json";
            // Get responce from server
            SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest,mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            return strResult;
        }

        /// <summary>
        /// Set profile
        /// </summary>
        /// <param name="name">User Name</param>
        /// <param name="email">User email</param>
        /// <returns>Return set profile response</returns>
        public string SetProfile(string name, string email, string number, string profileImagePreviewURL, string about)
        {            

            // Create request instance
            SoldaFenWrapper objMangoReqWrap;            
            // The body holds name, about_me and a work object whose mobile field carries number,
            // each escaped. A name such as A "B" is sent as A \"B\".
            string strRequest = "{\"ms_request\":{\"user\":{\"name\":\"" + JsonStringValue(name) + "\",\"about_me\":\"" + JsonStringValue(about) + "\",\"work\":{\"mobile\":\"" + JsonStringValue(number) + "\"}}}}";
            string strURLRequest = mstrServerURL + "/api/users.json";

            // Add to queue to avoid UI Crash
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest,mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // The PUT is handed to GetResponseUsingQueue as ETransSetProfile, and serverError is
            // passed by value rather than as out. This method never receives the outcome and
            // always returns string.Empty.
            objMangoReqWrap.GetResponseUsingQueue(PUT_METHOD, strRequest, serverError, TransactionType.ETransSetProfile,false);
            return string.Empty;

        }

        /// <summary>
        /// REST method  - Set profile
        /// </summary>
        /// <param name="name">User Name</param>
        /// <returns>Return set profile response</returns>
        public string SetProfile(string name)
        {
            string strResult = string.Empty;
            // Create request instance
            SoldaFenWrapper objMangoReqWrap;            
            // This overload updates the name alone. Unlike the five-argument overload, it waits
            // for the PUT and returns the server text.
            string strRequest = "{\"ms_request\":{\"user\":{\"name\":\"" + JsonStringValue(name) + "\"}}}";
            string strURLRequest = mstrServerURL + "/api/users.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest,mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // Call web service
            strResult = objMangoReqWrap.GetResponse(PUT_METHOD, strRequest, out serverError);
            return strResult;
        }

        /// <summary>
        /// Set reminder snooz
        /// </summary>
        /// <param name="minutes"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public string SetReminderSnooz(string minutes, string id)
        {            
            try
            {
                SoldaFenWrapper objMangoReqWrap;              
                // The snooze unit is fixed to minutes, and the body always marks the source as
                // non-recurring with a JSON null date. minutes is sent as a quoted string such as
                // "15", not as a JSON number.
                string strRequest = "{\"ms_request\":{\"id\":\"" + JsonStringValue(id) + "\",\"soonze_time\":\"" + JsonStringValue(minutes) + "\",\"soonze_time_type\":\"minutes\",\"is_source_recurring\":\"false\",\"source_recurring_date\":null}}";
                string strURLRequest = mstrServerURL + "/api/v2/reminders/snooze_reminder.json";
                objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
                objMangoReqWrap.mstrFormName = FormName;
                // Call web service
                return objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            }
            catch
            {
                // Any exception, from building the request or from the network call, is caught
                // here. The caller only sees an empty string, which looks the same as an empty
                // server reply.
                return string.Empty;
            }
        }

        /// <summary>
        /// Set reminder dismiss
        /// </summary>
        /// <param name="id"></param>
        /// <param name="source"></param>
        /// <param name="source_id"></param>
        /// <returns></returns>
        public string SetReminderDismiss(string id, string source, string source_id)
        {
            try
            {
                // Create request instance
                SoldaFenWrapper objMangoReqWrap;
                // id, source and source_id are all sent as escaped JSON strings to the dismiss
                // endpoint.
                string strRequest = "{\"ms_request\":{\"id\":\"" + JsonStringValue(id) + "\",\"source\":\"" + JsonStringValue(source) + "\",\"source_id\":\"" + JsonStringValue(source_id) + "\"}}";
                string strURLRequest = mstrServerURL + "/api/v2/reminders/update_on_dismiss.json";
                objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
                objMangoReqWrap.mstrFormName = FormName;
                // Call web service
                return objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            }
            catch
            {
                // As in SetReminderSnooz, every failure is reported only as an empty string.
                return string.Empty;
            }
        }

        
        /// <summary>
        /// Get user profile data for user id
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="group"></param>
        /// <param name="screenName"></param>
        /// <returns>Profile data</returns>
        public string GetProfileDate(string userId, bool group, string screenName)
        {
            // Create request instance
            SoldaFenWrapper objMangoReqWrap;
            string responce = string.Empty;
            string strURLRequest = string.Empty;
            // group picks the path. false reads /api/users/{userId}.json and true reads
            // /api/conversations/{userId}.json, so in the group case userId holds a conversation
            // id. The id goes into the path without encoding.
            if (!group)
            {
                strURLRequest = mstrServerURL + "/api/users/" + userId + ".json";
            }
            else
            {
                strURLRequest = mstrServerURL + "/api/conversations/" + userId + ".json";
            }
            TransactionType tranType = TransactionType.ETransGetProfileDate;
            // Only the exact, case-sensitive name "ProfileWindow" switches to
            // ETransGetProfileDatePS; any other value keeps ETransGetProfileDate. A null
            // screenName throws here.
            if(screenName.Equals("ProfileWindow"))
            {
                tranType = TransactionType.ETransGetProfileDatePS;
            }
            string strRequest = string.Empty;
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest,mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // The GET is queued with an empty body. responce is never assigned after its
            // declaration, so the method returns string.Empty whatever the server sends.
            objMangoReqWrap.GetResponseUsingQueue(GET_METHOD, strRequest, serverError, tranType,false);
            return responce;
        }


        /// <summary>
        /// Upload image file
        /// </summary>
        /// <param name="pstrLocalFile">Image file path</param>
        /// <param name="userName">User name</param>
        /// <param name="userID">User id</param>
        /// <param name="conversationId">Conversation id</param>
        /// <returns>Image file details</returns>
        internal string UploadImage(string pstrLocalFile,string userName,string userID , string conversationId ="")
        {
            // Create responce instance
            SoldaFenWrapper objMangoReqWrap;
            string strResult = string.Empty;
            // Get file path
            string fileName =  Path.GetFileName(pstrLocalFile);
            // Path.GetExtension keeps the leading dot, so "photo.PNG" gives ".PNG". That value
            // goes to Helper.GetContentType, whose result becomes the content-type argument of the
            // upload.
            string fileExtension = Path.GetExtension(pstrLocalFile);
            
            // HttpUploadFile takes a BackgroundWorker by ref, so a local one is created for it.
            // The reference is cleared after a successful upload.
            BackgroundWorker objBackWorker = new BackgroundWorker();
            
            try
            {
                // Create URL
                string strURLRequest = string.Format("{0}/fileupload" +
                                  "?felix_id={1}&user_name={2}&_felix_session_id={3}&get_response=true&upload_type=UTP&conversation_id={4}",
                                  mstrServerURL, userID, Helper.UrlEncode(userName.Trim()), Constants.SESSION_ID,conversationId);
                // The query string carries userID, the URL-encoded trimmed userName,
                // Constants.SESSION_ID and conversationId, with upload_type=UTP. conversationId
                // defaults to empty, which leaves a trailing conversation_id= with no value. A
                // null userName throws at Trim.
                objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
                
                // The file is sent under the form field name "file", and the text HttpUploadFile
                // returns becomes this method's result.
                strResult = objMangoReqWrap.HttpUploadFile(pstrLocalFile, fileName, "file", Helper.GetContentType(fileExtension),ref objBackWorker);
                objBackWorker = null;
            }

            catch (System.Net.WebException wexp)
            {
                // The timeout prompt appears only when mblnIsNetWorkConnected is true and the
                // status name upper-cases to "TIMEOUT", which is WebExceptionStatus.Timeout. Every
                // WebException, timeout or not, is rethrown afterwards.
                if (mblnIsNetWorkConnected)
                {
                    if (wexp.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                // This WebException is not logged. An exception rethrown from one catch clause is
                // not caught by the sibling clause below, and throw; keeps the original stack
                // trace.
                throw;
            }
            catch (Exception exp)
            {
                // Any other exception is written to the log at ERROR level with a fixed
                // UploadFile() prefix and then rethrown, so the caller still sees the failure.
                Helper.WriteToLogFile("Connector.cs -  UploadFile()  " + exp.Message, LoggingLevel.ERROR, null);
                // Throw the exception
                throw;
            }
            // Reached only when HttpUploadFile returned without throwing.
            return strResult;
        }

        /// <summary>
        /// Upload image file
        /// </summary>
        /// <param name="pstrLocalFile">Image file path</param>
        /// <param name="pstrConversationID">Conversation id</param>
        /// <param name="pisGroupRequest">Is group conversation</param>
        /// <returns>Image file details</returns>
        public string UploadImage(string pstrLocalFile, string pstrConversationID, string userID, string userName, bool pisGroupRequest, ref BackgroundWorker pobjBackgroundWorker)
        {
            // Create responce instance
            SoldaFenWrapper objMangoReqWrap;
            string strResult = string.Empty;
            // Get file path
            string fileName = Path.GetFileName(pstrLocalFile);
            string fileExtension = Path.GetExtension(pstrLocalFile);
            // pisGroupRequest selects the query string. true adds
            // conversation_id=pstrConversationID with upload_type=UTP; false uses upload_type=UUP
            // and no conversation id. Both forms carry userID, the encoded trimmed userName and
            // Constants.SESSION_ID.
            try
            {
                // Create URL
                string ps_outgoingurlSuffix = pisGroupRequest ? string.Format("{0}/fileupload" +
                                     "?felix_id={1}&user_name={2}&_felix_session_id={3}&get_response=true&upload_type=UTP&conversation_id={4}",
                                   mstrServerURL, userID, Helper.UrlEncode(userName.Trim()),  Constants.SESSION_ID, pstrConversationID) : string.Format("{0}/fileupload" +
                                   "?felix_id={1}&user_name={2}&_felix_session_id={3}&get_response=true&upload_type=UUP",
                                   mstrServerURL, userID, Helper.UrlEncode(userName.Trim()), Constants.SESSION_ID);
                objMangoReqWrap = SoldaFenWrapper.GetInstance(this,mblnIsTimerRequest,mstrServerURL, ps_outgoingurlSuffix);
                // The caller's BackgroundWorker is passed through by ref, so anything
                // HttpUploadFile assigns to it is visible to the caller afterwards.
                strResult = objMangoReqWrap.HttpUploadFile(pstrLocalFile, fileName, "file", Helper.GetContentType(fileExtension), ref pobjBackgroundWorker);
            }

            catch (System.Net.WebException wexp)
            {
                // Same handling as the internal overload: a timeout prompt only while connected,
                // then the exception is rethrown.
                if (mblnIsNetWorkConnected)
                {
                    if (wexp.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                throw;
            }
            catch (Exception exp)
            {
                // Non-web failures are logged with the same prefix as the internal overload and
                // then rethrown.
                Helper.WriteToLogFile("Connector.cs -  UploadFile()  " + exp.Message, LoggingLevel.ERROR, null);
                // Throw the exception
                throw;
            }
            return strResult;
        }

        /// <summary>
        ///  Search From Tnor
        /// </summary>
        /// <param name="ourUri"></param>
        /// <returns></returns>
        internal string Gettenor(string ourUri)
        {
            string responce = string.Empty;            
            SoldaFenWrapper objMangoReqWrap;
            // ourUri is used as the complete request URL and is not appended to mstrServerURL. The
            // caller must pass an absolute address, including any query.
            string strURLRequest = ourUri;            
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;            
            
            // Sends a POST with an empty body and returns the reply text as is; serverError is
            // overwritten.
            responce = objMangoReqWrap.GetResponse(POST_METHOD, "", out serverError);
            return responce;            
        }

        #region Start Huddle

        /// <summary>
        /// Create a new conversation
        /// </summary>
        /// <param name="pstrMemberUserIDs">Member user ids</param>
        /// <param name="pHuddleName">Huddle Name</param>
        /// <returns>Return server response</returns>
        public string StartHuddleConversation(string pstrMemberUserIDs, string pHuddleName)
        {
            // Create responce variable
            string strResult = string.Empty;
            // Create Request
            string strRequest = "{\"ms_request\":{\"conversation\":{\"name\":\"" +
                                JsonStringValue(pHuddleName) + "\",\"add_member_ids\":[" + pstrMemberUserIDs +
                                "], \"member_email_ids\":[], \"invite_msg\" : \"\", \"msg_attachment_id\":\"\",\"start_huddle\":\"Y\"}}}";
            // The body mirrors StartNewConversation but sends the huddle name, an empty email
            // list, empty invite and attachment fields, and start_huddle "Y". pstrMemberUserIDs
            // gets no comma trimming here, so it must already be a clean list such as 12,34.
            string strURLRequest = mstrServerURL + "/api/conversations.json";
            // Get responce from server
            SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // The huddle is created synchronously, and the server text is returned for the caller
            // to read.
            strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            return strResult;
        }

        /// <summary>
        /// Desktop - Start Video call with the given conversation ID
        /// </summary>
        /// <param name="pconversationID">Conversation ID</param>
        /// <returns>Server response</returns>
        public string StartHuddleConversationWithID(string pconversationID)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            string strRequest = string.Empty;
            // Sends a GET with an empty body to /api/huddles/{id}/start.json; the id goes into the
            // path without encoding.
            string strURLRequest = mstrServerURL + "/api/huddles/" + pconversationID + "/start.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            strResult = objMangoReqWrap.GetResponse(GET_METHOD, strRequest, out serverError);
            return strResult;
        }

        #endregion

        #region Conversations - Edit Conversation

        /// <summary>
        /// Desktop - Rename converstaion
        /// </summary>
        /// <param name="pconversationID">coversation id</param>
        /// <param name="strNewName">Name</param>
        /// <returns>Server response</returns>
        public string renameConversation(string pconversationID, string strNewName)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            // The escaped name is sent inside a group object to the groups rename endpoint. The
            // conversation id travels in the body rather than in the URL.
            string strRequest = "{\"ms_request\":{\"group\":{\"name\":\"" + JsonStringValue(strNewName) + "\",\"convId\":\" " + JsonStringValue(pconversationID) + "\"}}}";
            string strURLRequest = mstrServerURL + "/api/groups/rename.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            return strResult;
        }

        /// <summary>
        /// Desktop - Add / Remove member for converstaion
        /// </summary>
        /// <param name="pconversationID">coversation id</param>
        /// <param name="pAddMemberIDs">Members to Add</param>
        /// <param name="pAddMemberEmailIDs">Members to Add</param>
        /// <param name="pRemoveMemberIDs">Members to remove</param>
        /// <returns>Server response</returns>
        public string AddRemoveMembersToConversation(string pconversationID, string pAddMemberIDs, string pAddMemberEmailIDs, string pRemoveMemberIDs)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            // All three lists go between brackets without escaping or trimming, so an empty string
            // gives an empty array. Adding only user 7 sends [7], [] and [].
            string strRequest = "{\"ms_request\":{\"conversation\":{\"add_member_ids\":[" + pAddMemberIDs +
                                "], \"member_email_ids\":[" + pAddMemberEmailIDs + "], \"remove_member_ids\":[" + pRemoveMemberIDs + "]}}}";
            // The conversation id selects the manage endpoint, which MemberAdminRightsChanges also
            // uses.
            string strURLRequest = mstrServerURL + "/api/conversations/" + pconversationID + "/manage.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            return strResult;
        }

        /// <summary>
        /// Desktop - Make admin / remove admin
        /// </summary>
        /// <param name="pconversationID">Conversation id</param>
        /// <param name="UserId">User id</param>
        /// <param name="UserRole">Role</param>
        /// <returns></returns>
        public string MemberAdminRightsChanges(string pconversationID, string UserId, string UserRole)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            // The three member arrays are left empty, so in this manage request only
            // team_admin_action carries data: the escaped user id and role.
            string strRequest = "{\"ms_request\":{\"conversation\":{\"add_member_ids\":[" + string.Empty +
                                "], \"member_email_ids\":[" + string.Empty + "], \"remove_member_ids\":[" + string.Empty + "], \"team_admin_action\":{\"user_id\": \"" + JsonStringValue(UserId) + "\",\"user_type\": \"" + JsonStringValue(UserRole) + "\"}}}}";
            string strURLRequest = mstrServerURL + "/api/conversations/" + pconversationID + "/manage.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            return strResult;
        }

        /// <summary>
        /// Desktop - Get member add remove setting
        /// </summary>
        /// <param name="pconversationID">Conversation id</param>
        /// <returns></returns>
        public string GetMemberInviteSetting(string pconversationID)
        {
            // Create request instance
            SoldaFenWrapper objMangoReqWrap;
            // Create responce variable
            string strResult = string.Empty;
            // Web server URL
            string strURLRequest = mstrServerURL + "/api/conversations/" + pconversationID + "/settings.json";
            // Request
            string strRequest = string.Empty;
            // Settings are read with a synchronous GET that has an empty body, and the reply is
            // returned unparsed.
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // Call web service
            strResult = objMangoReqWrap.GetResponse(GET_METHOD, strRequest, out serverError);
            return strResult;        
        }

        /// <summary>
        /// Desktop -Update conv setting as setting
        /// </summary>
        /// <param name="pconversationID">conversation id</param>
        /// <param name="setting">setting</param>
        /// <returns></returns>
        internal string SetIMSetting(string pconversationID, string setting, string GroupAddMemver, string GroupViewMemver)
        {
            // Create request instance
            SoldaFenWrapper objMangoReqWrap;
            // Request
            string strRequest = "{\"ms_request\":{\"conversation\":{\"im_permission\":\"" + JsonStringValue(setting) + "\",\"other_member_invite\":\"" + JsonStringValue(GroupAddMemver) + "\",\"can_view_member\":\"" + JsonStringValue(GroupViewMemver) + "\"}}}";
            // Web server URL
            string strURLRequest = mstrServerURL + "/api/conversations/" + pconversationID + ".json";
            // A PUT to the conversation resource sends message permission, invite permission and
            // member visibility together. PutIAddMemberSetting uses the same URL.
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            string strResult = objMangoReqWrap.GetResponse(PUT_METHOD, strRequest, out serverError);
            // Call web service
            return strResult;
        }

        /// <summary>
        /// Desktop - Update IAddMember Setting
        /// </summary>
        /// <param name="pconversationID">conversation id</param>
        /// <param name="setting">setting</param>
        /// <returns></returns>
        public string PutIAddMemberSetting(string pconversationID, string setting)
        {
            // Create request instance
            SoldaFenWrapper objMangoReqWrap;
            // Request
            string strRequest = "{\"ms_request\":{\"conversation\":{\"other_member_invite\":\"" + JsonStringValue(setting) + "\"}}}";
            // Web server URL
            string strURLRequest = mstrServerURL + "/api/conversations/" + pconversationID + ".json";
            // The body holds only other_member_invite, so this PUT sends one field of the
            // conversation object instead of the three that SetIMSetting sends.
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            string strResult = objMangoReqWrap.GetResponse(PUT_METHOD, strRequest, out serverError);
            // Call web service
            return strResult;
        }


        /// <summary>
        /// Leave conversation
        /// </summary>
        /// <param name="pconversationID"></param>
        /// <returns></returns>
        public string leaveConversation(string pconversationID)
        {
            // Create request instance
            SoldaFenWrapper objMangoReqWrap;
            // Create responce variable
            string strResult = string.Empty;
            // Web server URL
            string strURLRequest = mstrServerURL + "/api/conversations/" + pconversationID + "/leave.json";
            // Request
            string strRequest = string.Empty;
            // Leaving uses the DELETE verb on the leave endpoint, with an empty body.
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // Call web service
            strResult = objMangoReqWrap.GetResponse(DELETE, strRequest, out serverError);
            return strResult;
        }

        #endregion

         /// <summary>
        /// Get online colleagues list
        /// </summary>
        /// <returns>Server response</returns>
        public string getOnlineColleaguesListForOfficeChat()
        {
            // Create request instance
            SoldaFenWrapper objMangoReqWrap;
            // Create responce variable
            string strResult = string.Empty;
            string strURLRequest = string.Empty;
            // Web server URL
            strURLRequest = mstrServerURL + "/api/conversations/get_teams_colleagues.json";
            // Request
            string strRequest = string.Empty;
            // This overload queues the GET as ETransGetAdhocList and returns string.Empty. The
            // pstrCookie overload below performs the same GET synchronously and returns the reply.
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // Call web service
            objMangoReqWrap.GetResponseUsingQueue(GET_METHOD, strRequest, serverError, TransactionType.ETransGetAdhocList,false);
            // Set responce
            return string.Empty;
        }

         /// <summary>
         /// Get online colleagues list
         /// </summary>
         /// <returns>Server response</returns>
         public string getOnlineColleaguesListForOfficeChat(string pstrCookie)
         {
             // Create request instance
             SoldaFenWrapper objMangoReqWrap;
             // Create responce variable
             string strResult = string.Empty;
             string strURLRequest = string.Empty;
             // Web server URL
             strURLRequest = mstrServerURL + "/api/conversations/get_teams_colleagues.json";
             // Request
             string strRequest = string.Empty;
             // Same URL and verb as the parameterless overload, but the server text comes back
             // directly.
             objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
             objMangoReqWrap.mstrFormName = FormName;
             // Call web service
             strResult = objMangoReqWrap.GetResponse(GET_METHOD, strRequest, out serverError);
             // Set responce
             return strResult;
         }

        /// <summary>
        /// Mute conversation
        /// </summary>
        /// <param name="id"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public string SetMuteConvo(string id, string startTime, string endTime, string offset)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            // Start time, end time and time-zone offset are escaped and sent as strings; their
            // format is not checked here.
            string strRequest = "{\"ms_request\":{\"conversation\":{\"mute_start_time\":\"" + JsonStringValue(startTime) + "\",\"mute_end_time\":\"" + JsonStringValue(endTime) + "\",\"time_zone_offset\":\"" + JsonStringValue(offset) + "\"}}}";
            string strURLRequest = mstrServerURL + "/api/conversations/" + id + "/mute.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // Call web service
            // Add to Queue 
            objMangoReqWrap.GetResponseUsingQueue(POST_METHOD, strRequest, serverError, TransactionType.ETransMuteConversation,false);
            // The POST was queued as ETransMuteConversation, so strResult is still empty when it
            // is returned.
            return strResult;
        }

        /// <summary>
        /// Unmute conversation
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string SetUnMuteConvo(string id )
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            string strURLRequest = mstrServerURL + "/api/conversations/" + id + "/unmute.json";
            string strRequest = string.Empty;
            // Unlike muting, unmuting is a synchronous POST with an empty body, so this call
            // returns the server text.
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // Call web service
            strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            return strResult;
        }


        #region Folder Sync Section

        /// <summary>
        /// GetFolderSyncList
        /// </summary>
        /// <param name="screenName"></param>
        /// <param name="FolderPath"></param>
        /// <returns></returns>
        public string GetFolderSyncList(string screenName,string FolderPath="")
        {
            string strResult = string.Empty;

            // Create request instance
            SoldaFenWrapper objMangoReqWrap;
            string strURLRequest = string.Empty;
            string strRequest = string.Empty;

            // Check Folder path is empty
            if (string.IsNullOrEmpty(FolderPath))
            {
                // With no FolderPath, the sync folder list comes from /folderSyncList and the
                // request has no body.
                strURLRequest = mstrServerURL + "/folderSyncList";
                strRequest = string.Empty;
            }
            else
            {
                // Get Encoded path here
                FolderPath = Helper.GetEncodedSpecialCharactersString(FolderPath);
                // Otherwise the encoded path is appended directly to the WebDAV root, so
                // FolderPath needs its leading slash: "/Docs" gives .../remote.php/webdav/Docs.
                strURLRequest = mstrServerURL + "/fenrodorsync/remote.php/webdav" + FolderPath;
                // The XML body is a WebDAV PROPFIND that asks only for each resource's
                // resourcetype, the property that tells collections apart from plain resources.
                strRequest = "<?xml version=\"1.0\" ?>\n<d:propfind xmlns:d=\"DAV:\" xmlns:oc=\"http://owncloud.org/ns\">\n<d:prop>\n<d:resourcetype xmlns:d=\"DAV:\"/>\n</d:prop>\n</d:propfind>\n";
            }
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;

            #region Variables
           
            // ETransGetFolderSyncListIfZero applies to any screen name other than the three
            // matched below. Matching is exact and case-sensitive, and a null screenName throws.
            TransactionType transType = TransactionType.ETransGetFolderSyncListIfZero;
            if (screenName.Equals("PROPFINDRequest"))
            {
                transType = TransactionType.ETransPROPFINDRequest;
            }
            else if (screenName.Equals("CreateSyncFolderListForExplorerOperation"))
            {
                transType = TransactionType.ETransGetFolderSyncList;
            }
            else if (screenName.Equals("setupwindow"))
            {
                transType = TransactionType.ETransGetFolderSyncListSetup;
            }
            #endregion

            // Now invoke API
            if (TransactionType.ETransPROPFINDRequest == transType)
            {
                // Only the PROPFIND and explorer-operation types run synchronously and return
                // text. Every other type is queued and the method returns string.Empty; for
                // example, "setupwindow" queues a GET as ETransGetFolderSyncListSetup.
                strResult = objMangoReqWrap.GetResponse(PROPFIND, strRequest, out serverError);
            }
            else if (TransactionType.ETransGetFolderSyncList == transType)
            {
                strResult = objMangoReqWrap.GetResponse(GET_METHOD, strRequest, out serverError);
            }
            else
            {
                // Get Responce using queue
                objMangoReqWrap.GetResponseUsingQueue(GET_METHOD, strRequest, serverError, transType, false);
            }
            // Call web service
            return strResult;
        }

         /// <summary>
        /// Call Link sync API
        /// </summary>
        /// <param name="syncUniqueId"></param>
        /// <param name="screenName"></param>
        /// <returns></returns>
         public string CallLinkSyncApi(string syncUniqueId, string screenName)
         {
             string strURLRequest = string.Format("{0}/api/sync_users/link.json",
                                                   mstrServerURL);
             // Create request instance
             SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
             objMangoReqWrap.mstrFormName = FormName;

             // Doubled braces are literal in string.Format, so the body comes out as
             // {"ms_request":{"sync_user":{"name":"...","unique_id":"..."}}}. name carries the
             // escaped Constants.COMPUTER_NAME.
             string strRequest = string.Format(
                 "{{\"ms_request\":{{\"sync_user\":{{\"name\":\"{0}\",\"unique_id\":\"{1}\"}}}}}}",
                 JsonStringValue(Constants.COMPUTER_NAME), JsonStringValue(syncUniqueId));

             // ETransReLinkSync is the default, while "SyncSummary" and "SyncSetup" select their
             // own types. The POST is queued, so this method always returns string.Empty.
             TransactionType transType = TransactionType.ETransReLinkSync;
             if (screenName.Equals("SyncSummary"))
             {
                 transType = TransactionType.ETransLinkSyncSummary;
             }
             else if (screenName.Equals("SyncSetup"))
             {
                 transType = TransactionType.ETransLinkSyncSetup;
             }
             // Get Responce using queue
             objMangoReqWrap.GetResponseUsingQueue(POST_METHOD, strRequest, serverError, transType, false);

             return string.Empty;
         }

         /// <summary>
         /// UnLink Sync
         /// </summary>
         /// <param name="syncUniqueId"></param>
         /// <param name="screenName"></param>
         /// <returns></returns>
        public string CallUnLinkSyncApi(string syncUniqueId, string screenName, object windowObject)
         {
             string strURLRequest = string.Format("{0}/api/sync_users/unlink.json",
                                                   mstrServerURL);
             // Get responce from server
             SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
             objMangoReqWrap.mstrFormName = FormName;
             // associateObject is set only when a window object is passed. With null, it keeps
             // whatever value GetInstance left on the wrapper.
             if (windowObject != null)
             {
                 objMangoReqWrap.associateObject = windowObject;    
             }

             // Only "ReLinkCase" switches to ETransUnLinkReSync. The body that follows has the
             // same shape as the link request.
             TransactionType transType = TransactionType.ETransUnLinkSync;
             if (screenName.Equals("ReLinkCase"))
             {
                 transType = TransactionType.ETransUnLinkReSync;
             }

             string strRequest = string.Format(
                 "{{\"ms_request\":{{\"sync_user\":{{\"name\":\"{0}\",\"unique_id\":\"{1}\"}}}}}}",
                 JsonStringValue(Constants.COMPUTER_NAME), JsonStringValue(syncUniqueId));
             // Get Responce using queue
             objMangoReqWrap.GetResponseUsingQueue(POST_METHOD, strRequest, serverError, transType,false);

             return string.Empty;
         }

        /// <summary>
        /// Call to check Upgrade Enterprise
        /// </summary>
        /// <param name="windowObject"></param>
        /// <returns></returns>
        public string callUpgradeToEnterpriseAPI(object windowObject)
        {
            string strResult = string.Empty;

            // Create request instance
            SoldaFenWrapper objMangoReqWrap;
            string strURLRequest = mstrServerURL + "/api/domain/can_upgrade.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // windowObject is attached unconditionally here, null included, before the GET is
            // queued as ETransUpgradeToEnterprise.
            objMangoReqWrap.associateObject = windowObject;

            // Request
            string strRequest = string.Empty;

            // Get Responce using queue
            objMangoReqWrap.GetResponseUsingQueue(GET_METHOD, strRequest, serverError, TransactionType.ETransUpgradeToEnterprise,false);

            return string.Empty;
        }

        /// <summary>
        /// Get User information to open chat
        /// </summary>
        /// <param name="pstrUserID"></param>
        /// <param name="pblnFlag"></param>
        /// <returns></returns>
        public string GetUserInfo(string pstrUserID, bool pblnFlag)
        {
            // Create response instance
            SoldaFenWrapper objMangoReqWrap;
            // Create url variable
            string strURLRequest = string.Empty;
            // The path is built as a relative string and joined to mstrServerURL in the
            // GetInstance call. pstrUserID goes into the query without encoding, so id 42 gives
            // /api/users/show_user.json?id=42.
            strURLRequest = string.Format("/api/users/show_user.json?id={0}", pstrUserID);
            string strRequest = string.Empty;
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, mstrServerURL + strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // Get Responce using queue
            objMangoReqWrap.GetResponseUsingQueue(GET_METHOD, strRequest, serverError, TransactionType.ETransGetProfileInfo,false);

            // Call web service
            return string.Empty;
        }

        /// <summary>
        /// SetUserState
        /// </summary>
        /// <param name="id"></param>
        /// <param name="userState"></param>
        /// <param name="pflag"></param>
        /// <returns></returns>
        public string SetUserState(string id, string userState, bool pflag)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            // Add state parameter
            string strURLRequest = mstrServerURL + "/api/users/change_user_state.json" + "?user_ids=" + id + "&new_state=" + userState;
            string strRequest = string.Empty;
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName=FormName;
            // pflag is copied to the wrapper's updateUI before the request is queued as
            // ETransSetUserState. strResult stays empty.
            objMangoReqWrap.updateUI = pflag;
            // Add to queue
            // Call web service            
            objMangoReqWrap.GetResponseUsingQueue(PUT_METHOD, strRequest, serverError, TransactionType.ETransSetUserState,false);
            return strResult;
        }

        #endregion

        /// <summary>
        /// Get token to make a video call
        /// </summary>
        /// <returns>Token</returns>
        internal string GetToken()
        {
            string strResult = string.Empty;
            // Create request instance
            SoldaFenWrapper objMangoReqWrap;
            // API for Token
            string strURLRequest = mstrServerURL + "/api/get_twilio_token.json";
            // A synchronous GET with no body; the token response comes back as raw text for the
            // caller to parse.
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // Call web service
            strResult = objMangoReqWrap.GetResponse(GET_METHOD, string.Empty, out serverError);
            return strResult;
        }

        /// <summary>
        /// Get Attachment URL
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal string GetAttachmentURL(string id)
        {
            string strResult = string.Empty;
            // Create request instance
            SoldaFenWrapper objMangoReqWrap;
            // Request for attachment view URL
            string strURLRequest = mstrServerURL + "/api/files/" + id + "/get_box_view_url.json";
            // The file id goes into the path of the request for the view URL, and the reply is
            // returned unparsed.
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            strResult = objMangoReqWrap.GetResponse(GET_METHOD, string.Empty, out serverError);
            return strResult;
        }

        /// <summary>
        /// Delete chat message
        /// </summary>
        /// <param name="pstrmessageID"></param>
        /// <param name="Conv_id"></param>
        /// <returns></returns>
        public string DeleteChatMessage(string pstrmessageID, string Conv_id)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            // msg_id is inserted without quotes, so pstrmessageID must be a JSON number literal
            // such as 981. Anything non-numeric leaves the body without a valid msg_id value.
            string strRequest = "{\"ms_request\":{\"conversation\":{\"msg_id\":" + pstrmessageID + "}}}";
             string strURLRequest = mstrServerURL + "/api/conversations/" + Conv_id + "/delete_conv_msg.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            return strResult;
        }

        /// <summary>
        /// Desktop - Delete chat messages
        /// </summary>
        /// <param name="pstrmessageID">messageIDs</param>
        /// <param name="Conv_id">conv_id</param>
        /// <returns></returns>
        public string DeleteChatMessages(string pstrmessageID, string Conv_id)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            // Here msg_id is an array, so pstrmessageID is a comma-separated list such as 981,982,
            // and the endpoint is the plural delete_conv_msgs.
            string strRequest = "{\"ms_request\":{\"conversation\":{\"msg_id\":[" + pstrmessageID + "]}}}";
            string strURLRequest = mstrServerURL + "/api/conversations/" + Conv_id + "/delete_conv_msgs.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            return strResult;
        }

        /// <summary>
        /// Delete chat message
        /// </summary>
        /// <param name="pstrmessageID"></param>
        /// <param name="Conv_id"></param>
        /// <returns></returns>
        public string DeleteChatMessage(string pstrmessageID, string Conv_id , object sendChatControl, object  messageData)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            // Same body and endpoint as the two-argument DeleteChatMessage, but this call is
            // queued instead of waited on.
            string strRequest = "{\"ms_request\":{\"conversation\":{\"msg_id\":" + pstrmessageID + "}}}";
            string strURLRequest = mstrServerURL + "/api/conversations/" + Conv_id + "/delete_conv_msg.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // sendChatControl and messageData go onto the wrapper as associateObject and
            // associateObject1 for the queued ETransDeleteMessage transaction. The method then
            // returns string.Empty.
            objMangoReqWrap.associateObject = sendChatControl;
            objMangoReqWrap.associateObject1 = messageData;
            objMangoReqWrap.GetResponseUsingQueue(POST_METHOD,strRequest,serverError,TransactionType.ETransDeleteMessage,false);
            return  strResult;
        }
        /// <summary>
        /// Delete conversation
        /// </summary>
        /// <returns></returns>
        public string DeleteConversation(string Conv_id)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            // Deletion targets the teams resource with the DELETE verb and an empty body, using
            // the conversation id as the path segment.
            string strURLRequest = mstrServerURL + "/api/teams/" + Conv_id + ".json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            strResult = objMangoReqWrap.GetResponse(DELETE, string.Empty, out serverError);
            return strResult;
        }

        /// <summary>
        /// Get team integration
        /// </summary>
        /// <param name="Conv_id"></param>
        /// <returns></returns>
        public string GetIntegrations(string Conv_id)
        {
            // Create responce variable
            string strResult = string.Empty;
            SoldaFenWrapper objMangoReqWrap;
            string strURLRequest = mstrServerURL + "/api/conversations/" + Conv_id + "/integrations.json";
            objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // A synchronous GET of the conversation's integrations; the text is returned unparsed.
            strResult = objMangoReqWrap.GetResponse(GET_METHOD, string.Empty, out serverError);
            return strResult;
        }

        /// <summary>
        /// Get Acknowledged Message
        /// </summary>
        /// <param name="messageId">messageID</param>
        /// <returns></returns>
        public string GetAcknowledgedMessage(string messageId)
        {

            // Create URL
            string strURLRequest = mstrServerURL + "/api/workflows/acknowledge_message.json";
            // initials is sent as an empty string. GetAcknowledgedMessageForInitials sends the
            // same body with the caller's escaped initials.
            string strRequest = "{\"ms_request\":{\"conversation_msg_id\": \"" + JsonStringValue(messageId) + "\", \"initials\": \"\"}}";
                // Create http web request
            SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            string responce  = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);

            return responce;

        }

        /// <summary>
        /// Get Acknowledged Message
        /// </summary>
        /// <param name="messageId">messageID</param>
        /// <param name="initials">Initials to avoid repetitive entry</param>
        /// <returns></returns>
        public string GetAcknowledgedMessageForInitials(string messageId, string initials)
        {

            // Create URL
            string strURLRequest = mstrServerURL + "/api/workflows/acknowledge_message.json";
            string strRequest = "{\"ms_request\":{\"conversation_msg_id\": \"" + JsonStringValue(messageId) + "\", \"initials\": \"" + JsonStringValue(initials) + "\"}}";
            // Create http web request
            SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // Same endpoint and verb as GetAcknowledgedMessage; only the initials field differs.
            string responce = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);

            return responce;

        }

         /// <summary>
        /// Get Acknowledged report
        /// </summary>
        /// <param name="messageId">messageID</param>
        /// <returns></returns>
        public string GetAcknowledgementReport(string messageId)
        {

            // Create URL
            string strURLRequest = mstrServerURL + "/api/workflows/get_acknowledge_report.json" + "?conversation_msg_id=" + messageId;
            // The message id goes into the query string without encoding, and the GET carries no
            // body. The reply is returned directly.
            string strRequest = string.Empty;
            // Create http web request
            SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            string responce = objMangoReqWrap.GetResponse(GET_METHOD, strRequest, out serverError);

            return responce;

        }

        /// <summary>
        /// Get Acknowledged report
        /// </summary>
        /// <param name="messageId">messageID</param>
        /// <returns></returns>
        public string GetAcknowledgementReport(string messageId, object UIObject, string screenName)
        {

            // Create URL
            string strURLRequest = mstrServerURL + "/api/workflows/get_acknowledge_report.json" + "?conversation_msg_id=" + messageId;
            string strRequest = string.Empty;
            // Create http web request
            SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            // UIObject is attached to the wrapper. "ReceiveControl" selects
            // ETransReceiveAckMessageReport, and any other screen name selects
            // ETransSendAckMessageReport.
            objMangoReqWrap.associateObject = UIObject;
            TransactionType transType = TransactionType.ETransSendAckMessageReport;
            if (screenName.Equals("ReceiveControl"))
            {
                transType = TransactionType.ETransReceiveAckMessageReport;
            }
            // Get Responce using queue
            objMangoReqWrap.GetResponseUsingQueue(GET_METHOD, strRequest, serverError, transType,false);

            // Set result responce is empty
            return string.Empty;
        }

        /// <summary>
        /// Get User Level and Points
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        public string GetProfileLevelsAndPointsData(string userId, bool group)
        {
            // userId goes into the query without encoding. Because the GET is queued as
            // ETransGetProfileLevelsAndPointsData, the method returns string.Empty.
            string strURLRequest = mstrServerURL + "/api/levels/points.json" + "?user_id=" + userId;
            string strRequest = string.Empty;
            SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            objMangoReqWrap.GetResponseUsingQueue(GET_METHOD, strRequest, serverError, TransactionType.ETransGetProfileLevelsAndPointsData,false);

            return string.Empty;
        }

        /// <summary>
        /// Fetches the inbox conversation list synchronously. Without minvalUpdatedAt, the first 50
        /// conversations are requested with ?limit=50. With a value X, ?updated_from=X replaces the
        /// limit, giving .../conversations.json?updated_from=X.
        /// </summary>
        public string GetInboxData(string minvalUpdatedAt="", bool Unread = false)
        {
            // Create URL
            string strURLRequest =  string.IsNullOrEmpty(minvalUpdatedAt) ? mstrServerURL + "/api/conversations.json" + "?limit=50" : mstrServerURL + "/api/conversations.json" + "?updated_from=" + minvalUpdatedAt;
            // Unread replaces the URL built above with the unread.json path, using the same choice
            // between limit and updated_from.
            if(Unread){
                strURLRequest = string.IsNullOrEmpty(minvalUpdatedAt) ? mstrServerURL + "/api/conversations/unread.json" + "?limit=50" : mstrServerURL + "/api/conversations/unread.json" + "?updated_from=" + minvalUpdatedAt;
            }

            string strRequest = string.Empty;
            // Create http web request
            SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            string responce = objMangoReqWrap.GetResponse(GET_METHOD, strRequest, out serverError);

            return responce;
        }

        /// <summary>
        /// Sending Request to the domain admin to approve the user request to joint into his domain.
        /// </summary>
        /// <param name="emailId"></param>
        /// <returns></returns>
        public string SendRequestTo_Join_Admin(string emailId,string domain)
        {
            string strResult = "";
            try
            {    
                // The email is escaped, and api_key is a fixed literal. Doubled braces produce
                // {"ms_request":{"email":"...","api_key":"..."}}.
                string strRequest = string.Format("{{\"ms_request\":{{\"email\":\"{0}\",\"api_key\":\"{1}\"}}}}", JsonStringValue(emailId), "OfficeChat");
                // Send request
                string strUrlRequest = mstrServerURL + "/api/domain/signup/join_domain.json";
                if (domain != string.Empty)
                {
                    strUrlRequest = "https://" + domain + "/api/domain/signup/join_domain.json";
                }
                SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strUrlRequest);
                objMangoReqWrap.mstrFormName = FormName;
                // The reply is trimmed before it is stored and returned.
                strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError).Trim();
                
            }
            catch (Exception exception)
            {
                // strResult is assigned only after GetResponse and Trim both succeed, so inside
                // this catch it is normally still empty. The new exception then takes the original
                // message and keeps the original as its InnerException.
                if (string.IsNullOrEmpty(strResult))
                {
                    strResult = exception.Message;
                }
                throw new Exception(strResult, exception);
            }
            return strResult;
        }

        /// <summary>
        /// Requests a password reset for the escaped email. A null or empty email returns "" at
        /// once without contacting the server; otherwise the text of the synchronous POST is
        /// returned.
        /// </summary>
        public string ForgotPassword(string pstrCookie, string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return "";
            }
            string strRequest = "{\"ms_request\":{\"user\":{\"email\":\"" + JsonStringValue(email) + "\",\"api_key\":\"OfficeChat\"}}}";
            string strURLRequest = mstrServerURL + "/api/forgot_password.json";

            SoldaFenWrapper objMangoReqWrap = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURLRequest);
            objMangoReqWrap.mstrFormName = FormName;
            string strResult = objMangoReqWrap.GetResponse(POST_METHOD, strRequest, out serverError);
            return strResult;
        }

        /// <summary>
        /// Escape text for use inside a JSON string literal
        /// </summary>
        /// <param name="value">Text value</param>
        /// <returns>Escaped text</returns>
        private static string JsonStringValue(string value)
        {
            // Null and empty input come back unchanged. A returned null then concatenates as
            // nothing, so callers emit "" for it.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // The capacity starts at the input length, since escaping can only lengthen the
            // output.
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                // Quote and backslash must be escaped, or they would end or break the surrounding
                // JSON string. Common control characters get their short escapes, so say "hi"
                // followed by a newline becomes say \"hi\"\n.
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
