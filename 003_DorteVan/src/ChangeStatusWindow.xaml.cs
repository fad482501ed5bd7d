/*
 * Shows the current status text selected for replacement and saves it through the main frame only
 * when it has changed.
 */
using System;
using System.Windows;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Edits the signed-in user's custom status text.
    /// </summary>
    public partial class ChangeStatusWindow : Window
    {
        private MainFrame mainFrame;

        public ChangeStatusWindow(string pstrCurrentStatus, MainFrame mainFrame)
        {
            InitializeComponent();
            this.mainFrame = mainFrame;
            txtStatus.Text = pstrCurrentStatus;
            txtStatus.SelectAll();
            txtStatus.Focus();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strNewStatus = txtStatus.Text.Trim();
                // The shared constant holds the last status saved, so an unchanged text makes no
                // call.
                if (strNewStatus != Constants.STR_CUSTOMSTATUS_TEXT)
                {
                    mainFrame.SetCustomStatus(strNewStatus);
                    Constants.STR_CUSTOMSTATUS_TEXT = strNewStatus;
                }
                Close();
            }
            catch (Exception ex)
            {
                // On an exception the window stays open, and the error is logged.
                Helper.WriteToLogFile("ChangeStatusWindow btnSave_Click Ex_::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
    }
}
