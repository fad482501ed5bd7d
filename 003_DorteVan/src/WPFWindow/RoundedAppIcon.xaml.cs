/*
 * Shows a small icon window whose click, or a press of 1, opens a share popup to the left of the
 * image with two actions for one document. One action opens the document's info through
 * MainFrameControl. The other copies docShortURL to the clipboard and shows a confirmation popup
 * in the same place. The caller fills the public doc fields and MainFrameControl before these
 * actions are used.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for RoundedAppIcon.xaml
    /// </summary>
    public partial class RoundedAppIcon : Window
    {
        /// <summary>
        /// Optional; when null, the file-history action only closes the popups.
        /// </summary>
        public MainFrame MainFrameControl;
        public string docID = string.Empty;
        public string docMlink = string.Empty;
        public string docShortURL = string.Empty;
        public string docPublicURL = string.Empty;
        public string docFileName = string.Empty;
        
        public RoundedAppIcon()
        {
            InitializeComponent();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Both the main-row and keypad 1 keys open the share popup 40 units up and 10 left of
            // the image; any other key closes both popups.
            if (e.Key == Key.D1 || e.Key == Key.NumPad1)
            {
                MessagePopup.IsOpen = false;
                SharePopupUI.PlacementTarget = gridImage;
                SharePopupUI.Placement = PlacementMode.Left;
                SharePopupUI.VerticalOffset = -40;
                SharePopupUI.HorizontalOffset = -10;
                SharePopupUI.IsOpen = true;
                e.Handled = true;
            }
            else
            {
                SharePopupUI.IsOpen = false;
                MessagePopup.IsOpen = false;
            }
        }

        private void shareUIViewFileHistory_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SharePopupUI.IsOpen = false;
            MessagePopup.IsOpen = false;
            if (MainFrameControl != null)
            {
                MainFrameControl.CallDocumentInfofromOfficePlugin(docID, docFileName);
            }
            e.Handled = true;
        }

        private void shareUshareLink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Copies docShortURL, which stays an empty string until the caller sets it.
            System.Windows.Clipboard.SetDataObject(this.docShortURL);
            tblkMessage.Text = "Link copied to clipboard";
            MessagePopup.PlacementTarget = gridImage;
            MessagePopup.Placement = PlacementMode.Left;
            MessagePopup.HorizontalOffset = -10;
            SharePopupUI.IsOpen = false;
            MessagePopup.IsOpen = true;
            e.Handled = true;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MessagePopup.IsOpen = false;
            SharePopupUI.PlacementTarget = gridImage;
            SharePopupUI.Placement = PlacementMode.Left;
            SharePopupUI.VerticalOffset = -40;
            SharePopupUI.HorizontalOffset = -10;
            SharePopupUI.IsOpen = true;
            // Handled stops the click from going further once the share popup is open, as with the
            // 1 key.
            e.Handled = true;
        }
    }
}
