using SeldaTra;
using System;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Shown when the server reports a suspended domain or a deactivated user. Upgrade opens the
    /// upgrade URL the server sent; closing clears the frame's reference so it can show again.
    /// </summary>
    public partial class SuspendedAccountScreen : Window
    {
        private MainFrame MainFrameControl;

        public SuspendedAccountScreen(MainFrame mainFrame)
        {
            InitializeComponent();
            MainFrameControl = mainFrame;
            if (mainFrame.mainApplicationWindowObject != null && mainFrame.mainApplicationWindowObject.IsVisible)
            {
                Owner = mainFrame.mainApplicationWindowObject;
            }
            btnUpgrade.Visibility = string.IsNullOrEmpty(Constants.ACCOUNTUPGRADEURL) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                new SecurityLevelInfo(MainFrameControl, Constants.ACCOUNTUPGRADEURL, true);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SuspendedAccountScreen btnUpgrade_Click " + ex.Message, LoggingLevel.Error);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainFrameControl.suspendedAccountScreen = null;
        }
    }
}
