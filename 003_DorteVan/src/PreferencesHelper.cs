/*
 * Keeps the reminder and desktop-notification controls of the preferences window in step with the
 * shared user config and a remote server. Loading fetches the settings on a background thread and
 * hands each value back to the window's dispatcher, which updates the controls and the config.
 * Saving reads the controls on the calling thread and writes the config. It then contacts the
 * server on a new background thread, and only when the value differs from the config. Every
 * network call builds its own connector from the current site URL.
 */
using SeldaTra;
using System;

namespace DorteVan
{
    public class PreferencesHelper
    {
        /// <summary>
        /// Window whose controls are read and written and whose dispatcher runs every control
        /// update.
        /// </summary>
        FenroDorPreferencesWindow fenroDorPreferencesWindow;
        int AddCount = 0;
        int DeleteCount = 0;
        Microsoft.Office.Interop.Outlook.Application ouApplication;
        public PreferencesHelper(FenroDorPreferencesWindow fenroDorPreferencesWindow)
        {
            this.fenroDorPreferencesWindow = fenroDorPreferencesWindow;
        }
        /// <summary>
        /// Returns as soon as the worker thread is started; the controls update later, once the
        /// server reply has been parsed and the dispatcher runs the queued updates.
        /// </summary>
        internal void GetReminderSetting_FromServer()
        {
            try
            {
                var bgWorkerForReminder = new System.Threading.Thread(delegate ()
                {
                    try
                    {
                        FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(this.fenroDorPreferencesWindow.MainFrameControl.CurrentSite.URL);
                        string strResult = fenroDorJsonConnector.GetSettings();
                        // A null or empty reply leaves the controls and config untouched.
                        if (strResult != null && strResult != string.Empty)
                        {
                            System.Data.DataSet resultDataset = fenroDorJsonConnector.GetDataSetFromJSON(strResult);
                            if (resultDataset != null)
                            {
                                System.Data.DataTable dtbResultStatus = resultDataset.Tables["reminder_setting"];
                                bool isnotifeventOn;
                                // Only the first row of each table is read. An exception here,
                                // such as a value that Convert.ToBoolean cannot handle, goes to
                                // the catch below and also skips the notification table.
                                if (dtbResultStatus != null && dtbResultStatus.Rows.Count > 0)
                                {
                                    isnotifeventOn = Convert.ToBoolean(dtbResultStatus.Rows[0]["is_notification_on_desktop"]);
                                    SetReminderSettings(isnotifeventOn);
                                }
                                System.Data.DataTable dtbResultSettingStatus = resultDataset.Tables["notification_setting"];
                                if (dtbResultSettingStatus != null && dtbResultSettingStatus.Rows.Count > 0)
                                {
                                    // ToString never yields null here; a DBNull cell becomes an
                                    // empty string, which matches no case in SetNotifySettings.
                                    string notifResult = dtbResultSettingStatus.Rows[0]["notify_on_desktop"].ToString();
                                    SetNotifySettings(notifResult);

                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("FenroDorPreferencesWindow Window_Closing Ex_::" + ex.Message);
                    }
                });
                // Each worker runs in a single-threaded apartment.
                bgWorkerForReminder.SetApartmentState(System.Threading.ApartmentState.STA);
                bgWorkerForReminder.Start();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorPreferences InitReminder Ex--" + ex.Message);

            }
        }
        /// <summary>
        /// Can be called from any thread, because the work is queued through the window's
        /// dispatcher with BeginInvoke and the caller does not wait for it.
        /// </summary>
        public void SetNotifySettings(string notifySetting)
        {
            try
            {
                fenroDorPreferencesWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {

                        // The value is trimmed only for matching. For example, " 1 " selects the
                        // Important button, while the untrimmed " 1 " is what gets stored below. A
                        // null value throws here and is logged by the inner catch.
                        switch (notifySetting.Trim())
                        {

                            // The three radio buttons are set explicitly so exactly one is checked
                            // after a recognised code.
                            case "0":
                                this.fenroDorPreferencesWindow.radEverything.IsChecked = true;
                                this.fenroDorPreferencesWindow.radImportant.IsChecked = false;
                                this.fenroDorPreferencesWindow.radNothing.IsChecked = false;
                                break;
                            case "1":
                                this.fenroDorPreferencesWindow.radEverything.IsChecked = false;
                                this.fenroDorPreferencesWindow.radImportant.IsChecked = true;
                                this.fenroDorPreferencesWindow.radNothing.IsChecked = false;
                                break;
                            case "2":
                                this.fenroDorPreferencesWindow.radEverything.IsChecked = false;
                                this.fenroDorPreferencesWindow.radImportant.IsChecked = false;
                                this.fenroDorPreferencesWindow.radNothing.IsChecked = true;
                                break;
                        }
                        // Runs even when no case matched, so an unrecognised code is still stored
                        // while the buttons keep their previous state.
                        SeldaTra.DocUserConfig.document.NewFeedSetting = notifySetting;
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("FenroDorPreferences1 SetReminderSerrings Ex--" + ex.Message);

                    }
                }));
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorPreferences SetNotifySettings Ex--" + ex.Message);

            }
        }
        /// <summary>
        /// Used both for the server's reply on load and for the server's answer after a save. Like
        /// SetNotifySettings, it queues the change on the UI thread.
        /// </summary>
        private void SetReminderSettings(bool enableReminder)
        {
            try
            {
                fenroDorPreferencesWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        this.fenroDorPreferencesWindow.chkEnableReminder.IsChecked = enableReminder;
                        // The config is written only when the value actually differs.
                        if (SeldaTra.DocUserConfig.document.Reminder_Enable_Notification != enableReminder)
                            SeldaTra.DocUserConfig.document.Reminder_Enable_Notification = enableReminder;

                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("FenroDorPreferences1 SetReminderSerrings Ex--" + ex.Message);

                    }
                }));
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorPreferences SetReminderSerrings Ex--" + ex.Message);

            }
        }


        private void isOutlook()
        {
            try
            {
                System.Diagnostics.Process.Start("OUTLOOK.exe", "/recycle");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("isOutlook ex_1::" + ex.Message);
            }
        }
        /// <summary>
        /// The enable flag is handled first and may start a server call. The sound flag and sound
        /// index are stored only locally.
        /// </summary>
        internal void SaveReminderSettings()
        {
            try
            {
                SaveReminderEnableSettings();
                // IsChecked.Value throws if the checkbox is in its indeterminate (null) state.
                // That lands in the catch below, and Reminder_Sound is not stored.
                SeldaTra.DocUserConfig.document.Reminder_Enable_Sound = this.fenroDorPreferencesWindow.chkReminderPlaySound.IsChecked.Value;
                // SelectedIndex is -1 when no sound is selected, and that value is stored as is.
                SeldaTra.DocUserConfig.document.Reminder_Sound = this.fenroDorPreferencesWindow.cmbReminderSound.SelectedIndex;


            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorPreferences SaveReminderSettings Ex--" + ex.Message);

            }
        }
        private void SaveReminderEnableSettings()
        {
            try
            {
                // The checkbox value is captured here on the calling thread so the worker thread
                // below never reads the control.
                var enablenotify = this.fenroDorPreferencesWindow.chkEnableReminder.IsChecked.Value;
                // No server call is made when the checkbox matches the stored setting.
                if (SeldaTra.DocUserConfig.document.Reminder_Enable_Notification != this.fenroDorPreferencesWindow.chkEnableReminder.IsChecked.Value)
                {
                    // The config is updated before the server is contacted, so it reflects the
                    // user's choice even if the request fails.
                    SeldaTra.DocUserConfig.document.Reminder_Enable_Notification = this.fenroDorPreferencesWindow.chkEnableReminder.IsChecked.Value;
                    var bgWorkerForReminder = new System.Threading.Thread(delegate ()
                    {
                        try
                        {
                            FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(this.fenroDorPreferencesWindow.MainFrameControl.CurrentSite.URL);
                            // The flag is sent as lowercase text, "true" or "false".
                            string strResult = fenroDorJsonConnector.SetReminderSettings(enablenotify.ToString().ToLower());
                            if (strResult != null && strResult != string.Empty)
                            {
                                System.Data.DataSet resultDataset = fenroDorJsonConnector.GetDataSetFromJSON(strResult);
                                if (resultDataset != null)
                                {
                                    System.Data.DataTable dtbResultStatus = resultDataset.Tables["ms_response"];
                                    if (dtbResultStatus != null && dtbResultStatus.Rows.Count > 0)
                                    {
                                        // The reply's message column is converted to a bool and
                                        // pushed back to the checkbox and config through the
                                        // dispatcher. A non-boolean message throws and is logged,
                                        // which leaves the local choice in place.
                                        var isnotifeventOn = Convert.ToBoolean(dtbResultStatus.Rows[0]["message"]);
                                        SetReminderSettings(isnotifeventOn);
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("FenroDorPreferencesWindow Window_Closing Ex_::" + ex.Message);
                        }
                    });
                    bgWorkerForReminder.SetApartmentState(System.Threading.ApartmentState.STA);
                    bgWorkerForReminder.Start();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorPreferences SaveReminderEnableSettings Ex--" + ex.Message);

            }
        }
        /// <summary>
        /// Turns the three radio buttons into a code: "0" for Everything, "1" for Important, "2"
        /// for Nothing. This is the same mapping SetNotifySettings applies in reverse.
        /// </summary>
        internal void SaveNotifySettings()
        {
            try
            {
                // Stays "0" when no button is checked, so that case is saved as Everything.
                var selectedvalue = "0";
                if (this.fenroDorPreferencesWindow.radEverything.IsChecked == true)
                    selectedvalue = "0";
                else if (this.fenroDorPreferencesWindow.radImportant.IsChecked == true)
                    selectedvalue = "1";
                else if (this.fenroDorPreferencesWindow.radNothing.IsChecked == true)
                    selectedvalue = "2";
                // As with the reminder flag, the config is updated and the server contacted only
                // when the code changed.
                if (SeldaTra.DocUserConfig.document.NewFeedSetting != selectedvalue)
                {
                    SeldaTra.DocUserConfig.document.NewFeedSetting = selectedvalue;
                    var bgWorkerForReminder = new System.Threading.Thread(delegate ()
                    {
                        try
                        {
                            FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(this.fenroDorPreferencesWindow.MainFrameControl.CurrentSite.URL);
                            // The closure uses the code chosen above on the calling thread, so no
                            // control is read from the worker thread.
                            string strResult = fenroDorJsonConnector.SetNotifySettings(selectedvalue);
                            if (strResult != null && strResult != string.Empty)
                            {
                                System.Data.DataSet resultDataset = fenroDorJsonConnector.GetDataSetFromJSON(strResult);
                                if (resultDataset != null)
                                {
                                    System.Data.DataTable dtbResultStatus = resultDataset.Tables["ms_response"];
                                    if (dtbResultStatus != null && dtbResultStatus.Rows.Count > 0)
                                    {

                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("FenroDorPreferencesWindow Window_Closing Ex_::" + ex.Message);
                        }
                    });
                    bgWorkerForReminder.SetApartmentState(System.Threading.ApartmentState.STA);
                    bgWorkerForReminder.Start();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("FenroDorPreferences SaveReminderEnableSettings Ex--" + ex.Message);

            }
        }
    }
}
