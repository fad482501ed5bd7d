using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Edits the custom status text, which the frame sends with the current presence.
    /// </summary>
    public partial class ChangeStatusWindow : Window
    {
        private MainFrame MainFrameControl;

        public ChangeStatusWindow(string currentStatus, MainFrame mainFrame)
        {
            InitializeComponent();
            MainFrameControl = mainFrame;
            txtStatus.Text = currentStatus;
            Owner = mainFrame.mainApplicationWindowObject;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.SetCustomStatus(txtStatus.Text);
            Close();
        }
    }
}
