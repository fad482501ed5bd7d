/*
 * Wraps a PowerPoint presentation for the add-in. The constructor stores the interop presentation,
 * its properties and the owning application. Save writes the presentation to a dated upload copy
 * and then a server-path copy, and hands both to UploadFile. Other methods close the presentation,
 * probe or trigger its save, and send pipe messages that request an upload or report the plug-in
 * settings. Save and isSaved raise the shared mblnIsSaveRibbonClicked flag while they save and
 * lower it again in a finally block.
 */
using System;
using SeldaTra;
using Microsoft.Office.Interop.PowerPoint;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Core;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Management;

namespace OfficeConnectUI.MSOffice
{
    public class PowerPointDocument : OfficeDocument
    {

        #region Variables

        /// <summary>
        /// The interop presentation every method acts on. Only the parameterised constructor sets
        /// it; the parameterless constructor leaves it null.
        /// </summary>
        private Presentation mobjDocument; //local variable for the current document

        #endregion

        #region  Constructor

        public PowerPointDocument()
        {
        }
        /// <summary>
        /// Copies the caller's presentation, properties, path and flags into the inherited fields
        /// and takes the display name from the presentation's Name. It clears isDocumentModified so
        /// a newly wrapped presentation starts unmodified, and calls InitializeDocument only after
        /// all fields are set.
        /// </summary>
        public PowerPointDocument(Presentation pobjDocument, bool pblnIsServerDocument, bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties, OfficeApplication pobjApplication)
        {
            isDocumentModified = false;
            Helper.WriteToLogFile("PowerPointDocument.cs -  PowerPointDocument start", LoggingLevel.Debug);
            this.mobjApplication = pobjApplication;
            this.mobjDocument = pobjDocument;
            this.mblnIsServerDocument = pblnIsServerDocument;
            this.mstrFilePath = pstrFilePath;
            this.mobjProperties = pobjProperties;
            CurrentDocumentName = pobjDocument.Name;
            this.mblnIsFileFromRecentList = pblnIsFileFromRecentList;
            InitializeDocument();
            Helper.WriteToLogFile("PowerPointDocument.cs -  PowerPointDocument end", LoggingLevel.Debug);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Has no body for presentations, so construction does no auto-locking or other setup.
        /// </summary>
        public void InitializeDocument()
        {
        }
        #endregion


        #region Methods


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
            Helper.WriteToLogFile("PowerPointDocument.cs -  Save start", LoggingLevel.Debug);
            // Raised before any SaveAs so the whole save runs with the flag set. The finally block
            // lowers it whether the save succeeds, fails or throws.
            mblnIsSaveRibbonClicked = true;

            string pobjFileNameUPLOAD = string.Empty;
            string pobjFileNameServer = string.Empty;
            String pstrDestinationFolderID = String.Empty;

            try
            {
                //Get the details from current documentProperties

                if (pstrFileName == string.Empty)
                {
                    // Only string.Empty falls back to the properties' file name; a name made of
                    // spaces is kept as given.
                    pstrFileName = mobjProperties.FileName;
                }

                // The folder ID is trimmed before this test, so an ID of only spaces also falls
                // back to LastFolderID. A null ID throws here, and Save returns false.
                if (pstrFolderID.Trim() != string.Empty)
                {
                    pstrDestinationFolderID = pstrFolderID;
                }
                else
                {
                    pstrDestinationFolderID = mobjProperties.LastFolderID;
                }

                mstrLastFolderID = pstrDestinationFolderID;
                // This test uses the untrimmed ID. An all-space ID therefore takes the site-folder
                // branch below, while still using LastFolderID as the folder.
                if (mobjProperties != null && pstrFolderID == string.Empty)
                {

                    // Both names sit in the folder of LocalFileURL. Cutting at the last backslash
                    // turns C:\work\old.pptx with file name new.pptx into C:\work\new.pptx. The
                    // upload copy gets a dd-MMM-yyyy stamp and an underscore before new.pptx.
                    pobjFileNameServer = mobjProperties.LocalFileURL.Substring(0, mobjProperties.LocalFileURL.LastIndexOf(@"\")) + @"\" + pstrFileName;
                    pobjFileNameUPLOAD = mobjProperties.LocalFileURL.Substring(0, mobjProperties.LocalFileURL.LastIndexOf(@"\")) + @"\" + DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;

                }
                else
                {
                    pobjFileNameServer = Helper.GetDirectoryPath(pobjSite.Name, pstrDestinationFolderID) + @"\" + pstrFileName;
                    // Here the dated name gets an extra leading underscore, giving
                    // _dd-MMM-yyyy_name. The '_' chars join as text because the left operand is
                    // already a string.
                    pobjFileNameUPLOAD = Helper.GetDirectoryPath(pobjSite.Name, pstrDestinationFolderID) + @"\" + '_' + DateTime.Now.ToString("dd-MMM-yyyy") + '_' + pstrFileName; ;

                }
                if (File.Exists(pobjFileNameUPLOAD.ToString()))
                {
                    File.Delete(pobjFileNameUPLOAD.ToString());
                }
                // The upload copy is written first. PowerPoint's SaveAs moves the open
                // presentation to the path it saves to, so the presentation ends up bound to the
                // server path.
                mobjDocument.SaveAs(pobjFileNameUPLOAD.ToString(), PpSaveAsFileType.ppSaveAsDefault, Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
                if (File.Exists(pobjFileNameServer.ToString()))
                {
                    File.Delete(pobjFileNameServer.ToString());
                }

                mobjDocument.SaveAs(pobjFileNameServer.ToString(), PpSaveAsFileType.ppSaveAsDefault, Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
                // Only the status string "200" from UploadFile counts as success. The server-path
                // file stays on disk; the dated copy is removed in finally.
                return UploadFile(pstrFolderID, pobjFileNameUPLOAD.ToString(), pobjFileNameServer.ToString(), pstrFileName, pobjSite, ref pobjBackgroundWorker) == "200";

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PowerPointDocument -  Save() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                try
                {
                    // Deletes the dated copy on every exit path. If this delete fails, for example
                    // because the path was never built, the error is only logged.
                    File.Delete(pobjFileNameUPLOAD.ToString().Trim());
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("PowerPointDocument -  Save() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
                }
                Helper.WriteToLogFile("PowerPointDocument.cs -  Save end", LoggingLevel.Debug);
            }

            return false;


        }


        /// <summary>
        /// This method is to Close the Document
        /// </summary>
        public override void Close()
        {
            Helper.WriteToLogFile("PowerPointDocument.cs -  Close start", LoggingLevel.Debug);
            try
            {
                // Failures, including a null mobjDocument, are logged and not rethrown.
                mobjDocument.Close();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PowerPointDocument.cs- Close() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            Helper.WriteToLogFile("PowerPointDocument.cs -  Close end", LoggingLevel.Debug);
        }

        /// <summary>
        ///  'Realod the document after checkin
        /// </summary>
        public override void Reload(int pintVersionNo)
        {

        }


        public bool SendFileUploadRequest(string fileID, string filePath, string fileName, string destinationFolderName, string destinationFolderID, string versionNumber)
        {
            // A null result from FormetFilePath becomes an empty field, so the message always
            // carries six fields.
            destinationFolderName = FormetFilePath(destinationFolderName);
            if (destinationFolderName == null)
            {
                destinationFolderName = string.Empty;
            }
            isDocumentModified = true;

            // Fields are joined with '&'. The path, file name and folder name are percent-escaped,
            // so an '&' inside them becomes %26 and cannot split a field. The file ID, folder ID
            // and version are sent as given.
            bool blnStatus = PipeClient.SendMessageToFenroDor("UploadFile=" + fileID + "&" + System.Uri.EscapeDataString(filePath) + "&" + System.Uri.EscapeDataString(fileName) + "&" + System.Uri.EscapeDataString(destinationFolderName) + "&" + destinationFolderID + "&" + versionNumber);
            if (!blnStatus)
            {
                MessageBox.Show("Unable to process this request, Please try again.");
            }
            return blnStatus;
        }

        /// <summary>
        /// Returns true when reading Application throws or when Saved is anything but msoTrue, so
        /// unsaved changes also count as busy. Only a reachable, saved presentation returns false.
        /// </summary>
        private bool isBusy(Microsoft.Office.Interop.PowerPoint.Presentation oDoc)
        {

            try
            {
                // Request the Document Application object.Generate COM exception if 
                // the oDoc is in a busy state.
                Microsoft.Office.Interop.PowerPoint.Application oApp = oDoc.Application;

                if (oDoc.Saved != MsoTriState.msoTrue)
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
        private bool isSaved(Microsoft.Office.Interop.PowerPoint.Presentation oDoc)
        {
            // Performs a save with the flag raised, and returns true when Save completes without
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
            // Loads the shared DocUserConfig.document from the publishing config file only while
            // it is still null, so later calls reuse it.
            if (DocUserConfig.document == null)
            {
                DocUserConfig docUserConfig = new DocUserConfig();
                docUserConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            }
            // Sends four booleans in a fixed order: plugin enabled, auto-lock, co-authoring, open
            // tab. bool.ToString yields True or False, so a message looks like
            // OfficePluginSettings=True&False&True&False. A failed send only shows a message box.
            bool blnStatus = PipeClient.SendMessageToFenroDor("OfficePluginSettings=" + DocUserConfig.document.isEnableOfficeplugin.ToString() + "&" + DocUserConfig.document.autoLockOfficeDocument.ToString() + "&" + DocUserConfig.document.enableCoAuthoring.ToString() + "&" + DocUserConfig.document.openFenroDorTab.ToString());

            if (!blnStatus)
            {
                MessageBox.Show("Unable to process this request, Please try again.");
            }

        }
        #endregion
    }
}
