using SeldaTra;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// What the add-in knows of an open document's server file: its id, name, local copy, folder,
    /// version, site and lock.
    /// </summary>
    public class DocumentProperties
    {
        public string ID = string.Empty;
        public string FileName = string.Empty;
        public string LocalFileURL = string.Empty;
        public string LastFolderID = string.Empty;
        public string FileDestiPath = string.Empty;
        public string VersionNo = "0";
        public SiteOffice objSite;
        public bool isChecked;
        public bool isOpenAfterMerge;
        public LockUser CheckedOutUser = new LockUser();

        /// <summary>The user holding the file's lock.</summary>
        public class LockUser
        {
            public string id = string.Empty;
        }
    }
}
