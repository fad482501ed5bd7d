/*
 * Shows a group's IM permission as one of three radio buttons and pushes a changed setting back to
 * the chat views. The window opens either from a ChatScreen or from a colleague-list row; each
 * constructor stores its source, the MainFrame and the group id, then InitData checks the radio
 * button for the permission code. MenuActions__GroupImSetting moves a setting result onto the UI
 * thread, updates whichever source is present plus its counterpart in the MainFrame, and closes
 * the window. Failures are written to the log instead of thrown.
 */
using SeldaTra;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for GroupSettings.xaml
    /// </summary>
    public partial class GroupSettings : Window
    {
        private MainFrame MainFrameControl;
        private DataRowView row;
        private ChatScreen chatScreen;
        private UC_ChatColleaguesList uC_ChatColleaguesList;
        /// <summary>
        /// Group id: the conversation id when opened from a chat screen, or the upper-cased
        /// chatColleagueID when opened from a list row.
        /// </summary>
        private string ID;
        /// <summary>
        /// Intialize GroupSettings From ChatScreen
        /// </summary>
        /// <param name="chatScreen"></param>
        public GroupSettings(ChatScreen chatScreen)
        {
            try
            {
                InitializeComponent();
                this.chatScreen = chatScreen;
                this.MainFrameControl = chatScreen.MainFrameControl;
                this.ID = chatScreen.conversation.id;
                InitData(chatScreen.IMPermission.ToUpper());
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GroupSettings GroupSettings" + ex.Message, SeldaTra.LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Intialize GroupSettings From ChatColleagueList
        /// </summary>
        /// <param name="row"></param>
        /// <param name="uC_ChatColleaguesList"></param>
        public GroupSettings(DataRowView row, UC_ChatColleaguesList uC_ChatColleaguesList)
        {
            try
            {
                InitializeComponent();
                this.row = row;
                this.uC_ChatColleaguesList = uC_ChatColleaguesList;
                this.MainFrameControl = uC_ChatColleaguesList.MainFrameControl;
                this.ID = row["chatColleagueID"].ToString().ToUpper();
                // A row without an im_permission column leaves the radio buttons untouched.
                if (row.Row.Table.Columns.Contains("im_permission"))
                    InitData(row["im_permission"].ToString().ToUpper());
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GroupSettings GroupSettings1" + ex.Message, SeldaTra.LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// To Initialize UIProperty according to data
        /// </summary>
        /// <param name="Permission"></param>
        private void InitData(string Permission)
        {
            try
            {
                // Callers pass upper-cased codes: S checks rdaDomain, G checks rdaDomainGroup, B
                // checks rdaAnyuser; any other value changes nothing.
                if (Permission == "S")
                {
                    rdaDomain.IsChecked = true;
                }
                else if (Permission == "G")
                {
                    rdaDomainGroup.IsChecked = true;
                }
                else if (Permission == "B")
                {
                    rdaAnyuser.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GroupSettings InitData" + ex.Message, SeldaTra.LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Click Event for Save 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Save only swaps the button for the progress bar; the window closes when
                // MenuActions__GroupImSetting gets a successful result.
                ProgressBar.Visibility = Visibility.Visible;
                btnSave.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GroupSettings Save_Click" + ex.Message, SeldaTra.LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// On GroupSetting of IM chanted 
        /// Synchronizes thread and inserts operation into the dispatcher queue.
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="Error"></param>
        private void MenuActions__GroupImSetting(String setting, bool Error)
        {
            try
            {
                // BeginInvoke queues the update on the window's dispatcher, so the caller may be
                // on any thread and returns before the UI changes.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        // On success, the source the window came from is updated along with its
                        // counterpart: the chat screen plus the colleague list, or the colleague
                        // list plus the tabbed chat screen.
                        if (!Error)
                        {
                            if (chatScreen != null)
                            {
                                this.chatScreen.IMPermission = setting;
                                if (chatScreen.MainFrameControl.chatColleaguesListControl != null)
                                {
                                    chatScreen.MainFrameControl.chatColleaguesListControl.ChatIMGroup(ID, setting);
                                }
                            }
                            if (uC_ChatColleaguesList != null)
                            {
                                uC_ChatColleaguesList.ChatIMGroup(ID, setting);
                                if (uC_ChatColleaguesList.MainFrameControl.tabchatscreen != null)
                                {
                                    uC_ChatColleaguesList.MainFrameControl.tabchatscreen.ChatIMGroup(ID, setting);
                                }
                            }
                            InitData(setting.ToUpper());
                            this.Close();
                        }
                        else
                        {
                            // On error the window stays open with the progress state unchanged and
                            // shows a generic message.
                            ConnectorHelper.ShowMessage(Constants.STR_DEFAULT_UNEXPECTED_ERROR,
                                "Office Chat", "OK", "Error", this);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("GroupSettings MenuActions__GroupImSetting1" + ex.Message, SeldaTra.LoggingLevel.ERROR);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GroupSettings MenuActions__GroupImSetting" + ex.Message, SeldaTra.LoggingLevel.ERROR);
            }
        }
    }
}
