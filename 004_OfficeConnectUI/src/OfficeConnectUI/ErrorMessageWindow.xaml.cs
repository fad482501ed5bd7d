using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;

namespace OfficeConnectUI
{
    /// <summary>
    /// Shows a message with an icon of its kind ("ERROR", "WARNING", else information) and an OK button.
    /// </summary>
    public partial class ErrorMessageWindow : Window
    {
        public ErrorMessageWindow()
        {
            InitializeComponent();
        }

        public string ErrorMessage
        {
            get { return txtMessage.Text; }
            set { txtMessage.Text = value; }
        }

        public void SetImageProperty(string pstrKind)
        {
            Icon lobjIcon = pstrKind == "ERROR" ? SystemIcons.Error : pstrKind == "WARNING" ? SystemIcons.Warning : SystemIcons.Information;
            imgIcon.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(lobjIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
