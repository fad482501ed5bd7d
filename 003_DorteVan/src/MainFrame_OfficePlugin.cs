/*
 * Bridges requests from an Office add-in into the main window and reads the add-in's registry
 * state. Each entry point uses the MainFrame given to the constructor, builds what the target
 * window needs (a ConversationData, or a one-row file DataTable) and shows that window. Every
 * method logs and swallows any exception, so a plugin call never throws back to its caller. At
 * startup, SetOfficePluginValueAtStartup reads the Word add-in's LoadBehavior value and records in
 * DocUserConfig.document.isEnableOfficeplugin whether it equals "3". Check_Outlook_OS_Settings
 * adjusts the favourites path on XP and, for 1.5 versions, calls back into MainFrame.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.Win32;
using SeldaTra;
using DorteVan.Data;
using DorteVan.WPFWindow;
using System.Security.AccessControl;

namespace DorteVan
{
    public class MainFrame_OfficePlugin
    {
        /// <summary>
        /// Shared by all methods; each one checks it for null and does nothing when it is null.
        /// </summary>
        MainFrame mainFrame;
        public MainFrame_OfficePlugin(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;
        }

        #region CALL API_PLUGIN AND CHECK OFFICE ADDIN

        internal void CallChatfromOfficePlugin(string chatColleagueID, string chatScreenname, string chatType, string conv_sub_type)
        {
            try
            {
                if (this.mainFrame != null)
                {
                    ConversationData conversationData = new ConversationData(string.Empty);
                    conversationData.userID = chatColleagueID;
                    // The screen name is URL-unescaped before the helper runs, so "a%20b" becomes
                    // "a b"; a null name leaves userName as the constructor set it.
                    if (chatScreenname != null)
                    {
                        conversationData.userName = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(System.Convert.ToString(chatScreenname)));
                    }
                    // Only "2" or "huddle" open a group chat carrying conv_sub_type; any other
                    // value, null included, opens a one-to-one chat and leaves sub_type unset.
                    if (chatType == "2" || chatType == "huddle")
                    {
                        conversationData.type = "groupchat";
                        conversationData.sub_type = conv_sub_type;
                    }
                    else
                    {
                        conversationData.type = "chat";
                    }
                    this.mainFrame.DisplayChatScreen(conversationData);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_OfficePlugin.cs CallChatfromOfficePlugin= " + ex.Message);
            }
        }

        internal void CallDocumentInfofromOfficePlugin(string FileId, string FileName)
        {
            try
            {
                if (this.mainFrame != null)
                {
                    DocumentInfoWindow Di_Window = new DocumentInfoWindow(this.mainFrame, FileId, FileName, false, "");
                    Di_Window.IsLoadedFromPlugin = true;
                    // Topmost keeps the window above other windows, including the Office
                    // application that made the request.
                    Di_Window.Topmost = true;
                    Di_Window.Show();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_OfficePlugin.cs CallDocumentInfofromOfficePlugin= " + ex.Message);
            }
        }

        internal void CallNewShareWindowfromOfficePlugin(string FileId, string FileName, string ShareLink, bool IsSharePublic, bool IsShare)
        {
            try
            {
                if (this.mainFrame != null)
                {
                    // The share window takes file rows as a DataTable, so a single row with id,
                    // filename and is_folder is built; the row is always marked as not a folder,
                    // stored as the string "false".
                    DataTable fileInfo = new DataTable();
                    mainFrame.AddNewColumn(fileInfo, "id");
                    mainFrame.AddNewColumn(fileInfo, "filename");
                    mainFrame.AddNewColumn(fileInfo, "is_folder");

                    DataRow row = fileInfo.NewRow();
                    row["id"] = FileId;
                    row["filename"] = FileName;
                    row["is_folder"] = "false";
                    fileInfo.Rows.Add(row);

                    ComposeWindowTeamColleagues shareWindow = new ComposeWindowTeamColleagues(this.mainFrame,fileInfo,IsSharePublic,true,IsShare,ShareLink);
                    shareWindow.Show();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_OfficePlugin.cs CallNewShareWindowfromOfficePlugin= " + ex.Message);
            }
        }

        internal void SetOfficePluginValueAtStartup()
        {
            try
            {
                if (this.mainFrame != null)
                {
                    string loadBehaviourValue = string.Empty;

                    string officePluginPath = @"Software\Microsoft\Office\word\Addins\FenroDorWord";
                    // The current-user key is read first; for a machine-wide installation that
                    // reference is replaced by the local-machine key.
                    Microsoft.Win32.RegistryKey officePluginRegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(officePluginPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ExecuteKey);

                    if (!Helper.isPerUserInstallation())
                    {
                        officePluginRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(officePluginPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ExecuteKey);
                    }

                    if (officePluginRegKey != null)
                    {
                        try
                        {
                            // Registry value names are case-insensitive, so "LOADBEHAVIOR" matches
                            // LoadBehavior. A missing value returns null and ToString throws; the
                            // catch logs it and leaves the value empty so the fallback below runs.
                            loadBehaviourValue = officePluginRegKey.GetValue("LoadBehavior".ToUpper()).ToString();
                        }
                        catch (Exception et)
                        {
                            Helper.WriteToLogFile("MainFrame_OfficePlugin.cs loadBehaviourValue Ex1----:: " + et.Message, LoggingLevel.Level2, null, true);
                        }
                    }

                    // The fallback always reads the current-user hive through the explicit 64-bit
                    // view, which can differ from the default view for a 32-bit process, even for
                    // machine-wide installations.
                    if (string.IsNullOrEmpty(loadBehaviourValue))
                    {
                        RegistryKey argRk = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                        if (argRk != null)
                        {
                            argRk = argRk.OpenSubKey(officePluginPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ExecuteKey);
                            if (argRk != null)
                            {
                                try
                                {
                                    loadBehaviourValue = argRk.GetValue("LoadBehavior".ToUpper()).ToString();
                                }
                                catch (Exception ej)
                                {
                                    Helper.WriteToLogFile("MainFrame_OfficePlugin.cs loadBehaviourValue Ex2----:: " + ej.Message, LoggingLevel.Level2, null, true);
                                }
                            }
                        }
                    }

                    Helper.WriteToLogFile("MainFrame_OfficePlugin.cs loadBehaviourValue ----:: " + loadBehaviourValue, LoggingLevel.Level2);

                    // In Office's LoadBehavior scheme 3 means loaded at startup; only that exact
                    // string enables the feature, so "2", "0" or an empty value all store false.
                    if (!string.IsNullOrEmpty(loadBehaviourValue) && loadBehaviourValue == "3")
                    {
                        DocUserConfig.document.isEnableOfficeplugin = true;
                    }
                    else
                    {
                        DocUserConfig.document.isEnableOfficeplugin = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_OfficePlugin.cs SetOfficePluginValueAtStartup= " + ex.Message);
            }
        }

        internal void Check_Outlook_OS_Settings()
        {
            try
            {
                if (this.mainFrame != null)
                {
                    string OSString = Helper.determineOS_CS();

                    // Only the substring "WinXP" in the helper's OS string is checked; other
                    // systems keep the existing favourites path.
                    if (OSString.Contains("WinXP"))
                    {
                        Constants.FAVOURATIE_PATH = System.Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\Favorites";
                    }

                    // The inner try logs a failure here with its stack trace, so it cannot reach
                    // the outer handler, which logs only the message.
                    try
                    {
                        // A prefix test, so "1.5", "1.5.3" and also "1.50" all trigger the call,
                        // while "1.4.9" does not.
                        if (Constants.APPLICATION_VERSION.StartsWith("1.5"))
                        {
                            this.mainFrame.checkAndSetTheSecondaryPushURLParameter();
                        }
                    }
                    catch (Exception eto)
                    {
                        Helper.WriteToLogFile("Ex_ MainFrame_loaded checkAndSetTheSecondaryPushURLParameter ::" + eto.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_OfficePlugin.cs Check_Outlook_OS_Settings= " + ex.Message);
            }
        }

        #endregion CALL API_PLUGIN AND CHECK OFFICE ADDIN
    }
}
