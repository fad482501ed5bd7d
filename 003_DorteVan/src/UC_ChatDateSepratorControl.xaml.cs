using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// The day line between messages; tblkActualDate keeps the full date for copied chats.
    /// </summary>
    public partial class UC_ChatDateSepratorControl : UserControl
    {
        public UC_ChatDateSepratorControl()
        {
            InitializeComponent();
        }
    }
}
