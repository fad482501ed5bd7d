using System;
using System.Diagnostics;
using System.IO;
using System.Security;

namespace SeldaTra
{
    /// <summary>
    /// Logging, the paths of the config files and the settings keys shared by the parts.
    /// </summary>
    public class Helper
    {
        private static readonly object LOGLOCK = new object();

        /// <summary>
        /// Appends the line to the day's log under the download location's LOGS folder; a crash
        /// line also goes to crash.log. A log that can't be written is skipped.
        /// </summary>
        public static void WriteToLogFile(string message, LoggingLevel level = LoggingLevel.Errors, object source = null, bool isProduction = false, bool writeCrashLog = false, bool useLogFileCache = false, bool lineNumberregex = true)
        {
            try
            {
                string folder = Path.Combine(Constants.STR_DEFAULT_DOWNLOAD_LOCATION, "LOGS");
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine;
                lock (LOGLOCK)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"), line);
                    if (writeCrashLog)
                        File.AppendAllText(Path.Combine(folder, "crash.log"), line);
                }
            }
            catch
            {
            }
        }

        public static void WriteToLogFile(string message, bool writeCrashLog, LoggingLevel level, object source = null, bool isProduction = false)
        {
            WriteToLogFile(message, level, source, isProduction, writeCrashLog);
        }

        /// <summary>
        /// The program's folder in the user's application data, created when missing.
        /// </summary>
        public static string GetFenroDorDataPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Office Chat");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The path of a config file in the data folder; pblnDelete removes the file first.
        /// </summary>
        private static string GetConfigFile(string pstrName, bool pblnDelete)
        {
            string path = Path.Combine(GetFenroDorDataPath(), pstrName);
            if (pblnDelete && File.Exists(path))
                File.Delete(path);
            return path;
        }

        public static string GetDocumentPublishingConfigFile(bool pblnDelete = false)
        {
            return GetConfigFile("DocumentPublishing.config", pblnDelete);
        }

        public static string GetOutlookDocumentConfigFile(bool pblnDelete = false)
        {
            return GetConfigFile("OutlookDocument.config", pblnDelete);
        }

        public static string GetDraftsConfigFile(bool pblnDelete = false)
        {
            return GetConfigFile("Drafts.config", pblnDelete);
        }

        public static string GetRecentListConfigFile(string pstrFileType, bool pblnDelete = false)
        {
            return GetConfigFile(pstrFileType + "RecentList.config", pblnDelete);
        }

        /// <summary>
        /// Key and IV of the older TripleDES settings format.
        /// </summary>
        public static byte[] GetCryptoKey()
        {
            return new byte[] { 21, 93, 7, 140, 66, 201, 18, 47, 250, 9, 133, 74, 190, 12, 58, 229, 101, 36, 177, 84, 3, 162, 119, 45 };
        }

        public static byte[] GetCryptoIV()
        {
            return new byte[] { 88, 14, 203, 61, 149, 27, 240, 5 };
        }

        public static SecureString convertToSecureString(string pstrText)
        {
            SecureString secure = new SecureString();
            foreach (char c in pstrText)
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>Set while the ribbon's "overwrite local version" runs.</summary>
        public static bool mblnIsOverwriteLocalVersionRibbonClick = false;

        public static string GetSettingsConfigFile(bool pblnDelete = false)
        {
            return GetConfigFile("Settings.config", pblnDelete);
        }

        /// <summary>
        /// The local folder of a site's folder (or file) id in the data folder, created when missing.
        /// </summary>
        public static string GetDirectoryPath(string pstrSiteName, string pstrFolderID)
        {
            return Directory.CreateDirectory(Path.Combine(GetFenroDorDataPath(), pstrSiteName, pstrFolderID)).FullName;
        }

        /// <summary>
        /// The folder where the desktop program puts a file it hands to the Office add-in.
        /// </summary>
        public static string GetOfficePluginDirectoryPath(string pstrSiteName, string pstrFileID)
        {
            return Directory.CreateDirectory(Path.Combine(GetFenroDorDataPath(), "OfficePlugin", pstrSiteName, pstrFileID)).FullName;
        }

        /// <summary>
        /// Opens a file, folder or program through the shell.
        /// </summary>
        public static void StartProcess(string pstrFileName, string pstrArguments, bool pblnWaitForExit, bool pblnHidden)
        {
            ProcessStartInfo lobjInfo = new ProcessStartInfo(pstrFileName, pstrArguments) { UseShellExecute = true };
            if (pblnHidden)
                lobjInfo.WindowStyle = ProcessWindowStyle.Hidden;
            using (Process lobjProcess = Process.Start(lobjInfo))
            {
                if (pblnWaitForExit && lobjProcess != null)
                    lobjProcess.WaitForExit();
            }
        }

        /// <summary>
        /// Starts the desktop program when it is not running.
        /// </summary>
        public static void ShowFenroDorfromOffice()
        {
            if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Constants.STR_LAUNCH_APPLICATION_PATH)).Length == 0 && File.Exists(Constants.STR_LAUNCH_APPLICATION_PATH))
                StartProcess(Constants.STR_LAUNCH_APPLICATION_PATH, string.Empty, false, false);
        }

        /// <summary>
        /// Readies a window to be shown as a dialog centred on the program's visible main window,
        /// or on the screen when there is none. It does not show the window.
        /// </summary>
        public static void CreateModalDialog(System.Windows.Window pobjWindow)
        {
            try
            {
                System.Windows.Window owner = System.Windows.Application.Current?.MainWindow;
                if (owner != null && owner != pobjWindow && owner.IsVisible && owner.WindowState != System.Windows.WindowState.Minimized)
                {
                    pobjWindow.Owner = owner;
                    pobjWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                }
                else
                {
                    pobjWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("Helper CreateModalDialog Ex_" + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
