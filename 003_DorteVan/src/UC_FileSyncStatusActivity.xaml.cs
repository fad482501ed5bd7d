using System;
using System.Windows;
using System.Windows.Controls;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Sync state line of the sync tab: icon, status, progress, the last sync or pause time and
    /// the pause checkbox. Checking or clearing the box pauses or resumes sync through the main
    /// window's Pause/Resume menu; ignoreSyncStatus lets the next change of the box pass unheeded.
    /// </summary>
    public partial class UC_FileSyncStatusActivity : UserControl
    {
        public MainFrame MainFrameControl { get; set; }
        public bool ignoreSyncStatus = false;

        public UC_FileSyncStatusActivity()
        {
            InitializeComponent();
        }

        private void ChkPauseButton_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ignoreSyncStatus)
                {
                    ignoreSyncStatus = false;
                    return;
                }
                // The menu sets the box to the new state itself, so only a box that disagrees
                // with the window's pause flag starts a pause or resume.
                if ((ChkPauseButton.IsChecked == true) != MainFrameControl.mainApplicationWindowObject.pause)
                {
                    MainFrameControl.mainApplicationWindowObject.mnuSyncSummary_Pause_Resume_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncStatusActivity ChkPauseButton_Changed " + ex.Message, LoggingLevel.Error, null, false);
            }
        }

        public void setLastSyncTimeToHeader()
        {
            SetTimeText("Last synced ", MainFrame.lastSyncFileTime);
        }

        public void setPauseSyncTimeToHeader()
        {
            SetTimeText("Paused ", MainFrame.pauseSyncTime);
        }

        /// <summary>
        /// pstrTicks holds DateTime ticks as text; an empty value clears the line.
        /// </summary>
        private void SetTimeText(string pstrPrefix, string pstrTicks)
        {
            try
            {
                if (string.IsNullOrEmpty(pstrTicks))
                {
                    lblLastSyncTime.Text = string.Empty;
                    return;
                }
                lblLastSyncTime.Text = pstrPrefix + MainFrameControl.fileSyncControl.GetFormattedTime(new DateTime(Convert.ToInt64(pstrTicks)));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncStatusActivity SetTimeText " + ex.Message, LoggingLevel.Error, null, false);
            }
        }
    }
}
