/*
 * Opens a repository document in Office, either from a file inside the local sync folder or by
 * file ID from the web, and records it in the per-application recent list. StartOpenSyncDocProcess
 * fetches the file's metadata on a helper thread and passes the table to LaunchDocument.
 * LaunchDocument reuses a recorded local copy when one exists. Otherwise it copies the file into
 * the site's document folder, downloads the latest version unless the sync journal's ETag matches
 * the server's, writes a recent-file entry and starts the file. Worker threads update and close
 * the progress window through the UI dispatcher captured at construction, so the object should be
 * created on the UI thread. Errors are logged and become a false result.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using SeldaTra;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;
using System.Windows;

namespace OfficeConnectUI
{
    public class OpenSyncDocument
    {
        /// <summary>
        /// Site supplying the server URL, cookies and name used for requests and for local folder
        /// paths.
        /// </summary>
        SeldaTra.SiteOffice mobjSite;
        private SeldaTra.SiteOffice objSite
        {
            get { return mobjSite; }
            set { mobjSite = value; }
        }
        /// <summary>
        /// Set by the caller before starting: when true, the copy into the document folder is
        /// skipped and the entry is recorded as OpenFromRecent.
        /// </summary>
        public bool openFromRecentTab = false;
        public bool openFromWeb = false;
        /// <summary>
        /// Full local path inside the sync folder, or the file ID when opened from the web (see
        /// constructor).
        /// </summary>
        private string Relativefullfilepath = string.Empty;
        private string relativepath = string.Empty;
        /// <summary>
        /// Set only in the web case; LaunchDocument shadows it with the ID read from the server
        /// row.
        /// </summary>
        public string fileID = string.Empty;
        /// <summary>
        /// Dispatcher of the constructing thread; worker threads use it to touch the progress
        /// window.
        /// </summary>
        Dispatcher currentDispatcher = Dispatcher.CurrentDispatcher;

        protected delegate void UpdaterDelegate();
        ProgressBarWindow mobjProgressBarWindow;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Relativefullfilepath"></param>
        public OpenSyncDocument(string Relativefullfilepath, SeldaTra.SiteOffice objSite, bool popenFromWeb)
        {
            try
            {
                this.Relativefullfilepath = Relativefullfilepath;
                this.objSite = objSite;
                openFromWeb = popenFromWeb;
                // Sync-folder case: derive the server-relative path that getMLink expects.
                if (!openFromWeb)
                {
                    if (Relativefullfilepath != "")
                    {

                        // Example: the sync root plus "\Team\a b.docx" becomes "\Team\a b.docx",
                        // then "/Team/a b.docx", then "%2FTeam%2Fa%20b.docx", because
                        // EscapeDataString also escapes the slashes.
                        relativepath = Relativefullfilepath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                        relativepath = relativepath.Replace('\\', '/');
                        relativepath = Uri.EscapeDataString(relativepath);
                    }
                }
                else
                {
                    // Web case: the first argument is a file ID, not a path, and
                    // Relativefullfilepath keeps that ID too.
                    fileID = Relativefullfilepath;

                }
            }
            catch (Exception ex)
            {
                // The constructor does not throw; a failure leaves relativepath empty and is only
                // logged.
                Helper.WriteToLogFile("OpenSyncDocument constructor " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Start Process of Get File Info and get online or local document
        /// </summary>
        public bool StartOpenSyncDocProcess()
        {
            try
            {
                DataTable dt = null;
                // Metadata is fetched on a separate STA thread; Join blocks the caller until that
                // thread ends, so dt is assigned before it is read.
                Thread oThd = new Thread(new ThreadStart(delegate
                {
                    try
                    {
                        dt = GetFileInfoDatatable();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("GetFileInfoDatatable from SYNC Thread officeplugin" + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
                    }
                }));

                oThd.SetApartmentState(ApartmentState.STA);
                oThd.Start();

                oThd.Join();

                // Null when the lookup failed or the server returned an error; false is then
                // returned without launching anything.
                if (dt != null)
                {
                    if (LaunchDocument(dt))
                        return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartOpenSyncDocProcess " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
            return false;

        }

        /// <summary>
        /// Get File info from DataTable and launch file
        /// </summary>
        /// <param name="dtFileinfo"></param>
        /// <returns></returns>
        private bool LaunchDocument(DataTable dtFileinfo)
        {
            // Only the first row of the table is used.
            try
            {
                RecentFileList recentFileList = null;
                int uniqueValIndex = -1;

                DraftsList draftsList = new DraftsList();
                string fileID = dtFileinfo.Rows[0]["ID"].ToString();

                // Checks the drafts list for this ID; uniqueValIndex is overwritten by the
                // recent-list lookup below.
                bool isLocalFileExists = draftsList.IsIDExists(fileID, out uniqueValIndex);
              
                string fileExtension = string.Empty;
                // The extension comes from the local path in the sync case and from the server
                // file name in the web case, with the leading dot removed.
                if (!openFromWeb)
                    fileExtension = Path.GetExtension(Relativefullfilepath).TrimStart(new Char[] { '.' });
                else
                    fileExtension = Path.GetExtension(dtFileinfo.Rows[0]["filename"].ToString()).TrimStart(new Char[] { '.' });

                // Picks the Office application list by extension, case-insensitively; any other
                // extension leaves recentFileList null, and the method returns false without
                // opening anything.
                if (fileExtension.ToUpper() == "DOC" || fileExtension.ToUpper() == "DOCX")
                {
                    recentFileList = new RecentFileList("Word");
                }
                else if (fileExtension.ToUpper() == "CSV" || fileExtension.ToUpper() == "XLS" || fileExtension.ToUpper() == "XLSX")
                {
                    recentFileList = new RecentFileList("Excel");
                }
                else if (fileExtension.ToUpper() == "PPT" || fileExtension.ToUpper() == "PPTX")
                {
                    recentFileList = new RecentFileList("PowerPoint");
                }

                if (recentFileList != null)
                {
                    recentFileList.IsIDExists(fileID, out uniqueValIndex);
                    // Shortcut: an ID present in both the drafts list and the recent list, whose
                    // recorded local file still exists, is launched directly with no copy,
                    // download or list update.
                    if (isLocalFileExists && uniqueValIndex > -1 && File.Exists(recentFileList.RecentFiles[uniqueValIndex].LocalFileURL))
                    {
                        RecentFile localRecentFile = recentFileList.RecentFiles[uniqueValIndex];
                        LaunchFile(localRecentFile.LocalFileURL);
                        return true;
                    }

                    // The destination is the folder for this site and ID plus the server file
                    // name; CombineWithinFolder throws if the name would leave that folder, which
                    // ends in the catch and a false result.
                    string lstrdestiFilepath = CombineWithinFolder(Helper.GetDirectoryPath(objSite.Name, fileID), dtFileinfo.Rows[0]["filename"].ToString());
                    // Not opened from the recent tab: seed the destination with the current file,
                    // overwriting any earlier copy.
                    if (!openFromRecentTab)
                    {


                        if (!openFromWeb)
                        {

                            File.Copy(Relativefullfilepath, lstrdestiFilepath, true);

                        }
                        else
                        {
                            // The web case copies from the plug-in's own folder for this site and
                            // ID instead of the sync folder.
                            string phyiscaleFilepath = CombineWithinFolder(Helper.GetOfficePluginDirectoryPath(objSite.Name, this.fileID), dtFileinfo.Rows[0]["filename"].ToString());
                            File.Copy(phyiscaleFilepath, lstrdestiFilepath, true);
                        }
                    }
                    // Remains "0" if the download thread fails before setting it.
                    string VersionNumber = "0";

                    string localUTCTimeStamp = dtFileinfo.Rows[0]["updated_at"].ToString();
                    string localFileETag = string.Empty;
                    if (dtFileinfo.Rows[0]["etag"] != null)
                        localFileETag = dtFileinfo.Rows[0]["etag"].ToString();

                    // updated_at is Unix time in seconds parsed as an int; for example 86400
                    // becomes 1970-01-02 and is kept as a short date in the current culture. A
                    // non-numeric value throws, and the method returns false.
                    if (dtFileinfo.Rows[0]["updated_at"] != null)
                    {
                        int lngUnixTimeStamp = int.Parse(dtFileinfo.Rows[0]["updated_at"].ToString());
                        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);
                        DateTime updatedDate = epoch.AddSeconds(lngUnixTimeStamp);
                        localUTCTimeStamp = updatedDate.ToShortDateString();
                    }
                   

                    string csyncFileETag = string.Empty;

                    // Finds the nearest ancestor folder holding the sync client's journal so that
                    // the local ETag can be looked up.
                    string csyncDocumentWithPath = GetCSyncJournalFilePath();
                    if (csyncDocumentWithPath != string.Empty)
                    {
                        // The path relative to the journal folder is the key for the ETag lookup.
                        string lstrSyncDocumentPath = Relativefullfilepath.Replace(csyncDocumentWithPath + "\\", "");
                        if (lstrSyncDocumentPath != string.Empty)
                            csyncFileETag = DatabaseManager.GetETag(csyncDocumentWithPath + "\\.csync_journal.db", lstrSyncDocumentPath);
                    }

                 
                    // Matching journal and server ETags mean the synced file is current, so the
                    // server's version number is used and nothing is downloaded; otherwise, in the
                    // sync case, the latest version is downloaded over the copy.
                    if (csyncFileETag != string.Empty && localFileETag != string.Empty && csyncFileETag == localFileETag && !openFromWeb)
                    {
                        VersionNumber = dtFileinfo.Rows[0]["version_no"].ToString();
                    }
                    else
                    {
                        //Download

                        if (!openFromWeb)
                        {
                            // The worker is not run here; it is passed to DownloadFile, and its
                            // ProgressChanged events update the window.
                            BackgroundWorker lobjBackgroundWorker1 = new BackgroundWorker();
                            mobjProgressBarWindow = new ProgressBarWindow(false);
                            mobjProgressBarWindow.ProgressBar.Maximum = 100;
                            // Cancel is hidden, so the download cannot be aborted from the window.
                            mobjProgressBarWindow.btnCancel.Visibility = Visibility.Hidden;
                            lobjBackgroundWorker1.WorkerSupportsCancellation = true;
                            lobjBackgroundWorker1.WorkerReportsProgress = true;
                            lobjBackgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(lobjBackgroundWorker1_ProgressChanged);

                            mobjProgressBarWindow.ProgressBarFileName.Text = "Downloading Latest Version" + '"' + dtFileinfo.Rows[0]["filename"].ToString() + '"';
                            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
                            // The download runs on an MTA thread while ShowDialog below blocks
                            // this thread; the worker closes the window through the dispatcher on
                            // both success and failure, which releases ShowDialog.
                            Thread oThd2 = new Thread(new ThreadStart(delegate
                            {
                                try
                                {

                                    Connector lclsConnector = new Connector(objSite.URL);
                                    int versionNumber = 0;
                                    lclsConnector.DownloadFile(dtFileinfo.Rows[0]["short_url"].ToString(), lstrdestiFilepath, objSite.Cookies, out versionNumber, ref lobjBackgroundWorker1);
                                    // Written on the worker thread and read only after ShowDialog
                                    // returns, which happens after the window has been closed.
                                    VersionNumber = Convert.ToString(versionNumber);
                                    currentDispatcher.Invoke(new UpdaterDelegate(delegate
                                    {
                                        mobjProgressBarWindow.IsCloseEnable = true;
                                        mobjProgressBarWindow.Close();
                                    }), null);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("DownloadFile from SYNC Thread officeplugin" + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
                                    currentDispatcher.Invoke(new UpdaterDelegate(delegate
                                    {
                                        mobjProgressBarWindow.IsCloseEnable = true;
                                        mobjProgressBarWindow.Close();
                                    }), null);
                                }
                            }));

                            oThd2.SetApartmentState(ApartmentState.MTA);
                            oThd2.Start();

                            mobjProgressBarWindow.ShowDialog();
                        }
                    }
                    string folderPath = string.Empty;
                    if (!openFromWeb)
                    {
                        // Display path for the recent list: the folder part relative to the sync
                        // root, with separators later turned into " > ". Example: "\Team\Docs"
                        // becomes " > Team > Docs".
                        folderPath = Path.GetDirectoryName(Relativefullfilepath);
                        folderPath = folderPath.Replace(SeldaTra.Constants.FENRODORSYNCFOLDERPATH, "");
                    }
                    else
                    {
                        string filename = dtFileinfo.Rows[0]["filename"].ToString();
                        // Web case: strip the file name from the server path, trim trailing
                        // slashes and switch to backslashes, so "/Team/Docs/a.docx" with file name
                        // "a.docx" gives "\Team\Docs".
                        folderPath = dtFileinfo.Rows[0]["path"].ToString().Replace(filename, string.Empty).TrimEnd(new char[] { '/' }).Replace('/', '\\');

                    }
                    folderPath = folderPath.Replace("\\", " > ");
                    // The initial value is always replaced by one of the two branches below.
                    string recenttype = "LastFolderPath";
                    if (!openFromRecentTab)
                    {
                        recenttype = "OpenFromSync";
                    }
                    else
                    {
                        recenttype = "OpenFromRecent";
                    }

                    // Web opens take the version from the server row, whatever happened above.
                    if (openFromWeb)
                    {
                        VersionNumber = dtFileinfo.Rows[0]["version_no"].ToString();
                    }
                    // Records the local copy path, server links, version, uploader, dates and
                    // display folder for this ID before the file is launched.
                    recentFileList.AddRecentFiles(fileID, dtFileinfo.Rows[0]["filename"].ToString(),
                        lstrdestiFilepath, dtFileinfo.Rows[0]["short_url"].ToString(), dtFileinfo.Rows[0]["mlink"].ToString(), dtFileinfo.Rows[0]["mlink"].ToString(), VersionNumber,
                        "LastFolderID", objSite.Name, recenttype, dtFileinfo.Rows[0]["uploader_name"].ToString(),
                        localUTCTimeStamp, dtFileinfo.Rows[0]["description"].ToString(), dtFileinfo.Rows[0]["filename"].ToString(),
                        dtFileinfo.Rows[0]["updated_at"].ToString(), objSite.URL, true, folderPath, false, false);

                    LaunchFile(lstrdestiFilepath);

                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetDocumentInfo " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }

            return false;
        }
        /// <summary>
        /// Updates the progress of downloading
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lobjBackgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState is expected to be a long array; anything else becomes null and is passed
            // on as is.
            long[] llngarrProgressdata = e.UserState as long[];
            int lintProgressValue = Convert.ToInt32(e.ProgressPercentage.ToString());
            // The event may arrive off the UI thread, so the window is updated through the
            // captured dispatcher.
            currentDispatcher.Invoke(new UpdaterDelegate(delegate
            {
                OfficeConnectUI.MSOffice.OfficeApplication.SetProgressBarStatus("Downloaded ", mobjProgressBarWindow, lintProgressValue, llngarrProgressdata);
            }), null);
        }
        /// <summary>
        /// Scratch value for GetCSyncJournalFilePath, kept as a field.
        /// </summary>
        string temppath = string.Empty;
        /// <summary>
        /// Get csync_journal db file path
        /// </summary>
        /// <returns></returns>
        private string GetCSyncJournalFilePath()
        {
            try
            {
                // Walks up the parent folders of the local path until one contains
                // .csync_journal.db. It stops with an empty result at a drive root, where
                // GetDirectoryName gives null, or on reaching the sync root, which itself is never
                // checked. Example: for root\A\B\f.docx it checks root\A\B and then root\A.
                temppath = Relativefullfilepath;
                do
                {
                    temppath = Path.GetDirectoryName(temppath);
                    if (temppath == null || temppath == string.Empty || temppath == Constants.FENRODORSYNCFOLDERPATH)
                        return string.Empty;
                }
                while (!(File.Exists(temppath + @"\.csync_journal.db")));

                return temppath;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetCSyncJournalFilePath " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }

            return string.Empty;

        }

        private static string CombineWithinFolder(string folder, string fileName)
        {
            // Joins with a backslash, then resolves both sides to full paths; if the result does
            // not start with the folder plus a separator (case-insensitive), as with a name like
            // "..\x.docx", InvalidDataException is thrown. The unresolved joined path is what is
            // returned.
            string combinedPath = folder + "\\" + fileName;
            string baseFull = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(combinedPath);
            if (!fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("File name resolves outside of the document folder: " + fileName);
            return combinedPath;
        }

        private void LaunchFile(string fileURL)
        {
            // Opens the file on its own MTA thread and returns at once; success or failure is only
            // logged.
            Thread oThd = new Thread(new ThreadStart(delegate
            {
                try
                {
                    Helper.StartProcess(fileURL, string.Empty, false, false);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("LaunchFile " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
                }
            }));

            oThd.SetApartmentState(ApartmentState.MTA);
            oThd.Start();

        }
        /// <summary>
        /// Get fileinfo from dataset
        /// </summary>
        /// <returns></returns>
        private DataTable GetFileInfoDatatable()
        {
            try
            {
                string jsonResult = string.Empty;


                Connector lclsConnector = new Connector(objSite.URL);
                DataSet prDataSet = null;
                // The sync case looks the file up by its escaped relative path and parses the JSON
                // reply; the web case asks by file ID.
                if (!openFromWeb)
                {
                    jsonResult = lclsConnector.getMLink(relativepath, objSite.Cookies);
                    prDataSet = lclsConnector.GetDataSetFromJSON(jsonResult);
                }
                else
                {
                    prDataSet = lclsConnector.GetFileDetails(fileID, mobjSite.Cookies);
                }
                // Success requires a "file" table with an ID column; a "file" table without ID
                // gives null with no message.
                if (prDataSet.Tables["file"] != null)
                {
                    DataTable dt = prDataSet.Tables["file"];
                    if (dt.Columns.Contains("ID"))
                    {
                        return dt;
                    }
                }
                else if (prDataSet.Tables["error"] != null)
                {
                    // Otherwise each error row's message is shown in a message box on this helper
                    // thread, and null is returned.
                    DataTable dt = prDataSet.Tables["error"];
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        if (dt.Columns.Contains("message"))
                        {
                            string strMessage = dt.Rows[j]["message"].ToString();
                            MessageBox.Show(strMessage, "ERROR");
                        }

                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure, including a null data set, is logged and gives null.
                Helper.WriteToLogFile("GetFileID " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }

            return null;
        }
    }
}
