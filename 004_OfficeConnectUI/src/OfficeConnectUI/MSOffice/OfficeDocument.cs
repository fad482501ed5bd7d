using System;
using System.ComponentModel;
using System.Data;
using System.Threading;
using SeldaTra;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// One open Word, Excel or PowerPoint document: its server properties, its host program and the
    /// server work the three kinds share (hand-off for upload, lock, version details).
    /// </summary>
    public abstract class OfficeDocument
    {
        public DocumentProperties mobjProperties;
        public OfficeApplication mobjApplication;
        public bool mblnIsServerDocument;
        public bool mblnIsFileFromRecentList;
        public bool mblnIsSaveRibbonClicked;
        public bool mblnIsSaveingDocument;
        public bool mblnIsMerged;
        public bool mblnExcelOpenMerge;
        public bool isDocumentModified;
        public string mstrFilePath = string.Empty;
        public string mstrLastFolderID = string.Empty;
        public string CurrentDocumentName = string.Empty;
        public Thread mobjTimer;

        public abstract bool Save(string pstrFolderID, string pstrFileName, SiteOffice pobjSite, ref BackgroundWorker pobjBackgroundWorker);
        public abstract void Close();
        public abstract void Reload(int pintVersionNo);

        /// <summary>Writes a preview of the merge with the given file; false where the program has none.</summary>
        public virtual bool Preview(object pobjFileToOpen, string pstrTempXPS)
        {
            return false;
        }

        /// <summary>Merges the given newer version into the document; false where the program can't.</summary>
        public virtual bool Merge(string pstrFileToMerge, bool pblnIsReview, int pintVersionNo)
        {
            return false;
        }

        /// <summary>
        /// Asks the desktop program to upload the saved file; "200" once the request is handed on, the
        /// reason when it is not (the desktop program not listening). The saved file is sent, not the
        /// dated copy, because the caller deletes that copy on return.
        /// </summary>
        public string UploadFile(string pstrFolderID, string pstrUploadFilePath, string pstrServerFilePath, string pstrFileName, SiteOffice pobjSite, ref BackgroundWorker pobjBackgroundWorker)
        {
            try
            {
                string lstrFolderID = pstrFolderID.Trim() != string.Empty ? pstrFolderID : mstrLastFolderID;
                if (!((dynamic)this).SendFileUploadRequest(mobjProperties.ID, pstrServerFilePath, pstrFileName, mobjProperties.FileDestiPath, lstrFolderID, mobjProperties.VersionNo))
                    return "Not handed on to the desktop program";
                mobjProperties.LocalFileURL = pstrServerFilePath;
                mobjProperties.FileName = pstrFileName;
                mobjProperties.LastFolderID = lstrFolderID;
                return "200";
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - UploadFile " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
                return ex.Message;
            }
        }

        /// <summary>Locks the server file for this user; pblnShowMessage tells the user it is locked.</summary>
        public void LockDocument(bool pblnShowMessage)
        {
            if (new Connector(mobjProperties.objSite.URL).LockFile(mobjProperties.ID, true, mobjProperties.objSite.Cookies))
            {
                mobjProperties.isChecked = true;
                mobjProperties.CheckedOutUser.id = mobjProperties.objSite.ID;
                if (pblnShowMessage)
                    DisplayTaskbarPopUp("Locked for editing", mobjProperties.FileName, false, false);
            }
        }

        public void UnLockDocument(bool pblnShowMessage, bool pblnIsClosing)
        {
            if (new Connector(mobjProperties.objSite.URL).LockFile(mobjProperties.ID, false, mobjProperties.objSite.Cookies))
            {
                mobjProperties.isChecked = false;
                mobjProperties.CheckedOutUser.id = string.Empty;
                if (pblnShowMessage && !pblnIsClosing)
                    DisplayTaskbarPopUp("Unlocked", mobjProperties.FileName, false, false);
            }
        }

        public void EndCoAuthorSession()
        {
            if (mobjTimer != null)
                mobjTimer.Abort();
            mobjTimer = null;
        }

        /// <summary>Records the document's version in its program's recent list.</summary>
        public void SaveDocumentPropertiesForNewVersion(bool pblnIsNewVersionAvailable)
        {
            RecentFileList lobjRecentFiles = new RecentFileList(mobjApplication.mobjApplicationType.ToString());
            int lintIndex;
            RecentFile lobjFile = lobjRecentFiles.IsIDExists(mobjProperties.ID, out lintIndex) ? lobjRecentFiles.RecentFiles[lintIndex] : new RecentFile();
            lobjRecentFiles.AddRecentFiles(mobjProperties.ID, mobjProperties.FileName, mobjProperties.LocalFileURL, lobjFile.ShortURL, lobjFile.MLink, lobjFile.FeedMLink,
                mobjProperties.VersionNo, mobjProperties.LastFolderID, mobjProperties.objSite.Name, lobjFile.LastFolderPath, lobjFile.LastModifiedBy, lobjFile.LastModifiedOn,
                lobjFile.Description, lobjFile.FileHeader, lobjFile.UpdatedAt, mobjProperties.objSite.URL, true, mobjProperties.FileDestiPath, pblnIsNewVersionAvailable, lobjFile.IsSaveToDrafts);
        }

        /// <summary>Reads the server file's name and version into the document properties.</summary>
        public void GetFileInformation()
        {
            try
            {
                DataTable lobjFile = new Connector(mobjProperties.objSite.URL).GetFileDetails(mobjProperties.ID, mobjProperties.objSite.Cookies).Tables["file"];
                if (lobjFile != null && lobjFile.Rows.Count > 0)
                {
                    mobjProperties.FileName = lobjFile.Rows[0]["filename"].ToString();
                    mobjProperties.VersionNo = lobjFile.Rows[0]["version_no"].ToString();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - GetFileInformation " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>A folder path as the lists show it ("A > B") back in file form ("A\B").</summary>
        public string FormetFilePath(string pstrFolderPath)
        {
            return pstrFolderPath?.Replace(" > ", "\\");
        }

        public void DisplayTaskbarPopUp(string pstrMessage, string pstrTitle, bool pblnIsError, bool pblnIsSticky)
        {
            System.Windows.Forms.NotifyIcon lobjIcon = new System.Windows.Forms.NotifyIcon { Icon = System.Drawing.SystemIcons.Information, Visible = true };
            lobjIcon.BalloonTipClosed += (sender, e) => lobjIcon.Dispose();
            lobjIcon.ShowBalloonTip(3000, pstrTitle, pstrMessage, pblnIsError ? System.Windows.Forms.ToolTipIcon.Error : System.Windows.Forms.ToolTipIcon.Info);
        }

        /// <summary>Refreshes the ribbon, which shows this document's data.</summary>
        public void FillTaskpaneData()
        {
            if (mobjApplication.CurrentRibbon != null)
                mobjApplication.CurrentRibbon.Invalidate();
        }
    }
}
