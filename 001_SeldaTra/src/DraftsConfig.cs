using System.Xml.Serialization;

namespace SeldaTra
{
    /// <summary>
    /// Root of the drafts config.
    /// </summary>
    public class DraftsConfig
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DraftsConfig()
        {
            // Created here so a new config never has a null RecentFiles list.
            RecentFiles = new RecentFiles();
        }

        /// <summary>
        /// Recent Files
        /// </summary>
        public RecentFiles RecentFiles { get; set; }
    }
}
