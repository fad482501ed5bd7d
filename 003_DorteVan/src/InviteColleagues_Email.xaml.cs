/*
 * Collects colleagues' names and email addresses in generated rows, checks them, and sends them as
 * one invitation request to the current site's users API. Each row is a horizontal panel holding a
 * number label, a name box and an email box. Each box's foreground brush also records its state:
 * gray for the untouched placeholder, red for a failed email check, and dark for entered text. The
 * send button checks every row, joins the valid ones into one comma-separated string and passes it
 * to a background delegate while the window is disabled. The connector's response event is handed
 * back to the dispatcher, which checks for a deactivated account, an error or a success message,
 * then refreshes the contact list and closes the window.
 */
#region " Imports "
using System;
using System.Data;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Media;
using System.Xml.XPath;
using Hardcodet.Wpf.TaskbarNotification;
using System.Windows.Resources;
using System.ComponentModel;
using System.Windows.Controls;
using System.Data.SQLite;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Web.UI;
using SeldaTra;
using WinForms = System.Windows.Forms;
#endregion

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for InviteColleagues_Email.xaml
    /// </summary>
    public partial class InviteColleagues_Email : Window
    {
        #region " Variable Declaration "

        /// <summary>
        /// Static reference to the window; Window_Closing resets it to null.
        /// </summary>
        private static InviteColleagues_Email instance = null;        
        /// <summary>
        /// Main window that supplies the site URL, the logout routine, the error text for suspended
        /// accounts and the contact-list refresh used after a reply.
        /// </summary>
        public MainFrame MainControl
        {
            get;
            set;
        }
        public  InviteColleagues_Gmail inviteGmail;
        /// <summary>
        /// Holds the server's reply, or a text ending in "#error". The background call writes it
        /// and the dispatcher callback rewrites it. IsSuccessInvitation reads this field rather
        /// than taking the reply as an argument.
        /// </summary>
        private string lstrInviteUserJSON = string.Empty;
        private string GoogleandOutlookInvitedContacts = string.Empty;
        #endregion

        public InviteColleagues_Email(MainFrame mainFrame)
        {
            InitializeComponent();
            MainControl = mainFrame;                
            // The window opens with three empty rows; the add-more link adds two more at a time.
            AddMore(3);
            GoogleAnalyticsLogger.LogScreen(GetType().Name);            
        }
        #region "Invite Email Rows"
        //
        //Adds the given number of name and email rows
        //
        private void AddMore(int count)
        {
            try
            {
                for (int i = 0; i < count; i++)
                {
                    staAllEmails.Children.Add(GetChildren());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email AddMore" + ex.Message, LoggingLevel.Error);
            }
        }

        //
        //Get Childrens 
        //
        private StackPanel GetChildren()
        {
            // Row layout is fixed: child 0 is the number label, child 1 the name box and child 2
            // the email box. SendMails, Check_Name_Email and AddContact all read the boxes by
            // these indexes.
            StackPanel stackMainPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, Margin = new Thickness(0, 8, 0, 8) };

            TextBlock txtBlockName = new TextBlock();
            txtBlockName.Width = 15;
            // The count is read before this panel is added to staAllEmails, so the first row shows
            // "1.", and a fourth row added to three gets "4.".
            txtBlockName.Text = (staAllEmails.Children.Count + 1) + ".";
            txtBlockName.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            stackMainPanel.Children.Add(txtBlockName);

            TextBox txtBoxName = new TextBox();
            txtBoxName.Name = "txtBoxName" + (staAllEmails.Children.Count + 1);
            txtBoxName.BorderBrush = (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF8B8B8B");
            txtBoxName.Background = (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFFAFAFA");
            txtBoxName.Height = 40;
            txtBoxName.Width = 190;
            txtBoxName.FontSize = 14;
            txtBoxName.Padding = new Thickness(5);
            // Gray marks the placeholder state. Other handlers compare against this same
            // Brushes.Gray instance by reference, so any other brush, even a gray-looking one,
            // counts as entered text.
            txtBoxName.Foreground = System.Windows.Media.Brushes.Gray;
            txtBoxName.Text = "Full Name";
            txtBoxName.GotFocus += new RoutedEventHandler(this.txtBoxName_GotFocus);
            txtBoxName.Margin = new Thickness(5, 0, 15, 0);
            txtBoxName.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            stackMainPanel.Children.Add(txtBoxName);

            TextBox txtBoxEmail = new TextBox();
            txtBoxEmail.Name = "txtBoxEmail" + (staAllEmails.Children.Count + 1);
            txtBoxEmail.BorderBrush = (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF8B8B8B");
            txtBoxEmail.Background = (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFFAFAFA");
            txtBoxEmail.Height = 40;
            txtBoxEmail.Width = 275;
            txtBoxEmail.FontSize = 14;
            txtBoxEmail.Padding = new Thickness(5);
            txtBoxEmail.Foreground = System.Windows.Media.Brushes.Gray;
            txtBoxEmail.Text = "eg. jane.doe@company.example";
            // The email box shares the name box's focus handler, so focusing it clears the
            // placeholder or the red error colour in the same way.
            txtBoxEmail.GotFocus += new RoutedEventHandler(this.txtBoxName_GotFocus);
            txtBoxEmail.LostFocus += new RoutedEventHandler(this.txtBoxEmail_LostFocus);
            txtBoxEmail.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            stackMainPanel.Children.Add(txtBoxEmail);

            return stackMainPanel;
        }

        //
        //Validates the email address when the textbox loses focus
        //
        private void txtBoxEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            // Only boxes holding typed, non-blank text are checked. A box left empty after focus
            // keeps its dark colour and empty text, and Check_Name_Email treats that as empty
            // rather than invalid.
            if (txtBox != null && txtBox.Foreground != System.Windows.Media.Brushes.Gray && txtBox.Text.Trim().Length > 0)
            {
                Match match = Regex.Match(txtBox.Text, @"^[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$");
                if (!match.Success)
                {
                    txtBox.Foreground = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtBox.Foreground = (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF343434");
                }
            }
        }

        //
        //Clears the placeholder text or the error color when the textbox gets focus
        //
        private void txtBoxName_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            // Brushes are compared by reference, so only the shared Gray and Red instances set
            // elsewhere in this class trigger these branches.
            if (txtBox != null && txtBox.Foreground == System.Windows.Media.Brushes.Gray)
            {
                txtBox.Text = "";
                txtBox.Foreground = (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF343434");
            }
            else if (txtBox != null && txtBox.Foreground == System.Windows.Media.Brushes.Red)
            {
                txtBox.Foreground = (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF343434");
            }
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {    
        }
        //
        //To assign null to the object when the form is closed
        //
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            instance = null;            
        }

        //
        //Open the Google contacts UI
        //
        private void lnkViewGoolge_Click(object sender, RoutedEventArgs e)
        { 
            // Passes this window to the modal contacts dialog and keeps a reference to it.
            // ShowDialog returns only after the dialog closes.
            inviteGmail = new InviteColleagues_Gmail(this);
            inviteGmail.ShowDialog();
        }

        //
        //Open the Outlook contacts UI
        //
        private void lnkViewOutlook_Click(object sender, RoutedEventArgs e)
        {            
            InviteColleagues_Outlook inviteOutlook = new InviteColleagues_Outlook(this);
            inviteOutlook.ShowDialog();
        }

        private void btnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isValidAllEmailsIDs = false;

                // Rows are checked in order, and the loop stops at the first row that fails. That
                // row has already shown its own message box, so only one error appears per click.
                for (int i = 0, cnt = staAllEmails.Children.Count; i < cnt; i++)
                {
                    isValidAllEmailsIDs = Check_Name_Email(i);
                    if (isValidAllEmailsIDs)
                    {
                        isValidAllEmailsIDs = true;
                    }
                    else
                    {
                        isValidAllEmailsIDs = false;
                        break;
                    }
                }

                // SendMails runs only when every row passed.
                if (isValidAllEmailsIDs)
                {
                    SendMails();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email btnSendEmail_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        //
        //Delegate used to send the invitations in the background
        //
        private delegate void DoWorkOneArgDelegate(String EmailIDs);

        //
        //Delegate used to log out in the background
        //
        private delegate void UpdateNotificationUIDelegate();

        //
        //To send emails and show the Success or Error Message
        //
        void SendMails()
        {
            try
            {
                string s = string.Empty;
                for (int i = 0, cnt = staAllEmails.Children.Count; i < cnt; i++)
                {
                    StackPanel stackTemp = (StackPanel)staAllEmails.Children[i];
                    TextBox txtBoxName = (TextBox)stackTemp.Children[1];
                    TextBox txtBoxEmail = (TextBox)stackTemp.Children[2];
                    // Only rows whose email is neither red, placeholder nor blank are sent. Rows
                    // that passed Check_Name_Email as blank are silently left out here.
                    if (txtBoxEmail.Foreground != System.Windows.Media.Brushes.Red && txtBoxEmail.Foreground != System.Windows.Media.Brushes.Gray && txtBoxEmail.Text.Trim().Length>0)
                    {
                        if (s == string.Empty)
                        {
                            s = "\"" + txtBoxEmail.Text.Trim() + " | " + txtBoxName.Text.Trim() + "\"";
                        }
                        else
                        {
                            s = s + ",\"" + txtBoxEmail.Text.Trim() + " | " + txtBoxName.Text.Trim() + "\"";
                        }
                    }
                }

                // With every row blank, nothing is sent and the window stays enabled.
                if(string.IsNullOrEmpty(s))
                {
                    ConnectorHelper.ShowMessage("Please enter Co-workers valid Email ID.", "Office Chat", "OK", "Error", this, "", false, false, false);
                    return;
                }

                // The window is disabled before the request starts. BeginInvoke runs
                // CallInvitecollService off the UI thread, so it must not touch controls directly;
                // UnBlockUI is later reached through the dispatcher.
                BlockUI();
                DoWorkOneArgDelegate d = new DoWorkOneArgDelegate(CallInvitecollService);
                d.BeginInvoke(s, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email SendMails" + ex.Message, LoggingLevel.Error);
            }
        }

        //
        //To block UI, when progress bar is enabled
        //
        private void BlockUI()
        {
            // Disabling the whole window blocks edits and a second send while the request is
            // running.
            this.IsEnabled = false;
            btnEmailInvite.Visibility = Visibility.Collapsed;
            ProgressBarSendInvite.Visibility = Visibility.Visible;
        }

        //
        //To unblock UI, when response is recieved
        //
        private void UnBlockUI()
        {
            this.IsEnabled = true;
            btnEmailInvite.Visibility = Visibility.Visible;
            ProgressBarSendInvite.Visibility = Visibility.Hidden;
        }
        
        //
        //Call sendFenroDorInvitation()
        //
        public void CallInvitecollService(string EmailIDs)
        {
            try
            {
                #region "sendFenroDorInvitation"
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainControl.CurrentSite.URL);
                connector.FormName = "AddAccount";
                lstrInviteUserJSON = string.Empty;
                // The handler is removed again in OnSendFenroDorInvitationResponseResponse. A new
                // delegate for the same method and target compares equal, so the removal works.
                connector.SendFenroDorInvitationResponseEvent += new FenroDorJsonConnector.NotifySendFenroDorInvitationResponseEvent(OnSendFenroDorInvitationResponseResponse);                
                // The handler is attached before this call so the response event cannot be missed.
                lstrInviteUserJSON = connector.sendFenroDorInvitation(MainControl.CurrentSite.URL + "/api/users.json", EmailIDs, string.Empty, false);

                string category = "Invitations";
                string action = "Invitations Sent";
                // Counts comma-separated entries, so two invited rows log "Count : 2".
                string lable = "Count : " + EmailIDs.Split(',').GetLength(0);
                GoogleAnalyticsLogger.LogEvent(category, action, lable);

                #endregion
            }
            catch (Exception ex)
            {
                // This runs on the background thread, so unblocking goes through the dispatcher.
                // Otherwise the window would stay disabled with the progress bar showing.
                lstrInviteUserJSON = "#error";
                Helper.WriteToLogFile("CallInvitecollService Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                this.Dispatcher.BeginInvoke(new Action(() => UnBlockUI()));
            }
        }
        //
        //Get CallInvitecollServiceResponse
        //
        void OnSendFenroDorInvitationResponseResponse(object sender)
        {
            // Everything below runs on the UI thread at background priority, because the event may
            // be raised off that thread and the code updates controls and shows dialogs.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UnBlockUI();

                SoldaFen request = (SoldaFen)sender;
                request.mobjConnector.SendFenroDorInvitationResponseEvent -= new FenroDorJsonConnector.NotifySendFenroDorInvitationResponseEvent(OnSendFenroDorInvitationResponseResponse); 

                lstrInviteUserJSON = request.requestData.strResponse;

                // An "access" table is passed to the main window, which decides whether the domain
                // is suspended or the user is deactivated. If it is, the reply is not treated as
                // an invitation result.
                if (lstrInviteUserJSON != string.Empty && request.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON).Tables["access"] != null)
                {
                    DataSet tempDataSet = request.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                    bool isUserActivated = MainControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);

                    if (isUserActivated)
                    {
                        // Closes the window, starts the logout on a separate asynchronous delegate
                        // call so the UI thread is not held, and shows the main window's error
                        // text. The return then skips the success and refresh steps.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Close();
                            UpdateNotificationUIDelegate updComments = new UpdateNotificationUIDelegate(MainControl.footerUserControl.doLogout);
                            updComments.BeginInvoke(null, null);
                            MainControl.getErrorMessageString(tempDataSet);

                        }));

                        return;
                    }
                }

                #region "Error Messages"

                // A reply with an "error" table shows the first row's message.
                DataSet dsUserRes = request.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);

                if (dsUserRes != null && dsUserRes.Tables.Contains("error"))
                {
                    DataTable dtError = dsUserRes.Tables["error"];
                    string errorString = dtError.Rows[0]["message"].ToString();

                    if (errorString != string.Empty)
                    {    
                        ConnectorHelper.ShowMessage(errorString, "Office Chat", "OK", "Error", this, "", false, false, false);
                        // IsSuccessInvitation parses this field, so this assignment replaces the
                        // server reply it would otherwise inspect.
                        lstrInviteUserJSON = errorString + "#error";
                    }
                }
                #endregion
                
                string strOffset = request.requestData.strOffsetValue;
                // Any success message is shown before the request object is cleared, the contact
                // menu refresh runs with null arguments, and the window closes.
                IsSuccessInvitation(strOffset);
                request.nullifySoldaFenDataObject(request);
                MainControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                Close();                

            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        //
        //To show the success message after sending invite to colleagues
        //
        public void IsSuccessInvitation(string emailids)
        {
            FenroDorJsonConnector connector = new FenroDorJsonConnector(MainControl.CurrentSite.URL);           
            DataSet ds = connector.GetDataSetFromJSON(lstrInviteUserJSON);            
            // A reply with a "success" table shows the first row's message with a check-mark icon;
            // any other reply shows nothing here.
            if (ds.Tables.Contains("success"))
            {
                string strSuccessMessage = ds.Tables["success"].Rows[0]["message"].ToString();
                ConnectorHelper.ShowMessage(strSuccessMessage, "Office Chat", "OK", "GreenCheckMark", this, "", false, false, false);
            }
        }

        //
        //To identify the Name and Email is valid
        //
        private bool Check_Name_Email(int count)
        {
            StackPanel stackTemp = (StackPanel)staAllEmails.Children[count];
            TextBox txtBoxName = (TextBox)stackTemp.Children[1];
            TextBox txtBoxEmail = (TextBox)stackTemp.Children[2];

            // A row is skipped as blank when both boxes hold empty text or both still show the
            // placeholder. For example, three untouched rows all return true.
            if ((txtBoxName.Text.Trim().Length == 0 && txtBoxEmail.Text.Trim().Length == 0) || (txtBoxName.Foreground == System.Windows.Media.Brushes.Gray && txtBoxEmail.Foreground == System.Windows.Media.Brushes.Gray))
            {
                return true;
            }
            
            else if (txtBoxEmail.Foreground != System.Windows.Media.Brushes.Red)
            {
                // The cases below show a message and return false when exactly one of the two
                // boxes was filled in. Either the other box still holds its placeholder, or it was
                // cleared to blank text. For example, the name "Jo" with the email still gray
                // fails with the email message.
                if (txtBoxName.Foreground == System.Windows.Media.Brushes.Gray && txtBoxEmail.Foreground == System.Windows.Media.Brushes.Gray)
                {
                    return true;
                }
                else if (txtBoxName.Foreground == System.Windows.Media.Brushes.Gray && txtBoxEmail.Foreground != System.Windows.Media.Brushes.Gray && txtBoxEmail.Text.Trim().Length > 0)
                {
                    ConnectorHelper.ShowMessage("Please enter Co-workers Name.", "Office Chat", "OK", "Error", this, "", false, false, false);
                    return false;
                }
                else if (txtBoxName.Foreground != System.Windows.Media.Brushes.Gray && txtBoxName.Text.Trim().Length == 0 && txtBoxEmail.Foreground != System.Windows.Media.Brushes.Gray && txtBoxEmail.Text.Trim().Length > 0)
                {
                    ConnectorHelper.ShowMessage("Please enter Co-workers Name.", "Office Chat", "OK", "Error", this, "", false, false, false);                    
                    return false;
                }
                else if (txtBoxEmail.Foreground == System.Windows.Media.Brushes.Gray && txtBoxName.Foreground != System.Windows.Media.Brushes.Gray && txtBoxName.Text.Trim().Length > 0)
                {
                    ConnectorHelper.ShowMessage("Please enter Co-workers valid Email ID.", "Office Chat", "OK", "Error", this, "", false, false, false);
                    return false;
                }
                else if (txtBoxEmail.Foreground != System.Windows.Media.Brushes.Gray && txtBoxEmail.Text.Trim().Length == 0 && txtBoxName.Foreground != System.Windows.Media.Brushes.Gray && txtBoxName.Text.Trim().Length > 0)
                {
                    ConnectorHelper.ShowMessage("Please enter Co-workers valid Email ID.", "Office Chat", "OK", "Error", this, "", false, false, false);
                    return false;
                }
            }
            else
            {
                // A red email box, meaning a failed format check on leaving focus, fails the row
                // no matter what the name holds.
                ConnectorHelper.ShowMessage("Please enter Co-workers valid Email ID.", "Office Chat", "OK", "Error", this, "", false, false, false);
                return false;
            }

            // Reached when both boxes hold entered text, or in mixed states such as a gray name
            // with a blank email. SendMails then drops that second kind because the email is
            // blank.
            return true;
        }
        #endregion

        /// <summary>
        /// Puts a contact picked in the Google or Outlook dialog into the first unused row, adding
        /// a row when all are in use.
        /// </summary>
        internal void AddContact(string name, string email)
        {
            // The first row whose email box is still in the gray placeholder state is reused, even
            // if its name box was already typed into.
            StackPanel row = staAllEmails.Children.Cast<StackPanel>().FirstOrDefault(r => ((TextBox)r.Children[2]).Foreground == System.Windows.Media.Brushes.Gray);
            if (row == null)
            {
                AddMore(1);
                // AddMore appends to the end, so the new row is the last child.
                row = (StackPanel)staAllEmails.Children[staAllEmails.Children.Count - 1];
            }
            TextBox txtBoxName = (TextBox)row.Children[1];
            TextBox txtBoxEmail = (TextBox)row.Children[2];
            txtBoxName.Text = name;
            txtBoxEmail.Text = email;
            // Setting the dark brush marks both boxes as entered, so Check_Name_Email and
            // SendMails accept the row. This value did not pass through the email format check
            // that runs on leaving focus.
            txtBoxName.Foreground = txtBoxEmail.Foreground = (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF343434");
        }

        private void AddMore_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {            
            // The add-more link appends two rows, numbered after the existing ones.
            AddMore(2);
        }

        //
        //Window Loaded
        //
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Outlook contacts link is hidden when the main window reports no Outlook
                // installation.
                if (!MainFrame.isOutlookInstalled)
                {
                    txtViewOutlook.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Loaded Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }
    }
}
