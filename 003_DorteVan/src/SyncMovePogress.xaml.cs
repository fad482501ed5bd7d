using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Progress of moving the sync folder to a new place: the mover sets prgBarStatus1.Value and
    /// the text per copied file.
    /// </summary>
    public partial class SyncMovePogress : Window
    {
        private readonly int mintTotalFiles;

        public SyncMovePogress(int pintTotalFiles)
        {
            InitializeComponent();
            mintTotalFiles = pintTotalFiles;
            prgBarStatus1.Maximum = pintTotalFiles;
            SetText("0", false);
        }

        /// <summary>
        /// pblnCleanup tells that every file is copied and the old folder is being removed.
        /// </summary>
        public void SetText(string pstrCount, bool pblnCleanup)
        {
            txtStatus.Text = pblnCleanup ? "Moved " + pstrCount + " files. Cleaning up the old folder..."
                                         : "Moving file " + pstrCount + " of " + mintTotalFiles + "...";
        }
    }
}
