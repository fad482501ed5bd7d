/*
 * Keeps a per-file-type list of recently used files, read from a config file in the constructor
 * and written back after each addition. RecentFileList looks entries up by ID or local path,
 * comparing trimmed, upper-cased text. AddRecentFiles uses the ID lookup to replace the first
 * matching entry and move it to the end. RecentListConfig is the serialized root holding a
 * RecentFiles collection, a thin ICollection over an ArrayList of RecentFile records. Removals
 * change only the in-memory list, and nothing here saves them until the next successful add.
 */
namespace SeldaTra
{
    using System;
    using System.Collections;

    public class RecentFileList
    {
        /// <summary>
        /// Holds whatever the Serializer read. The lookup methods guard against it or its list
        /// being null, but the add, the removals and GetRecentFile do not; the add and the removals
        /// turn the resulting exception into false.
        /// </summary>
        public RecentListConfig mobjRecentListConfig;
        /// <summary>
        /// Trimmed file type, kept so AddRecentFiles saves to the same config file the constructor
        /// read.
        /// </summary>
        private string mstrFileType = string.Empty;

        public RecentFileList(string pstrFileType)
        {
            mstrFileType = pstrFileType.Trim();

            Serializer objSerializer = new Serializer();
            mobjRecentListConfig = objSerializer.ReadRecentListConfig(Helper.GetRecentListConfigFile(pstrFileType.Trim()));
        }

        public RecentFiles RecentFiles
        {
            get
            {
                return mobjRecentListConfig.RecentFiles;
            }
        }

        /// <summary>
        /// Example: with entries [A, B, C] and pstrID "b ", IsIDExists matches B at index 1 after
        /// trimming and upper-casing. B is removed, giving [A, C], and the new record is appended,
        /// giving [A, C, b]. The result is the save result, and any exception returns false,
        /// possibly after the in-memory list has already changed.
        /// </summary>
        public bool AddRecentFiles(string pstrID, string pstrFileName, string pstrLocalFileURL, string pstrShortURL, string mlink, string feedmlink, string pstrVersionNo,
            string pstrLastFolderID, string pstrSiteName, string pstrLastFolderPath, string pstrLastModifiedBy, string pstrLastModifiedOn, string pstrDescription, string pstrFileHeader, string pstrUpdatedAt, string pstrSiteURL, bool Isonlinemode, string FileDestiPath, bool isNewVersionAvailable, bool isSaveToDrafts)
        {
            try
            {
                int intFileIndex;
                if (IsIDExists(pstrID, out intFileIndex) == true)
                {
                    RemoveExistingFile(intFileIndex);
                }

                RecentFile objRecentFile = new RecentFile(pstrID, pstrFileName, pstrLocalFileURL, pstrShortURL, mlink, feedmlink, pstrVersionNo, pstrLastFolderID, pstrSiteName, pstrLastFolderPath, pstrLastModifiedBy, pstrLastModifiedOn, pstrDescription, pstrFileHeader, pstrUpdatedAt, pstrSiteURL, Isonlinemode, FileDestiPath, isNewVersionAvailable, isSaveToDrafts);
                // New entries always go to the end, so index 0 holds the least recently added
                // entry.
                mobjRecentListConfig.RecentFiles.Add(objRecentFile);

                Serializer objSerializer = new Serializer();
                return objSerializer.SaveRecentListConfig(mobjRecentListConfig, Helper.GetRecentListConfigFile(mstrFileType));
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Linear scan on LocalFileURL that returns the first match's index. It returns -1 and
        /// false when nothing matches or when the config or its list is null.
        /// </summary>
        public bool IsExists(string pstrLocalFileURL, out int pintFileIndex)
        {
            if (mobjRecentListConfig != null && mobjRecentListConfig.RecentFiles != null)
            {
                for (int intIndex = 0; intIndex < mobjRecentListConfig.RecentFiles.Count; intIndex++)
                {
                    if (mobjRecentListConfig.RecentFiles[intIndex].LocalFileURL.Trim().ToUpper() == pstrLocalFileURL.Trim().ToUpper())
                    {
                        pintFileIndex = intIndex;
                        return true;
                    }
                }
            }
            //Default is false
            pintFileIndex = -1;
            return false;
        }
        /// <summary>
        /// Same scan as IsExists, but on ID. AddRecentFiles uses the index it returns to remove the
        /// old entry.
        /// </summary>
        public bool IsIDExists(string pstrLocalFileID, out int pintFileIndex)
        {
            if (mobjRecentListConfig != null && mobjRecentListConfig.RecentFiles != null)
            {
                for (int intIndex = 0; intIndex < mobjRecentListConfig.RecentFiles.Count; intIndex++)
                {
                    if (mobjRecentListConfig.RecentFiles[intIndex].ID.Trim().ToUpper() == pstrLocalFileID.Trim().ToUpper())
                    {
                        pintFileIndex = intIndex;
                        return true;
                    }
                }
            }
            //Default is false
            pintFileIndex = -1;
            return false;
        }
        /// <summary>
        /// Removes the entry at index 0, which is the oldest added because Add appends. On an empty
        /// list the removal throws and the method returns false, and the change is not saved here.
        /// </summary>
        public bool RemoveLastFile()
        {
            try
            {
                mobjRecentListConfig.RecentFiles.Remove();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns false instead of throwing when pintIndex is outside 0..Count-1.
        /// </summary>
        public bool RemoveExistingFile(int pintIndex)
        {
            try
            {
                mobjRecentListConfig.RecentFiles.Remove(pintIndex);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first entry whose trimmed, upper-cased LocalFileURL equals the argument's,
        /// or null when none does. Unlike IsExists, it does not check the config for null.
        /// </summary>
        public RecentFile GetRecentFile(string pstrLocalFileURL)
        {
            foreach (RecentFile objRecentFile in mobjRecentListConfig.RecentFiles)
            {
                if (objRecentFile.LocalFileURL.Trim().ToUpper() == pstrLocalFileURL.Trim().ToUpper())
                {
                    return (objRecentFile);
                }

            }
            return null;
        }
    }

    public class RecentListConfig
    {

        /// <summary>
        /// Starts with an empty collection so a new config can be added to without a null check.
        /// </summary>
        public RecentListConfig()
        {
            RecentFiles = new SeldaTra.RecentFiles();
        }
        public RecentFiles RecentFiles { get; set; }
    }
    /// <summary>
    /// Wraps an untyped ArrayList. Add accepts only RecentFile and the indexer casts back, so
    /// elements stay RecentFile as long as only this class adds them. It reports itself as
    /// unsynchronized with no SyncRoot and offers no locking of its own.
    /// </summary>
    public class RecentFiles : ICollection
    {
        private ArrayList malRecentFiles;
        public RecentFiles()
        {
            malRecentFiles = new ArrayList();
        }
        public bool IsSynchronized
        {
            get { return false; }
        }
        public int Count
        {
            get { return malRecentFiles.Count; }
        }
        public void CopyTo(System.Array array, int index)
        {
        }
        public object SyncRoot
        {
            get { return null; }
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return malRecentFiles.GetEnumerator();
        }
        /// <summary>
        /// Read-only indexer. An out-of-range index throws ArgumentOutOfRangeException from the
        /// ArrayList.
        /// </summary>
        public RecentFile this[int piIndex]
        {//Indexer
            get { return (RecentFile)malRecentFiles[piIndex]; }
        }
        public void Add(RecentFile poFile)
        {//Add New Recent File 
            malRecentFiles.Add(poFile);
        }
        public void Remove()
        {
            Remove(0);
        }
        public void Remove(int pintIndex)
        {
            malRecentFiles.RemoveAt(pintIndex);
        }
    }

    public class RecentFile
    {
        /// <summary>
        /// Sets every string to empty and Isonlinemode to true, so a record built without arguments
        /// has no null ID or LocalFileURL for the lookups' Trim calls.
        /// </summary>
        public RecentFile()
        {
            ID = string.Empty;
            FileName = string.Empty;
            LocalFileURL = string.Empty;
            ShortURL = string.Empty;
            MLink = string.Empty;
            FeedMLink = string.Empty;
            VersionNo = string.Empty;
            LastFolderID = string.Empty;
            SiteName = string.Empty;
            LastFolderPath = string.Empty;
            LastModifiedBy = string.Empty;
            LastModifiedOn = string.Empty;
            Description = string.Empty;
            FileHeader = string.Empty;
            UpdatedAt = string.Empty;
            SiteURL = string.Empty;
            Isonlinemode = true;
            FileDestiPath = string.Empty;
            IsNewVersionAvailable = false;
            IsSaveToDrafts = false;
        }
        public RecentFile(string pstrID, string pstrFileName, string pstrLocalFileURL, string pstrShortURL, string mlink, string feedmlink, string pstrVersionNo,
            string pstrLastFolderID, string pstrSiteName, string pstrLastFolderPath, string pstrLastModifiedBy, string pstrLastModifiedOn, string pstrDescription, string pstrFileHeader, string pstrUpdatedAt, string pstrSiteURL, bool Isonlinemode, string FileDestiPath, bool isNewVersionAvailable, bool isSaveToDrafts)
        {
            ID = pstrID;
            FileName = pstrFileName;
            LocalFileURL = pstrLocalFileURL;
            ShortURL = pstrShortURL;
            MLink = mlink;
            FeedMLink = feedmlink;
            VersionNo = pstrVersionNo;
            LastFolderID = pstrLastFolderID;
            SiteName = pstrSiteName;
            LastFolderPath = pstrLastFolderPath;
            LastModifiedBy = pstrLastModifiedBy;
            LastModifiedOn = pstrLastModifiedOn;
            Description = pstrDescription;
            FileHeader = pstrFileHeader;
            UpdatedAt = pstrUpdatedAt;
            SiteURL = pstrSiteURL;
            this.Isonlinemode = Isonlinemode;
            this.FileDestiPath = FileDestiPath;
            IsNewVersionAvailable = isNewVersionAvailable;
            IsSaveToDrafts = isSaveToDrafts;
        }

        public bool Isonlinemode
        {
            get;
            set;
        }
        public string ID
        {
            get;
            set;
        }
        public string FileDestiPath
        {
            get;
            set;
        }
        public string LastFolderPath
        {
            get;
            set;
        }
        public string LocalFileURL
        {
            get;
            set;
        }
        public string UpdatedAt
        {
            get;
            set;
        }
        public string VersionNo
        {
            get;
            set;
        }
        public string ShortURL
        {
            get;
            set;
        }
        public string MLink
        {
            get;
            set;
        }
        public string FeedMLink
        {
            get;
            set;
        }
        public string FileName
        {
            get;
            set;
        }
        public string LastFolderID
        {
            get;
            set;
        }
        public string SiteName
        {
            get;
            set;
        }
        public string SiteURL
        {
            get;
            set;
        }
        public string LastModifiedBy
        {
            get;
            set;
        }
        public string LastModifiedOn
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }
        /// <summary>
        /// With XmlSerializer, this property is written as an attribute of the RecentFile element
        /// rather than as a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string FileHeader
        {
            get;
            set;
        }

        public bool IsNewVersionAvailable
        {
            get;
            set;
        }

        public bool IsSaveToDrafts
        {
            get;
            set;
        }
    }
}
