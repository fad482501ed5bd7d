/*
 * The settings window. Loaded fills the controls from the local user configuration and then asks
 * the server for reminder settings. Closing saves reminder and notification settings through
 * PreferencesHelper, writes the local configuration and clears UC_HeaderTabs.preferenceWindow.
 * Sync, secondary notifications, upgrade checks and log mailing call into MainFrameControl, which
 * must be assigned before the window loads. The frame reports the end of a sync unlink by calling
 * UpdateUI and reports a sync link through OnCallLinkSyncApiSyncSetupResponse.
 */
using DorteVan.WPFWindow;
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// The settings window of the header menu. Notification and reminder settings are read from
    /// and saved to the server through PreferencesHelper; sync, upgrade and logs go to the frame.
    /// </summary>
    public partial class FenroDorPreferencesWindow : Window
    {
        public MainFrame MainFrameControl;
        private PreferencesHelper preferencesHelper;

        public FenroDorPreferencesWindow()
        {
            InitializeComponent();
            // The helper is handed this window and reads and writes its controls.
            preferencesHelper = new PreferencesHelper(this);
        }

        public FenroDorPreferencesWindow(string strTabName) : this()
        {
            SetTab(strTabName);
        }

        /// <summary>
        /// Selects the tab whose name or header is strTabName; an unknown name keeps the first.
        /// </summary>
        public void SetTab(string strTabName)
        {
            foreach (TabItem tab in tabPreferences.Items)
            {
                // The match ignores case and checks both Name and Header. Every match is selected,
                // so if several match, the last one stays selected.
                if (tab.Name.Equals(strTabName, StringComparison.OrdinalIgnoreCase) || tab.Header.ToString().Equals(strTabName, StringComparison.OrdinalIgnoreCase))
                {
                    tab.IsSelected = true;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Local values are shown first and the server fetch comes last. An exception is
                // logged and the window still opens.
                preferencesHelper.SetNotifySettings(DocUserConfig.document.NewFeedSetting ?? string.Empty);
                chkEnableReminder.IsChecked = DocUserConfig.document.Reminder_Enable_Notification;
                chkReminderPlaySound.IsChecked = DocUserConfig.document.Reminder_Enable_Sound;
                cmbReminderSound.SelectedIndex = DocUserConfig.document.Reminder_Sound;
                SetSecondaryPushText();
                UpdateUI();
                preferencesHelper.GetReminderSetting_FromServer();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorPreferencesWindow Window_Loaded Ex_::" + ex.Message);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The two server saves run before the local configuration file is written. A
                // failure is logged and the window still closes.
                preferencesHelper.SaveReminderSettings();
                preferencesHelper.SaveNotifySettings();
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorPreferencesWindow Window_Closing Ex_::" + ex.Message);
            }
            // Runs even when saving failed, so the header never keeps a reference to a closed
            // window.
            UC_HeaderTabs.preferenceWindow = null;
        }

        private void SetSecondaryPushText()
        {
            // The text offers the opposite of the current state: "Off" while desktop push is on.
            tblkChkSecPush.Text = string.Format("Turn {0} Secondary notifications", MainFrameControl.NotificationControl.bln_push_on_desktop ? "Off" : "On");
        }

        private void btnSecondaryPush_Click(object sender, RoutedEventArgs e)
        {
            // Asks the frame for the opposite of the current setting.
            MainFrameControl.setPushOnDesktopFeedNotificationSetting(!MainFrameControl.NotificationControl.bln_push_on_desktop);
        }

        /// <summary>
        /// Shows the sync button for the current state: unlink when sync is set up, else set up.
        /// </summary>
        public void UpdateUI()
        {
            // This also ends the busy state that the unlink path starts.
            syncProgressBar.Visibility = Visibility.Collapsed;
            btnSetupSync.Visibility = Visibility.Visible;
            btnSetupSync.Content = MainFrame.isFenroDorSyncConfigured ? "Unlink this computer" : "Set up sync";
        }

        private void btnSetupSync_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainFrame.isFenroDorSyncConfigured)
                {
                    // The button stays hidden behind the progress bar until the frame, which is
                    // given this window, calls UpdateUI.
                    btnSetupSync.Visibility = Visibility.Collapsed;
                    syncProgressBar.Visibility = Visibility.Visible;
                    MainFrameControl.callUnlinkSyncAPIandUpdateUI(this);
                }
                else
                {
                    // ShowDialog blocks until setup closes, so the UpdateUI that follows sees the
                    // new sync state.
                    new FenroDorSyncSetupWindow(MainFrameControl) { Owner = this }.ShowDialog();
                    UpdateUI();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorPreferencesWindow btnSetupSync_Click Ex_::" + ex.Message);
            }
        }

        /// <summary>
        /// The link reply of the sync setup comes here while this window is open; the summary
        /// control handles it and the sync button is refreshed.
        /// </summary>
        public void OnCallLinkSyncApiSyncSetupResponse(object sender)
        {
            // Handled on the caller's thread; only the button refresh is moved to the UI thread.
            MainFrameControl.fileSyncControl.OnCallLinkSyncApiSyncSetupResponse_summaryCustomize(sender);
            Dispatcher.BeginInvoke(new Action(UpdateUI));
        }

        private void btnCheckUpgrade_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.chkversionforfenrodor(btnCheckUpgrade, this, true);
        }

        private void btnEmailLog_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled and progress is shown while the frame builds the log zip.
            // Nothing in this window re-enables them.
            btnEmailLog.IsEnabled = false;
            emailProgressBar.Visibility = Visibility.Visible;
            MainFrameControl.CreateLogFilesZIP();
        }
    }
}
