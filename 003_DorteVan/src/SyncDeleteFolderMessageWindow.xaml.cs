using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Confirms removing folders from sync; confirmDeleteFiles tells the answer.
    /// </summary>
    public partial class SyncDeleteFolderMessageWindow : Window
    {
        public bool confirmDeleteFiles = false;

        public SyncDeleteFolderMessageWindow()
        {
            InitializeComponent();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            confirmDeleteFiles = true;
            Close();
        }
    }
}
