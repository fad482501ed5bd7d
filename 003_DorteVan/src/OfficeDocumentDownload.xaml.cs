/*
 * Downloads one document on a background worker, then opens it with its associated program and
 * closes the window. The caller fills the document fields through setDocumentDetails before the
 * window loads. Window_Loaded then builds the local path from the download folder and the document
 * name and starts the worker. The worker's progress drives the bar, and its completion handler
 * either opens the file or shows the failure. Cancel stops the worker and closes the window at
 * once.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Downloads a document from its short URL into the download folder and opens it in its Office
    /// program, where the plugin uploads its saved versions.
    /// </summary>
    public partial class OfficeDocumentDownload : Window
    {
        private MainFrame mainFrame;
        private string mstrDocumentID;
        private string mstrDocumentName;
        private string mstrShortURL;
        private BackgroundWorker mobjBackgroundWorker;

        public OfficeDocumentDownload(MainFrame mainFrame)
        {
            InitializeComponent();
            this.mainFrame = mainFrame;
        }

        /// <summary>
        /// Must run before the window is shown, because Window_Loaded combines mstrDocumentName
        /// with the download folder.
        /// </summary>
        public void setDocumentDetails(string pstrDocumentID, string pstrDocumentName, string pstrShortURL)
        {
            mstrDocumentID = pstrDocumentID;
            mstrDocumentName = pstrDocumentName;
            mstrShortURL = pstrShortURL;
            txtStatus.Text = "Downloading " + pstrDocumentName + "...";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string localPath = Path.Combine(mainFrame.downloadDefaultPath, mstrDocumentName);
            string result = null;
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            // This runs off the UI thread, so an exception here, including one from creating the
            // folder, reaches RunWorkerCompleted as args.Error.
            mobjBackgroundWorker.DoWork += delegate
            {
                Directory.CreateDirectory(mainFrame.downloadDefaultPath);
                int versionNo;
                result = new FenroDorJsonConnector(mainFrame.CurrentSite.URL).DownloadFile(mstrShortURL, localPath, out versionNo, ref mobjBackgroundWorker);
            };
            // Reported percentages above 100 are clamped, so a report of 130 shows as 100.
            mobjBackgroundWorker.ProgressChanged += (s, args) => prgDownload.Value = Math.Min(args.ProgressPercentage, 100);
            mobjBackgroundWorker.RunWorkerCompleted += (s, args) =>
            {
                // A cancelled download opens nothing and leaves the UI alone, since
                // btnCancel_Click has already closed the window.
                if (args.Cancelled || mobjBackgroundWorker.CancellationPending)
                {
                    return;
                }
                // Success needs all three conditions: no exception, a null or empty result from
                // DownloadFile, and the file present on disk. Any non-empty result is treated as
                // error text and shown after the fixed message.
                if (args.Error == null && string.IsNullOrEmpty(result) && File.Exists(localPath))
                {
                    Helper.StartProcess(localPath, "", false, false);
                    Close();
                }
                else
                {
                    Helper.WriteToLogFile("OfficeDocumentDownload " + mstrDocumentID + " Ex_::" + (args.Error != null ? args.Error.Message : result), LoggingLevel.Error, null, true);
                    txtStatus.Text = "The document could not be downloaded. " + result;
                    btnCancel.Content = "Close";
                }
            };
            mobjBackgroundWorker.RunWorkerAsync();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (mobjBackgroundWorker != null && mobjBackgroundWorker.IsBusy)
            {
                mobjBackgroundWorker.CancelAsync();
            }
            Close();
        }
    }
}
