/*
 * Builds and binds the chat list rows behind this user control. createChatList fetches one user's
 * or one team's info through the JSON connector and turns its first row into a new row for the
 * shared chatColleagueMasterList table. It also fills two local tables for image work and starts
 * an STA thread that hands them to RefreshImageThumbnail and RefreshLevelAndBadgeImage.
 * UpdateImageThumbnail finds a row by ID and conversation type, first in the master list and then
 * in chatColleagueList, and refreshes its picture on a background thread. setDataContextToListView
 * and SetTeamDataContextToListView wrap DataViews around the master list, or around
 * chatColleagueList in search mode, bind them to the list views and then settle the waiting
 * animation and the no-colleague panel. Every change to the master list is made through
 * Dispatcher.Invoke while holding a lock on that table, so views bound to it change only on the UI
 * thread.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl
    {
        /// <summary>
        /// Adds a list row for the conversation open in chatscreen. A ChatType other than
        /// "groupchat" or "huddle" takes the user path, keyed by conversation.userID. The other
        /// types take the team path, keyed by conversation.id. Any exception that reaches the outer
        /// catch is logged and swallowed, and the image thread is then not started.
        /// </summary>
        public void createChatList(string ChatType, ChatScreen chatscreen)
        {
            FenroDorJsonConnector lobjMangoJsonConnector = null;
            try
            {
                // One delegate variable serves the Dispatcher.Invoke adds in both branches. It is
                // assigned inline in the Invoke call.
                MainFrame.UpdateDelegate del_chatColleagueMasterList_Add = null;
                DataRow ldrDataRow = null;
                Helper.WriteToLogFile("createChatList for user not inside list", LoggingLevel.Error, null, true);
                lobjMangoJsonConnector = null;
                lobjMangoJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string groupChatJson = string.Empty;
                DataSet groupChatDataset = null;
                // dt collects thumbnail rows whose chatPhoto holds the remote image_url.
                // levelBadgeDT collects level images that have no local copy. The background
                // thread at the end of the method reads both.
                DataTable dt = new DataTable();
                DataTable levelBadgeDT = new DataTable();

                // The rows built below write columns such as chatColleagueID, chatPhoto,
                // current_level_img and current_level_int, so the tables returned here must define
                // them. A DataRow indexer throws on an unknown column name.
                levelBadgeDT = Initialize_level_badges_imageDataTable(levelBadgeDT);
                dt = InitializeDatatable_listview(dt);
                // i is never changed, so only the first row of the "user" or "team" table is read.
                int i = 0;
                // Example: ChatType "chat" with userID "42" takes the user path. "huddle" takes
                // the team path. "chat" with userID "#NEW#" also falls to the else branch, which
                // returns at once.
                if (ChatType != "groupchat" && ChatType != "huddle" && chatscreen.conversation.userID != "#NEW#")
                {
                    // Whitespace-only or empty JSON skips all row building and logs "error 2". The
                    // image thread still starts with empty tables.
                    groupChatJson = lobjMangoJsonConnector.getUserInfo(MainFrameControl.domainID, chatscreen.conversation.userID);
                    if (groupChatJson.Trim() != string.Empty)
                    {
                        // The code reads the tables "user", "level_badges" and "badge" from the
                        // parsed set. Without a "user" table it only logs "error 1".
                        groupChatDataset = lobjMangoJsonConnector.GetDataSetFromJSON(groupChatJson);
                        if (groupChatDataset.Tables["user"] != null)
                        {

                            MainFrame.UpdateDelegate del_chatColleagueMasterList_Update = null;
                            var userDT = groupChatDataset.Tables["user"];

                            // The email is the key for removing rows already listed for this
                            // person. The match is by chatEmailID, while the later add is checked
                            // by chatColleagueID.
                            string chatEmailID = userDT.Rows[i]["email"].ToString();
                            DataRow[] myfilerows = chatColleagueMasterList.Select(string.Format("[chatEmailID] = '{0}'", chatEmailID));

                            // Rows are removed on the UI thread because the master list backs the
                            // bound DataViews. Invoke is synchronous, so the lock stays held until
                            // the removal finishes.
                            lock (chatColleagueMasterList)
                            {
                                try
                                {
                                    this.Dispatcher.Invoke(del_chatColleagueMasterList_Update = () =>
                                    {
                                        // Every row matched by email is removed. An exception on
                                        // one row does not stop the remaining removals.
                                        foreach (DataRow myfilerow in myfilerows)
                                        {
                                            try
                                            {
                                                if (myfilerow != null)
                                                {
                                                    chatColleagueMasterList.Rows.Remove(myfilerow);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                            }
                                        }
                                    });
                                }
                                catch (Exception exp)
                                {
                                    Helper.WriteToLogFile("createchatlist param  chatColleagueMasterList.Rows.Remove Lock::" + exp.Message, LoggingLevel.Error, null, true);
                                }
                            }

                            // The new row stays detached until the add below, so no bound view
                            // shows it while it is still half filled.
                            ldrDataRow = chatColleagueMasterList.NewRow();
                            // dr feeds the thumbnail refresh. ldr_levelbadge feeds the level image
                            // refresh and is kept only if a level is set on it.
                            DataRow dr = dt.NewRow();

                            DataRow ldr_levelbadge = levelBadgeDT.NewRow();

                            // The pair of chatColleagueID and chatconversation_type "chat" is the
                            // key used by the duplicate check before adding. UpdateImageThumbnail
                            // uses the same pair for lookups.
                            ldrDataRow["chatconversation_type"] = "chat";

                            string chatColleagueID = userDT.Rows[i]["id"].ToString();
                            ldrDataRow["chatColleagueID"] = chatColleagueID;
                            dr["chatColleagueID"] = userDT.Rows[i]["id"];
                            dr["chatconversation_type"] = "chat";
                            ldrDataRow["conv_sub_type"] = "FOLLOWERSUSER";
                            ldrDataRow["NetworkContactsType"] = 0;

                            string Name = string.Empty;
                            // active_at is copied only when the JSON carried that column.
                            // Otherwise the row keeps its default.
                            if (userDT.Columns.Contains("active_at"))
                            {
                                ldrDataRow["active_at"] = userDT.Rows[i]["active_at"];
                            }

                            string chatScreenname = string.Empty;
                            // The name is URI-unescaped and then passed through
                            // GetSpecialCharactersFromString. For example, "Ann%20Lee" becomes
                            // "Ann Lee" before the helper runs. Convert.ToString turns DBNull into
                            // an empty string.
                            if (userDT.Rows[i]["name"] != null)
                            {
                                Name = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(userDT.Rows[i]["name"])));
                                ldrDataRow["chatScreenname"] = Name;
                            }
                            // Sets up the image or placeholder columns for the "chat" type from
                            // the user table row at index 0 and the decoded name.
                            setImageOrProfilePlaceHolderRow(userDT, ldrDataRow, i, Name, type: "chat");

                            // An empty presence_string becomes "Offline". That text feeds both the
                            // status line and setPresenceVisibilityRow.
                            string presence_string = userDT.Rows[i]["presence_string"].ToString();
                            if (presence_string == null || presence_string == string.Empty)
                            {
                                presence_string = "Offline";
                            }
                            // The status line prefers the decoded custom_status. It falls back to
                            // the presence text when the column is missing or empty. Example:
                            // custom_status "" with presence "Away" gives "Away".
                            if (userDT.Columns.Contains("custom_status"))
                            {
                                if (!string.IsNullOrEmpty(Convert.ToString(userDT.Rows[i]["custom_status"])))
                                {
                                    ldrDataRow["customStatusText"] = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(userDT.Rows[i]["custom_status"])));
                                }
                                else
                                {
                                    ldrDataRow["customStatusText"] = presence_string;
                                }
                            }
                            else
                            {
                                ldrDataRow["customStatusText"] = presence_string;
                            }

                            // The visibility is stored as the text "Visible" or "Collapsed" in the
                            // row, where the list template binds to it.
                            if (MainFrameControl.customStatusFlag)
                            {
                                ldrDataRow["customStatusTextVisibility"] = "Visible";
                            }
                            else
                            {
                                ldrDataRow["customStatusTextVisibility"] = "Collapsed";
                            }

                            // The row first shows the bundled default picture. The remote
                            // image_url goes to chatWebURL and to dr, which RefreshImageThumbnail
                            // receives on the background thread.
                            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            dr["chatPhoto"] = userDT.Rows[i]["image_url"];
                            ldrDataRow["chatWebURL"] = userDT.Rows[i]["image_url"];

                            ldrDataRow["chatPresence"] = userDT.Rows[i]["presence_option_id"];
                            ldrDataRow["followed"] = "0";
                            ldrDataRow["chatPresenceString"] = presence_string;
                            setPresenceVisibilityRow(presence_string, ldrDataRow);

                            // level_badges is optional. When it is absent, the level columns and
                            // currentLevel stay empty.
                            DataTable level_badges = groupChatDataset.Tables["level_badges"];

                            string currentLevel = string.Empty;

                            if (level_badges != null)
                            {
                                // Example: current_level 3 gives "Level 3", current_level_int 3
                                // and a visible badge. A current_level of 0 collapses the badge. A
                                // non-numeric or out-of-range value makes Convert.ToInt16 throw to
                                // the outer catch, so the row is never added.
                                currentLevel = string.Format("Level {0}", level_badges.Rows[0]["current_level"]);
                                ldrDataRow["current_level"] = string.Format("Level {0}", level_badges.Rows[0]["current_level"]);
                                ldrDataRow["current_level_int"] = Convert.ToInt16(level_badges.Rows[0]["current_level"]);

                                if (Convert.ToInt16(level_badges.Rows[0]["current_level"]) > 0)
                                {
                                    ldrDataRow["currentBadgeVisibility"] = Visibility.Visible.ToString();
                                }
                                else
                                {
                                    ldrDataRow["currentBadgeVisibility"] = Visibility.Collapsed.ToString();
                                }
                            }

                            // Finds the first badge whose name equals currentLevel, for example
                            // "Level 3", to choose the level image.
                            if (groupChatDataset.Tables.Contains("badge"))
                            {
                                DataTable finalbagestable_dt = groupChatDataset.Tables["badge"];
                                if (finalbagestable_dt.Rows.Count > 0)
                                {
                                    for (int x = 0; x < finalbagestable_dt.Rows.Count; x++)
                                    {
                                        try
                                        {
                                            if (finalbagestable_dt.Rows[x]["name"].ToString() == currentLevel)
                                            {
                                                // GetLocalLevelImage's result decides the case. A
                                                // non-empty path is used directly. An empty result
                                                // puts a bundled placeholder image on the row and
                                                // queues the remote URL and level number in
                                                // ldr_levelbadge for download.
                                                string imageFilePathLocal = GetLocalLevelImage(finalbagestable_dt.Rows[x]["image_url"].ToString());

                                                if (string.IsNullOrEmpty(imageFilePathLocal))
                                                {
                                                    ldrDataRow["current_level_img"] = "pack://application:,,,/Resources/UserControl/msg_read.png";
                                                    ldr_levelbadge["current_level_img"] = finalbagestable_dt.Rows[x]["image_url"];
                                                    ldr_levelbadge["current_level_int"] = Convert.ToInt16(level_badges.Rows[0]["current_level"]);
                                                }
                                                else
                                                {
                                                    ldrDataRow["current_level_img"] = imageFilePathLocal;
                                                }
                                                // Stops at the first matching badge, so later badges
                                                // with the same name are ignored.
                                                break;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure on one badge is logged and the loop
                                            // continues with the next.
                                            Helper.WriteToLogFile("createchatlist1 param ::" + ex.Message, LoggingLevel.Error, null, true);
                                        }
                                    }
                                }
                            }

                            // The row is added on the UI thread only when no row with the same ID
                            // and type "chat" exists, so a repeated call does not list the user
                            // twice.
                            lock (chatColleagueMasterList)
                            {
                                try
                                {
                                    this.Dispatcher.Invoke(del_chatColleagueMasterList_Add = () =>
                                    {
                                        try
                                        {
                                            DataRow[] Exists = chatColleagueMasterList.Select("chatColleagueID='" + ldrDataRow["chatColleagueID"] + "' and chatconversation_type='chat'");
                                            if (Exists.Count() == 0)
                                            {
                                                SeldaTra.Helper.WriteToLogFile("Chat chatColleagueMasterList ADD1", LoggingLevel.Error, null, true);
                                                chatColleagueMasterList.Rows.Add(ldrDataRow);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                    });
                                }
                                catch (Exception exp)
                                {
                                    Helper.WriteToLogFile("createchatlist param  chatColleagueMasterList.Rows.Add Lock::" + exp.Message, LoggingLevel.Error, null, true);
                                }
                            }

                         
                            // dr is always queued for a thumbnail. The level row is queued only
                            // when current_level_int was set and is not 0. When no badge matched,
                            // the value is DBNull, whose text is empty, so the row is skipped.
                            try
                            {
                                dt.Rows.Add(dr);
                                if (ldr_levelbadge["current_level_int"].ToString() != "0" && !String.IsNullOrEmpty(ldr_levelbadge["current_level_int"].ToString()))
                                {
                                    levelBadgeDT.Rows.Add(ldr_levelbadge);
                                }
                                
                            }
                            catch(Exception ex)
                            {
                                SeldaTra.Helper.WriteToLogFile("Chat chatColleagueMasterList ex " + ex.Message.ToString(), LoggingLevel.Error, null, true);
                            }

                            // The synchronous Invoke above has finished, so the row is already in
                            // the master list when the chat screen processes.
                            chatscreen.ChatScreenProcess();
                        }
                        else
                            SeldaTra.Helper.WriteToLogFile("createchatlist error  1 ", LoggingLevel.Error, null, true);
                    }
                    else
                        SeldaTra.Helper.WriteToLogFile("createchatlist error 2 ", LoggingLevel.Error, null, true);
                }
                else
                {

                    // Either ID equal to "#NEW#" ends the method before any fetch. The image
                    // thread is not started.
                    if (chatscreen.conversation.id == "#NEW#" || chatscreen.conversation.userID == "#NEW#")
                    {
                        return;
                    }
                    // The team path fetches by conversation.id, not by userID.
                    groupChatJson = lobjMangoJsonConnector.getTeamGroupinfoList(chatscreen.conversation.id);
                    if (groupChatDataset != null)
                    {
                        groupChatDataset.Clear();
                        groupChatDataset.Dispose();
                    }
                    groupChatDataset = null;
                    ldrDataRow = null;
                    // Empty JSON only writes a debug log. The image thread still runs below with
                    // empty tables.
                    if (groupChatJson != string.Empty)
                    {
                        groupChatDataset = lobjMangoJsonConnector.GetDataSetFromJSON(groupChatJson);
                        if (groupChatDataset.Tables["team"] != null)
                        {
                            var teamDT = groupChatDataset.Tables["team"];
                            ldrDataRow = chatColleagueMasterList.NewRow();
                            DataRow dr = dt.NewRow();

                            // The team ID becomes chatColleagueID, and conv_sub_type is copied as
                            // given.
                            string convid = teamDT.Rows[i]["id"].ToString();
                           
                            ldrDataRow["chatColleagueID"] = convid;
                            ldrDataRow["conv_sub_type"] = teamDT.Rows[i]["conv_sub_type"];
                            ldrDataRow["NetworkContactsType"] = 0;

                            // The server's conv_sub_type decides the type, not the ChatType
                            // argument. "H" gives "huddle" and any other value gives "groupchat".
                            // The same type is part of the duplicate check below.
                            if (teamDT.Rows[i]["conv_sub_type"].ToString() == "H")
                            {
                                dr["chatconversation_type"] = "huddle";
                                ldrDataRow["chatconversation_type"] = "huddle";
                            }
                            else
                            {
                                dr["chatconversation_type"] = "groupchat";
                                ldrDataRow["chatconversation_type"] = "groupchat";
                            }

                            dr["chatColleagueID"] = teamDT.Rows[i]["id"];

                            string chatScreenname = string.Empty;
                            string Name = string.Empty;
                            // Only the team name is decoded. It is passed to the placeholder setup
                            // with type "groupchat" even for huddles.
                            if (teamDT.Rows[i]["name"] != null)
                            {
                                chatScreenname = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(teamDT.Rows[i]["name"])));
                                ldrDataRow["chatScreenname"] = chatScreenname;
                            }
                            setImageOrProfilePlaceHolderRow(teamDT, ldrDataRow, i, chatScreenname, type: "groupchat");

                            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            dr["chatPhoto"] = teamDT.Rows[i]["image_url"];
                            ldrDataRow["chatWebURL"] = teamDT.Rows[i]["image_url"];

                            setGroupPresenceIconVisibility(ldrDataRow);
                            // has_guest_users falls back to the text "false" when the JSON lacks
                            // the column.
                            if (teamDT.Columns.Contains("has_guest_users"))
                            {
                                ldrDataRow["has_guest_users"] = teamDT.Rows[i]["has_guest_users"];
                            }
                            else
                            {
                                ldrDataRow["has_guest_users"] = "false";
                            }
                            // The duplicate check uses the ID together with the type chosen above,
                            // so a huddle and a group chat with the same ID can both be listed.
                            lock (chatColleagueMasterList)
                            {
                                try
                                {
                                    this.Dispatcher.Invoke(del_chatColleagueMasterList_Add = () =>
                                    {
                                        try
                                        {
                                            DataRow[] Exists = chatColleagueMasterList.Select("chatColleagueID='" + ldrDataRow["chatColleagueID"] + "' and chatconversation_type='" + ldrDataRow["chatconversation_type"] + "'");
                                            if (Exists.Count() == 0)
                                            {
                                                SeldaTra.Helper.WriteToLogFile("Chat chatColleagueMasterList ADD", LoggingLevel.Error, null, true);
                                                chatColleagueMasterList.Rows.Add(ldrDataRow);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                    });
                                }
                                catch (Exception exp)
                                {
                                    Helper.WriteToLogFile("createchatlist param Group chatColleagueMasterList.Rows.Add Lock::" + exp.Message, LoggingLevel.Error, null, true);
                                }
                            }
                            // The team path queues no level row, so levelBadgeDT stays empty and
                            // the thread skips RefreshLevelAndBadgeImage.
                            try
                            {
                                dt.Rows.Add(dr);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("Chat Colleague List dt" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                            }
                            chatscreen.ChatScreenProcess();
                        }
                    }
                    else
                        SeldaTra.Helper.WriteToLogFile("createChatList Chat Colleague1", LoggingLevel.Debug, null, true);
                }



                // Image refresh runs off the calling thread, and the closure captures dt and
                // levelBadgeDT. The field holds only the latest thread, because each call replaces
                // it.
                lthrCreateChatListThread = new Thread(new ThreadStart(delegate ()
                {
                    if (dt != null)
                    {
                        SeldaTra.Helper.WriteToLogFile("Chat chatColleagueMasterList RefreshImageThumbnail", LoggingLevel.Error, null, true);
                        RefreshImageThumbnail(dt);
                    }
                    else
                    {
                        SeldaTra.Helper.WriteToLogFile("Chat chatColleagueMasterList RefreshImageThumbnail12", LoggingLevel.Error, null, true);
                    }

                    if (levelBadgeDT != null && levelBadgeDT.Rows.Count > 0)
                    {
                        SeldaTra.Helper.WriteToLogFile("Chat chatColleagueMasterList RefreshLevelAndBadgeImage", LoggingLevel.Error, null, true);
                        RefreshLevelAndBadgeImage(levelBadgeDT);
                    }
                    else
                    {
                        SeldaTra.Helper.WriteToLogFile("Chat chatColleagueMasterList RefreshLevelAndBadgeImage12", LoggingLevel.Error, null, true);
                    }
                }));
                // SetApartmentState must be called before Start. WPF objects created on a thread
                // need an STA apartment.
                lthrCreateChatListThread.SetApartmentState(ApartmentState.STA);
                lthrCreateChatListThread.Start();

            }
            catch (Exception ex)
            {
                // The message is logged and the method returns quietly. Work done before the
                // failure, such as removals, is not undone.
                Helper.WriteToLogFile("Chat Colleague List createChatList(with conversationID) _" + ex.Message.ToString(), LoggingLevel.Error, null, true);

            }
        }


        /// <summary>
        /// Lookup order is the master list first, then chatColleagueList when the master list has
        /// no match. If chatColleagueMasterList is null, datarows stays null and the thread does
        /// nothing at all.
        /// </summary>
        public void UpdateImageThumbnail(string id, string imageurl, string chatType)
        {
            DataRow ldrTempDataRow = null;
            List<DataRow> datarows = null;
            // The local table holds only the one thumbnail row handed to RefreshImageThumbnail.
            DataTable dt = new DataTable();

            dt = InitializeDatatable_listview(dt);
            if (chatColleagueMasterList != null)
            {
                datarows = chatColleagueMasterList.Select(String.Format("[chatColleagueID] = '{0}' AND chatconversation_type = '{1}'", id, chatType)).ToList();
            }

            if (datarows != null && datarows.Count == 0 && chatColleagueList != null)
            {
                datarows = chatColleagueList.Select(String.Format("[chatColleagueID] = '{0}' AND chatconversation_type = '{1}'", id, chatType)).ToList();
            }
          

            // The thread reads datarows captured before it started. Its field is replaced on each
            // call.
            UpdateImageThumbnailThread = new Thread(new ThreadStart(
          delegate ()
          {
              if (datarows != null)
              {
                  if (datarows.Count > 0)
                  {
                      ldrTempDataRow = dt.NewRow();
                      ldrTempDataRow["chatColleagueID"] = id.ToString();
                      // Any chatType other than "chat", including "huddle", becomes "groupchat" in
                      // the temporary row, while the lookup above used chatType as given.
                      if (chatType == "chat")
                      {
                          ldrTempDataRow["chatconversation_type"] = "chat";
                      }
                      else
                      {
                          ldrTempDataRow["chatconversation_type"] = "groupchat";
                      }
                      ldrTempDataRow["chatPhoto"] = imageurl;

                      ldrTempDataRow["has_default_photo"] = false;
                      // Only the first matching row is updated, synchronously on the UI thread. It
                      // is marked as having a real photo, and the placeholder is swapped for the
                      // image.
                      this.Dispatcher.Invoke(new Action(() =>
                      {
                          datarows[0]["has_default_photo"] = false;
                          datarows[0]["gridProfileImageVisibility"] = "Visible";
                          datarows[0]["gridProfilePlaceHolderVisibility"] = "Collapsed";
                      }));

                      ldrTempDataRow["gridProfileImageVisibility"] = "Visible";
                      ldrTempDataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";
                      try
                      {
                          // The refresh runs on this background thread with a one-row table
                          // holding the new imageurl.
                          dt.Rows.Add(ldrTempDataRow);
                          RefreshImageThumbnail(dt);
                      }
                      catch (Exception exp)
                      {
                          Helper.WriteToLogFile("Chat Colleague List UpdateImageThumbnail _" + exp.Message.ToString(), LoggingLevel.Error, null, true);
                      }
                  }
                  else
                  {
                      // When no list row matches, the image goes to the notification and inbox
                      // controls instead. These calls run on the background thread.
                      MainFrameControl.NotificationControl.UpdateUserImage(id, imageurl, true);
                      MainFrameControl.InboxControl.SetProfileImage(imageurl, id, chatType);
                  }
              }
          }
         ));
            UpdateImageThumbnailThread.SetApartmentState(ApartmentState.STA);
            UpdateImageThumbnailThread.Start();
        }


        /// <summary>
        /// Binds the people and team lists to one DataView over the master list, or the search list
        /// to chatColleagueList in search mode. When loggedInState is 0, it only queues the logout
        /// UI asynchronously and returns.
        /// </summary>
        public void setDataContextToListView(bool IsinSearch = false)
        {
            UpdaterDelegate UpdaterDelegate_Logout = null;

            try
            {
                if (Constants.loggedInState == 0)
                {
                    this.Dispatcher.BeginInvoke(UpdaterDelegate_Logout = () =>
                    {
                        try
                        {
                            MainFrameControl.UpdateLogoutUI(string.Empty);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UC_ChatColleaguesList.cs" + " setDataContextToListView Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    });
                    return;
                }

                // Outside search mode the search table is disposed and cleared, so search results
                // do not outlive search mode.
                if (MainFrameControl.isInSearchMode == false)
                {
                    if (chatColleagueList != null)
                        chatColleagueList.Dispose();
                    chatColleagueList = null;
                }

                

                if (chatColleagueMasterList != null)
                {
                    string sortfilter = string.Empty;

                    if (MainFrameControl.isInSearchMode == false)
                    {
                    
                        VisibleCollgueListBox();
                        // The view is built only once. Later calls reuse dv_master and keep its
                        // filter and sort, unless the people list has lost its DataContext.
                        if (dv_master == null || colleagueListView_People.DataContext == null)
                        {
                            dv_master = new DataView(chatColleagueMasterList);
                            // The row filter goes onto the view and is also passed to
                            // SetRowFilterToDataRowView.
                            dv_master.RowFilter = GetRowFilterToDataRowView();

                            SetRowFilterToDataRowView(GetRowFilterToDataRowView());

                            sortfilter = GetSortFilterToDataRowView();

                            // Binding happens only when the master table has rows. An empty table
                            // leaves the lists unbound, so the next call rebuilds the view.
                            if (dv_master != null && dv_master.Table != null && dv_master.Table.Rows.Count > 0)
                            {
                                colleagueListView_People.DataContext = dv_master;
                                colleagueListView_Team.DataContext = dv_master;
                                listHelper.peopleTable = null;
                                listHelper.teamTable = null;
                                ExpanderPeople.Visibility = Visibility.Collapsed;

                                // The handlers are removed before they are added, so each stays
                                // attached once however many times binding repeats.
                                chatColleagueMasterList.ColumnChanged -= new DataColumnChangeEventHandler(listHelper.chatColleagueMasterList_ColumnChanged);
                                chatColleagueMasterList.RowChanged -= new DataRowChangeEventHandler(listHelper.chatColleagueMasterList_RowChanged);

                                chatColleagueMasterList.ColumnChanged += new DataColumnChangeEventHandler(listHelper.chatColleagueMasterList_ColumnChanged);
                                chatColleagueMasterList.RowChanged += new DataRowChangeEventHandler(listHelper.chatColleagueMasterList_RowChanged);
                                
                            }

                            // An empty sort string leaves the view's current order unchanged.
                            if (sortfilter != string.Empty)
                            {
                                dv_master.Sort = sortfilter;
                                SetSortFilterToDataRowView(sortfilter);
                            }
                        }
                        CheckDataviewHAsRecords(dv_master, IsinSearch);

                        // FindName returns null when the template has no part with that name. The
                        // scroll is then skipped.
                        var myListViewScrollViewer = colleagueListView_People.Template.FindName("MyListViewScrollViewer", colleagueListView_People) as ScrollViewer;
                        if (myListViewScrollViewer != null)
                        {
                            myListViewScrollViewer.ScrollToTop();
                        }

                        myListViewScrollViewer = colleagueListView_Team.Template.FindName("MyListViewScrollViewer", colleagueListView_Team) as ScrollViewer;
                        if (myListViewScrollViewer != null)
                        {
                            myListViewScrollViewer.ScrollToTop();
                        }
                      
                      
                        SetDataToView();
                    }
                    else
                    {
                        VisibleCollgueSearchListBox();
                        // Search mode builds a fresh view over chatColleagueList each time. It
                        // gets the people sort but no row filter.
                        DataView dv = new DataView(chatColleagueList);

                        sortfilter = GetSortFilterToDataRowView();

                        if (sortfilter != string.Empty)
                            dv.Sort = sortfilter;

                        
                        colleagueListView_Search.DataContext = dv;


                        CheckDataviewHAsRecords(dv, IsinSearch);

                        var myListViewScrollViewer = colleagueListView_Search.Template.FindName("MyListViewScrollViewer", colleagueListView_Search) as ScrollViewer;
                        if (myListViewScrollViewer != null)
                        {
                            myListViewScrollViewer.ScrollToTop();
                        }
                    }

                    if (MainFrameControl.selectedChatScreen == 1)
                    {
                        MainFrameControl.chatColleaguesListControl.Visibility = Visibility.Visible;
                    }

                    // The waiting animation, its timer and the disabled list are reset only after
                    // binding has succeeded. An exception leaves them as they were.
                    MainFrameControl.gridChatFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                    MainFrameControl.showAnimationTimer.Stop();
                    MainFrameControl.chatColleaguesListControl.IsEnabled = true;

                    // Listeners receive a null EventArgs.
                    if (CustomChatTeamCompleted != null)
                        CustomChatTeamCompleted(this, null);

                    // For user type "G", the invite list and no-colleague panel are hidden.
                    // Otherwise CheckColleagues over all master rows decides whether the
                    // no-colleague panel replaces the lists.
                    if (MainFrameControl.CurrentSite.userType == "G")
                    {
                        MainFrameControl.inviteColleaguesListControl.Visibility = Visibility.Collapsed;
                        gridNocolleague.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        DataRow[] drows = chatColleagueMasterList.Select();
                        if (CheckColleagues(drows))
                        {
                            gridNocolleague.Visibility = Visibility.Visible;
                            gridLists.Visibility = Visibility.Collapsed;
                            brdInvite.Visibility = Visibility.Collapsed;
                            MainFrameControl.chatAddMenuBar.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            MainFrameControl.inviteColleaguesListControl.Visibility = Visibility.Collapsed;
                            gridNocolleague.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the data-context flag is reset before logging.
                IsDatacontextchangedflag = false;
                Helper.WriteToLogFile("Chat Colleague List setDataContextToListView() _" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Works like setDataContextToListView but always builds a new dv_master and binds only the
        /// team list with the team sort. It sets no row filter, rewires no handlers and does not
        /// call SetDataToView. The new view lands in the same dv_master field that
        /// setDataContextToListView reuses while the people list is bound.
        /// </summary>
        public void SetTeamDataContextToListView(bool IsinSearch = false)
        {
            UpdaterDelegate UpdaterDelegate_Logout = null;

            try
            {
                if (Constants.loggedInState == 0)
                {
                    this.Dispatcher.BeginInvoke(UpdaterDelegate_Logout = () =>
                    {
                        try
                        {
                            MainFrameControl.UpdateLogoutUI(string.Empty);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UC_ChatColleaguesList.cs" + " setDataContextToListView Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    });
                    return;
                }

                if (MainFrameControl.isInSearchMode == false)
                {
                    if (chatColleagueList != null)
                        chatColleagueList.Dispose();
                    chatColleagueList = null;
                }



                if (chatColleagueMasterList != null)
                {
                    string sortfilter = string.Empty;

                    if (MainFrameControl.isInSearchMode == false)
                    {

                        VisibleCollgueListBox();
                        dv_master = new DataView(chatColleagueMasterList);

                            // The stored team sort is written back before it is read and applied,
                            // and it is stored again after the view is sorted.
                            SetSortFilterToDataRowView_Team(GetSortFilterToDataRowViewTeam());

                        sortfilter = GetSortFilterToDataRowViewTeam();

                        // An empty master table leaves the team list unbound but still sorted and
                        // checked.
                        if (dv_master != null && dv_master.Table != null && dv_master.Table.Rows.Count > 0)
                        {
                            colleagueListView_Team.DataContext = dv_master;
                            listHelper.teamTable = null;
                            ExpanderPeople.Visibility = Visibility.Collapsed;
                        }

                        if (sortfilter != string.Empty)
                        {
                            dv_master.Sort = sortfilter;
                            SetSortFilterToDataRowView_Team(sortfilter);
                        }
                    
                        // The record check runs on dv_master whether or not it was bound above.
                        CheckDataviewHAsRecords(dv_master, IsinSearch);

                        var myListViewScrollViewer = colleagueListView_People.Template.FindName("MyListViewScrollViewer", colleagueListView_People) as ScrollViewer;
                        if (myListViewScrollViewer != null)
                        {
                            myListViewScrollViewer.ScrollToTop();
                        }

                        myListViewScrollViewer = colleagueListView_Team.Template.FindName("MyListViewScrollViewer", colleagueListView_Team) as ScrollViewer;
                        if (myListViewScrollViewer != null)
                        {
                            myListViewScrollViewer.ScrollToTop();
                        }


                    }
                    else
                    {
                        VisibleCollgueSearchListBox();
                        // The search branch uses the people sort, GetSortFilterToDataRowView, not
                        // the team sort.
                        DataView dv = new DataView(chatColleagueList);

                        sortfilter = GetSortFilterToDataRowView();

                        if (sortfilter != string.Empty)
                            dv.Sort = sortfilter;


                        colleagueListView_Search.DataContext = dv;


                        CheckDataviewHAsRecords(dv, IsinSearch);

                        var myListViewScrollViewer = colleagueListView_Search.Template.FindName("MyListViewScrollViewer", colleagueListView_Search) as ScrollViewer;
                        if (myListViewScrollViewer != null)
                        {
                            myListViewScrollViewer.ScrollToTop();
                        }
                    }

                    if (MainFrameControl.selectedChatScreen == 1)
                    {
                        MainFrameControl.chatColleaguesListControl.Visibility = Visibility.Visible;
                    }

                    // The waiting animation, its timer and the list's enabled state are reset the
                    // same way as in setDataContextToListView.
                    MainFrameControl.gridChatFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                    MainFrameControl.showAnimationTimer.Stop();
                    MainFrameControl.chatColleaguesListControl.IsEnabled = true;

                    if (CustomChatTeamCompleted != null)
                        CustomChatTeamCompleted(this, null);

                    // The same user-type "G" and CheckColleagues rules as the people binding
                    // decide the panels.
                    if (MainFrameControl.CurrentSite.userType == "G")
                    {
                        MainFrameControl.inviteColleaguesListControl.Visibility = Visibility.Collapsed;
                        gridNocolleague.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        DataRow[] drows = chatColleagueMasterList.Select();
                        if (CheckColleagues(drows))
                        {
                            gridNocolleague.Visibility = Visibility.Visible;
                            gridLists.Visibility = Visibility.Collapsed;
                            brdInvite.Visibility = Visibility.Collapsed;
                            MainFrameControl.chatAddMenuBar.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            MainFrameControl.inviteColleaguesListControl.Visibility = Visibility.Collapsed;
                            gridNocolleague.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The log text names setDataContextToListView even though the failure occurred
                // here.
                IsDatacontextchangedflag = false;
                Helper.WriteToLogFile("Chat Colleague List setDataContextToListView() _" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
    }
}
