/*
 * Asks the user whether to turn on voice notification popups. Enabling sets all three popup flags
 * in DocUserConfig, saves them, and closes the window. The hover handlers swap the enable button's
 * text colour between black and white.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for VoiceNotificationConfirmationWindow.xaml
    /// </summary>
    public partial class VoiceNotificationConfirmationWindow : Window
    {
        MainFrame mainFrame;

        public VoiceNotificationConfirmationWindow(MainFrame mainFrame)
        {
            InitializeComponent();
            this.mainFrame = mainFrame;
        }

        private void btnEnable_Click(object sender, RoutedEventArgs e)
        {
            // All three message kinds are switched on together, and there is no per-kind choice in
            // this window.
            DocUserConfig.document.voicenotificationpopupForPrivateMessage = true;
            DocUserConfig.document.voicenotificationpopupForPrivateChatMessage = true;
            DocUserConfig.document.voicenotificationpopupForTeamChatMessage = true;
            // Saves the settings before closing so the flags persist even though the window is
            // dismissed right after.
            DocUserConfig.SaveUserDocumentConfig();
            // Reuses the cancel handler just to close the window; the null arguments are never
            // read.
            Button_Click(null, null);
        }

        private void btnEnable_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // Black on hover, restored to white on MouseLeave below.
                this.btnEnable.Foreground = System.Windows.Media.Brushes.Black;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("VoiceNotificationConfirmationWindow.cs btnEnable_MouseEnter = " + ex.Message);
            }
        }

        private void btnEnable_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                this.btnEnable.Foreground = System.Windows.Media.Brushes.White;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("VoiceNotificationConfirmationWindow.cs btnEnable_MouseLeave = " + ex.Message);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("VoiceNotificationConfirmationWindow.cs Cancel_Click = " + ex.Message);
            }
        }
    }
}
