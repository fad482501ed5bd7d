/*
 * Builds the chat colleague list from a server response and keeps it current: GetTeams and
 * createChatList subscribe onAdhocListFetched to a FenroDorJsonConnector and request the list, and
 * that handler parses the JSON into DataTables of people rows and team rows.
 * chatColleagueMasterList holds the display rows, refresh_previewURL_dataTable holds the remote
 * photo URLs for the same ids, and level_badges_image_DataTable lists level images. After building
 * the tables, the handler logs counts to analytics, binds the list view, refreshes presence on the
 * main frame and selects the tab to show. StartRefreshImageThumbnailThread later reads those
 * shared tables on background STA threads, which is why row changes are made under a lock on the
 * table. IsFetchStarted and IsDatacontextchangedflag are the shared flags that link the fetch, the
 * binding and later steps.
 */
using Hardcodet.Wpf.TaskbarNotification;
using Unity;
using Microsoft.Win32;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DrareTo;
using SeldaTra;

using Polenter.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using System.Drawing;
using System.Media;
using System.Data.SQLite;
using System.Windows.Documents;
using System.Speech.Recognition;
using System.Speech.Synthesis;
using System.Windows.Media;
using GalaSoft.MvvmLight;
namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl
    {
        #region Event Handlers

        /// <summary>
        /// Receives the connector's list response and rebuilds all list tables from scratch, so
        /// each call replaces the whole list rather than merging into it. On a refused connection,
        /// an unresolved host, a null body or a SERVERTIMEOUT marker, it shows the request error
        /// and returns before any table is touched, so the previous rows stay bound to the view. On
        /// success it ends by binding the data, refreshing presence on the main frame and clearing
        /// firstTimeLaunch.
        /// </summary>
        public void onAdhocListFetched(object sender)
        {
            // The sender is the request object that carries both the connector that raised the
            // event and the raw response data.
            SoldaFen soldaFen = (SoldaFen)sender;
            // Unsubscribes at once so that this connector runs the handler only once; GetTeams and
            // createChatList attach it again for every new request.
            soldaFen.mobjConnector.AdhocListResponseEvent -= new FenroDorJsonConnector.NotifyAdhocListResponseEvent(onAdhocListFetched);
            // This second connector is used only for GetDataSetFromJSON; it sends no request of
            // its own.
            FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
         
            String jsonResponse = soldaFen.requestData.strResponse;

            // The two message checks match the text of the usual socket and DNS failure messages
            // in lower case, so they work whatever case the error text comes in.
            if (jsonResponse == null
                || jsonResponse.ToLower().Contains("no connection could be made because the target machine actively refused it")
                || jsonResponse.ToLower().Contains("the remote name could not be resolved")
                || (soldaFen.requestData!=null && soldaFen.requestData.strServerError =="SERVERTIMEOUT"))
            {

                Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 7= " +  soldaFen.mobjConnector.serverError, LoggingLevel.Critical, null, false);

                // The early return also skips nullifySoldaFenDataObject, so the request object is
                // not cleared on this path.
                ShowRequestProcessingError(true);
                return;
            }
            // Releases the DataSet left from an earlier parse before the references are reset
            // below.
            if (ldsColleaguesList!=null)
            {
                ldsColleaguesList.Clear();
                ldsColleaguesList.Dispose();
            }
           
            ldsColleaguesList = null;
            ldrDataRow = null;
            dv_master = null;
            // A new table is created instead of clearing the old one, so any view still bound to
            // the old table keeps its rows until setDataContextToListView rebinds.
            chatColleagueMasterList = new DataTable();
            Changes_People_Team_Table();
           
            // Parallel table that gets one row per display row, keyed by id and type, holding the
            // remote photo URL that the thumbnail thread downloads later.
            refresh_previewURL_dataTable = new DataTable();

            // Both tables get the same schema from InitializeDatatable_listview, so the column
            // names written below exist in each of them.
            chatColleagueMasterList = InitializeDatatable_listview(chatColleagueMasterList);
            refresh_previewURL_dataTable = InitializeDatatable_listview(refresh_previewURL_dataTable);

            // fetch Level and badges package related images
            level_badges_image_DataTable = new DataTable();
            // Rebuilt on every fetch, so StartRefreshImageThumbnailThread always sees the level
            // images that go with the current list.
            level_badges_image_DataTable = Initialize_level_badges_imageDataTable(level_badges_image_DataTable);

          

            // An empty body skips parsing entirely: the tables stay empty, isZeroFollowers is left
            // unchanged, and the analytics and binding steps below still run with zero rows.
            if (jsonResponse != String.Empty)
            {
                try
                {
                    // If unescaping throws, the error is only logged and the raw string goes on to
                    // the JSON parser unchanged.
                    jsonResponse = System.Uri.UnescapeDataString(jsonResponse);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("createChatList =" + ex.Message, LoggingLevel.Debug, null, false);
                }

                ldsColleaguesList = jsonConnector.GetDataSetFromJSON(jsonResponse);
                // The response may hold a users table, a conversations table or both; if it holds
                // neither, isZeroFollowers is set to true and no rows are added.
                if (ldsColleaguesList.Tables["users"] != null || ldsColleaguesList.Tables["conversations"] != null)
                {
                    if (ldsColleaguesList.Tables["users"] != null)
                    {
                        MainFrameControl.isZeroFollowers = false;
                       
                        DataTable dt = ldsColleaguesList.Tables["users"];

                        for (var i = 0; i < dt.Rows.Count; i++)
                        {
                            // Checked on each row so that logging out mid-build stops the loop;
                            // the rows added so far are still bound and shown.
                            if (Constants.loggedInState == (int)Enums.LoginState.LoggedOut)
                                break;

                            var chatColleagueID = dt.Rows[i]["id"].ToString();

                            // Skips an id already present as a chat row, so a person listed twice
                            // in the response appears once. A team with the same id is not a
                            // duplicate, because the filter also checks the conversation type.
                            if (chatColleagueMasterList.Select("chatColleagueID='" + chatColleagueID + "' and chatconversation_type='chat'").Length == 0)
                            {

                                // ldrDataRow and ldrTempDataRow are fields reused for each row;
                                // each pair is added to its own table at the end of the iteration.
                                ldrDataRow = chatColleagueMasterList.NewRow();
                                ldrTempDataRow = refresh_previewURL_dataTable.NewRow();

                                ldrDataRow["chatconversation_type"] = "chat";
                                ldrDataRow["chatColleagueID"] = dt.Rows[i]["id"];
                                ldrTempDataRow["chatColleagueID"] = dt.Rows[i]["id"];
                                ldrTempDataRow["chatconversation_type"] = "chat";
                                
                                ldrDataRow["chatEmailID"] = dt.Rows[i]["email"];

                                string chatColleagueName = string.Empty;
                                string screenName = string.Empty;
                               
                                if (dt.Rows[i]["name"] != null)
                                {
                                    // Names arrive percent-encoded, so they are unescaped and then
                                    // passed through GetSpecialCharactersFromString before
                                    // display.
                                    chatColleagueName = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(dt.Rows[i]["name"])));
                                    ldrDataRow["chatScreenname"] = chatColleagueName;
                                    // This first letter is overwritten below by
                                    // GetUserNameForPlaceHolder, which sets the placeholder text
                                    // that is actually stored.
                                    screenName = chatColleagueName.Length > 0 ? chatColleagueName.Substring(0, 1) : string.Empty;
                                }

                                var is_hasdefault_photo = "False";

                                if (dt.Columns.Contains("has_default_photo"))
                                {
                                    is_hasdefault_photo = dt.Rows[i]["has_default_photo"].ToString();
                                }
                                ldrDataRow["has_default_photo"] = is_hasdefault_photo;
                                // The placeholder text is uppercased before storage, so a result
                                // of "ab" is shown as "AB".
                                screenName = Helper.GetUserNameForPlaceHolder(chatColleagueName, "chat");
                                ldrDataRow["ProfileNameForPlaceholder"] = screenName.ToUpper();
                                // Each row starts with the image hidden and the letter placeholder
                                // shown; the photo is loaded separately from the URL kept in the
                                // temp row.
                                ldrDataRow["gridProfileImageVisibility"] = Visibility.Collapsed.ToString();
                                ldrDataRow["gridProfilePlaceHolderVisibility"] = Visibility.Visible.ToString();
                                // The number from getSumOfDigits for the id is used as an index
                                // into ProfilePlaceHolderGridColor, so rows whose ids give the
                                // same number share a placeholder color.
                                int sum = Helper.getSumOfDigits(chatColleagueID);
                                ldrDataRow["gridProfilePlaceHolderColor"] = Helper.ProfilePlaceHolderGridColor[Convert.ToInt16(sum)];

                                if (dt.Columns.Contains("user_type"))
                                {
                                    var user_type = dt.Rows[i]["user_type"].ToString();
                                    // A user_type of "S" in any case marks the row as admin; any
                                    // other value leaves the isAdmin column at its table default.
                                    if (user_type.ToUpper().Equals("S"))
                                    {
                                        ldrDataRow["isAdmin"] = Visibility.Visible.ToString();
                                    }
                                }
                                 //START PRESENCE
                                string presenceString = dt.Rows[i]["presence_string"].ToString();

                                // An empty presence string is treated as "Offline" so that the
                                // status text and presence mapping below always have a value.
                                if (presenceString == null || presenceString == String.Empty)
                                {
                                    presenceString = "Offline";
                                }
                                //END PRESENCE

                                //START CUSTOM STATUS
                                if (dt.Columns.Contains("custom_status"))
                                {
                                    // A non-empty custom status is unescaped and shown; otherwise,
                                    // or when the column is missing, the presence text is shown in
                                    // its place.
                                    if ((dt.Rows[i]["custom_status"] != null) && (Convert.ToString(dt.Rows[i]["custom_status"]) != String.Empty))
                                    {
                                        ldrDataRow["customStatusText"] = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(dt.Rows[i]["custom_status"])));
                                    }
                                    else
                                    {
                                        ldrDataRow["customStatusText"] = presenceString;
                                    }
                                }
                                else
                                {
                                    ldrDataRow["customStatusText"] = presenceString;
                                }

                                // One global flag controls whether status text is shown, so it is
                                // the same for every row in a fetch.
                                if (MainFrameControl.customStatusFlag)
                                {
                                    ldrDataRow["customStatusTextVisibility"] = Visibility.Visible.ToString();
                                }
                                else
                                {
                                    ldrDataRow["customStatusTextVisibility"] = Visibility.Collapsed.ToString();
                                }
                                //END CUSTOM STATUS

                                if (dt.Columns.Contains("active_at"))
                                {
                                    ldrDataRow["active_at"] = dt.Rows[i]["active_at"];
                                }

                                // The displayed photo starts as the bundled default image; the
                                // server URL is kept both in chatWebURL and in the temp row for
                                // the later download.
                                ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                ldrTempDataRow["chatPhoto"] = dt.Rows[i]["photo"];
                                ldrDataRow["chatWebURL"] = dt.Rows[i]["photo"];

                                // All rows built here get contacts type 0.
                                ldrDataRow["NetworkContactsType"] = 0;

                                ldrDataRow["chatPresence"] = dt.Rows[i]["presence_option_id"];


                                if (presenceString == string.Empty)
                                {
                                    presenceString = "Offline";
                                }

                                ldrDataRow["chatPresenceString"] = presenceString;

                                // Comparison is case-insensitive. Online, Online On Mobile, Busy
                                // and Idle all get chatType 1; any other string, for example
                                // "Away", falls through to the offline image and chatType 0. Teams
                                // use chatType 2 below.
                                if (presenceString.ToLower() == "Online".ToLower())
                                {
                                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_online.png";
                                    ldrDataRow["chatType"] = 1;
                                    ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.ONLINE;
                                    ldrDataRow["chatPresenceImageVisibility"] = Visibility.Visible.ToString();
                                    ldrDataRow["chatPresenceImageMobileVisibility"] = Visibility.Collapsed.ToString();
                                    ldrDataRow["chatPresenceImageTeamVisibility"] = Visibility.Collapsed.ToString();
                                    ldrDataRow["chatPresenceImageOutlookVisibility"] = Visibility.Collapsed.ToString();
                                }
                                else if (presenceString.ToLower() == "Online On Mobile".ToLower())
                                {
                                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_mobile.png";
                                    ldrDataRow["chatType"] = 1;
                                    ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.ONLINE_ON_MOBILE;
                                    ldrDataRow["chatPresenceImageVisibility"] = Visibility.Collapsed.ToString();
                                    ldrDataRow["chatPresenceImageMobileVisibility"] = Visibility.Visible.ToString();
                                    ldrDataRow["chatPresenceImageTeamVisibility"] = Visibility.Collapsed.ToString();
                                    ldrDataRow["chatPresenceImageOutlookVisibility"] = Visibility.Collapsed.ToString();
                                } 
                                else if (presenceString.ToLower() == "Busy".ToLower())
                                {
                                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_busy.png";
                                    ldrDataRow["chatType"] = 1;
                                    ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.BUSY;
                                    ldrDataRow["chatPresenceImageVisibility"] = Visibility.Visible.ToString();
                                    ldrDataRow["chatPresenceImageMobileVisibility"] = Visibility.Collapsed.ToString();
                                    ldrDataRow["chatPresenceImageTeamVisibility"] = Visibility.Collapsed.ToString();
                                    ldrDataRow["chatPresenceImageOutlookVisibility"] = Visibility.Collapsed.ToString();
                                }
                                else if (presenceString.ToLower() == "Idle".ToLower())
                                {
                                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_idle.png";
                                    ldrDataRow["chatType"] = 1;
                                    ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.IDLE;
                                    ldrDataRow["chatPresenceImageVisibility"] = Visibility.Visible.ToString();
                                    ldrDataRow["chatPresenceImageMobileVisibility"] = Visibility.Collapsed.ToString();
                                    ldrDataRow["chatPresenceImageTeamVisibility"] = Visibility.Collapsed.ToString();
                                    ldrDataRow["chatPresenceImageOutlookVisibility"] = Visibility.Collapsed.ToString();
                                }
                                else
                                {
                                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                                    ldrDataRow["chatType"] = 0;
                                    ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.OFFLINE;
                                    ldrDataRow["chatPresenceImageVisibility"] = Visibility.Visible.ToString();
                                    ldrDataRow["chatPresenceImageMobileVisibility"] = Visibility.Collapsed.ToString();
                                    ldrDataRow["chatPresenceImageTeamVisibility"] = Visibility.Collapsed.ToString();
                                    ldrDataRow["chatPresenceImageOutlookVisibility"] = Visibility.Collapsed.ToString();
                                }
                                

                                // People rows get a conversation id only when the server sends
                                // one; team rows use their own id.
                                if (dt.Columns.Contains("conversation_id"))
                                {
                                    ldrDataRow["chatconversation_id"] = dt.Rows[i]["conversation_id"];
                                }

                               
                                // People rows never show the mute icon; only team rows read
                                // is_muted.
                                ldrDataRow["muteVisibility"] = Visibility.Collapsed.ToString();
                                try
                                {
                                    // The lock matches the one RefreshLevelAndBadgeImage takes on
                                    // this table, so a badge thread left running from an earlier
                                    // call does not update rows while one is being added.
                                    lock (chatColleagueMasterList)
                                    {
                                        chatColleagueMasterList.Rows.Add(ldrDataRow);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failed add is logged, but the temp row is still added
                                    // below, so the photo table can hold an id that has no display
                                    // row.
                                    Helper.WriteToLogFile("createchatlist chatColleagueMasterList.Rows.Add ::" + ex.Message, LoggingLevel.Critical, null, true);
                                }

                                refresh_previewURL_dataTable.Rows.Add(ldrTempDataRow);

                            }
                        }
                    }

                    if (ldsColleaguesList.Tables["conversations"] != null)
                    {
                        MainFrameControl.isZeroFollowers = false;
                        DataTable dt = ldsColleaguesList.Tables["conversations"];

                        for (var i = 0; i < dt.Rows.Count; i++)
                        {
                            if (Constants.loggedInState == (int)Enums.LoginState.LoggedOut)
                                break;

                            var chatColleagueID = dt.Rows[i]["id"].ToString();
                            bool isFetch = false;
                            // Same duplicate rule as for people, but checked against groupchat
                            // rows, so each team id is added once per fetch.
                            if (chatColleagueMasterList.Select("chatColleagueID='" + chatColleagueID + "' and chatconversation_type='groupchat'").Length == 0)
                            {
                                isFetch = true;
                            }
                            if (isFetch)
                            {
                                ldrDataRow = chatColleagueMasterList.NewRow();
                                ldrTempDataRow = refresh_previewURL_dataTable.NewRow();

                                ldrDataRow["creator_id"] = dt.Rows[i]["creator_id"].ToString();
                                ldrDataRow["chatconversation_type"] = "groupchat";
                                ldrDataRow["chatColleagueID"] = chatColleagueID;
                                // Team rows use the team id both as the colleague id and as the
                                // conversation id, and are all tagged ADHOC.
                                ldrDataRow["chatconversation_id"] = chatColleagueID;
                                ldrDataRow["conv_sub_type"] = "ADHOC";

                                ldrTempDataRow["chatColleagueID"] = chatColleagueID;
                               
                                ldrDataRow["coworkers_count"] = dt.Rows[i]["coworkers_count"];
                                ldrDataRow["is_default"] = dt.Rows[i]["is_default"];

                                // Optional permission columns are copied only when the response
                                // has them; otherwise the row keeps its table defaults.
                                if (dt.Columns.Contains("other_member_invite"))
                                {
                                    ldrDataRow["other_member_invite"] = dt.Rows[i]["other_member_invite"];
                                }
                                if (dt.Columns.Contains("can_view_member"))
                                {
                                    ldrDataRow["can_view_member"] = dt.Rows[i]["can_view_member"];
                                }
                                if (dt.Columns.Contains("is_team_admin"))
                                {
                                    ldrDataRow["is_team_admin"] = dt.Rows[i]["is_team_admin"];
                                }
                                if (dt.Columns.Contains("im_permission"))
                                {
                                    ldrDataRow["im_permission"] = dt.Rows[i]["im_permission"];
                                }

                                string chatColleagueName = string.Empty;
                                string screenName = string.Empty;

                                if (dt.Rows[i]["name"] != null)
                                {
                                    chatColleagueName = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(dt.Rows[i]["name"])));
                                    ldrDataRow["chatScreenname"] = chatColleagueName;
                                    screenName = chatColleagueName.Length > 0 ? chatColleagueName.Substring(0, 1) : string.Empty;
                                }

                                var is_hasdefault_photo = "False";

                                if (dt.Columns.Contains("has_default_photo"))
                                {
                                    is_hasdefault_photo = dt.Rows[i]["has_default_photo"].ToString();
                                }
                                ldrDataRow["has_default_photo"] = is_hasdefault_photo;
                                // Placeholder text for teams comes from the same helper with the
                                // groupchat mode, and the color uses the same rule as for people
                                // rows.
                                screenName = Helper.GetUserNameForPlaceHolder(chatColleagueName, "groupchat");
                                ldrDataRow["ProfileNameForPlaceholder"] = screenName.ToUpper();
                                ldrDataRow["gridProfileImageVisibility"] = Visibility.Collapsed.ToString();
                                ldrDataRow["gridProfilePlaceHolderVisibility"] = Visibility.Visible.ToString();
                                int sum = Helper.getSumOfDigits(chatColleagueID);
                                ldrDataRow["gridProfilePlaceHolderColor"] = Helper.ProfilePlaceHolderGridColor[Convert.ToInt16(sum)];

                                ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultgroup.png";
                                ldrTempDataRow["chatPhoto"] = dt.Rows[i]["photo"];
                                ldrDataRow["chatWebURL"] = dt.Rows[i]["photo"];
                                ldrDataRow["NetworkContactsType"] = 0;
                                ldrDataRow["chatPresence"] = string.Empty;

                                // Teams have no presence: the presence string is fixed to "TEAM",
                                // which the analytics step below uses to leave teams out of the
                                // people count.
                                ldrDataRow["chatPresenceString"] = "TEAM";
                                ldrTempDataRow["chatconversation_type"] = "groupchat";
                                ldrDataRow["chatType"] = 2;

                                ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_team.png";
                                ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.TEAM;
                                ldrDataRow["chatPresenceImageVisibility"] = Visibility.Collapsed.ToString();
                                ldrDataRow["chatPresenceImageMobileVisibility"] = Visibility.Collapsed.ToString();
                                ldrDataRow["chatPresenceImageTeamVisibility"] = Visibility.Visible.ToString();
                                ldrDataRow["chatPresenceImageOutlookVisibility"] = Visibility.Collapsed.ToString();

                                if (dt.Columns.Contains("has_guest_users"))
                                {
                                    ldrDataRow["has_guest_users"] = dt.Rows[i]["has_guest_users"];
                                }
                                else
                                {
                                    // Stored as the string "false" when the server omits the
                                    // column, so code reading it sees a value on every team row.
                                    ldrDataRow["has_guest_users"] = "false";
                                }
                                if (dt.Columns.Contains("is_muted") && dt.Columns.Contains("mute_end_time"))
                                {
                                    ldrDataRow["is_muted"] = dt.Rows[i]["is_muted"];
                                    ldrDataRow["mute_end_time"] = dt.Rows[i]["mute_end_time"];
                                }

                                // Reads the value already copied into the row, which happens only
                                // when both the is_muted and mute_end_time columns exist; "True"
                                // in any case shows the mute icon.
                                if (dt.Columns.Contains("is_muted") && (ldrDataRow["is_muted"].ToString().ToLower() == "true"))
                                {
                                    ldrDataRow["is_mute"] = "pack://application:,,,/Resources/UserControl/mute.png";
                                    ldrDataRow["muteVisibility"] = Visibility.Visible.ToString();
                                }
                                if (dt.Columns.Contains("updated_at"))
                                {
                                    ldrDataRow["updated_at"] = dt.Rows[i]["updated_at"];
                                }
                                try
                                {
                                    lock (chatColleagueMasterList)
                                    {
                                        chatColleagueMasterList.Rows.Add(ldrDataRow);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("createchatlist group chatColleagueMasterList.Rows.Add ::" + ex.Message, LoggingLevel.Critical, null, true);
                                }

                                refresh_previewURL_dataTable.Rows.Add(ldrTempDataRow);
                            }
                        }
                    }
                }
                else
                {
                    MainFrameControl.isZeroFollowers = true;
                }

                // The parsed DataSet is released as soon as its rows are copied; from here on only
                // the built tables hold the data.
                ldsColleaguesList.Clear();
                ldsColleaguesList.Dispose();
                ldsColleaguesList = null;
                ldrDataRow = null;
            }


            // Groups display rows by presence string. With 3 Online, 5 Offline and 2 TEAM rows it
            // yields three groups; each group is logged on its own and the non-TEAM counts add up
            // to 8 colleagues, so four events are sent.
            var query = from row in chatColleagueMasterList.AsEnumerable()
                        group row by row.Field<string>("chatPresenceString") into masterList
                        select new { Name = masterList.Key, Count = masterList.Count() };

            var allPeopleCount =0;
            foreach (var groupItem in query.ToList())
            {
                if (!"TEAM".Equals(groupItem.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    allPeopleCount = allPeopleCount + groupItem.Count;
                }

                GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", groupItem.Name, groupItem.Count);
            }

            GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched","Colleagues", allPeopleCount);

            // The LinkedIn and Google connect buttons are created only when no access token is
            // stored.
            if (MainFrameControl.Linkedin_AccessToken == null || MainFrameControl.Linkedin_AccessToken == string.Empty)
            {
                CreateLinkedinConnectButton();
            }

            if (MainFrameControl.Google_AccessToken == null || MainFrameControl.Google_AccessToken == string.Empty)
            {
                CreateGoogleConnectButton();
            }

            // The flag is set before binding so that GetOutlookandWhtsNewContacts can tell that a
            // rebinding has happened.
            IsDatacontextchangedflag = true;
            // Invoke blocks until setDataContextToListView has run on the UI thread, so the new
            // tables are bound before the presence refresh and tab selection are queued.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdaterDelegateDatacontext(setDataContextToListView), false);
            // Queued without waiting on the main frame's dispatcher; a failure in the presence
            // refresh is logged and does not affect the list.
            MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdaterDelegateNew(() =>
            {
                try
                {
                    if (MainFrameControl.tabchatscreen != null)
                    {
                        MainFrameControl.tabchatscreen.RefreshPresenceStatus();
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_ChatColleaguesList.cs  onAdhocListFetched Ex1_" + ex.Message, LoggingLevel.Critical, null, false);
                }
            }));

            // SetDataToView also queues its work, so tab selection runs after the binding above
            // has finished.
            SetDataToView();
            // Clears the request object's data once it has been used; the error path above returns
            // before reaching this.
            soldaFen.nullifySoldaFenDataObject(soldaFen);
          
          MainFrameControl.firstTimeLaunch = false;
        }

        /// <summary>
        /// Unbinds both list views on the UI thread and shows the team expander. The outer catch
        /// covers a failure to queue the work; the inner catch covers failures while the queued
        /// code runs.
        /// </summary>
        private void ChangeScrollView()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        ExpanderTeam.Visibility = Visibility.Visible;
                        // Each view is unbound only if it exists and currently has items.
                        if (colleagueListView_People != null && colleagueListView_People.Items.Count > 0)
                        {
                            colleagueListView_People.ItemsSource = null;
                        }
                        if (colleagueListView_Team != null && colleagueListView_Team.Items.Count > 0)
                        {
                            colleagueListView_Team.ItemsSource = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("createchatlist ChangeScrollView.Rows.Add ::" + ex.Message, LoggingLevel.Critical, null, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("createchatlist ChangeScrollView.Rows.Add ::" + ex.Message, LoggingLevel.Critical, null, true);
            }
        }

        /// <summary>
        /// Starts a fetch of the colleague list whose response arrives in onAdhocListFetched.
        /// Unlike createChatList, it does not return early when IsFetchStarted is already set, and
        /// it also hides the team loading animation when it finishes.
        /// </summary>
        public void GetTeams()
        {
            Helper.WriteToLogFile("Inside createChatList----IsFetchStarted::" + UC_ChatColleaguesList.IsFetchStarted, LoggingLevel.Debug, null, false);

            UC_ChatColleaguesList.IsFetchStarted = true;

            try
            {
                OutlookContactsCompletedHandler contactsHandler = new OutlookContactsCompletedHandler(UC_ChatColleaguesList_OutlookContactsCompleted);

                // Delegates compare equal when they have the same target and method, so this check
                // together with the -=/+= pair leaves exactly one copy of the Outlook handler
                // attached.
                if (OutlookContactsCompleted == null || OutlookContactsCompleted.GetInvocationList().Contains(contactsHandler) == false) // check if already added this will ensure the same call back is not added twice
                {
                    OutlookContactsCompleted -= contactsHandler;
                    OutlookContactsCompleted += contactsHandler;
                }

                // No request is sent unless the user is logged in; the flags are still reset in
                // finally.
                if (SeldaTra.Constants.loggedInState == (int)Enums.LoginState.LoggedIn)
                {
                    FenroDorJsonConnector tcpcon = null;
                    tcpcon = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    // The handler is attached to a new connector for each request and removes
                    // itself when the response arrives.
                    tcpcon.AdhocListResponseEvent += new FenroDorJsonConnector.NotifyAdhocListResponseEvent(onAdhocListFetched);
                    tcpcon.getOnlineColleaguesListForOfficeChat();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 5= ::" + ex.Message, LoggingLevel.Critical, null, false);

                ShowRequestProcessingError(true);
            }
            finally
            {
                // Runs whether the request succeeded or threw, so IsFetchStarted is cleared as
                // soon as this method returns, whether or not onAdhocListFetched has run yet.
                MainFrameControl.firstTimeLaunch = false;
                UC_ChatColleaguesList.IsFetchStarted = false;

                 // The animation is hidden through the dispatcher because this method may run off
                 // the UI thread; errors there are only logged.
                 this.Dispatcher.BeginInvoke(new Action(() => {
                    try
                    {
                        team_gridChatFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 5= ::" + ex.Message, LoggingLevel.Critical, null, false);
                    }
                }));
            }
        }

        /// <summary>
        /// Same request as GetTeams, but it returns at once if IsFetchStarted is set, so
        /// overlapping calls send only one request while the flag is up.
        /// </summary>
        public void createChatList()
        {
            Helper.WriteToLogFile("Inside createChatList----IsFetchStarted::"+ UC_ChatColleaguesList.IsFetchStarted, LoggingLevel.Debug, null, false);

            // The flag is set inside try and cleared in finally, so an exception while subscribing
            // or sending cannot leave it stuck at true.
            if (UC_ChatColleaguesList.IsFetchStarted) return;
                
            try
            {
                UC_ChatColleaguesList.IsFetchStarted = true;

                OutlookContactsCompletedHandler contactsHandler = new OutlookContactsCompletedHandler(UC_ChatColleaguesList_OutlookContactsCompleted);

                if (OutlookContactsCompleted == null || OutlookContactsCompleted.GetInvocationList().Contains(contactsHandler) == false) // check if already added this will ensure the same call back is not added twice
                {
                    OutlookContactsCompleted -= contactsHandler;
                    OutlookContactsCompleted += contactsHandler;
                }

                if (SeldaTra.Constants.loggedInState == (int)Enums.LoginState.LoggedIn)
                {
                    FenroDorJsonConnector tcpcon = null;
                    tcpcon = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    tcpcon.AdhocListResponseEvent += new FenroDorJsonConnector.NotifyAdhocListResponseEvent(onAdhocListFetched);
                    tcpcon.getOnlineColleaguesListForOfficeChat();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 5= ::" + ex.Message, LoggingLevel.Critical, null, false);
                ShowRequestProcessingError(true);
            }
            finally
            {
                MainFrameControl.firstTimeLaunch = false;
                UC_ChatColleaguesList.IsFetchStarted = false;
            }
        }

        /// <summary>
        /// Picks which list to show once the UI thread is free: the team list for the team tab, and
        /// the people list for the people tab or any other value.
        /// </summary>
        internal void SetDataToView()
        {
            this.Dispatcher.BeginInvoke(new Action(() => {

                try
                {
                    if (MainFrameControl.selectedTab == (int)Enums.ChatTabs.PEOPLE_TAB)
                    {
                        ShowPeople();
                    }
                    else if (MainFrameControl.selectedTab == (int)Enums.ChatTabs.TEAM_TAB)
                    {
                        ShowTeams();
                    }
                    else
                    {
                        ShowPeople();
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("SetDataToView 5= ::" + ex.Message, LoggingLevel.Critical, null, false);
                }
            }));
        }

        /// <summary>
        /// Clears IsDatacontextchangedflag, which onAdhocListFetched sets after each binding; the
        /// flag ends up false on both the normal path and the exception path.
        /// </summary>
        public void GetOutlookandWhtsNewContacts()
        {
            try
            {
                if (IsDatacontextchangedflag)
                {
                    IsDatacontextchangedflag = false;
                }
            }
            catch (Exception ex)
            {
                IsDatacontextchangedflag = false;

                Helper.WriteToLogFile("GetOutlookandWhtsNewContacts Ex_" + ex.Message.ToString(), LoggingLevel.Critical, null, true);
            }
        }
        
        /// <summary>
        /// Restarts the two background image workers. Any worker still running from an earlier call
        /// is aborted first, and new threads start only while MainFrameControl exists and the user
        /// is logged in.
        /// </summary>
        public void StartRefreshImageThumbnailThread()
        {
            try
            {
                if (lthrThread != null && lthrThread.IsAlive)
                {
                    lthrThread.Abort();
                }
                // The lambda reads the field when the thread runs, not when it is created, so it
                // uses whichever photo table onAdhocListFetched most recently built.
                lthrThread = new Thread(() =>
                {
                    if (refresh_previewURL_dataTable != null)
                    {
                        RefreshImageThumbnail(refresh_previewURL_dataTable, false);
                    }
                });
                // Both workers run in STA apartments, which the image and UI objects they create
                // may need.
                lthrThread.SetApartmentState(ApartmentState.STA);
                if (MainFrameControl != null && SeldaTra.Constants.loggedInState == (int)Enums.LoginState.LoggedIn)
                    lthrThread.Start();

                if (levelbadgesThread != null && levelbadgesThread.IsAlive)
                {
                    levelbadgesThread.Abort();
                }
                // The badge worker does nothing if the level table is missing or empty.
                levelbadgesThread = new Thread(() =>
                {
                    if (level_badges_image_DataTable != null && level_badges_image_DataTable.Rows.Count > 0)
                    {
                        RefreshLevelAndBadgeImage(level_badges_image_DataTable);
                    }

                });
                levelbadgesThread.SetApartmentState(ApartmentState.STA);
                if (MainFrameControl != null && SeldaTra.Constants.loggedInState == (int)Enums.LoginState.LoggedIn)
                    levelbadgesThread.Start();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartRefreshImageThumbnailThread" + ex.Message.ToString(), LoggingLevel.Critical, null, true);
            }
        }

        #region Badges and Level

        /// <summary>
        /// Returns a local file path for a badge or level image, downloading it only once. The
        /// cache key is the URL's file name, so ".../level3.png" maps to "&lt;data
        /// path&gt;\Temp\badges\level3.png", and two URLs ending in the same file name share one
        /// cached file. An empty URL downloads nothing and returns an empty string.
        /// </summary>
        public string GetDownloadBadgeImages(string strURL)
        {
            string badgesTempPath = String.Format("{0}\\Temp\\badges", Helper.GetMangoAppsDataPath());
            if (!System.IO.Directory.Exists(badgesTempPath))
            {
                // Creates the cache folder on first use so the later Save has a directory to write
                // into.
                System.IO.Directory.CreateDirectory(badgesTempPath);
            }

            var strPreviewImageName = String.Format("{0}\\{1}", badgesTempPath, System.IO.Path.GetFileName(strURL));

            // A cached file is returned without checking the remote image again.
            if (File.Exists(strPreviewImageName))
                return strPreviewImageName;

            byte[] content = null;

            WebClient wc = new WebClient();

            if (strURL != string.Empty)
            {
                // Downloads through the proxy from the application settings; a failed download
                // throws to the caller, which is caught per row in RefreshLevelAndBadgeImage.
                wc.Proxy = Helper.CreateProxyFromSettings();
                content = wc.DownloadData(strURL);
            }

            if (content != null)
            {
                MemoryStream ms = new MemoryStream(content);
                // The bytes are decoded as an image and saved through System.Drawing, so content
                // that is not a readable image throws here and nothing is saved.
                System.Drawing.Image image = System.Drawing.Image.FromStream(ms);
                image.Save(strPreviewImageName);

                return strPreviewImageName;
            }
            return string.Empty;

        }

        /// <summary>
        /// Downloads each listed level image and writes its local path into every chat row with the
        /// matching current_level_int, in both the master list and chatColleagueList. The parameter
        /// shadows the field of the same name, so the table passed in is the one used.
        /// </summary>
        private void RefreshLevelAndBadgeImage(DataTable level_badges_image_DataTable)
        {
            var rowCount = level_badges_image_DataTable.Rows.Count;
            var current_level_int = (short)0;
            var levelBadgesPath = string.Empty;
            var current_badge_img = string.Empty;
            for (var i = 0; i < rowCount; i++)
            {
                try
                {
                    // Stops between rows when the user logs out; rows already updated keep their
                    // images.
                    if (SeldaTra.Constants.loggedInState == (int)Enums.LoginState.LoggedOut)
                        break;

                    var current_level = level_badges_image_DataTable.Rows[i].Field<string>("current_level_img");
                    current_level_int = level_badges_image_DataTable.Rows[i].Field<Int16>("current_level_int");
                    // Rows with an empty image URL are skipped, so rows at that level keep
                    // whatever image they had.
                    if (current_level != string.Empty)
                    {
                        levelBadgesPath = GetDownloadBadgeImages(current_level);
                        if (levelBadgesPath != null && levelBadgesPath != String.Empty)
                        {
                            if (this.chatColleagueMasterList != null && chatColleagueMasterList.Rows.Count > 0)
                            {
                                // Only people rows are matched; team rows are never given level
                                // images.
                                DataRow[] arr = this.chatColleagueMasterList.Select("current_level_int='" + current_level_int + "' and chatconversation_type='chat'");
                                if (arr.Length > 0)
                                {
                                    // Rows are changed under a lock on their table, the same lock
                                    // onAdhocListFetched takes when adding rows.
                                    lock (this.chatColleagueMasterList)
                                    {
                                        UpdateLevelBadgesImageToMasterList(arr, levelBadgesPath);
                                    }
                                }
                            }
                            // chatColleagueList is a second table updated the same way, so the
                            // same level image appears in both tables.
                            if (this.chatColleagueList != null && this.chatColleagueList.Rows.Count > 0)
                            {
                                DataRow[] arr = this.chatColleagueList.Select("current_level_int='" + current_level_int + "' and chatconversation_type='chat'");
                                if (arr.Length > 0)
                                {
                                    lock (this.chatColleagueList)
                                    {
                                        UpdateLevelBadgesImageToMasterList(arr, levelBadgesPath);
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // A failure on one row, such as a failed download, is logged and the loop goes
                    // on to the next level.
                    Helper.WriteToLogFile("RefreshLevelAndBadgeImage Ex_" + ex.Message, LoggingLevel.Critical, null, true);
                }

            }
        }        
        #endregion
        #endregion
    }
}
