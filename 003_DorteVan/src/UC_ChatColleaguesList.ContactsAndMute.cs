/*
 * Covers the contact and mute side of the colleague list. Dispose stops its worker threads and
 * drops its Outlook references. Downloaded photos are written into the master or search table, and
 * mute pushes update both this list's rows and the inbox. Outlook, Google and LinkedIn contacts
 * are each cached in their own table, which is rebuilt only when its autoFetchContact flag is set
 * or the table is still null and is otherwise merged into the list as it is. Google and LinkedIn
 * fetches store the access token, replace the cached table and merge it, then start a
 * logged-in-only thread that loads photos from a copy of that table.
 */
using DorteVan.HelperClasses;
using Newtonsoft.Json.Linq;
using SeldaTra;
using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DorteVan
{
    public partial class UC_ChatColleaguesList : UserControl
    {
        /// <summary>
        /// Login state and tab numbers this list compares with Constants.loggedInState and
        /// MainFrame.selectedTab (the tab numbers of UC_HeaderTabs).
        /// </summary>
        internal static class Enums
        {
            /// <summary>
            /// Constants.loggedInState holds these values as plain ints, so every check casts. The
            /// photo loop stops at LoggedOut, and the photo threads start only at LoggedIn.
            /// </summary>
            public enum LoginState { LoggedOut = 0, LoggedIn = 1 }
            public enum ChatTabs { PEOPLE_TAB = 2, TEAM_TAB = 4 }
        }

        /// <summary>
        /// Everything runs inside one try, so an exception at any step is logged and the steps
        /// after it are skipped.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Thread fields that were never created are null and are passed over, as are
                // threads that have already finished.
                foreach (Thread thread in new[] { lthrThread, levelbadgesThread, lthrSearchThread, UpdateImageThumbnailThread, lthrCreateChatListThread, whtsnewThread, outlookContactThread, GoogleImagethread, LinkedinImagethread })
                {
                    if (thread != null && thread.IsAlive) thread.Abort();
                }
                if (_errorDisplayTimer != null) _errorDisplayTimer.Enabled = false;
                if (DelayFetchOutlookContactTimer != null) DelayFetchOutlookContactTimer.Stop();
                OutlookItems = null;
                Folder_Contacts = null;
                folderSuggestedContacts = null;
                outlookObj = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatColleaguesList Dispose " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Downloads the photo of each row (chatColleagueID, chatconversation_type, chatPhoto) and
        /// shows it in the master list, or in the search list for a search.
        /// </summary>
        public void RefreshImageThumbnail(DataTable prefresh_previewURL_dataTable, bool IsSearchCall = false)
        {
            // The row count is read once before the loop, and each row is handled in its own try.
            int count = prefresh_previewURL_dataTable.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                string strChatColleagueId = string.Empty;
                string strDownloadedPhotoPath = string.Empty;
                try
                {
                    // Checked again for each row, so logging out in the middle of a refresh stops
                    // the remaining downloads.
                    if (Constants.loggedInState == (int)Enums.LoginState.LoggedOut) break;
                    strChatColleagueId = prefresh_previewURL_dataTable.Rows[i]["chatColleagueID"].ToString();
                    string strType = prefresh_previewURL_dataTable.Rows[i]["chatconversation_type"].ToString();
                    string photo_URL = prefresh_previewURL_dataTable.Rows[i]["chatPhoto"].ToString();
                    // A row without an id or a photo URL is skipped and nothing is downloaded for
                    // it.
                    if (strChatColleagueId == string.Empty || photo_URL == string.Empty) continue;
                    // An empty path returned here means there is nothing to apply; the row is then
                    // left as it was.
                    strDownloadedPhotoPath = ImageThumbnail.DownlodChatImage(strChatColleagueId, photo_URL);
                    // A search refresh writes into chatColleagueList, the table behind the search
                    // results, and any other call writes into chatColleagueMasterList. Either way
                    // the match is found by id and type in that table.
                    DataTable target = IsSearchCall ? chatColleagueList : chatColleagueMasterList;
                    if (!string.IsNullOrEmpty(strDownloadedPhotoPath) && target != null)
                    {
                        // Matching on conversation type as well means a row with the same id but
                        // another conversation type keeps its own photo.
                        DataRow[] rows = target.Select("chatColleagueID='" + strChatColleagueId + "' and chatconversation_type='" + strType + "'");
                        // Only the update is locked, on the target table itself; the Select before
                        // it runs outside the lock.
                        lock (target)
                        {
                            UpdateImageToMasterList(rows, strDownloadedPhotoPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One failing row is logged with its id and path, and the loop goes on to the
                    // next row.
                    Helper.WriteToLogFile("RefreshImageThumbnail Chat CollegueList ex::" + strChatColleagueId + "::" + strDownloadedPhotoPath + "::" + ex.Message, LoggingLevel.Error);
                }
            }
        }

        /// <summary>
        /// True unless the colleague list holds the row with a photo of its own.
        /// </summary>
        public bool SetHasDefaultPhotoFlag(string id, string type)
        {
            // Stays true when the master list is null, when no row matches, or when the lookup
            // throws.
            bool hasDefaultPhoto = true;
            try
            {
                if (chatColleagueMasterList != null)
                {
                    DataRow[] rows = chatColleagueMasterList.Select("chatColleagueID='" + id + "' and chatconversation_type='" + type + "'");
                    if (rows.Length > 0)
                    {
                        // Only the text "false" in any casing yields false. For example, "False"
                        // gives false, while "True", an empty value or any other text gives true.
                        // CreateNetworkContactRow writes "True" or "False".
                        hasDefaultPhoto = rows[0]["has_default_photo"].ToString().ToUpper() != "FALSE";
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetHasDefaultPhotoFlag " + ex.Message, LoggingLevel.Error);
            }
            return hasDefaultPhoto;
        }

        /// <summary>
        /// A conversation muted elsewhere (push): marks its rows here and in the inbox.
        /// </summary>
        public void MuteConvo(string convoId, string endTime)
        {
            // The end time is passed through unchanged and stored in each matching row's
            // mute_end_time.
            SetMuteState(convoId, true, endTime);
        }

        public void UnMuteConvo(string convoId)
        {
            // Unmuting stores an empty end time.
            SetMuteState(convoId, false, string.Empty);
        }

        private void SetMuteState(string convoId, bool mute, string endTime)
        {
            try
            {
                // Invoke runs the update on the UI thread and blocks the caller until the rows and
                // the inbox have been changed.
                this.Dispatcher.Invoke(new UpdaterDelegate(() =>
                {
                    try
                    {
                        if (chatColleagueMasterList != null)
                        {
                            // Matches group chats whose colleague id is the conversation id, and
                            // any row whose conversation id equals it. One push can therefore
                            // update several rows.
                            DataRow[] rows = chatColleagueMasterList.Select("(chatColleagueID='" + convoId + "' and chatconversation_type='groupchat') or chatconversation_id='" + convoId + "'");
                            foreach (DataRow row in rows)
                            {
                                // These four columns must change together: the true/false text,
                                // the end time, the icon path and the visibility text are all
                                // written here.
                                row["is_muted"] = mute ? "true" : "false";
                                row["mute_end_time"] = endTime;
                                row["is_mute"] = mute ? "pack://application:,,,/Resources/UserControl/mute.png" : string.Empty;
                                row["muteVisibility"] = mute ? "Visible" : "Collapsed";
                            }
                        }
                        // The inbox is given the same change so both views agree; this step is
                        // skipped while the inbox control does not exist.
                        if (MainFrameControl.InboxControl != null)
                        {
                            if (mute)
                                MainFrameControl.InboxControl.MuteConvo(convoId, endTime);
                            else
                                MainFrameControl.InboxControl.UnMuteConvo(convoId);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UC_ChatColleaguesList SetMuteState " + ex.Message, LoggingLevel.Error);
                    }
                }));
            }
            catch (Exception ex)
            {
                // This outer catch handles a failing Invoke; errors inside the update are caught
                // and logged by the inner catch on the UI thread.
                Helper.WriteToLogFile("UC_ChatColleaguesList SetMuteState " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// The invite border under the people list shows only to users who may invite co-workers.
        /// </summary>
        internal void CheckOfficeChaStettings()
        {
            try
            {
                // Guests ("G") can never invite. Other users need the employee invitation flag, or
                // userType "S", which can invite even when the flag is false.
                bool canInvite = MainFrameControl != null && MainFrameControl.CurrentSite != null && MainFrameControl.CurrentSite.userType != "G"
                    && (MainFrameControl.CurrentSite.isblnemployeeInvitationFlag || MainFrameControl.CurrentSite.userType == "S");
                // The border also needs the people expander to be visible, so a hidden people
                // section hides the invite border as well.
                brdInvite.Visibility = canInvite && ExpanderPeople.Visibility == Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckOfficeChaStettings " + ex.Message, LoggingLevel.Error);
            }
        }

        #region Outlook contacts
        /// <summary>
        /// Reads the Outlook contacts (and suggested contacts) when a fetch is due, keeps them in
        /// chatOutlookColleagueMasterList, merges the same-domain ones into pParentMasterList and
        /// raises OutlookContactsCompleted.
        /// </summary>
        public void CreateOutlookContactList(DataTable pParentMasterList)
        {
            try
            {
                // Outlook is read only when an auto fetch is due or nothing is cached yet;
                // otherwise only the cached table is merged.
                if (autoFetchContact_Outlook || chatOutlookColleagueMasterList == null)
                {
                    // Both out counts are overwritten by the second call and are not used
                    // afterwards in this method.
                    int sameDomainCount, otherDomainCount;
                    DataTable outlookTable = InitializeDatatable_listview(new DataTable());
                    outlookObj = new Outlook.Application();
                    Outlook.NameSpace mapiNameSpace = outlookObj.GetNamespace("MAPI");
                    Folder_Contacts = mapiNameSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);
                    OutlookItems = Folder_Contacts.Items;
                    // The contacts folder and then the suggested contacts folder are read into the
                    // same outlookTable, so the two sets accumulate in one table.
                    createColleagueItemFromOutlookContacts(OutlookItems, outlookTable, pParentMasterList, out sameDomainCount, out otherDomainCount);
                    folderSuggestedContacts = mapiNameSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSuggestedContacts);
                    OutlookItems = folderSuggestedContacts.Items;
                    createColleagueItemFromOutlookContacts(OutlookItems, outlookTable, pParentMasterList, out sameDomainCount, out otherDomainCount);
                    // The cache is replaced only after both folders have been read. If either read
                    // throws, the old cache and the auto fetch flag stay as they were, the merge
                    // is skipped and the next call tries again.
                    chatOutlookColleagueMasterList = outlookTable;
                    autoFetchContact_Outlook = false;
                    // The fetch time is saved to the user config as DateTime ticks in text form.
                    DocUserConfig.document.timeLastOutlookFetch = DateTime.Now.Ticks.ToString();
                    DocUserConfig.SaveUserDocumentConfig();
                }
                MergeOutlookcontacts(pParentMasterList);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateOutlookContactList Ex_" + ex.Message, LoggingLevel.Error);
            }
            // Raised whether the fetch succeeded or failed, and also when only the cached table
            // was merged.
            if (OutlookContactsCompleted != null)
            {
                OutlookContactsCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A fetch started from the invite screen clears its flag first and then refreshes that
        /// screen's Outlook contacts. After that, the current filter and sort are applied again so
        /// the merged rows show up.
        /// </summary>
        void UC_ChatColleaguesList_OutlookContactsCompleted(object sender, EventArgs e)
        {
            try
            {
                if (fetchOutlookContactsFromInviteScreen)
                {
                    fetchOutlookContactsFromInviteScreen = false;
                    if (MainFrameControl.headertabUserControl != null && MainFrameControl.headertabUserControl.invitecall != null)
                    {
                        MainFrameControl.headertabUserControl.invitecall.RefreshOutlookContatcts();
                    }
                }
                // BeginInvoke queues the refilter on the UI thread without blocking the thread
                // that raised the event.
                this.Dispatcher.BeginInvoke(new UpdaterDelegate(() =>
                {
                    SetRowFilterToDataRowView(GetRowFilterToDataRowView());
                    SetSortFilterToDataRowView(GetSortFilterToDataRowView());
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatColleaguesList_OutlookContactsCompleted " + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        #region Google and LinkedIn contacts
        /// <summary>
        /// Reads the Google contacts with the access token into GoogleContatctTable, merges the
        /// same-domain ones into the list and downloads their photos. An expired token is renewed
        /// once with the stored refresh token when pblnRenewToken is set.
        /// </summary>
        public void GetGoogleContacts(string accessToken, bool pblnRenewToken)
        {
            try
            {
                // The cached Google table is reused unless an auto fetch is due; in that case no
                // request is made.
                if (!autoFetchContact_Google && GoogleContatctTable != null)
                {
                    MergeGoogleContacts();
                    return;
                }
                string response = string.Empty;
                try
                {
                    AuthenticationAccesstoken objAuthenticationAccesstoken = new AuthenticationAccesstoken(MainFrameControl);
                    // The request asks for up to 5000 contacts as JSON and sends the access token
                    // as a Bearer authorization header.
                    Stream feed = objAuthenticationAccesstoken.GoogleWebRequest_image("GET", "https://www.google.com/m8/feeds/contacts/default/full?alt=json&max-results=5000", string.Empty, "Bearer " + accessToken);
                    if (feed != null)
                    {
                        using (StreamReader reader = new StreamReader(feed))
                        {
                            response = reader.ReadToEnd();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed request is only logged and leaves response empty, which the next
                    // step treats like an unusable token.
                    Helper.WriteToLogFile("GetGoogleContacts request Ex_" + ex.Message, LoggingLevel.Error);
                }
                // An empty response counts as an expired token. A renewal is tried only when
                // pblnRenewToken is set and a refresh token is stored, and the retry passes false,
                // so there is at most one retry. Without a new token, the stored token is cleared
                // and all Google contacts are taken out of the list.
                if (response == string.Empty)
                {
                    string newAccessToken = pblnRenewToken && !string.IsNullOrEmpty(MainFrameControl.Google_RefreshToken) ? GetRefreshToken(MainFrameControl.Google_RefreshToken) : string.Empty;
                    if (!string.IsNullOrEmpty(newAccessToken))
                    {
                        GetGoogleContacts(newAccessToken, false);
                    }
                    else
                    {
                        ClearDocumentConfigGoogleAccessToken();
                        RemoveAllGoogleContacts();
                    }
                    return;
                }
                DataTable table = InitializeDatatable_listview(new DataTable());
                string strDomain = MainFrameControl.CurrentSite.domain_email_name;
                // A feed with no entry element leaves the new table empty, and that empty table
                // still replaces the cache below.
                JToken entries = JObject.Parse(response)["feed"]["entry"];
                if (entries != null)
                {
                    foreach (JToken entry in entries)
                    {
                        JToken emails = entry["gd$email"];
                        // Only the first address of an entry is used; entries without any address
                        // are skipped.
                        string email = emails != null && emails.HasValues ? (string)emails[0]["address"] : null;
                        if (string.IsNullOrEmpty(email) || email.ToLower() == MainFrameControl.CurrentSite.UserID.ToLower() || table.Select("chatEmailID='" + email.Replace("'", "''") + "'").Length > 0)
                            continue;
                        string name = entry["title"] != null ? (string)entry["title"]["$t"] : null;
                        string photoURL = string.Empty;
                        if (entry["link"] != null)
                        {
                            foreach (JToken link in entry["link"])
                            {
                                // When several links end in "#photo", the last one wins.
                                if (((string)link["rel"]).EndsWith("#photo")) photoURL = (string)link["href"];
                            }
                        }
                        bool sameDomain = strDomain != string.Empty && email.Contains(strDomain);
                        // Contacts from other domains are kept only when the site's invite setting
                        // is on.
                        if (sameDomain || MainFrameControl.CurrentSite.isInviteSetting)
                        {
                            // The address serves as both id and email, and the name falls back to
                            // the address when the title is empty.
                            table.Rows.Add(CreateNetworkContactRow(table, email, email, string.IsNullOrEmpty(name) ? email : name, photoURL,
                                (int)MainFrame.CollegueListType.GoogleEmailAddress, sameDomain ? (int)MainFrame.ChatPresenceType.SameDomain : (int)MainFrame.ChatPresenceType.OtherDomain));
                        }
                    }
                }
                // The token is stored only after a response has been parsed, so a renewed token
                // replaces the stored one here.
                MainFrameControl.Google_AccessToken = accessToken;
                DocUserConfig.document.Google_AccessToken = accessToken;
                DocUserConfig.SaveUserDocumentConfig();
                // The old Google rows are removed before the table is swapped, so the merge does
                // not leave stale contacts next to the new ones.
                RemoveAllGoogleContacts();
                GoogleContatctTable = table;
                // "Zero" marks a fetch that found no contacts; otherwise the value is empty.
                IsGoogleContactsZero = table.Rows.Count == 0 ? "Zero" : string.Empty;
                lastGooglefetchcontacttime = DateTime.Now.Ticks.ToString();
                autoFetchContact_Google = false;
                MergeGoogleContacts();
                // The photo thread works on a copy, so replacing or editing GoogleContatctTable
                // later does not change the rows it loops over.
                DataTable photoTable = table.Copy();
                GoogleImagethread = new Thread(() => RefreshImageThumbnail_Google(photoTable));
                GoogleImagethread.SetApartmentState(ApartmentState.STA);
                // The thread is always created but started only while logged in.
                if (Constants.loggedInState == (int)Enums.LoginState.LoggedIn) GoogleImagethread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetGoogleContacts Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Reads the LinkedIn connections with the access token into LinkedinContatctTable; those
        /// of the user's company count as same-domain and are merged into the list.
        /// </summary>
        public void GetLinkedinContacts(string accessToken)
        {
            try
            {
                // Same cache rule as for Google: the cached table is merged unless an auto fetch
                // is due.
                if (!autoFetchContact_Linkedin && LinkedinContatctTable != null)
                {
                    MergeLinkedinContacts();
                    return;
                }
                AuthenticationAccesstoken objAuthenticationAccesstoken = new AuthenticationAccesstoken(MainFrameControl);
                // The request asks for each connection's id, first and last name, picture URL and
                // positions, as JSON.
                string response = objAuthenticationAccesstoken.LinkedinWebRequest("GET", "https://api.linkedin.com/v1/people/~/connections:(id,first-name,last-name,picture-url,positions)?format=json&oauth2_access_token=" + accessToken, string.Empty, string.Empty);
                // An empty or non-JSON response clears the stored LinkedIn token and returns.
                // There is no renewal, and the cached table and the list rows are left as they
                // are.
                if (string.IsNullOrEmpty(response) || !response.TrimStart().StartsWith("{"))
                {
                    ClearDocumentConfigLinkedinAccessToken();
                    return;
                }
                DataTable table = InitializeDatatable_listview(new DataTable());
                string company = MainFrameControl.Linkedin_CompanyName;
                JToken people = JObject.Parse(response)["values"];
                if (people != null)
                {
                    foreach (JToken person in people)
                    {
                        string id = (string)person["id"];
                        // Entries without an id, entries whose id is "private", and ids already
                        // added are skipped.
                        if (string.IsNullOrEmpty(id) || id == "private" || table.Select("chatColleagueID='" + id.Replace("'", "''") + "'").Length > 0)
                            continue;
                        // Missing name parts become empty strings before trimming, so "Ann" with
                        // no last name gives "Ann".
                        string name = ((string)person["firstName"] + " " + (string)person["lastName"]).Trim();
                        bool sameDomain = false;
                        JToken positions = person["positions"] != null ? person["positions"]["values"] : null;
                        // A connection counts as same domain when any of its positions names the
                        // user's company, compared ignoring case. Without a stored company name,
                        // every connection counts as another domain.
                        if (positions != null && !string.IsNullOrEmpty(company))
                        {
                            foreach (JToken position in positions)
                            {
                                if (position["company"] != null && string.Equals((string)position["company"]["name"], company, StringComparison.OrdinalIgnoreCase)) sameDomain = true;
                            }
                        }
                        // LinkedIn rows carry no email, and their type comes from
                        // Constants.chatType, while Google rows use the list type from MainFrame.
                        table.Rows.Add(CreateNetworkContactRow(table, id, string.Empty, name, (string)person["pictureUrl"],
                            (int)Constants.chatType.LINKEDIN, sameDomain ? (int)MainFrame.ChatPresenceType.SameDomain : (int)MainFrame.ChatPresenceType.OtherDomain));
                    }
                }
                MainFrameControl.Linkedin_AccessToken = accessToken;
                DocUserConfig.document.Linkedin_AccessToken = accessToken;
                DocUserConfig.SaveUserDocumentConfig();
                LinkedinContatctTable = table;
                IsLinkedinContactsZero = table.Rows.Count == 0 ? "Zero" : string.Empty;
                lastfetchlinkedincontacts = DateTime.Now.Ticks.ToString();
                autoFetchContact_Linkedin = false;
                MergeLinkedinContacts();
                DataTable photoTable = table.Copy();
                LinkedinImagethread = new Thread(() => RefreshImageThumbnail_Linkedin(photoTable));
                LinkedinImagethread.SetApartmentState(ApartmentState.STA);
                if (Constants.loggedInState == (int)Enums.LoginState.LoggedIn) LinkedinImagethread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetLinkedinContacts Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Gives "&lt;company&gt; Contacts" as the group header, or an empty string when no company
        /// name is stored.
        /// </summary>
        public string GetLinkedinSameGroupDomainNameHeader()
        {
            string strtitlename = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(MainFrameControl.Linkedin_CompanyName))
                {
                    strtitlename = MainFrameControl.Linkedin_CompanyName + " Contacts";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetLinkedinSameGroupDomainNameHeader Ex_" + ex.Message, LoggingLevel.Error);
            }
            return strtitlename;
        }

        /// <summary>
        /// A Google or LinkedIn contact row, laid out like the Outlook contact rows.
        /// </summary>
        private DataRow CreateNetworkContactRow(DataTable table, string id, string email, string name, string photoURL, int chatType, int presenceType)
        {
            // The row is created from the table's schema but not added; the callers add it. The
            // shown photo starts as the default image, while the real URL is kept in chatWebURL
            // for the photo threads. has_default_photo is "True" only when there is no URL, and
            // presence starts as offline.
            DataRow dataRow = table.NewRow();
            dataRow["chatColleagueID"] = id;
            dataRow["chatEmailID"] = email;
            dataRow["chatWebURL"] = photoURL ?? string.Empty;
            dataRow["chatScreenname"] = name;
            dataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            dataRow["has_default_photo"] = string.IsNullOrEmpty(photoURL) ? "True" : "False";
            dataRow["ProfileNameForPlaceholder"] = Helper.GetUserNameForPlaceHolder(name, "chat").ToUpper();
            dataRow["chatPresence"] = 0;
            dataRow["chatPresenceString"] = "Offline";
            dataRow["customStatusText"] = "Offline";
            dataRow["chatPresenceType"] = presenceType;
            dataRow["chatType"] = chatType;
            dataRow["NetworkContactsType"] = 2;
            dataRow["chatconversation_type"] = "groupchat";
            return dataRow;
        }
        #endregion
    }
}
