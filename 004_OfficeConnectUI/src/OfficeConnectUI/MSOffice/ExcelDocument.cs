/*
 * Wraps one open Excel workbook and implements the OfficeDocument operations for preview, save,
 * merge and close, plus two pipe messages to FenroDor. Save writes the workbook twice in shared
 * access mode, first to a dated conflict copy and then to the target path, passes both paths to
 * UploadFile, and deletes the conflict copy afterward. Merge runs a fixed chain: save the
 * workbook, SaveLocalCopy records a dated snapshot path in mstrTempPathSaveLocalCopy,
 * MergeLocalFile merges that snapshot into the incoming file in a hidden second Excel instance and
 * replaces the local file, then OpenLocalCopy reopens it. Preview also merges in a hidden
 * instance, but into a throwaway copy that it exports to XPS.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using SeldaTra;
using Microsoft.Office.Interop.Excel;

namespace OfficeConnectUI.MSOffice
{
    public class ExcelDocument : OfficeDocument
    {
        private delegate void OpenMergedFilekDelegate(string pstrFileLocPath, DocumentProperties pobjOfficeDocument, Dispatcher pobjDispatcher);

        private delegate void OpenNewFileDelegate(string pstrPath, DocumentProperties pobjOfficeDocument);

        public delegate void UpdaterDelegate();

        /// <summary>
        /// The workbook this object wraps; Save, Merge and Close act on it, and MergeLocalFile
        /// swaps it for the merged workbook.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Workbook mobjDocument;

        public static Microsoft.Office.Interop.Excel.Workbook mobjWorkBook;

        /// <summary>
        /// Reused as the omitted optional argument in the COM Close call.
        /// </summary>
        private object mobjMissing = Missing.Value;

        /// <summary>
        /// Shared state between SaveLocalCopy, which sets this dated snapshot path, and
        /// MergeLocalFile, which merges from it and deletes it, so SaveLocalCopy must run first.
        /// </summary>
        private string mstrTempPathSaveLocalCopy = string.Empty;

        public ExcelDocument()
        {
        }

        public ExcelDocument(Microsoft.Office.Interop.Excel.Workbook pobjDocument, bool pblnIsServerDocument, bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties, OfficeApplication pobjApplication)
        {
            this.isDocumentModified = false;
            Helper.WriteToLogFile("ExcelDocument.cs -  ExcelDocument start", LoggingLevel.DebugLevel4);
            this.mobjApplication = pobjApplication;
            this.mobjDocument = pobjDocument;
            this.mblnIsServerDocument = pblnIsServerDocument;
            this.mstrFilePath = pstrFilePath;
            base.mobjProperties = pobjProperties;
            // The workbook's name is captured once here and is not refreshed by later SaveAs calls
            // in this class.
            this.CurrentDocumentName = pobjDocument.Name;
            this.mblnIsFileFromRecentList = pblnIsFileFromRecentList;
            this.InitializeDocument();
            Helper.WriteToLogFile("ExcelDocument.cs -  ExcelDocument end", LoggingLevel.DebugLevel4);
        }

        public void InitializeDocument()
        {
        }

        /// <summary>
        /// Builds an XPS preview of what the workbook would look like after merging pobjFileToOpen,
        /// without touching the user's open workbook: it saves the current workbook, copies its
        /// local file, merges into the copy in a hidden Excel instance, exports, then deletes both
        /// the copy and the merge source. Returns false on any error after best-effort cleanup.
        /// </summary>
        public override bool Preview(object pobjFileToOpen, string pstrTempXPS)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  Preview start", LoggingLevel.DebugLevel4);
            object value = Missing.Value;
            object value2 = false;

            Microsoft.Office.Interop.Excel.Application application = null;
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            string stpath = string.Empty;

            try
            {
                try
                {
                    // Starts a separate, hidden Excel process through COM so that the merge and
                    // export never run inside the user's visible instance.
                    application = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                    application.Visible = false;
                    // The flag brackets the programmatic Save so that it is raised only while this
                    // Save runs; the save puts the latest edits on disk before the file is copied
                    // below.
                    mblnIsSaveRibbonClicked = true;
                    this.mobjDocument.Save();
                    mblnIsSaveRibbonClicked = false;

                    application.DisplayAlerts = false;
                    stpath = string.Empty;
                    // Keeps the directory of the local file including its trailing backslash, e.g.
                    // "C:\a\Book.xlsx" gives "C:\a\"; with no backslash in the path, LastIndexOf
                    // returns -1 and the result is an empty string.
                    stpath = base.mobjProperties.LocalFileURL.ToString().Trim().Remove(base.mobjProperties.LocalFileURL.ToString().Trim().LastIndexOf('\\') + 1);
                    // Builds the copy's name from the document's file name, so "Book.xlsx" becomes
                    // "C:\a\Book_OnlyPreviewFile.xlsx"; the copy is overwritten if it already
                    // exists.
                    stpath = stpath + Path.GetFileNameWithoutExtension(base.mobjProperties.FileName) + "_OnlyPreviewFile" + Path.GetExtension(base.mobjProperties.FileName);
                    File.Copy(base.mobjProperties.LocalFileURL, stpath, true);
                    // Opens the copy as writable (ReadOnly false, Editable true) and ignores any
                    // read-only recommendation, because MergeWorkbook needs to modify it.
                    workbook = application.Workbooks.Open(stpath.ToString(), value, value2, value, value, value, true, value, value, true, value, value, value, value, value);

                    workbook.MergeWorkbook(pobjFileToOpen);

                    // Writes the merged result to the caller's XPS path; the remaining optional
                    // export arguments are left at their defaults.
                    workbook.ExportAsFixedFormat(XlFixedFormatType.xlTypeXPS, pstrTempXPS, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                    workbook.Close(Missing.Value, Missing.Value, Missing.Value);
                    workbook = null;
                    // The merge source is removed on success only; on failure the catch block
                    // leaves pobjFileToOpen in place.
                    File.Delete(pobjFileToOpen.ToString());
                    if (File.Exists(stpath.Trim()))
                    {
                        File.Delete(stpath.Trim());
                    }
                    application.DisplayAlerts = true;
                    application.Quit();
                    return true;
                }
                catch (Exception exception)
                {
                    // Cleanup in the catch is wrapped in its own try so that a failure while
                    // closing Excel or deleting the copy is logged instead of replacing the
                    // original result of false.
                    Helper.WriteToLogFile("ExcelDocument.cs -  Preview " + exception.Message + ": :" + exception.StackTrace, LoggingLevel.ErrorLevel, null, isProduction: true);
                    try
                    {
                        if (workbook != null)
                        {
                            // Passing false discards the partly merged copy instead of saving it.
                            workbook.Close(false, Missing.Value, Missing.Value);
                        }
                        if (application != null)
                        {
                            application.DisplayAlerts = true;
                            application.Quit();
                        }
                        if (stpath != string.Empty && File.Exists(stpath.Trim()))
                        {
                            File.Delete(stpath.Trim());
                        }
                    }
                    catch (Exception cleanupException)
                    {
                        Helper.WriteToLogFile("ExcelDocument.cs -  Preview " + cleanupException.Message + ": :" + cleanupException.StackTrace, LoggingLevel.ErrorLevel, null, isProduction: true);
                    }
                    return false;
                }
            }
            finally
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  Preview end", LoggingLevel.DebugLevel4);
            }
        }


        /// <summary>
        /// Saves the workbook in shared mode and uploads it. pstrFolderID picks where the files go:
        /// empty means beside the local file, otherwise the directory that Helper maps for the site
        /// and folder. Returns false when the upload does not answer "200" or when the save throws.
        /// </summary>
        public override bool Save(string pstrFolderID, string pstrFileName, SiteOffice pobjSite, ref BackgroundWorker pobjBackgroundWorker)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  Save start", LoggingLevel.DebugLevel4);
            mblnIsSaveRibbonClicked = true;
            object value = false;
            object missing = Missing.Value;

            string stFilepathConflit = string.Empty;
            string stGlobalPath = string.Empty;
            string lastFolder = string.Empty;
            try
            {
                // An empty file name falls back to the document's own name; null is not handled
                // here.
                if (pstrFileName == string.Empty)
                {
                    pstrFileName = base.mobjProperties.FileName;
                }
                // A whitespace-only folder ID counts as empty here, but the branch below compares
                // the untrimmed value, so "  " still takes the site-directory branch while using
                // the stored LastFolderID.
                if (pstrFolderID.Trim() != string.Empty)
                {
                    lastFolder = pstrFolderID;
                }
                else
                {
                    lastFolder = mobjProperties.LastFolderID;
                }
                mstrLastFolderID = lastFolder;
                this.mobjDocument.CheckCompatibility = false;
                //Save and upload the file.
                if (base.mobjProperties != null && pstrFolderID == string.Empty)
                {
                    // Example: LocalFileURL "C:\a\Book.xlsx" and file "Book.xlsx" give
                    // stGlobalPath "C:\a\Book.xlsx" and a conflict path
                    // "C:\a\dd-MMM-yyyy_Book.xlsx" stamped with today's date.
                    stGlobalPath = base.mobjProperties.LocalFileURL.Substring(0, base.mobjProperties.LocalFileURL.LastIndexOf("\\")) + "\\" + pstrFileName;
                    stFilepathConflit = base.mobjProperties.LocalFileURL.Substring(0, base.mobjProperties.LocalFileURL.LastIndexOf("\\")) + "\\" + DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;
                }
                else
                {
                    stGlobalPath = Helper.GetDirectoryPath(pobjSite.Name, lastFolder) + "\\" + pstrFileName;
                    // In the site-directory branch, the conflict copy's name also starts with an
                    // underscore before the date.
                    stFilepathConflit = Helper.GetDirectoryPath(pobjSite.Name, lastFolder) + "\\_" + DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;
                }

                if (this.mblnIsServerDocument)
                {
                    // Any existing file at the target is deleted first so that SaveAs does not
                    // stop on an overwrite prompt.
                    if (File.Exists(stFilepathConflit))
                    {
                        File.Delete(stFilepathConflit);
                    }
                    // Arguments are Filename, FileFormat, Password, WriteResPassword,
                    // ReadOnlyRecommended false, CreateBackup, and AccessMode xlShared, which
                    // saves the workbook as shared.
                    this.mobjDocument.SaveAs(stFilepathConflit, missing, missing, missing, value, missing, XlSaveAsAccessMode.xlShared);
                    if (File.Exists(stGlobalPath))
                    {
                        File.Delete(stGlobalPath);
                    }
                    // Saving to stGlobalPath last leaves the open workbook attached to the target
                    // path rather than to the conflict copy.
                    this.mobjDocument.SaveAs(stGlobalPath, missing, missing, missing, value, missing, XlSaveAsAccessMode.xlShared);
                }
                else
                {
                    if (File.Exists(stFilepathConflit))
                    {
                        File.Delete(stFilepathConflit);
                    }
                    this.mobjDocument.SaveAs(stFilepathConflit, missing, missing, missing, value, missing, XlSaveAsAccessMode.xlShared);
                    if (File.Exists(stGlobalPath))
                    {
                        File.Delete(stGlobalPath);
                    }
                    this.mobjDocument.SaveAs(stGlobalPath, missing, missing, missing, value, missing, XlSaveAsAccessMode.xlShared);
                }

                // UploadFile gets both the conflict copy and the final path; only a result of
                // exactly "200" counts as success. The file is added to Excel's recent list even
                // when the upload fails.
                bool uploaded = this.UploadFile(pstrFolderID, stFilepathConflit, stGlobalPath, pstrFileName, pobjSite, ref pobjBackgroundWorker) == "200";
                this.mobjDocument.Application.RecentFiles.Add(stGlobalPath);
                if (!uploaded)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // A match is tested on the exact exception message text; on that code the user
                    // is told that shared mode failed because of tables or XML maps, and any other
                    // error shows its raw message.
                    if (ex.Message == "Exception from HRESULT: 0x800A03EC")
                    {
                        System.Windows.MessageBoxButton button = System.Windows.MessageBoxButton.OK;
                        System.Windows.MessageBoxImage image = System.Windows.MessageBoxImage.Asterisk;

                        System.Windows.MessageBox.Show("This workbook cannot be saved in a shared (co-author ready) mode because it contains Excel tables or XML maps. Please convert the tables to ranges and remove the XML maps to be able to collaboratively work on it with your colleagues and try to save the workbook again.", "Save Error", button, image);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(ex.Message, "ERROR - ExcelDocument");
                    }

                    mblnIsSaveingDocument = false;
                    this.mblnIsSaveRibbonClicked = false;
                    return false;
                }
                catch (Exception ex1)
                {
                    Helper.WriteToLogFile("ExcelDocument.cs -  Save " + ex1.Message + "::" + ex1.StackTrace, LoggingLevel.ErrorLevel, null, isProduction: true);
                }
            }
            finally
            {
                // The conflict copy is deleted on every exit path, after the upload has used it.
                mblnIsSaveRibbonClicked = false;
                try
                {
                    if (File.Exists(stFilepathConflit.Trim()))
                    {
                        File.Delete(stFilepathConflit.Trim());
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ExcelDocument.cs -  Save " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ErrorLevel, null, isProduction: true);
                }
                Helper.WriteToLogFile("ExcelDocument.cs -  Save end", LoggingLevel.DebugLevel4);
            }

            return true;
        }

        /// <summary>
        /// Despite its name, pstrFolderID is a full file path here; Merge passes the local file
        /// URL. The method records a dated snapshot path and, for server documents only, copies the
        /// file there. It returns true even when it copies nothing.
        /// </summary>
        public bool SaveLocalCopy(string pstrFolderID, string pstrFileName, SiteOffice pobjSite)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  SaveLocalCopy start", LoggingLevel.DebugLevel4);
            mblnIsSaveRibbonClicked = true;
            object missing = Missing.Value;
            string strPath = string.Empty;
            string lastFolder = string.Empty;
            bool isSaved = false;
            try
            {
                if (pstrFileName == string.Empty)
                {
                    pstrFileName = base.mobjProperties.FileName;
                }
                if (pstrFolderID.Trim() != string.Empty)
                {
                    lastFolder = pstrFolderID;
                }
                else
                {
                    lastFolder = mobjProperties.LastFolderID;
                }
                mstrLastFolderID = lastFolder;
                // Strips the file name, keeping the trailing backslash: "C:\a\Book.xlsx" gives
                // "C:\a\".
                string sfilepath = pstrFolderID.Trim().Remove(pstrFolderID.Trim().LastIndexOf('\\') + 1);
                // With file "Book.xlsx", the snapshot path becomes "C:\a\Book_dd-MMM-yyyy.xlsx"
                // using today's date.
                strPath = sfilepath + Path.GetFileNameWithoutExtension(pstrFileName) + "_" + DateTime.Now.ToString("dd-MMM-yyyy") + Path.GetExtension(pstrFileName);
                mstrTempPathSaveLocalCopy = strPath;
                // Merge sets mblnIsServerDocument to true before calling this method, so on that
                // path the copy always happens.
                if (this.mblnIsServerDocument)
                {
                    if (File.Exists(strPath))
                    {
                        File.Delete(strPath);
                    }
                    File.Copy(pstrFolderID, strPath, true);
                }
                isSaved = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument - SaveLocalCopy - " + ex.Message, LoggingLevel.ErrorLevel, null, isProduction: true);
                isSaved = false;
            }
            finally
            {
                this.mblnIsSaveRibbonClicked = false;
                Helper.WriteToLogFile("ExcelDocument.cs -  SaveLocalCopy end", LoggingLevel.DebugLevel4);
            }
            return isSaved;
        }

        /// <summary>
        /// Finds the last used row and column by searching backwards for any non-empty cell, by
        /// rows and then by columns. Find returns null on an empty sheet, so reading Row would
        /// throw there.
        /// </summary>
        private void FindLastRowColumn(Worksheet myExcelWorksheet)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  FindLastRowColumn start", LoggingLevel.DebugLevel4);
            int row = myExcelWorksheet.Cells.Find("*", Missing.Value, Missing.Value, Missing.Value, XlSearchOrder.xlByRows, XlSearchDirection.xlPrevious, false, Missing.Value, Missing.Value).Row;
            int column = myExcelWorksheet.Cells.Find("*", Missing.Value, Missing.Value, Missing.Value, XlSearchOrder.xlByColumns, XlSearchDirection.xlPrevious, false, Missing.Value, Missing.Value).Column;
            Helper.WriteToLogFile("ExcelDocument.cs -  FindLastRowColumn end", LoggingLevel.DebugLevel4);
        }

        /// <summary>
        /// Merges the earlier snapshot (mstrTempPathSaveLocalCopy) into the incoming file in a
        /// hidden Excel instance, saves it, then makes that merged file the new local file. The
        /// snapshot is deleted whether or not the merge succeeds.
        /// </summary>
        private bool MergeLocalFile(string pobjFileToOpen)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  MergeLocalFile start", LoggingLevel.DebugLevel4);
            string strFileCopyPath = string.Empty;
            bool blnMergeSucess = false;

            Microsoft.Office.Interop.Excel.Application application = null;
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            try
            {
                object value = Missing.Value;
                object value2 = false;

                application = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));

                application.DisplayAlerts = false;
                application.Visible = false;

                strFileCopyPath = mstrTempPathSaveLocalCopy;
                // The incoming file is the merge target, and the local snapshot supplies the
                // changes merged into it.
                workbook = application.Workbooks.Open(pobjFileToOpen, value, value2, value, value, value, true, value, value, true, value, value, value, value, value);

                workbook.MergeWorkbook(strFileCopyPath);
                workbook.Save();
                base.mobjProperties.isOpenAfterMerge = true;
                // The user's workbook must be closed before its file can be deleted and
                // overwritten with the merged result.
                this.mobjDocument.Close(Missing.Value, Missing.Value, Missing.Value);
                if (File.Exists(base.mobjProperties.LocalFileURL))
                {
                    File.Delete(base.mobjProperties.LocalFileURL);
                }
                // File.Copy without overwrite relies on the delete just above; if the local file
                // still exists, this throws and the merge is reported as failed.
                File.Copy(pobjFileToOpen, base.mobjProperties.LocalFileURL);
                string linkfiles = string.Empty;
                this.mobjDocument = workbook;
                workbook.Close(Missing.Value, Missing.Value, Missing.Value);
                application.DisplayAlerts = true;
                application.Quit();
                blnMergeSucess = true;

            }
            catch (Exception ex)
            {
                blnMergeSucess = false;
                if (workbook != null)
                {
                    workbook.Close(Missing.Value, Missing.Value, Missing.Value);
                }
                if (application != null)
                {
                    application.DisplayAlerts = true;
                    application.Quit();
                }
                Helper.WriteToLogFile("Excel_Merge_Local" + ex.Message + "::" + ex.StackTrace, LoggingLevel.ErrorLevel, null, isProduction: true);
            }
            finally
            {
                // The snapshot is removed even on failure, so another merge has to start again
                // from SaveLocalCopy.
                if (File.Exists(strFileCopyPath))
                {
                    File.Delete(strFileCopyPath);
                }
                Helper.WriteToLogFile("ExcelDocument.cs -  MergeLocalFile end", LoggingLevel.DebugLevel4);
            }

            return blnMergeSucess;
        }

        /// <summary>
        /// Reopens the merged local file through the owning application, marked as a server
        /// document and as opened after a merge; mblnExcelOpenMerge is raised only around the Open
        /// call. Errors are logged and not rethrown, so Merge still returns true.
        /// </summary>
        private void OpenLocalCopy(string pstrPath, DocumentProperties pobjOfficeDocument, bool IsExcelReview = false)
        {
            try
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  OpenLocalCopy start", LoggingLevel.DebugLevel4);
                this.mblnIsServerDocument = true;
                this.mblnExcelOpenMerge = true;
                pobjOfficeDocument.isOpenAfterMerge = true;
                this.mobjApplication.Open(pstrPath, pobjOfficeDocument, IsExcelReview);
                this.mblnExcelOpenMerge = false;
                Helper.WriteToLogFile("ExcelDocument.cs -  OpenLocalCopy end", LoggingLevel.DebugLevel4);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  OpenLocalCopy() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ErrorLevel, null, isProduction: true);
            }
        }

        /// <summary>
        /// Merges pstrFileToMerge into this workbook. The order matters: save, snapshot, merge,
        /// record the new version, reopen. Returns false if the snapshot or the merge step fails,
        /// or if anything throws.
        /// </summary>
        public override bool Merge(string pstrFileToMerge, bool pblnIsReview, int pintVersionNo)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  Merge start", LoggingLevel.DebugLevel4);
            // Any running timer is aborted first so it cannot act on the workbook while it is
            // closed and replaced.
            if (this.mobjTimer != null)
            {
                this.mobjTimer.Abort();
            }
            object missing = Missing.Value;
            this.mblnIsServerDocument = true;
            try
            {
                mblnIsSaveRibbonClicked = true;
                // Saves pending edits so that the snapshot copied next matches what the user sees.
                this.mobjDocument.Save();
                mblnIsSaveRibbonClicked = false;
                if (this.SaveLocalCopy(base.mobjProperties.LocalFileURL, base.mobjProperties.FileName, base.mobjProperties.objSite))
                {
                    this.mblnIsMerged = true;
                    if (this.MergeLocalFile(pstrFileToMerge))
                    {
                        // The version is stored only after a successful merge and is written
                        // through SaveDocumentPropertiesForNewVersion before the file is reopened.
                        base.mobjProperties.VersionNo = pintVersionNo.ToString();
                        this.SaveDocumentPropertiesForNewVersion(false);
                        this.OpenLocalCopy(base.mobjProperties.LocalFileURL, base.mobjProperties, pblnIsReview);
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  Merge() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ErrorLevel, null, isProduction: true);
                return false;
            }
            finally
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  Merge end", LoggingLevel.DebugLevel4);
            }
        }

        public override void Close()
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  Close start", LoggingLevel.DebugLevel4);
            object data = true;
            try
            {
                // SaveChanges is true, so pending edits are saved without a prompt; failures, such
                // as an already closed workbook, are only logged.
                this.mobjDocument.Close(data, this.mobjMissing, this.mobjMissing);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument.cs- Close() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ErrorLevel, null, isProduction: true);
            }
            Helper.WriteToLogFile("ExcelDocument.cs -  Close end", LoggingLevel.DebugLevel4);
        }

        public override void Reload(int pintVersionNo)
        {
        }

        // Pipeclient methods
        public bool SendFileUploadRequest(string fileID, string filePath, string fileName, string destinationFolderName,
                                          string destinationFolderID, string versionNumber)
        {
            // Folder name is normalized first, and a null result becomes an empty field so the
            // message keeps six '&'-separated parts.
            destinationFolderName = FormetFilePath(destinationFolderName);

            if (destinationFolderName == null)
            {
                destinationFolderName = string.Empty;
            }

            // The document is marked modified before sending, whether or not the pipe call
            // succeeds.
            isDocumentModified = true;

            // The message reads "UploadFile=" followed by ID, path, name, folder name, folder ID
            // and version, joined by '&'. Path, name and folder name are URI-escaped so an '&'
            // inside them cannot split a field; the other three are sent as given.
            bool response = PipeClient.SendMessageToFenroDor("UploadFile=" + fileID + "&" +
                                                              Uri.EscapeDataString(filePath) + "&" +
                                                              Uri.EscapeDataString(fileName) + "&" +
                                                              Uri.EscapeDataString(destinationFolderName) + "&" +
                                                              destinationFolderID + "&" + versionNumber);
            if (!response)
            {
                MessageBox.Show("Unable to process this request, Please try again.");
            }
            return response;
        }

        /// <summary>
        /// Reports a workbook as busy when it has unsaved changes; any exception while reading its
        /// COM properties is also treated as busy.
        /// </summary>
        private bool isBusy(Workbook oDoc)
        {
            try
            {
                Microsoft.Office.Interop.Excel.Application appExcel = oDoc.Application;
                if (oDoc.Saved)
                    return false;
                else
                    return true;
            }
            catch
            {
                return true;
            }
        }
        /// <summary>
        /// Tries to save the workbook and returns whether Save completed without throwing; the save
        /// flag is always lowered in finally.
        /// </summary>
        private bool isSaved(Workbook oDoc)
        {
            try
            {
                mblnIsSaveRibbonClicked = true;
                oDoc.Save();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
            }
        }
        /// <summary>
        /// Sends the plugin settings to FenroDor as four '&amp;'-separated values.
        /// DocUserConfig.document is loaded from the publishing config file on first use, and the
        /// code then reads that static directly, so it depends on InitializeDocUserConfig setting
        /// it.
        /// </summary>
        public void sendOfficePluginSettingsToFenroDor()
        {
            if (DocUserConfig.document == null)
            {
                DocUserConfig docUserConfig = new DocUserConfig();
                docUserConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            }

            bool response = PipeClient.SendMessageToFenroDor("OfficePluginSettings=" + DocUserConfig.document.isEnableOfficeplugin + "&" +
                                                              DocUserConfig.document.autoLockOfficeDocument + "&" +
                                                              DocUserConfig.document.enableCoAuthoring + "&" +
                                                              DocUserConfig.document.openFenroDorTab);
            // A failed send shows the same retry message as the upload request, but nothing is
            // returned to the caller.
            if (!response)
            {
                MessageBox.Show("Unable to process this request, Please try again.");
            }
        }
    }
}
