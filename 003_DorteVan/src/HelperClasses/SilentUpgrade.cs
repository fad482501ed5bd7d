/*
 * Decides whether to launch the external upgrader for a build that has already been downloaded,
 * checked against a stored CRC and the auto-upgrade setting in DocUserConfig.document. The
 * parameterless CheckSilentUpgrade acts on a previously saved download and needs the
 * UpdateUI_Login_Logout constructor. The overload validates a fresh download against Constants.CRC
 * and saves the result for later runs. When a CRC check fails, ClearSilentupgradeData wipes the
 * saved path and CRC and deletes the local upgrade folder.
 */
using SeldaTra;
using System;
using System.Linq;

namespace DorteVan.HelperClasses
{
   internal class SilentUpgrade
    {
        UpdateUI_Login_Logout updateUI_Login_Logout;
        UpgradeVersion upgradeVersion;
        public SilentUpgrade(UpdateUI_Login_Logout updateUI_Login_Logout)
        {
            this.updateUI_Login_Logout = updateUI_Login_Logout;

        }

        public SilentUpgrade(UpgradeVersion upgradeVersion)
        {
            this.upgradeVersion = upgradeVersion;
        }

        /// <summary>
        /// Does nothing unless built with an UpdateUI_Login_Logout whose mainFrame is set.
        /// Helper.GetCompareVerionNumber compares the running assembly's version with the
        /// downloaded build's version, and the file's CRC is checked only when it returns true.
        /// </summary>
        internal void CheckSilentUpgrade()
        {
            try
            {
                if (updateUI_Login_Logout != null && updateUI_Login_Logout.mainFrame != null)
                {
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    System.Reflection.AssemblyName assemblyName = assembly.GetName();
                    Version currentCientVersion = assemblyName.Version;
                   

                    if (Helper.GetCompareVerionNumber(currentCientVersion.ToString(), DocUserConfig.document.buildVersion_AlreadyDownloaded))
                    {
                        if (Helper.CheckCRC(DocUserConfig.document.buildPath_AlreadyDownloaded, DocUserConfig.document.CRC) && DocUserConfig.document.AutoUpgradeClient)
                        {
                            // The upgrader gets two arguments, the saved SilentUpgrade flag and
                            // False, joined with a space, e.g. "True False".
                            System.Diagnostics.Process proc = new System.Diagnostics.Process();
                            proc.StartInfo.FileName = Constants.UPGARDELOCATION;
                            bool buildUpgrade = false;
                            Helper.WriteToLogFile("Silent Upgrade Run Silent Upgrade");
                            GoogleAnalyticsLogger.LogEvent("Silent Upgrade", "Run Silent Upgrade");
                            proc.StartInfo.Arguments = string.Join(" ", DocUserConfig.document.SilentUpgrade.ToString(), buildUpgrade.ToString());
                            proc.StartInfo.UseShellExecute = true;
                            proc.Start();
                        }
                        else if (DocUserConfig.document.CRC != string.Empty && !Helper.CheckCRC(DocUserConfig.document.buildPath_AlreadyDownloaded, DocUserConfig.document.CRC))
                        {
                            ClearSilentupgradeData();
                            if (!Helper.CheckCRC(DocUserConfig.document.buildPath_AlreadyDownloaded, DocUserConfig.document.CRC))
                            {
                                GoogleAnalyticsLogger.LogEvent("Silent Upgrade", "**Error Wrong CRC");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs CheckSilentUpgrade= " + ex.Message);
            }
        }


        /// <summary>
        /// Validates the file just written to lstrFullDestinationFilePath against Constants.CRC.
        /// With auto-upgrade off, silentUpgrade is forced to false before it is saved or passed on.
        /// On a match the flag and CRC are persisted, and the upgrader is launched only when UI is
        /// true; on a mismatch the saved data is cleared.
        /// </summary>
        internal void CheckSilentUpgrade(bool silentUpgrade, string lstrFullDestinationFilePath, bool UI)
        {
            try
            {
                if (!(bool)DocUserConfig.document.AutoUpgradeClient)
                {
                    silentUpgrade = false;
                }
                bool buildUpgrade = false;
                if (Helper.CheckCRC(lstrFullDestinationFilePath, Constants.CRC))
                {
                    DocUserConfig.document.SilentUpgrade = silentUpgrade;
                    DocUserConfig.document.CRC = Constants.CRC;
                    DocUserConfig.SaveUserDocumentConfig();
                    if (UI)
                    {
                        System.Diagnostics.Process proc = new System.Diagnostics.Process();
                        proc.StartInfo.FileName = Constants.UPGARDELOCATION;
                        proc.StartInfo.Arguments = string.Join(" ", silentUpgrade.ToString(), buildUpgrade.ToString());
                        proc.StartInfo.UseShellExecute = true;
                        proc.Start();
                    }
                }
                else
                {
                    ClearSilentupgradeData();
                }
              
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs CheckSilentUpgrade11 = " + ex.Message);
            }
        }
        /// <summary>
        /// Resets the saved path and CRC to empty, which makes the parameterless check's else
        /// branch skip them afterwards. It then removes the upgrade folder under the roaming
        /// application-data directory, with all its contents.
        /// </summary>
        private void ClearSilentupgradeData()
        {
            try
            {
                DocUserConfig.document.buildPath_AlreadyDownloaded = string.Empty;
                DocUserConfig.document.CRC = string.Empty;
                DocUserConfig.SaveUserDocumentConfig();
                Helper.WriteToLogFile("StartOCUpgrade= CRC fail CRC =" + Constants.CRC, LoggingLevel.Exhaustive);
                string UpgradeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\" + "Office Chat" + "\\" + "upgrade";
                if (System.IO.Directory.Exists(UpgradeLocation))
                    System.IO.Directory.Delete(UpgradeLocation, true);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateUI_Login_Logout.cs ClearSilentupgradeData = " + ex.Message);
            }
        }
       
    }
}
