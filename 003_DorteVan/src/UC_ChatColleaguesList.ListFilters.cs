/*
 * Builds and refreshes the data views behind the colleague list controls.
 * SetPeopleDataContextToListView is the entry point: by MainFrameControl.isInSearchMode it picks
 * either the People/Team lists or the search list, wraps chatColleagueMasterList or
 * chatColleagueList in a DataView, and applies the row filter and sort expression produced by the
 * Get helpers. The Set helpers push those same expressions onto listHelper.peopleTable,
 * listHelper.teamTable or the search list's bound view whenever those exist.
 * CheckDataviewHAsRecords and the Visible helpers switch which list and empty-state panel show,
 * while UpdateImageToMasterList and SetFilteredRow edit rows in place.
 * InitializeDatatable_listview defines the column schema that every filter, sort and column read
 * here relies on.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Web;
using System.Windows.Forms;
using System.Data.SQLite;
using FenroDorCommons;
using DorteVan;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : System.Windows.Controls.UserControl
    {
        // set the datacontext here
        public void SetPeopleDataContextToListView(bool IsinSearch = false)
        {
            try
            {
                // The delegate starts as null, so the ?? on the next lines always assigns and
                // dispatches the lambda.
                UpdaterDelegate updaterDelegate = null;
                // When logged out, no list is bound. The logout UI refresh is queued
                // asynchronously on the UI thread and the method returns at once, so none of the
                // visibility or animation changes below run.
                if(Constants.loggedInState == (int)Enums.LoginState.LoggedOut)
                {
                    this.Dispatcher.BeginInvoke(updaterDelegate ?? (updaterDelegate = () =>
                    {
                        try
                        {
                            MainFrameControl.UpdateLogoutUI(string.Empty);
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("UC_ChatColleaguesList.cs  setDataContextToListView Ex_" + ex.Message, LoggingLevel.ERROR, null, false);
                        }
                    }));
                    return;
                }

                // Outside search mode the search result table is no longer needed, so it is
                // disposed and cleared. In search mode it is kept, because the search branch below
                // builds its view from it.
                if (!MainFrameControl.isInSearchMode)
                {
                    if (chatColleagueList != null)
                    {
                        chatColleagueList.Dispose();
                    }
                    chatColleagueList = null;
                }

                // With no master list loaded, nothing is bound or shown, and the waiting animation
                // and its timer are left as they are.
                if (chatColleagueMasterList != null)
                {
                    string sortExpression = string.Empty;
                    if (MainFrameControl.isInSearchMode == false)  // People and Team
                    {
                        VisibleCollgueListBox();
                        
                        // A fresh DataView over the master table replaces any earlier dv_master,
                        // so the filter and sort are always rebuilt from the current table and
                        // settings.
                        dv_master = new DataView(chatColleagueMasterList);
                        dv_master.RowFilter = GetRowFilterToDataRowView();
                        // The same filter text also goes to listHelper.peopleTable's default view.
                        // That has an effect only while peopleTable is non-null.
                        SetRowFilterToDataRowView(GetRowFilterToDataRowView());
                        

                        sortExpression = GetSortFilterToDataRowView();
                        // This tests the table's raw row count, not the filtered count. If every
                        // row is filtered out, the view is still bound here, and
                        // CheckDataviewHAsRecords later decides whether the empty panel shows.
                        if (dv_master != null && dv_master.Table != null && dv_master.Table.Rows.Count > 0)
                        {
                            colleagueListView_People.DataContext = dv_master;
                            listHelper.peopleTable = null;

                        }
                        // An empty expression leaves the view in table order.
                        // GetSortFilterToDataRowView always returns a non-empty string unless it
                        // throws.
                        if (sortExpression != string.Empty)
                        {
                            dv_master.Sort = sortExpression;
                            SetSortFilterToDataRowView(sortExpression);
                        }

                        // The IsinSearch argument, not isInSearchMode, decides which list
                        // CheckDataviewHAsRecords makes visible when the view has rows.
                        CheckDataviewHAsRecords(dv_master, IsinSearch);
                        // The scroll viewer is looked up by name inside the list's template, so it
                        // is null until the template is applied. The null check skips scrolling in
                        // that case.
                        System.Windows.Controls.ScrollViewer sv = colleagueListView_People.Template.FindName("MyListViewScrollViewer",
                            (System.Windows.Controls.ListBox)colleagueListView_People) as System.Windows.Controls.ScrollViewer;
                        if (sv != null)
                            sv.ScrollToTop();

                        sv = colleagueListView_Team.Template.FindName("MyListViewScrollViewer",
                              (System.Windows.Controls.ListBox)colleagueListView_Team) as System.Windows.Controls.ScrollViewer;
                        if (sv != null)
                            sv.ScrollToTop();
                    }
                    else  // search
                    {
                        VisibleCollgueSearchListBox();
                        // In search mode only the row sort is applied. The online-only row filter
                        // used for the People list is not applied to search results.
                        DataView dv = new DataView(chatColleagueList);

                        sortExpression = GetSortFilterToDataRowView();
                        if (sortExpression != string.Empty)
                        {
                            dv.Sort = sortExpression;
                        }

                        colleagueListView_Search.DataContext = dv;
                        CheckDataviewHAsRecords(dv, IsinSearch);

                        System.Windows.Controls.ScrollViewer sv = colleagueListView_Search.Template.FindName("MyListViewScrollViewer",
                            (System.Windows.Controls.ListBox)colleagueListView_Search) as System.Windows.Controls.ScrollViewer;
                        if (sv != null)
                            sv.ScrollToTop();
                    }
                    // The colleagues control is made visible only when selectedChatScreen is 1.
                    // The lines below run for every screen value, clearing the loading state and
                    // re-enabling the control.
                    if (MainFrameControl.selectedChatScreen == 1)
                    {
                        MainFrameControl.chatColleaguesListControl.Visibility = Visibility.Visible;
                    }
                    MainFrameControl.gridChatFetchWaitingAnimation.Visibility = Visibility.Hidden;
                    MainFrameControl.showAnimationTimer.Stop();
                    MainFrameControl.chatColleaguesListControl.IsEnabled = true;

                    // Subscribers get this control as sender and null event arguments, so handlers
                    // must not read the arguments.
                    if (this.CustomChatTeamCompleted != null)
                    {
                        this.CustomChatTeamCompleted(this, null);
                    }

                    //For Guest user, NoTeamers to return. 
                    if (MainFrameControl.CurrentSite.userType == "G")
                    {
                        MainFrameControl.inviteColleaguesListControl.Visibility = Visibility.Collapsed;
                        gridNocolleague.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // Select() with no filter returns all rows of the master table, ignoring
                        // the view's row filter, so the empty-colleague check looks at every
                        // contact and not only the ones shown.
                        DataRow[] rows = chatColleagueMasterList.Select();
                        //if datatable has only your profile, enable show nocolleagues
                        if (CheckColleagues(rows))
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
                // The flag is reset only on failure. Success leaves IsDatacontextchangedflag
                // unchanged.
                IsDatacontextchangedflag = false;
                SeldaTra.Helper.WriteToLogFile("Chat Colleague List setDataContextToListView() _" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }



        /// <summary>
        /// Returns true when no row is a real colleague, meaning every row is the current user, a
        /// row whose is_default equals "true", or the "sameDomainContacts" entry. A null or empty
        /// array also returns true. The first other row returns false at once. A DBNull is_default
        /// does not equal "true", so such a row counts as a colleague.
        /// </summary>
        public bool CheckColleagues(DataRow[] rows)
        {
            if (rows != null)
            {
                if (rows.Length > 0)
                {
                    foreach (DataRow dr in rows)
                    {
                        //if datatable has only your profile, enable show no teamers
                        if (!dr["chatColleagueID"].Equals(MainFrameControl.CurrentSite.UserPrimaryID)
                            && !dr["is_default"].Equals("true") && !dr["chatColleagueID"].Equals("sameDomainContacts")
                            && !dr["chatColleagueID"].Equals("sameDomainContacts"))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #region Chat Sorting

        //set sortexpression to colleagues
        public string GetSortFilterToDataRowView()
        {
            // Maps MainFrameControl.chatSortType to a DataView sort string: 0 sorts by name, 2
            // sorts by current_level_int descending then name, and any other value sorts by
            // presence. For example, a chatSortType of 1 falls to the default and yields
            // "NetworkContactsType ASC ,chatPresenceType ASC , chatType ASC,chatScreenname ASC".
            string sortExpression = string.Empty;

            try
            {


                switch (MainFrameControl.chatSortType)
                {
                    case 0: //Sort by name
                        sortExpression = "NetworkContactsType ASC , chatScreenname ASC";
                        break;
                    // Unlike the other two cases, this one does not sort by NetworkContactsType
                    // first, so contact types are mixed when ordering by level.
                    case 2: // RefinedGamifiedLogic
                        sortExpression = "current_level_int DESC, chatScreenname ASC";
                        break;
                    default: // presence
                        sortExpression = "NetworkContactsType ASC ,chatPresenceType ASC , chatType ASC,chatScreenname ASC";
                        
                        break;

                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetSortFilterToDataRowView() _" + ex.Message.ToString(), LoggingLevel.ERROR);
            }

            return sortExpression;
        }

        /// <summary>
        /// Team sort string from DocUserConfig.document.sortTypeTeam: 0 sorts by name, and any
        /// other value sorts by updated_at descending. updated_at is a string column, so that order
        /// follows text comparison of the stored values.
        /// </summary>
        public string GetSortFilterToDataRowViewTeam()
        {
            string sortExpre = string.Empty;
            try
            {
                switch (DocUserConfig.document.sortTypeTeam)
                {
                    case 0: //Sort by name
                        sortExpre = "NetworkContactsType ASC , chatScreenname ASC";
                        break;                 
                    default: // recently viewed by
                        sortExpre = "NetworkContactsType ASC ,updated_at DESC , chatType DESC,chatScreenname ASC";
                        break;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetSortFilterToDataRowView() _" + ex.Message.ToString(), LoggingLevel.ERROR);
            }

            return sortExpre;
        }

        //sort the list
        public void SetSortFilterToDataRowView(string SortFilter, bool teamTableSort = false)
        {
            try
            {

                // An empty SortFilter is never applied, so this method cannot clear an existing
                // sort. Each target is updated on its own: the People default view when
                // listHelper.peopleTable exists, and the search list's bound DataView when that
                // list has items.
                if (colleagueListView_People != null && SortFilter != string.Empty && listHelper.peopleTable != null)
                {
                    listHelper.peopleTable.DefaultView.Sort = SortFilter;
                }
                if (colleagueListView_Search != null && colleagueListView_Search.Items != null &&
                    colleagueListView_Search.Items.Count > 0 && SortFilter != string.Empty)
                {
                    // The cast yields null when the search list's DataContext is not a DataView,
                    // and then no sort is set.
                    DataView dv = colleagueListView_Search.DataContext as DataView;
                    if (dv != null)
                        dv.Sort = SortFilter;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetSortFilterToDataRowView() _" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        public void SetSortFilterToDataRowView_Team(string SortFilter, bool teamTableSort = false)
        {

            try
            {

                // Applies the team sort to listHelper.teamTable's default view only. It does
                // nothing when the team list control or teamTable is null, or when SortFilter is
                // empty.
                if (colleagueListView_Team != null && SortFilter != string.Empty && listHelper.teamTable != null)
                {
                    if (listHelper.teamTable != null)
                    {
                        listHelper.teamTable.DefaultView.Sort = SortFilter;
                    }
                }

            }

            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetSortFilterToDataRowView() _" + ex.Message.ToString(), LoggingLevel.ERROR);
            }




        }

        /// <summary>
        /// Unlike the sort setter, this one passes an empty filter through, and on a DataView an
        /// empty RowFilter shows every row.
        /// </summary>
        public void SetRowFilterToDataRowView(string RowFilter)
        {
            try
            {
                if (colleagueListView_People != null && listHelper.peopleTable != null)
                {
                    listHelper.peopleTable.DefaultView.RowFilter = RowFilter;

                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetRowFilterToDataRowView() _" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }
        public string GetRowFilterToDataRowView()
        {
            // Builds a DataView filter expression. By default it keeps only rows with chatType 1.
            // When blnshowOffline is true, it appends an OR so rows with chatType 0 are kept too,
            // giving "chatType ='1' OR chatType = '0'".
            string RowFilter = string.Format("chatType ='{0}'", 1);
            try
            {

                if (blnshowOffline == true)
                {
                    RowFilter += string.Format(" OR chatType = '{0}'", 0);
                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetRowFilterToDataRowView() _" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
            return RowFilter;
        }

        /// <summary>
        /// Shows the People and Team lists and their container grid and hides the search list, then
        /// calls CheckOfficeChaStettings.
        /// </summary>
        public void VisibleCollgueListBox()
        {
            colleagueListView_Search.Visibility = Visibility.Collapsed;
            colleagueListView_People.Visibility = Visibility.Visible;
            colleagueListView_Team.Visibility = Visibility.Visible;
            gridLists.Visibility = Visibility.Visible;
            CheckOfficeChaStettings();          
        }
        /// <summary>
        /// Hides the container grid and shows the search list. The People and Team visibilities are
        /// not changed here.
        /// </summary>
        public void VisibleCollgueSearchListBox()
        {
            gridLists.Visibility = Visibility.Collapsed;
            colleagueListView_Search.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the search list and shows the container grid without touching the People or Team
        /// list visibility.
        /// </summary>
        public void CollapsedCollandSearchListBox()
        {
            colleagueListView_Search.Visibility = Visibility.Collapsed;
            gridLists.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// Invoke is synchronous, so the caller waits until the UI thread has applied the
        /// visibility changes. A null dv throws inside the lambda and is only logged.
        /// </summary>
        public void CheckDataviewHAsRecords(DataView dv, bool IsinSearch)
        {
            this.Dispatcher.Invoke(new UpdaterDelegate(() =>
            {
                try
                {
                    // A view with rows hides the empty panel and switches to the list matching
                    // IsinSearch.
                    if (dv.Count > 0)
                    {
                        NoData.Visibility = Visibility.Collapsed;
                        if (!IsinSearch)
                        {

                            VisibleCollgueListBox();
                        }
                        else
                        {
                            VisibleCollgueSearchListBox();
                        }
                    }
                    else
                    {
                        NoData.Visibility = Visibility.Visible;

                        // Outside search, an empty filtered view with a non-empty master table
                        // keeps NoData hidden. For example, three contacts that all fail the
                        // online-only filter show no empty message. NoData appears only for an
                        // empty search or an empty master table.
                        if (!IsinSearch && chatColleagueMasterList != null
                            && chatColleagueMasterList.Rows.Count > 0)
                        {
                            NoData.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("CheckDataviewHAsRecords() _" + ex.Message.ToString(), LoggingLevel.ERROR);
                }
            }));

        }
        /// <summary>
        /// Queued asynchronously on the UI thread. It clears the loading state and shows an error
        /// message in the empty-colleagues panel. Any exception inside is caught and dropped
        /// without a log entry.
        /// </summary>
        internal void ShowRequestProcessingError(bool proxyError = false)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    try
                    {
                        MainFrameControl.gridChatFetchWaitingAnimation.Visibility = Visibility.Hidden;
                        MainFrameControl.chatColleaguesListControl.IsEnabled = true;
                        string msg = "There was an error processing this request.";
                        if (proxyError)
                        {
                            msg = "Unable to process this request, please check your proxy settings.";
                        }
                        // Network availability overrides both messages: with no network, the proxy
                        // and generic texts are both replaced by the network message.
                        MainFrameControl.txtColleaguesMessage.Text = MainFrameControl.isNetworkAvailable ? msg : "No network available!!! Try again.";
                        MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Visible;
                    }
                    catch { }
                }));
        }
        #endregion

        // Handling the sorting and filetring for the chatColleslist
        public void SetFilteredRow(DataTable pdtFilteredDatatable, int pintFilteredDatatableIndex, DataTable pdtSortedDataTable)
        {
            // Copies one row from the filtered table into a new row of the sorted table. ItemArray
            // copies values by column position, so both tables need the same column order and
            // compatible types. An out-of-range index throws and is only logged.
            try
            {
                DataRow dr = pdtFilteredDatatable.Rows[pintFilteredDatatableIndex];
                DataRow newrow = pdtSortedDataTable.NewRow();
                newrow.ItemArray = dr.ItemArray;
                // DataRowCollection.InsertAt appends when the position is past the end, so Count +
                // 1 always adds the row last. For example, a table with 3 rows gets the copy as
                // its fourth row.
                pdtSortedDataTable.Rows.InsertAt(newrow, pdtSortedDataTable.Rows.Count + 1);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Chat Colleague List SetFilteredRow() _" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        // Update the image to Chatcolleaguelist master. We created chatcolleaguelist master after getting chatcolleague profile info api call
        public void UpdateImageToMasterList(DataRow[] datarowParam, string url)
        {
            // The delegate is always null here, so the ?? assigns the lambda. The work runs
            // synchronously on the UI thread, because these rows may be bound to visible lists. A
            // null or empty array dispatches nothing.
            UpdaterDelegate updateImage = null;
            if (datarowParam != null && datarowParam.Length > 0)
            {
                this.Dispatcher.Invoke(updateImage ?? (updateImage = () =>
                {
                    // Null entries are skipped. Each row is updated in its own try, so one failing
                    // row is logged and the loop goes on with the rest.
                    foreach (DataRow dataRow in datarowParam.Where(dataRow => dataRow != null))
                    {
                        try
                        {
                            dataRow["chatPhoto"] = url;
                            // The image and placeholder visibility values are swapped only when
                            // has_default_photo reads "false" in any letter case. A DBNull or any
                            // other value leaves them as they were, which for a new row is image
                            // Collapsed and placeholder Visible.
                            if (dataRow["has_default_photo"].ToString().ToUpper() == "FALSE")
                            {
                                dataRow["gridProfileImageVisibility"] = "Visible";
                                dataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("UpdateImageToMasterList" + url + "::" + ex.Message, LoggingLevel.ERROR);
                        }
                    }
                }));
            }
        }


        /// <summary>
        /// Adds every list column to the given table and returns that same instance. Calling it
        /// twice on one table throws, because a column name would be added twice. The string
        /// columns whose defaults are "Visible" or "Collapsed" hold values that later code writes
        /// as visibility text, such as the profile image fields set by UpdateImageToMasterList.
        /// </summary>
        public DataTable InitializeDatatable_listview(DataTable table)
        {
            DataColumn column;

            column = new DataColumn("chatColleagueID",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("chatPhoto",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("chatScreenname",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("chatPresence",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("chatPresenceType",typeof(int));
            table.Columns.Add(column);

            column = new DataColumn("chatPresenceString",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("chatPresenceImage",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("chatPresenceImageVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("chatPresenceImageMobileVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("chatPresenceImageTeamVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("chatPresenceImageOutlookVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            // chatType is the column tested by GetRowFilterToDataRowView. It is typed short, so
            // the quoted '1' and '0' in that filter are converted to numbers when the filter runs.
            column = new DataColumn("chatType",typeof(short));
            table.Columns.Add(column);

            column = new DataColumn("conv_sub_type",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("chatWebURL",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("has_guest_users",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("chatEmailID",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("gridColleagueViewVisibility",typeof(string));
            column.DefaultValue = "Visible";
            table.Columns.Add(column);

            column = new DataColumn("gridSameDomainColleaguesVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("gridOtherDomainColleaguesVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("chatconversation_type",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("chatconversation_id",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("creator_id",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("is_muted",typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("muteVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("mute_end_time",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("is_mute",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("customStatusText",typeof(string));
            column.DefaultValue = "Offline";
            table.Columns.Add(column);

            column = new DataColumn("customStatusTextVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            // NetworkContactsType defaults to 0 and is the first sort key in both the name and
            // presence orders. Rows that never set it therefore sort together as type 0.
            column = new DataColumn("NetworkContactsType", typeof(short));
            column.DefaultValue = 0;
            table.Columns.Add(column);

             column = new DataColumn("gridProfileImageVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("gridProfilePlaceHolderVisibility",typeof(string));
            column.DefaultValue = "Visible";
            table.Columns.Add(column);

            column = new DataColumn("ProfileNameForPlaceholder",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("gridProfilePlaceHolderColor",typeof(string));
            column.DefaultValue = "#FF5F5893";
            table.Columns.Add(column);

            column = new DataColumn("followed",typeof(string));
            column.DefaultValue = "1";
            table.Columns.Add(column);

            column = new DataColumn("has_default_photo",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("current_level",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("current_level_img",typeof(string));
            column.DefaultValue = string.Empty;
            table.Columns.Add(column);

            column = new DataColumn("currentBadgeVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            // current_level_int is numeric with default 0, so the level sort orders by number and
            // rows without a level sort last under DESC.
            column = new DataColumn("current_level_int",typeof(short));
            column.DefaultValue = 0;
            table.Columns.Add(column);

            column = new DataColumn("active_at",typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("gridGoogleConnectVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("gridLinkedinConnectVisibility",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("coworkers_count",typeof(int));
            table.Columns.Add(column);

            // is_default and chatColleagueID are the fields CheckColleagues compares to decide
            // whether the user has any colleagues.
            column = new DataColumn("is_default",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("user_type",typeof(string));
            table.Columns.Add(column);

            // updated_at is a string column and is used as the team sort key for orders other than
            // by name.
            column = new DataColumn("updated_at",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("other_member_invite",typeof(string));
            table.Columns.Add(column);

           column = new DataColumn("im_permission",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("isAdmin",typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("is_chat_module_enabled",typeof(string));
            table.Columns.Add(column);

             column = new DataColumn("can_view_member",typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("is_team_admin",typeof(string));
            table.Columns.Add(column);
            return table;
        }
    }
}
