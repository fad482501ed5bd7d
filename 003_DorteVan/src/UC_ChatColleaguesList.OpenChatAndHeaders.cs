/*
 * Turns chat-list rows into open conversations and keeps the list's header, presence and
 * placeholder columns filled. OpenChatScreen reads a selected DataRowView and chooses a path by
 * its chatPresenceType. Colleagues and teams become a ConversationData passed to
 * InitiliazeChatScreen. External and network contacts are added to the "#NEW#" tab of the shared
 * TabChatScreen, and LinkedIn rows get an invitation instead. The row helpers write string-valued
 * visibility and image columns that the list's templates read. The Outlook header and removal
 * methods change the master table through Dispatcher.Invoke under a lock on the table. Contact
 * fetching runs once each time IsDatacontextchangedflag is set, and clearing the LinkedIn token
 * rewrites the saved user config.
 */
using DorteVan.Data;
using SeldaTra;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorteVan
{
    public partial class UC_ChatColleaguesList : UserControl
    {
        #region Properties

        public event ColleaguesListFetched ColleaguesFetched;
        #endregion

        #region Event Handlers

        /// <summary>
        /// Opens or prepares a chat for one list row and returns the ChatScreen in use. It returns
        /// null when the row only records the "all of us" conversation, when a LinkedIn invitation
        /// is offered instead, for unhandled presence types, or when anything throws.
        /// IsotherdomainAllowed only matters for NETWORKCONTACT rows, because EXTERNALUSER rows set
        /// it to true themselves.
        /// </summary>
        private ChatScreen OpenChatScreen(DataRowView row, Boolean IsotherdomainAllowed)
        {

            try
            {
                // The presence value is stored as text, so it is parsed first. A non-numeric or
                // empty value throws, which the outer catch logs before the method returns null.
                int presenceType = Convert.ToInt32(row["chatPresenceType"].ToString());
                DorteVan.Data.ConversationData conversation = null;
                switch (presenceType)
                {
                    case (int)Constants.chatPresenceType.ONLINE:
                    case (int)Constants.chatPresenceType.BUSY:
                    case (int)Constants.chatPresenceType.IDLE:
                    case (int)Constants.chatPresenceType.ONLINE_ON_MOBILE:
                    case (int)Constants.chatPresenceType.OFFLINE:
                    case (int)Constants.chatPresenceType.TEAM:
                        // Each column in this branch is read by name from the underlying DataRow,
                        // so the table must have these columns. A missing one throws and ends the
                        // method with null.
                        conversation = new DorteVan.Data.ConversationData(string.Empty);
                        conversation.id = row.Row["chatconversation_id"].ToString();
                        conversation.userID = row.Row["chatColleagueID"].ToString();
                        conversation.user_type = row.Row["user_type"].ToString();

                        string hasDefaultPhoto = row.Row["has_default_photo"].ToString();
                        // Coworker count and default flag are copied only when both columns exist
                        // and each value is non-empty. Otherwise the conversation keeps whatever
                        // its constructor set.
                        if (row.Row.Table.Columns.Contains("coworkers_count")
                            && row.Row.Table.Columns.Contains("is_default"))
                        {

                            if (!String.IsNullOrEmpty(row.Row["coworkers_count"].ToString()))
                            {
                                conversation.coworkerCount = Convert.ToInt32(row.Row["coworkers_count"]);
                            }
                            if (!String.IsNullOrEmpty(row.Row["is_default"].ToString()))
                            {
                                conversation.is_default = row.Row["is_default"].ToString();

                            }
                        }
                        conversation.has_default_photo = true;
                        // A team row with no conversation id uses the colleague id as its id. This
                        // gives the chat screen a key to work with, while an existing id is left
                        // alone.
                        if (conversation.id == string.Empty && presenceType == (int)Constants.chatPresenceType.TEAM)
                        {
                            conversation.id = conversation.userID;
                        }
                        conversation.userName = row.Row["chatScreenname"].ToString();
                        conversation.creator_id = row.Row["creator_id"].ToString();


                        // chatType holds the chatroom constant as a string, so the enum value is
                        // turned into a string before comparing. The literal "huddle" is checked
                        // next. Only group chats and huddles take a sub_type, and every other
                        // value becomes a plain "chat".
                        if (row.Row["chatType"].ToString() == ((int)Constants.chatType.CHATROOM).ToString())
                        {
                            conversation.type = "groupchat";
                            conversation.sub_type = row.Row["conv_sub_type"].ToString();
                        }
                        else if (row.Row["chatType"].ToString() == "huddle")
                        {
                            conversation.type = "huddle";
                            conversation.sub_type = row.Row["conv_sub_type"].ToString();
                        }
                        else
                        {
                            conversation.type = "chat";
                        }

                        // Mute is set only when the is_muted column exists and holds "true" in any
                        // letter case. Any other value, or a missing column, leaves the
                        // conversation unmuted with no end time.
                        if (row.DataView.Table.Columns.Contains("is_muted") && row["is_muted"].ToString().ToLower() == "true")
                        {
                            conversation.mute = true;
                            conversation.mute_end_time = row["mute_end_time"].ToString();
                        }
                        else
                        {
                            conversation.mute = false;
                        }

                        // When IsFirstTimeAllofUs accepts the row's is_default value, the
                        // conversation is kept in ALLOFUS and the header count text is updated
                        // instead of a screen being opened. With a count of 1, txtCoworker gets
                        // the singular label. Example: a coworkerCount of 12 sets memberCount to
                        // "12 ".
                        if (IsFirstTimeAllofUs(conversation.is_default))
                        {
                            ALLOFUS = conversation;
                            memberCount.Text = conversation.coworkerCount + " ";
                            if (conversation.coworkerCount == 1)
                                txtCoworker.Text = Constants.STR_TXTCOWORKER;
                            return null;
                        }
                        else
                            return InitiliazeChatScreen(conversation);

                    // External users and network contacts share one case. The external branch
                    // builds its notice text and sets IsotherdomainAllowed, so both kinds reach
                    // the same open-or-invite step below.
                    case (int)Constants.chatPresenceType.EXTERNALUSER:
                    case (int)Constants.chatPresenceType.NETWORKCONTACT:

                        if (presenceType == (int)Constants.chatPresenceType.EXTERNALUSER)
                        {
                            // The site's domain name is put into the notice. The label for the
                            // person comes from profile_label_singular, with "Co-worker" used when
                            // there is no site or the label is empty.
                            string strMailMeDomainEmailname = MainFrameControl.CurrentSite.domain_email_name;
                            string stremailDomainMessage = string.Empty;
                            if (strMailMeDomainEmailname == string.Empty)
                            {
                                string strCoWorker = string.Empty;
                                if (MainFrameControl.CurrentSite != null && !string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_singular))
                                    strCoWorker = MainFrameControl.CurrentSite.profile_label_singular;
                                else
                                    strCoWorker = "Co-worker";
                                stremailDomainMessage = string.Format("This {0} ({1}) does not belong to your organization {2}. Sending a message via {3} will add the {0} to your {3} network. Are you sure you want to proceed?",
                                    strCoWorker, row.Row["chatColleagueID"].ToString(), strMailMeDomainEmailname, resBundle.GetString("CommonResourceBundle", "appTitle"));
                                // With an empty domain, the format leaves "organization ." in the
                                // text, so the space before the period is removed and it reads
                                // "organization.". The other branch wraps the domain in
                                // parentheses instead, for example "(example.org)".
                                stremailDomainMessage = stremailDomainMessage.Replace(" .", ".");
                            }
                            else
                            {
                                string strCoWorker = string.Empty;
                                if (MainFrameControl.CurrentSite != null && !string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_singular))
                                    strCoWorker = MainFrameControl.CurrentSite.profile_label_singular;
                                else
                                    strCoWorker = "Co-worker";
                                strMailMeDomainEmailname = "(" + strMailMeDomainEmailname + ")";
                                stremailDomainMessage = string.Format("This {0} ({1}) does not belong to your organization {2}. Sending a message via {3} will add the {0} to your {3} network. Are you sure you want to proceed?",
                                    strCoWorker, row.Row["chatColleagueID"].ToString(), strMailMeDomainEmailname, resBundle.GetString("CommonResourceBundle", "appTitle"));
                            }
                            IsotherdomainAllowed = true;
                        }
                        if (presenceType == (int)Constants.chatPresenceType.NETWORKCONTACT || IsotherdomainAllowed)
                        {
                            // Rows whose chatType matches the LinkedIn constant cannot be messaged
                            // directly. The user is offered an invitation instead, and only when
                            // the colleague id is non-empty. The method then falls through to
                            // break and returns null.
                            if (row.Row["chatType"].ToString() == ((int)Constants.chatType.LINKEDIN).ToString())
                            {
                                string strColleagueEmailID = row.Row["chatColleagueID"].ToString();
                                string strPersonName = row.Row["chatScreenname"].ToString();
                                if (strColleagueEmailID != null && strColleagueEmailID != string.Empty)
                                {
                                    SendLinedinInvitation(strColleagueEmailID, strPersonName);
                                }
                            }
                            else
                            {

                                string chatUserId = row.Row["chatColleagueID"].ToString();

                                ChatScreen chatScreenControl = null;

                                // If no tab window exists, it is created along with its default
                                // tab, then shown and brought to the normal window state when it
                                // is not already active.
                                if (MainFrameControl.tabchatscreen == null)
                                {
                                    MainFrameControl.tabchatscreen = new TabChatScreen(MainFrameControl);
                                    chatScreenControl = MainFrameControl.tabchatscreen.checkAndAddDefaultTabItem();
                                    if (!MainFrameControl.tabchatscreen.IsActive)
                                    {
                                        MainFrameControl.tabchatscreen.Show();
                                        MainFrameControl.tabchatscreen.Activate();
                                        MainFrameControl.tabchatscreen.WindowState = WindowState.Normal;
                                    }
                                }
                                else
                                {
                                    // In an existing tab window, the first tab whose DataContext
                                    // reads "#NEW#" supplies the screen, and the search stops
                                    // there. If no tab matches, chatScreenControl stays null and
                                    // the method returns null after activating the window.
                                    for (int i = 0; i < MainFrameControl.tabchatscreen.ChatTabControl.Items.Count; i++)
                                    {
                                        TabItem item = MainFrameControl.tabchatscreen.ChatTabControl.Items[i] as TabItem;
                                        if (item.DataContext != null && item.DataContext.ToString() == "#NEW#")
                                        {
                                            chatScreenControl = item.Content as ChatScreen;
                                            MainFrameControl.DisplayChatScreen(chatScreenControl.conversation);
                                            break;
                                        }
                                    }
                                    MainFrameControl.tabchatscreen.Activate();
                                    MainFrameControl.tabchatscreen.Show();
                                }
                                // The colleague is added to the screen's member box only when not
                                // already present. This keeps repeated clicks on the same row from
                                // adding the same entry twice.
                                if (chatScreenControl != null && !chatScreenControl.checkMemberObjectPresentInTextBox(chatUserId))
                                {
                                    chatScreenControl.CreateControl(chatUserId);
                                }


                                return chatScreenControl;
                            }
                        }
                        // Reached when the LinkedIn path was taken, or when a network contact
                        // arrived with IsotherdomainAllowed false. Both cases return null below.
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the switch ends here. It is logged, and the caller gets
                // null from the final return.
                Helper.WriteToLogFile("RemoveAllOutlookContacts Ex_ OpenChatScreen" + ex.Message.ToString(),
                             Constants.loggingLevel);
            }
            return null;

        }

        /// <summary>
        /// Mouse interception starts when the pointer enters the list while the main window is not
        /// active. The leave handler below stops it under the same check.
        /// </summary>
        private void colleagueListView_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!mobjMainFrameControl.mainApplicationWindowObject.IsActive)
                HelperClasses.InterceptMouse.StartIntercepting();
        }
        private void colleagueListView_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!mobjMainFrameControl.mainApplicationWindowObject.IsActive)
                HelperClasses.InterceptMouse.StopIntercepting();
        }

        /// <summary>
        /// Marks a row as a team entry. It blanks presence, sets the chatroom type and TEAM
        /// presence type, and shows only the team icon. OpenChatScreen later sends TEAM rows
        /// through the colleague path, using the colleague id when no conversation id exists.
        /// </summary>
        public void setGroupPresenceIconVisibility(DataRow ldrDataRow)
        {
            // The four visibility columns are strings ("Visible"/"Collapsed") that the row
            // templates read, so exactly one icon column is set to "Visible".
            ldrDataRow["chatPresence"] = string.Empty;
            ldrDataRow["chatPresenceString"] = "TEAM";
            ldrDataRow["chatType"] = (int)Constants.chatType.CHATROOM;
            ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_team.png";
            ldrDataRow["chatPresenceImageVisibility"] = "Collapsed";
            ldrDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
            ldrDataRow["chatPresenceImageTeamVisibility"] = "Visible";
            ldrDataRow["chatPresenceImageOutlookVisibility"] = "Collapsed";
            ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.TEAM;
        }


        /// <summary>
        /// Maps a presence word, compared case-insensitively, to an icon, chat type, presence type
        /// and icon visibility on the row, then passes the row to InboxControl.SetPresence.
        /// Example: "BUSY" matches the "Busy" branch and gets the busy icon with FRIEND type.
        /// </summary>
        internal void setPresenceVisibilityRow(string strpresenceString, DataRow ldrDataRow)
        {
            try
            {
                if (strpresenceString.ToLower() == "Online".ToLower())
                {
                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_online.png";
                    ldrDataRow["chatType"] = (int)Constants.chatType.FRIEND;
                    ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.ONLINE;
                    ldrDataRow["chatPresenceImageVisibility"] = "Visible";
                    ldrDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageOutlookVisibility"] = "Collapsed";
                }
                else if (strpresenceString.ToLower() == "Online On Mobile".ToLower())
                {
                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_mobile.png";
                    ldrDataRow["chatType"] = (int)Constants.chatType.FRIEND;
                    ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.ONLINE_ON_MOBILE;
                    ldrDataRow["chatPresenceImageVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageMobileVisibility"] = "Visible";
                    ldrDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageOutlookVisibility"] = "Collapsed";
                }
                else if (strpresenceString.ToLower() == "Busy".ToLower())
                {
                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_busy.png";
                    ldrDataRow["chatType"] = (int)Constants.chatType.FRIEND;
                    ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.BUSY;
                    ldrDataRow["chatPresenceImageVisibility"] = "Visible";
                    ldrDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageOutlookVisibility"] = "Collapsed";
                }
                else if (strpresenceString.ToLower() == "Idle".ToLower())
                {
                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_idle.png";
                    ldrDataRow["chatType"] = (int)Constants.chatType.FRIEND;
                    ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.IDLE;
                    ldrDataRow["chatPresenceImageVisibility"] = "Visible";
                    ldrDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageOutlookVisibility"] = "Collapsed";
                }
                else if (strpresenceString.ToLower() == "Outlook".ToLower())
                {
                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/contact_outlook.png";
                    ldrDataRow["chatPresenceImageVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageOutlookVisibility"] = "Visible";
                }
                else
                {
                    ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                    ldrDataRow["chatType"] = (int)Constants.chatType.SUGGESTED;
                    ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.OFFLINE;
                    ldrDataRow["chatPresenceImageVisibility"] = "Visible";
                    ldrDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                    ldrDataRow["chatPresenceImageOutlookVisibility"] = "Collapsed";
                    if (!MainFrameControl.isNetworkAvailable)
                    {
                        ldrDataRow["chatPresence"] = (int)DorteVan.Data.ConversationData.Presence.Offline;
                        ldrDataRow["chatPresenceString"] = "Offline";
                        ldrDataRow["customStatusText"] = "Offline";
                    }
                }
                // The inbox gets the same row after the columns are set, so both views show the
                // same presence. An exception anywhere in the method is caught without logging,
                // and any columns written before it keep their new values.
                MainFrameControl.InboxControl.SetPresence(ldrDataRow);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Fills the placeholder columns of one display row from row index of the source table. It
        /// works out whether the photo is a default one, the uppercase name text, and a color
        /// chosen from the user id.
        /// </summary>
        public void setImageOrProfilePlaceHolderRow(DataTable pColleaguesTable, DataRow ldrDataRow, int index,
                                                    string strchatScreenname, string type)
        {

            string strUserId = pColleaguesTable.Rows[index]["id"].ToString();

            string has_default_photo = "True";

            if (pColleaguesTable.Columns.Contains("has_default_photo"))
            {
                has_default_photo = pColleaguesTable.Rows[index]["has_default_photo"].ToString();
            }
            string PhotoColumnName = String.Empty;
            // The photo URL comes from image_url for "chat" rows and from photo for "groupchat"
            // rows. Other types, or a missing column, leave it empty.
            if (type == "chat" && pColleaguesTable.Columns.Contains("image_url"))
            {
                PhotoColumnName = pColleaguesTable.Rows[index]["image_url"].ToString();
            }
            if (type == "groupchat" && pColleaguesTable.Columns.Contains("photo"))
            {
                PhotoColumnName = pColleaguesTable.Rows[index]["photo"].ToString();
            }

            // The final flag depends only on the URL found here. An empty URL, or one containing a
            // default-image path, gives "True", for example ".../images/default_images/a.png". Any
            // other URL gives "False".
            if (PhotoColumnName == string.Empty ||
                PhotoColumnName.Contains("/images/default_images") || PhotoColumnName.Contains("/default/1.gif"))
            {
                has_default_photo = "True";
            }
            else
            {
                has_default_photo = "False";
            }
            ldrDataRow["has_default_photo"] = has_default_photo;

            string profileNameText = Helper.GetUserNameForPlaceHolder(strchatScreenname, type);
            ldrDataRow["ProfileNameForPlaceholder"] = profileNameText.ToUpper();
            // The profile image grid is always collapsed and the placeholder grid made visible
            // here, whatever the photo flag says.
            ldrDataRow["gridProfileImageVisibility"] = "Collapsed";
            ldrDataRow["gridProfilePlaceHolderVisibility"] = "Visible";
            // The value Helper.getSumOfDigits returns for the user id is converted to Int16 and
            // used as the key into ProfilePlaceHolderGridColor. A sum outside Int16 range, or with
            // no entry in that table, throws to the caller.
            int sum = Helper.getSumOfDigits(strUserId);
            ldrDataRow["gridProfilePlaceHolderColor"] = Helper.ProfilePlaceHolderGridColor[(Int16)Convert.ToInt16(sum)];
        }

        /// <summary>
        /// Shows the profile of the user whose id is in the clicked button's Tag. One profile
        /// window is shared through MainFrameControl and created on first use. Nothing happens
        /// without a current site.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {

            Button tgbtn = sender as Button;
            if (tgbtn != null && MainFrameControl.CurrentSite != null)
            {
                if (MainFrameControl.OtherUserProfileWindow == null)
                {
                    MainFrameControl.OtherUserProfileWindow = new ProfileWindow(this.MainFrameControl, null);
                    MainFrameControl.OtherUserProfileWindow.Closed += profile_Closed;
                }
                MainFrameControl.OtherUserProfileWindow.ShowProfile(false, tgbtn.Tag.ToString(), false, false, "");
            }
        }

        /// <summary>
        /// Unhooks the handler and clears the shared reference, so the next profile click builds a
        /// new window instead of reusing a closed one.
        /// </summary>
        private void profile_Closed(object sender, EventArgs e)
        {
            MainFrameControl.OtherUserProfileWindow.Closed -= profile_Closed;
            MainFrameControl.OtherUserProfileWindow = null;
        }

        #endregion
        /// <summary>
        /// Builds the same-domain header title from the site's domain, for example "example.org"
        /// gives "example.org Contacts". An empty domain returns an empty string, and an exception,
        /// such as no current site, is logged and also returns empty.
        /// </summary>
        public string GetSameGroupDomainNameHeader()
        {
            string strtitlename = string.Empty;
            try
            {
                if (MainFrameControl.CurrentSite.domain_email_name != string.Empty)
                {
                    strtitlename = MainFrameControl.CurrentSite.domain_email_name + " Contacts";
                }
                return strtitlename;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetDomainName Ex_" + ex.Message.ToString(), Constants.loggingLevel);
            }
            return strtitlename;
        }
        /// <summary>
        /// Builds a same-domain Outlook header row and inserts it at index 0 on the calling thread,
        /// so it sits above existing rows. Insert errors are logged and the row is dropped.
        /// </summary>
        public void AddoutlooksamegroupheaderAtZeroPos(DataTable dttable, string Titlename)
        {
            //row create
            DataRow ldrDataRow = dttable.NewRow();
            // The header uses a fixed colleague id instead of a real user. The OUTLOOK_SAME_GROUP
            // type and the visibility columns make the list show the same-domain header template
            // rather than a contact.
            ldrDataRow["chatColleagueID"] = "sameDomainContacts";
            ldrDataRow["chatEmailID"] = String.Empty;
            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            ldrDataRow["chatPresence"] = 0;
            ldrDataRow["chatPresenceString"] = "Offline";
            ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
            ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.EXTERNALUSERSHAREDDOMAIN;
            ldrDataRow["chatScreenname"] = Titlename;
            ldrDataRow["chatType"] = (int)Constants.chatType.OUTLOOK_SAME_GROUP;
            ldrDataRow["chatconversation_type"] = "groupchat";
            ldrDataRow["gridColleagueViewVisibility"] = "Collapsed";
            ldrDataRow["gridSameDomainColleaguesVisibility"] = "Visible";
            ldrDataRow["gridOtherDomainColleaguesVisibility"] = "Collapsed";
            ldrDataRow["NetworkContactsType"] = 1;
            lock (dttable)
            {
                try
                {
                    dttable.Rows.InsertAt(ldrDataRow, 0);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("RemoveAllOutlookContacts Ex_ AddoutlooksamegroupheaderAtZeroPos" + ex.Message.ToString(),
                                 Constants.loggingLevel);
                }
            }
        }
        /// <summary>
        /// Appends the other-domain header row at the end of the table. It shares the fixed
        /// colleague id with the same-domain header, but shows the other-domain grid and has no
        /// screen name.
        /// </summary>
        public void AddoutlookOthergroupheader(DataTable dttable)
        {
            //row create
            DataRow ldrDataRow = dttable.NewRow();
            ldrDataRow["chatColleagueID"] = "sameDomainContacts";
            ldrDataRow["chatEmailID"] = String.Empty;
            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            ldrDataRow["chatPresence"] = 0;
            ldrDataRow["chatPresenceString"] = "Offline";
            ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
            ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.EXTERNALUSEROTHERDOMAIN;
            ldrDataRow["chatScreenname"] = string.Empty;
            ldrDataRow["chatType"] = (int)Constants.chatType.OTHER_OUTLOOK_CONTACT;
            ldrDataRow["chatconversation_type"] = "groupchat";

            ldrDataRow["gridColleagueViewVisibility"] = "Collapsed";
            ldrDataRow["gridSameDomainColleaguesVisibility"] = "Collapsed";
            ldrDataRow["gridOtherDomainColleaguesVisibility"] = "Visible";
            ldrDataRow["NetworkContactsType"] = 1;
            lock (dttable)
            {
                try
                {
                    dttable.Rows.Add(ldrDataRow);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("RemoveAllOutlookContacts Ex_ AddoutlookOthergroupheader" + ex.Message.ToString(),
                                 Constants.loggingLevel);
                }
            }

        }

        /// <summary>
        /// Removes every master-list row whose chatType equals the OUTLOOK constant. Header rows
        /// carry their own chatType constants and are not matched by this filter. Nothing happens
        /// when the list is null or empty.
        /// </summary>
        public void RemoveAllOutlookContacts()
        {
            try
            {
                if (chatColleagueMasterList != null && chatColleagueMasterList.Rows.Count > 0)
                {
                    UpdaterDelegate update = null;
                    // DataTable.Select takes a filter expression, and here the enum value is
                    // quoted as text, for example "chatType='5'" for a value of 5. The matching
                    // rows are collected before any row is removed, so the removal loop does not
                    // walk the table it changes.
                    DataRow[] OutlookDatarow = chatColleagueMasterList.Select("chatType='" +
                                                                             (int)Constants.chatType.OUTLOOK + "'");

                    if (OutlookDatarow.Length > 0)
                    {
                        lock (chatColleagueMasterList)
                        {
                            // The removal runs through Dispatcher.Invoke, so the rows change on
                            // the control's thread while the caller holds the table lock. A
                            // failure stops the loop and is logged, and rows removed before it
                            // stay removed.
                            this.Dispatcher.Invoke(update = () =>
                            {
                                try
                                {
                                    foreach (DataRow dataRow in OutlookDatarow)
                                    {
                                        chatColleagueMasterList.Rows.Remove(dataRow);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("RemoveAllOutlookContacts Ex_ chatColleagueMasterList.Rows.Remove" + ex.Message.ToString(),
                                 Constants.loggingLevel);
                                }
                            });
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RemoveAllOutlookContacts Ex_" + ex.Message.ToString(),
                                 Constants.loggingLevel);
            }
        }
        /// <summary>
        /// Works like the first header method, but appends the row on the control's thread, adds
        /// "Offline" status text, and then applies the current row filter again so the new header
        /// shows up under the active filter.
        /// </summary>
        public void Addoutlooksamegroupheader(DataTable dttable, string Titlename)
        {
            MainFrame.UpdateDelegate update = null;
            //row create
            DataRow ldrDataRow = dttable.NewRow();
            ldrDataRow["chatColleagueID"] = "sameDomainContacts";
            ldrDataRow["chatEmailID"] = String.Empty;
            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            ldrDataRow["chatPresence"] = 0;
            ldrDataRow["chatPresenceString"] = "Offline";
            ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
            ldrDataRow["chatPresenceType"] = (int)Constants.chatPresenceType.EXTERNALUSERSHAREDDOMAIN;
            ldrDataRow["chatScreenname"] = Titlename;
            ldrDataRow["chatType"] = (int)Constants.chatType.OUTLOOK_SAME_GROUP;
            ldrDataRow["chatconversation_type"] = "groupchat";

            ldrDataRow["gridColleagueViewVisibility"] = "Collapsed";
            ldrDataRow["gridSameDomainColleaguesVisibility"] = "Visible";
            ldrDataRow["gridOtherDomainColleaguesVisibility"] = "Collapsed";
            ldrDataRow["NetworkContactsType"] = 1;
            ldrDataRow["customStatusText"] = "Offline";
            lock (dttable)
            {
                this.Dispatcher.Invoke(update = () =>
                {
                    try
                    {
                        dttable.Rows.Add(ldrDataRow);
                        SetRowFilterToDataRowView(GetRowFilterToDataRowView());
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("Addoutlooksamegroupheader::" + ex.Message, SeldaTra.Constants.loggingLevel);

                    }
                });
            }
        }

        /// <summary>
        /// Picks a display name for an Outlook contact. FullName is the default, "First Last"
        /// replaces it when both parts are non-null, and Email1Address is used when the result is
        /// null or empty. Example: FirstName "Ann" with a null LastName keeps FullName.
        /// </summary>
        private static string GetContactName(Microsoft.Office.Interop.Outlook.ContactItem contact)
        {
            string strName = contact.FullName;
            if (contact.FirstName != null && contact.LastName != null)
            {
                strName = contact.FirstName + " " + contact.LastName;
            }
            if (strName == string.Empty || strName == null)
            {
                strName = contact.Email1Address;
            }
            return strName;
        }
        public System.Data.DataTable ColleaguesTableForMentions { get; set; }

        /// <summary>
        /// Starts contact fetching only when IsDatacontextchangedflag is set, and clears the flag
        /// first so a repeat call does nothing until it is set again. Outlook fetching always
        /// starts, while Google and LinkedIn run only with a non-empty access token.
        /// </summary>
        public void GetOutlookGoogleandLinkedeinContacts()
        {
            try
            {

                if (IsDatacontextchangedflag)
                {
                    IsDatacontextchangedflag = false;
                    StartFetchOutllokContactThread();

                    // Google and LinkedIn each have their own try block, so a failure in one is
                    // logged and does not stop the other.
                    try
                    {
                        if (MainFrameControl.Google_AccessToken != null && MainFrameControl.Google_AccessToken != string.Empty)
                        {
                            GetGoogleContacts(MainFrameControl.Google_AccessToken, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("Google contacts start" + ex.Message.ToString(), Constants.loggingLevel);
                    }
                    try
                    {
                        if (MainFrameControl.Linkedin_AccessToken != null && MainFrameControl.Linkedin_AccessToken != string.Empty)
                        {
                            GetLinkedinContacts(MainFrameControl.Linkedin_AccessToken);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("GetLinkedinContacts start" + ex.Message.ToString(), Constants.loggingLevel);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetOutlookGoogleandLinkedeinContacts" + ex.Message.ToString(), Constants.loggingLevel);
            }
        }




        /// <summary>
        /// Asks the user to confirm, then posts a LinkedIn message inviting the contact. The dialog
        /// result is read from ConnectorHelper.mstrResult after ShowMessage returns, and only "YES"
        /// in any letter case continues.
        /// </summary>
        public void SendLinedinInvitation(string linkeinID, string LinkedinPersonName)
        {
            try
            {
                string disclmightitle = string.Format("Send Message", "Office Chat");
                string disclaimermessagetext = String.Format("Linkedin contacts need to be invited to Office Chat before you can send messages to them. Would you like to invite this linkedin contact to Office Chat?", "Office Chat");
                ConnectorHelper.ShowMessage(disclaimermessagetext, disclmightitle, "InviteCancel",
                                               "Question", this.MainFrameControl.mainApplicationWindowObject, string.Empty, false, false, false);
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    // The recipient is addressed by a people path built from the contact's id
                    // inside the XML body.
                    string strReceipentdata = string.Format("<recipient><person path='/people/{0}'/></recipient>", linkeinID);

                    string site_url = MainFrameControl.CurrentSite.URL;
                    Uri uri = null;

                    if (site_url.StartsWith("http"))
                    {
                        uri = new Uri(site_url);
                    }
                    else
                    {
                        site_url = "https://" + site_url;
                        uri = new Uri(site_url);
                    }
                    string outsideURL = string.Empty;
                    if (uri.Host != null)
                        outsideURL = uri.Host;

                    string subject = string.Format("Join me on {0}", outsideURL);
                    // The template is unescaped and its special characters converted before
                    // formatting. Its {0}, {1} and {2} are then filled with the contact name, a
                    // download link and the signed-in user's name.
                    string content = Helper.SetSpecialCharactersFromString(System.Uri.UnescapeDataString("Hello {0},\n I have signed up for Office Chat, a simple & secure messaging app for Co-workers.\n\nPlease join our company network and to have secure private and group conversations.\n\nOffice Chat is free and can be found on the Windows Desktop Store, Apple App Store or the Google Play Store.\n \nYou can also visit the following link to download and get started - {1} Thanks! \n {2} \n\n Sent from Office Chat"));

                    content = string.Format(content, LinkedinPersonName, "http://messenger.example", MainFrameControl.CurrentSite.UserName);
                    string postdata = String.Format("<?xml version='1.0' encoding='UTF-8'?><mailbox-item><recipients>{0}</recipients><subject>{1}</subject><body>{2}</body></mailbox-item>", strReceipentdata, subject, content);
                    HelperClasses.AuthenticationAccesstoken authenication = new HelperClasses.AuthenticationAccesstoken(MainFrameControl);
                    // The XML is posted with the stored access token in the query string. Only the
                    // exact response "Created" counts as sent, which shows the "Invitation Sent"
                    // banner and starts its hide timer. Any other result shows an error dialog.
                    var response = authenication.LinkedinWebRequest("POST", "https://api.linkedin.com/v1/people/~/mailbox?oauth2_access_token=" + MainFrameControl.Linkedin_AccessToken, postdata, string.Empty);
                    if (response == "Created")
                    {
                        response = "Success";
                        MainFrameControl.txtMessageinvite.Text = "Invitation Sent";
                        this.MainFrameControl.gridInviteCollMessage.Visibility = Visibility.Visible;
                        this.MainFrameControl.MessageInvitecollGridHideTimer.Start();
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Error", null, string.Empty, false, false, false);
                        response = "#error";
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors such as a missing site or a malformed URL are shown to the user with the
                // same retry message and also logged.
                ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Error", null, string.Empty, false, false, false);
                Helper.WriteToLogFile("SendLinkedinInvitation Ex_" + ex.Message.ToString(),
                                     Constants.loggingLevel);
            }

        }

        /// <summary>
        /// Forgets the LinkedIn login both in memory and in the saved user config. The current
        /// Google tokens are copied into the config before saving, so the rewritten file keeps the
        /// Google login while the LinkedIn fields are emptied.
        /// </summary>
        public void ClearDocumentConfigLinkedinAccessToken()
        {
            try
            {
                if (MainFrameControl != null)
                {
                    MainFrameControl.Linkedin_AccessToken = "";
                    MainFrameControl.Linkedin_CompanyName = "";
                }
                SeldaTra.DocUserConfig.document.Google_AccessToken = MainFrameControl.Google_AccessToken;
                SeldaTra.DocUserConfig.document.Google_RefreshToken = MainFrameControl.Google_RefreshToken;
                SeldaTra.DocUserConfig.document.Linkedin_AccessToken = string.Empty;
                SeldaTra.DocUserConfig.document.Linkedin_CompanyName = string.Empty;
                // Saving comes last so the file is written with all four fields updated. A failure
                // is only logged, which can leave the memory values cleared while the saved config
                // is unchanged.
                SeldaTra.DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ClearDocumentConfigAccessToken Ex_" + ex.Message.ToString(),
                                    Constants.loggingLevel);
            }
        }


    }
}
