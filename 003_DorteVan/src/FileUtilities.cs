using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Polenter.Serialization;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// The program's in-memory lists and caches of local files: synced folders (by folder id),
    /// downloaded pictures (by address), and conversations to refresh. An instance downloads
    /// files for a main frame's site.
    /// </summary>
    public class FileUtilities
    {
        private readonly MainFrame mobjMainFrame;

        public FileUtilities(MainFrame pobjMainFrame)
        {
            mobjMainFrame = pobjMainFrame;
        }

        /// <summary>Downloads through the site's connector, reporting progress to the worker; true when the file arrived.</summary>
        public bool DownloadFile(string pstrURL, string pstrLocalPath, ref BackgroundWorker pobjWorker, bool pblnOverwrite)
        {
            if (!pblnOverwrite && File.Exists(pstrLocalPath))
                return true;
            int version;
            string response = new FenroDorJsonConnector(mobjMainFrame.CurrentSite.URL).DownloadFile(pstrURL, pstrLocalPath, out version, ref pobjWorker);
            return response == string.Empty && File.Exists(pstrLocalPath);
        }

        public static Dictionary<string, ArrayList> FenrodorSyncedFolderList = new Dictionary<string, ArrayList>();
        public static Dictionary<string, ArrayList> FenrodorSyncedDeleteFolderList = new Dictionary<string, ArrayList>();
        public static List<string> FenrodorRenameFolderList = new List<string>();
        public static List<string> FenrodorDirtyConversationList = new List<string>();
        public static Dictionary<string, string> FenrodorUniqueChatID = new Dictionary<string, string>();
        public static Dictionary<string, string> FenrodorImages_Cache = new Dictionary<string, string>();
        public static Dictionary<string, string> FenrodorShareChatImages_Cache = new Dictionary<string, string>();
        // The same caches under the names ImageThumbnail uses, so what it fills is saved and cleared.
        public static Dictionary<string, string> RalvoliasImages_Cache { get { return FenrodorImages_Cache; } set { FenrodorImages_Cache = value; } }
        public static Dictionary<string, string> RalvoliasShareChatImages_Cache { get { return FenrodorShareChatImages_Cache; } set { FenrodorShareChatImages_Cache = value; } }

        /// <summary>Writes the synced-folder list to its file.</summary>
        public static void saveFenroDorSyncFolderList()
        {
            try
            {
                lock (FenrodorSyncedFolderList)
                    new SharpSerializer(true).Serialize(FenrodorSyncedFolderList, Helper.GetFenroDorSyncFolderListFile());
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("saveFenroDorSyncFolderList " + ex.Message, LoggingLevel.Errors);
            }
        }
    }
}
