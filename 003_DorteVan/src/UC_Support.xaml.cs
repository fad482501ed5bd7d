/*
 * Handles the support menu on a user control. Presses on the chat panel or the help button open
 * the optionmenu_support submenu, and its items pass work to other parts of the application
 * through the MainFrameControl reference that the host sets. Contact support goes to the header
 * tab control, and log sending goes to SendLogToHub, with the login fields when a user is logged
 * in. Live support opens a SecurityLevelInfo window. Border hover handlers swap between light grey
 * and white, and most handlers log exceptions instead of letting them escape.
 */
using DorteVan.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SeldaTra;
namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_Support.xaml
    /// </summary>
    public partial class UC_Support : UserControl
    {
        /// <summary>
        /// Set by the host after construction. The handlers reach the header tab, the login control
        /// and the chat window through it, and some of them read it without a null check.
        /// </summary>
        public MainFrame MainFrameControl;
        public UC_Support()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the support submenu when the online chat panel is pressed; any failure is written
        /// to the log file at error level.
        /// </summary>
        private void stckBtnOnlineChat_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                optionmenu_support.IsSubmenuOpen = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login.cs  stckBtnOnlineChat_MouseLeftButtonDown Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Reuses the header tab control's contact-support handler, passing null sender and
        /// arguments. Does nothing when the main frame or its header tab has not been set.
        /// </summary>
        private void mnuContactSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainFrameControl != null && MainFrameControl.headertabUserControl != null)
                {
                    MainFrameControl.headertabUserControl.mnuContactSupport_Click(null, null);
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("OC_Login.cs  mnuContactSupport_Click Ex_" + ex.Message, LoggingLevel.Error);

            }
        }

        /// <summary>
        /// Shared hover handler: only a Border sender is recoloured, to the opaque light grey
        /// #FFD6D6D6, and MouseLeave puts the background back to white.
        /// </summary>
        private void brdSupport_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                var activeSvc = sender as Border;
                if (activeSvc != null)
                {
                    activeSvc.Background = new SolidColorBrush(Helper.returnBrushColor("#FFD6D6D6"));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login.cs  brdSupport_MouseEnter Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void brdSupport_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {

                var activeSvc = sender as Border;
                if (activeSvc != null)
                {
                    activeSvc.Background = Brushes.White;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login.cs  brdSupport_MouseLeave Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        public void mnuEmailSyncLogs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When loggedInState is 1, the domain URL and login ID currently typed in the
                // login control are sent with the logs; otherwise both are empty strings. This
                // branch requires MainFrameControl and its loginUserControl to be set.
                if (Constants.loggedInState == 1)
                {
                    string loginStampedURL = MainFrameControl.loginUserControl.txtDomainURL.Text;
                    string loginID = MainFrameControl.loginUserControl.txtLoginID.Text;
                    SendLogToHub.CreateLogs(loginStampedURL, loginID, false, MainFrameControl);
                }
                else
                {
                    SendLogToHub.CreateLogs("", "", false, MainFrameControl);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("mnuEmailSyncLogs_Click ex_1::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        private void mnuOnlineHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the fixed help page in the default browser; unlike the other menu handlers,
            // this call is not wrapped in a try block.
            SeldaTra.Helper.LaunchURLInDefaultBrowser("http://support.example/help/");
        }

        private void mnuLiveSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds a SecurityLevelInfo from the main frame, the "/live_chat" path and the
                // "Live Chat" title, then calls Show on it.
                SecurityLevelInfo objSecInfo = new SecurityLevelInfo(this.MainFrameControl, "/live_chat", "Live Chat");
                objSecInfo.Show();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("mnuLiveSupport_Click ex_1::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void btnHelpUp_Click(object sender, RoutedEventArgs e)
        {
            // Has the same effect as pressing the chat panel: the support submenu is opened.
            optionmenu_support.IsSubmenuOpen = true;
        }     

    }
}
