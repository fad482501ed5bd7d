/*
 * Wraps a Word document for the add-in and keeps it in step with the owning WordApplication's
 * document collection and ribbon. Save writes a dated upload copy and then a server-path copy, and
 * passes both to UploadFile. Merge folds another file into the open document and records the new
 * version. Preview merges a copy of the local file with another file in a hidden Word instance and
 * exports the result as XPS. RemoveDocumentAfterSaveAsEvent and mobjDocEvents_Close release
 * check-outs, stop timers or co-authoring, and drop a document from the collection. Several
 * methods act on the application's CurrentDocument rather than on this instance.
 */
using System;
using SeldaTra;
using Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Management;


namespace OfficeConnectUI.MSOffice
{
    public class WordDocument : OfficeDocument
    {

        #region Variables

        /// <summary>
        /// The interop document this wrapper acts on. mobjDocEvents_Close also uses it as the key
        /// when it removes this document from the application's collection.
        /// </summary>
        public Microsoft.Office.Interop.Word.Document mobjDocument; //local variable for the current document
        /// <summary>
        /// Passed by reference for optional COM arguments that Word should treat as omitted.
        /// </summary>
        object mobjMissing = Missing.Value;
        #endregion

        #region  Constructor

        public WordDocument()
        {

        }

        /// <summary>
        /// Acts only when the current document's LocalFileURL is non-empty and differs, ignoring
        /// case, from the given document's full path. In that case it looks up the wrapper for the
        /// given document and tears it down.
        /// </summary>
        public void RemoveDocumentAfterSaveAsEvent(Microsoft.Office.Interop.Word.Document pobjWordDocument)
        {
            try
            {
                // Remove the MS office instance from the collection
                string pstrFilePathOpenWordDocument = pobjWordDocument.FullName.ToLower();
                string pstrFilePathWordApplicationHavingFocus = string.Empty;
                if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties != null && ((WordApplication)mobjApplication).CurrentDocument.mobjProperties != null)
                {
                    pstrFilePathWordApplicationHavingFocus = ((WordApplication)mobjApplication).CurrentDocument.mobjProperties.LocalFileURL.ToLower();
                }

                if (!string.IsNullOrEmpty(pstrFilePathWordApplicationHavingFocus))
                {
                    if (pstrFilePathOpenWordDocument != pstrFilePathWordApplicationHavingFocus)
                    {
                        // The collection is indexed by the interop document itself. A null result
                        // means no wrapper is tracked, and nothing is released.
                        OfficeDocument docClosed = ((WordApplication)mobjApplication).mobjDocuments[pobjWordDocument];

                        if (docClosed != null)
                        {
                            // A checked-out document is unlocked only when the checked-out user's
                            // ID equals the site ID in its properties.
                            if (docClosed.mobjProperties != null && docClosed.mobjProperties.isChecked)
                            {
                                if (docClosed.mobjProperties.CheckedOutUser.id.ToString() == docClosed.mobjProperties.objSite.ID)
                                {
                                    docClosed.UnLockDocument(false, false);
                                }
                            }

                            // Ends the co-author session only when co-authoring is enabled and no
                            // overwrite-local ribbon click is pending. Otherwise it only aborts
                            // the document's timer, if one exists.
                            if (!Helper.mblnIsOverwriteLocalVersionRibbonClick && DocUserConfig.document.enableCoAuthoring)
                            {
                                docClosed.EndCoAuthorSession();
                            }
                            else
                            {
                                if (docClosed.mobjTimer != null)
                                {
                                    docClosed.mobjTimer.Abort();
                                }
                            }

                            // The data path is lowercased like the document path, so the prefix
                            // test below ignores case. RemoveDocument runs only for files outside
                            // that folder.
                            string pstrFenroDorDatapath = Helper.GetFenroDorDataPath().ToLower();
                            if (!pstrFilePathOpenWordDocument.ToLower().StartsWith(pstrFenroDorDatapath)) // Files from the app data folder stay on the ribbon after close.
                            {

                                ((WordApplication)mobjApplication).RemoveDocument(pobjWordDocument); // This method will remove the docuemnt and then assign the last document.
                            }
                        }
                    }
                }
            }
            catch (Exception rmvDocException)
            {
                // Failures above are logged at debug level only. The ribbon is still invalidated
                // below, because that call sits outside the try.
                Helper.WriteToLogFile("OfficeApplication.cs-  mobjWordApplicationObject_DocumentBeforeSave Ex1_" + rmvDocException.Message, LoggingLevel.Debug);
            }
            mobjApplication.CurrentRibbon.Invalidate();
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Loads the shared settings if needed, then auto-locks the application's current document,
        /// which may not be this one. This happens only when auto-lock is on and that document has
        /// properties, is a server document, is not already checked out, and was not opened by
        /// Merge.
        /// </summary>
        public void InitializeDocument()
        {

            if (DocUserConfig.document == null)
            {
                DocUserConfig docUserConfig = new DocUserConfig();
                docUserConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            }
            if (DocUserConfig.document.autoLockOfficeDocument && ((WordApplication)mobjApplication).CurrentDocument != null && ((WordApplication)mobjApplication).CurrentDocument.mobjProperties != null && !((WordApplication)mobjApplication).CurrentDocument.mobjProperties.isChecked && ((WordApplication)mobjApplication).CurrentDocument.mblnIsServerDocument && !((WordApplication)mobjApplication).CurrentDocument.mobjProperties.isOpenAfterMerge)
            {
                ((WordApplication)mobjApplication).CurrentDocument.LockDocument(true);
                ((WordApplication)mobjApplication).CurrentRibbon.Invalidate();
            }
        }

        /// <summary>
        /// Runs when this document closes. It stops this document's timer and unlocks the current
        /// document if the site user has it checked out. It then removes this document from the
        /// collection and refreshes the listed ribbon controls.
        /// </summary>
        void mobjDocEvents_Close()
        {
            Helper.WriteToLogFile("WordDocument.cs -  mobjDocEvents_Close start", LoggingLevel.Debug);
            try
            {
                if (this.mobjTimer != null)
                {
                    this.mobjTimer.Abort();
                }
                if (((WordApplication)mobjApplication).CurrentDocument != null && ((WordApplication)mobjApplication).CurrentDocument.mobjProperties != null && ((WordApplication)mobjApplication).CurrentDocument.mobjProperties.isChecked)
                {
                    // UnLockDocument gets true as its second argument here, unlike the false
                    // passed from RemoveDocumentAfterSaveAsEvent.
                    if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() == ((WordApplication)mobjApplication).CurrentDocument.mobjProperties.objSite.ID)
                    {
                        ((WordApplication)mobjApplication).CurrentDocument.UnLockDocument(false, true);
                    }
                }
                ((WordApplication)mobjApplication).RemoveDocument(mobjDocument);
                // The count is read after RemoveDocument, so the refresh runs when one or no
                // document remains. With two or more tracked documents the ribbon is left alone.
                if (((WordApplication)mobjApplication).mobjDocuments.Count <= 1)
                {
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("tglbtnSocial");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("menuDashboard");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("menuUpdate");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("btnSaveandPublish");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("btnSaveAs");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("btnSaveLocal");
                    ((WordApplication)mobjApplication).CurrentRibbon.Invalidate();
                }

            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a close never raises an exception back to
                // Word.
                Helper.WriteToLogFile("WordDocument.cs -  mobjDocEvents_Close " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error, null, true);
            }

            Helper.WriteToLogFile("WordDocument.cs -  mobjDocEvents_Close end", LoggingLevel.Debug);
        }

        #endregion

        #region Methods


        /// <summary>
        /// Preview the file.
        /// Generate the temp XPS File, Open it via addin PLaceholer
        /// will not reopen any open documents.
        /// </summary>
        public override bool Preview(object pobjFileToOpen, string pstrTempXPS)
        {
            Helper.WriteToLogFile("WordDocument.cs -  Preview start", LoggingLevel.Debug);
            object missing = System.Reflection.Missing.Value;
            object yes = true;

            object no = false;
            object path = mobjProperties.LocalFileURL;
            try
            {
                mblnIsSaveRibbonClicked = true;
                // Saves the current document first, so the file at LocalFileURL holds the latest
                // edits before it is copied.
                mobjDocument.Save();
                mblnIsSaveRibbonClicked = true;
                Microsoft.Office.Interop.Word.Application oWord;
                // A separate Word instance does the merge and export, so neither opened file
                // appears in the user's Word window. That instance is quit at the end of the
                // success path.
                oWord = new Microsoft.Office.Interop.Word.Application();
                Microsoft.Office.Interop.Word.Document oCurrentDoc;
                Microsoft.Office.Interop.Word.Document oDoc;
                Microsoft.Office.Interop.Word.Document oMergedDoc;

                // Finds the extension dot. For C:\work\report.docx the marker goes in at the
                // character before the dot, giving C:\work\repor_OnlyPreviewFilet.docx, a copy
                // beside the original with the same extension. A path with no dot gives -2, Insert
                // throws, and Preview returns false.
                int index = mobjProperties.LocalFileURL.LastIndexOf('.');

                object originalPath = path.ToString().Insert(index - 1, "_OnlyPreviewFile");

                // Overwrites any earlier copy. Opening the copy means the hidden instance never
                // opens the path the user's document holds.
                File.Copy(path.ToString(), originalPath.ToString(), true);

                // Both files open read-only, hidden and kept out of recent files. The third
                // argument is ReadOnly, the fourth AddToRecentFiles and the twelfth Visible.
                oCurrentDoc = oWord.Documents.Open(ref originalPath, ref missing, ref yes,
                    ref no, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref no, ref missing, ref missing, ref missing, ref missing);
                oWord.Visible = false;
                oDoc = oWord.Documents.Open(ref pobjFileToOpen, ref missing, ref yes,
                    ref no, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref no, ref missing, ref missing, ref missing, ref missing);
                // Merge the server document to this open document
                oMergedDoc = oWord.MergeDocuments(oCurrentDoc, oDoc, WdCompareDestination.wdCompareDestinationNew,
                    WdGranularity.wdGranularityWordLevel, true, true, true, true, true, true, true, true, true, true,
                    string.Empty, string.Empty, WdMergeFormatFrom.wdMergeFormatFromRevised);
                //save the  merged document as xps to tempPath
                object tempXPSPath = pstrTempXPS;
                // The merge went into a new document at word granularity, leaving both opened
                // files unchanged. That new document is what gets written as XPS to pstrTempXPS.
                object xpsFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXPS;
                oMergedDoc.SaveAs(ref tempXPSPath, ref xpsFormat, ref missing,
                    ref missing, ref missing, ref missing, ref no, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing);
                //Close Server Document & Leave the Document Open which is there
                oDoc.Close(ref mobjMissing, ref mobjMissing, ref mobjMissing);
                //Close OpenDocument  & Leave the Document Open which is there
                oCurrentDoc.Close(ref mobjMissing, ref mobjMissing, ref mobjMissing);
                //Close Merged Document & Leave the Document Open which is there
                oMergedDoc.Close(ref no, ref missing, ref missing);
                // Deletes both inputs after a successful export: the file passed in and the
                // preview copy. A successful preview therefore consumes the caller's file.
                File.Delete(pobjFileToOpen.ToString());
                File.Delete(originalPath.ToString());

                oWord.Quit(ref missing, ref missing, ref missing);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception ends in false after logging. The finally block lowers the save
                // flag on both outcomes.
                Helper.WriteToLogFile("XPSDocumentViewer.cs -  Window_Loaded " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error, null, true);
                return false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                Helper.WriteToLogFile("WordDocument.cs -  Preview end", LoggingLevel.Debug);

            }
        }



        /// <summary>
        /// This method is overloaded method to SaveDocument to publisher
        /// </summary>
        /// <param name="pstrFolderID">Destination folder id, empty to use the last folder</param>
        /// <param name="pstrFileName">File name, empty to use the current file name</param>
        /// <param name="pobjSite">site</param>
        /// <param name="pobjBackgroundWorker">worker reporting the upload</param>
        /// <returns></returns>
        public override bool Save(string pstrFolderID, string pstrFileName, SiteOffice pobjSite, ref BackgroundWorker pobjBackgroundWorker)
        {

            Helper.WriteToLogFile("WordDocument.cs-  Save start", LoggingLevel.Error);
            mblnIsSaveRibbonClicked = true;
            object pobjFileNameUPLOAD = null;
            object pobjFileNameServer = null;
            string pstrDestinationFolderID = string.Empty;
            string pstrReturnStatus = string.Empty;

            try
            {
                //Get the details from current documentProperties
                if (pstrFileName == string.Empty)
                {
                    pstrFileName = mobjProperties.FileName;
                }

                // The empty-name and blank-folder fallbacks work exactly as in the presentation
                // save. An all-space folder ID still takes the site-folder branch, using
                // LastFolderID.
                if (pstrFolderID.Trim() != string.Empty)
                {
                    pstrDestinationFolderID = pstrFolderID;
                }
                else
                {
                    pstrDestinationFolderID = mobjProperties.LastFolderID;
                }

                mstrLastFolderID = pstrDestinationFolderID;
                if (mobjProperties != null && pstrFolderID == string.Empty)
                {

                    // Both paths sit beside LocalFileURL in this branch. In the site-folder branch
                    // the dated name gets a leading underscore, giving _dd-MMM-yyyy_name.
                    pobjFileNameServer = mobjProperties.LocalFileURL.Substring(0, mobjProperties.LocalFileURL.LastIndexOf(@"\")) + @"\" + pstrFileName;
                    pobjFileNameUPLOAD = mobjProperties.LocalFileURL.Substring(0, mobjProperties.LocalFileURL.LastIndexOf(@"\")) + @"\" + DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;

                }
                else
                {
                    pobjFileNameServer = Helper.GetDirectoryPath(pobjSite.Name, pstrDestinationFolderID) + @"\" + pstrFileName;
                    pobjFileNameUPLOAD = Helper.GetDirectoryPath(pobjSite.Name, pstrDestinationFolderID) + @"\" + '_' + DateTime.Now.ToString("dd-MMM-yyyy") + '_' + pstrFileName; ;

                }

                object obj = System.Reflection.Missing.Value; //those arguments are optional
                object readOnlyRecommended = false;

                if (File.Exists(pobjFileNameUPLOAD.ToString()))
                {
                    File.Delete(pobjFileNameUPLOAD.ToString());
                }

                object addToRecentFiles = false;
                // Word SaveAs arguments are positional. The fifth, AddToRecentFiles, is false for
                // the upload copy, and the seventh, ReadOnlyRecommended, is false for both copies.
                mobjDocument.SaveAs(ref pobjFileNameUPLOAD, ref obj, ref obj, ref obj, ref addToRecentFiles, ref obj,
                    ref readOnlyRecommended, ref obj, ref obj, ref obj, ref obj, ref obj, ref obj, ref obj, ref obj, ref obj);

                // Deleting the old server file has its own try. A file that cannot be removed is
                // only logged, and SaveAs is still attempted; if that SaveAs fails, Save returns
                // false.
                try
                {
                    if (File.Exists(pobjFileNameServer.ToString()))
                    {
                        File.Delete(pobjFileNameServer.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("WordDocument.cs -  Save " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
                }
                // Saved last, so the open document is left pointing at the server path. This call
                // passes Missing for AddToRecentFiles, so Word's default applies.
                mobjDocument.SaveAs(ref pobjFileNameServer, ref obj, ref obj, ref obj, ref obj, ref obj, ref readOnlyRecommended, ref obj, ref obj, ref obj, ref obj, ref obj, ref obj, ref obj, ref obj, ref obj);

                pstrReturnStatus = UploadFile(pstrFolderID, pobjFileNameUPLOAD.ToString(), pobjFileNameServer.ToString(), pstrFileName, pobjSite, ref pobjBackgroundWorker);
                Helper.WriteToLogFile("WordDocument.cs-  Save end", LoggingLevel.Error);

                // Only the status string "200" from UploadFile counts as success.
                if (pstrReturnStatus == "200")
                {
                    return true;
                }
                return false;

            }
            catch (Exception ex)
            {
                // Exceptions are logged at debug level and return false. The dated copy is still
                // targeted by the delete in finally.
                Helper.WriteToLogFile("WordDocument.cs -  Save " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Debug);
                return false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                try
                {
                    // pobjFileNameUPLOAD starts as null. If a failure happens before the paths are
                    // built, this delete throws, and that error is only logged.
                    File.Delete(pobjFileNameUPLOAD.ToString().Trim());
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("WordDocument.cs -  Save " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Debug);
                }
                Helper.WriteToLogFile("WordDocument.cs -  Save end", LoggingLevel.Debug);
            }

        }

        /// <summary>
        /// This function do merge operation.It will merge current
        /// open document with DocumentPath provided.Aalso
        /// handles reviews flag.ReviewFlag when true will do the 
        /// mergeoperation.(AcceptAllChnages on the current doc befor marge);
        /// or else do AcceptAllChanges ont the result of mergeDocuments.
        /// </summary>
        public override bool Merge(string pstrFileToMerge, bool pblnIsReview, int pintVersionNo)
        {
            Helper.WriteToLogFile("WordDocument.cs -  Merge start", LoggingLevel.Debug);
            object missing = System.Reflection.Missing.Value;
            object yes = true;

            object no = false;
            object path = pstrFileToMerge;
            try
            {
                mblnIsSaveRibbonClicked = true;
                mobjDocument.Save();
                mblnIsSaveRibbonClicked = true;

                // The file to merge opens in the same Word instance as this document, read-only,
                // hidden and kept out of recent files.
                Microsoft.Office.Interop.Word.Application wordApplicationMerge = (Microsoft.Office.Interop.Word.Application)mobjDocument.Application;
                // Set before the merge so InitializeDocument skips auto-locking. It stays true
                // after Merge returns, including when a later step fails.
                mobjProperties.isOpenAfterMerge = true;
                Microsoft.Office.Interop.Word.Document mergeDoc;
                mergeDoc = wordApplicationMerge.Documents.Open(ref path, ref missing, ref yes,
                    ref no, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref no, ref missing, ref missing, ref missing, ref missing);

                // In review mode, tracking is turned on before the merge, so merged changes remain
                // as tracked revisions.
                if (pblnIsReview)
                {
                    mobjDocument.TrackRevisions = true;
                }
                // wdCompareDestinationOriginal writes the merge result into this document rather
                // than a new one.
                wordApplicationMerge.MergeDocuments(mobjDocument, mergeDoc, WdCompareDestination.wdCompareDestinationOriginal, WdGranularity.wdGranularityWordLevel, true, true, true, true, true, true, true, true, true, true, string.Empty, string.Empty, WdMergeFormatFrom.wdMergeFormatFromRevised);

                // Outside review mode every revision is accepted and revision marks are hidden,
                // leaving the merged text as plain content.
                if (!pblnIsReview)
                {
                    mobjDocument.AcceptAllRevisions();
                    mobjDocument.ShowRevisions = false;
                }
                mergeDoc.Close(ref mobjMissing, ref mobjMissing, ref mobjMissing);

                // The version number is stored only after the merge succeeds. The properties are
                // then saved for that version and refreshed through GetFileInformation.
                mobjProperties.VersionNo = pintVersionNo.ToString();
                SaveDocumentPropertiesForNewVersion(false);

                /*Get server file information following merge operation.This is updated on the Document Properties */
                GetFileInformation();
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WordDocument.cs-  Merge() -  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
                return false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                Helper.WriteToLogFile("WordDocument.cs -  Merge end", LoggingLevel.Debug);
            }


        }

        /// <summary>
        /// This method is to Close the Document
        /// </summary>
        public override void Close()
        {
            Helper.WriteToLogFile("WordDocument.cs -  Close start", LoggingLevel.Debug);
            try
            {
                // wdDoNotSaveChanges discards any edits not yet saved. Failures are logged, not
                // rethrown.
                object saveChanges = WdSaveOptions.wdDoNotSaveChanges;
                mobjDocument.Close(ref saveChanges, ref mobjMissing, ref mobjMissing);

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WordDocument.cs- Close() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            Helper.WriteToLogFile("WordDocument.cs -  Close End", LoggingLevel.Debug);
        }

        /// <summary>
        ///  'Realod the document after checkin
        /// </summary>
        public override void Reload(int pintVersionNo)
        {
            Helper.WriteToLogFile("WordDocument.cs -  Reload start", LoggingLevel.Debug);
            try
            {
                // If Reload throws, the next line is skipped, so the version number is recorded
                // only after a successful reload.
                mobjDocument.Reload();
                mobjProperties.VersionNo = pintVersionNo.ToString();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WordDocument.cs- Reload() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            Helper.WriteToLogFile("WordDocument.cs -  Reload end", LoggingLevel.Debug);


        }


        public bool SendFileUploadRequest(string fileID, string filePath, string fileName, string destinationFolderName, string destinationFolderID, string versionNumber)
        {
            // Uses the same six-field '&'-separated message as the presentation upload request.
            // Path, file name and folder name are percent-escaped, and a null folder name is sent
            // as empty.
            destinationFolderName = FormetFilePath(destinationFolderName);
            if (destinationFolderName == null)
            {
                destinationFolderName = string.Empty;
            }
            // Set before sending, so it stays true even if the pipe send fails.
            isDocumentModified = true;

            bool blnStatus = PipeClient.SendMessageToFenroDor("UploadFile=" + fileID + "&" + System.Uri.EscapeDataString(filePath) + "&" + System.Uri.EscapeDataString(fileName) + "&" + System.Uri.EscapeDataString(destinationFolderName) + "&" + destinationFolderID + "&" + versionNumber);
            if (!blnStatus)
            {
                MessageBox.Show("Unable to process this request, Please try again.");
            }
            return blnStatus;
        }
        /// <summary>
        /// Busy when BackgroundSavingStatus is above zero or when reading the application throws.
        /// Unlike the presentation check, unsaved changes alone do not count as busy.
        /// </summary>
        private bool isBusy(Microsoft.Office.Interop.Word.Document oDoc)
        {

            try
            {
                Microsoft.Office.Interop.Word.Application oApp = oDoc.Application;
                if (oApp.BackgroundSavingStatus > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return true;
            }
        }



        /// <summary>
        /// Method to save the document.
        /// </summary>
        private bool isSaved(Microsoft.Office.Interop.Word.Document oDoc)
        {
            // Performs a save with the flag raised, and reports whether Save returned without
            // throwing.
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

        public void sendOfficePluginSettingsToFenroDor()
        {
            // Loads the shared settings on first use and sends the same four-boolean
            // OfficePluginSettings message as the presentation class. A failed send only shows a
            // message box.
            if (DocUserConfig.document == null)
            {
                DocUserConfig docUserConfig = new DocUserConfig();
                docUserConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            }
            bool blnStatus = PipeClient.SendMessageToFenroDor("OfficePluginSettings=" + DocUserConfig.document.isEnableOfficeplugin.ToString() + "&" + DocUserConfig.document.autoLockOfficeDocument.ToString() + "&" + DocUserConfig.document.enableCoAuthoring.ToString() + "&" + DocUserConfig.document.openFenroDorTab.ToString());

            if (!blnStatus)
            {
                MessageBox.Show("Unable to process this request, Please try again.");
            }

        }
        #endregion

    }
}
