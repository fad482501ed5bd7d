using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Tells that File Explorer will not show sync status icons because their handler is not
    /// registered on this computer. pstrMessage, when not empty, replaces the default text.
    /// </summary>
    public partial class IconHandlerWindow : Window
    {
        public IconHandlerWindow(MainFrame pobjMainFrame, string pstrMessage)
        {
            InitializeComponent();
            Owner = Window.GetWindow(pobjMainFrame);
            txtMessage.Text = string.IsNullOrEmpty(pstrMessage)
                ? "The sync status icons are not installed on this computer, so File Explorer cannot show which files are synced. Please reinstall Office Chat as an administrator to add them."
                : pstrMessage;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
