/*
 * Code-behind for a prompt about an untrusted network connection, shown in the main window through
 * its untrustNetwork element. Declining only hides that element. Allowing saves
 * AllowUntrustNetwork to the user config, then refreshes the chat inbox and logs an analytics
 * event when logged in, and finally hides the element the same way.
 */
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_Untrust.xaml
    /// </summary>
    public partial class UC_Untrust : UserControl
    {
        /// <summary>
        /// Set by the owner after construction; while null, both clicks leave the prompt visible.
        /// </summary>
        private MainFrame mobjMainFrameControl = null;
        public MainFrame MainFrameControl { get { return mobjMainFrameControl; } set { mobjMainFrameControl = value; } }
       
        public UC_Untrust()
        {
            InitializeComponent();
        }
        private void UnallowClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mobjMainFrameControl != null)
                {
                    mobjMainFrameControl.untrustNetwork.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper UnallowClick = " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }
        private void Allow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SeldaTra.DocUserConfig.document.AllowUntrustNetwork = true;
                SeldaTra.DocUserConfig.SaveUserDocumentConfig();
                // loggedInState 1 gates the inbox refresh and the analytics event; the saved
                // setting persists regardless.
                if (SeldaTra.Constants.loggedInState == 1)
                {
                    if (mobjMainFrameControl != null && mobjMainFrameControl.headertabUserControl != null)
                    {
                        mobjMainFrameControl.SilentRefreshChatInbox();
                    }
                    GoogleAnalyticsLogger.LogEvent("Untrust", "Allow Untrust Connection", null); 
                }
                // Reuses the decline handler with null arguments to hide the prompt.
                UnallowClick(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper Allow_Click = " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }
        /// <summary>
        /// Hovering swaps the Allow button between two ARGB colours, and MouseLeave restores the
        /// first.
        /// </summary>
        private void Allow_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                Allow.Background = new SolidColorBrush(Helper.returnBrushColor("#FFEA5A4D"));


            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper Allow_MouseEnter = " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        private void Allow_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                Allow.Background = new SolidColorBrush(Helper.returnBrushColor("#FFDB4437"));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper Allow_MouseLeave = " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }
    }
}
