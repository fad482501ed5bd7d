/*
 * Runs a WPF dialog that either creates a group conversation in two steps or edits the name and
 * permission settings of an existing group. The create constructor opens on a details page, where
 * the name, image and permission choices are stored in string fields. NEXT then copies the main
 * frame's people table into MainTable and shows a member picker, where checked rows and typed
 * email addresses become ComposeTeamControl chips in colleagueListBox. CREATE GROUP sends the chip
 * ids, the emails and the stored settings from a worker thread. The ChatScreen constructor instead
 * seeds the fields from that chat and turns the button into SAVE, which renames the group and then
 * posts the settings. The dialog keeps busy state on gridAction, btnNext and two progress bars,
 * and restores that state through Dispatcher.BeginInvoke after background work.
 */
using SeldaTra;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml;

namespace DorteVan
{
    public partial class CreateGroup : Window
    {
        /// <summary>
        /// Signature used in UploadImage to wrap the footer's doLogout so it can be started with
        /// the delegate's BeginInvoke instead of running inline on the dispatcher.
        /// </summary>
        public delegate void UpdateNotificationUIDelegate();
        /// <summary>
        /// Picks between the two-page create flow and the single-page settings editor; each
        /// constructor sets it once, and InitUI, which runs after it is set, branches on it.
        /// </summary>
        enum Mode
        {
            CreateGroup,
            ChangeDetails
        }

        /// <summary>
        /// Read by InitUI to decide whether to show the SAVE button, load the tab image and hide
        /// the permission grids.
        /// </summary>
        private Mode CurrentMode;
        /// <summary>
        /// Empty while the group does not exist yet; gridGroupImage_MouseLeftButtonUp and
        /// UploadImage branch on this to choose between uploading for a new group and updating an
        /// existing one.
        /// </summary>
        private string ConversationId = string.Empty;
        /// <summary>
        /// Holds the name in the form returned by Helper.GetSpecialCharactersFromString;
        /// StartCreateGroup passes it through Helper.SetSpecialCharactersFromString before sending
        /// it.
        /// </summary>
        string ConversationName = string.Empty;
        /// <summary>
        /// "Y" pairs with chkAddmemberAnyMember and "N" with chkAddmember in UpdateUISettings and
        /// AddMemberCheckBox_Checked.
        /// </summary>
        string ConversationAddMember = "Y";
        /// <summary>
        /// "G" pairs with chkViewmember and "B" with chkViewmemberAnyMember; chkViewmember_Checked
        /// writes it and the create and save requests send it.
        /// </summary>
        string CanViewMember = "B";
        /// <summary>
        /// "S", "G" or "B", written by RadioButton_Checked from the DAO, DGAO and AU buttons;
        /// CheckHelpMessage shows "S" as only domain admins sending IM and "G" as domain and group
        /// admins.
        /// </summary>
        string ConversationImpermission = "B";
        /// <summary>
        /// Stays empty until UploadImage gets a successful reply for a new group, and is sent as
        /// the image of the conversation created by StartCreateGroup.
        /// </summary>
        private string ConversationImageURL = string.Empty;
        private MainFrame MainFrameControl;
        /// <summary>
        /// Guard checked and set inside SearchTimer_Tick so one filter pass finishes before another
        /// starts.
        /// </summary>
        private bool IsRunningSearch;
        /// <summary>
        /// Created on the first key release in ColleagueSearch and stopped by every tick, so each
        /// start produces a single delayed filter pass.
        /// </summary>
        private DispatcherTimer searchTimer;
        /// <summary>
        /// Local copy of the people table plus an isCheaked column; the member list binds to its
        /// DefaultView, so filtering and check state never touch the main frame's table.
        /// </summary>
        private DataTable MainTable;
        /// <summary>
        /// Set only by the settings constructor and stays null after the create constructor; the
        /// save path, UpdateImage and UpdateData read it.
        /// </summary>
        private ChatScreen chatScreen;
        /// <summary>
        /// Row most recently added to the member list's selection, kept after the selection itself
        /// is cleared so the following mouse release can mark it checked.
        /// </summary>
        private DataRowView selectedRow;


        /// <summary>
        /// Create mode: the optional arguments preset the group id, name and permission fields
        /// before InitUI copies them into the controls, and CanViewMember keeps its field default
        /// "B".
        /// </summary>
        public CreateGroup(MainFrame MainFrameControl, string ConversationId = "", string ConversationName = "", string ConversationImpermission = "B", string ConversationAddMember = "Y")
        {
            InitializeComponent();
            // Set before InitUI because InitUI reads CurrentMode to decide which controls to
            // prepare.
            this.CurrentMode = Mode.CreateGroup;
            this.ConversationId = ConversationId;
            this.ConversationName = ConversationName;
            this.ConversationAddMember = ConversationAddMember;
            this.ConversationImpermission = ConversationImpermission;
            this.MainFrameControl = MainFrameControl;

            // Starts as an empty table; ShowData replaces it with a copy of the people table the
            // first time the member page opens.
            MainTable = new DataTable();


            InitUI();

            this.txtHeader.Text = "Create New Group";

            // Making the main application window the owner keeps this dialog above it; without a
            // main frame the window has no owner.
            if (MainFrameControl != null && MainFrameControl.mainApplicationWindowObject != null)
            {
                this.Owner = (Window)MainFrameControl.mainApplicationWindowObject;
            }
        }

        /// <summary>
        /// Settings mode: all field values come from the ChatScreen and its conversation, and the
        /// whole setup is wrapped so a failure is logged instead of escaping to the caller.
        /// </summary>
        public CreateGroup(ChatScreen chatScreen)
        {
            try
            {
                InitializeComponent();
                this.Title = "Group Settings";
                this.CurrentMode = Mode.ChangeDetails;
                this.chatScreen = chatScreen;
                this.ConversationId = chatScreen.conversation.id;
                this.ConversationName = chatScreen.conversation.userName;
                // Normalises the add-member flag so UpdateUISettings only ever sees "Y" or "N";
                // any value other than y or Y, for example "n" or "", becomes "N".
                if (chatScreen.AddMemeberToGroup.ToUpper().Equals("Y"))
                {
                    this.ConversationAddMember = "Y";
                }
                else
                {
                    this.ConversationAddMember = "N";
                }
                // Same normalisation for viewing members: only g or G keeps "G", every other value
                // becomes "B".
                if (chatScreen.CanViewMember.ToUpper().Equals("G"))
                {
                    this.CanViewMember = "G";
                }
                else
                {
                    this.CanViewMember = "B";
                }
                // Copied without normalising; UpdateUISettings checks a radio button only for "S",
                // "G" or "B", so another value leaves the buttons as XAML set them.
                this.ConversationImpermission = chatScreen.IMPermission;
                this.MainFrameControl = chatScreen.MainFrameControl;

                MainTable = new DataTable();
                InitUI();

                // Must follow InitUI, because it reads the grid visibilities that InitUI may have
                // just collapsed for a user who may not change settings.
                CheckHelpMessage();

                this.txtHeader.Text = "Group Settings";

                // In this mode the chat tab window, not the main application window, becomes the
                // owner.
                if (chatScreen != null && chatScreen.MainFrameControl != null && chatScreen.MainFrameControl.tabchatscreen != null)
                {
                    this.Owner = (Window)chatScreen.MainFrameControl.tabchatscreen;
                }

            }
            catch (Exception ex)
            {
                // The log line carries only a fixed tag, not the exception text.
                Helper.WriteToLogFile("CreateGroup.cs  CreateGroup Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Resets the dialog to its details page and fills labels and placeholder texts, then
        /// applies mode-specific setup; in settings mode it also hides the permission grids from a
        /// viewer who neither created the group nor is a team admin.
        /// </summary>
        private void InitUI()
        {
            // Placeholder label shown until a group name is known; replaced below when
            // ConversationName is not empty.
            this.txtName.Text = "GROUP NAME";
            AU.Content = "Any Group Member";

            gridGroupDetails.Visibility = System.Windows.Visibility.Visible;
            gridGroupMembers.Visibility = System.Windows.Visibility.Collapsed;

            // An existing name goes into both the editable box and the label, so clicking the
            // label later opens the box with that name in it.
            if (!string.IsNullOrEmpty(ConversationName))
            {
                txtBoxName.Text = ConversationName;
                this.txtName.Text = ConversationName; ;
            }

            txtCoworker.Text = "Co-workers";
            ColleagueSearch.Text = "Start typing in a co-worker name or email";

            if (CurrentMode == Mode.ChangeDetails)
            {
                btnNext.Content = "SAVE";
                UpdateUISettings();
                // Once the label shows a real name it uses the text box's colour instead of its
                // own.
                this.txtName.Foreground = this.txtBoxName.Foreground;
                // The tab image is copied after chatScreen.ShowCreateGroupImageTime; the
                // continuation runs on a thread-pool thread, which is why UpdateImage does its
                // work through the Dispatcher.
                Task.Delay(chatScreen.ShowCreateGroupImageTime).ContinueWith((t) =>
                {
                    UpdateImage();
                });

                // Hides the three settings grids only when a creator is known, it is not the
                // current user and IsTeamAdmin prints as "False"; for example creator "42",
                // current user "7", not an admin gives hidden grids, while an empty creator_id
                // leaves them visible.
                if ((!string.IsNullOrEmpty(chatScreen.conversation.creator_id))
                    && chatScreen.conversation.creator_id != MainFrameControl.CurrentSite.UserPrimaryID
                    && chatScreen.IsTeamAdmin.ToString().ToUpper().Equals("FALSE"))
                {
                    gridGroupAddMember.Visibility = System.Windows.Visibility.Collapsed;
                    gridGroupViewMember.Visibility = System.Windows.Visibility.Collapsed;
                    gridGroupSendIm.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            // A new group has no picture yet, so the generic placeholder image is shown instead of
            // imgUser.
            if (CurrentMode == Mode.CreateGroup)
            {
                imgUserDefault.Visibility = System.Windows.Visibility.Visible;
                imgUser.Visibility = System.Windows.Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Pushes the three string fields into the check boxes and radio buttons; each pair of
        /// boxes is set together so exactly one box of the pair ends up checked.
        /// </summary>
        private void UpdateUISettings()
        {
            try
            {
                // "Y" means any member may add people, so the any-member box is checked and the
                // restricted box cleared; every other value does the reverse.
                if (ConversationAddMember.ToUpper().Equals("Y"))
                {
                    this.chkAddmember.IsChecked = false;
                    this.chkAddmemberAnyMember.IsChecked = true;
                }
                else
                {
                    this.chkAddmember.IsChecked = true;
                    this.chkAddmemberAnyMember.IsChecked = false;

                }
                // "G" checks the restricted view box; every other value checks the any-member view
                // box.
                if (CanViewMember.ToUpper().Equals("G"))
                {
                    this.chkViewmember.IsChecked = true;
                    this.chkViewmemberAnyMember.IsChecked = false;
                }
                else
                {
                    this.chkViewmember.IsChecked = false;
                    this.chkViewmemberAnyMember.IsChecked = true;

                }
                // Only the radio button for the current value is set true; values outside S, G and
                // B change nothing.
                if (ConversationImpermission == "S")
                {
                    this.DAO.IsChecked = true;
                }
                else if (ConversationImpermission == "G")
                {
                    this.DGAO.IsChecked = true;
                }
                else if (ConversationImpermission == "B")
                {
                    this.AU.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reuses the photo already shown on the chat's tab header instead of fetching it, and runs
        /// through the Dispatcher because it is called from a Task continuation.
        /// </summary>
        private void UpdateImage()
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    // The tab header is reached through the ChatScreen's parent TabItem; if the
                    // chat is not hosted in a TabItem, or the header is not a TabScreenHeader, the
                    // default image is shown.
                    TabItem tabItem = chatScreen.Parent as TabItem;
                    TabScreenHeader txtTabHeader = tabItem != null ? tabItem.Header as TabScreenHeader : null;
                    // The header photo is copied only for a conversation without a default photo
                    // whose displayed name is not empty; every other case falls back to
                    // imgUserDefault.
                    if (chatScreen.conversation.has_default_photo == false && txtTabHeader != null && chatScreen.txtuserorgroupname != string.Empty)
                    {
                        imgUser.Source = txtTabHeader.imgchatUserPhoto.Source;
                        imgUserDefault.Visibility = System.Windows.Visibility.Collapsed;
                        imgUser.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        imgUserDefault.Visibility = System.Windows.Visibility.Visible;
                        imgUser.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("CreateGroup.cs  UpdateImage Ex1_", LoggingLevel.ERROR);
                }

            }));
        }

        /// <summary>
        /// Explains the locked settings to a user who cannot edit them: the note appears only when
        /// both the add-member and send-IM grids are collapsed, which InitUI does for non-creators
        /// who are not team admins.
        /// </summary>
        private void CheckHelpMessage()
        {
            try
            {
                if (gridGroupAddMember.Visibility == System.Windows.Visibility.Collapsed
                    && gridGroupSendIm.Visibility == System.Windows.Visibility.Collapsed)
                {
                    // is_default is compared as text, so any casing of "true" counts; a default
                    // group always gets the company-wide membership sentence, with an extra
                    // restriction sentence for "S" or "G".
                    if (chatScreen.conversation.is_default.ToUpper().Equals("TRUE"))
                    {
                        if (ConversationImpermission == "S")
                        {
                            txtMessage.Text = "This group has been set up as default group in which all users of your company are members. Additionaly, only domain admins can send IM in this group.";
                            txtHelpMessage.Visibility = System.Windows.Visibility.Visible;
                        }
                        else if (ConversationImpermission == "G")
                        {
                            txtMessage.Text = "This group has been set up as default group in which all users of your company are members. Additionaly, only domain and group admins can send IM in this group.";
                            txtHelpMessage.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            txtMessage.Text = "This group has been set up as default group in which all users of your company are members.";
                            txtHelpMessage.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    else if (ConversationImpermission == "S")
                    {
                        txtMessage.Text = "Only domain admins can send IM in this group.";
                        txtHelpMessage.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if (ConversationImpermission == "G")
                    {
                        txtMessage.Text = "Only domain and group admins can send IM in this group.";
                        txtHelpMessage.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        txtHelpMessage.Visibility = System.Windows.Visibility.Collapsed;
                    }

                }
                else
                {
                    // A user who can see the settings grids reads the choices directly, so no note
                    // is shown.
                    txtHelpMessage.Visibility = System.Windows.Visibility.Collapsed;

                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  CheckHelpMessage Ex1_", LoggingLevel.ERROR);
            }
        }

        #region Event

        /// <summary>
        /// Lets the borderless window be dragged by its header; DragMove raises an exception when
        /// the left button is not down, and the empty catch absorbs it.
        /// </summary>
        private void gridHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    this.DragMove();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Closing here discards all entered data; nothing is sent to the server.
        /// </summary>
        private void grid_close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Swaps the read-only label for the editable box and moves the caret to the end of the
        /// existing name before focusing it.
        /// </summary>
        private void txtName_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.txtBoxName.Visibility = System.Windows.Visibility.Visible;
                this.txtName.Visibility = System.Windows.Visibility.Collapsed;
                this.txtBoxName.CaretIndex = this.txtBoxName.Text.Length;
                this.txtBoxName.Focus();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  txtName_MouseLeftButtonUp Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Lets the user pick one image file; it is previewed at once from disk at 150 by 150, and
        /// uploading starts straight after.
        /// </summary>
        private void gridGroupImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Multiselect = false;
                openFileDialog.Filter = "JPeg Image(*.JPG)|*.jpg|Bitmap Image(*.BMP)|*.bmp|Png Image(*.PNG)|*.png|Gif Image(*.GIF)|*.gif";
                // ShowDialog returns a nullable bool; Value is false when the user cancels, and
                // then nothing changes.
                if (openFileDialog.ShowDialog().Value)
                {
                    imgUserDefault.Visibility = System.Windows.Visibility.Collapsed;
                    imgUser.Visibility = System.Windows.Visibility.Visible;
                    string imagePath = openFileDialog.FileName;
                    imgUser.Source = new BitmapImage(new Uri(imagePath));
                    imgUser.Width = 150;
                    imgUser.Height = 150;
                    if (!string.IsNullOrEmpty(imagePath))
                    {
                        // Blocks NEXT and shows progress while the upload runs, so a new group
                        // cannot be created before ConversationImageURL is known.
                        btnNext.IsEnabled = false;
                        ProgressBarUploadImage.Visibility = System.Windows.Visibility.Visible;
                        // With no conversation id the image is uploaded for a group that does not
                        // exist yet; UploadImage keeps the returned URL and re-enables the button
                        // when the reply arrives.
                        if (string.IsNullOrEmpty(ConversationId))
                        {
                            UploadImage(imagePath);
                        }
                        else if (chatScreen.menuActions != null)
                        {

                            // For an existing group the upload is handed to the chat's menu
                            // actions on a Task and the button is re-enabled at once, without
                            // waiting for that upload to finish.
                            Task.Run(() =>
                            {
                                chatScreen.menuActions.UploadGroupProfileImage(new FileUploadInfo(imagePath, ConversationId, MainFrameControl.CurrentSite.UserPrimaryID, MainFrameControl.CurrentSite.UserName, null));
                            });
                            btnNext.IsEnabled = true;
                            ProgressBarUploadImage.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProgressBarUploadImage.Visibility = System.Windows.Visibility.Collapsed;
                Helper.WriteToLogFile("CreateGroup.cs  gridGroupImage_MouseLeftButtonUp Ex1_", LoggingLevel.ERROR);
            }

        }

        /// <summary>
        /// Sends the chosen image to the server on a Task and routes every reply to one of these
        /// outcomes: logout for a suspended domain or deactivated user, storing the image URL on
        /// success, the server's error text, or a generic failure message.
        /// </summary>
        private void UploadImage(string imagePath)
        {
            try
            {
                Task.Run(() =>
                {
                    // A new connector is made per call, pointed at the current site's URL.
                    FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    string responce = string.Empty;

                    // Without a conversation id the image is sent without a group; otherwise the
                    // id is passed so the server attaches it to that group.
                    if (string.IsNullOrEmpty(ConversationId))
                    {
                        responce = connector.UploadImage(imagePath, MainFrameControl.CurrentSite.UserName, MainFrameControl.CurrentSite.UserPrimaryID);
                    }
                    else
                    {
                        responce = connector.UploadImage(imagePath, MainFrameControl.CurrentSite.UserName, MainFrameControl.CurrentSite.UserPrimaryID, ConversationId);
                    }

                    // A reply holding an error table is first checked for a suspended domain or a
                    // deactivated user; if that check returns false, parsing continues below as
                    // for any other reply.
                    if (responce != string.Empty && connector.GetDataSetFromJSON(responce).Tables["error"] != null)
                    {
                        DataSet tempDataSet = connector.GetDataSetFromJSON(responce);
                        bool isdomainstatus = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (isdomainstatus)
                        {
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    // doLogout is started through the delegate's BeginInvoke, so
                                    // it runs off the dispatcher thread, while the error text is
                                    // read on the dispatcher; btnNext stays disabled on this path
                                    // because the session is ending.
                                    DorteVan.CreateGroup.UpdateNotificationUIDelegate ob = new DorteVan.CreateGroup.UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                    ob.BeginInvoke(null, null);
                                    MainFrameControl.getErrorMessageString(tempDataSet);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex_" + ex.Message, LoggingLevel.ERROR);
                                }
                            }));
                            return;
                        }
                    }


                    // Reached for every reply whose text is not "ERROR" in any casing; that exact
                    // text skips parsing and goes straight to the generic failure at the end.
                    if (responce.ToUpper() != "ERROR")
                    {
                        // Wrapping the JSON object in a "root" element turns its top-level
                        // properties into child elements, for example
                        // {"SUCCESS":true,"IMG_URL":"u"} becomes root with SUCCESS "true" and
                        // IMG_URL "u", read below by name.
                        var doc = JsonConvert.DeserializeXmlNode(responce, "root");

                        XmlElement root = doc.DocumentElement;
                        var nodeStatus = root["SUCCESS"] != null ? root["SUCCESS"].InnerText : string.Empty;
                        string imageURL = root["IMG_URL"] != null ? root["IMG_URL"].InnerText : string.Empty;
                        // The match is exact and case sensitive, so only the text "true" counts as
                        // success; a missing SUCCESS element gives an empty string and falls
                        // through to the error checks.
                        if (nodeStatus == "true")
                        {
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    btnNext.IsEnabled = true;
                                    ProgressBarUploadImage.Visibility = System.Windows.Visibility.Collapsed;
                                    // Written on the dispatcher thread; StartCreateGroup reads it
                                    // later when it builds the create request.
                                    ConversationImageURL = imageURL;
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex1_" + ex.Message, LoggingLevel.ERROR);
                                }

                            }));
                            // The usage event is logged from the worker thread after the UI update
                            // is queued, and the return keeps the later failure branches from also
                            // running.
                            GoogleAnalyticsLogger.LogEvent("Message", "Team Image Updated");
                            return;
                        }

                        // The server's own error text is shown when it is present and not empty;
                        // otherwise the generic message below is used.
                        XmlNode nodeError = root["errorMsg"];
                        if (nodeError != null && nodeError.InnerText.Length > 0)
                        {
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    btnNext.IsEnabled = true;
                                    ProgressBarUploadImage.Visibility = System.Windows.Visibility.Collapsed;
                                    ConnectorHelper.ShowMessage(nodeError.InnerText, "Office Chat", "OK", "Error", MainFrameControl.tabchatscreen);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex2_" + ex.Message, LoggingLevel.ERROR);
                                }

                            }));
                            return;
                        }
                        else
                        {
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    btnNext.IsEnabled = true;
                                    ProgressBarUploadImage.Visibility = System.Windows.Visibility.Collapsed;
                                    ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "Office Chat", "OK", "Error", MainFrameControl.tabchatscreen);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex3_" + ex.Message, LoggingLevel.ERROR);
                                }

                            }));
                            return;
                        }
                    }
                    // Reached only when the reply text is "ERROR" in any casing; the button is
                    // re-enabled so the user can pick another image.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            btnNext.IsEnabled = true;
                            ProgressBarUploadImage.Visibility = System.Windows.Visibility.Collapsed;
                            ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "Office Chat", "OK", "Error", MainFrameControl.tabchatscreen);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex4_" + ex.Message, LoggingLevel.ERROR);
                        }

                    }));

                });
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  UploadImage Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Hover colour for the NEXT/SAVE button; the leave handler puts it back to white.
        /// </summary>
        private void btnNext_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                btnNext.Foreground = Brushes.Black;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  btnNext_MouseEnter Ex1_", LoggingLevel.ERROR);
            }
        }

        private void btnNext_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                btnNext.Foreground = Brushes.White;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  btnNext_MouseLeave Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Returns to the details page and restores the label to "NEXT", which btnNext_Click reads
        /// as "go to members"; chips already added stay in colleagueListBox.
        /// </summary>
        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                gridGroupDetails.Visibility = System.Windows.Visibility.Visible;
                gridGroupMembers.Visibility = System.Windows.Visibility.Collapsed;
                btnPrevious.Visibility = System.Windows.Visibility.Collapsed;
                btnNext.Content = "NEXT";
                btnNext.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  btnPrevious_Click Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// The button's text decides the action: "SAVE" saves settings, "CREATE GROUP" sends the
        /// create request, and any other text such as "NEXT" opens the member page; comparisons are
        /// made upper-cased.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtBoxName.Text))
                {
                    // Both server paths first disable gridAction and show the progress bar; the
                    // background code that follows re-enables them when it finishes.
                    if (btnNext.Content.ToString().ToUpper().Equals("Save".ToUpper()))
                    {
                        gridAction.IsEnabled = false;
                        ProgressBarUpload.Visibility = Visibility.Visible;
                        SaveGroupDetails();
                    }
                    else if (btnNext.Content.ToString().ToUpper().Equals("Create Group".ToUpper()))
                    {
                        gridAction.IsEnabled = false;
                        ProgressBarUpload.Visibility = Visibility.Visible;
                        StartCreateGroup();
                    }
                    else
                    {
                        gridGroupDetails.Visibility = System.Windows.Visibility.Collapsed;
                        gridGroupMembers.Visibility = System.Windows.Visibility.Visible;

                        // The trimmed name is stored now, so a name edited after returning with
                        // Previous is taken again on the next NEXT.
                        ConversationName = Helper.GetSpecialCharactersFromString(txtBoxName.Text.Trim());

                        // The member list is filled only if the main frame's colleague list has a
                        // people table and shows at least one person; otherwise it is hidden and
                        // the no-coworkers text shows.
                        if (MainFrameControl != null && MainFrameControl.chatColleaguesListControl != null)
                        {
                            if (MainFrameControl.chatColleaguesListControl.listHelper != null && MainFrameControl.chatColleaguesListControl.listHelper.peopleTable != null && MainFrameControl.chatColleaguesListControl.colleagueListView_People.Items.Count > 0)
                            {
                                ShowData();
                            }
                            else
                            {
                                colleagueListView_People.Visibility = System.Windows.Visibility.Collapsed;
                                this.txtNoCoworkers.Visibility = Visibility.Visible;
                            }

                            txtHeader.Text = "Add Members";
                            // Upper-casing makes the next click match the "CREATE GROUP" branch
                            // above.
                            btnNext.Content = "Create Group".ToUpper();
                            btnPrevious.Visibility = System.Windows.Visibility.Visible;
                            // Re-evaluated on entry, because chips kept from an earlier visit may
                            // already satisfy the two-member minimum.
                            CheckNextBtnEnable();
                        }
                    }
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please enter group name.", "Office Chat", "OK", "Error", MainFrameControl.tabchatscreen);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  btnNext_Click Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Works out on the UI thread which values changed compared with the ChatScreen, then runs
        /// the rename and the settings request on a worker thread, reporting back through the
        /// Dispatcher.
        /// </summary>
        private void SaveGroupDetails()
        {
            try
            {
                string strNewConvName = string.Empty;
                string strConvAddMem = string.Empty;
                string strConvImpermission = string.Empty;
                // The rename is sent only when the encoded text box value differs from the current
                // name after trimming; an empty strNewConvName means no rename.
                if (!chatScreen.conversation.userName.Trim().Equals(Helper.GetSpecialCharactersFromString((txtBoxName.Text.Trim()))))
                {
                    strNewConvName = Helper.GetSpecialCharactersFromString((txtBoxName.Text.Trim()));
                }
                if (!chatScreen.AddMemeberToGroup.Trim().ToUpper().Equals(ConversationAddMember.ToUpper()))
                {
                    strConvAddMem = ConversationAddMember.ToUpper();
                }
                if (!chatScreen.IMPermission.ToUpper().Trim().Equals(ConversationImpermission.ToUpper().Trim()))
                {
                    strConvImpermission = ConversationImpermission.ToUpper();
                }

                // A rename failure skips the settings request; otherwise the settings are always
                // sent, and the dialog closes only when that request succeeds.
                Thread SaveSetting = new Thread(new ThreadStart(delegate ()
                {
                    bool error = false;

                    if (!string.IsNullOrEmpty(strNewConvName))
                    {
                        // SaveName and SaveGroupSetting both return true on failure and false on
                        // success.
                        error = SaveName(strNewConvName);
                    }
                    if (!error)
                    {
                        // All three current values are sent together, upper-cased, whether or not
                        // each one changed.
                        error = SaveGroupSetting(ConversationImpermission.ToUpper(), ConversationAddMember.ToUpper(), CanViewMember.ToUpper());
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            gridAction.IsEnabled = true;
                            ProgressBarUpload.Visibility = Visibility.Collapsed;
                            if (error)
                            {
                                // On failure the dialog stays open with the error shown, so the
                                // user can retry with the same choices.
                                ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                            }
                            else
                            {
                                this.Close();
                            }

                        }), DispatcherPriority.Background, null);
                    }
                    else
                    {
                        // SaveName has already shown its own message for a rename failure, so only
                        // the busy state is cleared here.
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            gridAction.IsEnabled = true;
                            ProgressBarUpload.Visibility = Visibility.Collapsed;
                        }), DispatcherPriority.Background, null);
                    }

                }));
                // WPF requires an STA thread for any window created on it, and SaveName can show a
                // message from this thread.
                SaveSetting.SetApartmentState(ApartmentState.STA);
                SaveSetting.Start();
            }
            catch (Exception ex)
            {
                gridAction.IsEnabled = true;
                ProgressBarUpload.Visibility = Visibility.Collapsed;
                Helper.WriteToLogFile("CreateGroup.cs  SaveGroupDetails Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Posts the send-IM, add-member and view-member settings for the conversation; success
        /// means a non-empty reply whose data set holds an "ms_response" table, and then the values
        /// are copied into the ChatScreen so the next settings dialog opens with them.
        /// </summary>
        private bool SaveGroupSetting(string GroupSetting, string GroupAddMemver, string GroupViewMemver)
        {
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string response = connector.SetIMSetting(ConversationId, GroupSetting, GroupAddMemver, GroupViewMemver);
                DataSet convResults = connector.GetDataSetFromJSON(response);
                if (response != string.Empty && convResults.Tables.Contains("ms_response"))
                {
                    chatScreen.IMPermission = GroupSetting;
                    chatScreen.CanViewMember = GroupViewMemver;
                    chatScreen.AddMemeberToGroup = GroupAddMemver;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  SaveGroupSetting Ex1_", LoggingLevel.ERROR);
            }
            // Reached on any reply without "ms_response" and on any exception, so true stands for
            // failure.
            return true;
        }
        /// <summary>
        /// Same pattern as SaveGroupSetting for the add-member setting alone, with the same
        /// true-means-failure return.
        /// </summary>
        private bool SaveAddMemberSetting(string AddMemberSeting)
        {
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string response = connector.PutIAddMemberSetting(ConversationId, AddMemberSeting);
                DataSet convResults = connector.GetDataSetFromJSON(response);
                if (response != string.Empty && convResults.Tables.Contains("ms_response"))
                {
                    chatScreen.AddMemeberToGroup = AddMemberSeting;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  SaveAddMemberSetting Ex1_", LoggingLevel.ERROR);
            }
            return true;
        }

        /// <summary>
        /// Renames the conversation on the server with the name re-encoded by
        /// Helper.SetSpecialCharactersFromString; runs on the save thread and shows any error
        /// message from there.
        /// </summary>
        private bool SaveName(string strNewConvName)
        {
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string response = connector.renameConversation(chatScreen.conversation.id, Helper.SetSpecialCharactersFromString(strNewConvName.Trim()));
                if (response != string.Empty)
                {
                    DataSet convResults = connector.GetDataSetFromJSON(response);

                    // A "success" table updates the group's name in the colleague list with the
                    // decoded name and returns false; the message text is read but not shown.
                    if (convResults.Tables["success"] != null)
                    {
                        string strSuccess = convResults.Tables["success"].Rows[0]["message"].ToString();
                        chatScreen.MainFrameControl.chatColleaguesListControl.setGroupName(chatScreen.conversation.id, strNewConvName);
                        return false;
                    }
                    else if (convResults.Tables["error"] != null)
                    {
                        string field = string.Empty;
                        if (convResults.Tables["error"].Columns.Contains("field"))
                        {
                            field = convResults.Tables["error"].Rows[0]["field"].ToString();
                        }
                        string message = convResults.Tables["error"].Rows[0]["message"].ToString();
                        if (message != string.Empty)
                        {
                            ConnectorHelper.ShowMessage(message.Trim(), "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                        }
                        else
                        {
                            ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                        }
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  SaveName Ex1_", LoggingLevel.ERROR);
            }
            // Reached after any error message, on an empty reply, which shows nothing, and on an
            // exception.
            return true;
        }

        /// <summary>
        /// Builds the create request from the chips in colleagueListBox and sends it on a worker
        /// thread; the dialog closes only when the reply holds a "conversation" table.
        /// </summary>
        private void StartCreateGroup()
        {
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

                string strUserID = string.Empty;
                string strMailID = string.Empty;
                // The list always ends with a non-chip entry that chips are inserted before, so
                // more than one item means at least one chip; CheckNextBtnEnable only enables the
                // button above two items.
                if (colleagueListBox.Items.Count > 1)
                {
                    for (int i = 0; i < colleagueListBox.Items.Count; i++)
                    {
                        if (colleagueListBox.Items[i] is ComposeTeamControl)
                        {
                            ComposeTeamControl control = (ComposeTeamControl)colleagueListBox.Items[i];
                            if (control != null)
                            {
                                if (string.IsNullOrEmpty(control.ID))
                                {
                                    if (string.IsNullOrEmpty(strMailID))
                                    {
                                        strMailID = "\"" + control.txtTeam.Text + "\"";
                                    }
                                    else
                                    {
                                        strMailID = strMailID + ",\"" + control.txtTeam.Text + "\"";
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(strUserID))
                                    {
                                        strUserID = control.ID;
                                    }
                                    else
                                    {
                                        strUserID = strUserID + "," + control.ID;
                                    }
                                }
                            }
                        }
                    }

                    // The request is sent on a new STA thread, and the reply is parsed and acted
                    // on through the Dispatcher.
                    var th = new Thread(() =>
                    {
                        string responce = connector.StartNewConversation(strUserID, strMailID, ConversationImageURL, Helper.SetSpecialCharactersFromString(ConversationName), ConversationImpermission, ConversationAddMember, CanViewMember);
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            DataSet convResults = connector.GetDataSetFromJSON(responce);
                            // A "conversation" table closes the dialog, an "error" table shows the
                            // server's first message titled from the resource bundle, and anything
                            // else shows a generic message.
                            if (convResults.Tables["conversation"] != null)
                            {
                                this.Close();
                            }
                            else if (convResults.Tables["error"] != null)
                            {
                                string strError = convResults.Tables["error"].Rows[0]["message"].ToString();
                                ConnectorHelper.ShowMessage(strError, MainFrameControl.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", (Window)MainFrameControl.mainApplicationWindowObject);
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage("Unable to create group, please try again.", "Office Chat", "OK", "Error", MainFrameControl.tabchatscreen);
                            }

                            // Run after every outcome, including the successful close, so the
                            // buttons never stay locked after a reply.
                            gridAction.IsEnabled = true;
                            ProgressBarUpload.Visibility = Visibility.Collapsed;

                        }), DispatcherPriority.Background, null);

                    });
                    th.SetApartmentState(ApartmentState.STA);
                    th.Start();
                }
                else
                {
                    // Fewer than the needed chips: the request is not sent and the busy state set
                    // by btnNext_Click is cleared at once.
                    ConnectorHelper.ShowMessage("Please select 2 and more co-workers.", "Office Chat", "OK", "Error", MainFrameControl.tabchatscreen);
                    gridAction.IsEnabled = true;
                    ProgressBarUpload.Visibility = Visibility.Collapsed;
                }

            }
            catch (Exception ex)
            {
                gridAction.IsEnabled = true;
                ProgressBarUpload.Visibility = Visibility.Collapsed;
                Helper.WriteToLogFile("CreateGroup.cs  StartCreateGroup Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Fills the member list once per dialog, only while its ItemsSource is unset, so returning
        /// with Previous and NEXT keeps the earlier check marks and filter state.
        /// </summary>
        private void ShowData()
        {
            try
            {
                if (colleagueListView_People != null && (colleagueListView_People.ItemsSource) == null)
                {
                    // Clone copies only the schema; ImportRow then copies each row with its
                    // values, so later edits to MainTable do not reach the main frame's table.
                    MainTable = MainFrameControl.chatColleaguesListControl.listHelper.peopleTable.Clone();
                    foreach (DataRow row in MainFrameControl.chatColleaguesListControl.listHelper.peopleTable.Rows)
                    {
                        MainTable.ImportRow(row);
                    }

                    // Every imported row gets isCheaked false; chkSelect_Checked,
                    // chkSelect_Unchecked and RemoveTeamControl keep it in step with the chips.
                    DataColumn dc = new DataColumn("isCheaked", typeof(bool));
                    dc.DefaultValue = false;
                    MainTable.Columns.Add(dc);
                    this.txtNoCoworkers.Visibility = Visibility.Collapsed;
                    colleagueListView_People.ItemsSource = (MainTable.DefaultView);
                    // Sorts by contact type first, then by name within each type.
                    string strSort = "NetworkContactsType ASC , chatScreenname ASC";
                    MainTable.DefaultView.Sort = strSort;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  ShowData Ex1_", LoggingLevel.ERROR);
            }
        }
        #endregion

        #region Autocompletebox search team
        /// <summary>
        /// Clears the hint text on first focus, and selects the last item, the non-chip entry, so
        /// the arrow and Backspace handlers treat the caret as sitting after the last chip.
        /// </summary>
        private void ColleagueSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            if (ColleagueSearch.Text == "Start typing in a co-worker name or email")
            {
                ColleagueSearch.Text = "";
                ColleagueSearch.Foreground = Brushes.Black;
            }
            this.colleagueListBox.SelectedIndex = colleagueListBox.Items.Count - 1;
        }

        /// <summary>
        /// Finds the text box named "Text" inside ColleagueSearch's template; if the template has
        /// not been applied yet nothing is found and nothing happens.
        /// </summary>
        public void FocusAutocompletebox()
        {
            TextBox _input = ColleagueSearch.Template.FindName("Text", ColleagueSearch) as TextBox;
            if (_input != null)
            {
                _input.Focus();
                _input.CaretIndex = _input.Text.Length;
            }
        }

        private void gridMain_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Turns a checked row into a chip; rows with an empty chatScreenname are ignored, and the
        /// chip is stored in the check box's Tag.
        /// </summary>
        private void chkSelect_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.CheckBox chk = sender as System.Windows.Controls.CheckBox;

                DataRowView drv = ((System.Windows.Controls.CheckBox)sender).DataContext as DataRowView;
                if (drv != null)
                {
                    string strChatScreenName = drv["chatScreenname"].ToString();
                    if (!String.IsNullOrEmpty(strChatScreenName))
                    {
                        ComposeTeamControl control = SelectedItem(drv);
                        chk.Tag = control;
                        FocusAutocompletebox();
                        chk.IsChecked = true;
                        // Marks the row so the bound list shows it as chosen; clearing the search
                        // and the filter afterwards shows the whole list again.
                        drv["isCheaked"] = true;
                        ColleagueSearch.Text = string.Empty;
                        ResetList();
                        FocusAutocompletebox();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  chkSelect_Checked Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Builds a chip from a people row, inserts it before the trailing non-chip entry and
        /// re-checks whether the create button may be enabled; returns null after logging if
        /// anything fails.
        /// </summary>
        private ComposeTeamControl SelectedItem(DataRowView row)
        {
            try
            {
                ComposeTeamControl control = new ComposeTeamControl();

                // Rows flagged with a default photo get a coloured placeholder instead of an
                // image.
                if (row["has_default_photo"].ToString().ToUpper() == "TRUE")
                {
                    control.gridProfileImage.Visibility = Visibility.Collapsed;
                    control.gridProfilePlaceHolder.Visibility = Visibility.Visible;
                    long number = Helper.getSumOfDigits(row["chatColleagueID"].ToString());
                    // The colour resource key joins "profilePlaceHolderGridColor" with the number
                    // Helper.getSumOfDigits returns for the colleague id; for example 6 gives
                    // profilePlaceHolderGridColor6.
                    control.gridProfilePlaceHolder.Background = FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(number)) as System.Windows.Media.SolidColorBrush;
                    if (row["ProfileNameForPlaceholder"] != null)
                        control.profilePlaceHolderName.Text = row["ProfileNameForPlaceholder"].ToString();
                }
                else
                {
                    control.gridProfileImage.Visibility = Visibility.Visible;
                    control.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                    control.imgTeam.Source = new BitmapImage(new Uri(row["chatPhoto"].ToString()));
                }

                control.txtTeam.Text = row["chatScreenname"].ToString();
                control.HorizontalAlignment = HorizontalAlignment.Left;
                control.VerticalAlignment = VerticalAlignment.Center;

                // A non-empty ID is what StartCreateGroup and RemoveTeamControl use to tell a
                // picked colleague from a typed email.
                control.ID = row["chatColleagueID"].ToString();
                control.imgCloseGrid.MouseLeftButtonUp += imgClose_MouseLeftButtonUp;

                // Inserting at Count - 1 keeps the non-chip entry last; with an empty list the
                // chip is simply appended.
                if (colleagueListBox.Items.Count == 0)
                {
                    colleagueListBox.Items.Insert(colleagueListBox.Items.Count, control);
                }
                else
                {
                    colleagueListBox.Items.Insert(colleagueListBox.Items.Count - 1, control);
                }

                CheckNextBtnEnable();
                colleagueListBox.ScrollIntoView(control);
                return control;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  SelectedItem Ex1_", LoggingLevel.ERROR);
            }
            return null;
        }

        private void imgClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Removes the chip whose ID matches the unchecked row, clears the row's flag and re-binds
        /// the sorted view; only the first matching chip is removed.
        /// </summary>
        private void chkSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                DataRowView drv = ((System.Windows.Controls.CheckBox)sender).DataContext as DataRowView;
                string strID = drv["chatColleagueID"].ToString();
                for (int i = 0; i < colleagueListBox.Items.Count; i++)
                {
                    object row = colleagueListBox.Items[i];
                    if (row is ComposeTeamControl)
                    {
                        ComposeTeamControl control = (ComposeTeamControl)row;
                        if (control.ID == strID)
                        {
                            colleagueListBox.Items.Remove(control);
                            drv["isCheaked"] = false;
                            // Re-assigning the view and its sort refreshes the list, and
                            // AcceptChanges commits the flag change in MainTable.
                            colleagueListView_People.ItemsSource = (MainTable.DefaultView);

                            string strSort = "NetworkContactsType ASC , chatScreenname ASC";
                            MainTable.DefaultView.Sort = strSort;
                            MainTable.AcceptChanges();
                            CheckNextBtnEnable();
                            break;
                        }
                    }
                }
                // Done whether or not a chip was found, so the full list shows and typing can
                // continue.
                ColleagueSearch.Text = string.Empty;
                ResetList();
                FocusAutocompletebox();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  chkSelect_Unchecked Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Applies the search text as a filter on the bound DataView; the timer stops after each
        /// tick, so one tick follows each start.
        /// </summary>
        private void SearchTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!IsRunningSearch)
                {
                    IsRunningSearch = true;
                    if (ColleagueSearch.Text.Trim().Length > 0)
                    {
                        // The text is escaped before being placed in the LIKE pattern; for example
                        // "ann" gives (chatScreenname LIKE '%ann%' OR chatEmailID LIKE '%ann%').
                        string searchText = EscapeLikeValue(ColleagueSearch.Text.Trim());
                        (colleagueListView_People.ItemsSource as System.Data.DataView).RowFilter = string.Format("(chatScreenname LIKE '%{0}%' OR chatEmailID LIKE '%{1}%')", searchText, searchText);
                    }
                    else
                    {
                        // Whitespace-only or empty text removes the filter instead of matching
                        // everything.
                        ResetList();
                    }
                    IsRunningSearch = false;
                }

                searchTimer.Stop();
            }
            catch (Exception ex)
            {
                // Resetting the guard here keeps a failed pass from blocking every later search.
                searchTimer.Stop();
                IsRunningSearch = false;
                Helper.WriteToLogFile("CreateGroup.cs  SearchTimer_Tick Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Escapes text for a DataView LIKE filter: the wildcards % and * and the bracket
        /// characters are wrapped in brackets, and a single quote is doubled; for example 50%
        /// becomes 50[%] and O'Neil becomes O''Neil.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '[':
                    case ']':
                    case '%':
                    case '*':
                        builder.Append('[').Append(c).Append(']');
                        break;
                    case '\'':
                        builder.Append("''");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// An empty RowFilter shows every row of the view again.
        /// </summary>
        private void ResetList()
        {
            try
            {
                (colleagueListView_People.ItemsSource as System.Data.DataView).RowFilter = "";
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  SearchTimer_Tick Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Return, Tab, semicolon, space or comma turn the typed text into email chips; every key
        /// release also feeds the delayed search.
        /// </summary>
        private void ColleagueSearch_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.OemSemicolon || e.Key == Key.Space ||
                    e.Key == Key.OemComma)
                {
                    CreateControl();
                }
                // The timer is created with a half-second interval on the first key release and
                // started on the following ones.
                if (searchTimer == null)
                {
                    searchTimer = new DispatcherTimer();
                    searchTimer.Tick += SearchTimer_Tick;
                    searchTimer.Interval = TimeSpan.FromSeconds(0.5);
                }
                else
                {
                    searchTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  ColleagueSearch_KeyUp Ex1_", LoggingLevel.ERROR);
            }
        }

        private void CreateControl()
        {
            try
            {
                string text = ColleagueSearch.Text.Trim();
                string[] emailStr = text.Split(new char[] { ';', ',' });
                foreach (string item in emailStr)
                {
                    if (Helper.IsEmailaddressValid(item))
                    {
                        try
                        {
                            ComposeTeamControl control = new ComposeTeamControl();
                            control.gridProfileImage.Visibility = Visibility.Visible;
                            control.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                            // Typed addresses get the bundled default user image and no ID, which
                            // marks them as emails for StartCreateGroup.
                            control.imgTeam.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                            control.txtTeam.Text = item;
                            control.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            control.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                            colleagueListBox.Items.Insert(colleagueListBox.Items.Count - 1, control);
                            // Cleared once a valid address is added, so the text stays when no
                            // part is valid.
                            ColleagueSearch.Text = string.Empty;
                            colleagueListBox.ScrollIntoView(control);
                            CheckNextBtnEnable();
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("TeamSearch_KeyUp Ex_" + ex.Message, LoggingLevel.ERROR, null, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  CreateControl Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// More than two items means at least two chips plus the trailing non-chip entry; one chip
        /// leaves the create button disabled.
        /// </summary>
        private void CheckNextBtnEnable()
        {
            try
            {
                if (colleagueListBox.Items.Count > 2)
                {
                    btnNext.IsEnabled = true;
                }
                else
                {
                    btnNext.IsEnabled = false;

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  CheckNextBtnEnable Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Keyboard editing of the chip row: Delete and Backspace remove chips, Left and Right move
        /// between chips and the text input, and e.Handled stops the text box from also moving its
        /// caret.
        /// </summary>
        private void ColleagueSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // After a Delete the next item moves into the removed index; if it is a chip it
                // becomes selected, otherwise focus goes back to the input.
                if (e.Key == Key.Delete)
                {
                    ComposeTeamControl control = colleagueListBox.SelectedItem as ComposeTeamControl;
                    if (control != null)
                    {
                        int selectedIndex = colleagueListBox.SelectedIndex;
                        RemoveTeamControl(control);
                        // For example, with chips A and B before the entry, deleting A moves B to
                        // index 0, so B becomes selected.
                        ComposeTeamControl tempControl = colleagueListBox.Items[selectedIndex] as ComposeTeamControl;
                        if (tempControl != null)
                        {
                            colleagueListBox.SelectedIndex = selectedIndex;
                        }
                        else
                        {
                            FocusAutocompletebox();
                        }
                    }
                }
                else if (e.Key == Key.Back)
                {
                    ComposeTeamControl control = colleagueListBox.SelectedItem as ComposeTeamControl;
                    if (control != null)
                    {
                        // Backspace on a chip removes it and focuses the chip before it; at index
                        // 0 focus returns to the input instead.
                        int selectedindex = colleagueListBox.SelectedIndex;
                        RemoveTeamControl(control);
                        if (selectedindex != 0)
                        {
                            colleagueListBox.SelectedIndex = selectedindex - 1;
                            ComposeTeamControl tempControl = colleagueListBox.Items[colleagueListBox.SelectedIndex] as ComposeTeamControl;
                            ListBoxItem listBoxItem = colleagueListBox.ItemContainerGenerator.ContainerFromItem(tempControl) as ListBoxItem;
                            Keyboard.Focus(listBoxItem);
                        }
                        else
                        {
                            FocusAutocompletebox();
                        }
                    }
                    else
                    {
                        // With no chip selected and no text typed, Backspace removes the item just
                        // before the selected entry.
                        if (string.IsNullOrEmpty(ColleagueSearch.Text))
                        {
                            int selectedIndex = colleagueListBox.SelectedIndex - 1;
                            if (selectedIndex > -1)
                            {
                                ComposeTeamControl tempControl = colleagueListBox.Items[selectedIndex] as ComposeTeamControl;
                                RemoveTeamControl(tempControl);
                            }
                        }
                    }
                }
                else if (e.Key == Key.Left)
                {
                    // From the trailing entry with no search text, Left jumps to the last chip and
                    // gives its container keyboard focus.
                    if (colleagueListBox.SelectedIndex == colleagueListBox.Items.Count - 1)
                    {
                        if (string.IsNullOrEmpty(ColleagueSearch.SearchText) && colleagueListBox.Items.Count > 1 && colleagueListBox.SelectedIndex != -1)
                        {
                            ComposeTeamControl tempControl = colleagueListBox.Items[colleagueListBox.SelectedIndex - 1] as ComposeTeamControl;
                            if (tempControl != null)
                            {
                                colleagueListBox.SelectedIndex = colleagueListBox.SelectedIndex - 1;
                                ListBoxItem listBoxItem = colleagueListBox.ItemContainerGenerator.ContainerFromItem(tempControl) as ListBoxItem;
                                Keyboard.Focus(listBoxItem);
                                e.Handled = true;
                            }
                        }
                    }
                    else
                    {
                        // From a chip, Left moves to the previous item only if it is a chip.
                        if (colleagueListBox.Items.Count > 1 && colleagueListBox.SelectedIndex > 0)
                        {
                            ComposeTeamControl prevControl = colleagueListBox.Items[colleagueListBox.SelectedIndex - 1] as ComposeTeamControl;
                            if (prevControl != null)
                            {
                                colleagueListBox.SelectedIndex = colleagueListBox.SelectedIndex - 1;
                                ComposeTeamControl tempControl = colleagueListBox.Items[colleagueListBox.SelectedIndex] as ComposeTeamControl;
                                ListBoxItem listBoxItem = colleagueListBox.ItemContainerGenerator.ContainerFromItem(tempControl) as ListBoxItem;
                                Keyboard.Focus(listBoxItem);
                                e.Handled = true;
                            }
                        }
                    }
                }
                else if (e.Key == Key.Right)
                {
                    // Right from the last chip, at Count - 2, returns to the text input; from any
                    // earlier chip it moves to the next chip.
                    if (colleagueListBox.Items.Count > 1 && colleagueListBox.SelectedIndex == colleagueListBox.Items.Count - 2)
                    {
                        FocusAutocompletebox();
                        e.Handled = true;
                    }
                    else if (colleagueListBox.Items.Count > 1 && colleagueListBox.SelectedIndex > -1 && colleagueListBox.SelectedIndex != colleagueListBox.Items.Count - 1)
                    {
                        ComposeTeamControl nextControl = colleagueListBox.Items[colleagueListBox.SelectedIndex + 1] as ComposeTeamControl;
                        if (nextControl != null)
                        {
                            colleagueListBox.SelectedIndex = colleagueListBox.SelectedIndex + 1;
                            ComposeTeamControl tempControl = colleagueListBox.Items[colleagueListBox.SelectedIndex] as ComposeTeamControl;
                            ListBoxItem listBoxItem = colleagueListBox.ItemContainerGenerator.ContainerFromItem(tempControl) as ListBoxItem;
                            Keyboard.Focus(listBoxItem);
                            e.Handled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  ColleagueSearch_PreviewKeyDown Ex1_", LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Delete handling for when focus is on the chip list itself; it follows the same index
        /// rule as the Delete branch of ColleagueSearch_PreviewKeyDown.
        /// </summary>
        private void ColleagueListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                ComposeTeamControl control = colleagueListBox.SelectedItem as ComposeTeamControl;
                if (control != null)
                {
                    int selectedIndex = colleagueListBox.SelectedIndex;
                    RemoveTeamControl(control);
                    ComposeTeamControl tempControl = colleagueListBox.Items[selectedIndex] as ComposeTeamControl;
                    if (tempControl != null)
                    {
                        colleagueListBox.SelectedIndex = selectedIndex;
                    }
                    else
                    {
                        FocusAutocompletebox();
                    }
                }
            }
        }

        /// <summary>
        /// Removes a chip and, for a picked colleague, clears isCheaked on every MainTable row with
        /// that ID; typed email chips have no table row to clear.
        /// </summary>
        private void RemoveTeamControl(ComposeTeamControl Teamcontrol)
        {
            try
            {
                if (Teamcontrol != null)
                {
                    if (!String.IsNullOrEmpty(Teamcontrol.ID) && MainTable != null)
                    {
                        // Single quotes in the ID are doubled so the Select expression stays a
                        // valid string literal.
                        DataRow[] foundRows = MainTable.Select("chatColleagueID='" + Teamcontrol.ID.Replace("'", "''") + "'");
                        foreach (DataRow row in foundRows)
                        {
                            row["isCheaked"] = false;
                        }
                        // Setting ItemsSource to null first forces the list to rebind, so the
                        // check boxes show the cleared flags.
                        colleagueListView_People.ItemsSource = null;
                        colleagueListView_People.ItemsSource = (MainTable.DefaultView);
                        string strSort = "NetworkContactsType ASC , chatScreenname ASC";
                        MainTable.DefaultView.Sort = strSort;
                        MainTable.AcceptChanges();
                    }
                    colleagueListBox.Items.Remove(Teamcontrol);
                    CheckNextBtnEnable();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  RemoveTeamControl Ex1_", LoggingLevel.ERROR);
            }
        }

        #endregion

        #region Member Setting

        /// <summary>
        /// chkAddmember wins when both boxes are checked and gives "N"; the any-member box alone
        /// gives "Y"; with neither checked the field keeps its value.
        /// </summary>
        private void AddMemberCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chkAddmember.IsChecked == true)
                {
                    ConversationAddMember = "N";
                }
                else if (chkAddmemberAnyMember.IsChecked == true)
                {
                    ConversationAddMember = "Y";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  AddMemberCheckBox_Checked Ex1_", LoggingLevel.ERROR);
            }
        }

        #region IMPermission

        /// <summary>
        /// Maps the checked radio button's name, in any casing, to the send-IM code: DAO to "S",
        /// DGAO to "G", AU to "B"; buttons with other names change nothing.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton radioButton = sender as RadioButton;
                if (radioButton != null)
                {
                    if (radioButton.Name.ToUpper().Equals("DAO"))
                    {
                        ConversationImpermission = "S";
                    }
                    else if (radioButton.Name.ToUpper().Equals("DGAO"))
                    {
                        ConversationImpermission = "G";
                    }
                    else if (radioButton.Name.ToUpper().Equals("AU"))
                    {
                        ConversationImpermission = "B";
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  RadioButton_Checked Ex1_", LoggingLevel.ERROR);
            }
        }

        #endregion

        #endregion        

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the link's absolute URI through the shell and marks the event handled so WPF does
        /// not also try to navigate.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.Hyperlink_RequestNavigate()_Ex_:- " + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Records the newly selected row, then clears the selection so the same row can be picked
        /// again; clearing raises another change with no added items, which leaves selectedRow as
        /// it was.
        /// </summary>
        private void colleagueListView_People_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListBox listBox = sender as System.Windows.Controls.ListBox;
                try
                {
                    if (e.AddedItems.Count > 0)
                    {
                        selectedRow = e.AddedItems[0] as DataRowView;
                    }
                    if (listBox != null)
                    {
                        listBox.SelectedIndex = -1;
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("colleagueListView_SelectionChanged Ex_::" + ex.Message, LoggingLevel.ERROR, null, true);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Marks the row recorded by the selection handler as checked when the mouse is released
        /// over the list.
        /// </summary>
        private void colleagueListView_People_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (selectedRow != null)
                {
                    if (selectedRow != null)
                    {
                        selectedRow["isCheaked"] = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("colleagueListView_People_MouseLeftButtonUp Ex_::" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// The any-member box wins and gives "B"; otherwise the restricted box gives "G"; with
        /// neither checked the field keeps its value.
        /// </summary>
        private void chkViewmember_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chkViewmemberAnyMember.IsChecked == true)
                {
                    CanViewMember = "B";
                }
                else if (chkViewmember.IsChecked == true)
                {
                    CanViewMember = "G";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGroup.cs  RadioButton_Checked Ex1_", LoggingLevel.ERROR);
            }
        }

        #region BackGround Thread

        /// <summary>
        /// Refreshes the settings page from the ChatScreen's current values; the work is queued on
        /// the Dispatcher, so the call can come from any thread.
        /// </summary>
        internal void UpdateData()
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    if (chatScreen != null)
                    {
                        // Same normalisation as the settings constructor: only y or Y keeps "Y"
                        // and only g or G keeps "G".
                        if (chatScreen.AddMemeberToGroup.ToUpper().Equals("Y"))
                        {
                            this.ConversationAddMember = "Y";
                        }
                        else
                        {
                            this.ConversationAddMember = "N";
                        }
                        if (chatScreen.CanViewMember.ToUpper().Equals("G"))
                        {
                            this.CanViewMember = "G";
                        }
                        else
                        {
                            this.CanViewMember = "B";
                        }

                        // A team admin gets all three settings grids shown again; a non-admin who
                        // is not the creator has them hidden; a creator who is not an admin keeps
                        // the current visibility.
                        if (chatScreen.IsTeamAdmin.ToString().ToUpper().Equals("TRUE"))
                        {
                            gridGroupAddMember.Visibility = System.Windows.Visibility.Visible;
                            gridGroupViewMember.Visibility = System.Windows.Visibility.Visible;
                            gridGroupSendIm.Visibility = System.Windows.Visibility.Visible;
                        }
                        else if ((!string.IsNullOrEmpty(chatScreen.conversation.creator_id))
                               && chatScreen.conversation.creator_id != MainFrameControl.CurrentSite.UserPrimaryID
                               && chatScreen.IsTeamAdmin.ToString().ToUpper().Equals("FALSE"))
                        {
                            gridGroupAddMember.Visibility = System.Windows.Visibility.Collapsed;
                            gridGroupViewMember.Visibility = System.Windows.Visibility.Collapsed;
                            gridGroupSendIm.Visibility = System.Windows.Visibility.Collapsed;
                        }

                        // The send-IM code is copied as is, and UpdateUISettings then re-applies
                        // all three values to the controls; the help note is not re-evaluated
                        // here.
                        this.ConversationImpermission = chatScreen.IMPermission;
                        UpdateUISettings();
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("CreateGroup.cs UpdateData Ex1_", LoggingLevel.ERROR);
                }

            }));
        }
        
        #endregion
    }
}
