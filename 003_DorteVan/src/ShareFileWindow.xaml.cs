using System;
using System.Windows;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Shows a file's share link to copy; a file that is also in the local sync folder can be
    /// opened from here. The relative path arrives escaped, relative to the sync folder.
    /// </summary>
    public partial class ShareFileWindow : Window
    {
        private string mstrLocalPath;

        public ShareFileWindow(MainFrame mainFrame, string pstrFileID, string pstrFileName, string pstrShareLink, bool pblnFileExists, string pstrRelativePath)
        {
            InitializeComponent();
            txtFileName.Text = pstrFileName;
            txtShareLink.Text = pstrShareLink;
            mstrLocalPath = Constants.FENRODORSYNCFOLDERPATH + Uri.UnescapeDataString(pstrRelativePath).Replace('/', '\\');
            btnOpenFile.Visibility = pblnFileExists ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnCopyLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText(txtShareLink.Text);
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShareFileWindow btnCopyLink_Click Ex_::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            Helper.StartProcess(mstrLocalPath, "", false, false);
        }
    }
}
