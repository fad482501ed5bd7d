using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Progress of a file upload, download or new version in the main frame: the main frame sets
    /// prgBarStatus1 and the transferred/total text in txtStatus.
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
