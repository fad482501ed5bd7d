using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Progress bar of a file upload, download or new version in the main frame; the main frame
    /// sets Maximum and Value of prgBarStatus1.
    /// </summary>
    public partial class UC_FileStatusBar : UserControl
    {
        public MainFrame MainFrameControl { get; set; }

        public UC_FileStatusBar()
        {
            InitializeComponent();
        }
    }
}
