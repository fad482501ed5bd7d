/*
 * Builds the data behind a WPF contact list for chat from JSON responses. Follower users become
 * "chat" rows and teams become "groupchat" rows in one shared master DataTable. Side tables hold
 * each row's remote picture URL and any level-badge image with no local copy, so those can be
 * downloaded later while the list shows placeholders. Control passes along a chain of callbacks:
 * OnFollowerListFetched rebuilds the tables, fills in users, then subscribes
 * OnTeamGroupListFetched and requests the team list. That handler adds groups to the same tables,
 * which the first handler must already have created, and then chains on to onAdhocListFetched.
 * Rows go into the master table while holding a Monitor lock on that table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl, IDisposable
    {
        #region Properties
        System.Timers.Timer _errorDisplayTimer;

        public bool autoFetchContact_Outlook = false;
        public bool fetchOutlookContactsFromInviteScreen = false;
        public DispatcherTimer DelayFetchOutlookContactTimer = null;


        public DataTable LinkedinContatctTable = null;

        public int OtherGroupGoogleContatsCount = 0;
        public int OtherGroupLinkedinContatsCount = 0;
        public int SameGroupGoogleContatsCount = 0;
        public int SameGroupLinkedinContatsCount = 0;
        Thread GoogleImagethread = null;
        Thread LinkedinImagethread = null;
        public DataTable GoogleContatctTable = null;
        public bool blnshowColleaguesList { get; set; }
        public bool blnshowTeamList { get; set; }
        public bool blnshowOffline { get; set; }
        public bool blnshowAdhocConversationList { get; set; }

        public bool blnshowGoogleContacts { get; set; }
        public bool blnshowLinkedinContacts { get; set; }
        public bool blnshowOutlookContacts { get; set; }
        /// <summary>
        /// Created in the constructor with a reference back to this control.
        /// </summary>
        public ListHelper listHelper;

        /// <summary>
        /// Cleared to null each time a new follower list arrives, before the master table is
        /// rebuilt.
        /// </summary>
        public DataView dv_master;


        public DataTable chatOutlookColleagueMasterList { get; set; }

        /// <summary>
        /// One row per follower user (type "chat") or team (type "groupchat"). A row is identified
        /// by chatColleagueID together with chatconversation_type. The table object also serves as
        /// the lock for row inserts.
        /// </summary>
        public DataTable chatColleagueMasterList { get; set; }

        public DataTable chatColleagueList { get; set; }

        /// <summary>
        /// Holds a row only for level badges whose image is not yet cached locally and whose level
        /// is non-zero. Its columns come from Initialize_level_badges_imageDataTable.
        /// </summary>
        public DataTable level_badges_image_DataTable = null;

        /// <summary>
        /// The DataSet parsed from the latest JSON response. Each list handler replaces it, and the
        /// team handler clears and disposes the previous one first.
        /// </summary>
        DataSet ldsColleaguesList;

        /// <summary>
        /// Rows are built in these fields rather than in locals, so whatever was built last stays
        /// reachable after a handler returns.
        /// </summary>
        DataRow ldrDataRow = null;

        DataRow ldrTempDataRow = null;

        public DataRow ldrTemplevel_badgesDataRow = null;

        public bool IsDatacontextchangedflag = false;
        public DispatcherTimer ShowAnimationTimerPeople = null;
        public DispatcherTimer showAnimationTimerTeam = null;


        private MainFrame mobjMainFrameControl;

        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        /// <summary>
        /// Parallel to the master table. For each chatColleagueID and type it stores the remote
        /// image_url, while the master row shows the default placeholder picture until the real one
        /// is fetched.
        /// </summary>
        public DataTable refresh_previewURL_dataTable = null;

        Thread levelbadgesThread = null;

        DataTable level_badges_image_searchDataTable = null;
        DataTable refresh_previewURL_SearchdataTable = null;

        Thread lthrCreateChatListThread = null;
        Thread UpdateImageThumbnailThread = null;
        Thread lthrThread = null;
        Thread lthrSearchThread = null;
        Thread whtsnewThread = null;
        Thread outlookContactThread = null;

        private DorteVan.Data.ConversationData ALLOFUS;
        private ColleaguesListFetched colleaguesListFetchedCallback;

        private bool bflag1;
        private bool bflag2;
        public static bool IsFetchStarted;
        private bool openPopup;
        private Point MoussePos;

        public bool autoFetchContact_Google = true;
        public bool autoFetchContact_Linkedin = true;
        public string lastfetchlinkedincontacts = string.Empty;
        public string lastGooglefetchcontacttime = string.Empty;
        public string IsGoogleContactsZero = string.Empty;
        public string IsLinkedinContactsZero = string.Empty;

        /// <summary>
        /// Shared singleton instance, taken from ResourceBundle.GetInstance when the control is
        /// created.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        #endregion

        public UC_ChatColleaguesList()
        {
            InitializeComponent();
            listHelper = new ListHelper(this);
            // Subscribed once per control instance, so each completed Outlook contact fetch
            // reaches this control's handler.
            this.OutlookContactsCompleted += new OutlookContactsCompletedHandler(UC_ChatColleaguesList_OutlookContactsCompleted);

        }


        /// <summary>
        /// Splits the label on '&amp;' and sends the first two trimmed parts to the header tabs.
        /// For example, "Friends &amp; Teams" gives "Friends" and "Teams", and any part after a
        /// second '&amp;' is ignored. A label with no '&amp;' falls back to the default
        /// "Co-workers" and "Groups". Exceptions, for example from a null label, are logged rather
        /// than thrown.
        /// </summary>
        internal void UpdateString(string lable)
        {
            try
            {
                string[] strings = lable.Split('&');

                if (strings.Length > 1)
                {
                    MainFrameControl.headertabUserControl.UpdateString(strings[0].Trim(), strings[1].Trim());
                }
                else
                {
                    MainFrameControl.headertabUserControl.UpdateString("Co-workers", "Groups");
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("InitString" + ex.Message, SeldaTra.LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// The finalizer forwards to Dispose, so cleanup also runs when the control is collected
        /// without an explicit Dispose call.
        /// </summary>
        ~UC_ChatColleaguesList()
        {
            Dispose();
        }

        /// <summary>
        /// Saves an Outlook contact's picture attachment to disk and returns its file path. It
        /// returns an empty string when the contact has no picture or no attachment named
        /// "ContactPicture.jpg". It returns the bundled default-user image URI when saving or
        /// reading an attachment throws. The target folder is created first if it does not exist.
        /// </summary>
        public static string GetContactPicturePath(Outlook.ContactItem contact, string path)
        {
            string strPath = "";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            if (contact.HasPicture)
            {
                foreach (Outlook.Attachment attach in contact.Attachments)
                {
                    try
                    {
                        if (attach.DisplayName == "ContactPicture.jpg")
                        {
                            try
                            {
                                // Path.GetDirectoryName drops the last path segment, so the file
                                // lands inside path only when path ends with a separator;
                                // otherwise it goes into path's parent. The name uses the
                                // contact's EntryID, for example Contact_<EntryID>.png. An
                                // existing file is reused rather than overwritten.
                                strPath = Path.GetDirectoryName(path) + "\\Contact_" + contact.EntryID + ".png";
                                if (!System.IO.File.Exists(strPath))
                                {
                                    attach.SaveAsFile(strPath);
                                }

                            }
                            catch
                            {
                                strPath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            }
                        }
                    }
                    catch (Exception)
                    {
                        strPath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                    }

                }
            }
            return strPath;

        }
        /// <summary>
        /// Adds the image and short level columns to the table passed in and returns that same
        /// instance. Calling it twice on one table throws, because the column names would be
        /// duplicated.
        /// </summary>
        internal DataTable Initialize_level_badges_imageDataTable(DataTable table)
        {
            DataColumn level_badge_img = new DataColumn("current_level_img", typeof(string));
            table.Columns.Add(level_badge_img);
            level_badge_img = new DataColumn("current_level_int", typeof(short));
            table.Columns.Add(level_badge_img);

            return table;
        }

        

        Outlook.Application outlookObj = null;
        Outlook.MAPIFolder Folder_Contacts = null;
        Outlook.MAPIFolder folderSuggestedContacts = null;
        Outlook.Items OutlookItems = null;

        /// <summary>
        /// First handler in the chain, raised when the follower list response arrives. It rebuilds
        /// the master, preview-URL and badge tables from scratch, fills them with one "chat" row
        /// per user, and then requests the team list.
        /// </summary>
        public void OnFollowerListFetched(Object sender)
        {
            SoldaFen userData = (SoldaFen)sender;
            //remove this delegate from connector instance. so that once we got response we shouldn't listen to this delegate
            userData.mobjConnector.FollowerListResponseEvent -= new FenroDorJsonConnector.NotifyFollowerListResponseEvent(OnFollowerListFetched);

            // This fresh connector, bound to the current site URL, is the one that issues the next
            // request in the chain and raises the team-list event.
            FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            String lstrFilesJSON = userData.requestData.strResponse;
            MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();

            ldsColleaguesList = null;
            dv_master = null;

            chatColleagueMasterList = new DataTable();


            Changes_People_Team_Table();
            refresh_previewURL_dataTable = new DataTable();
            level_badges_image_DataTable = new DataTable();

            chatColleagueMasterList = InitializeDatatable_listview(chatColleagueMasterList);
            refresh_previewURL_dataTable = InitializeDatatable_listview(refresh_previewURL_dataTable);
            level_badges_image_DataTable = Initialize_level_badges_imageDataTable(level_badges_image_DataTable);
            // Runs synchronously on the UI thread. It detaches both list views from their data
            // only when the response has content, so an empty response leaves the previously shown
            // lists bound.
            this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate
            {
                try
                {
                    if (!(string.IsNullOrEmpty(lstrFilesJSON)))
                    {
                        colleagueListView_People.DataContext = null;
                        colleagueListView_Team.DataContext = null;
                    }
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("createChatList" + ex.Message, SeldaTra.LoggingLevel.ERROR);
                }
            }), null);

            if (!(string.IsNullOrEmpty(lstrFilesJSON)))
            {
                ldsColleaguesList = jsonConnector.GetDataSetFromJSON(lstrFilesJSON);

                // A parsed response with no "users" table marks the account as having zero
                // followers. An empty response leaves isZeroFollowers unchanged.
                if (ldsColleaguesList.Tables["users"] != null)
                {
                    MainFrameControl.isZeroFollowers = false;
                    DataTable user_table = ldsColleaguesList.Tables["users"];
                    for (int i = 0; i < user_table.Rows.Count; i++)
                    {
                        // Stops adding users as soon as the client is offline, so a partial list
                        // may remain.
                        if (SeldaTra.Constants.loggedInState == SeldaTra.Constants.LoggedState.LOGGEDIN_OFFLINE)
                        {
                            break;
                        }

                        var userId = user_table.Rows[i]["id"].ToString();
                        // The master table was just recreated, so this only skips ids repeated
                        // within this one response. For example, id 42 listed twice yields a
                        // single row. The id is placed between quotes in a DataTable filter
                        // expression.
                        if (chatColleagueMasterList.Select("chatColleagueID='" + userId + "' and chatconversation_type='chat'").Length == 0)
                        {
                            ldrDataRow = chatColleagueMasterList.NewRow();
                            ldrTempDataRow = refresh_previewURL_dataTable.NewRow();
                            ldrTemplevel_badgesDataRow = level_badges_image_DataTable.NewRow();

                            ldrDataRow["chatconversation_type"] = "chat";

                            ldrDataRow["chatColleagueID"] = user_table.Rows[i]["id"];
                            ldrTempDataRow["chatColleagueID"] = user_table.Rows[i]["id"];
                            ldrTempDataRow["chatconversation_type"] = "chat";

                            ldrDataRow["chatEmailID"] = user_table.Rows[i]["email"];
                            ldrDataRow["conv_sub_type"] = "FOLLOWERSUSER";

                            ldrDataRow["NetworkContactsType"] = 0;

                            var email_id = string.Empty;

                            if (user_table.Rows[i]["name"] != null)
                            {
                                email_id = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(user_table.Rows[i]["name"])));
                                ldrDataRow["chatScreenname"] = email_id;
                            }

                            setImageOrProfilePlaceHolderRow(user_table, ldrDataRow, i, email_id, "chat");

                            // An empty presence_string is shown as "Offline". A non-empty
                            // custom_status, when that column exists, takes precedence for the
                            // status text. Otherwise the status text falls back to the presence
                            // string.
                            var presenceString = user_table.Rows[i]["presence_string"].ToString();
                            if (presenceString == string.Empty) { presenceString = "Offline"; }
                            if (user_table.Columns.Contains("custom_status"))
                            {
                                if (user_table.Rows[i]["custom_status"] != null && Convert.ToString(user_table.Rows[i]["custom_status"]) != string.Empty)
                                {
                                    ldrDataRow["customStatusText"] = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(user_table.Rows[i]["custom_status"])));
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
                            // The visibility is stored as the string name of a WPF Visibility
                            // value, which the list item template can read from the row.
                            if (MainFrameControl.customStatusFlag == true)
                            {
                                ldrDataRow["customStatusTextVisibility"] = "Visible";
                            }
                            else
                            {
                                ldrDataRow["customStatusTextVisibility"] = "Collapsed";
                            }
                            if (user_table.Columns.Contains("active_at"))
                            {
                                ldrDataRow["active_at"] = user_table.Rows[i]["active_at"];
                            }

                            // The row starts with the bundled placeholder. The real image_url is
                            // kept in chatWebURL and in the preview-URL row so it can be fetched
                            // later.
                            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            ldrTempDataRow["chatPhoto"] = user_table.Rows[i]["image_url"];
                            ldrDataRow["chatWebURL"] = user_table.Rows[i]["image_url"];
                            ldrDataRow["chatPresence"] = user_table.Rows[i]["presence_option_id"];

                            ldrDataRow["chatPresenceString"] = presenceString;
                            setPresenceVisibilityRow(presenceString, ldrDataRow);

                            if (user_table.Columns.Contains("conversation_id"))
                            {
                                ldrDataRow["chatconversation_id"] = user_table.Rows[i]["conversation_id"];
                            }
                            ldrDataRow["muteVisibility"] = "Collapsed";
                            // Matches the level_badges table to this user by users_id. On a match
                            // with current_level 3, the row shows "Level 3" and level 3 as a
                            // number. It uses the cached badge file if GetLocalLevelImage finds
                            // one; otherwise it shows a placeholder and queues the remote image
                            // URL in the badge row.
                            var mute_table = ldsColleaguesList.Tables["level_badges"];
                            if (mute_table != null)
                            {
                                for (int num = 0; num < mute_table.Rows.Count; num++)
                                {
                                    if (user_table.Rows[i]["users_id"].ToString() == mute_table.Rows[num]["users_id"].ToString())
                                    {
                                        ldrDataRow["current_level"] = String.Format("Level {0}", mute_table.Rows[num]["current_level"]);
                                        ldrDataRow["current_level_int"] = Convert.ToInt16(mute_table.Rows[num]["current_level"]);

                                        var localLevelImage = GetLocalLevelImage(mute_table.Rows[num]["current_level_img"].ToString());
                                        if (string.IsNullOrEmpty(localLevelImage))
                                        {
                                            ldrDataRow["current_level_img"] = "pack://application:,,,/Resources/UserControl/msg_read.png";
                                            ldrTemplevel_badgesDataRow["current_level_img"] = mute_table.Rows[num]["current_level_img"];
                                            ldrTemplevel_badgesDataRow["current_level_int"] = Convert.ToInt16(mute_table.Rows[num]["current_level"]);
                                        }
                                        else
                                        {
                                            ldrDataRow["current_level_img"] = localLevelImage;
                                        }
                                        
                                        ldrDataRow["currentBadgeVisibility"] = Visibility.Visible.ToString();
                                    }
                                }
                            }
                            
                            // The insert into the master table is guarded by a Monitor lock on
                            // that table. A failed Add is logged and the loop continues; the
                            // preview-URL row is still added afterwards.
                            bool lockTaken = false;
                            try
                            {
                                System.Threading.Monitor.Enter(chatColleagueMasterList, ref lockTaken);
                                try
                                {
                                    chatColleagueMasterList.Rows.Add(ldrDataRow);
                                }
                                catch (Exception ex)
                                {
                                    SeldaTra.Helper.WriteToLogFile("createchatlist chatColleagueMasterList.Rows.Add Lock::" + ex.Message, SeldaTra.LoggingLevel.ERROR);
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    System.Threading.Monitor.Exit(chatColleagueMasterList);
                                }
                            }
                            refresh_previewURL_dataTable.Rows.Add(ldrTempDataRow);
                            // The badge row's level is filled in only when the badge image was not
                            // cached. A user with no badge match, or with a cached image, leaves
                            // that value empty, so ToString gives "" and the row is not queued.
                            // Level 0 is skipped as well.
                            if (ldrTemplevel_badgesDataRow["current_level_int"].ToString() != "0" && !string.IsNullOrEmpty(ldrTemplevel_badgesDataRow["current_level_int"].ToString()))
                            {
                                level_badges_image_DataTable.Rows.Add(ldrTemplevel_badgesDataRow);
                            }
                        }
                    }
                }
                else
                {
                    MainFrameControl.isZeroFollowers = true;
                }
            }
            // Chains to the team list. The new connector raises OnTeamGroupListFetched when that
            // response arrives.
            jsonConnector.TeamGroupListResponseEvent += new FenroDorJsonConnector.NotifyTeamGroupListResponseEvent(OnTeamGroupListFetched);
            lstrFilesJSON = jsonConnector.getTeamGroupList();

            // Releases the request data object only after the next request has been issued.
            userData.nullifySoldaFenDataObject(userData);
        }


        /// <summary>
        /// Maps a badge URL to a file name in the local badge cache folder, creating the folder if
        /// needed. For example, ".../level3.png" maps to "&lt;data
        /// path&gt;\Temp\badges\level3.png". That path is returned only if the file exists;
        /// otherwise the result is an empty string.
        /// </summary>
        internal string GetLocalLevelImage(string strURL)
        {
            string BadgeFolderName = string.Format("{0}\\Temp\\badges", SeldaTra.Helper.GetFenroDorDataPath());
            if (!Directory.Exists(BadgeFolderName))
            {
                Directory.CreateDirectory(BadgeFolderName);
            }


            string levelimgpath = string.Format("{0}\\{1}",
            BadgeFolderName, System.IO.Path.GetFileName(strURL));

            if (System.IO.File.Exists(levelimgpath))
            {
                return levelimgpath;
            }
            return string.Empty;
        }

        /// <summary>
        /// Second handler in the chain. It appends a "groupchat" row per team into the master and
        /// preview-URL tables that OnFollowerListFetched created, so it depends on that handler
        /// having run first. It then requests the online colleagues list.
        /// </summary>
        public void OnTeamGroupListFetched(Object sender)
        {
            SoldaFen userData = (SoldaFen)sender;
            //remove this delegate from connector instance. so that once we got response we shouldn't listen to this delegate
            userData.mobjConnector.TeamGroupListResponseEvent -= new FenroDorJsonConnector.NotifyTeamGroupListResponseEvent(OnTeamGroupListFetched);

            FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            String lstrFilesJSON = userData.requestData.strResponse;

            // Frees the follower DataSet before it is replaced by the parsed team response.
            if (ldsColleaguesList != null)
            {
                ldsColleaguesList.Clear();
                ldsColleaguesList.Dispose();
                ldsColleaguesList = null;
            }
            ldrDataRow = null;

            if (!(string.IsNullOrEmpty(lstrFilesJSON)))
            {
                ldsColleaguesList = jsonConnector.GetDataSetFromJSON(lstrFilesJSON);

                //getting team/group list
                if (ldsColleaguesList.Tables["teams"] != null)
                {
                    DataTable group_table = ldsColleaguesList.Tables["teams"];
                    // Teams in state 'R' are removed before the indexed loop starts, so the row
                    // indices stay stable while the loop walks them.
                    DataRow[] teamrows = group_table.Select("[state] = 'R'");
                    foreach (DataRow r in teamrows)
                        group_table.Rows.Remove(r);


                    for (int i = 0; i < group_table.Rows.Count; i++)
                    {
                        // Unlike the follower loop, this break also requires the master table to
                        // exist.
                        if (SeldaTra.Constants.loggedInState == SeldaTra.Constants.LoggedState.LOGGEDIN_OFFLINE && chatColleagueMasterList != null)
                        {
                            break;
                        }

                        var userId = group_table.Rows[i]["id"].ToString();
                        // The type is part of the filter, so a team and a user with the same id
                        // each keep their own row. Only a team id repeated in the team list is
                        // skipped.
                        if (chatColleagueMasterList.Select("chatColleagueID='" + userId + "' and chatconversation_type='groupchat'").Length == 0)
                        {
                            ldrDataRow = chatColleagueMasterList.NewRow();
                            ldrTempDataRow = refresh_previewURL_dataTable.NewRow();

                            // For a group, the conversation id and the colleague id are both the
                            // team id.
                            ldrDataRow["chatconversation_id"] = userId;
                            ldrDataRow["creator_id"] = group_table.Rows[i]["creator_id"].ToString();
                            ldrDataRow["chatconversation_type"] = "groupchat";

                            ldrDataRow["chatColleagueID"] = group_table.Rows[i]["id"];
                            ldrDataRow["conv_sub_type"] = group_table.Rows[i]["conv_sub_type"];
                            ldrTempDataRow["chatColleagueID"] = group_table.Rows[i]["id"];
                            ldrTempDataRow["chatconversation_type"] = "groupchat";


                            ldrDataRow["NetworkContactsType"] = 0;

                            var email_id = string.Empty;

                            if (group_table.Rows[i]["name"] != null)
                            {
                                email_id = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(group_table.Rows[i]["name"])));
                                ldrDataRow["chatScreenname"] = email_id;
                            }

                            setImageOrProfilePlaceHolderRow(group_table, ldrDataRow, i, email_id, "groupchat");

                            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            ldrTempDataRow["chatPhoto"] = group_table.Rows[i]["image_url"];
                            ldrDataRow["chatWebURL"] = group_table.Rows[i]["image_url"];

                            setGroupPresenceIconVisibility(ldrDataRow);
                            // Responses without a has_guest_users column get the string "false",
                            // so the column always holds a value for group rows.
                            if (group_table.Columns.Contains("has_guest_users"))
                            {
                                ldrDataRow["has_guest_users"] = group_table.Rows[i]["has_guest_users"];
                            }
                            else
                            {
                                ldrDataRow["has_guest_users"] = "false";
                            }
                            // The same lock on the master table as for user rows. Group rows never
                            // queue badge rows.
                            bool lockTaken = false;
                            try
                            {
                                System.Threading.Monitor.Enter(chatColleagueMasterList, ref lockTaken);
                                try
                                {
                                    chatColleagueMasterList.Rows.Add(ldrDataRow);

                                }
                                catch (Exception ex)
                                {
                                    SeldaTra.Helper.WriteToLogFile("createchatlist group chatColleagueMasterList.Rows.Add Lock::" + ex.Message, SeldaTra.LoggingLevel.ERROR);
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    System.Threading.Monitor.Exit(chatColleagueMasterList);
                                }
                            }
                            refresh_previewURL_dataTable.Rows.Add(ldrTempDataRow);
                        }
                    }
                }
            }

            // Chains to the adhoc/online colleagues request, whose response is handled by
            // onAdhocListFetched.
            jsonConnector.AdhocListResponseEvent += new FenroDorJsonConnector.NotifyAdhocListResponseEvent(onAdhocListFetched);
            lstrFilesJSON = jsonConnector.getOnlineColleaguesListForOfficeChat();
            userData.nullifySoldaFenDataObject(userData);
        }

        public event CustomChatTeamCompletedHandler CustomChatTeamCompleted;

        /// <summary>
        /// The constructor subscribes UC_ChatColleaguesList_OutlookContactsCompleted to this event.
        /// </summary>
        public event OutlookContactsCompletedHandler OutlookContactsCompleted;

    }
}
