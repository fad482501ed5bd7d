/*
 * Composes and posts a message in one of six modes. The mode, in upper case, chooses the title,
 * whether the ack box shows and which list fills cmbTo: chat colleagues for PRIVATEMESSAGE, teams
 * for modes starting with MNU, and no visible list otherwise. Each combo item carries its target
 * id in Tag, which btnSend_Click reads before calling the FenroDorJsonConnector method for the
 * mode. A private message keeps the window open until the server's reply arrives through
 * PostPrivateMessageResponseEvent; the other modes close once their call returns.
 */
using SeldaTra;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Writes a private message, an update or question to followers, or an update, question or
    /// poll in a team. The mode is the compose menu's tag; id is the colleague or team.
    /// </summary>
    public partial class ComposeWindow : Window
    {
        private MainFrame MainFrameControl;
        private string mode;
        private string id;

        public ComposeWindow(MainFrame mainFrame, string mode, string id, string name, string image, string isAck)
        {
            InitializeComponent();
            MainFrameControl = mainFrame;
            // Upper-casing lets callers pass the mode in any case; for example, "mnuUpdateTeam"
            // matches "MNUUPDATETEAM".
            this.mode = mode.ToUpper();
            this.id = id;
            // Only "true" in any case checks the box; null or any other text leaves it unchecked.
            chkAck.IsChecked = "True".Equals(isAck, StringComparison.OrdinalIgnoreCase);
            // These are the two modes whose send calls pass the ack value.
            chkAck.Visibility = this.mode == "PRIVATEMESSAGE" || this.mode == "MNUUPDATETEAM" ? Visibility.Visible : Visibility.Collapsed;
            switch (this.mode)
            {
                case "PRIVATEMESSAGE": tblkTitle.Text = "Private message to"; break;
                case "SHAREANUPDATE": tblkTitle.Text = "Share an update with your followers"; break;
                case "ASKAQUESTION": tblkTitle.Text = "Ask your followers a question"; break;
                case "MNUUPDATETEAM": tblkTitle.Text = "Post an update in"; break;
                case "MNUASKQUESTIONTOTEAM": tblkTitle.Text = "Ask a question in"; break;
                case "MNUCREATEPOLLINTEAM": tblkTitle.Text = "Create a poll in"; break;
            }
            if (this.mode == "PRIVATEMESSAGE")
            {
                // Only colleagues of type 'chat' are listed, sorted by screen name.
                FillCombo(MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatconversation_type='chat'", "chatScreenname ASC"));
            }
            else if (this.mode.StartsWith("MNU"))
            {
                // When the frame has no team list yet, the combo stays empty until
                // SetTeamMemberCombo is called again.
                SetTeamMemberCombo();
            }
            else
            {
                cmbTo.Visibility = Visibility.Collapsed;
            }
            // When the given id matched no list entry, it is added as an extra entry and selected,
            // so the target is still shown.
            if (id != string.Empty && cmbTo.SelectedItem == null && name != string.Empty)
            {
                cmbTo.Items.Add(NewItem(id, name, image));
                cmbTo.SelectedIndex = cmbTo.Items.Count - 1;
            }
        }

        private static ComboBoxItem NewItem(string itemId, string name, string image)
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            Image img = new Image { Width = 20, Height = 20, Margin = new Thickness(0, 0, 5, 0) };
            // A bad image address is ignored; the entry still shows the name.
            try
            {
                if (!string.IsNullOrEmpty(image))
                {
                    img.Source = new BitmapImage(new Uri(image, UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception) { }
            panel.Children.Add(img);
            panel.Children.Add(new TextBlock { Text = name });
            return new ComboBoxItem { Tag = itemId, Content = panel };
        }

        private void FillCombo(DataRow[] rows)
        {
            // The current choice, or the constructor's id when nothing is chosen, is kept across
            // the refill; matching ignores case.
            string selected = cmbTo.SelectedItem == null ? id : ((ComboBoxItem)cmbTo.SelectedItem).Tag.ToString();
            // Clearing also drops any extra entry added by the constructor.
            cmbTo.Items.Clear();
            foreach (DataRow row in rows)
            {
                ComboBoxItem item = NewItem(row["chatColleagueID"].ToString(), row["chatScreenname"].ToString(), row["chatPhoto"].ToString());
                cmbTo.Items.Add(item);
                if (item.Tag.ToString().Equals(selected, StringComparison.OrdinalIgnoreCase))
                {
                    cmbTo.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Fills the team choice from the frame's team list (called again when it changes).
        /// </summary>
        public void SetTeamMemberCombo()
        {
            // This does nothing in modes that do not start with MNU.
            if (mode.StartsWith("MNU") && MainFrameControl.chattEAMMasterList != null)
            {
                FillCombo(MainFrameControl.chattEAMMasterList.Select("", "chatScreenname ASC"));
            }
        }

        /// <summary>
        /// Shows a downloaded team photo on the matching entry.
        /// </summary>
        public void SetImageSourcetoTeamMemberAutocomple(string URL, string userid)
        {
            foreach (ComboBoxItem item in cmbTo.Items)
            {
                if (item.Tag.ToString() == userid)
                {
                    ((Image)((StackPanel)item.Content).Children[0]).Source = new BitmapImage(new Uri(URL, UriKind.RelativeOrAbsolute));
                }
            }
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string text = txtMessage.Text.Trim();
                string to = cmbTo.SelectedItem == null ? string.Empty : ((ComboBoxItem)cmbTo.SelectedItem).Tag.ToString();
                // A target is required only when the combo is visible.
                if (text == string.Empty || (cmbTo.Visibility == Visibility.Visible && to == string.Empty))
                {
                    ConnectorHelper.ShowMessage("Please enter a message and choose where to send it.", "Office Chat", "OK", "Error", this);
                    return;
                }
                // The ack value is sent as "True" or "False".
                string ack = (chkAck.IsChecked == true).ToString();
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                switch (mode)
                {
                    case "PRIVATEMESSAGE":
                        // The button stays disabled until the reply arrives, and it is enabled
                        // again only on an error.
                        btnSend.IsEnabled = false;
                        connector.PostPrivateMessageResponseEvent += OnPostPrivateMessageResponse;
                        // The recipient id is sent wrapped in double quotes.
                        connector.postPrivateMessage(string.Empty, text, string.Empty, "\"" + to + "\"", string.Empty, ack);
                        return;
                    case "SHAREANUPDATE": connector.postNewFeed(string.Empty, text); break;
                    case "ASKAQUESTION": connector.postAQuestionToFollowers(string.Empty, text); break;
                    case "MNUUPDATETEAM": connector.postNewFeed_grouporProj(string.Empty, text, "team", to, string.Empty, ack); break;
                    case "MNUASKQUESTIONTOTEAM": connector.postAQuestionInGrouporProject(string.Empty, text, "team", to, string.Empty); break;
                    case "MNUCREATEPOLLINTEAM": connector.postAPollFeed(string.Empty, text, "team", to, "false", string.Empty, "false", string.Empty, "true", string.Empty); break;
                }
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ComposeWindow btnSend_Click " + ex.Message, LoggingLevel.Error);
            }
        }

        private void OnPostPrivateMessageResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            // The handler is removed from the connector, so it runs once for each send.
            request.mobjConnector.PostPrivateMessageResponseEvent -= OnPostPrivateMessageResponse;
            string response = request.requestData.strResponse;
            // An empty reply gives no data set, which ends in the success branch and closes the
            // window.
            DataSet ds = response == string.Empty ? null : request.mobjConnector.GetDataSetFromJSON(response);
            request.nullifySoldaFenDataObject(request);
            // Controls are changed through the window's Dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ds != null && ds.Tables.Contains("error"))
                {
                    btnSend.IsEnabled = true;
                    // Only the first error row's message is shown.
                    ConnectorHelper.ShowMessage(ds.Tables["error"].Rows[0]["message"].ToString(), "Office Chat", "OK", "Error", this);
                }
                else
                {
                    Close();
                }
            }));
        }
    }
}
