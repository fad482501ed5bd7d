using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Header of a conversation's tab in the tabbed chat window: the picture (or initials), the
    /// presence of a one-to-one chat and the count of unread messages.
    /// </summary>
    public partial class TabScreenHeader : UserControl
    {
        public TabScreenHeader()
        {
            InitializeComponent();
        }

        public void SetChatUnreadCount(int pintCount)
        {
            txtUnreadCount.Text = pintCount > 99 ? "99+" : pintCount.ToString();
            brdUnreadCount.Visibility = pintCount > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>A group has no presence: the status image is hidden.</summary>
        public void SetGroupSettings()
        {
            imgStatus.Visibility = Visibility.Collapsed;
        }
    }
}
