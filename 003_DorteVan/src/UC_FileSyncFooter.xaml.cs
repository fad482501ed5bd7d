/*
 * Handles the footer links of the sync view. They open the local sync folder, open the server's
 * document page in the browser or start the client application when the user is not logged in, and
 * show a modal sync history window. The server link is underlined while the pointer is over it.
 * Server and history actions depend on MainFrameControl, which must be assigned before those links
 * are used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeldaTra;
using System.Diagnostics;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_FileSyncFooter.xaml
    /// </summary>
    public partial class UC_FileSyncFooter : UserControl
    {
        #region Private fields...

        MainFrame mobjMainFrameControl;

        #endregion

        #region Public properties

        public MainFrame MainFrameControl
        {
            get
            {
                return mobjMainFrameControl;
            }
            set
            {
                mobjMainFrameControl = value;
            }
        }
        #endregion




        public UC_FileSyncFooter()
        {
            InitializeComponent();
        }

        private void FenroDorSyncFolder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Helper.StartProcess(Constants.FENRODORSYNCFOLDERPATH, string.Empty, false, false);
        }

        private void FenroDorSyncServer_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                StackPanel stkpnl = sender as StackPanel;
                // Expects the sender to be a StackPanel whose second child is the link TextBlock.
                // Any other layout throws, and the error is logged instead of propagated.
                TextBlock tblk = (TextBlock)stkpnl.Children[1];
                tblk.TextDecorations = TextDecorations.Underline;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs FenroDorSyncServer_MouseEnter :: " + ex.Message, LoggingLevel.ERROR, null);
            }

        }

        private void FenroDorSyncServer_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                StackPanel stkpnl = sender as StackPanel;
                TextBlock tblk = (TextBlock)stkpnl.Children[1];
                // Setting the decorations to null removes the underline added on mouse enter.
                tblk.TextDecorations = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs FenroDorSyncServer_MouseLeave :: " + ex.Message, LoggingLevel.ERROR, null);
            }

        }

        private void FenroDorSyncServer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a logged-in user has a current site whose URL can be opened; otherwise the
                // client application is started instead.
                if (Constants.loggedInState == (int)MangoUtilConstants.LoggedInState.Loggedin)
                {
                    string siteUrl = this.MainFrameControl.CurrentSite.URL;
                    if (!siteUrl.StartsWith("http"))
                    {
                        siteUrl = "https://" + siteUrl;
                    }

                    System.Diagnostics.ProcessStartInfo _udPP = new ProcessStartInfo()
                    {
                        FileName = string.Format("{0}/user/document", siteUrl)
                    };
                    // A failed launch is logged under its own tag, so the outer catch reports only
                    // earlier failures, such as a missing frame or site.
                    try
                    {

                        System.Diagnostics.Process.Start(_udPP);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("FenroDorSyncServer_MouseLeftButtonUp ex_1::" + ex.Message, LoggingLevel.ERROR, null);
                    }
                }
                else
                {
                    Helper.launchFenroDorClientApplication();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs FenroDorSyncServer_MouseLeftButtonUp :: " + ex.Message, LoggingLevel.ERROR, null);
            }
        }

        private void ShowHistory_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The history window is given the same frame this footer uses.
            SyncSummaryHistoryWindow historyDisplay = new SyncSummaryHistoryWindow(MainFrameControl);
            // ShowDialog blocks here until the history window is closed.
            historyDisplay.ShowDialog();
        }
    }
}
