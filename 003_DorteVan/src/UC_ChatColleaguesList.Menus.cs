/*
 * Resets colleague presence to offline and drives the group-list row menu and click handling.
 * setAllColleaguesStatusToOffline filters the people and team tables to 'chat' rows and marks each
 * row offline through a delegate run on the control's Dispatcher. For the people table it first
 * resets listHelper.peopleTable and may drop the helper tables. Each table has its own flag and
 * lock, so only one update per table is in progress at a time. ContextMenu sets the visibility of
 * the Add Members, Group Members, Leave and Mute items, and their separators, from columns of the
 * selected team row. The mute item's header it writes later decides what mnuMuteGroup_Click does.
 * The more-menu image's Tag is true while the pointer is over it, which tells
 * gridMain_MouseLeftButtonUp to open the popup menu instead of the chat screen.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Data;
using System.Threading;
using System.Data.SqlClient;
using System.Diagnostics;
using SeldaTra;
using System.Management;
using System.Speech.Synthesis;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Text.RegularExpressions;
using System.Windows.Shell;
using System.Diagnostics.Eventing.Reader;
using System.Security.Cryptography;
using System.Windows.Threading;
using Polenter.Serialization;
using DorteVan.Data;
using DorteVan.WPFWindow;
using System.Windows.Media.Effects;
using System.Security.AccessControl;
using Hardcodet.Wpf.TaskbarNotification;
using System.Security.Principal;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl
    {
        /// <summary>
        /// Sets all colleagues status to offline in list
        /// </summary>
        public void setAllColleaguesStatusToOffline()
        {
            // The same delegate variable serves both the people section and the team section, and
            // each section resets it to null first.
            UpdaterDelegate updater;
            try
            {
                #region PeopleTable Mark offline
                // The people section runs only when the master list exists and has at least one
                // row; an empty or null table skips straight to the team section.
                if (chatColleagueMasterList != null && chatColleagueMasterList.Rows.Count > 0)
                {
                    updater = null;
                    // The filter keeps only rows whose chatconversation_type is 'chat', so rows of
                    // any other type keep their presence.
                    DataRow[] peopleDataRow = chatColleagueMasterList.Select("chatconversation_type='chat'");

                    // The unlocked check of bflag1 is a cheap early exit. It is repeated inside
                    // the lock, so a second caller that was waiting on the lock does not queue a
                    // second update.
                    if (peopleDataRow.Length > 0 && !bflag1)
                    {
                        // Monitor.Enter sets acquiredLock through the ref argument, so the finally
                        // block releases the lock only when it was really taken.
                        bool acquiredLock = false;

                        try
                        {
                            Monitor.Enter(_lockerObj1, ref acquiredLock);
                            if (!bflag1)
                            {
                                // The flag is raised before the delegate is built and stays raised
                                // until the delegate's last statement clears it.
                                bflag1 = true;
                                // The row updates and the presence refresh are wrapped in a
                                // delegate so they run on the thread that owns this control.
                                updater = delegate ()
                                {
                                    //20161005 - When offline clear listHelper.peopleTable
                                    SetOffilineToPeopleTable();
                                    // Null entries are skipped. Each row has its own try, so a
                                    // failure on one row is logged and the loop goes on with the
                                    // next.
                                    foreach (var dataRow in from dataRow in peopleDataRow where dataRow != null select dataRow)
                                    {
                                        try
                                        {
                                            // The column is set to the string "0" before the
                                            // presence change, so both values are in place when
                                            // setPresenceVisibilityRow reads the row.
                                            dataRow["active_at"] = "0";
                                            setPresenceVisibilityRow("Offline", dataRow);

                                        }
                                        catch (Exception ex)
                                        {
                                            SeldaTra.Helper.WriteToLogFile("setAllColleaguesStatusToOffline 0::" + ex.Message, LoggingLevel.Debug);
                                        }
                                    }
                                    // A change to people presence should also update the colleagues presence on the conversations tab.
                                    if (MainFrameControl.tabchatscreen != null)
                                    {
                                        MainFrameControl.tabchatscreen.RefreshPresenceStatus();
                                    }
                                    // Clearing the flag here, at the end of the delegate, lets the
                                    // next call run a new update.
                                    bflag1 = false;
                                };
                                // Dispatcher.Invoke is synchronous: this thread waits until the
                                // delegate finishes, so _lockerObj1 is held for the whole update.
                                Dispatcher.Invoke(updater);
                            }
                        }
                        finally
                        {
                            // The lock is released even if building or invoking the delegate
                            // throws.
                            if (acquiredLock) Monitor.Exit(_lockerObj1);
                        }
                    }
                }
                #endregion

                #region TeamTable Mark Offline
                // The team section follows the same pattern with its own flag (bflag2) and lock
                // (_lockerObj2), so a people update in progress does not block it.
                if (chatColleagueList != null && chatColleagueList.Rows.Count > 0)
                {
                    updater = null;
                    // Unlike the people rows, team rows only get the Offline presence; their
                    // active_at column is left as it is.
                    DataRow[] TeamDataRow = chatColleagueList.Select("chatconversation_type='chat'");
                    if (TeamDataRow.Length > 0 && !bflag2)
                    {
                        bool acquiredLock = false;
                        try
                        {
                            Monitor.Enter(_lockerObj2, ref acquiredLock);
                            if (!bflag2)
                            {
                                bflag2 = true;
                                updater = delegate ()
                                {
                                    foreach (var dataRow in from dataRow in TeamDataRow where dataRow != null select dataRow)
                                    {
                                        try
                                        {
                                            setPresenceVisibilityRow("Offline", dataRow);
                                        }
                                        catch (Exception ex)
                                        {
                                            SeldaTra.Helper.WriteToLogFile("setAllColleaguesStatusToOffline 1::" + ex.Message, LoggingLevel.Debug);
                                        }
                                    }
                                    bflag2 = false;
                                };
                                // This is a blocking call, just as in the people section;
                                // _lockerObj2 is released only after all team rows are processed.
                                Dispatcher.Invoke(updater);
                            }
                        }
                        finally
                        {
                            if (acquiredLock) Monitor.Exit(_lockerObj2);
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception that the per-row handlers do not catch ends up here. It is logged
                // and swallowed, so the caller never sees a failure.
                SeldaTra.Helper.WriteToLogFile("setPresenceForID=" + ex.Message, LoggingLevel.Debug);
            }
        }

        //20161005 - When offline clear listHelper.peopleTable
        void SetOffilineToPeopleTable()
        {
            // This is called from inside the people-table delegate, so it runs on the Dispatcher
            // thread before the chat rows are marked.
            try
            {
                if (listHelper.peopleTable != null)
                {
                    // Select() with no filter returns every row, so all helper rows are reset, not
                    // only the 'chat' ones.
                    var peoples = listHelper.peopleTable.Select();
                    foreach (var dataRow in from dataRow in peoples where dataRow != null select dataRow)
                    {
                        try
                        {
                            // As in the master list, active_at becomes "0" and then the row gets
                            // the Offline presence; each row's failure is logged on its own.
                            dataRow["active_at"] = "0";
                            setPresenceVisibilityRow("Offline", dataRow);
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("setAllColleaguesStatusToOffline 0::" + ex.Message, LoggingLevel.Debug);
                        }
                    }
                }
                //20161005 - When offline clear listHelper.peopleTable
                if ((MainFrameControl != null) && (!MainFrameControl.isNetworkAvailable))
                {
                    // The helper tables are dropped only when MainFrameControl reports no network.
                    // Otherwise they stay, with their rows marked offline above.
                    listHelper.peopleTable = null;
                    listHelper.teamTable = null;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetOffilineToPeopleTable=" + ex.Message, LoggingLevel.Debug);
            }
        }

        /// <summary>
        /// Invites the colleagues.
        /// </summary>
        private void btnInviteclg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog object is kept on MainFrameControl.inviteColleagues, and ShowDialog
                // blocks this handler until the invite window closes.
                MainFrameControl.inviteColleagues = new InviteColleagues_Email(MainFrameControl);
                MainFrameControl.inviteColleagues.ShowDialog();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("btnInviteclg_Click " + ex.Message.ToString(), LoggingLevel.Debug);
            }

        }

        //Google Analytics
        private void ShowChatAllOfUs_Click(object sender, RoutedEventArgs e)
        {
            // The first-time tooltip is closed before the ALLOFUS conversation opens, and then an
            // analytics event for the action is logged.
            SaveAndShareTooltipPopup.IsOpen = false;
            InitiliazeChatScreen(ALLOFUS);
            SeldaTra.GoogleAnalyticsLogger.LogEvent("FirstTime", "Say Hello to All", null);
        }

        /// <summary>
        /// Returns true only once: when the stored FirstTimeAllOfUs flag is set and id is "true".
        /// For example, with the flag true and id "true" it sets openPopup, clears the flag, saves
        /// the config and returns true; every later call returns false. Any other id only clears
        /// openPopup.
        /// </summary>
        private bool IsFirstTimeAllofUs(string id)
        {
            if (DocUserConfig.document.FirstTimeAllOfUs && id.Equals("true"))
            {
                openPopup = true;
                DocUserConfig.document.FirstTimeAllOfUs = false;
                // The cleared flag is written out through SaveUserDocumentConfig, so the next
                // check sees false.
                DocUserConfig.SaveUserDocumentConfig();
                return true;
            }
            else if (id.Equals("true"))
            {
                // For the "true" id when the first time is already past, any open tooltip is
                // closed.
                SaveAndShareTooltipPopup.IsOpen = false;
            }
            openPopup = false;
            return false;
        }

        private void colleagueListView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The press position relative to this control is stored in MoussePos for use by other
            // handlers.
            MoussePos = e.GetPosition(this);
        }

        private void SaveAndShareTooltipPopup_Closed(object sender, EventArgs e)
        {
            // Forces IsOpen back to false when the popup closes by itself, so the property matches
            // what the user sees.
            SaveAndShareTooltipPopup.IsOpen = false;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        internal void Changes_People_Team_Table()
        {
            try
            {
                // Detaches listHelper's column and row change handlers from the master table. A
                // null table throws here, and the error is logged.
                chatColleagueMasterList.ColumnChanged -= new System.Data.DataColumnChangeEventHandler(listHelper.chatColleagueMasterList_ColumnChanged);
                chatColleagueMasterList.RowChanged -= new System.Data.DataRowChangeEventHandler(listHelper.chatColleagueMasterList_RowChanged);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Changes_People_Team_Table "+ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        internal void ShowTeams()
        {
            try
            {
                // The empty-state grid and invite border are hidden and the lists and add menu bar
                // are shown before the team expander is opened.
                gridNocolleague.Visibility = System.Windows.Visibility.Collapsed;
                gridLists.Visibility = System.Windows.Visibility.Visible;
                brdInvite.Visibility = System.Windows.Visibility.Collapsed;
                if (MainFrameControl != null)
                {
                    MainFrameControl.chatAddMenuBar.Visibility = System.Windows.Visibility.Visible;
                }
                // The expander handler is called directly with null sender and args.
                listHelper.Grid_ExpanderTeam(null, null);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ShowTeams "+ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        internal void ShowPeople()
        {
            try
            {
                // The people expander is opened first, and then CheckOfficeChaStettings runs.
                listHelper.Grid_ExpanderPeople(null, null);
                CheckOfficeChaStettings();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ShowPeople " + ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        /// <summary>
        /// Click event for more menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moreMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Both the submenu and the popup are closed first, so setting them open again
                // takes effect for the newly clicked image.
                mnufilterMenuname.IsSubmenuOpen = false;
                popupmenu.IsOpen = false;
                // The `as` cast gives null when the sender is not an Image. The popup then has no
                // placement target and falls back to the mouse point set below.
                Image img = sender as Image;
                popupmenu.PlacementTarget = img;
                mnufilterMenuname.IsSubmenuOpen = true;
                popupmenu.IsOpen = true;
                popupmenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                // The menu items are sized to the selected row after the popup is opened.
                CreateMenu();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("moreMenu_MouseEnter " + ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        private void CreateMenu()
        {
            try
            {
                // SelectedItem is null when no team row is selected. In that case nothing is
                // changed and the item visibility from the previous build stays.
                DataRowView row = (DataRowView)colleagueListView_Team.SelectedItem;
                if (row != null)
                {
                    ContextMenu(row);
                    // Group settings is shown for any selected row, with no permission check.
                    mnuGroupSetting.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CreateMenu " + ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        private void ContextMenu(DataRowView row)
        {
            try
            {
                // The view-members check runs first because the sep1 logic below reads
                // mnuViewMemnber.Visibility.
                CheckViewMemberSetting(row);
                // Check other_member_invite value. If value Equal to 'N' then
                // hide add members menu. 
                if (row.Row.Table.Columns.Contains("other_member_invite"))
                {
                    // Add Members is shown when other_member_invite is "Y" in any case. Otherwise
                    // it is shown only for "N" when the current user is the creator or
                    // is_team_admin is "TRUE". For example, "n" with a matching creator_id shows
                    // it, while an empty value hides it.
                    string otherUser = row["other_member_invite"].ToString();

                    if (otherUser.ToUpper().Equals("Y"))
                    {
                        mnuAddMemnber.Visibility = System.Windows.Visibility.Visible;
                        sep1.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // The && chain short-circuits, so creator_id is read only after its column
                        // is confirmed.
                        bool canAddMembers = otherUser.ToUpper().Equals("N")
                            && row.Row.Table.Columns.Contains("creator_id")
                            && (row["creator_id"].ToString().Equals(MainFrameControl.CurrentSite.UserPrimaryID) || row["is_team_admin"].ToString().ToUpper().Equals("TRUE"));

                        if (canAddMembers)
                        {
                            mnuAddMemnber.Visibility = System.Windows.Visibility.Visible;
                            sep1.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            // sep1 is collapsed only when Group Members is also hidden; if Group
                            // Members is visible, sep1 keeps its current state.
                            mnuAddMemnber.Visibility = System.Windows.Visibility.Collapsed;
                            // Hide the separator when neither add members nor view members is available
                            if(mnuViewMemnber.Visibility == System.Windows.Visibility.Collapsed)
                            {
                                sep1.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                    }
                }
                // Leave is hidden for the group's creator and for a default group, and shown
                // otherwise. Both columns must exist for this block to run.
                if (row.Row.Table.Columns.Contains("is_default") && row.Row.Table.Columns.Contains("creator_id"))
                {
                    string creator_id = row["creator_id"].ToString();
                    if (creator_id.Equals(MainFrameControl.CurrentSite.UserPrimaryID))
                    {
                        mnuLeave.Visibility = System.Windows.Visibility.Collapsed;
                        sep2.Visibility =System.Windows.Visibility.Collapsed;
                    }

                    else if (row["is_default"].ToString().ToUpper() == "TRUE")
                    {
                        mnuLeave.Visibility = System.Windows.Visibility.Collapsed;
                        sep2.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        mnuLeave.Visibility = System.Windows.Visibility.Visible;
                        sep2.Visibility = System.Windows.Visibility.Visible;
                    }

                }
                // is_muted picks both the icon and the header text. The uppercased header is what
                // mnuMuteGroup_Click later compares to decide between muting and unmuting.
                if (row.Row.Table.Columns.Contains("is_muted"))
                {
                    if (row["is_muted"].ToString().ToUpper() == "TRUE")
                    {
                        mnuMuteConvoImg.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/unmute.png"));
                        mnuMuteGroup.Header = "Unmute Group".ToUpper();
                        mnuMuteGroup.Visibility = System.Windows.Visibility.Visible;
                        // For a muted group, sep2 stays visible even when Leave is hidden.
                        sep2.Visibility = System.Windows.Visibility.Visible;
                    }
                    else 
                    {
                        mnuMuteConvoImg.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/mute.png"));
                        mnuMuteGroup.Header = "Mute Group".ToUpper();
                        mnuMuteGroup.Visibility = System.Windows.Visibility.Visible;
                        sep2.Visibility = System.Windows.Visibility.Visible;
                        // For an unmuted group, sep2 is collapsed again when Leave is hidden, so
                        // the separator shows only when both the mute item and the leave item are
                        // visible.
                        if(mnuLeave.Visibility == System.Windows.Visibility.Collapsed)
                        {
                            sep2.Visibility = System.Windows.Visibility.Collapsed;
                        }
                       
                    }
                }

                // The header is uppercased to match the other menu headers.
                mnuViewMemnber.Header = "Group Members".ToUpper();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_ContextMenu " + ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        private void CheckViewMemberSetting(DataRowView row)
        {
            try
            {
                // If the can_view_member column is missing, mnuViewMemnber keeps its previous
                // visibility.
                if (row.Row.Table.Columns.Contains("can_view_member"))
                {
                    string viewmemberSetting = row["can_view_member"].ToString();
                    // An empty setting shows Group Members. "B" shows it to everyone, "G" only to
                    // the creator or a team admin, and any other value hides it.
                    if (viewmemberSetting != string.Empty)
                    {
                        if (viewmemberSetting.ToUpper().Equals("B"))
                        { 
                            mnuViewMemnber.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            // The same creator-or-admin rule as Add Members applies, and
                            // creator_id is read only when the column exists.
                            bool canViewMembers = viewmemberSetting.ToUpper().Equals("G")
                                && row.Row.Table.Columns.Contains("creator_id")
                                && (row["creator_id"].ToString().Equals(MainFrameControl.CurrentSite.UserPrimaryID) || row["is_team_admin"].ToString().ToUpper().Equals("TRUE"));

                            if (canViewMembers)
                            {
                                mnuViewMemnber.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                mnuViewMemnber.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                    }
                    else
                    {
                        mnuViewMemnber.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CheckViewMemberSetting " + ex.Message.ToString(), LoggingLevel.Debug);
            }
        }
        /// <summary>
        /// Shows the fliter menu icon on grid cell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridMain_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // The sixth child of the row grid (index 5) is taken as the more-menu image. If
                // the sender is not a Grid, has fewer children or that child is not an Image, an
                // exception is thrown and logged.
                Grid g = sender as Grid;
                UIElementCollection collection = g.Children;
                Image moreMenu = (Image)collection[5];
                if (moreMenu != null)
                {
                    moreMenu.Visibility = System.Windows.Visibility.Visible;
                    moreMenu.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/GroupMenu.png"));
                    // Tag false means the pointer is over the row but not over the icon itself, so
                    // a click opens the chat.
                    moreMenu.Tag = false;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("gridMain_MouseEnter " + ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        /// <summary>
        /// Hides the fliter menu icon on grid cell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridMain_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                Grid g = sender as Grid;
                UIElementCollection collection = g.Children;
                // While the popup is open the icon stays visible, because the popup is anchored to
                // it.
                if (!popupmenu.IsOpen)
                {
                    {
                        Image moreMenu = (Image)collection[5];
                        if (moreMenu != null)
                        {
                            moreMenu.Visibility = System.Windows.Visibility.Collapsed;
                            moreMenu.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/GroupMenu.png"));
                            moreMenu.Tag = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("gridMain_MouseLeave " + ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        private void moreMenu_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                Image more = (Image)sender;
                if (more != null)
                {
                    // The hover icon is shown and Tag becomes true, which makes
                    // gridMain_MouseLeftButtonUp skip opening the chat for this click.
                    more.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/GroupHoverMenu.png"));
                    more.Tag = true;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("moreMenu_MouseEnter " + ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        private void moreMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                Image more = (Image)sender;
                if (more != null)
                {
                    more.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/GroupMenu.png"));
                    // Resetting Tag to false lets a later click elsewhere on the row open the chat
                    // again.
                    more.Tag = false;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("moreMenu_MouseLeave " + ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        private void popupMenuLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // The popup is closed, and the image it was anchored to is hidden. The direct cast
                // throws if the placement target is not an Image, and that is logged.
                popupmenu.IsOpen = false;
                if (popupmenu.PlacementTarget != null)
                {
                    Image more = (Image)popupmenu.PlacementTarget;
                    if (more != null)
                    {
                        more.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("popupMenuLeave " + ex.Message.ToString(), LoggingLevel.Debug);
            }
        }

        #region Menu Actions
        internal void mnuSetGroupSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // A new Image is built on each hover change because MenuItem.Icon holds a single
                // element instance; the same pattern is used by the handlers below.
                string Settings_onhover = @"pack://application:,,,/Resources/UserControl/settings_onhover.png";

                Image mnuimg = new Image();
                mnuimg.Source = new BitmapImage(new Uri(Settings_onhover, UriKind.Absolute));
                // FindResource throws when the style key cannot be found, and the catch logs it.
                mnuimg.Style = (System.Windows.Style)FindResource("Image24StyleHighQuality");
                mnuGroupSetting.Icon = mnuimg;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuSetting_MouseEnter " + ex.Message, LoggingLevel.Debug);
            }
        }

        internal void mnuSetGroupSettings_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                string Settings = @"pack://application:,,,/Resources/UserControl/settings.png";
                Image mnuimg = new Image();
                mnuimg.Source = new BitmapImage(new Uri(Settings, UriKind.Absolute));
                mnuimg.Style = (System.Windows.Style)FindResource("Image24StyleHighQuality");
                mnuGroupSetting.Icon = mnuimg;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuSetting_MouseLeave " + ex.Message, LoggingLevel.Debug);
            }
        }

        internal void mnuAddMembers_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                string addColleague_onHover = @"pack://application:,,,/Resources/UserControl/chat_addcolleague_onhover.png";

                Image mnuimg = new Image();
                mnuimg.Source = new BitmapImage(new Uri(addColleague_onHover, UriKind.Absolute));
                mnuimg.Style = (Style)FindResource("Image24StyleHighQuality");
                mnuAddMemnber.Icon = mnuimg;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuAddMembers_MouseEnter " + ex.Message, LoggingLevel.Debug);
            }
        }

        internal void mnuAddMembers_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                string addColleague = @"pack://application:,,,/Resources/UserControl/chat_addcolleague.png";
                Image mnuimg = new Image();
                mnuimg.Source = new BitmapImage(new Uri(addColleague, UriKind.Absolute));
                mnuimg.Style = (Style)FindResource("Image24StyleHighQuality");
                mnuAddMemnber.Icon = mnuimg;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuAddMembers_MouseLeave " + ex.Message, LoggingLevel.Debug);
            }
        }

        internal void mnuViewMembers_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                string mnuViewMember_onHover = @"pack://application:,,,/Resources/UserControl/chat_memberMenu_onhover.png";

                Image mnuimg = new Image();
                mnuimg.Source = new BitmapImage(new Uri(mnuViewMember_onHover, UriKind.Absolute));
                mnuimg.Style = (Style)FindResource("Image24StyleHighQuality");
                mnuViewMemnber.Icon = mnuimg;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuViewMembers_MouseEnter " + ex.Message, LoggingLevel.Debug);
            }
        }

        internal void mnuViewMembers_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                string mnuViewMember = @"pack://application:,,,/Resources/UserControl/chat_memberMenu.png";

                Image mnuimg = new Image();
                mnuimg.Source = new BitmapImage(new Uri(mnuViewMember, UriKind.Absolute));
                mnuimg.Style = (Style)FindResource("Image24StyleHighQuality");
                mnuViewMemnber.Icon = mnuimg;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuViewMembers_MouseLeave " + ex.Message, LoggingLevel.Debug);
            }
        }

        internal void mnuMuteConvo_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // is_muted is read from the selected row on each hover, so the icon and the header
                // always match the current mute state. With no selection nothing changes.
                DataRowView row = (DataRowView)colleagueListView_Team.SelectedItem;
                if (row != null)
                {
                    if (row["is_muted"].ToString().ToUpper() == "TRUE")
                    {
                        mnuMuteConvoImg.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/unmute_onhover.png"));
                        mnuMuteGroup.Header = "Unmute Group".ToUpper();
                    }
                    else
                    {
                        mnuMuteConvoImg.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/mute_onhover.png"));
                        mnuMuteGroup.Header = "Mute Group".ToUpper();
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuMuteConvo_MouseEnter " + ex.Message, LoggingLevel.Debug);
            }
        }

        internal void mnuMuteConvo_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Restores the non-hover mute or unmute icon and rewrites the header from the
                // row's current state.
                DataRowView row = (DataRowView)colleagueListView_Team.SelectedItem;
                if (row != null)
                {
                    if (row["is_muted"].ToString().ToUpper() == "TRUE")
                    {
                        mnuMuteConvoImg.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/unmute.png"));
                        mnuMuteGroup.Header = "Unmute Group".ToUpper();
                    }
                    else
                    {
                        mnuMuteConvoImg.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UserControl/mute.png"));
                        mnuMuteGroup.Header = "Mute Group".ToUpper();
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuMuteConvo_MouseLeave " + ex.Message, LoggingLevel.Debug);
            }
        }

        internal void mnuLeaveChat_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                string muteConvoIcon = @"pack://application:,,,/Resources/UserControl/chat_mnuLeaveConvo_onhover.png";

                Image mnuimg = new Image();
                mnuimg.Source = new BitmapImage(new Uri(muteConvoIcon, UriKind.Absolute));
                // The leave icon is sized directly to 24 by 24 instead of using the shared image
                // style.
                mnuimg.Width = 24;
                mnuimg.Height = 24;
                mnuLeave.Icon = mnuimg;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuLeaveChat_MouseEnter " + ex.Message, LoggingLevel.Debug);
            }
        }

        internal void mnuLeaveChat_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                string muteConvoIcon = @"pack://application:,,,/Resources/UserControl/chat_mnuLeaveConvo.png";

                Image mnuimg = new Image();
                mnuimg.Source = new BitmapImage(new Uri(muteConvoIcon, UriKind.Absolute));
                mnuimg.Width = 24;
                mnuimg.Height = 24;
                mnuLeave.Icon = mnuimg;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuLeaveChat_MouseLeave " + ex.Message, LoggingLevel.Debug);
            }
        }
        #endregion

        #region Common Action
        /// <summary>
        /// Common action for launching conversation screen
        /// </summary>
        private void colleagueListView_Team_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Nothing is opened without a selected row. This handler ignores its arguments, so
                // gridMain_MouseLeftButtonUp can call it with nulls.
                DataRowView row = (DataRowView)colleagueListView_Team.SelectedItem;
                if (row != null)
                {
                    ChatScreen chatscreen = OpenChatScreen(row, true);
                }
                if (colleagueListView_Team != null)
                {
                    // Clearing the selection means the next click on the same row selects it
                    // again.
                    colleagueListView_Team.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs colleagueListView_Team_MouseLeftButtonUp " + ex.Message, LoggingLevel.Debug);
            }
        }

        /// <summary>
        /// Common action for launching conversation screen
        /// </summary>
        private void gridMain_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Grid gridMain = sender as Grid;

                // The first-time tooltip, armed by IsFirstTimeAllofUs, is anchored to the clicked
                // row grid.
                if (openPopup)
                {
                    SaveAndShareTooltipPopup.PlacementTarget = gridMain;
                    SaveAndShareTooltipPopup.IsOpen = true;
                }

                if (gridMain != null)
                {
                    UIElementCollection collection = gridMain.Children;
                    if (collection != null && collection.Count > 4)
                    {
                        // The more-menu image is read from index 5. If this index or cast fails,
                        // the outer catch still opens the chat.
                        Image moreMenu = (Image)collection[5];

                        bool istag = false;

                        // A Tag that is not a bool throws inside this swallowed try, and istag
                        // stays false, so the chat opens.
                        try
                        {
                            if (moreMenu.Tag != null)
                            {
                                istag = (bool)moreMenu.Tag;
                            }
                        }
                        catch
                        {
                        }
                        // istag is true only while the pointer is on the more icon. That click
                        // belongs to the popup menu, not to opening the chat.
                        if (!istag)
                        {
                            colleagueListView_Team_MouseLeftButtonUp(null, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After any failure above, the chat for the selected row is still opened, and then
                // the error is logged.
                colleagueListView_Team_MouseLeftButtonUp(null, null);
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs gridMain_MouseLeftButtonUp " + ex.Message, LoggingLevel.Debug);
            }
        }
        #endregion

        #region Common Menu Action
        private void mnuGroupSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataRowView row = (DataRowView)colleagueListView_Team.SelectedItem;
                if (row != null)
                {
                    // The conversation screen is opened first; then ShowCreateGroupImageTime is
                    // set and the screen's own group-settings handler is called directly.
                    ChatScreen chatscreen = OpenChatScreen(row, true);
                    chatscreen.ShowCreateGroupImageTime = 1000;
                    chatscreen.mnuSetGroupSettings_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuGroupSetting_Click " + ex.Message, LoggingLevel.Debug);
            }
        }

        private void mnuMuteGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataRowView row = (DataRowView)colleagueListView_Team.SelectedItem;
                if (row != null)
                {
                    // The uppercased header written by ContextMenu and the hover handlers decides
                    // the action: "MUTE GROUP" opens the mute window, and "UNMUTE GROUP" starts
                    // unmuting.
                    if (mnuMuteGroup.Header.ToString().ToUpper() == "Mute Group".ToUpper())
                    {
                        // Only one mute window is kept in MainFrame.muteConvo. If one is already
                        // there it is brought forward rather than created again for the selected
                        // row.
                        if (MainFrame.muteConvo == null)
                        {
                            // The window gets the row's chatColleagueID and chatScreenname and is
                            // owned by the main application window.
                            MainFrame.muteConvo = new WPFWindow.MuteConvo(MainFrameControl, row["chatColleagueID"].ToString(), row["chatScreenname"].ToString());
                            MainFrame.muteConvo.Owner = MainFrameControl.mainApplicationWindowObject;
                            MainFrame.muteConvo.Show();
                        }
                        else
                        {
                            MainFrame.muteConvo.Activate();
                        }
                    }
                    else if (mnuMuteGroup.Header.ToString().ToUpper() == "Unmute Group".ToUpper())
                    {
                        DoWorkOneArgDelegate convo = new DoWorkOneArgDelegate(UnmuteConversation);
                        // BeginInvoke on the delegate runs UnmuteConversation for this row on a
                        // thread-pool thread, so the UI thread does not wait for it.
                        convo.BeginInvoke(row, null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MenuActions.cs mnuMuteGroup_Click " + ex.Message, LoggingLevel.Debug);
            }
        }
        #endregion
    }
}
