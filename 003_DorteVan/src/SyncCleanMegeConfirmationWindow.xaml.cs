using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Asks what to do with local folders that already exist when they are added to sync.
    /// syncOptionSelected: -1 cancel, 0 clean merge (the local folders go to the Recycle Bin),
    /// 1 keep them.
    /// </summary>
    public partial class SyncCleanMegeConfirmationWindow : Window
    {
        public int syncOptionSelected = -1;

        public SyncCleanMegeConfirmationWindow()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            syncOptionSelected = rdbCleanMerge.IsChecked == true ? 0 : 1;
            Close();
        }
    }
}
