/*
 * Shows a user's profile. ShowProfile fills the window at once with the passed name and a blank
 * email and status, shows it, then asks the server for the profile. OnGetProfileDate later fills
 * the fields from the reply's user table on the UI thread. The follow menu sends a follow or
 * unfollow request, and OnFollowResponse updates the menu through MainFrame when the reply counts
 * as success. Each handler unsubscribes itself from its one-off connector before reading the
 * reply.
 */
using SeldaTra;
using System;
using System.Data;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    /// <summary>
    /// Shows a user's profile read from the server (GetProfileDate with the "ProfileWindow"
    /// screen name) and lets the user follow or unfollow other users.
    /// </summary>
    public partial class ProfileWindow : Window
    {
        private MainFrame MainFrameControl;
        public string conversationID;
        /// <summary>
        /// Set by ShowProfile and read by the follow request and its reply, so a follow always
        /// targets the last user shown.
        /// </summary>
        public string _userid;
        /// <summary>
        /// Records whether the pending request is a follow or an unfollow, since the reply handler
        /// only sees the response text.
        /// </summary>
        private bool followRequested;

        public ProfileWindow(MainFrame mainFrame, string conversationID = null)
        {
            InitializeComponent();
            MainFrameControl = mainFrame;
            this.conversationID = conversationID;
        }

        public void ShowProfile(bool isLoggedInUser, string userID, bool isGroup = false, bool isRefresh = false, string userName = "")
        {
            try
            {
                _userid = userID;
                tblkName.Text = userName;
                tblkEmail.Text = tblkStatus.Text = string.Empty;
                // The follow menu is hidden when the profile is the logged-in user's own.
                mnuFollow.Visibility = isLoggedInUser ? Visibility.Collapsed : Visibility.Visible;
                Show();
                Activate();
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                connector.GetProfileDatePSResponseEvent += OnGetProfileDate;
                connector.GetProfileDate(userID, isGroup, "ProfileWindow");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ProfileWindow ShowProfile " + ex.Message, LoggingLevel.Error);
            }
        }

        private void OnGetProfileDate(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            request.mobjConnector.GetProfileDatePSResponseEvent -= OnGetProfileDate;
            string response = request.requestData.strResponse;
            // Controls are updated through BeginInvoke, so this handler may be called off the UI
            // thread. The request is released only at the end of the callback because the callback
            // still uses its connector.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    DataSet ds = response == string.Empty ? null : request.mobjConnector.GetDataSetFromJSON(response);
                    // The error table is handed to MainFrame, and the window closes only when that
                    // check returns true. Otherwise the code goes on to look for a user table.
                    if (ds != null && ds.Tables["error"] != null && MainFrameControl.checkDomainSuspendedOrUserDeActivated(ds))
                    {
                        Close();
                        return;
                    }
                    DataTable user = ds == null ? null : ds.Tables["user"];
                    if (user != null && user.Rows.Count > 0)
                    {
                        tblkName.Text = Field(user, "name", tblkName.Text);
                        tblkEmail.Text = Field(user, "email", string.Empty);
                        // Status prefers custom_status and falls back to presence_string. An empty
                        // custom_status with presence_string "Away" gives "Away"; if both are
                        // empty, the status is empty.
                        tblkStatus.Text = Field(user, "custom_status", Field(user, "presence_string", string.Empty));
                        string image = Field(user, "image_url", string.Empty);
                        if (image != string.Empty)
                        {
                            imgProfile.Source = new BitmapImage(new Uri(image, UriKind.RelativeOrAbsolute));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ProfileWindow OnGetProfileDate " + ex.Message, LoggingLevel.Error);
                }
                request.nullifySoldaFenDataObject(request);
            }));
        }

        /// <summary>
        /// Reads the column from the first row only, so callers check that the table has a row. A
        /// missing column or an empty value gives fallback.
        /// </summary>
        private static string Field(DataTable table, string column, string fallback)
        {
            return table.Columns.Contains(column) && table.Rows[0][column].ToString() != string.Empty ? table.Rows[0][column].ToString() : fallback;
        }

        /// <summary>
        /// Shows the photo the logged-in user just uploaded.
        /// </summary>
        public void AfterUpload(string imagePath)
        {
            Dispatcher.BeginInvoke(new Action(() => imgProfile.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute))));
        }

        private void mnuFollow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a header that is exactly the string "Follow" means follow; any other header
                // means unfollow.
                followRequested = "Follow".Equals(mnuFollow.Header);
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                connector.FollowProfileScreenResponseEvent += OnFollowResponse;
                connector.setFollowUnFollowFlag(_userid, followRequested, tblkName.Text, "ProfileScreen");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ProfileWindow mnuFollow_Click " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// A follow succeeds with the text "Successfully Followed!", an unfollow with any reply
        /// that has no error table; the menu then offers the opposite action.
        /// </summary>
        private void OnFollowResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            request.mobjConnector.FollowProfileScreenResponseEvent -= OnFollowResponse;
            string response = request.requestData.strResponse;
            // Copied before dispatch so a later click cannot change the value passed to MainFrame.
            bool follow = followRequested;
            // A follow succeeds when the reply matches ignoring case, via ToUpper. For an
            // unfollow, an empty reply fails, and a non-empty one succeeds only if its parsed data
            // set has no error table. Failure changes nothing.
            bool done = follow ? response.ToUpper() == "Successfully Followed!".ToUpper()
                : response != string.Empty && request.mobjConnector.GetDataSetFromJSON(response).Tables["error"] == null;
            request.nullifySoldaFenDataObject(request);
            if (done)
            {
                Dispatcher.BeginInvoke(new Action(() => MainFrameControl.updateProfileWindowMenu(_userid, follow)));
            }
        }
    }
}
