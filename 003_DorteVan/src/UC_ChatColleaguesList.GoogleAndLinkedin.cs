/*
 * Loads Google and LinkedIn contacts into the colleagues list and keeps their pictures, connect
 * entries and stored Google tokens up to date. The merge methods take the same-domain rows from
 * GoogleContatctTable or LinkedinContatctTable and merge them into chatColleagueMasterList on the
 * control's dispatcher. Other-domain rows are only counted, and both counts go to analytics. The
 * two thumbnail refreshes share imageRefreshLock, so they run one at a time. Each writes a
 * downloaded image path into the matching rows of the master list, the source table and the
 * displayed list, or marks those rows with a placeholder when no image is available. Smaller
 * members remove contact rows, add connect-button rows, clear saved Google tokens, style the
 * connect buttons, open the sign-in dialog and react to network changes.
 */
using DorteVan.HelperClasses;
using SeldaTra;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using FenroDorCommons;
namespace DorteVan
    {
    public partial class UC_ChatColleaguesList : UserControl
        {
        /// <summary>
        /// Shared by RefreshImageThumbnail_Linkedin and RefreshImageThumbnail_Google through
        /// Monitor.Enter, so at most one of the two image refresh loops runs at any time.
        /// </summary>
        private readonly object imageRefreshLock = new object();
        /// <summary>
        /// Takes the Google rows whose chatPresenceType is SameDomain, copies them into a new table
        /// and merges that table into chatColleagueMasterList on the dispatcher. It adds the
        /// same-group header first if none exists. Other-domain rows are only counted. The two
        /// analytics events are sent whenever GoogleContatctTable has rows. If no rows match, the
        /// count fields keep their previous values, and those values are what gets logged.
        /// </summary>
        public void MergeGoogleContacts()
        {
            try
            {
                if (GoogleContatctTable != null && GoogleContatctTable.Rows.Count > 0)
                {
                    // The filter compares the column with the enum's integer value written as a
                    // quoted literal, in the form chatPresenceType='N'.
                    DataRow[] GoogleSameDomainContactsDtrs = GoogleContatctTable.Select("chatPresenceType='" + (int)MainFrame.ChatPresenceType.SameDomain + "'");

                    if (GoogleSameDomainContactsDtrs != null && GoogleSameDomainContactsDtrs.Length > 0)
                    {
                        UpdaterDelegate updaterDel = null;
                        // This is set only when at least one same-domain row exists; otherwise the
                        // field is not reset.
                        SameGroupGoogleContatsCount = GoogleSameDomainContactsDtrs.Length;
                        // CopyToDataTable throws on an empty sequence, so the Length check above
                        // must stay in front of this call.
                        DataTable GoogleSameDomainContacts = GoogleSameDomainContactsDtrs.CopyToDataTable();
                        if (GoogleSameDomainContacts != null)
                        {
                            GoogleSameDomainContacts = GoogleSameDomainContacts.DefaultView.ToTable();
                            // The header row is added only when the master list has no
                            // SameGroupColleagueHeader row yet, so repeated merges do not stack
                            // headers.
                            DataRow[] CollggueheaderDtr = chatColleagueMasterList.Select("chatPresenceType = '" + (int)MainFrame.ChatPresenceType.SameGroupColleagueHeader + "'");
                            if (CollggueheaderDtr.Length == 0)
                            {
                                Addoutlooksamegroupheader(chatColleagueMasterList, string.Empty);
                            }

                            // Dispatcher.Invoke is synchronous, so this thread holds the table
                            // lock until the merge has finished on the UI thread. Other code that
                            // locks chatColleagueMasterList cannot change it in between.
                            lock (chatColleagueMasterList)
                            {
                                Dispatcher.Invoke(updaterDel = () => 
                                {
                                    try
                                    {
                                    // DataTable.Merge updates rows that match on the primary key
                                    // when the target has one, and appends the rest.
                                    chatColleagueMasterList.Merge(GoogleSameDomainContacts);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed merge is only logged here, so the other-domain
                                        // count and the analytics events below still run.
                                        Helper.WriteToLogFile("MergeGoogleContacts Ex_chatColleagueMasterList.Merge" + ex.Message.ToString(), LoggingLevel.Error);
                                    }
                                });

                            }
                        }
                    }
                    // Other-domain contacts are never merged into the master list; only their
                    // number is kept, for analytics.
                    DataRow[] GoogleOtherDomainContactsDtrs = GoogleContatctTable.Select("chatPresenceType='" + (int)MainFrame.ChatPresenceType.OtherDomain + "'");
                    if (GoogleOtherDomainContactsDtrs != null && GoogleOtherDomainContactsDtrs.Length > 0)
                    {
                    OtherGroupGoogleContatsCount = GoogleOtherDomainContactsDtrs.Length;
                    }
                    GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "Google SameDomain", SameGroupGoogleContatsCount);
                    GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "Google OtherDomain", OtherGroupGoogleContatsCount);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MergeGoogleContacts Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Does the same as MergeGoogleContacts, but for LinkedinContatctTable and the LinkedIn
        /// count fields. Same-domain rows are copied and merged into chatColleagueMasterList on the
        /// dispatcher, after the same-group header is checked. Other-domain rows are only counted.
        /// </summary>
        public void MergeLinkedinContacts()
        {
            try
            {
                if (LinkedinContatctTable != null && LinkedinContatctTable.Rows.Count > 0)
                {
                    DataRow[] LinkedinSameDomainContactsDtrs = LinkedinContatctTable.Select("chatPresenceType='" + (int)MainFrame.ChatPresenceType.SameDomain + "'");
                    if (LinkedinSameDomainContactsDtrs != null && LinkedinSameDomainContactsDtrs.Length > 0)
                    {
                        UpdaterDelegate updaterDel = null;
                        // This is left unchanged when there are no same-domain LinkedIn rows, so
                        // the analytics below may report an earlier value.
                        SameGroupLinkedinContatsCount = LinkedinSameDomainContactsDtrs.Length;
                        // The Length check above guarantees at least one row, which
                        // CopyToDataTable needs.
                        DataTable LinkedinSameDomainContacts = LinkedinSameDomainContactsDtrs.CopyToDataTable();
                        if (LinkedinSameDomainContacts != null)
                        {
                            LinkedinSameDomainContacts = LinkedinSameDomainContacts.DefaultView.ToTable();
                            DataRow[] CollggueheaderDtr = chatColleagueMasterList.Select("chatPresenceType = '" + (int)MainFrame.ChatPresenceType.SameGroupColleagueHeader + "'");
                            if (CollggueheaderDtr.Length == 0)
                            {
                                Addoutlooksamegroupheader(chatColleagueMasterList, string.Empty);
                            }

                            // The lock is held across the synchronous Invoke, so the merge
                            // finishes before any other locker of the master list continues.
                            lock (chatColleagueMasterList)
                            {
                                Dispatcher.Invoke(updaterDel = () =>
                                {
                                    try
                                    {
                                        chatColleagueMasterList.Merge(LinkedinSameDomainContacts);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Merge errors are logged and swallowed, so counting and
                                        // analytics still happen.
                                        Helper.WriteToLogFile("MergeLinkedinContacts Ex_chatColleagueMasterList.Merge" + ex.Message.ToString(), LoggingLevel.Error);
                                    }
                                });
                            }
                        }
                    }
                    // Other-domain LinkedIn contacts are only counted, never merged.
                    DataRow[] LinkedinOtherDomainContactsDtrs = LinkedinContatctTable.Select("chatPresenceType='" + (int)MainFrame.ChatPresenceType.OtherDomain + "'");
                    if (LinkedinOtherDomainContactsDtrs != null && LinkedinOtherDomainContactsDtrs.Length > 0)
                    {
                        OtherGroupLinkedinContatsCount = LinkedinOtherDomainContactsDtrs.Length;
                    }
                    GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "LinkedIn SameDomain", SameGroupLinkedinContatsCount);
                    GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "LinkedIn OtherDomain", OtherGroupLinkedinContatsCount);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MergeLinkedinContacts Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }    
        /// <summary>
        /// For each row of the given table, downloads the LinkedIn picture using the colleague id
        /// and chatWebURL. If a real file path comes back, it is written into every matching row of
        /// the master list, LinkedinContatctTable and the displayed list, and passed to the invite
        /// popup. Otherwise the LinkedIn source rows get a placeholder. After the loop, saving the
        /// image file dictionary is queued at idle priority.
        /// </summary>
        private void RefreshImageThumbnail_Linkedin(DataTable prefresh_previewURL_dataTable)
        {
            // Monitor.Enter(obj, ref flag) sets this flag only once the lock is held, so the
            // finally block releases only a lock that was actually taken.
            bool imageRefreshLockTaken = false;
            try
            {
                // Takes the shared image refresh lock, so this refresh does not overlap a Google
                // image download while both update the master and displayed lists.
                System.Threading.Monitor.Enter(imageRefreshLock, ref imageRefreshLockTaken);
                // The count is read once; rows added to the input table during the loop are not
                // visited.
                int count = prefresh_previewURL_dataTable.Rows.Count;
                for (int index = 0; index < count; ++index)
                {
                    try
                    {
                        // Logging out (state 0) ends the loop at once. Because the save below
                        // needs state 1, it is skipped too.
                        if (Constants.loggedInState == 0)
                        {
                            break;
                        }
                        string filepath = string.Empty;
                        string chatconversation_type = prefresh_previewURL_dataTable.Rows[index].Field<string>("chatconversation_type");
                        string userId = prefresh_previewURL_dataTable.Rows[index].Field<string>("chatColleagueID");
                        string chatWebURL = prefresh_previewURL_dataTable.Rows[index].Field<string>("chatWebURL");
                        // A download is tried only with a non-empty id and a URL. Otherwise
                        // filepath stays empty and the row takes the placeholder branch.
                        if (userId != string.Empty && !string.IsNullOrEmpty(chatWebURL))
                        {
                            var imagethumbnail = new ImageThumbnail(MainFrameControl);
                            filepath = imagethumbnail.DownlodChatImage_Linkedin(userId, chatWebURL);
                        }
                        // Getting back the default-user pack URI counts the same as a failed
                        // download. The conversation type is needed because it is half of the
                        // lookup key below.
                        if (!string.IsNullOrEmpty(filepath) && !filepath.Equals("pack://application:,,,/Resources/UserControl/chat_defaultuser.png") && !string.IsNullOrEmpty(chatconversation_type))
                        {
                            if (chatColleagueMasterList != null)
                            {
                                // Rows are matched on both chatColleagueID and
                                // chatconversation_type, so only rows of the same conversation
                                // type as this input row are updated.
                                var drChatColleagues = chatColleagueMasterList.Select("chatColleagueID='" + userId + "' and chatconversation_type='" + chatconversation_type + "'");
                                lock (chatColleagueMasterList)
                                {
                                    UpdateImageToMasterList(drChatColleagues, filepath);
                                }
                            }
                            // The source table is updated as well, so a later merge from it
                            // carries the new image instead of the old one.
                            if (LinkedinContatctTable != null)
                            {
                                var drChatColleagues = LinkedinContatctTable.Select("chatColleagueID='" + userId + "' and chatconversation_type='" + chatconversation_type + "'");
                                lock (LinkedinContatctTable)
                                {
                                    UpdateImageToMasterList(drChatColleagues, filepath);
                                }
                            }
                            // The displayed list holds its own rows, so it is updated separately
                            // from the master list.
                            if (chatColleagueList != null)
                            {
                                var drChatColleagues = chatColleagueList.Select("chatColleagueID='" + userId + "' and chatconversation_type='" + chatconversation_type + "'");
                                lock (chatColleagueList)
                                {
                                    UpdateImageToMasterList(drChatColleagues, filepath);
                                }
                            }

                            

                            //Update in Invite Popup Contact List
                            if (this.MainFrameControl.headertabUserControl != null && this.MainFrameControl.headertabUserControl.invitecall != null)
                            {
                                // Passes the same id and path on, so the invite popup shows the
                                // image without downloading it again.
                                this.MainFrameControl.headertabUserControl.invitecall.RefreshLinkeidnDownloadImages(userId, filepath);
                            }
                        }
                        else
                        {
                            // Only rows in LinkedinContatctTable are marked; rows in the master
                            // and displayed lists are left as they are.
                            DataRow[] drchatColleagues = LinkedinContatctTable.Select(string.Format("chatColleagueID='{0}' and chatconversation_type='{1}'", userId, chatconversation_type));

                            DisplayPlaceHolder(drchatColleagues);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The catch is inside the loop, so one failing row is logged and the next
                        // row is still processed.
                        Helper.WriteToLogFile("RefreshImageThumbnail_Linkedin Chat CollegueList ex::" + ex.Message, LoggingLevel.Error);
                    }
                }
                // BeginInvoke returns at once. The save runs later on the application dispatcher
                // at SystemIdle, after this method has released the image lock.
                if (Application.Current != null && Constants.loggedInState == 1)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (System.Action)(() =>
                    {
                        MainFrame.SaveImageFileDictionary();
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshImageThumbnail_Linkedin Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            finally
            {
                // Runs on every path, including the early break on logout and any exception, so
                // the other refresh method is never blocked for good.
                if (imageRefreshLockTaken)
                    System.Threading.Monitor.Exit(imageRefreshLock);
            }

        }
        /// <summary>
        /// Removes every master-list row whose chatType is GoogleEmailAddress, on the dispatcher
        /// and under the table lock. GoogleContatctTable itself is not touched. Nothing happens
        /// when the master list is empty or has no such rows.
        /// </summary>
        public void RemoveAllGoogleContacts()
        {
            try
            {
                if (chatColleagueMasterList != null && chatColleagueMasterList.Rows.Count > 0)
                {
                    UpdaterDelegate updaterDel = null;
                    // The rows are selected before the lock is taken. The removal inside the
                    // delegate then works on that fixed array.
                    DataRow[] GoogleeDatarow = chatColleagueMasterList.Select("chatType='" + (int)MainFrame.CollegueListType.GoogleEmailAddress + "'");
                    if (GoogleeDatarow.Length > 0)
                    {
                        lock (chatColleagueMasterList)
                        {
                            Dispatcher.Invoke(updaterDel = () =>
                            {
                                try
                                {
                                    foreach (var DataRow in GoogleeDatarow)
                                    {
                                        chatColleagueMasterList.Rows.Remove(DataRow);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("RemoveAllGoogleContacts Ex_chatColleagueMasterList.Rows.Remove" + ex.Message.ToString(), LoggingLevel.Error);
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RemoveAllGoogleContacts Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Removes every row, from both GoogleContatctTable and chatOutlookColleagueMasterList,
        /// whose chatEmailID matches an address in the list passed in. The removal runs directly on
        /// the calling thread.
        /// </summary>
        public void RemoveInvitedGoogleandOutlookContacts(string pstrmailids)
        {
            try
            {
                char[] delimiterChars = { ',', '"' };
                // Splitting on commas and double quotes turns "a@x","b@y" into "", "a@x", "", "",
                // "b@y", "". Empty pieces are skipped below. Spaces are not trimmed, so "a@x, b@y"
                // yields " b@y", which matches no address.
                string[] strarrayMailids = pstrmailids.Split(delimiterChars);
                foreach (string mailid in strarrayMailids)
                {
                    if (GoogleContatctTable != null && GoogleContatctTable.Rows.Count > 0)
                    {
                        if (mailid != string.Empty && mailid != "")
                        {
                            // Doubling single quotes keeps an address such as o'neil@x valid
                            // inside the filter literal: it becomes o''neil@x.
                            DataRow[] GoogleeDatarow = GoogleContatctTable.Select("chatEmailID='" + mailid.Replace("'", "''") + "'");
                            if (GoogleeDatarow.Length > 0)
                            {
                                foreach (var DataRow in GoogleeDatarow)
                                {
                                    GoogleContatctTable.Rows.Remove(DataRow);
                                }
                            }
                        }
                    }
                    // The Outlook list is checked for each address on its own, even when the
                    // Google table is empty.
                    if (chatOutlookColleagueMasterList != null && chatOutlookColleagueMasterList.Rows.Count > 0)
                    {
                        if (mailid != string.Empty && mailid != "")
                        {
                            DataRow[] ldrOutlook = chatOutlookColleagueMasterList.Select("chatEmailID='" + mailid.Replace("'", "''") + "'");
                            if (ldrOutlook.Length > 0)
                            {
                                foreach (var DataRow in ldrOutlook)
                                {
                                    chatOutlookColleagueMasterList.Rows.Remove(DataRow);
                                }
                            }
                        }
                    }                            
                }
            }
            catch (Exception ex)
            {
                // A failure stops processing of the remaining addresses; rows removed before it
                // stay removed.
                Helper.WriteToLogFile("iRemoveInvitedGoogleContacts" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Same flow as the LinkedIn refresh, with these differences. The download key is the last
        /// path segment of chatWebURL. Matching rows in GoogleContatctTable are updated, and the
        /// Google invite list is notified. Failures put placeholders on the Google source rows. The
        /// shared lock keeps it from running at the same time as the LinkedIn refresh.
        /// </summary>
        private void RefreshImageThumbnail_Google(DataTable prefresh_previewURL_dataTable)
        {
            bool imageRefreshLockTaken = false;
            try
            {
                // Mirrors the LinkedIn refresh: a running LinkedIn image download holding the
                // shared lock is allowed to finish first.
                System.Threading.Monitor.Enter(imageRefreshLock, ref imageRefreshLockTaken);
                int count = prefresh_previewURL_dataTable.Rows.Count;
                // Declared outside the loop so the per-row catch can include the name and path in
                // its log line.
                string str_colleagueImageName = string.Empty;
                string filepath = string.Empty;
                for (int index = 0; index < count; ++index)
                {
                    try
                    {
                        if (Constants.loggedInState == 0)
                        {
                            break;
                        }
                        // Reset for every row, so a path from the previous row is never applied to
                        // this one.
                        filepath = string.Empty;
                        string chatWebURL = prefresh_previewURL_dataTable.Rows[index].Field<string>("chatWebURL");
                        string chatconversation_type = prefresh_previewURL_dataTable.Rows[index].Field<string>("chatconversation_type");
                        string userId = prefresh_previewURL_dataTable.Rows[index].Field<string>("chatColleagueID");
                        // Takes the text after the last "/": "x/y/pic1.jpg" gives "pic1.jpg". A
                        // URL ending in "/" gives an empty name and no download. A URL with no "/"
                        // gives the whole string, because LastIndexOf returns -1 and -1 + 1 = 0.
                        str_colleagueImageName = chatWebURL.Substring(chatWebURL.LastIndexOf("/") + 1);
                        if (chatWebURL != null && str_colleagueImageName != string.Empty)
                        {
                            var imagethumbnail = new ImageThumbnail(MainFrameControl);
                            filepath = imagethumbnail.DownlodChatImage_Google(str_colleagueImageName, chatWebURL);
                        }
                        // As in the LinkedIn refresh, the default-user pack URI means no usable
                        // image, and such rows fall to the placeholder branch.
                        if (!string.IsNullOrEmpty(filepath) && !filepath.Equals("pack://application:,,,/Resources/UserControl/chat_defaultuser.png") && !string.IsNullOrEmpty(chatconversation_type))
                        {
                            if (chatColleagueMasterList != null)
                            {
                                var drChatColleagues = chatColleagueMasterList.Select("chatColleagueID='" + userId + "' and chatconversation_type='" + chatconversation_type + "'");
                                lock (chatColleagueMasterList)
                                {
                                    UpdateImageToMasterList(drChatColleagues, filepath);
                                }
                            }

                            // Unlike the LinkedIn refresh, the source table and the displayed list
                            // are updated only when they contain rows.
                            if (GoogleContatctTable != null && GoogleContatctTable.Rows.Count > 0)
                            {
                                var drChatColleagues = GoogleContatctTable.Select("chatColleagueID='" + userId + "' and chatconversation_type='" + chatconversation_type + "'");
                                lock (GoogleContatctTable)
                                {
                                    UpdateImageToMasterList(drChatColleagues, filepath);
                                }
                            }
                            if (chatColleagueList != null && chatColleagueList.Rows.Count > 0)
                            {
                                var drChatColleagues = chatColleagueList.Select("chatColleagueID='" + userId + "' and chatconversation_type='" + chatconversation_type + "'");
                                lock (chatColleagueList)
                                {
                                    UpdateImageToMasterList(drChatColleagues, filepath);
                                }
                            }

                            //Update in Invite Popup Contact List
                            if (this.MainFrameControl.headertabUserControl != null && this.MainFrameControl.inviteColleagues != null && this.MainFrameControl.inviteColleagues.inviteGmail != null)
                            {
                                // The Google invite list gets the id and new path, so it can show
                                // the same downloaded file.
                                this.MainFrameControl.inviteColleagues.inviteGmail.RefreshGoogleDownloadImages(userId, filepath);
                            }
                        }
                        else
                        {
                            // Only GoogleContatctTable rows are given the placeholder look.
                            DataRow[] drchatColleagues = GoogleContatctTable.Select("chatColleagueID='" + userId + "' and chatconversation_type='" + chatconversation_type + "'");

                            DisplayPlaceHolder(drchatColleagues);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The per-row catch logs the image name and path, then moves on to the
                        // next row.
                        Helper.WriteToLogFile("RefreshImageThumbnail_Google Chat CollegueList ex::" + str_colleagueImageName + "::" + filepath + "::" + ex.Message, LoggingLevel.Error);
                    }
                }
                // The image dictionary is saved later, at idle priority, and only while the user
                // is still logged in (state 1).
                if (Application.Current != null && Constants.loggedInState == 1)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (System.Action)(() =>
                    {
                        MainFrame.SaveImageFileDictionary();
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshImageThumbnail_Google Chat CollegueList ex::" + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                if (imageRefreshLockTaken)
                    System.Threading.Monitor.Exit(imageRefreshLock);
            }
        }
        /// <summary>
        /// Returns whatever AuthenticationAccesstoken.GetAccessToken gives for the refresh token
        /// passed in, called with the "ReauthenticateGoogle" tag. Any exception is logged and an
        /// empty string is returned.
        /// </summary>
        public string GetRefreshToken(string RefreshToken)
        {
            try
            {
                var objAuthenticationAccesstoken = new AuthenticationAccesstoken(MainFrameControl);
                var accessToken = objAuthenticationAccesstoken.GetAccessToken(RefreshToken, "ReauthenticateGoogle");
                return accessToken;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetRefreshToken Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            return string.Empty;
        }
        /// <summary>
        /// Switches each given row from image to placeholder. It sets an upper-cased name derived
        /// from chatScreenname, picks a random placeholder colour, collapses the image grid and
        /// shows the placeholder grid. Rows are changed in place. An empty sequence changes
        /// nothing.
        /// </summary>
        private void DisplayPlaceHolder(IEnumerable<DataRow> datarowparam)
        {
            foreach (DataRow dr in datarowparam)
            {
                {
                    dr["ProfileNameForPlaceholder"] = Helper.GetUserNameForPlaceHolder(dr["chatScreenname"].ToString(), "chat").ToUpper();
                    // Random.Next(0, 9) returns 0 to 8, since the upper bound is exclusive, so
                    // ProfilePlaceHolderGridColor must have at least nine entries.
                    dr["gridProfilePlaceHolderColor"] = Helper.ProfilePlaceHolderGridColor[Convert.ToInt16(new Random().Next(0, 9))];
                    dr["gridProfileImageVisibility"] = "Collapsed";
                    dr["gridProfilePlaceHolderVisibility"] = "Visible";
                }
            }
        }
        /// <summary>
        /// Adds one synthetic row that the list shows as the LinkedIn connect entry. This happens
        /// only when the site has the employee invitation flag set or the user type is "S". Nothing
        /// checks for an existing connect row, so each qualifying call adds another one.
        /// </summary>
        public void CreateLinkedinConnectButton()
        {
            try
            {
                {
                    MainFrame.UpdateDelegate updaterDel = null;
                    if (MainFrameControl.CurrentSite.isblnemployeeInvitationFlag || MainFrameControl.CurrentSite.userType == "S")
                    {
                        // NewRow gives the master list's schema, but the row does not belong to
                        // the table until Rows.Add runs on the dispatcher below.
                        DataRow ldrDataRow = chatColleagueMasterList.NewRow();
                        ldrDataRow["chatColleagueID"] = "sameDomainContacts";
                        ldrDataRow["chatEmailID"] = string.Empty;
                        ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        ldrDataRow["chatPresence"] = (int)MainFrame.CollegueStatusID.Unavailable;
                        ldrDataRow["chatPresenceString"] = "Offline";
                        ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                        // chatPresenceType and chatType use the LinkedinConnect values, so filters
                        // on either column can single out this row.
                        ldrDataRow["chatPresenceType"] = (int)MainFrame.ChatPresenceType.LinkedinConnect;
                        ldrDataRow["chatPresenceImageVisibility"] = "Collapsed";
                        ldrDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                        ldrDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                        ldrDataRow["chatPresenceImageOutlookVisibility"] = "Visible";
                        ldrDataRow["chatScreenname"] = string.Empty;
                        ldrDataRow["chatType"] = (int)MainFrame.CollegueListType.LinkedinConnect;
                        ldrDataRow["chatconversation_type"] = "groupchat";
                        ldrDataRow["gridColleagueViewVisibility"] = "Collapsed";
                        ldrDataRow["gridSameDomainColleaguesVisibility"] = "Collapsed";
                        ldrDataRow["gridOtherDomainColleaguesVisibility"] = "Collapsed";
                        // Of the grid visibility columns, only the LinkedIn connect grid is
                        // "Visible", so the row shows as a connect button and not as a colleague.
                        ldrDataRow["gridLinkedinConnectVisibility"] = "Visible";
                        ldrDataRow["gridGoogleConnectVisibility"] = "Collapsed";
                        ldrDataRow["NetworkContactsType"] = (int)NetworkContactsType.Linkedin;
                        // The row is added on the UI thread through a synchronous Invoke, while
                        // the master-list lock is held.
                        lock (chatColleagueMasterList)
                        {
                            Dispatcher.Invoke(updaterDel = () =>
                            {
                                try
                                {
                                    chatColleagueMasterList.Rows.Add(ldrDataRow);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("CreateLinkedinConnectButton chatColleagueMasterList.Rows.Add ::" + ex.Message, LoggingLevel.Error);
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateLinkedinConnectButton Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Adds the Google connect row, under the same site condition as the LinkedIn one. It uses
        /// the GoogleConnect presence and list types, and only the Google connect grid is visible.
        /// As with the LinkedIn row, each qualifying call adds a new row.
        /// </summary>
        public void CreateGoogleConnectButton()
        {
            try
            {
                {
                    MainFrame.UpdateDelegate updaterDel = null;
                    if (MainFrameControl.CurrentSite.isblnemployeeInvitationFlag || MainFrameControl.CurrentSite.userType == "S")
                    {
                        DataRow ldrDataRow = chatColleagueMasterList.NewRow();
                        ldrDataRow["chatColleagueID"] = "sameDomainContacts";
                        ldrDataRow["chatEmailID"] = string.Empty;
                        ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        ldrDataRow["chatPresence"] = (int)MainFrame.CollegueStatusID.Unavailable;
                        ldrDataRow["chatPresenceString"] = "Offline";
                        ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                        ldrDataRow["chatPresenceType"] = (int)MainFrame.ChatPresenceType.GoogleConnect;
                        ldrDataRow["chatPresenceImageVisibility"] = "Collapsed";
                        ldrDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                        ldrDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                        ldrDataRow["chatPresenceImageOutlookVisibility"] = "Visible";
                        ldrDataRow["chatScreenname"] = string.Empty;
                        ldrDataRow["chatType"] = (int)MainFrame.CollegueListType.GoogleConnect;
                        ldrDataRow["chatconversation_type"] = "groupchat";
                        ldrDataRow["gridColleagueViewVisibility"] = "Collapsed";
                        ldrDataRow["gridSameDomainColleaguesVisibility"] = "Collapsed";
                        ldrDataRow["gridOtherDomainColleaguesVisibility"] = "Collapsed";
                        ldrDataRow["gridGoogleConnectVisibility"] = "Visible";
                        ldrDataRow["gridLinkedinConnectVisibility"] = "Collapsed";
                        ldrDataRow["NetworkContactsType"] = (int)NetworkContactsType.Linkedin;
                        lock (chatColleagueMasterList)
                        {
                            // The add runs synchronously on the dispatcher while the table lock is
                            // held; a failure there is logged inside the delegate.
                            Dispatcher.Invoke(updaterDel = () =>
                            {
                                try
                                {
                                    chatColleagueMasterList.Rows.Add(ldrDataRow);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("CreateGoogleConnectButton chatColleagueMasterList.Rows.Add ::" + ex.Message, LoggingLevel.Error);
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGoogleConnectButton Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Blanks the Google access and refresh tokens both in memory and in the user document
        /// config, then saves the config. The config is cleared and saved even when
        /// MainFrameControl is null.
        /// </summary>
        public void ClearDocumentConfigGoogleAccessToken()
        {
            try
            {
                if (this.MainFrameControl != null)
                {
                    this.MainFrameControl.Google_AccessToken = "";
                    this.MainFrameControl.Google_RefreshToken = "";
                }
                DocUserConfig.document.Google_AccessToken = string.Empty;
                DocUserConfig.document.Google_RefreshToken = string.Empty;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ClearDocumentConfigGoogleAccessToken Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Hover highlight: sets the button text to the colour parsed from the ARGB hex string. The
        /// matching MouseLeave puts it back to white. Both handlers assume the sender is a Button.
        /// </summary>
        private void btnGoogle_MouseEnter(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            button.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FF29ABE2"));

        }
        private void btnGoogle_MouseLeave(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            button.Foreground = Brushes.White;
        }
        /// <summary>
        /// Same hover colour as the Google button, so both connect buttons behave alike.
        /// </summary>
        private void btnLinkedin_MouseEnter(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            button.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FF29ABE2"));
        }
        private void btnLinkedin_MouseLeave(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            button.Foreground = Brushes.White;
        }
        /// <summary>
        /// Starts the Google contacts request on a new authentication window, then shows it
        /// modally. ShowDialog blocks until the window closes, and the analytics event is logged
        /// after that, whatever the outcome.
        /// </summary>
        public void btnGoogle_Click(object sender, RoutedEventArgs e)
        {
            var objWebbrowserAuthenticate = new WebbrowserAuthenticate(MainFrameControl);
            objWebbrowserAuthenticate.GetGoogleContacts();
            objWebbrowserAuthenticate.ShowDialog();
            GoogleAnalyticsLogger.LogEvent("Invitations", "Google configured");
        }
        /// <summary>
        /// LinkedIn counterpart of btnGoogle_Click; the event is logged only after the modal window
        /// closes.
        /// </summary>
        public void btnLinkedin_Click(object sender, RoutedEventArgs e)
        {
            var objWebbrowserAuthenticate = new WebbrowserAuthenticate(MainFrameControl);            
            objWebbrowserAuthenticate.GetLinkdinContacts();
            objWebbrowserAuthenticate.ShowDialog();
            GoogleAnalyticsLogger.LogEvent("Invitations", "Linkedin configured");            
        }
        
        /// <summary>
        /// When the network is available, hides the empty-colleagues panel, stops the error display
        /// timer if one exists and turns the refresh controls back on, then returns. When it is
        /// not, it turns the refresh controls off and calls Changes_People_Team_Table.
        /// </summary>
        internal void NetworkChange_NetworkAvailabilityChanged(Boolean isNetworkAvailable)
        {
            if (isNetworkAvailable)
            {
                MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Collapsed;
                if (_errorDisplayTimer != null)
                    _errorDisplayTimer.Enabled = false;
                MainFrameControl.chatAddMenuBar.MnuRefresh.IsEnabled = true;
                MainFrameControl.chatAddMenuBar.imgRefresh1.IsEnabled = true;
                return;
            }
            MainFrameControl.chatAddMenuBar.MnuRefresh.IsEnabled = false;
            MainFrameControl.chatAddMenuBar.imgRefresh1.IsEnabled = false;
            Changes_People_Team_Table();
        }

        }
    }
