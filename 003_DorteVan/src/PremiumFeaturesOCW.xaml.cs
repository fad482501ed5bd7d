using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DorteVan.WPFWindow;

namespace DorteVan
{
    /// <summary>
    /// Lists what the paid plans add. MainFrame reuses one instance, so closing only hides it.
    /// </summary>
    public partial class PremiumFeaturesOCW : Window, IPremiumFeatures
    {
        private MainFrame mainFrame;

        public PremiumFeaturesOCW(MainFrame mainFrame)
        {
            InitializeComponent();
            this.mainFrame = mainFrame;
        }

        /// <summary>
        /// Selects the tab whose Tag is the given name; an unknown or empty name selects the first.
        /// </summary>
        public void SetSelectedTab(string selectedTab)
        {
            tabFeatures.SelectedIndex = 0;
            foreach (TabItem tab in tabFeatures.Items)
            {
                if ((string)tab.Tag == selectedTab)
                {
                    tabFeatures.SelectedItem = tab;
                }
            }
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            mainFrame.headertabUserControl.mnuUpgradeNow_Click(null, null);
            Hide();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
