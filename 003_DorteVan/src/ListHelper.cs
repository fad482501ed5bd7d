/*
 * Keeps two filtered copies of the list control's master colleague table: peopleTable for rows
 * whose chatType is CONTACTSELF or CONTACT, and teamTable for CONTACTGROUP rows. Each copy is
 * built lazily when an expander first opens. After that, the row and column change handlers keep
 * it current by mirroring additions, deletions and cell edits from the master. The refresh path
 * starts a colleague or team fetch on a background task, guarded by the static IsFetchStarted
 * flag, which GetColleagues clears when it finishes. The delete helpers act on the master table,
 * not on the copies.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;

namespace DorteVan
{
    public class ListHelper
    {
        /// <summary>
        /// The owning list control, which supplies the master table, both list views, both
        /// expanders and the current site.
        /// </summary>
        private UC_ChatColleaguesList uC_ChatColleaguesList;
        /// <summary>
        /// Copy of the master's group rows. It stays null until the team expander first opens and
        /// is bound to colleagueListView_Team.
        /// </summary>
        public DataTable teamTable;
        /// <summary>
        /// Copy of the master's contact rows. It stays null until ImportpeopleData first runs and
        /// can exist before it is bound to colleagueListView_People.
        /// </summary>
        public DataTable peopleTable;
        public ListHelper(UC_ChatColleaguesList uC_ChatColleaguesList)
        {
            this.uC_ChatColleaguesList = uC_ChatColleaguesList;
        }

        #region Event Handling
        private delegate void UpdateChatColleagueUIDelegate();

        private delegate void UpdateNotificationUIDelegate();

        public delegate void UpdaterDelegateDatacontext(bool IsinSearch);


        /// <summary>
        /// Mirrors row additions and deletions in the master into whichever copy matches the row's
        /// chatType. A copy that is still null is skipped, because building it later reads the
        /// master directly. Exceptions are logged and swallowed so they do not reach the code that
        /// changed the master.
        /// </summary>
        public void chatColleagueMasterList_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            try
            {
                var dr = e.Row;
                if ((dr.Table.Columns.Contains("chatType")) && (dr.Table.Columns.Contains("chatColleagueID")) && (dr.Table.Columns.Contains("chatColleagueID")))
                {
                    // chatType is compared as text against the enum's integer value formatted as a
                    // string, so the column's stored text must match that formatting.
                    if ((dr["chatType"].ToString() == ((int)ChatType.CONTACTSELF).ToString()) || (dr["chatType"].ToString() == ((int)ChatType.CONTACT).ToString()))
                    {
                        if (peopleTable != null)
                        {
                            if (e.Action == DataRowAction.Add)
                            {
                                // Imports only when the copy has no chat row for this ID yet and
                                // the master holds one with conversation type chat. For example, a
                                // second Add for ID 42 finds the existing copy row and is skipped,
                                // which keeps the copy free of duplicates.
                                if ((peopleTable.Select("chatColleagueID='" + dr["chatColleagueID"].ToString() + "' and chatconversation_type='" + "chat" + "'").Length == 0) && (uC_ChatColleaguesList.chatColleagueMasterList.Select("chatColleagueID='" + dr["chatColleagueID"].ToString() + "' and chatconversation_type='" + "chat" + "'").Length > 0))
                                {
                                    peopleTable.ImportRow(dr);
                                }
                            }
                            else if (e.Action == DataRowAction.Delete)
                            {
                                // Only the first matching copy row is removed; with no match
                                // nothing happens.
                                DataRow[] peopleRows = peopleTable.Select("chatColleagueID='" + dr["chatColleagueID"].ToString() + "' and chatconversation_type='" + "chat" + "'");
                                if (peopleRows.Length > 0)
                                {
                                    peopleTable.Rows.Remove(peopleRows[0]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Every chatType other than the two contact values lands here, but the
                        // groupchat check below still limits what is imported.
                        if (teamTable != null)
                        {
                            if (e.Action == DataRowAction.Add)
                            {
                                if ((teamTable.Select("chatColleagueID='" + dr["chatColleagueID"].ToString() + "' and chatconversation_type='" + "groupchat" + "'").Length == 0) && (uC_ChatColleaguesList.chatColleagueMasterList.Select("chatColleagueID='" + dr["chatColleagueID"].ToString() + "' and chatconversation_type='" + "groupchat" + "'").Length > 0))
                                {
                                    teamTable.ImportRow(dr);
                                }
                            }
                            else if (e.Action == DataRowAction.Delete)
                            {
                                // As on the people side, only the first groupchat row for this ID
                                // is removed from the copy.
                                DataRow[] teamRows = teamTable.Select("chatColleagueID='" + dr["chatColleagueID"].ToString() + "' and chatconversation_type='" +
                                        "groupchat" + "'");
                                if (teamRows.Length > 0)
                                {
                                    teamTable.Rows.Remove(teamRows[0]);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("createchatlist chatColleagueMasterList_RowChanged::" + ex.Message);
            }
        }

        /// <summary>
        /// Copies one cell edit from the master into the first copy row with the same
        /// chatColleagueID. It writes e.ProposedValue into the column whose name equals the changed
        /// column's Caption. The copy lookup matches on ID alone, not on conversation type. A copy
        /// that lacks the column is left as it is.
        /// </summary>
        public void chatColleagueMasterList_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            try
            {
                var dr = e.Row;
                if (dr != null &&  dr.Table != null && dr.Table.Columns.Contains("chatColleagueID") && dr.Table.Columns.Contains("chatType"))
                {
                    var chatColleagueID = dr["chatColleagueID"].ToString();
                    var istType =  dr["chatType"].ToString();
                    // An empty ID or chatType skips mirroring; otherwise the filter below would
                    // match copy rows whose ID is empty.
                    if (peopleTable != null && string.IsNullOrEmpty(chatColleagueID) == false &&  peopleTable.Columns.Contains("chatColleagueID") && string.IsNullOrEmpty(istType) == false)
                    {
                        if (dr["chatType"].ToString() == ((int)ChatType.CONTACTSELF).ToString() || dr["chatType"].ToString() == ((int)ChatType.CONTACT).ToString())
                        {
                            var mooredRows = peopleTable.Select("chatColleagueID ='" + dr["chatColleagueID"].ToString() + "'");
                            if (mooredRows.Count() > 0 && peopleTable.Columns.Contains(e.Column.Caption))
                            {
                                mooredRows[0][e.Column.Caption] = e.ProposedValue;
                            }
                        }
                    }

                    if (teamTable != null && string.IsNullOrEmpty(chatColleagueID) == false &&  teamTable.Columns.Contains("chatColleagueID") && string.IsNullOrEmpty(istType) == false)
                    {
                        // Unlike the row handler, the team mirror needs chatType to equal
                        // CONTACTGROUP exactly; other non-contact types are not mirrored.
                        if (dr["chatType"].ToString() == ((int)ChatType.CONTACTGROUP).ToString())
                        {
                            var mooredRows1 = teamTable.Select("chatColleagueID ='" + dr["chatColleagueID"].ToString() + "'");
                            if (mooredRows1.Count() > 0 && teamTable.Columns.Contains(e.Column.Caption))
                            {
                                mooredRows1[0][e.Column.Caption] = e.ProposedValue;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Helper.WriteToLogFile("createchatlist chatColleagueMasterList_ColumnChanged::" + err.Message);
            }
        }


        #endregion

        /// <summary>
        /// An opening while the list does not show the people copy builds the copy when missing
        /// (the team path may have built it unbound), binds it, and reapplies the list's current
        /// row filter and sort to the view. Later openings only toggle visibility and notify the
        /// menu bar.
        /// </summary>
        public void Grid_ExpanderPeople(object sender, MouseButtonEventArgs e)
        {
            try
            {
                uC_ChatColleaguesList.ExpanderPeople.Visibility = Visibility.Visible;
                uC_ChatColleaguesList.ExpanderTeam.Visibility = Visibility.Hidden;

                if (((peopleTable == null) || (uC_ChatColleaguesList.colleagueListView_People.ItemsSource != peopleTable.DefaultView)) && (uC_ChatColleaguesList.chatColleagueMasterList != null))
                {
                    ImportpeopleData();
                    uC_ChatColleaguesList.colleagueListView_People.ItemsSource = peopleTable.DefaultView;
                    // The getters return the list's current settings, and the setters apply them
                    // again so the newly bound view uses them.
                    uC_ChatColleaguesList.SetRowFilterToDataRowView(uC_ChatColleaguesList.GetRowFilterToDataRowView());
                    uC_ChatColleaguesList.SetSortFilterToDataRowView(uC_ChatColleaguesList.GetSortFilterToDataRowView(),false);
                }

                uC_ChatColleaguesList.MainFrameControl.chatAddMenuBar.PeopleExpended();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Grid_ExpanderPeople " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds peopleTable once. Clone copies only the master's schema, the Select picks every
        /// contact row, and ImportRow copies each row's values into the new table. While
        /// peopleTable is non-null, later calls do nothing; the row handlers keep it current
        /// instead of a refill.
        /// </summary>
        public void ImportpeopleData()
        {
            try
            {
                if ((peopleTable == null) && (uC_ChatColleaguesList.chatColleagueMasterList != null))
                {
                    peopleTable = uC_ChatColleaguesList.chatColleagueMasterList.Clone();       

                    DataRow[] peoRow = uC_ChatColleaguesList.chatColleagueMasterList.Select("chatType = '" + ((int)ChatType.CONTACTSELF).ToString() + "' or chatType = '" + ((int)ChatType.CONTACT).ToString() + "'");
                    for (int i = 0; i < peoRow.Length; i++)
                    {                        
                        peopleTable.ImportRow(peoRow[i]);
                    }
                    // The signed-in user's own chat row is dropped so the people list shows only
                    // other colleagues.
                    RemoveSelf(peopleTable);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Grid_ExpanderPeople " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Acts only on a DataView, removing the signed-in user's first chat row from the view's
        /// underlying table; any other argument does nothing. A variable typed as DataTable
        /// resolves to the overload below instead.
        /// </summary>
        internal void RemoveSelf(object Table)
        {
            try
            {
                if (Table is DataView)
                {
                    DataView dt = (DataView)Table;
                    DataRow[] dr = dt.Table.Select("chatColleagueID='" + uC_ChatColleaguesList.MainFrameControl.CurrentSite.UserPrimaryID + "' and chatconversation_type='" + "chat" + "'");
                    if (dr.Count() > 0)
                    {
                        dt.Table.Rows.Remove(dr[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RemoveSelf " + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Removes at most one row for the signed-in user. Tables with a chatColleagueID column are
        /// matched on that ID with conversation type chat. Tables with only an id column are
        /// matched on id alone. Tables with neither column are left as they are.
        /// </summary>
        public void RemoveSelf(DataTable peopleTable)
        {
            try
            {
                if (peopleTable.Columns.Contains("chatColleagueID"))
                {
                    DataRow[] dr = peopleTable.Select("chatColleagueID='" + uC_ChatColleaguesList.MainFrameControl.CurrentSite.UserPrimaryID + "' and chatconversation_type='" + "chat" + "'");
                    if (dr.Count() > 0)
                    {
                        peopleTable.Rows.Remove(dr[0]);
                    }
                }
                else if (peopleTable.Columns.Contains("id"))
                {
                    DataRow[] dr = peopleTable.Select("id='" + uC_ChatColleaguesList.MainFrameControl.CurrentSite.UserPrimaryID + "'");
                    if (dr.Count() > 0)
                    {
                        peopleTable.Rows.Remove(dr[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RemoveSelf " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Shows the team list. On first opening it builds teamTable from the master's CONTACTGROUP
        /// rows, binds it, and applies the team sort only when that sort string is non-empty.
        /// </summary>
        public void Grid_ExpanderTeam(object sender, MouseButtonEventArgs e)
        {
            try
            {
                uC_ChatColleaguesList.ExpanderTeam.Visibility = Visibility.Visible;
                uC_ChatColleaguesList.ExpanderPeople.Visibility = Visibility.Hidden;


                if ((teamTable == null) && (uC_ChatColleaguesList.chatColleagueMasterList != null))
                {
                    teamTable = uC_ChatColleaguesList.chatColleagueMasterList.Clone();
                    DataRow[] teamRow = uC_ChatColleaguesList.chatColleagueMasterList.Select("chatType = '" + ((int)ChatType.CONTACTGROUP).ToString() + "'");
                    for (int i = 0; i < teamRow.Length; i++)
                    {
                        teamTable.ImportRow(teamRow[i]);
                    }
                    uC_ChatColleaguesList.colleagueListView_Team.ItemsSource = teamTable.DefaultView;
                    string teamSort;
                    if (teamTable != null)
                    {                         
                        teamSort = uC_ChatColleaguesList.GetSortFilterToDataRowViewTeam();
                        if (teamSort != string.Empty)
                        {
                            teamTable.DefaultView.Sort = teamSort;
                        }
                    }
                }

                // The menu bar is notified on every opening, not only the first.
                uC_ChatColleaguesList.MainFrameControl.chatAddMenuBar.TeamExpended();

                // Also builds peopleTable, unbound, so contact rows in the master are mirrored
                // even before the people expander opens.
                ImportpeopleData();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Grid_ExpanderTeam " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Starts a refresh for whichever list is showing: people when its expander is visible,
        /// teams otherwise. If a fetch is already in progress, the click does nothing. The waiting
        /// animation is shown on the calling thread before Task.Run moves the request to a pool
        /// thread, which keeps the UI responsive.
        /// </summary>
        internal void DataRefresh_MouseLeftButtonUp()
        {
            try
            {
                
                if (UC_ChatColleaguesList.IsFetchStarted == true)
                {
                    return;
                }

                if (uC_ChatColleaguesList.ExpanderPeople.Visibility == Visibility.Visible)
                {
                    uC_ChatColleaguesList.people_gridChatFetchWaitingAnimation.Visibility = Visibility.Visible;
                    System.Threading.Tasks.Task.Run(() => GetColleagues());
                }
                else
                {
                    uC_ChatColleaguesList.team_gridChatFetchWaitingAnimation.Visibility = Visibility.Visible;
                    System.Threading.Tasks.Task.Run(() => uC_ChatColleaguesList.GetTeams());
                }
                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DataRefresh_MouseLeftButtonUp " + ex.Message.ToString());
            }
        }

        private void GetTeams()
        {
        }

        /// <summary>
        /// Runs on a pool thread from DataRefresh_MouseLeftButtonUp. Checking and then setting
        /// IsFetchStarted lets one fetch proceed at a time. The early return sits before the try,
        /// so a skipped call leaves the flag and the spinner for the running fetch to reset.
        /// </summary>
        internal void GetColleagues()
        {
            Helper.WriteToLogFile("Inside createChatList----IsFetchStarted::" + UC_ChatColleaguesList.IsFetchStarted, LoggingLevel.CONTENT, null, false);
            if (UC_ChatColleaguesList.IsFetchStarted == true)
            {
                return;
            }
            try
            {
            UC_ChatColleaguesList.IsFetchStarted = true;
            FenroDorJsonConnector oMangoAppsJsonConnector;

            // The request is sent only when Constants.loggedInState is 1. Otherwise the method
            // falls through to the finally block, which still clears the flag and hides the
            // spinner.
            if (Constants.loggedInState == 1)
            {
                oMangoAppsJsonConnector = null;
                oMangoAppsJsonConnector = new FenroDorJsonConnector((uC_ChatColleaguesList.MainFrameControl.CurrentSite.URL));
                // Results arrive through AdhocListResponseEvent, which the list control's
                // onAdhocListFetched handles.
                oMangoAppsJsonConnector.AdhocListResponseEvent += uC_ChatColleaguesList.onAdhocListFetched;
                oMangoAppsJsonConnector.getOnlineColleaguesListForOfficeChat();

            }

        }
        catch (Exception ex)
        {
            Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 5= ::" + ex.Message, LoggingLevel.ERROR, null, false);
            // Any failure while building or sending the request is logged and then reported on the
            // list control.
            uC_ChatColleaguesList.ShowRequestProcessingError(true);
            }
            finally
            {
                // Runs on success, on failure and on the logged-out path alike, so a later refresh
                // is not blocked by a stale flag.
                uC_ChatColleaguesList.MainFrameControl.firstTimeLaunch = false;
                UC_ChatColleaguesList.IsFetchStarted = false;
                // The spinner belongs to the UI thread, so hiding it is queued through the
                // control's Dispatcher instead of being done from this pool thread.
                uC_ChatColleaguesList.Dispatcher.BeginInvoke(new Action(() =>
               {
                   try
                   {
                       uC_ChatColleaguesList.people_gridChatFetchWaitingAnimation.Visibility = Visibility.Hidden;
                   }
                   catch (Exception ex)
                   {
                       Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 5= ::" + ex.Message, LoggingLevel.ERROR, null, false);
                   }
               }));
            }
        }

        /// <summary>
        /// Removes the first master row for this colleague whose conversation type is chat; with no
        /// match, the table is unchanged. Any exception, such as from a filter expression that
        /// fails to parse, is logged and the row stays.
        /// </summary>
        public void DeleteRow(String colleagueID)
        {
            try
            {
                DataRow[] deleteRows = uC_ChatColleaguesList.chatColleagueMasterList.Select("chatColleagueID='" + colleagueID + "' and chatconversation_type='" + "chat" + "'");
                if (deleteRows.Length > 0)
                {
                    uC_ChatColleaguesList.chatColleagueMasterList.Rows.Remove(deleteRows[0]);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("createChatList calling DeleteRow 5= ::" + ex.Message, LoggingLevel.ERROR, null, false);
            }
        }

        /// <summary>
        /// Same as DeleteRow, but it targets the colleague's groupchat row.
        /// </summary>
        public void DeleteTeamRow(String colleagueID)
        {
            try
            {
                DataRow[] deleteRows = uC_ChatColleaguesList.chatColleagueMasterList.Select("chatColleagueID='" + colleagueID + "' and chatconversation_type='" + "groupchat" + "'");
                if (deleteRows.Length > 0)
                {
                    uC_ChatColleaguesList.chatColleagueMasterList.Rows.Remove(deleteRows[0]);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("createChatList calling DeleteRow 5= ::" + ex.Message, LoggingLevel.ERROR, null, false);
            }
        }

    }
}
