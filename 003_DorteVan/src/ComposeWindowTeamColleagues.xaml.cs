/*
 * Lets the user share one file or folder with chat colleagues under a role the server offers. It
 * also shows the share link when one is given. Every constructor reaches the private one, which
 * fills the colleague list and asks the server for roles; the roles arrive later in
 * OnShareRoleResponse and fill the role box. Pressing Share sends the chosen colleague ids and
 * role, and OnShareFileResponse either shows the server's error or closes the window.
 */
using SeldaTra;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Shares a file with colleagues in a role read from the server, and shows its link for
    /// copying. The file search and the Office plugin open it.
    /// </summary>
    public partial class ComposeWindowTeamColleagues : Window
    {
        private MainFrame MainFrameControl;
        private string fileId;

        public ComposeWindowTeamColleagues(MainFrame mainFrame, string FileId, string FileName, string ShareLink, string relativePath)
            : this(mainFrame, FileId, FileName, ShareLink, false)
        {
        }

        /// <summary>
        /// The first row of fileInfo must hold id, filename and an is_folder value that bool.Parse
        /// accepts ("True" or "False"); otherwise construction throws.
        /// </summary>
        public ComposeWindowTeamColleagues(MainFrame mainFrame, DataTable fileInfo, bool IsSharePublic, bool IsFromOfficePlugin, bool IsShare, string ShareLink)
            : this(mainFrame, fileInfo.Rows[0]["id"].ToString(), fileInfo.Rows[0]["filename"].ToString(), ShareLink, bool.Parse(fileInfo.Rows[0]["is_folder"].ToString()))
        {
        }

        private ComposeWindowTeamColleagues(MainFrame mainFrame, string FileId, string FileName, string ShareLink, bool isFolder)
        {
            InitializeComponent();
            MainFrameControl = mainFrame;
            fileId = FileId;
            tblkFileName.Text = FileName;
            txtShareLink.Text = ShareLink;
            // With no link, the copy area is hidden.
            dockLink.Visibility = string.IsNullOrEmpty(ShareLink) ? Visibility.Collapsed : Visibility.Visible;
            // Only one-to-one chat rows of the frame's master list are offered, sorted by screen
            // name; the view filters that table as it stands.
            lstColleagues.ItemsSource = new DataView(mainFrame.chatColleaguesListControl.chatColleagueMasterList, "chatconversation_type='chat'", "chatScreenname ASC", DataViewRowState.CurrentRows);
            FenroDorJsonConnector connector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
            connector.ShareRoleResponseEvent += OnShareRoleResponse;
            // The role request depends on whether the item is a folder. Until the reply arrives,
            // the role box is empty and Share reports the missing choice.
            connector.getShareRolenList(isFolder);
        }

        private void OnShareRoleResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            // Each connector is made for one request, so the handler detaches itself.
            request.mobjConnector.ShareRoleResponseEvent -= OnShareRoleResponse;
            string response = request.requestData.strResponse;
            // An empty reply gives no roles.
            DataSet ds = response == string.Empty ? null : request.mobjConnector.GetDataSetFromJSON(response);
            request.nullifySoldaFenDataObject(request);
            // Takes the first table that has both id and name columns as the role list.
            DataTable roles = ds == null ? null : ds.Tables.Cast<DataTable>().FirstOrDefault(t => t.Columns.Contains("id") && t.Columns.Contains("name"));
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (roles != null)
                {
                    foreach (DataRow row in roles.Rows)
                    {
                        // The role id rides in Tag, and btnShare_Click reads it from there.
                        cmbRole.Items.Add(new ComboBoxItem { Tag = row["id"].ToString(), Content = row["name"].ToString() });
                    }
                    // The first role is preselected, so the user only has to pick colleagues.
                    cmbRole.SelectedIndex = 0;
                }
            }));
        }

        private void btnCopyLink_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(txtShareLink.Text);
        }

        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            // Joins the ids of the selected rows with commas, for example "12,34". With no
            // selection the string is empty.
            string userIds = string.Join(",", lstColleagues.SelectedItems.Cast<DataRowView>().Select(row => row["chatColleagueID"].ToString()));
            if (userIds == string.Empty || cmbRole.SelectedItem == null)
            {
                tblkStatus.Text = "Choose colleagues and a role.";
                return;
            }
            // Stays disabled until OnShareFileResponse re-enables it, which blocks double sends.
            btnShare.IsEnabled = false;
            FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            connector.ShareFileResponseEvent += OnShareFileResponse;
            connector.sendShareFile(MainFrameControl.CurrentSite.URL + "/api/files/share.json", userIds, fileId, ((ComboBoxItem)cmbRole.SelectedItem).Tag.ToString(), string.Empty, txtMessage.Text);
        }

        private void OnShareFileResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            request.mobjConnector.ShareFileResponseEvent -= OnShareFileResponse;
            string response = request.requestData.strResponse;
            DataSet ds = response == string.Empty ? null : request.mobjConnector.GetDataSetFromJSON(response);
            request.nullifySoldaFenDataObject(request);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                btnShare.IsEnabled = true;
                // A null result means the reply was empty. An "error" table carries the server's
                // message in its first row.
                if (ds == null || ds.Tables.Contains("error"))
                {
                    tblkStatus.Text = ds == null ? "The file could not be shared." : ds.Tables["error"].Rows[0]["message"].ToString();
                }
                else
                {
                    Close();
                }
            }));
        }
    }
}
