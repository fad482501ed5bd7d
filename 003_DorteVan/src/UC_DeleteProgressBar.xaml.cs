using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Running bar shown in the main frame while files are deleted.
    /// </summary>
    public partial class UC_DeleteProgressBar : UserControl
    {
        public MainFrame MainFrameControl { get; set; }

        public UC_DeleteProgressBar()
        {
            InitializeComponent();
        }
    }
}
