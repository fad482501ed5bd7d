/*
 * Shows a conversation's members as a list of UC_TeamMemberControl items in lbMemberList. Members
 * arrive either as a list handed to a constructor or, in the row-only constructor and in Refresh,
 * are fetched through FenroDorJsonConnector.GetMembersData on a background STA thread and handed
 * back to the UI thread through the Dispatcher. The fields cretorId, ConvoID, ConvType and
 * IsTeamAdmin hold conversation details read from a DataRowView; Initdata copies them onto each
 * control when no chatScreen is given. Refresh reuses the stored row, so it only fetches for
 * windows whose row field was set.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for TeamMemberWindow.xaml
    /// </summary>
    public partial class TeamMemberWindow : Window
    {
        /// <summary>
        /// Members last rendered; GetData replaces it with the fetched members before calling
        /// Initdata.
        /// </summary>
        List<UserData> list;
        MainFrame MainFrameControl;
        ChatScreen chatScreen;
        /// <summary>
        /// Assigned only by the three-argument constructor; Refresh and CheakDefaultGroup do
        /// nothing while it is null.
        /// </summary>
        public DataRowView row;
        string cretorId;
        string ConvoID;
        string ConvType;
        /// <summary>
        /// Only ever set to true, never back to false, so once a row marks the user as team admin
        /// it stays so across later refreshes.
        /// </summary>
        bool IsTeamAdmin;
        /// <summary>
        /// Set by CheakDefaultGroup from the row's optional "is_default" column.
        /// </summary>
        public bool IsDefaultGroup = false;
        public TeamMemberWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Only the creator id is known here, so ConvoID and ConvType stay null and controls get
        /// conversation details only if chatScreen supplies them.
        /// </summary>
        public TeamMemberWindow(List<UserData> list, MainFrame mainFrame, ChatScreen chatScreen, string Id)
        {
            InitializeComponent();
            this.list = list;
            this.MainFrameControl = mainFrame;
            this.chatScreen = chatScreen;
            cretorId = Id;
            Initdata(list);
        }
        
        /// <summary>
        /// Reads conversation details from the row but does not store it in the row field, so
        /// Refresh has nothing to fetch for a window built this way.
        /// </summary>
        public TeamMemberWindow(List<UserData> list, MainFrame mainFrame, ChatScreen chatScreen, DataRowView row)
        {
            InitializeComponent();
            this.list = list;
            MainFrameControl = mainFrame;
            this.chatScreen = chatScreen;
            cretorId = row["creator_id"].ToString();
            ConvoID = row["chatColleagueID"].ToString();
            ConvType = row["conv_sub_type"].ToString();
            // The "is_team_admin" column is optional; its text is compared case-insensitively, so
            // "True" or "TRUE" sets the flag, while a missing column or any other value leaves it
            // false.
            if(row.Row.Table.Columns.Contains("is_team_admin") && row["is_team_admin"].ToString().ToUpper().Equals("TRUE"))
            {
                IsTeamAdmin = true;
            }
            Initdata(list);
        }
        /// <summary>
        /// The list starts empty with the progress bar shown; members appear once the background
        /// fetch in GetData completes.
        /// </summary>
        public TeamMemberWindow(MainFrame mainFrame, ChatScreen chatScreen, DataRowView row)
        {
            InitializeComponent();
            MainFrameControl = mainFrame;
            this.chatScreen = chatScreen;
            this.row = row;
            // Must follow the assignment of row, because CheakDefaultGroup reads the field rather
            // than a parameter.
            CheakDefaultGroup();
            circularProgressBar.Visibility = Visibility.Visible;
            GetData(mainFrame, chatScreen, row);

        }

        /// <summary>
        /// A missing "is_default" column or any value other than "true" in any case gives false; a
        /// null row leaves the flag unchanged.
        /// </summary>
        private void CheakDefaultGroup()
        {
            try
            {
                if (row != null)
                {
                    if (row.Row.Table.Columns.Contains("is_default") && row["is_default"].ToString().ToUpper().Equals("TRUE"))
                    {
                        IsDefaultGroup = true;
                    }
                    else
                    {
                        IsDefaultGroup = false;
                    }
                }
            }
            catch (Exception ex2)
            {
                Helper.WriteToLogFile("GetData ex2::" + ex2.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Queued on the Dispatcher so it can be called from any thread; the progress bar is shown
        /// before the fetch starts.
        /// </summary>
        public void Refresh()
        {
            this.Dispatcher.BeginInvoke(
              new Action(() =>
              {
                  try
                  {
                      if (row != null)
                      {
                          this.circularProgressBar.Visibility = Visibility.Visible;
                          GetData(MainFrameControl, chatScreen, row);
                      }
                  }
                  catch (Exception)
                  {
                      this.circularProgressBar.Visibility = Visibility.Collapsed;
                  }
              }));

        }

        /// <summary>
        /// Runs the network call on a new thread so the window stays responsive, then applies the
        /// result on the UI thread with BeginInvoke.
        /// </summary>
        private void GetData(MainFrame mainFrame, ChatScreen chatScreen, DataRowView row)
        {
            try
            {
                var thread = new Thread(() =>
                {
                    try
                    {
                        FenroDorJsonConnector jsonManager = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                        var membersData = jsonManager.GetMembersData(row["chatColleagueID"].ToString(), "Collapsed", "Collapsed");
                        // Called after every fetch, before the response is examined.
                        MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                        // An empty response, or one that does not parse to an object, leaves the
                        // list and the progress bar as they were.
                        if (membersData != String.Empty)
                        {

                            JSONMemebersData conversationData = JSON.JSONReader.ConvertJSONToObject<JSONMemebersData>(membersData);
                            if (conversationData != null)
                            {
                                // Controls may only be changed on the window's Dispatcher thread,
                                // hence the hop back before touching lbMemberList.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        // Initdata only appends, so without this clear a refresh
                                        // would duplicate every member.
                                        lbMemberList.Items.Clear();
                                        list = conversationData.ms_response.members;
                                        MainFrameControl = mainFrame;
                                        this.chatScreen = chatScreen;
                                        // Conversation details are read again from the row so a
                                        // refresh reflects the row's current values.
                                        cretorId = row["creator_id"].ToString();
                                        ConvoID = row["chatColleagueID"].ToString();
                                        ConvType = row["conv_sub_type"].ToString();
                                        if (row.Row.Table.Columns.Contains("is_team_admin") && row["is_team_admin"].ToString().ToUpper().Equals("TRUE"))
                                        {
                                            IsTeamAdmin = true;
                                        }
                                        Initdata(list);
                                        circularProgressBar.Visibility = Visibility.Collapsed;
                                        this.IsEnabled = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        circularProgressBar.Visibility = Visibility.Collapsed;
                                        this.IsEnabled = true;
                                        ConnectorHelper.ShowMessage(SeldaTra.Constants.UNEXPECTED_ERROR_MESSAGE,
                                      "Office Chat", "OK", "Error", this, "", false);
                                        Helper.WriteToLogFile("Mainframe.cs GetTeams();:- " + ex.Message.ToString(), LoggingLevel.Error);
                                    }
                                })); 
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures in the request or in parsing are shown with the generic error
                        // message and logged.
                        ConnectorHelper.ShowMessage(SeldaTra.Constants.UNEXPECTED_ERROR_MESSAGE,
                                    "Office Chat", "OK", "Error", this, "", false);
                        Helper.WriteToLogFile("Mainframe.cs GetTeams();:- " + ex.Message.ToString(), LoggingLevel.Error);
                    }
                });
                // The apartment state has to be set before Start; it cannot be changed once the
                // thread is running.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception ex2)
            {
                Helper.WriteToLogFile("GetData ex2::" + ex2.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Appends one control per member. Each member is built inside its own try, so a member
        /// that fails shows an error message and the rest are still added.
        /// </summary>
        void Initdata(List<UserData> list)
        {
            try
            {

                string profilePic = "pack://application:,,,/Resources/UserControl/invite.png";
                UC_TeamMemberControl control = null;
                int count = 0;
                string isGuest;
                // A null list throws here and is caught by the outer handler, which shows the
                // generic error.
                foreach (var item in list)
                {
                    try
                    {
                        isGuest = string.Empty;
                        // A user_type of "G" in any case adds " (Guest)" after the displayed name.
                        if (item.user_type != null && item.user_type.ToUpper() == "G")
                        {
                            isGuest = " (Guest)";
                        }
                        else
                        {
                            isGuest = "";
                        }
                        control = new UC_TeamMemberControl(this);
                        control.MainFrameControl = MainFrameControl;
                        // With a chat screen the conversation details come from its conversation
                        // object; otherwise from the fields read from the row. The admin flag
                        // comes from the field in both cases.
                        if (chatScreen != null)
                        {
                            control.chatScreenObj = chatScreen;
                            control.creator_id = chatScreen.conversation.creator_id;
                            control.conversationType = chatScreen.conversation.type;
                            control.conversationId = chatScreen.conversation.id;
                            control.isTeamAdmin = IsTeamAdmin;
                        }
                        else
                        {
                            control.chatScreenObj = null;
                            control.creator_id = cretorId;
                            control.conversationType = ConvType;
                            control.conversationId = ConvoID;
                            control.isTeamAdmin = IsTeamAdmin;
                        }
                        control.DataContext = item;
                        // The name is URL-unescaped first, then passed through
                        // GetSpecialCharactersFromString, and the guest suffix is appended last.
                        control.txtTeamMember.Text = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(item.name)) + isGuest;                    
                        // An empty result means no cached picture exists for this member id.
                        profilePic = Helper.GetImagePath_FromTemp(item.id);
                        // The initials placeholder is used when the member has a default photo or
                        // no cached picture; otherwise the real image grid is shown and the
                        // placeholder reset.
                        if (item.has_default_photo.ToUpper() == "TRUE" || profilePic == string.Empty)
                        {
                            control.gridProfileImage.Visibility = Visibility.Collapsed;
                            control.gridProfilePlaceHolder.Visibility = Visibility.Visible;
                            // The digit sum of the id picks a colour resource by name, e.g. a sum
                            // of 7 looks up "profilePlaceHolderGridColor7" in MainFrameControl's
                            // resources.
                            var digitSum = Helper.getSumOfDigits(item.id);
                            control.gridProfilePlaceHolder.Background = (SolidColorBrush)MainFrameControl.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(digitSum));
                            control.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(item.name, "chat");
                        }
                        else
                        {
                            control.gridProfileImage.Visibility = Visibility.Visible;
                            control.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                            control.gridProfilePlaceHolder.Background = (SolidColorBrush)MainFrameControl.FindResource("profilePlaceHolderGridColor0");
                            control.profilePlaceHolderName.Text = string.Empty;
                        }

                        // The creator, or a member whose user_role is "G", is labelled Group Admin
                        // unless user_type is "S"; an "S" member is labelled Domain Admin by the
                        // next check instead. The creator is matched against cretorId, not the
                        // chat screen's creator_id.
                        if (item.id == cretorId || item.user_role == "G")
                        {
                            if (item.user_type == null || item.user_type.ToUpper() != "S")
                            {
                                control.txtUserType.Text = "Group Admin";
                                control.txtUserType.Visibility = Visibility.Visible;
                                control.imgUserType.Visibility = Visibility.Visible;
                                control.imgUserType.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/groupadmin@1x.png"));
                            }
                        }
                       
                        if (item.user_type != null && item.user_type.ToUpper() == "S")
                        {
                            control.txtUserType.Text = "Domain Admin";
                            control.txtUserType.Visibility = Visibility.Visible;
                            control.imgUserType.Visibility = Visibility.Visible;
                            control.imgUserType.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/domainadmin@1x.png"));
                        }
                        // With no cached picture the bundled default user image is used.
                        if (profilePic == null || profilePic == String.Empty)
                        {
                            profilePic = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        }
                        try
                        {
                            // If the path is not a valid URI or the image fails to load, the
                            // default user image is used instead.
                            control.imgTeamMember.Source = new BitmapImage(new Uri(profilePic));
                        }
                        catch (Exception)
                        {
                            control.imgTeamMember.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                        }
                        // When no presence id is given, the presence image is just made visible
                        // with whatever source the control already has.
                        if (item.presence_option_id != null)
                        {
                            SetPresenceImagetoControl(control.imgPresence, item.presence_option_id, item.presence_string);
                        }
                        else
                        {
                            control.imgPresence.Visibility = Visibility.Visible;
                        }
                        lbMemberList.Items.Add(control);
                        count++;

                    }
                    catch (Exception ex2)
                    {
                        ConnectorHelper.ShowMessage(SeldaTra.Constants.UNEXPECTED_ERROR_MESSAGE,
                                   "Office Chat", "OK", "Error", this, "", false);
                        Helper.WriteToLogFile("mnuViewMembers_Click ex2::" + ex2.Message, LoggingLevel.Error);
                    }
                }
            }
            catch (Exception)
            {
                ConnectorHelper.ShowMessage(SeldaTra.Constants.UNEXPECTED_ERROR_MESSAGE,
                                   "Office Chat", "OK", "Error", this, "", false);
            }
        }

       /// <summary>
       /// Maps a presence id to an icon: "2" and "5" offline, "3" online, or mobile when
       /// presence_string equals "Online On Mobile" ignoring case, "4" busy, "6" idle, "7" mobile,
       /// any other id offline. Nothing is set while MainFrameControl is null, and exceptions such
       /// as a null presence_string for "3" are logged.
       /// </summary>
       internal void SetPresenceImagetoControl(Image image, string presence_id, string presence_string)
        {
            try
            {
                if (MainFrameControl != null)
                {
                    switch (presence_id)
                    {
                        case "5":
                        case "2":
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_offline.png"));
                            break;
                        case "3":
                            if (presence_string.ToUpper() == "Online On Mobile".ToUpper())
                            {
                                image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_mobile.png"));
                            }
                            else
                            {
                                image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_online.png"));
                            }
                            break;
                        case "4":
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_busy.png"));
                            break;
                        case "6":
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_idle.png"));
                            break;
                        case "7":
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_mobile.png"));
                            break;
                        default:
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_offline.png"));
                            break;
                    }
                }
            }
            catch (Exception ex1)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  SetPresenceImagetoControl Ex_" + ex1.Message.ToString(), LoggingLevel.Error);
            }

        }
    }
}
