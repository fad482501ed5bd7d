/*
 * Searches colleagues on the server and adds new results to the search list. It also keeps the
 * names and presence of listed rows current, and clears the list data and background threads.
 * searchColleague runs only when the search text differs from the text kept in
 * Constants.SEARCH_TEXTBOX_STRING. It copies the master table into chatColleagueList when that
 * table is missing, then fetches matching users through the JSON connector. It appends rows for
 * users not already listed and fills two side tables: remote photos and missing level images. A
 * background STA thread then refreshes the items in those side tables. setPresenceForID,
 * UpdateUserName and setGroupName find rows with DataTable.Select by chatColleagueID and
 * conversation type, and edit them on the dispatcher thread while holding a lock on that table.
 * clearColleagueListViewData and stopRefreshImageThread abort the worker threads, and clearing
 * also detaches the list views and empties the tables.
 */
using DorteVan.Data;
using SeldaTra;
using Newtonsoft.Json;
using Polenter.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorteVan
{
    public partial class UC_ChatColleaguesList
    {
        /// <summary>
        /// Runs the whole search on the calling thread. It hops to the UI thread only to touch
        /// controls and to add rows, so it blocks its caller for the length of the server request.
        /// </summary>
        public void searchColleague(string pstrSearchString, bool Team = false)
        {
            // The new text is stored before the request is made. If the user searches the same
            // text again, for example "ann" twice in a row, the second call goes to the else
            // branch, which only restores the footer and header controls and makes no server call.
            if (Constants.SEARCH_TEXTBOX_STRING != pstrSearchString)
            {
                Constants.SEARCH_TEXTBOX_STRING = pstrSearchString;
                try
                {
                    // On the first search, chatColleagueList becomes a separate copy of the master
                    // table's default view. Rows added by searches go only into this copy, never
                    // into chatColleagueMasterList.
                    if (chatColleagueList == null)
                    {
                        chatColleagueList = new DataTable();

                        chatColleagueList = chatColleagueMasterList.DefaultView.ToTable();

                        if (chatColleagueList != null)
                        {
                            // Invoke waits until the UI thread has switched to the search list
                            // view, hidden NoData and shown the search list box. Only then does
                            // the request start.
                            this.Dispatcher.Invoke((UpdaterDelegate)delegate
                            {
                                try
                                {
                                    setDataContextToListView(true);

                                    NoData.Visibility = System.Windows.Visibility.Collapsed;

                                    VisibleCollgueSearchListBox();
                                }
                                catch (Exception exc)
                                {
                                    Helper.WriteToLogFile("searchColleague Ex_1::" + exc.Message, LoggingLevel.ERROR);
                                }
                            }
                            );
                        }
                    }

                    this.Dispatcher.BeginInvoke((UpdaterDelegate)delegate
                    {
                    }
                    );
                    FenroDorJsonConnector connector = null;

                    // Clone copies only the columns of chatColleagueList, so this table starts
                    // empty. It receives one row per newly added user, carrying the remote image
                    // URL for the thumbnail refresh.
                    refresh_previewURL_SearchdataTable = new DataTable();
                    refresh_previewURL_SearchdataTable = chatColleagueList.Clone();
                    // Holds rows only for users whose level image has no local copy.
                    // RefreshLevelAndBadgeImage receives it after the loop.
                    level_badges_image_searchDataTable = new DataTable();
                    level_badges_image_searchDataTable = Initialize_level_badges_imageDataTable(level_badges_image_searchDataTable);
                    // A fresh connector is built for each search from the current site URL.
                    connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

                    // An empty response string counts as "no result". Both the error check and the
                    // row-building block below test for it before parsing.
                    string pstrJSONResponse = connector.getSearchColleaguesList(pstrSearchString);
                    // The response is parsed again for each check. If it carries an "error" table
                    // that marks the domain suspended or the user deactivated, the return leaves
                    // the method before the cursor, footer and thumbnail steps below run.
                    if (pstrJSONResponse != string.Empty && connector.GetDataSetFromJSON(pstrJSONResponse).Tables["error"] != null)
                    {
                        DataSet tempDataSet = connector.GetDataSetFromJSON(pstrJSONResponse);
                        bool isDomainSuspendedOrUserDeActivated = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (isDomainSuspendedOrUserDeActivated)
                        {
                            // BeginInvoke queues the grid display without waiting, so the return
                            // happens right away.
                            this.Dispatcher.BeginInvoke((Action)delegate
                            {
                                MainFrameControl.showDeactiveORSuspendedGrid(tempDataSet);
                            });
                            return;
                        }
                    }

                    // Runs for every response that got past the error check, including an empty
                    // one, before any rows are built.
                    MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                    if (pstrJSONResponse != string.Empty)
                    {
                        DataSet lobjDataSet = connector.GetDataSetFromJSON(pstrJSONResponse);
                        // Only the "users" table produces rows. The "level_badges" table of the
                        // same DataSet is read later for each user.
                        if (lobjDataSet.Tables["users"] != null)
                        {
                            DataTable ColleaguesTable = lobjDataSet.Tables["users"];
                            this.Dispatcher.Invoke((Action)delegate
                            {
                                ColleaguesTable = lobjDataSet.Tables["users"];
                            }
                            );

                            // Each server row is matched by its "id" against chatColleagueID. A
                            // user already in the list is skipped, whether it came from the master
                            // copy or an earlier search. Rows are added synchronously inside the
                            // loop, so a user repeated within one response is also added only
                            // once.
                            for (int colleaguesLoop = 0; colleaguesLoop < ColleaguesTable.Rows.Count; colleaguesLoop++)
                            {
                                var searchSame = from result in chatColleagueList.AsEnumerable()
                                                 where result.Field<string>("chatColleagueID") == (ColleaguesTable.Rows[colleaguesLoop]["id"].ToString())
                                                 select result;
                                if (searchSame.Count() <= 0)
                                {
                                    // These three rows live in class fields, not locals, and are
                                    // replaced on every loop pass. ldrDataRow goes to the visible
                                    // list, ldrTempDataRow to the photo table and
                                    // ldrTemplevel_badgesDataRow to the level-image table.
                                    ldrDataRow = chatColleagueList.NewRow();
                                    ldrTempDataRow = refresh_previewURL_SearchdataTable.NewRow();
                                    ldrTemplevel_badgesDataRow = level_badges_image_searchDataTable.NewRow();

                                    // Every search result is a one-to-one chat. The photo row
                                    // copies the type and id so the thumbnail refresh can find the
                                    // matching list row.
                                    ldrDataRow["chatconversation_type"] = "chat";
                                    ldrTempDataRow["chatconversation_type"] = "chat";

                                    string chatColleagueID = ColleaguesTable.Rows[colleaguesLoop]["id"].ToString();
                                    ldrDataRow["chatColleagueID"] = chatColleagueID;
                                    ldrTempDataRow["chatColleagueID"] = ColleaguesTable.Rows[colleaguesLoop]["id"];

                                    // Every search row gets contact type 0 and sub type
                                    // "FOLLOWERSUSER", whatever the server sends.
                                    ldrDataRow["NetworkContactsType"] = 0;
                                    ldrDataRow["chatEmailID"] = ColleaguesTable.Rows[colleaguesLoop]["email"];

                                    ldrDataRow["user_type"] = ColleaguesTable.Rows[colleaguesLoop]["user_type"].ToString();
                                    ldrDataRow["conv_sub_type"] = "FOLLOWERSUSER";
                                    // The server may leave out "active_at". In that case the
                                    // column keeps the table's default for a new row.
                                    if (ColleaguesTable.Columns.Contains("active_at"))
                                    {
                                        ldrDataRow["active_at"] = ColleaguesTable.Rows[colleaguesLoop]["active_at"];
                                    }

                                    string userName = string.Empty;

                                    // Convert.ToString turns a DBNull name into an empty string.
                                    // The name is URL-unescaped before the helper runs, so
                                    // "Ann%20Lee" reaches it as "Ann Lee". userName is also passed
                                    // on for the profile placeholder below.
                                    if (ColleaguesTable.Rows[colleaguesLoop]["name"] != null)
                                    {
                                        userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ColleaguesTable.Rows[colleaguesLoop]["name"])));
                                        ldrDataRow["chatScreenname"] = userName;
                                    }

                                    // An empty presence_string becomes "Offline". That text feeds
                                    // the status line, chatPresenceString and the presence
                                    // visibility.
                                    string custakstatusText = ColleaguesTable.Rows[colleaguesLoop]["presence_string"].ToString();
                                    if ((custakstatusText == null) || (custakstatusText == string.Empty))
                                        custakstatusText = "Offline";

                                    // A non-empty custom_status wins over the presence text;
                                    // otherwise the presence text is shown. With presence "Away"
                                    // and custom_status "In a call", the row shows "In a call".
                                    // With custom_status "" it shows "Away".
                                    if (ColleaguesTable.Columns.Contains("custom_status"))
                                    {
                                        if ((ColleaguesTable.Rows[colleaguesLoop]["custom_status"] != null) && (Convert.ToString(ColleaguesTable.Rows[colleaguesLoop]["custom_status"]) != string.Empty))
                                            ldrDataRow["customStatusText"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ColleaguesTable.Rows[colleaguesLoop]["custom_status"])));
                                        else
                                            ldrDataRow["customStatusText"] = custakstatusText;
                                    }
                                    else
                                        ldrDataRow["customStatusText"] = custakstatusText;

                                    // One global flag decides whether the status line of every new
                                    // row is shown. The columns hold the visibility names as
                                    // strings.
                                    if (MainFrameControl.customStatusFlag == true)
                                        ldrDataRow["customStatusTextVisibility"] = "Visible";
                                    else
                                        ldrDataRow["customStatusTextVisibility"] = "Collapsed";

                                    // The list row starts with the packaged default picture. The
                                    // server image_url goes both to chatWebURL and to the photo
                                    // row's chatPhoto, and RefreshImageThumbnail receives the
                                    // photo table after the loop.
                                    ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                    ldrTempDataRow["chatPhoto"] = ColleaguesTable.Rows[colleaguesLoop]["image_url"];
                                    ldrDataRow["chatWebURL"] = ColleaguesTable.Rows[colleaguesLoop]["image_url"];

                                    // Gets the server table, the target row, the loop index, the
                                    // unescaped name and the "chat" type. From these it sets the
                                    // image or the placeholder columns of the row.
                                    setImageOrProfilePlaceHolderRow(ColleaguesTable, ldrDataRow, colleaguesLoop, userName, "chat");

                                    // Only the colleague grid of the item template is visible for
                                    // search results. The same-domain and other-domain grids stay
                                    // collapsed.
                                    ldrDataRow["gridColleagueViewVisibility"] = "Visible";
                                    ldrDataRow["gridSameDomainColleaguesVisibility"] = "Collapsed";
                                    ldrDataRow["gridOtherDomainColleaguesVisibility"] = "Collapsed";

                                    // The numeric presence id and the status text are stored side
                                    // by side. setPresenceVisibilityRow sets the row's presence
                                    // visibility columns from that text.
                                    ldrDataRow["chatPresence"] = ColleaguesTable.Rows[colleaguesLoop]["presence_option_id"];
                                    ldrDataRow["chatPresenceString"] = custakstatusText;
                                    setPresenceVisibilityRow(custakstatusText, ldrDataRow);

                                    ldrDataRow["muteVisibility"] = "Collapsed";
                                    //set the level image...

                                    DataTable dataTable = lobjDataSet.Tables["level_badges"];
                                    // Level badges are matched on users_id, not on id. If several
                                    // badge rows match one user, the last one wins. If the
                                    // response has no level_badges table, the level columns keep
                                    // their defaults.
                                    if (dataTable != null)
                                    {
                                        for (int level_badgesLoop = 0; level_badgesLoop < dataTable.Rows.Count; level_badgesLoop++)
                                        {
                                            if (ColleaguesTable.Rows[colleaguesLoop]["users_id"].ToString() == dataTable.Rows[level_badgesLoop]["users_id"].ToString())
                                            {
                                                // A current_level of 3 yields "Level 3" and the
                                                // short 3. A value Convert.ToInt16 cannot turn into
                                                // a short throws to the outer catch. That ends the
                                                // search for the remaining users and skips the
                                                // cursor reset and thumbnail thread.
                                                ldrDataRow["current_level"] = string.Format("Level {0}", dataTable.Rows[level_badgesLoop]["current_level"]);
                                                ldrDataRow["current_level_int"] = Convert.ToInt16(dataTable.Rows[level_badgesLoop]["current_level"]);
                                                // When GetLocalLevelImage returns nothing, the row
                                                // shows msg_read.png for now. The badge row then
                                                // takes the server image path and level, for the
                                                // later image refresh.
                                                string img = GetLocalLevelImage(dataTable.Rows[level_badgesLoop]["current_level_img"].ToString());

                                                if (string.IsNullOrEmpty(img))
                                                {
                                                    ldrDataRow["current_level_img"] = "pack://application:,,,/Resources/UserControl/msg_read.png";
                                                    ldrTemplevel_badgesDataRow["current_level_img"] = dataTable.Rows[level_badgesLoop]["current_level_img"];
                                                    ldrTemplevel_badgesDataRow["current_level_int"] = Convert.ToInt16(dataTable.Rows[level_badgesLoop]["current_level"]);
                                                }
                                                else
                                                    ldrDataRow["current_level_img"] = img;

                                                // Visibility.Visible.ToString() yields "Visible",
                                                // matching the other string visibility columns.
                                                ldrDataRow["currentBadgeVisibility"] = Visibility.Visible.ToString();
                                            }
                                        }
                                    }

                                    // The lock covers the Invoke call, and Invoke waits for the UI
                                    // thread to add the row. This is what lets the next loop
                                    // pass's duplicate check see this user.
                                    lock (chatColleagueList)
                                    {
                                        try
                                        {
                                            this.Dispatcher.Invoke(() =>
                                            {
                                                try
                                                {
                                                    chatColleagueList.Rows.Add(ldrDataRow);
                                                }
                                                catch (Exception exc)
                                                {
                                                    Helper.WriteToLogFile("searchColleague Ex_ 2::" + exc.Message, LoggingLevel.ERROR);
                                                }
                                            }
                                            );
                                        }
                                        catch (Exception ex)
                                        {
                                            Helper.WriteToLogFile("searchColleague chatColleagueList rows ADD Lock::" + ex.Message, LoggingLevel.ERROR);
                                        }
                                    }
                                    try
                                    {
                                        // Every new user gets a photo row. A badge row is added
                                        // only when its current_level_int was set in the
                                        // no-local-image branch. Otherwise the column is DBNull,
                                        // ToString gives "" and the row is left out. Level 5 with
                                        // no local image is added; a user with a local image, or
                                        // with no badge row, is not.
                                        refresh_previewURL_SearchdataTable.Rows.Add(ldrTempDataRow);
                                        if (ldrTemplevel_badgesDataRow["current_level_int"].ToString() != "0" && !string.IsNullOrEmpty(ldrTemplevel_badgesDataRow["current_level_int"].ToString()))
                                        {
                                            level_badges_image_searchDataTable.Rows.Add(ldrTemplevel_badgesDataRow);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("searchColleague chatColleagueList rows ADD Lock::" + ex.Message, LoggingLevel.ERROR);
                                    }
                                }
                            }
                        }
                    }

                    // Queued, not awaited, after all rows are in. It refreshes the record check on
                    // the search view, resets the cursor on three levels and swaps the footer
                    // progress bar back to the search button.
                    this.Dispatcher.BeginInvoke((UpdaterDelegate)delegate
                    {
                        if (chatColleagueList != null)
                        {
                            try
                            {
                                if (colleagueListView_Search != null && colleagueListView_Search.DataContext is DataView)
                                {
                                    CheckDataviewHAsRecords((colleagueListView_Search.DataContext as DataView), true);
                                }
                                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Arrow;
                                MainFrameControl.Cursor = Cursors.Arrow;
                                this.Cursor = Cursors.Arrow;


                                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Collapsed;
                                MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Visible;
                            }
                            catch (Exception exc)
                            {
                                Helper.WriteToLogFile("searchColleague Ex_3::" + exc.Message, LoggingLevel.ERROR);
                            }
                        }
                    }
                    );
                    // A search thumbnail thread still running from an earlier search is aborted
                    // before a new one starts. Only one such worker is kept in lthrSearchThread.
                    if (lthrSearchThread != null && lthrSearchThread.IsAlive) lthrSearchThread.Abort();
                    // The worker runs the photo refresh and then the level-image refresh, one
                    // after the other. It reads the two table fields when it runs, not when the
                    // lambda is created.
                    lthrSearchThread = new Thread(() =>
                    {
                        if (refresh_previewURL_SearchdataTable != null)
                        {
                            try
                            {
                                RefreshImageThumbnail(refresh_previewURL_SearchdataTable, true);
                            }
                            catch (Exception exc)
                            {
                                Helper.WriteToLogFile("searchColleague Ex_4::" + exc.Message, LoggingLevel.ERROR);
                            }
                        }

                        // The level-image refresh is skipped when no user needed a downloaded
                        // level image.
                        if ((level_badges_image_searchDataTable != null) && (level_badges_image_searchDataTable.Rows.Count > 0))
                        {
                            try
                            {
                                RefreshLevelAndBadgeImage(level_badges_image_searchDataTable);
                            }
                            catch (Exception exc)
                            {
                                Helper.WriteToLogFile("searchColleague Ex_4::" + exc.Message, LoggingLevel.ERROR);
                            }
                        }
                    }
                    );

                    // SetApartmentState has to be called before Start.
                    lthrSearchThread.SetApartmentState(ApartmentState.STA);
                    lthrSearchThread.Start();
                }
                catch (Exception exc)
                {
                    Helper.WriteToLogFile("searchColleague Ex_ Main::" + exc.Message, LoggingLevel.ERROR);
                }
            }
            else
            {
                // Same-text path: no rows change, only the footer buttons and the chat header are
                // made visible again.
                this.Dispatcher.BeginInvoke((UpdaterDelegate)delegate
                {
                    MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Visible;

                    MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Collapsed;

                    MainFrameControl.chatAddMenuBar.gridChatHeader.Visibility = Visibility.Visible;
                }
                );
            }
        }

        public ChatScreen InitiliazeChatScreen(ConversationData conversation)
        {
            // Returns whatever ChatScreen MainFrameControl.DisplayChatScreen builds for the
            // conversation.
            return MainFrameControl.DisplayChatScreen(conversation);
        }

        /// <summary>
        /// This method is called to update Chat screen Colleague list presence
        /// </summary>
        /// <param name="puserID"></param>
        /// <param name="ppresenceID"></param>
        /// <param name="pstatusText"></param>
        /// <param name="pstruserName"></param>
        /// <param name="pstruserImage"></param>
        /// <param name="pstrplatform"></param>
        public void setPresenceForID(string puserID, string ppresenceID, string pstatusText, string pstruserName, string pstruserImage, string pstrplatform, string customStatusText, string strActiveAt)
        {
            // The same update runs on two tables: first the master list, then the search list. It
            // edits only the first row of each table that matches the user id with type "chat".
            // When a table has no such row, the update goes to InboxControl.SetPresence instead. A
            // user missing from both tables is therefore forwarded twice.
            try
            {
                if (chatColleagueMasterList != null)
                {
                    UpdaterDelegate del = null;

                    // Select runs on the calling thread before the lock is taken. The rows it
                    // finds are captured by the delegate and edited on the UI thread.
                    DataRow[] ldrDataRow = chatColleagueMasterList.Select("chatColleagueID='" + puserID + "' and chatconversation_type='chat'");
                    lock (chatColleagueMasterList)
                    {
                        try
                        {
                            this.Dispatcher.Invoke((del = delegate
                            {
                                try
                                {
                                    if (ldrDataRow != null && ldrDataRow.Length > 0 && ldrDataRow[0] != null)
                                    {
                                        ldrDataRow[0]["active_at"] = strActiveAt;
                                        ldrDataRow[0]["chatPresence"] = ppresenceID;
                                        ldrDataRow[0]["chatPresenceString"] = pstatusText;

                                        try
                                        {
                                            // If unescaping throws, for example because
                                            // pstruserName is null, the name passes through the
                                            // helper without unescaping.
                                            ldrDataRow[0]["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(pstruserName)));
                                        }
                                        catch (Exception ex)
                                        {
                                            ldrDataRow[0]["chatScreenname"] = Helper.GetSpecialCharactersFromString(pstruserName);
                                        }

                                        // An empty custom status falls back to the presence text.
                                        // pstatusText "Busy" with customStatusText "" shows
                                        // "Busy".
                                        if (customStatusText != string.Empty)
                                        {
                                            try
                                            {
                                                ldrDataRow[0]["customStatusText"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(customStatusText)));
                                            }
                                            catch (Exception ex)
                                            {
                                                ldrDataRow[0]["customStatusText"] = Helper.GetSpecialCharactersFromString(customStatusText);
                                            }
                                        }
                                        else
                                            ldrDataRow[0]["customStatusText"] = pstatusText;

                                        if (MainFrameControl.customStatusFlag == true)
                                            ldrDataRow[0]["customStatusTextVisibility"] = "Visible";
                                        else
                                            ldrDataRow[0]["customStatusTextVisibility"] = "Collapsed";
                                        setPresenceVisibilityRow(pstatusText, ldrDataRow[0]);
                                    }
                                    else if (ldrDataRow != null && ldrDataRow.Length == 0)
                                        MainFrameControl.InboxControl.SetPresence(puserID, ppresenceID, pstatusText, pstruserName, pstruserImage, pstrplatform, customStatusText, strActiveAt);
                                    ldrDataRow = null;
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("Exception  setPresenceForID chatColleagueMasterList::" + ex.StackTrace, LoggingLevel.ERROR, null, false);
                                }
                            }));
                        }
                        catch (Exception exc)
                        {
                            Helper.WriteToLogFile("setPresenceForID=chatColleagueMasterList Lock" + exc.Message, LoggingLevel.ERROR);
                        }
                    }
                }

                // The search table is updated only while the search list view exists and a search
                // has created chatColleagueList. Its steps mirror the master-list block above.
                if (colleagueListView_Search != null && chatColleagueList != null)
                {
                    UpdaterDelegate del = null;
                    DataRow[] ldrDataRow = chatColleagueList.Select("chatColleagueID='" + puserID + "' and chatconversation_type='chat'");
                    lock (chatColleagueList)
                    {
                        try
                        {
                            this.Dispatcher.Invoke((del = delegate
                            {
                                try
                                {
                                    if (ldrDataRow != null && ldrDataRow.Length > 0 && ldrDataRow[0] != null)
                                    {
                                        ldrDataRow[0]["active_at"] = strActiveAt;
                                        ldrDataRow[0]["chatPresence"] = ppresenceID;
                                        ldrDataRow[0]["chatPresenceString"] = pstatusText;

                                        try
                                        {
                                            ldrDataRow[0]["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(pstruserName)));
                                        }
                                        catch (Exception ex)
                                        {
                                            ldrDataRow[0]["chatScreenname"] = Helper.GetSpecialCharactersFromString(pstruserName);
                                        }

                                        if (customStatusText != string.Empty)
                                        {
                                            try
                                            {
                                                ldrDataRow[0]["customStatusText"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(customStatusText)));
                                            }
                                            catch (Exception ex)
                                            {
                                                ldrDataRow[0]["customStatusText"] = Helper.GetSpecialCharactersFromString(customStatusText);
                                            }
                                        }
                                        else
                                            ldrDataRow[0]["customStatusText"] = pstatusText;

                                        if (MainFrameControl.customStatusFlag == true)
                                            ldrDataRow[0]["customStatusTextVisibility"] = "Visible";
                                        else
                                            ldrDataRow[0]["customStatusTextVisibility"] = "Collapsed";
                                        setPresenceVisibilityRow(pstatusText, ldrDataRow[0]);
                                    }
                                    else if (ldrDataRow != null && ldrDataRow.Length == 0)
                                        MainFrameControl.InboxControl.SetPresence(puserID, ppresenceID, pstatusText, pstruserName, pstruserImage, pstrplatform, customStatusText, strActiveAt);
                                    ldrDataRow = null;
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("setPresenceForID=chatColleagueMasterList---1" + ex.Message, LoggingLevel.ERROR);
                                }
                            }));
                        }
                        catch (Exception exc)
                        {
                            Helper.WriteToLogFile("setPresenceForID=chatColleagueMasterList Lock" + exc.Message, LoggingLevel.ERROR);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setPresenceForID=" + ex.Message, LoggingLevel.ERROR);
            }
        }

        public void clearColleagueListViewData()
        {
            // Aborts five worker threads, then queues three UI-thread steps in order: detach the
            // views, empty the master table, empty the search table. The queued steps run after
            // this method returns, so both table fields are still set at that point.
            if (lthrThread != null && lthrThread.IsAlive) lthrThread.Abort();
            if (levelbadgesThread != null && levelbadgesThread.IsAlive) levelbadgesThread.Abort();
            if (lthrSearchThread != null && lthrSearchThread.IsAlive) lthrSearchThread.Abort();
            if (UpdateImageThumbnailThread != null && UpdateImageThumbnailThread.IsAlive) UpdateImageThumbnailThread.Abort();
            if (lthrCreateChatListThread != null && lthrCreateChatListThread.IsAlive) lthrCreateChatListThread.Abort();
            this.Dispatcher.BeginInvoke((UpdaterDelegate)delegate
            {
                // The three list views lose their DataContext before their tables are cleared and
                // set to null by the queued steps below.
                if (colleagueListView_People != null)
                {
                    colleagueListView_People.DataContext = null;
                }
                if (colleagueListView_Team != null)
                {
                    colleagueListView_Team.DataContext = null;
                }
                if (colleagueListView_Search != null)
                {
                    colleagueListView_Search.DataContext = null;
                }
            }
            );
            this.Dispatcher.BeginInvoke((UpdaterDelegate)delegate
            {
                if (chatColleagueMasterList != null)
                {
                    // Changes_People_Team_Table runs while the master table still holds its rows,
                    // before Clear and the null assignment.
                    Changes_People_Team_Table();
                    chatColleagueMasterList.Clear();
                    chatColleagueMasterList = null;
                }
            }
            );

            this.Dispatcher.BeginInvoke((UpdaterDelegate)delegate
            {
                if (chatColleagueList != null)
                {
                    chatColleagueList.Clear();
                    chatColleagueList = null;
                }
            }
            );

            // Unlike the two list tables, the photo tables are cleared and nulled right away on
            // the calling thread.
            if (refresh_previewURL_dataTable != null)
            {
                refresh_previewURL_dataTable.Clear();
                refresh_previewURL_dataTable = null;
            }
            if (refresh_previewURL_SearchdataTable != null)
            {
                refresh_previewURL_SearchdataTable.Clear();
                refresh_previewURL_SearchdataTable = null;
            }
        }

        public void stopRefreshImageThread()
        {
            // Stops every image and list worker, including the outlook-contact, what's-new and
            // team threads that clearColleagueListViewData leaves running. No table is touched.
            if (lthrSearchThread != null && lthrSearchThread.IsAlive) lthrSearchThread.Abort();
            if (lthrThread != null && lthrThread.IsAlive) lthrThread.Abort();
            if (levelbadgesThread != null && levelbadgesThread.IsAlive) levelbadgesThread.Abort();
            if (whtsnewThread != null && whtsnewThread.IsAlive) whtsnewThread.Abort();
            if (outlookContactThread != null && outlookContactThread.IsAlive) outlookContactThread.Abort();
            if (UpdateImageThumbnailThread != null && UpdateImageThumbnailThread.IsAlive) UpdateImageThumbnailThread.Abort();
            if (lthrCreateChatListThread != null && lthrCreateChatListThread.IsAlive) lthrCreateChatListThread.Abort();
            if (MainFrameControl.TeamThread != null && MainFrameControl.TeamThread.IsAlive) MainFrameControl.TeamThread.Abort();
        }

        /// <summary>
        /// This method is called to update the User Name
        /// </summary>
        /// <param name="strUserId"></param>
        /// <param name="userName"></param>
        public void UpdateUserName(string strUserId, string userName, string type)
        {
            // Renames every master row for this id with type "chat" to the name exactly as given,
            // without unescaping. Only rows whose has_default_photo is 'true' get a new
            // placeholder name. If the id is the signed-in user's, the site user name,
            // Constants.LOGGED_IN_USER_NAME, the header name and the profile header are updated
            // too. Nothing changes when the master table is null.
            if (chatColleagueMasterList != null)
            {
                lock (chatColleagueMasterList)
                {
                    try
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                List<DataRow> rows = chatColleagueMasterList.Select("chatColleagueID='" + strUserId + "' and chatconversation_type='chat'").ToList();
                                rows.ForEach((Action<DataRow>)delegate (DataRow r)
                                {
                                    r["chatScreenname"] = userName;
                                });

                                // The placeholder name is built from the new name with the "chat"
                                // type, only for rows still showing the default photo.
                                DataRow[] chatcolleguesTableRows = chatColleagueMasterList.Select(string.Format("[chatColleagueID] = '{0}' AND [chatconversation_type] = '{1}' AND [has_default_photo] = 'true'", strUserId, "chat"));
                                foreach (DataRow dr in chatcolleguesTableRows)
                                    dr["ProfileNameForPlaceholder"] = Helper.GetUserNameForPlaceHolder(userName, "chat");

                                if (strUserId == MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    MainFrameControl.CurrentSite.UserName = userName;
                                    Constants.LOGGED_IN_USER_NAME = userName;
                                    MainFrameControl.headertabUserControl.LoggedInUserDisplayName.Text = Helper.GetSpecialCharactersFromString(MainFrameControl.CurrentSite.UserName);
                                    MainFrameControl.updateUI_Login_Logout.Header_Profile_Changes();
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("UpdateUserName 1" + ex.Message, LoggingLevel.DEBUG, null, false);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UpdateUserName Lock" + ex.Message, LoggingLevel.DEBUG, null, false);
                    }
                }

                // Runs after the lock is released, and even when the master-table update above
                // logged an exception.
                if (MainFrameControl.tabchatscreen != null)
                {
                    MainFrameControl.tabchatscreen.UpdateChatScreenName(strUserId, userName);
                }
            }
        }

        public void setGroupName(string pconversationid, string pstrMessage)
        {
            try
            {
                // Acts only when exactly one group chat row has this conversation id. It then
                // looks the row up again on the UI thread and edits it there.
                if (chatColleagueMasterList != null && chatColleagueMasterList.Select("chatColleagueID='" + pconversationid + "' and chatconversation_type='groupchat'").Length == 1)
                {
                    lock (chatColleagueMasterList)
                    {
                        try
                        {
                            this.Dispatcher.Invoke((MainFrame.UpdateDelegate)delegate
                            {
                                try
                                {
                                    DataRow[] ldrDataRow = chatColleagueMasterList.Select("chatColleagueID='" + pconversationid + "' and chatconversation_type='groupchat'");
                                    if (ldrDataRow != null && ldrDataRow.Length > 0)
                                    {
                                        // The displayed group name is unescaped before the helper
                                        // runs. The placeholder below is built from the raw
                                        // pstrMessage.
                                        ldrDataRow[0]["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(pstrMessage)));

                                        string HasDefaultPhoto = ldrDataRow[0]["has_default_photo"].ToString();
                                        // The placeholder changes only while the group still shows
                                        // its default photo. ToUpper makes "true", "True" and
                                        // "TRUE" all match.
                                        if (HasDefaultPhoto.ToUpper() == "TRUE")
                                        {
                                            ldrDataRow[0]["ProfileNameForPlaceholder"] = Helper.GetUserNameForPlaceHolder(pstrMessage, "groupchat");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("setGroupName chatColleagueMasterList ex1::::" + ex.Message, LoggingLevel.ERROR);
                                }
                            });
                        }
                        catch (Exception exc)
                        {
                            Helper.WriteToLogFile("setGroupName chatColleagueMasterList Lock::" + exc.Message, LoggingLevel.ERROR);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setGroupName=" + ex.Message, LoggingLevel.DEBUG, null, false);
            }
        }
    }
}
