/*
 * Shows one member of a team or conversation and lets the current user act on that member.
 * Hovering decides whether the more-menu icon appears; the icon opens a popup whose items
 * CreateMenu adapts to the member's role. Those items remove the member or switch admin rights
 * through FenroDorJsonConnector calls on background STA threads. A row click opens a one-to-one
 * chat or updates the hosting ChatScreen, and for ChatScreen.TeamOrFollowersList data it raises
 * TeamMemberItemClicked. Host-set fields such as creator_id, conversationId, isTeamAdmin and
 * chatScreenObj steer these paths.
 */
using DorteVan.Data;
using SeldaTra;
using System.Windows.Controls;
using System.Windows;
using System.Threading;
using System.Windows.Input;
using System.Data;
using DorteVan.WPFWindow;
using System.Windows.Interop;
using System;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_TeamMemberControl.xaml
    /// </summary>
    /// 

    public partial class UC_TeamMemberControl : UserControl, IDisposable
    {
        /// <summary>
        /// Shared resource bundle, used here only for the application title shown in message boxes.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Wraps mobjMainFrameControl with no null check, so the removal, chat and admin paths
        /// depend on the host assigning it first.
        /// </summary>
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set
            {
                mobjMainFrameControl = value;

            }
        }
        /// <summary>
        /// Set only by the one-argument constructor. When it is null, removal collapses this
        /// control instead of taking it out of a window list, and the default-group and spinner
        /// steps are skipped.
        /// </summary>
        TeamMemberWindow teamMemberWindow = null;
        //Create a custom routed event by first registering a RoutedEventID
        //This event uses the bubbling routing strategy
        public static readonly RoutedEvent TeamMemberItemClickedEvent = EventManager.RegisterRoutedEvent(
            "TeamMemberItemClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UC_TeamMemberControl));

        //Create a CLR event named TeamMemberItemClicked
        public event RoutedEventHandler TeamMemberItemClicked
        {
            // Subscriptions are kept in the element's routed-event handler store rather than in a
            // delegate field, so handlers here and on ancestors both receive the event as it
            // bubbles.
            add { AddHandler(TeamMemberItemClickedEvent, value); }
            remove { RemoveHandler(TeamMemberItemClickedEvent, value); }
        }

        public UC_TeamMemberControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// creator_id is compared with member ids and with the current user's primary id to decide
        /// who may see the more menu. conversationId is sent with the remove and admin-rights
        /// requests.
        /// </summary>
        public string creator_id = string.Empty;
        public string conversationType = string.Empty;
        public string conversationId = string.Empty;
        /// <summary>
        /// isTeamAdmin lets a user who is not the creator still see the more menu. chatScreenObj,
        /// when set, routes clicks and removals through that ChatScreen.
        /// </summary>
        public bool isTeamAdmin;
        public ChatScreen chatScreenObj;

        private MainFrame mobjMainFrameControl;

        /// <summary>
        /// Creates the control for a member shown in the team member window
        /// </summary>
        /// <param name="teamMemberWindow"></param>
        public UC_TeamMemberControl(TeamMemberWindow teamMemberWindow)
        {
            InitializeComponent();
            this.teamMemberWindow = teamMemberWindow;
        }
        /// <summary>
        /// destructor
        /// </summary>
        ~UC_TeamMemberControl()
        {
            // The finalizer runs on the finalizer thread, so Dispose queues its work on the
            // control's Dispatcher instead of touching the elements directly.
            Dispose();
        }
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Only clears the two image element references, on the UI thread; nothing else is
            // released, and repeated calls just queue the same work again.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                imgTeamMember = null;
                imgPresence = null;
            }));
        }

        /// <summary>
        /// mouse enter event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                DorteVan.Data.UserData activeUser = this.DataContext as DorteVan.Data.UserData;
                if (activeUser != null && MainFrameControl != null)
                {
                    bool Valid = true;
                    // Any of these hides the menu: the member is the current user, is the
                    // "#NEWUSER#" placeholder, has role code "C", or is the creator; so does a
                    // conversation of type "huddle". For example, the creator hovering a role "B"
                    // member in a "chat" conversation keeps Valid true.
                    if (activeUser.id == MainFrameControl.CurrentSite.UserPrimaryID ||
                        activeUser.id == "#NEWUSER#" ||
                        this.conversationType == "huddle" ||
                       (activeUser.user_role == "C") ||
                        activeUser.id == this.creator_id)
                    {
                        Valid = false;
                    }
                    // A role "S" member cannot be acted on when the owning window reports
                    // IsDefaultGroup.
                    if (activeUser.user_role == "S" && teamMemberWindow != null && teamMemberWindow.IsDefaultGroup)
                    {
                        Valid = false;
                    }

                    // Only the creator or a team admin ever gets the menu. This handler never
                    // hides it; Grid_MouseLeave does.
                    if (creator_id == MainFrameControl.CurrentSite.UserPrimaryID || isTeamAdmin)
                    {
                        if (Valid)
                        {
                            moreMenu.Visibility = System.Windows.Visibility.Visible;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Grid_MouseEnter " + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }    
        /// <summary>
        /// mouseleave event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            moreMenu.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// mouse left clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgCloseGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // userObject is used without a null check; a DataContext that is not a UserData
                // ends in the empty catch below, with nothing removed.
                DorteVan.Data.UserData userObject = this.DataContext as DorteVan.Data.UserData;

                // The team member background in the chat screen is switched off before the
                // confirmation prompt appears.
                if (this.chatScreenObj != null)
                {
                    this.chatScreenObj.setTeamMemberBackground(false);
                }

                bool confirm = false;
                string message = string.Format("Are you sure you want to remove {0}({1})?", SeldaTra.Helper.GetSpecialCharactersFromString(userObject.name), userObject.email);

                // The answer is not returned by ShowMessage; it is read afterwards from the static
                // ConnectorHelper.mstrResult. Only a case-insensitive "YES" confirms, and any
                // other value leaves the member in place.
                ConnectorHelper.ShowMessage(message, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "YesNo", "Question", MainFrameControl.tabchatscreen);
                if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    confirm = true;
                }
                if (confirm)
                {
                    // Without a ChatScreen, this control sends the request itself; otherwise the
                    // ChatScreen's method of the same name sends it.
                    if (this.chatScreenObj == null)
                    {
                        this.RemoveMembersFromConversation(userObject.id);
                    }
                    else
                    {
                        this.chatScreenObj.RemoveMembersFromConversation(userObject.id);
                    }
                   
                    // The member disappears from view at once, without waiting for the server
                    // reply, which arrives later on a background thread.
                    if (teamMemberWindow != null)
                    {
                        teamMemberWindow.lbMemberList.Items.Remove(this);
                    }
                    else
                    {
                        this.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    
                   
                }
                // Marks the press handled, so handlers that skip handled events, such as the row's
                // own click handler, do not also act on it.
                e.Handled = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends the remove request on a new thread and returns at once, giving the caller no
        /// result. An empty reply is ignored, and a reply with a "conversation" table counts as
        /// success and is logged to analytics. Any other reply shows a generic error box from that
        /// worker thread.
        /// </summary>
        public void RemoveMembersFromConversation(string strUserID)
        {
            Thread thread = new Thread(() =>
            {
                FenroDorJsonConnector json = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string jsonString = json.AddRemoveMembersToConversation(conversationId, string.Empty, string.Empty, strUserID);
                if (jsonString != string.Empty)
                {
                    DataSet data = json.GetDataSetFromJSON(jsonString);
                    //Success case
                    if (data.Tables["conversation"] != null)
                    {
                        GoogleAnalyticsLogger.LogEvent("Invitations", "Remove from Team", "1", null, false);
                    }
                    else
                    {
                        //Error case
                        ConnectorHelper.ShowMessage("Error", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "CloseCancel", "Error", MainFrameControl.mainApplicationWindowObject);
                    }
                }
            });

            // The worker thread is set to STA because WPF requires it for any window, such as the
            // error message box, created on that thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Open chat window for the selected chome user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // With no ChatScreen, the row opens a one-to-one chat: a new ConversationData of
                // type "chat" with the member's id and name goes to the colleagues list control.
                // The return exits before e.Handled is set, so the press keeps bubbling.
                if (this.chatScreenObj == null)
                {
                    DorteVan.Data.UserData userObject = this.DataContext as DorteVan.Data.UserData;

                    if (userObject != null)
                    {
                        DorteVan.Data.ConversationData conversationObj = new DorteVan.Data.ConversationData(string.Empty);

                        conversationObj.userID = userObject.id;
                        conversationObj.userName = userObject.name;
                        conversationObj.type = "chat";

                        MainFrameControl.chatColleaguesListControl.InitiliazeChatScreen(conversationObj);
                    }
                    return;
                }
                else
                {

                    // Inside a ChatScreen, the press is handled here and does not reach the
                    // handlers above it that skip handled events.
                    e.Handled = true;

                    if (this.DataContext is DorteVan.Data.UserData && chatScreenObj != null)
                    {
                        DorteVan.Data.UserData userObject = this.DataContext as DorteVan.Data.UserData;
                        if (userObject != null)
                        {
                            // The "#NEWUSER#" row switches the chat screen to its add-colleague
                            // header instead of opening a chat.
                            if (userObject.id == "#NEWUSER#")
                            {
                                chatScreenObj.gridHeader.Visibility = System.Windows.Visibility.Collapsed;
                                chatScreenObj.gridNewHeader.Visibility = System.Windows.Visibility.Visible;
                                chatScreenObj.addColleaguecloseGrid.Visibility = System.Windows.Visibility.Visible;
                                chatScreenObj.addColleagueTickGrid.Visibility = System.Windows.Visibility.Visible;
                                chatScreenObj.setTeamMemberBackground(false);
                            }
                            else
                            {
                                ConversationData conversationObj = new ConversationData(string.Empty);
                                conversationObj.userID = userObject.id;
                                conversationObj.userName = userObject.name;
                                conversationObj.type = "chat";
                                MainFrameControl.chatColleaguesListControl.InitiliazeChatScreen(conversationObj);
                            }
                        }
                        // Both branches end by clearing the team background and the member list
                        // selection, so the same row can be picked again.
                        chatScreenObj.setTeamMemberBackground(false);
                        chatScreenObj.btnTeamList.lbMemberList.SelectedIndex = -1;
                    
                }
                else if (this.DataContext is ChatScreen.TeamOrFollowersList
                    && TeamMemberItemClickedEvent != null)
                {
                    // For ChatScreen.TeamOrFollowersList data the member is passed as the event source, so
                    // bubbling handlers can read it.
                    this.RaiseEvent(new RoutedEventArgs(TeamMemberItemClickedEvent, this.DataContext as ChatScreen.TeamOrFollowersList));
                }
                    }
            }
            catch (Exception)
            {
            }
        }      

        /// <summary>
        /// Closes both the submenu and the popup, targets the clicked image, then reopens them at
        /// the mouse point. CreateMenu runs after opening and sets the items for the current
        /// member.
        /// </summary>
        private void moreMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                mnufilterMenuname.IsSubmenuOpen = false;
                popupmenu.IsOpen = false;

                var gridImage = sender as Image;
                this.popupmenu.PlacementTarget = gridImage;

                mnufilterMenuname.IsSubmenuOpen = true;
                this.popupmenu.IsOpen = true;
                this.popupmenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                CreateMenu();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("moreMenu_MouseEnter " + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        private void CreateMenu()
        {
            try
            {
                DorteVan.Data.UserData userObject = this.DataContext as DorteVan.Data.UserData;

                if (userObject != null)
                {
                    // Role "G" gets the remove label, and role "B" with a user_type other than "G"
                    // gets MAKE ADMIN. mnuAdminChangesGroup_Click later reads this header to
                    // choose the setting, so the two texts must stay in step. Other roles collapse
                    // the item, and the shown code never makes it visible again.
                    if (userObject.user_role == "G")
                    {
                        mnuAdminChangesGroup.Header = "REMOVE admin privileges".ToUpper();
                    }
                    else if (userObject.user_role == "B" && userObject.user_type != "G")
                    {
                        mnuAdminChangesGroup.Header = "MAKE ADMIN";
                    }
                    else
                    {
                        mnuAdminChangesGroup.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    // Removal is not offered in a window that reports IsDefaultGroup.
                    if (teamMemberWindow != null && teamMemberWindow.IsDefaultGroup)
                    {
                        mnuRemove.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateMenu " + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Leaving the popup closes it and collapses the image it was placed on, which is the
        /// more-menu icon set in moreMenu_MouseLeftButtonDown. A target that is not an Image makes
        /// the cast throw, and the exception is only logged.
        /// </summary>
        private void popupMenuLeave(object sender, MouseEventArgs e)
        {
            try
            {
                this.popupmenu.IsOpen = false;
                if (this.popupmenu.PlacementTarget != null)
                {
                    Image img = (Image)(this.popupmenu.PlacementTarget);
                    if (img != null)
                    {
                        img.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("popupMenuLeave " + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Returns the member text shown in the row, so converting the control to a string gives
        /// that text rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return txtTeamMember.Text;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// The menu's remove item reuses the close-icon handler, passing null for both arguments.
        /// </summary>
        private void mnuGroupSetting_Click(object sender, RoutedEventArgs e)
        {
            imgCloseGrid_MouseLeftButtonDown(null, null);
        }

        private void mnuAdminChangesGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DorteVan.Data.UserData userObject = this.DataContext as DorteVan.Data.UserData;

                // The window is disabled and the spinner shown while the request runs. Skipped when
                // the control was built without a TeamMemberWindow.
                if (teamMemberWindow != null)
                {
                    teamMemberWindow.IsEnabled = false;
                    teamMemberWindow.circularProgressBar.Visibility = System.Windows.Visibility.Visible;
                }

                // The header decides the direction: "REMOVE ADMIN PRIVILEGES" sends "B", and
                // anything else sends "G". For a role "G" member, CreateMenu set the remove label,
                // so "B" goes to the server.
                string Setting = "B";
                if (mnuAdminChangesGroup.Header.ToString().Trim().ToUpper().Equals("REMOVE admin privileges".ToUpper()))
                {
                    Setting = "B";
                }
                else
                {
                    Setting = "G";
                }

                //theaded

                Thread thread = new Thread(() =>
                {
                  try
                  {
                    // Runs on the worker thread, using the userObject and Setting values captured
                    // before the thread started.
                    FenroDorJsonConnector json = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    string strJsonErrorMessage = json.MemberAdminRightsChanges(conversationId, userObject.id, Setting);
                    if (strJsonErrorMessage != string.Empty)
                    {
                        DataSet data = json.GetDataSetFromJSON(strJsonErrorMessage);
                        // A reply with an "ms_errors" table is an error. The message comes from
                        // the first row of the "error" table when that table has a "message"
                        // column and at least one row; otherwise the default unexpected-error text
                        // is used. The box is shown through the Dispatcher.
                        if (data.Tables["ms_errors"] != null)
                        {
                            string errorMessage = Constants.STR_DEFAULT_UNEXPECTED_ERROR;
                            if (data.Tables["error"] != null
                                && data.Tables["error"].Columns.Contains("message")
                                && data.Tables["error"].Rows.Count > 0)
                            {
                                errorMessage = data.Tables["error"].Rows[0]["message"].ToString();
                            }

                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                try
                                {
                                    SeldaTra.ConnectorHelper.ShowMessage(errorMessage, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "CloseCancel", "Error", teamMemberWindow);
                                }
                                catch { }
                            }));
                        }
                        // Any non-empty reply, error or not, ends in a window Refresh. An empty
                        // reply or an exception instead re-enables the window and hides the
                        // spinner.
                        if (teamMemberWindow != null)
                        {
                            teamMemberWindow.Refresh();
                        }
                    }
                    else
                    {
                        RestoreTeamMemberWindow();
                    }
                  }
                  catch (Exception threadEx)
                  {
                      Helper.WriteToLogFile("mnuAdminChangesGroup_Click " + threadEx.Message.ToString(), LoggingLevel.Error, null, true);
                      RestoreTeamMemberWindow();
                  }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mnuAdminChangesGroup_Click " + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Queues the re-enable on the Dispatcher because it is called from the worker thread; it
        /// does nothing when there is no TeamMemberWindow.
        /// </summary>
        private void RestoreTeamMemberWindow()
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (teamMemberWindow != null)
                {
                    teamMemberWindow.IsEnabled = true;
                    teamMemberWindow.circularProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                }
            }));
        }
    }
}
