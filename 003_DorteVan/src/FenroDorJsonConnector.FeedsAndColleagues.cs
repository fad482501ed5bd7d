namespace DorteVan
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Management;
    using System.Text;

    using FenroDorCommons.Interfaces;
    using SeldaTra;

    #endregion

    /// <summary>
    /// FenroDorJsonConnector class implements the communication Interface. It takes care of incoming request objects and creates to appropriate SoldaFenWrapper object. 
    /// Also whenevr event for response is raised from SoldaFenWrapper, it passes down the notification to its caller.
    /// </summary>
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        #region Methods and EventHandlers
        /// <summary>
        /// Queues a request for the primary (feed_status_type=P) unread notifications and always
        /// returns an empty string. The data arrives through the response queue. msg_limit=300 goes
        /// with every page, and the first page sends no limit.
        /// </summary>
        public String getPrimaryUnreadFeedList(string pstrOffset, string updated_at)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            // A null offset passes this test and then throws NullReferenceException at
            // pstrOffset.ToString(), so the first page needs string.Empty. Here only the empty
            // string selects the first page. "0" is sent as offset=0 with updated_from, which
            // differs from the read lists.
            if (pstrOffset == string.Empty)
            {
                url = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=P&msg_limit=300";
            }
            else
            {
                // An offset of exactly "10" drops limit=50 but keeps offset and updated_from. Any
                // other non-empty offset also sends limit=50. The test compares strings, so "010"
                // takes the limit=50 branch.
                if (pstrOffset.ToString() != "10")
                {
                    // updated_at is appended as given. A null value concatenates as nothing and
                    // gives "...&updated_from=".
                    url = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=P&offset=" + pstrOffset + "&limit=50&msg_limit=300&updated_from=" + updated_at;
                }
                else
                {
                    url = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=P&offset=" + pstrOffset + "&msg_limit=300&updated_from=" + updated_at;
                }
            }
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.strOffsetValue = pstrOffset;
            
            // Returns before the server answers. The result is routed by
            // ETransNotificationUnReadFeedList, which the secondary unread list shares.
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransNotificationUnReadFeedList,false);
            return response;
        }

        /// <summary>
        /// Method to get the Primary Read Feed List
        /// </summary>
        /// <param name="pstrOffset"></param>
        /// <param name="updated_at"></param>
        /// <param name="pblnupdateUI"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public String getPrimaryReadFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            // Both empty and "0" mean the first page. That URL has no offset or updated_from, so
            // updated_at is ignored.
            if (pstrOffset == string.Empty || pstrOffset == "0")
            {
                url = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=P&limit=50";
            }
            else
            {
                // Same offset rule as the unread lists: "10" is sent without limit=50.
                if (pstrOffset.ToString() != "10")
                {
                    url = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=P&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
                }
                else
                {
                    url = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=P&offset=" + pstrOffset + "&updated_from=" + updated_at;
                }
            }
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // updateUI and strUpdated_at travel on the request object next to the offset. The
            // unread lists set neither.
            request.updateUI = pblnupdateUI;
            request.strOffsetValue = pstrOffset;
            request.strUpdated_at = updated_at;
            
            // The read, mention, direct-message and pinned lists all use
            // ETransNotificationFeedList. Only the URL and the fields set on the request tell them
            // apart.
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransNotificationFeedList, false);
            return response;
        }


        /// <summary>
        /// Method to get the Secondary Unread Feed List
        /// </summary>
        /// <param name="pstrOffset"></param>
        /// <param name="updated_at"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public String getSecondaryUnreadFeedList(string pstrOffset, string updated_at)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            if (pstrOffset == string.Empty)
            {
                // Unlike the primary unread first page, this first page also sends limit=50.
                url = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=S&msg_limit=300&limit=50";
            }
            else
            {
                if (pstrOffset.ToString() != "10")
                {
                    url = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=S&offset=" + pstrOffset + "&limit=50&msg_limit=300&updated_from=" + updated_at;
                }
                else
                {
                    url = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=S&offset=" + pstrOffset + "&msg_limit=300&updated_from=" + updated_at;
                }
            }
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.strOffsetValue = pstrOffset;
            
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransNotificationUnReadFeedList, false);
            return response;
        }

        /// <summary>
        /// Method to get the Secondary Read Feed List
        /// </summary>
        /// <param name="pstrOffset"></param>
        /// <param name="updated_at"></param>
        /// <param name="pblnupdateUI"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public String getSecondaryReadFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            if (pstrOffset == string.Empty || pstrOffset == "0")
            {
                url = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=S&limit=50";
            }
            else
            {
                if (pstrOffset.ToString() != "10")
                {
                    url = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=S&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
                }
                else
                {
                    url = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=S&offset=" + pstrOffset + "&updated_from=" + updated_at;
                }

            }
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.updateUI = pblnupdateUI;
            request.strOffsetValue = pstrOffset;
            request.strUpdated_at = updated_at;
            
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransNotificationFeedList, false);
            return response;
        }

        /// <summary>
        /// Method to get the Mentions Feed List
        /// </summary>
        /// <param name="pstrOffset"></param>
        /// <param name="updated_at"></param>
        /// <param name="pblnupdateUI"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public String getMentionsFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url= string.Empty;
            if (pstrOffset == string.Empty || pstrOffset == "0")
            {
                url = mstrServerURL + "/api/users/notifications/mentions.json?all_comments=N&limit=50";
            }
            else
            {
                // Same offset rules as the read lists: empty or "0" is the first page, and "10" is
                // sent without limit=50.
                if (pstrOffset.ToString() != "10")
                {
                    url = mstrServerURL + "/api/users/notifications/mentions.json?all_comments=N&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
                }
                else
                {
                    url = mstrServerURL + "/api/users/notifications/mentions.json?all_comments=N&offset=" + pstrOffset + "&updated_from=" + updated_at;
                }

            }
            string content = string.Empty; 
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.updateUI = pblnupdateUI;
            request.strOffsetValue = pstrOffset;
            request.strUpdated_at = updated_at;
            
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransNotificationFeedList, false);
            return response;
        }

        /// <summary>
        /// Method to get the Private Message Feed List
        /// </summary>
        /// <param name="pstrOffset"></param>
        /// <param name="updated_at"></param>
        /// <param name="pblnupdateUI"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public String getPrivateMessageFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            if (pstrOffset == string.Empty || pstrOffset == "0")
            {
                url = mstrServerURL + "/api/users/notifications/direct_messages.json?all_comments=N&limit=50";
            }
            else
            {
                if (pstrOffset.ToString() != "10")
                {
                    url = mstrServerURL + "/api/users/notifications/direct_messages.json?all_comments=N&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
                }
                else
                {
                    url = mstrServerURL + "/api/users/notifications/direct_messages.json?all_comments=N&offset=" + pstrOffset + "&updated_from=" + updated_at;
                }
            }
            string content = string.Empty; 
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.updateUI = pblnupdateUI;
            request.strOffsetValue = pstrOffset;
            request.strUpdated_at = updated_at;
            
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransNotificationFeedList, false);
            return response;
        }

        /// <summary>
        /// Method to get the Pinned Feed List
        /// </summary>
        /// <param name="pstrOffset"></param>
        /// <param name="updated_at"></param>
        /// <param name="pblnupdateUI"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public String getPinnedFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            if (pstrOffset == string.Empty || pstrOffset == "0")
            {
                url = mstrServerURL + "/api/users/notifications/pinned.json?all_comments=N&limit=50";
            }
            else
            {
                if (pstrOffset.ToString() != "10")
                {
                    url = mstrServerURL + "/api/users/notifications/pinned.json?all_comments=N&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
                }
                else
                {
                    url = mstrServerURL + "/api/users/notifications/pinned.json?all_comments=N&offset=" + pstrOffset + "&updated_from=" + updated_at;
                }
            }
            string content = string.Empty; 
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.updateUI = pblnupdateUI;
            request.strOffsetValue = pstrOffset;
            request.strUpdated_at = updated_at;
            
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransNotificationFeedList, false);
            return response;
        }

        /// <summary>
        /// Method to get MACAddress
        /// </summary>
        /// <returns>returns the MAC address of the first IP enabled adapter or empty string</returns>
        private string getMACAddress()
        {
            // Reads every adapter configuration through WMI. WMI exceptions are not caught here
            // and reach the caller. Returns string.Empty when no adapter is IP-enabled.
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            string MACAddress = string.Empty;
            foreach (ManagementObject mo in moc)
            {
                if (MACAddress == string.Empty) // only return MAC Address from first card
                {
                    if ((bool)mo["IPEnabled"] == true) MACAddress = mo["MacAddress"].ToString();
                }
                // Every object is disposed, including those after the match, so the loop keeps
                // running instead of breaking once an address is found.
                mo.Dispose();
            }
            return MACAddress;
        }

        /// <summary>
        /// Method to check for client updates
        /// </summary>
        /// <param name="pstrAppType"></param>
        /// <param name="pstrAppVersion"></param>
        /// <param name="pstrEmailID"></param>
        /// <param name="pstrdomainURL"></param>
        public void checkForClientUpdates(string pstrAppType, string pstrAppVersion, string pstrEmailID, string pstrdomainURL)
        {
            SoldaFenWrapper request;
            try
            {
                string content;
                string MacAddress = getMACAddress();
                // One retry only. If the second pass is also empty, no upgrade request is sent.
                if (MacAddress == string.Empty)
                {
                    MacAddress = getMACAddress();
                }
                bool blnunwantedinfo = true;
                // pstrAppType is not checked. If any of the other four values is empty, nothing is
                // sent and the PARAMETERMISSING path below is taken.
                if (MacAddress == string.Empty || pstrAppVersion == string.Empty || pstrEmailID == string.Empty || pstrdomainURL == string.Empty)
                {
                    blnunwantedinfo = false;
                }
                if (blnunwantedinfo)
                {
                    // The MAC is sent without separators, e.g. "00:1A:2B:3C:4D:5E" becomes
                    // "001A2B3C4D5E".
                    MacAddress = MacAddress.Replace(":", "");
                    string outLookPath = Helper.GetComponentPath("outlook.exe");
                    string productVersion = string.Empty;
                    // Major version 12 maps to Office 2007 and 11 to Office 2003. Every other
                    // value the helper returns, including 14 or 15, is reported as Office 2010.
                    if (Helper.GetMajorVersion(outLookPath) == 12)
                        productVersion = "Office 2007";
                    else if (Helper.GetMajorVersion(outLookPath) == 11)
                        productVersion = "Office 2003";
                    else
                        productVersion = "Office 2010";
                    string strLogURL2 = string.Empty;
                    if (mstrServerURL != string.Empty)
                        strLogURL2 = mstrServerURL + "/api/version/check_silent_upgrade.xml";
                    // Placeholders {0} to {6} follow the argument order of the Format call below.
                    // The values are inserted as given.
                    content = "<ms_request><check_for_upgrade><app_type>{0}</app_type><app_version>{1}</app_version><os_version>{2}</os_version><product_version>{3}</product_version><email_id>{4}</email_id><domain_url>{5}</domain_url><mac_id>{6}</mac_id></check_for_upgrade></ms_request>";
                    // Environment.OSVersion.ToString() yields text such as "Microsoft Windows NT
                    // 6.1.7601 Service Pack 1".
                    content = string.Format(content, pstrAppType, pstrAppVersion, Environment.OSVersion.ToString(), productVersion, pstrEmailID, pstrdomainURL, MacAddress);
                    request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strLogURL2);
                    // This body is XML sent by POST, unlike the JSON bodies elsewhere in this
                    // class. The answer returns as ETransClientUpgrade.
                    request.GetResponseUsingQueue(POST_METHOD, content, serverError, TransactionType.ETransClientUpgrade, false);
                }
                else
                {
                    // Builds a response locally so the upgrade listener still gets a callback.
                    // strVersionURL set to "PARAMETERMISSING" marks that nothing went to the
                    // server.
                    SoldaFen soldaFen = new SoldaFen(mstrServerURL, string.Empty, this);
                    RequestData request1 = new RequestData();
                    request1.strVersionURL = "PARAMETERMISSING";
                    soldaFen.requestData = request1;
                    RaiseClientUpgradeResponseEvent(soldaFen);
                }
                
            }
            catch (Exception ex)
            {
               
                // Errors, including WMI failures, are logged at INFO and swallowed. In that case
                // no upgrade event is raised at all.
                Helper.WriteToLogFile("Connector.cs - checkForClientUpdates " + ex.Message, LoggingLevel.INFO);
                                
            }
        }

        /// <summary>
        /// Method to follow / unfollow a colleague
        /// </summary>
        /// <param name="pstrUserID"></param>
        /// <param name="pblnFlag"></param>
        /// <param name="name"></param>
        /// <param name="screenName"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public String setFollowUnFollowFlag(string pstrUserID, bool pblnFlag, string name, string screenName)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            if (pblnFlag)
            {
                // true follows and false unfollows. Both routes take the same follower_id query.
                url = mstrServerURL +  "/follow?follower_id=" + pstrUserID;
            }
            else
            {
                url = mstrServerURL + "/unfollow?follower_id=" + pstrUserID;
            }
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // The display name travels on the request, not in the URL.
            request.FollowName = name;
            TransactionType transactionType=TransactionType.ETransFollowActionNotificationScreen;
            // screenName must not be null, because Equals is called on it. "ChatScreen" and
            // "ProfileScreen" get their own transaction types, and any other value uses the
            // notification-screen type.
            if (screenName.Equals("ChatScreen"))
            {
                transactionType = TransactionType.ETransFollowActionChatScreen;
            }
            else if (screenName.Equals("ProfileScreen"))
            {
                transactionType = TransactionType.ETransFollowActionProfileScreen;
            }
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, transactionType, false);
            return response;
        }


        /// <summary>
        /// Synchronous overload. It blocks on GetResponse and returns the body. The serverError
        /// field is overwritten by every synchronous call in this class.
        /// </summary>
        public String setFollowUnFollowFlag(string pstrUserID, bool pblnFlag)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            if (pblnFlag)
            {
                url = mstrServerURL + "/follow?follower_id=" + pstrUserID;
            }
            else
            {
                url = mstrServerURL + "/unfollow?follower_id=" + pstrUserID;
            }
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            response = request.GetResponse( GET_METHOD, content, out serverError, false);
            return response;
        }

        #region Posting new Items

        /// <summary>
        /// Method to post a new private message
        /// </summary>
        /// <param name="pstrAttachmentIDs"></param>
        /// <param name="pstrcomment"></param>
        /// <param name="GroupType"></param>
        /// <param name="pstrUSERSIds"></param>
        /// <param name="Privasytype"></param>
        /// <param name="isReadReceipt"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string postPrivateMessage(string pstrAttachmentIDs, string pstrcomment, string GroupType, string pstrUSERSIds, string Privasytype, string isReadReceipt)
        {
            string response = string.Empty;
            SoldaFenWrapper requestwithFiles;

            string content = string.Empty;
            // Backslashes are doubled first. Double quotes become the entity &#34; so the comment
            // cannot end the JSON string early. A Windows line break becomes the two characters
            // backslash and n, which JSON reads as a newline. A lone "\n" or "\r" is left as it is.
            pstrcomment = pstrcomment.Replace("\\", "\\\\");
            pstrcomment = pstrcomment.Replace("\"", "&#34;");
            pstrcomment = pstrcomment.Replace("\r\n", "\\n");

            if (pstrAttachmentIDs != string.Empty)
            {
                // Turns a comma list into quoted JSON items, e.g. "12,34" becomes "\"12\",\"34\""
                // and the array reads ["12","34"]. An empty string leaves the array as [].
                pstrAttachmentIDs = "\"" + pstrAttachmentIDs + "\"";
                pstrAttachmentIDs = pstrAttachmentIDs.Replace(",", "\",\"");
            }

            // pstrUSERSIds goes between the brackets as given, so the caller must format it as
            // JSON array items. isReadReceipt is lower-cased, so "True" from bool.ToString()
            // becomes "true". A null value throws.
            content = "{\"ms_request\":{\"feed\":{\"attachments\":[" + pstrAttachmentIDs + "],\"users\":[" + pstrUSERSIds + "],"
                        + "\"is_ack\":\"" + isReadReceipt.ToLower() + "\",\"feed_type\":\"direct\","
                        + "\"body\":\"" + pstrcomment + "\"}}}";

            if (content != string.Empty)
            {
                string url = mstrServerURL + "/api/feeds/direct_messages.json";
                requestwithFiles = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
                requestwithFiles.mstrFormName = FormName;
                requestwithFiles.GetResponseUsingQueue(POST_METHOD, content, serverError, TransactionType.ETransPostPrivateMessage, false);
                return response;
            }
            else { return string.Empty; }
        }

        /// <summary>
        /// Method to post a new status mesasge
        /// </summary>
        /// <param name="pstrAttachmentIDs"></param>
        /// <param name="pstrcomment"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string postNewFeed(string pstrAttachmentIDs, string pstrcomment)
        {
            string response = string.Empty;

            pstrcomment = pstrcomment.Replace("\\", "\\\\");
            pstrcomment = pstrcomment.Replace("\"", "&#34;");
            pstrcomment = pstrcomment.Replace("\r\n", "\\n");

            if (pstrAttachmentIDs != string.Empty)
            {
                pstrAttachmentIDs = "\"" + pstrAttachmentIDs + "\"";
                pstrAttachmentIDs = pstrAttachmentIDs.Replace(",", "\",\"");
            }

            SoldaFenWrapper requestwithFiles;
            // A plain status post with no is_ack, visibility or team_id. feed_type is always
            // "status".
            string content = "{\"ms_request\":{\"feed\":{\"body\":\"" + pstrcomment + "\",\"feed_type\":\"status\",\"attachments\":[" + pstrAttachmentIDs + "]}}}";

            string url = mstrServerURL + "/api/feeds.json";
            requestwithFiles = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            requestwithFiles.mstrFormName = FormName;
            requestwithFiles.GetResponseUsingQueue(POST_METHOD, content, serverError, TransactionType.ETransPostNewFeed, false);
            return response;
        }

        /// <summary>
        /// Method to post a new mesasge in a group or project
        /// </summary>
        /// <param name="pstrAttachmentIDs"></param>
        /// <param name="pstrcomment"></param>
        /// <param name="GroupType"></param>
        /// <param name="pstrProjorGroupIds"></param>
        /// <param name="Privasytype"></param>
        /// <param name="isReadReceipt"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string postNewFeed_grouporProj(string pstrAttachmentIDs, string pstrcomment, string GroupType, string pstrProjorGroupIds, string Privasytype, string isReadReceipt)
        {
            string response = string.Empty;
            SoldaFenWrapper requestwithFiles;
            string content = string.Empty;

            // Same escaping and attachment formatting as postPrivateMessage.
            pstrcomment = pstrcomment.Replace("\\", "\\\\");
            pstrcomment = pstrcomment.Replace("\"", "&#34;");
            pstrcomment = pstrcomment.Replace("\r\n", "\\n");

            if (pstrAttachmentIDs != string.Empty)
            {
                pstrAttachmentIDs = "\"" + pstrAttachmentIDs + "\"";
                pstrAttachmentIDs = pstrAttachmentIDs.Replace(",", "\",\"");
            }

            //Form required JSON object according to new API
            content = "{\"ms_request\":{\"feed\":{\"body\":\"" + pstrcomment + "\",\"feed_type\":\"" + GroupType + "\",\"platform\":\"W\",\"is_ack\":\"" + isReadReceipt.ToLower() + "\",\"visibility\":\"" + Privasytype + "\",\"team_id\":\"" + pstrProjorGroupIds + "\",\"attachments\":[" + pstrAttachmentIDs + "]}}}";

            if (content != string.Empty)
            {
                // Same endpoint as postNewFeed. feed_type, visibility and team_id in the body pick
                // the group or project. team_id is one quoted string, not an array.
                string url = mstrServerURL + "/api/feeds.json";
                requestwithFiles = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
                requestwithFiles.mstrFormName = FormName;
                requestwithFiles.GetResponseUsingQueue(POST_METHOD, content, serverError, TransactionType.ETransPostNewFeedInGroup, false);
                return response;
            }
            else { return string.Empty; }
        }
        #endregion

        /// <summary>
        /// Method to mark a notification message as read
        /// </summary>
        /// <param name="pstrfeedID"></param>
        /// <param name="screenName"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string markNotificationAsRead(string pstrfeedID, string screenName)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            // The id list goes in the query string of a PUT with an empty body.
            // "PopupControlScreen" selects a separate transaction type, so the popup's answer is
            // routed apart from the main list's.
            url = mstrServerURL + "/api/users/notifications/mark_as_read.json?ids=" + pstrfeedID;
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // The feed id is kept on the request as well as in the URL.
            request.strFeedIDForMarkRead = pstrfeedID;
            TransactionType transactionType = TransactionType.ETransMarkAsReadFeed;
            if (screenName.Equals("PopupControlScreen"))
            {
                transactionType = TransactionType.ETransMarkAsReadFeedFromPopup;
            }
            request.GetResponseUsingQueue(PUT_METHOD, content, serverError, transactionType, false);
            return response;
        }

        /// <summary>
        /// Method to mark a feed as read
        /// </summary>
        /// <param name="pstrfeedID"></param>
        /// <param name="screenName"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string markFeedAsRead(string pstrfeedID, string screenName)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            // Uses the v2 route with one feed id in the path, but the same transaction types as
            // markNotificationAsRead.
            url = mstrServerURL + "/api/v2/feeds/" + pstrfeedID + "/mark_feed_as_read.json";
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.strFeedIDForMarkRead = pstrfeedID;
            TransactionType transactionType = TransactionType.ETransMarkAsReadFeed;
            if (screenName.Equals("PopupControlScreen"))
            {
                transactionType = TransactionType.ETransMarkAsReadFeedFromPopup;
            }
            request.GetResponseUsingQueue(PUT_METHOD, content, serverError, transactionType, false);
            return response;
        }

        /// <summary>
        /// Method to mark all feeds as read
        /// </summary>
        /// <param name="pstrfeedIDs"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public String markAllFeedsAsRead(string pstrfeedIDs)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            // Sent as GET, while the single-item mark-as-read calls use PUT.
            url = mstrServerURL + "/api/feeds/mark_all_as_read.json?ids=" + pstrfeedIDs;
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.GetResponseUsingQueue( GET_METHOD, content, serverError, TransactionType.ETransMarkAllAsReadFeed, false);
            return response;
        }


        /// <summary>
        /// method to get the list of online colleagues
        /// </summary>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string getOnlineColleaguesList(string pdomainID)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            url = mstrServerURL + "/api/users/following.json";
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.GetResponseUsingQueue( GET_METHOD, content, serverError, TransactionType.ETransGetFollowerList, false);
            return response;
        }
        /// <summary>
        /// Synchronous counterpart with the same URL. It blocks and returns the response body.
        /// </summary>
        public string getOnlineColleaguesList(string pstrCookie, string pdomainID)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            url = mstrServerURL + "/api/users/following.json";
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            response = request.GetResponse(GET_METHOD, content, out serverError, false);
            return response;
        }

        /// <summary>
        /// method to get the whats new for chat
        /// </summary>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        /// 
        public string getWhatsNewChatList(string pdomainID, string LastTime)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            url = mstrServerURL + "/api/chats/whats_new.json?time=" + LastTime;
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.GetResponseUsingQueue( GET_METHOD, content, serverError, TransactionType.ETransWhatsNewChat, false);
            return response;
        }
        /// <summary>
        /// method to get the serach list of colleagues
        /// </summary>
        /// <param name="pstrSearchText"></param>
        /// <returns>returns the respsonse string on success or emoty string on failture</returns>
        public String getSearchColleaguesList(string pstrSearchText)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            url = mstrServerURL + "/api/users/colleagues.json?query=" + pstrSearchText;
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // Blocks until the server answers and returns the body directly.
            response = request.GetResponse(GET_METHOD, content, out serverError, false);
            return response;
        }

        /// <summary>
        /// method to get the serach list of colleagues
        /// </summary>
        /// <param name="pstrSearchText"></param>
        /// <param name="screenName"></param>
        /// <param name="associatedObject"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public String getSearchColleaguesList(string pstrSearchText,string screenName, object associatedObject = null)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            url = mstrServerURL + "/api/users/colleagues.json?query=" + pstrSearchText;
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            TransactionType transactionType = TransactionType.ETransSearchColleagueList;
            // The transaction type decides which screen's handler gets the results. Unknown names
            // use ETransSearchColleagueList, and a null screenName throws.
            if (screenName.Equals("ChatScreen"))
            {
                transactionType = TransactionType.ETransSearchColleagueListChatScreen;
            }
            else if (screenName.Equals("ComposeWindowScreen"))
            {
                transactionType = TransactionType.ETransSearchColleagueListComposeWindowScreen;
            }
            else if (screenName.Equals("ComposeTeamWindowScreen"))
            {
                transactionType = TransactionType.ETransSearchColleagueListComposeTeamWindowScreen;
            }
            else if (screenName.Equals("ShareFileScreen"))
            {
                transactionType = TransactionType.ETransSearchColleagueListShareFileScreen;
            }
            else if (screenName.Equals("RichTextBox"))
            {
                transactionType = TransactionType.ETransSearchColleagueListRichTextBoxScreen;
                // associatedObject is attached only in the RichTextBox case. Other screens drop
                // it.
                request.associateObject = associatedObject;
            }
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, transactionType, false);
            return response;
        }
        #region Document Service
        /// <summary>
        /// method to get the MLink for selected multiple file
        /// </summary>
        /// <param name="pstrFilePath"></param>
        /// <param name="openLink"></param>
        /// <param name="isFolder"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string getMLinkMultipleORSingle(string pstrFilePath, bool openLink, bool isFolder)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            // pstrFilePath must be the whole query string, parameter names included. getMLink adds
            // "path=" itself.
            url = mstrServerURL + "/api/files/get_mlink.json?" + pstrFilePath;
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // These two fields are reused to carry isFolder and openLink with the request.
            request.ISSearchCall = isFolder;
            request.updateUI = openLink;
            request.GetResponseUsingQueue( GET_METHOD, content, serverError, TransactionType.ETransGetMLinkSingle, false);
            return response;
        }

        /// <summary>
        /// method to get the MLink for selected file
        /// </summary>
        /// <param name="pstrFilePath"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string getMLink(string pstrFilePath)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            // The path is appended after "path=" exactly as given.
            url = mstrServerURL + "/api/files/get_mlink.json?path=" + pstrFilePath;
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransGetMLink, false);
            return response;
        }

        /// <summary>
        /// method to get the share permission list of a file
        /// </summary>
        /// <param name="pstrFileID"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string getSharePermissionList(string pstrFileID)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;

            // The file id forms part of the path and is also kept on the request for the queued
            // answer.
            url = mstrServerURL + "/api/files/" + pstrFileID + "/permissions.json";
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.strattachmentIDForPermission = pstrFileID;
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransSharePermission, false);
            return response;
        }

        public string getSharePermissionListWithRelativePath(string pstrFilePath)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;

            url = mstrServerURL + "/api/files/permissions/get_permissions.json?path=" + pstrFilePath;
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // The relative path is kept on the request next to the URL, as the file id is in
            // getSharePermissionList.
            request.strRelativePathForPermission = pstrFilePath;
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransSharePermissionWithRelativePath, false);
            return response;
        }

        /// <summary>
        /// Method to get the document info
        /// </summary>
        /// <param name="FileID"></param>
        /// <param name="OldFolderPath"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string getDocumentInfoList(string FileID,object OldFolderPath = null)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            url = mstrServerURL + "/api/files/" + FileID + ".json";
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // associateObject is set only when a folder path is passed.
            if (OldFolderPath != null)
            {
                request.associateObject = OldFolderPath;
            }
            request.GetResponseUsingQueue( GET_METHOD, content, serverError, TransactionType.ETransGetDocumetInfo,false);
            return response;
        }

        /// <summary>
        /// Method to restore a document version
        /// </summary>
        /// <param name="requestString"></param>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public String GetRestoreDocumentVer(string requestString)
        {
            string response = string.Empty;
            string content = string.Empty;
            // requestString supplies the whole query. The POST body is empty.
            string url = mstrServerURL + "/restore?" + requestString;
            SoldaFenWrapper request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);

            request.GetResponseUsingQueue(POST_METHOD, content, serverError, TransactionType.ETransRestoreDocumentVersion, false);
            return response;
        }
        
        /// <summary>
        /// method to get the list of roles
        /// </summary>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string getShareRolenList(bool Is_folder)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            url = mstrServerURL + "/api/files/roles.json";
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            request.GetResponseUsingQueue( GET_METHOD, content, serverError, TransactionType.ETransGetRole, false);
            return response;
        }
        #endregion

        /// <summary>
        /// method to get the list of Group the  user belongs to as an member or owner
        /// </summary>
        /// <returns>returns the respsonse string on success or emoty string on failture</returns>
        public String getTeamGroupList(string pstrCookie)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;

            url = mstrServerURL + "/api/teams.json";
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            response = request.GetResponse( GET_METHOD, content, out serverError, false);
            return response;
        }


        /// <summary>
        /// method to get the list of Group the  user belongs to as an member or owner
        /// </summary>
        /// <returns>returns an empty string; the response arrives through the request queue</returns>
        public string getTeamGroupList()
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;

            url = mstrServerURL + "/api/teams.json";
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // Queued counterpart of the overload above, with the same URL.
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransGetTeamGroupList ,false);
            return response;
        }

        /// <summary>
        /// method to get the list of Groups
        /// </summary>
        /// <returns>returns the respsonse string on success or emoty string on failture</returns>
        public String getTeamALL(string SearchText)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            url = mstrServerURL + "/api/teams/search.json?query=" + SearchText;
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            response = request.GetResponse(GET_METHOD, content, out serverError, false);
            return response;
        }
        public string getTeamALL(string SearchText, bool ISSearchCall)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;
            url = mstrServerURL + "/api/teams/search.json?query=" + SearchText;
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // ISSearchCall travels on the request into the queued ETransGetTeamAll handling.
            request.ISSearchCall = ISSearchCall;
            request.GetResponseUsingQueue(GET_METHOD, content, serverError, TransactionType.ETransGetTeamAll, false);
            return response;
        }

        /// <summary>
        /// method to get the list of Group
        /// </summary>
        /// <returns>returns the respsonse string on success or emoty string on failture</returns>
        public String getTeamGroupinfoList(string GroupID)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            String url = string.Empty;

            url = mstrServerURL + "/api/teams/" + GroupID + ".json";
            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            response = request.GetResponse(GET_METHOD, content, out serverError, false);
            return response;
        }

        #region Profile

        /// <summary>
        /// method to get the userprofile
        /// </summary>
        /// <returns>returns the respsonse string on success or emoty string on failture</returns>
        public String getUserInfo(string pdomainID, string UserID)
        {
            SoldaFenWrapper request;
            var response = string.Empty;
            // Example: domain "d1" and user "42" give
            // "{server}/desktop/d1/users.json?user_id=42&full=Y".
            String url = string.Format("{0}/desktop/{1}/users.json?user_id={2}&full=Y",
                mstrServerURL, pdomainID, UserID);

            string content = string.Empty;
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            response = request.GetResponse(GET_METHOD, content, out serverError, false);
            return response;
        }
        #endregion
        /// <summary>
        /// Method to Change User Password
        /// </summary>
        /// <param name="currentPassword"></param>
        /// <param name="newPassword"></param>
        /// <returns>returns the respsonse string on success or emoty string on failture</returns>
        /// 
        public string changePassword(string currentPassword, string newPassword)
        {

            // Each password is sent as the Base64 of its UTF-8 bytes, e.g. "abc" becomes "YWJj".
            // The Base64 alphabet has no quote or backslash, so any password keeps the JSON well
            // formed. A null password makes GetBytes throw.
            string content = "{\"ms_request\":{\"user\":{\"new_password\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(newPassword)) + "\",\"old_password\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(currentPassword)) + "\"}}}";

            string url = mstrServerURL + "/api/users/change_password.json";
            SoldaFenWrapper request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // Synchronous PUT. The answer is returned directly and serverError is updated.
            string response = request.GetResponse( PUT_METHOD, content, out serverError, false);

            return response;
        }


        /// <summary>
        /// Method to Start New Conversation
        /// </summary>
        /// <param name="pstrMemberUserIDs"></param>
        /// <param name="pstrMemberEmailIDs"></param>
        /// <param name="pinviteMessage"></param>
        /// <param name="pattachementID"></param>
        /// <returns>returns the respsonse string on success or emoty string on failture</returns>
        /// 
        public string StartNewConversation(string[] pstrMemberUserIDs, string[] pstrMemberEmailIDs, string pinviteMessage, string pattachementID)
        {
            string response = string.Empty;
            SoldaFenWrapper request;
            // Only the first member id and the first email are sent. Both arrays need at least one
            // element, or indexing throws IndexOutOfRangeException. Backslashes and double quotes
            // in the message are JSON-escaped. The attachment id goes into the JSON as given.
            var content = "{\"ms_request\":{\"conversation\":{\"add_member_ids\":[\"" + pstrMemberUserIDs[0] + "\"], \"member_email_ids\":[\"" + pstrMemberEmailIDs[0] + "\"], \"invite_msg\" : \"" + (pinviteMessage ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\", \"msg_attachment_id\":\"" + pattachementID + "\"}}}";

            var url = mstrServerURL + "/api/conversations.json";
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            response = request.GetResponse( POST_METHOD, content, out serverError, false);

            return response;
        }


        public string DeviceWipeOut(string status, string deviceId, string email)
        {
            string response = string.Empty;
            SoldaFenWrapper request;
            // transaction_id is always "1". status, deviceId and email are inserted as given.
            var content = "{\"ms_request\":{\"transaction_id\":\"1\",\"device_id\":\"" + deviceId + "\",\"email_id\":\"" + email + "\",\"access\":{\"status\":\"" + status + "\"}}}";

            var url = mstrServerURL + "/api/access.json";
            request = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, url);
            request.mstrFormName = FormName;
            // Synchronous PUT, so the caller waits for the server's answer.
            response = request.GetResponse(PUT_METHOD, content, out serverError, false);

            return response;
        }

        #endregion
    }
}
