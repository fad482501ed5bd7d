/*
 * Shows a window laid out in XAML whose only code-behind behaviour is closing itself when its
 * close button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UploadFileInfoWindow.xaml
    /// </summary>
    public partial class UploadFileInfoWindow : Window
    {
        public UploadFileInfoWindow()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
