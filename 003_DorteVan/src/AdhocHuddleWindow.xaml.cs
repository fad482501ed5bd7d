/*
 * Lists one-to-one chat colleagues from the main frame's colleague table, builds the request from
 * the selected rows and a name, and calls the server on a worker thread. The answer is read back
 * on the UI thread: a found link is opened and closes the window, and anything else leaves a
 * message.
 */
using SeldaTra;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Starts a huddle with chosen colleagues (StartHuddleConversation) and opens the URL the
    /// server answers with.
    /// </summary>
    public partial class AdhocHuddleWindow : Window
    {
        private MainFrame MainFrameControl;

        public AdhocHuddleWindow(MainFrame mainFrame)
        {
            InitializeComponent();
            MainFrameControl = mainFrame;
            // Only rows with chatconversation_type 'chat' are listed, sorted by screen name.
            lstColleagues.ItemsSource = new DataView(mainFrame.chatColleaguesListControl.chatColleagueMasterList, "chatconversation_type='chat'", "chatScreenname ASC", DataViewRowState.CurrentRows);
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Each selected ID is quoted and comma-joined: IDs 12 and 40 give "12","40" with the
            // quotes.
            string ids = string.Join(",", lstColleagues.SelectedItems.Cast<DataRowView>().Select(row => "\"" + row["chatColleagueID"] + "\""));
            string name = txtHuddleName.Text.Trim();
            if (ids == string.Empty)
            {
                tblkMessage.Text = "Choose at least one colleague.";
                return;
            }
            // Disabled so a second request cannot start before this one answers.
            btnStart.IsEnabled = false;
            tblkMessage.Text = "Starting...";
            // Read on the UI thread before the worker starts.
            string url = MainFrameControl.CurrentSite.URL;
            new Thread(() =>
            {
                string link = string.Empty, error = string.Empty;
                try
                {
                    FenroDorJsonConnector connector = new FenroDorJsonConnector(url);
                    DataSet ds = connector.GetDataSetFromJSON(connector.StartHuddleConversation(ids, name));
                    if (ds != null && ds.Tables["error"] != null)
                    {
                        error = ds.Tables["error"].Rows[0]["message"].ToString();
                    }
                    else if (ds != null)
                    {
                        // The first non-empty value in row 0 of any column whose lower-cased name
                        // contains "url", taken over the tables in order.
                        link = ds.Tables.Cast<DataTable>().SelectMany(t => t.Columns.Cast<DataColumn>().Where(c => c.ColumnName.ToLower().Contains("url") && t.Rows.Count > 0)
                            .Select(c => t.Rows[0][c].ToString())).FirstOrDefault(v => v != string.Empty) ?? string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("AdhocHuddleWindow StartHuddle " + ex.Message, LoggingLevel.Error);
                }
                // Controls are touched only through the dispatcher because this runs on the worker
                // thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnStart.IsEnabled = true;
                    // A failure with neither link nor server message shows the generic text.
                    tblkMessage.Text = link == string.Empty ? (error == string.Empty ? "The huddle could not be started." : error) : string.Empty;
                    if (link != string.Empty)
                    {
                        System.Diagnostics.Process.Start(link);
                        Close();
                    }
                }));
            }).Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Drops the main frame's reference to this window.
            MainFrameControl.adhocHuddleWindow = null;
        }
    }
}
