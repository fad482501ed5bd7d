/*
 * Checks a server for a newer client build, downloads the installer and asks the user whether and
 * when to install it. chkversion stores the main frame, the optional preferences window and
 * whether the user started the check, then attaches OnClientUpgrade to a connector's response
 * event and sends the request. OnClientUpgrade runs on the UI dispatcher and either hands the
 * offered URL to DownloadSetup or restores the window and reports that nothing is available.
 * DownloadSetup compares the offered version with the build already recorded in DocUserConfig and
 * then downloads, reuses the existing file, or clears the record and retries; the resulting prompt
 * may lead to StartUpgrade or StartOCUpgrade. Several flags are shared with other classes:
 * MainFrame.isUpgradeProcessStarted, ConnectorHelper.previousUpgradeMessageOpen,
 * ConnectorHelper.mstrResult and the static MainFrame.mobjClientUpgradeLogoutTimer.
 */
using SeldaTra;
using System;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using System.ComponentModel;

namespace DorteVan.HelperClasses
{
    class UpgradeVersion
    {
        /// <summary>
        /// Set only by chkversion, and OnClientUpgrade and DownloadSetup dereference it without a
        /// null check, so chkversion must run on this instance first.
        /// </summary>
        private MainFrame MainFrameControl = null;
        /// <summary>
        /// True when the user started the check. A failed download then shows an error message, and
        /// a forced update shows the mandatory prompt instead of following the auto-upgrade
        /// setting.
        /// </summary>
        public bool userClickUpgrade;
        /// <summary>
        /// Preferences window whose button, progress bar and label show the check state. It is null
        /// for checks that have no window, and in that case every UI update on it is skipped.
        /// </summary>
        FenroDorPreferencesWindow windowObj;
        /// <summary>
        /// Set only when a new download starts, and then used in the prompt text.
        /// </summary>
        private String strVersionNumber = String.Empty;
        /// <summary>
        /// Cleared by chkversion and set to the sentinel "PARAMETERMISSING" when the server
        /// response carries that value as its URL. Any non-empty value makes OnClientUpgrade
        /// restore the window and show a message.
        /// </summary>
        public String upgradeerror = string.Empty;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// Response handler for the request sent by chkversion. The sender must be a SoldaFen,
        /// because a different type throws an InvalidCastException that the catch below logs.
        /// </summary>
        public void OnClientUpgrade(Object sender)
        {
            // Queues the work on the main frame's dispatcher, so the controls below are touched on
            // the UI thread and the connector's call returns at once. Exceptions inside the
            // delegate never reach the caller.
            MainFrameControl.Dispatcher.BeginInvoke(new Action(delegate { 
            try
            {

               
                SoldaFen requestObj = (SoldaFen)sender;
                // Detaches the handler so that this subscription is served once, because
                // chkversion attaches a fresh handler for each check.
                requestObj.mobjConnector.ClientUpgradeResponseEvent -= new FenroDorJsonConnector.NotifyClientUpgradeResponseEvent(this.OnClientUpgrade);
                // A URL equal to the sentinel "PARAMETERMISSING" skips all version handling and
                // only records the error for the block further down.
                if (requestObj.requestData.strVersionURL != "PARAMETERMISSING")
                {

                    MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();


                    // Records the time in the user config and saves it on every response that
                    // carries a real URL, whether or not a version was found.
                    DocUserConfig.document.appTimeStarted = DateTime.Now.ToString();
                    DocUserConfig.SaveUserDocumentConfig();

                    // While a previous upgrade prompt is open (DownloadSetup sets this flag around
                    // its dialogs), a new response changes nothing apart from the steps above.
                    if (ConnectorHelper.previousUpgradeMessageOpen == false)
                    {
                        if (requestObj.requestData.versionFound)
                        {
                            Uri uriSource = new Uri(requestObj.requestData.strVersionURL);
                            string filename = System.IO.Path.GetFileName(uriSource.LocalPath);
                            // A URL whose path ends in a slash yields an empty name, and in that
                            // case no download is started.
                            if (filename != string.Empty)
                            {
                                // The checksum goes both into the shared constant and into the
                                // saved config before the download begins.
                                SeldaTra.Constants.CRC = requestObj.requestData.crc;
                                DocUserConfig.document.CRC = requestObj.requestData.crc;
                                DocUserConfig.SaveUserDocumentConfig();
                                // The installer is saved under the file name taken from the URL,
                                // and the server's forced and silent flags are passed through.
                                DownloadSetup(requestObj.requestData.strVersionURL, requestObj.requestData.strVersionNumber, requestObj.requestData.forceUpdate, filename, requestObj.requestData.silentUpdate);
                            }
                        }
                        else
                        {

                            // Nothing is found: when a window is open it goes back to its idle
                            // state and the up-to-date text is shown, with any server error text
                            // appended.
                            if (windowObj != null)
                            {
                                MainFrameControl.isUpgradeProcessStarted = false;
                                windowObj.btnCheckUpgrade.Visibility = Visibility.Visible;
                                windowObj.ProgressBar.Visibility = Visibility.Collapsed;
                                windowObj.lblUpgradeUpdate.Visibility = Visibility.Collapsed;
                                String message = "You are currently up-to-date. No update available";
                                if(!String.IsNullOrEmpty(requestObj.requestData.strServerError))
                                {
                                    message  += "\nServer Response::"+requestObj.requestData.strServerError;
                                }
                                // upgradeerror is cleared by chkversion and set only in the else
                                // branch below, so on this path it normally holds no sentinel.
                                if (upgradeerror != "PARAMETERMISSING")
                                {
                                    ConnectorHelper.ShowMessage(message, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", windowObj);
                                }
                                else // if atleast 1 param is missing
                                {
                                    Helper.WriteToLogFile("chkversionforfenrodor Inside UPGRADE_API_SOME_PARAMETER_MISSING", LoggingLevel.Informational);
                                    ConnectorHelper.ShowMessage(Constants.STR_DEFAULT_UNEXPECTED_ERROR, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", windowObj);
                                }
                            }

                        }
                    }
                }
                else
                {
                    upgradeerror = "PARAMETERMISSING";
                }

                // Runs after the branches above whenever upgradeerror is non-empty. For a
                // missing-parameter response this restores the window and shows the
                // unexpected-error message.
                if (windowObj != null && !String.IsNullOrEmpty(upgradeerror))
                {
                    MainFrameControl.isUpgradeProcessStarted = false;
                    windowObj.btnCheckUpgrade.Visibility = Visibility.Visible;
                    windowObj.ProgressBar.Visibility = Visibility.Collapsed;
                    windowObj.lblUpgradeUpdate.Visibility = Visibility.Collapsed;
                    if (upgradeerror != "PARAMETERMISSING")
                    {
                        ConnectorHelper.ShowMessage("You are currently up-to-date. No update available", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", windowObj);
                    }
                    else // if atleast 1 param is missing
                    {
                        Helper.WriteToLogFile("chkversionforfenrodor Inside UPGRADE_API_SOME_PARAMETER_MISSING", LoggingLevel.Informational);
                        ConnectorHelper.ShowMessage(Constants.STR_DEFAULT_UNEXPECTED_ERROR, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", windowObj);
                    }
                }
                // Clears the request's data at the end of the handled path. It is skipped when an
                // exception was thrown earlier in the delegate.
                requestObj.nullifySoldaFenDataObject(requestObj);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpgradeVersion.cs  OnClientUpgrade Ex_" + ex.Message, LoggingLevel.Informational);
            }
             }));
        }
        /// <summary>
        /// Starts an asynchronous check whose result arrives through OnClientUpgrade. Every return
        /// path gives false, so callers cannot learn from the return value whether a request was
        /// sent.
        /// </summary>
        public bool chkversion(MainFrame MainFrameControl, FenroDorPreferencesWindow windowObj, bool userClickUpgrade)
        {
            try
            {
                // The fields are overwritten before the site check, so even a call that returns
                // early replaces the window and the click flag used by later callbacks on this
                // instance.
                this.upgradeerror = String.Empty;
                this.MainFrameControl = MainFrameControl;
                this.windowObj = windowObj;
                this.userClickUpgrade = userClickUpgrade;
                FenroDorJsonConnector jsonConnector = null;

                // Without a current site no request is sent, the window keeps its state, and the
                // method returns false.
                if (MainFrameControl.CurrentSite != null)
                {
                    if (this.windowObj != null)
                    {

                        windowObj.btnCheckUpgrade.Visibility = Visibility.Collapsed;
                        windowObj.ProgressBar.Visibility = Visibility.Visible;
                        windowObj.lblUpgradeUpdate.Visibility = Visibility.Visible;
                        windowObj.lblUpgradeUpdate.Text = "Checking";
                       
                        // The busy flag is raised here only when a window is shown. DownloadSetup
                        // raises it unconditionally.
                        MainFrameControl.isUpgradeProcessStarted = true;
                    }
                    jsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    
                    // The handler is attached before checkForClientUpdates is called, and it
                    // detaches itself when the response arrives.
                    jsonConnector.ClientUpgradeResponseEvent += new FenroDorJsonConnector.NotifyClientUpgradeResponseEvent(this.OnClientUpgrade);
                    // The user is identified by the first non-empty value among UserID, EmailID
                    // and UserPrimaryID. If all three are empty, the last one is sent as it is.
                    string userIdentificationString = MainFrameControl.CurrentSite.UserID;
                    if (string.IsNullOrEmpty(userIdentificationString))
                    {
                        userIdentificationString = MainFrameControl.CurrentSite.EmailID;
                        if (string.IsNullOrEmpty(userIdentificationString))
                        {
                            userIdentificationString = MainFrameControl.CurrentSite.UserPrimaryID;
                        }
                    }             
                    jsonConnector.checkForClientUpdates("OfficeChat", MainFrameControl.clientVersion, userIdentificationString, MainFrameControl.CurrentSite.URL);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("chkversion=" + ex.Message, LoggingLevel.Errors);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Ensures the installer for versionNumver is on disk and then prompts, or installs
        /// silently. Every path returns null, and the real work of a new download finishes later in
        /// the DownloadFileCompleted handler.
        /// </summary>
        public string DownloadSetup(string lstrSourceFile, string versionNumver, bool forceUpdate, string pstrFileName = null, bool silentUpgrade = false)
        {
             // Raised before any check. Each branch below, or the download completion handler,
             // lowers it again.
             MainFrameControl.isUpgradeProcessStarted = true;
            try
            {
                
                string PreviousUpgradeDone_Version = SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded;
                // The comparison is against the build version recorded after the last successful
                // download, not against the running client. Its result picks one of the three
                // branches below.
                bool VersionIsGreaterThanCurrentVersion = Helper.GetCompareVerionNumber(PreviousUpgradeDone_Version, versionNumver);
                // The installer path is the upgrade folder plus the file name from the URL.
                string lstrFullDestinationFilePath = Helper.GetUpgradePath() + @"\" + pstrFileName;

                if (VersionIsGreaterThanCurrentVersion)
                {
                    strVersionNumber = versionNumver;
                    try
                    {
                        // A stale file with the same name is removed first. A failed delete is
                        // only logged, and the download still goes ahead.
                        if (File.Exists(lstrFullDestinationFilePath))
                        {
                            File.Delete(lstrFullDestinationFilePath);
                        }
                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteToLogFile("calling File.Delete from Download Setup----::" + Ex.Message, LoggingLevel.Informational, null, true);
                    }
                    Uri Uri = null;
                    WebClient objWebClient = new WebClient();
                    Uri = new System.Uri(lstrSourceFile, UriKind.RelativeOrAbsolute);
                    // Runs when the asynchronous download ends, whether it succeeded, failed or
                    // was cancelled. It first resets the busy flag and the visible window, using
                    // the shared preferences window when no window was passed in.
                    objWebClient.DownloadFileCompleted += delegate(object sender, AsyncCompletedEventArgs args)
                        {
                            try
                            {
                                MainFrameControl.isUpgradeProcessStarted = false;

                                if (windowObj != null)
                                {
                                    windowObj.btnCheckUpgrade.Visibility = System.Windows.Visibility.Visible;
                                    windowObj.ProgressBar.Visibility = Visibility.Collapsed;
                                    windowObj.lblUpgradeUpdate.Visibility = Visibility.Collapsed;
                                    MainFrameControl.isUpgradeProcessStarted = false;

                                }
                                else
                                {
                                    try
                                    {
                                        if (UC_HeaderTabs.preferenceWindow != null)
                                        {
                                            UC_HeaderTabs.preferenceWindow.btnCheckUpgrade.Visibility = System.Windows.Visibility.Visible;
                                            UC_HeaderTabs.preferenceWindow.ProgressBar.Visibility = Visibility.Collapsed;
                                            UC_HeaderTabs.preferenceWindow.lblUpgradeUpdate.Visibility = Visibility.Collapsed;
                                            MainFrameControl.isUpgradeProcessStarted = false;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("chkversion q=" + ex.Message, LoggingLevel.Errors);
                                        }
                                }

                                // On a download error the partial file is removed and the version
                                // is not recorded, so a later check downloads it again. The error
                                // dialog appears only for a user-started check.
                                if (args.Error != null)
                                {
                                    try
                                    {
                                        File.Delete(lstrFullDestinationFilePath);
                                    }
                                    catch (Exception Ex)
                                    {
                                        Helper.WriteToLogFile("calling File.Delete from Download Setup----1::" + Ex.Message, LoggingLevel.Informational, null, true);
                                        
                                    }
                                    String Title = String.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                                    if (userClickUpgrade)
                                    {
                                        if (UC_HeaderTabs.preferenceWindow != null)
                                        {
                                            ConnectorHelper.ShowMessage("Another installation is already in progress or something went wrong while downloading the setup file. Please close the application from System Tray and try to upgrade again after relaunching Office Chat", Title, "OK", "Error", UC_HeaderTabs.preferenceWindow);
                                        }
                                        else
                                        {
                                            ConnectorHelper.ShowMessage("Another installation is already in progress or something went wrong while downloading the setup file. Please close the application from System Tray and try to upgrade again after relaunching Office Chat", Title, "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                                        }
                                    }
                                    return;
                                }

                                // The version, path and forced flag are saved before prompting, so
                                // a later DownloadSetup for a version that does not compare as
                                // newer finds the file through the already-downloaded branch.
                                if (File.Exists(lstrFullDestinationFilePath))
                                {
                                    string strTitle = string.Empty; string strMessage = string.Empty;
                                    strTitle = String.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                                    strMessage = String.Format("A new version of {0} is available.  Click \"Yes\" to upgrade your version to {1} or \"No\" to upgrade later.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);
                                    SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded = versionNumver;
                                    SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded = lstrFullDestinationFilePath;
                                    SeldaTra.DocUserConfig.document.forceUpdate = forceUpdate;
                                    SeldaTra.DocUserConfig.SaveUserDocumentConfig();

                                   

                                    // Marks a prompt as open so that OnClientUpgrade ignores
                                    // responses until the flag is cleared after the dialogs.
                                    ConnectorHelper.previousUpgradeMessageOpen = true;
                                    // There are three cases. An optional update asks Yes/No. A
                                    // forced update the user asked for always shows the mandatory
                                    // prompt. A forced background update installs silently when
                                    // AutoUpgradeClient is set and otherwise shows the mandatory
                                    // prompt.
                                    if (!forceUpdate)
                                    {
                                        strMessage =
                                            String.Format("A new version of {0} is available.  Click \"Yes\" to upgrade your version to {1} or \"No\" to upgrade later.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);

                                        if (UC_HeaderTabs.preferenceWindow != null)
                                        {
                                            // The dialog is owned by the shared preferences window
                                            // when it exists, and otherwise by the main
                                            // application window.
                                            ConnectorHelper.ShowMessage(strMessage, strTitle, "YesNo", "Question", UC_HeaderTabs.preferenceWindow, String.Empty, false, true);
                                        }
                                        else
                                        {
                                            ConnectorHelper.ShowMessage(strMessage, strTitle, "YesNo", "Question", MainFrameControl.mainApplicationWindowObject, String.Empty, false, true);
                                        }
                                    }
                                    else if (userClickUpgrade)
                                    {
                                        strMessage =
                                            String.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1} or \"After 10 minutes\" to launch upgrade after 10 minutes.\n\nYou will be automatically logged out after 10 minutes and unable to login until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);
                                        StartUpgrade(strMessage, strTitle);
                                    }

                                    else
                                    {
                                        if (SeldaTra.DocUserConfig.document.AutoUpgradeClient)
                                        {

                                                StartOCUpgrade(silentUpgrade, lstrFullDestinationFilePath);
                                                
                                                try
                                                     {
                                                        // Failures of the analytics event are swallowed so
                                                        // that they cannot affect the upgrade.
                                                        SeldaTra.GoogleAnalyticsLogger.LogEvent("Silent Upgrade", "Downloaded");
                                                    }
                                                catch{}        
                                        }
                                        else
                                        {
                                            strMessage =
                                          String.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1} or \"After 10 minutes\" to launch upgrade after 10 minutes.\n\nYou will be automatically logged out after 10 minutes and unable to login until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);
                                            StartUpgrade(strMessage, strTitle);
                                        }
                                    }


                                    ConnectorHelper.previousUpgradeMessageOpen = false;

                                    // The user's choice is read from the shared result that
                                    // ShowMessage leaves behind, and the comparison ignores case.
                                    // Only "YES" or "INSTALL NOW" leads to installation.
                                    if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES" ||
                                        SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "INSTALL NOW")
                                    {
                                        try
                                        {
                                            


                                            try
                                            {
                                                // The window is closed and the application exit
                                                // handler is called only when a window was passed
                                                // in, but the installer is started in both cases.
                                                if (windowObj != null)
                                                {
                                                    windowObj.Close();
                                                    DocUserConfig.SaveUserDocumentConfig();

                                                    MainFrameControl.mainApplicationWindowObject.mnuExite_Click_1(null, null);
                                                }

                                            }
                                            catch (Exception ex)
                                            {
                                                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Informational, null, true);
                                            }
                                                // UI is true here because the user confirmed the
                                                // install, unlike the silent call above.
                                                StartOCUpgrade(silentUpgrade,lstrFullDestinationFilePath, true);
                                                return;
                                        }
                                        catch (Exception ex)
                                        {
                                            Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Informational, null, true);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }

                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("DownloadSetup 123=" + ex.Message, LoggingLevel.Errors);
                            }
                        };
                    objWebClient.Proxy = SeldaTra.Helper.CreateProxyFromSettings();
                    objWebClient.DownloadFileAsync(Uri, lstrFullDestinationFilePath);

                    if (windowObj != null)
                    {
                        windowObj.btnCheckUpgrade.Visibility = Visibility.Collapsed;
                        windowObj.ProgressBar.Visibility = Visibility.Visible;
                        windowObj.lblUpgradeUpdate.Visibility = Visibility.Visible;
                        windowObj.lblUpgradeUpdate.Text = "Downloading";
                    }
                }
                else if (File.Exists(lstrFullDestinationFilePath))
                {
                    // The offered version does not compare as newer, yet the file is already on
                    // disk, so the prompt logic runs without downloading again.
                    MainFrameControl.isUpgradeProcessStarted = false;
                    if (windowObj != null)
                    {
                        MainFrameControl.isUpgradeProcessStarted = false;
                        windowObj.btnCheckUpgrade.Visibility = Visibility.Visible;
                        windowObj.ProgressBar.Visibility = Visibility.Collapsed;
                        windowObj.lblUpgradeUpdate.Visibility = Visibility.Collapsed;
                    }
                    string strTitle = string.Empty; string strMessage = string.Empty;
                    strTitle = String.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    strMessage = String.Format("A new version of {0} is available.  Click \"Yes\" to upgrade your version to {1} or \"No\" to upgrade later.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);
                    SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded = versionNumver;
                    SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded = lstrFullDestinationFilePath;
                    SeldaTra.DocUserConfig.document.forceUpdate = forceUpdate;
                    SeldaTra.DocUserConfig.SaveUserDocumentConfig();

                   


                    // Guards OnClientUpgrade while the dialogs below are open, and is cleared
                    // again once they have returned.
                    ConnectorHelper.previousUpgradeMessageOpen = true;
                    if (!forceUpdate)
                    {
                        strMessage =
                            String.Format("A new version of {0} is available.  Click \"Yes\" to upgrade your version to {1} or \"No\" to upgrade later.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);

                        if (UC_HeaderTabs.preferenceWindow != null)
                        {
                            ConnectorHelper.ShowMessage(strMessage, strTitle, "YesNo", "Question", UC_HeaderTabs.preferenceWindow, String.Empty, false, true);
                        }
                        else
                        {
                            ConnectorHelper.ShowMessage(strMessage, strTitle, "YesNo", "Question", MainFrameControl.mainApplicationWindowObject, String.Empty, false, true);
                        }
                    }
                    else if (userClickUpgrade)
                    {
                        strMessage =
                            String.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1} or \"After 10 minutes\" to launch upgrade after 10 minutes.\n\nYou will be automatically logged out after 10 minutes and unable to login until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);
                        if (UC_HeaderTabs.preferenceWindow != null)
                        {
                            ConnectorHelper.ShowMessage(strMessage, strTitle, "InstallNow_After10Min", "Exclamation", UC_HeaderTabs.preferenceWindow, String.Empty, false, true);
                        }
                        else
                        {
                            ConnectorHelper.ShowMessage(strMessage, strTitle, "InstallNow_After10Min", "Exclamation", MainFrameControl.mainApplicationWindowObject, String.Empty, false, true);
                        }

                        // Any running logout timer is stopped and discarded first, so a later "NO"
                        // answer starts a full new countdown. For example, if the user deferred 6
                        // minutes ago and defers again, logout comes 10 minutes from now and not
                        // in 4.
                        if (MainFrame.mobjClientUpgradeLogoutTimer != null)
                        {
                            MainFrame.mobjClientUpgradeLogoutTimer.Stop();
                            MainFrame.mobjClientUpgradeLogoutTimer = null;
                        }

                        // A "NO" result, which the mandatory prompt gives when the user defers,
                        // arms the logout timer. Its Tick handler is supplied by the main frame.
                        if (ConnectorHelper.mstrResult.ToUpper() == "NO" && MainFrame.mobjClientUpgradeLogoutTimer == null)
                        {
                            MainFrame.mobjClientUpgradeLogoutTimer = new DispatcherTimer();
                            MainFrame.mobjClientUpgradeLogoutTimer.Interval = TimeSpan.FromMinutes(10);
                            MainFrame.mobjClientUpgradeLogoutTimer.Tick += new EventHandler(MainFrameControl.mobjClientUpgradeLogoutTimer_Tick);
                            MainFrame.mobjClientUpgradeLogoutTimer.Start();
                        }
                    }

                    else
                    {
                        // A forced background update installs without asking when
                        // AutoUpgradeClient is set. Otherwise it shows the mandatory prompt
                        // through StartUpgrade.
                        if (SeldaTra.DocUserConfig.document.AutoUpgradeClient)
                        {
                            StartOCUpgrade(silentUpgrade, lstrFullDestinationFilePath);
                        }
                        else
                        {
                            strMessage =
                          String.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1} or \"After 10 minutes\" to launch upgrade after 10 minutes.\n\nYou will be automatically logged out after 10 minutes and unable to login until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);
                            StartUpgrade(strMessage, strTitle);
                        }
                    }

                    ConnectorHelper.previousUpgradeMessageOpen = false;

                    // Installation follows only after an explicit "YES" or "INSTALL NOW" answer,
                    // and the comparison ignores case.
                    if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES" ||
                        SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "INSTALL NOW")
                    {
                        try
                        {
                              


                            try
                            {
                                if (windowObj != null)
                                {
                                    windowObj.Close();
                                    DocUserConfig.SaveUserDocumentConfig();

                                    MainFrameControl.mainApplicationWindowObject.mnuExite_Click_1(null, null);
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Informational, null, true);
                            }
                            
                                StartOCUpgrade(silentUpgrade,lstrFullDestinationFilePath, true);
                            
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Informational, null, true);
                            
                        }
                    }
                }
                else
                {
                    // The comparison says the version is not newer and no file is present. The
                    // recorded download is cleared before retrying.
                    MainFrameControl.isUpgradeProcessStarted = false;
                    if (windowObj != null)
                    {
                        MainFrameControl.isUpgradeProcessStarted = false;
                        windowObj.btnCheckUpgrade.Visibility = Visibility.Visible;
                        windowObj.ProgressBar.Visibility = Visibility.Collapsed;
                        windowObj.lblUpgradeUpdate.Visibility = Visibility.Collapsed;
                    }

                    SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded = "";
                    SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded = "";
                    SeldaTra.DocUserConfig.document.forceUpdate = false;
                    SeldaTra.DocUserConfig.SaveUserDocumentConfig();

                    // Retries with the record cleared, so the comparison now runs against the
                    // reset stored version. Silent upgrade is passed as false on this retry,
                    // whatever the caller gave.
                    DownloadSetup(lstrSourceFile, versionNumver, forceUpdate, pstrFileName, false);

                }
                

            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("DownloadSetup=" + Ex.Message, LoggingLevel.Errors);
                
            }
            return null;

        }

        /// <summary>
        /// Shows the mandatory "Install now / After 10 minutes" prompt, owned by the preferences
        /// window when one is open. Its caller reads the answer from ConnectorHelper.mstrResult
        /// afterwards.
        /// </summary>
        private void StartUpgrade(string strMessage, string strTitle)
        {

           
            Helper.WriteToLogFile("StartUpgrade=", LoggingLevel.Errors);

            if (UC_HeaderTabs.preferenceWindow != null)
            {
                ConnectorHelper.ShowMessage(strMessage, strTitle, "InstallNow_After10Min", "Exclamation", UC_HeaderTabs.preferenceWindow, String.Empty, false, true, true);
            }
            else
            {
                ConnectorHelper.ShowMessage(strMessage, strTitle, "InstallNow_After10Min", "Exclamation", MainFrameControl.mainApplicationWindowObject, String.Empty, false, true, true);
            }
            // Unlike the branch in DownloadSetup, this keeps an existing timer running, so
            // deferring again does not restart the countdown.
            if (ConnectorHelper.mstrResult.ToUpper() == "NO" && MainFrame.mobjClientUpgradeLogoutTimer == null)
            {
                // The timer is static on MainFrame and shared by every instance. After 10 minutes
                // it calls the main frame's logout handler.
                MainFrame.mobjClientUpgradeLogoutTimer = new DispatcherTimer();
                MainFrame.mobjClientUpgradeLogoutTimer.Interval = TimeSpan.FromMinutes(10);
                MainFrame.mobjClientUpgradeLogoutTimer.Tick += new EventHandler(MainFrameControl.mobjClientUpgradeLogoutTimer_Tick);
                MainFrame.mobjClientUpgradeLogoutTimer.Start();
            }
        }

        /// <summary>
        /// Passes the installer path to SilentUpgrade, which receives this instance. UI is false
        /// for unattended installs and true after the user confirmed. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private void StartOCUpgrade(Boolean silentUpgrade, String lstrFullDestinationFilePath, Boolean UI = false)
        {
            try
            {
                Helper.WriteToLogFile("StartOCUpgrade UI ="+ UI, LoggingLevel.Informational);
                SilentUpgrade sUpgrade = new SilentUpgrade(this);

                sUpgrade.CheckSilentUpgrade(silentUpgrade,lstrFullDestinationFilePath, UI);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartOCUpgrade=" + ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>
        /// Returns the path unchanged when no such file exists. Otherwise it numbers the name: if
        /// "setup.exe" and "setup (1).exe" both exist, it tries "setup (2).exe", which is returned
        /// if free.
        /// </summary>
        public string MakeUnique(string path)
        {
            string dir = Path.GetDirectoryName(path);
            string fileName = Path.GetFileNameWithoutExtension(path);
            string fileExt = Path.GetExtension(path);
            for (int i = 1; ; ++i)
            {
                if (!File.Exists(path))
                    return path;

                // Each try is built from the original directory, base name and extension, so the
                // numbers replace one another and do not pile up.
                path = Path.Combine(dir, fileName + " (" + i + ")" + fileExt);
            }
        }

        public void refreshResourceBundleUI()
        {
        }
    }
}
