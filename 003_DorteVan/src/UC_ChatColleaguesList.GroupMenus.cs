/*
 * Group-chat menu actions for the colleagues list: leave, add members, view members and unmute
 * call the server through FenroDorJsonConnector and then refresh the inbox, the list or the open
 * chat screen. Other internal methods find a group by ID in chatColleagueMasterList and update or
 * remove its row. UserControl_Loaded must create the two dispatcher timers before the loading
 * placeholders change visibility, since the visibility handlers start and stop them and the ticks
 * cycle the trailing dots of the "Loading." text. TemplateSelector picks a DataTemplate from an
 * image path.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl, IDisposable
    {

        /// <summary>
        /// Delegate types for marshalling list and notification updates and callbacks onto the UI
        /// thread.
        /// </summary>
        private delegate void UpdateChatColleagueUIDelegate();

        private delegate void UpdaterDelegate();
        private delegate void UpdateNotificationUIDelegate();
        public delegate void CustomChatTeamCompletedHandler(object sender, EventArgs e);
        public delegate void UpdaterDelegateDatacontext(bool IsinSearch);

        public delegate void ColleaguesListFetched(object sender, string args);

        public delegate void OutlookContactsCompletedHandler(object sender, EventArgs e);
        private delegate void DoWorkDownLoadImage(FileUploadInfo info);
        private delegate void DoWorkOneArgDelegate(DataRowView row);


        //variable declaration

        private static readonly object _lockerObj1 = new object();
        /// <summary>
        /// Static, so both lock objects are shared by every instance of the control.
        /// </summary>
        private static readonly object _lockerObj2 = new object();

        /// <summary>
        /// Sends the unmute request for the row's chatColleagueID; any connector or lookup failure
        /// is only logged.
        /// </summary>
        public void UnmuteConversation(DataRowView row)
        {
            try
            {

                FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                jsonConnector.SetUnMuteConvo(row["chatColleagueID"].ToString());

                this.Dispatcher.BeginInvoke(new Action(() =>
                {}));

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Stores the IM permission setting on the first group-chat row matching ID; with no match
        /// the table is left unchanged.
        /// </summary>
        internal void ChatIMGroup(string ID, string setting)
        {
            try
            {
                DataRow[] ColleaguesProfileRow = chatColleagueMasterList.Select("chatColleagueID='" + ID + "' and chatconversation_type='groupchat'");
                if (ColleaguesProfileRow.Count() > 0)
                {
                    ColleaguesProfileRow[0]["im_permission"] = setting;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs ChatIMGroup" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Leaves the selected team conversation; with no selection nothing happens.
        /// </summary>
        private void mnuLeave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var Row = (DataRowView)colleagueListView_Team.SelectedItem;
                if (Row != null)
                {
                    FenroDorJsonConnector jsonconn = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    string result = jsonconn.leaveConversation(Row["chatColleagueID"].ToString());
                    DataSet dataResult = jsonconn.GetDataSetFromJSON(result);
                    // A response table named ms_response in the parsed result is taken as success;
                    // otherwise no local refresh is done.
                    if (dataResult.Tables["ms_response"] != null) //no errors
                    {
                        // The inbox and colleague list are refreshed first, and then an open chat
                        // screen drops the group.
                        MainFrameControl.InboxControl.SilentRefreshChatInbox();

                        MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null,null);
                        
                        if (MainFrameControl.tabchatscreen != null)
                            MainFrameControl.tabchatscreen.LeaveGroup(Row["chatColleagueID"].ToString());
                        
                    }
                }                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuLeave_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Opens, or brings up, the chat screen for the selected group and then runs its own
        /// add-members handler, so adding members goes through the chat screen.
        /// </summary>
        private void mnuAddMemnber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var Row = (DataRowView)colleagueListView_Team.SelectedItem;
                if (Row != null)
                {
                    ChatScreen tabChatWindow = OpenChatScreen(Row,true);
                    if (tabChatWindow != null)
                    {
                        tabChatWindow.mnuAddMembers_Click(null, null);
                    }
                }                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuAddMemnber_Click" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Shows the selected group's members in a modal window owned by the main application
        /// window; the call blocks until it closes.
        /// </summary>
        private void mnuViewMemnber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var Row = (DataRowView)colleagueListView_Team.SelectedItem;
                if (Row != null)
                {
                    var teamMemberWindow = new TeamMemberWindow(MainFrameControl, null, Row) { Owner = MainFrameControl.mainApplicationWindowObject };

                    teamMemberWindow.ShowDialog();

                }                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewMemnber_Click" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Same as the view-members menu item but finds the group by ID, so it works without a
        /// selection in the team list view.
        /// </summary>
        internal void ShowViewMember(string ID)
        {
            try
            {
                DataRow[] ColleaguesProfileRow = chatColleagueMasterList.Select("chatColleagueID='" + ID + "' and chatconversation_type='groupchat'");
                if (ColleaguesProfileRow.Count() > 0)
                {
                  
                    // TeamMemberWindow takes a DataRowView, so a new view row of an empty copy of
                    // the table is filled; the master table gets no pending row. Values are copied
                    // by column index, which works because the source and target share one schema.
                    var row = ColleaguesProfileRow[0].Table.Clone().DefaultView.AddNew();                    
                    for ( int i =0; i < ColleaguesProfileRow[0].ItemArray.Length;i++)
                    {
                        row.Row[i] = ColleaguesProfileRow[0][i];
                    }
                    if (row != null)
                    {
                        var teamMemberWindow = new TeamMemberWindow(MainFrameControl, null, row) { Owner = MainFrameControl.mainApplicationWindowObject };

                        teamMemberWindow.ShowDialog();

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewMemnber_Click" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Presence changes are applied by reloading the list through the menu bar's refresh
        /// handler.
        /// </summary>
        internal void EnablePresence()
        {
            try
            {
                MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs EnablePresence" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Shares EnablePresence's refresh, so enabling and disabling presence make the same call.
        /// </summary>
        internal void DisablePresence()
        {
            try
            {
                MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs DisablePresence" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Make a refresh of the people team list view
        /// </summary>

        internal void DataRefresh_MouseLeftButtonUp()
        {
            try
            {
                // Delegates the reload to listHelper; exceptions are logged with their stack
                // trace.
                listHelper.DataRefresh_MouseLeftButtonUp();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader DataRefresh_MouseLeftButtonUp  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }


        /// <summary>
        /// Make a animation visible when the people list is loading
        /// </summary>

        private void people_gridChatFetchWaitingAnimation_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Runs the dot animation only while the placeholder is visible, so the timer does
                // not tick in the background.
                if (people_gridChatFetchWaitingAnimation.Visibility == Visibility.Visible)
                {
                    // If this fires before UserControl_Loaded has created the timer, the null
                    // reference is caught and logged.
                    ShowAnimationTimerPeople.Start();
                }
                else
                {
                    ShowAnimationTimerPeople.Stop();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader people_gridChatFetchWaitingAnimation_IsVisibleChanged  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        /// <summary>
        /// Make a animation visible when the team list is loading
        /// </summary>

        private void team_gridChatFetchWaitingAnimation_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (team_gridChatFetchWaitingAnimation.Visibility == Visibility.Visible)
                {
                    showAnimationTimerTeam.Start();
                }
                else
                {
                    showAnimationTimerTeam.Stop();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader team_gridChatFetchWaitingAnimation_IsVisibleChanged  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        /// <summary>
        /// Initialise the animation when the user control is loaded
        /// </summary>

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both timers tick every 100 ms on the UI thread, so their handlers can set the
                // progress-label content directly.
                ShowAnimationTimerPeople = new System.Windows.Threading.DispatcherTimer();
                ShowAnimationTimerPeople.Interval = TimeSpan.FromMilliseconds(100);
                ShowAnimationTimerPeople.Tick += showAnimationTimerFetchingWaitPeople_Tick;


                showAnimationTimerTeam = new System.Windows.Threading.DispatcherTimer();
                showAnimationTimerTeam.Interval = TimeSpan.FromMilliseconds(100);
                showAnimationTimerTeam.Tick += showAnimationTimerFetchingWaitTeam_Tick;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader UserControl_Loaded  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }

        /// <summary>
        /// Show animation when the user need to wait for loading of the team list
        /// </summary>

        private void showAnimationTimerFetchingWaitTeam_Tick(object sender, EventArgs e)
        {
            try
            {
                try
                {

                    // Counts the dots after the first "Loading." by removing that text and
                    // measuring what is left. Example: "Loading..." leaves "..", length 2, which
                    // becomes 3 and gives "Loading....".
                    int RemoveAt = team_WaitProgressBar.Content.ToString().Replace("Loading.", string.Empty).Length;

                    // At 6 extra dots the count wraps to 0, so the label cycles from one to seven
                    // trailing dots, one step per 100 ms tick.
                    if (RemoveAt < 6)
                    {
                        RemoveAt++;
                    }
                    else
                    {
                        RemoveAt = 0;
                    }

                    // PadRight adds dots up to the base length of 8 plus RemoveAt; with RemoveAt 0
                    // the text is reset to "Loading.".
                    team_WaitProgressBar.Content = "Loading.".PadRight("Loading.".Length + RemoveAt, '.');
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("showAnimationTimerFetchingWait_Tick" + ex.Message, LoggingLevel.Error);

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationHeader showAnimationTimerFetchingWaitTeam_Tick  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, false);
            }
        }
        /// <summary>
        /// Show animation when the user need to wait for loading of the people list
        /// </summary>

        private void showAnimationTimerFetchingWaitPeople_Tick(object sender, EventArgs e)
        {
            try
            {

                // Same dot cycle as the team label; a null Content makes ToString throw, and that
                // is logged.
                int RemoveAt = people_WaitProgressBar.Content.ToString().Replace("Loading.", string.Empty).Length;

                if (RemoveAt < 6)
                {
                    RemoveAt++;
                }
                else
                {
                    RemoveAt = 0;
                }

                people_WaitProgressBar.Content = "Loading.".PadRight("Loading.".Length + RemoveAt, '.');
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("showAnimationTimerFetchingWait_Tick" + ex.Message, LoggingLevel.Error);

            }
        }
        /// <summary>
        /// Set admin value for a group
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Value"></param>
        internal void SetAdminValue(string ID, bool Value)
        {
            try
            {
                DataRow[] ColleaguesProfileRow = chatColleagueMasterList.Select("chatColleagueID='" + ID + "' and chatconversation_type='groupchat'");
                // Writes only when the table has an is_team_admin column, so a table without that
                // column is left unchanged.
                if (ColleaguesProfileRow.Count() > 0 && chatColleagueMasterList.Columns.Contains("is_team_admin"))
                {
                    ColleaguesProfileRow[0]["is_team_admin"] = Value;
                }
            }
            catch ( Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatColleaguesList SetAdminValue" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Set can view member value for a group
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Value"></param>
        internal void SetCanViewMember(string ID, string Value)
        {
            try
            {
                DataRow[] ColleaguesProfileRow = chatColleagueMasterList.Select("chatColleagueID='" + ID + "' and chatconversation_type='groupchat'");
                // Writes can_view_member only when the table has that column; the value is stored
                // as the given string.
                if (ColleaguesProfileRow.Count() > 0 && chatColleagueMasterList.Columns.Contains("can_view_member"))
                {
                    ColleaguesProfileRow[0]["can_view_member"] = Value;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatColleaguesList SetCanViewMember" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Remove a group from the lists
        /// </summary>
        /// <param name="convoId"></param>
        internal void DeleteGroup(string convoId)
        {
            try
            {
                // The group is removed from both the master list and listHelper.teamTable so the
                // two stay in step.
                DataRow[] ColleaguesProfileRow = chatColleagueMasterList.Select("chatColleagueID='" + convoId + "' and chatconversation_type='groupchat'");
                if (ColleaguesProfileRow.Count() > 0 )
                {
                    chatColleagueMasterList.Rows.Remove(ColleaguesProfileRow[0]);
                    DataRow[] TeamListRow = listHelper.teamTable.Select("chatColleagueID='" + convoId + "' and chatconversation_type='groupchat'");
                    // If teamTable has no matching row, indexing the empty array throws after the
                    // master row is already gone, and the catch only logs it.
                    listHelper.teamTable.Rows.Remove(TeamListRow[0]);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatColleaguesList SetCanViewMember" + ex.Message, LoggingLevel.Error);
            }
        }

    }
    /// <summary>
    /// Chooses a template for an item that must be a string path; any other item type fails the
    /// cast.
    /// </summary>
    public class TemplateSelector : DataTemplateSelector
    {
        public TemplateSelector() { }


        #region injectfield
        public DataTemplate ColleagueViewDataTemplate
        {
            get;
            set;
        }
        public DataTemplate OtherDomainOutlookViewDataTemplate
        {
            get;
            set;
        }
        public DataTemplate SameDomainOutlookViewDataTemplate
        {
            get;
            set;
        }
        /// <summary>
        /// Uses ColleagueViewDataTemplate only for an existing file whose extension is exactly
        /// ".jpg". The check is case-sensitive, so "photo.JPG" or a missing file gets
        /// OtherDomainOutlookViewDataTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            string UserImage = (string)item;
            string extension = System.IO.Path.GetExtension(UserImage);
            if (File.Exists(UserImage) &&( extension == ".jpg"))
            {
                return this.ColleagueViewDataTemplate;
            }
            return OtherDomainOutlookViewDataTemplate;
        }
        #endregion
    }
}
