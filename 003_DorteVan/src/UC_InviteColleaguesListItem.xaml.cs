/*
 * A list item with a share button. Hovering the button swaps its text color between a fixed color
 * and white. Clicking it runs the main frame's invite-colleagues menu handler, as if that menu
 * item had been chosen. The owner must set MainFrameControl before the button is clicked.
 */
using DorteVan;
using SeldaTra;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_InviteColleaguesListItem.xaml
    /// </summary>
    public partial class UC_InviteColleaguesListItem : System.Windows.Controls.UserControl
    {
        private MainFrame mobjMainFrameControl;
        /// <summary>
        /// One converter is reused for every hover, so none is created per event.
        /// </summary>
        private System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
        public MainFrame MainFrameControl
        {
            get
            {
                return mobjMainFrameControl;
            }
            set
            {
                mobjMainFrameControl = value;
            }
        }

        public UC_InviteColleaguesListItem()
        {
            this.InitializeComponent();
        }

        private void btnShareMessage_MouseEnter(object sender, MouseEventArgs e)
        {
            btnShareMessage.Foreground = (Brush)bc.ConvertFrom("#FF432C7E");
        }

        private void btnShareMessage_MouseLeave(object sender, MouseEventArgs e)
        {
            btnShareMessage.Foreground = Brushes.White;
        }

        private void btnShareMessage_Click(object sender, RoutedEventArgs e)
        {
            // Null sender and event args are passed because no menu event actually fired. A null
            // MainFrameControl throws here.
            MainFrameControl.chatAddMenuBar.mnuInviteColleagues_Click(null, null);
        }
    }
}
