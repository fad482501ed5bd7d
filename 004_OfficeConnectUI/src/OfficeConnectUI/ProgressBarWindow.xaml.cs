using System.ComponentModel;
using System.Windows;

namespace OfficeConnectUI
{
    /// <summary>
    /// Shows the progress of an upload or download; it closes only once IsCloseEnable is set, or by
    /// its Cancel button.
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        public bool IsCloseEnable;

        public ProgressBarWindow(bool pblnIsUpload)
        {
            InitializeComponent();
            Title = pblnIsUpload ? "Uploading" : "Downloading";
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = !IsCloseEnable;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            IsCloseEnable = true;
            Close();
        }
    }
}
