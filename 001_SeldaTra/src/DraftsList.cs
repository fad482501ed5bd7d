/*
 * Keeps a local list of draft file records loaded from the drafts config file, and writes the
 * whole list back after each change it makes. The constructor reads the file through Serializer
 * and starts with an empty DraftsConfig when that read yields null. Lookups match entries by ID or
 * by local file URL, ignoring case and surrounding spaces, and report the first matching index.
 * AddDraftsFile replaces any entry with the same ID by removing it and adding a new RecentFile.
 * Both the removal and the add rewrite the file, so a replacement writes it twice.
 */
using System;
using System.Collections.Generic;

namespace SeldaTra
{
    /// <summary>
    /// This file will handle all the drafts files locally.
    /// </summary>
    public class DraftsList
    {
        /// <summary>
        /// Public field, so outside code can replace it. IsExists and IsIDExists check it for null,
        /// while GetDraftsFile and RemoveExistingFile rely on it being set.
        /// </summary>
        public DraftsConfig mobjDraftsConfig;

        /// <summary>
        /// Constructor
        /// </summary>
        public DraftsList()
        {
            Serializer uConfigSerializer = new Serializer();
            // Reads from Helper.GetDraftsConfigFile(), the same path every save in this class
            // writes to.
            mobjDraftsConfig = uConfigSerializer.ReadDraftsConfig(Helper.GetDraftsConfigFile());

            if (mobjDraftsConfig == null)
            {
                mobjDraftsConfig = new DraftsConfig();
            }
        }

        /// <summary>
        /// Returns the draft files information.
        /// </summary>
        public RecentFiles DraftsFiles
        {
            // Returns the live collection, not a copy. Changes made through it are not written to
            // disk until one of this class's saving methods runs.
            get { return mobjDraftsConfig.RecentFiles; }
        }

        /// <summary>
        /// This method will append the draft file information.
        /// </summary>
        /// <param name="pstrFileName">full path of drafts file</param>
        /// <param name="pstrShortURL">short url of drafts file</param>
        /// <param name="pstrVersionNo">version number</param>
        /// <param name="pstrLastModifiedBy">files modifier</param>
        /// <param name="pstrLastModifiedOn">modified on time</param>
        /// <returns></returns>
        public bool AddDraftsFile(string pstrID,
                                  string pstrFileName,
                                  string pstrLocalFileURL,
                                  string pstrShortURL,
                                  string mlink,
                                  string feedmlink,
                                  string pstrVersionNo,
                                  string pstrLastFolderID,
                                  string pstrSiteName,
                                  string pstrLastFolderPath,
                                  string pstrLastModifiedBy,
                                  string pstrLastModifiedOn,
                                  string pstrDescription,
                                  string pstrFileHeader,
                                  string pstrUpdatedAt,
                                  string pstrSiteURL,
                                  bool Isonlinemode,
                                  string FileDestiPath,
                                  bool isNewVersionAvailable,
                                  bool isSaveToDrafts)
        {
            // Replace by ID: any entry with the same ID is removed first, and that removal saves
            // the file. As long as every add goes through this method, the list keeps at most one
            // entry per ID.
            try
            {
                int index;

                // if file exits then remove it.
                if (this.IsIDExists(pstrID, out index))
                    RemoveExistingFile(index);

                RecentFile file = new RecentFile(pstrID,
                                                 pstrFileName,
                                                 pstrLocalFileURL,
                                                 pstrShortURL,
                                                 mlink,
                                                 feedmlink,
                                                 pstrVersionNo,
                                                 pstrLastFolderID,
                                                 pstrSiteName,
                                                 pstrLastFolderPath,
                                                 pstrLastModifiedBy,
                                                 pstrLastModifiedOn,
                                                 pstrDescription,
                                                 pstrFileHeader,
                                                 pstrUpdatedAt,
                                                 pstrSiteURL,
                                                 Isonlinemode,
                                                 FileDestiPath ,
                                                 isNewVersionAvailable,
                                                 isSaveToDrafts);

                // The new record goes through RecentFiles.Add and then the whole config is saved.
                // The method returns the save result.
                this.mobjDraftsConfig.RecentFiles.Add(file);

                Serializer uConfigSerializer = new Serializer();
                return uConfigSerializer.SaveDraftsConfig(mobjDraftsConfig, Helper.GetDraftsConfigFile());
            }
            catch
            {
                // Any exception is swallowed and reported as false. That includes a null pstrID
                // reaching Trim in IsIDExists when the list has entries.
                return false;
            }
        }

        /// <summary>
        /// This method will check whether the file exists or not.
        /// </summary>
        /// <param name="pstrLocalFileURL"></param>
        /// <param name="pintFileIndex"></param>
        /// <returns></returns>
        public bool IsExists(string pstrLocalFileURL, out int pintFileIndex)
        {
            // Returns the first entry whose LocalFileURL equals the argument after Trim and
            // ToUpper. For example, " C:\Drafts\a.docx" matches "c:\drafts\A.DOCX". No match, or a
            // null config, gives -1 and false. A null argument throws only once the loop compares
            // it with an entry.
            if (this.mobjDraftsConfig != null && this.mobjDraftsConfig.RecentFiles != null)
            {
                for (int i = 0; i < this.mobjDraftsConfig.RecentFiles.Count; i++)
                {
                    if (this.mobjDraftsConfig.RecentFiles[i].LocalFileURL.Trim().ToUpper() == pstrLocalFileURL.Trim().ToUpper())
                    {
                        pintFileIndex = i;
                        return true;
                    }
                }
            }
            pintFileIndex = -1;
            return false;
        }

        /// <summary>
        /// This method will check whether the file exists or not.
        /// </summary>
        /// <param name="pstrLocalFileID"></param>
        /// <param name="pintFileIndex"></param>
        /// <returns></returns>
        public bool IsIDExists(string pstrLocalFileID, out int pintFileIndex)
        {
            if (this.mobjDraftsConfig != null && this.mobjDraftsConfig.RecentFiles != null)
            {
                for (int i = 0; i < this.mobjDraftsConfig.RecentFiles.Count; i++)
                {
                    // The same trimmed, upper-cased comparison, applied to ID. AddDraftsFile and
                    // RemoveExistingFile(string) use it to find the entry to replace or remove.
                    if (this.mobjDraftsConfig.RecentFiles[i].ID.Trim().ToUpper() == pstrLocalFileID.Trim().ToUpper())
                    {
                        pintFileIndex = i;
                        return true;
                    }
                }
            }
            pintFileIndex = -1;
            return false;
        }

        /// <summary>
        /// This method will remove the existing file.
        /// </summary>
        /// <param name="pstrLocalFileID"></param>
        /// <returns></returns>
        public bool RemoveExistingFile(string pstrLocalFileID)
        {
            try
            {
                int index = -1;
                // The bool result is ignored. index stays -1 when nothing matches, so an unknown
                // ID returns false without rewriting the file.
                IsIDExists(pstrLocalFileID, out index);
                if (index > -1)
                    return RemoveExistingFile(index);
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// This method will remove the existing file.
        /// </summary>
        /// <param name="pintIndex"></param>
        /// <returns></returns>
        public bool RemoveExistingFile(int pintIndex)
        {
            try
            {
                // The index must come from a lookup on the current list and goes straight to
                // RecentFiles.Remove. The file is rewritten only if that call returns, and any
                // exception comes back as false.
                this.mobjDraftsConfig.RecentFiles.Remove(pintIndex);
                Serializer uConfigSerializer = new Serializer();
                return uConfigSerializer.SaveDraftsConfig(mobjDraftsConfig, Helper.GetDraftsConfigFile());
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// This method will return the draft file object.
        /// </summary>
        /// <param name="pstrLocalFileURL"></param>
        /// <returns></returns>
        public RecentFile GetDraftsFile(string pstrLocalFileURL)
        {
            // Uses the same trimmed, case-insensitive match as IsExists and returns the entry
            // itself, or null. Unlike IsExists, it does not check mobjDraftsConfig for null and
            // lets exceptions escape.
            foreach (RecentFile file in this.mobjDraftsConfig.RecentFiles)
            {
                if (file.LocalFileURL.Trim().ToUpper() == pstrLocalFileURL.Trim().ToUpper())
                    return file;
            }
            return null;
        }
    }
}
