using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.IO;
using System.Threading;
using Microsoft.Office.Core;
using OfficeConnectUI.MSOffice;
using SeldaTra;
using Excel = Microsoft.Office.Interop.Excel;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Client.Tests")]

namespace OfficeConnectUI
{
    /// <summary>
    /// The add-in's start: the Office host (Word, Excel or PowerPoint) calls OnConnection with its
    /// application when it loads the add-in, GetCustomUI for the add-in's ribbon, Ribbon_Load with
    /// the ribbon when it shows it, and the ribbon's callbacks below when the user uses its controls.
    /// </summary>
    public class ThisAddIn : IRibbonExtensibility
    {
        public OfficeApplication mobjApplication;

        #region Start

        /// <summary>
        /// Wraps the host's application by its kind, listens to the host's opening of files and to
        /// the desktop program's messages, and starts the plugin pipe server.
        /// </summary>
        public void OnConnection(object Application)
        {
            if (Application is Excel.Application lobjExcel)
            {
                mobjApplication = new ExcelApplication(lobjExcel);
                lobjExcel.WorkbookOpen += lobjWorkbook => HostDocumentOpened(lobjWorkbook.FullName);
            }
            else if (Application is PowerPoint.Application lobjPowerPoint)
            {
                mobjApplication = new PowerPointApplication(lobjPowerPoint);
                lobjPowerPoint.PresentationOpen += lobjPresentation => HostDocumentOpened(lobjPresentation.FullName);
            }
            else
            {
                Word.Application lobjWord = (Word.Application)Application;
                mobjApplication = new WordApplication(lobjWord);
                lobjWord.DocumentOpen += lobjDocument => HostDocumentOpened(lobjDocument.FullName);
            }
            // The add-in starts online, as the wrapper does (OfficeApplication's constructor).
            OfficeApplication.mblnIsOnlineMode = SoldaFenWrapper.mblnIsOnlineMode;
            mobjApplication.AddFirstDocument();
            PipeLineServer._pipeLineDataReceivedEvent += PipeLineDataReceived;
            new Thread(PipeLineServer.createPipeServer) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The host opened a file. One under the sync folder is opened through OpenSyncDocument, which
        /// fetches its details from the site the desktop program is signed in to and opens the
        /// add-in's copy of it.
        /// </summary>
        private void HostDocumentOpened(string pstrFullName)
        {
            if (!pstrFullName.StartsWith(Constants.FENRODORSYNCFOLDERPATH, StringComparison.OrdinalIgnoreCase))
                return;
            SiteOffice lobjSite = GetSignedInSite();
            if (lobjSite != null)
                new OpenSyncDocument(pstrFullName, lobjSite, false).StartOpenSyncDocProcess();
        }

        /// <summary>The site of the account the desktop program saved; null when none is saved.</summary>
        private static SiteOffice GetSignedInSite()
        {
            AccountDocument lobjAccount = new AccountConfiguration(false).GetDocumentDetails();
            if (lobjAccount == null)
                return null;
            return new SiteOffice { URL = lobjAccount.pstrURL, Name = lobjAccount.pstrName, ID = lobjAccount.pUserPrimaryID, Cookies = lobjAccount.pstrCookies };
        }

        #endregion

        #region Messages from the desktop program

        /// <summary>
        /// A message of the desktop program on the plugin pipe. SOCKET_LOGOUT (the user logged out
        /// there) takes the add-in offline and refreshes the ribbon, as a LoggedInState of 0 does in
        /// OfficeApplication.InitializeRibbonTab.
        /// </summary>
        private void PipeLineDataReceived(string pstrData)
        {
            if (pstrData == "SOCKET_LOGOUT")
            {
                OfficeApplication.mblnIsOnlineMode = false;
                if (mobjApplication.CurrentRibbon != null)
                    mobjApplication.CurrentRibbon.Invalidate();
            }
        }

        #endregion

        #region Ribbon

        /// <summary>The ribbon's markup, shipped in the add-in (Ribbon.xml); the same for each program.</summary>
        public string GetCustomUI(string RibbonID)
        {
            using (StreamReader lobjReader = new StreamReader(typeof(ThisAddIn).Assembly.GetManifestResourceStream("OfficeConnectUI.Ribbon.xml")))
                return lobjReader.ReadToEnd();
        }

        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            mobjApplication.CurrentRibbon = ribbonUI;
        }

        /// <summary>
        /// The controls work with the site, so they are enabled only while the network is there and
        /// the add-in is online; saving and the newer version also need a document from the site.
        /// </summary>
        public bool GetEnabled(IRibbonControl control)
        {
            bool lblnIsOnline = OfficeApplication.mblnIsNetworkAvailable && OfficeApplication.mblnIsOnlineMode;
            if (control.Id == "btnSaveandPublish" || control.Id == "menuUpdate")
                return lblnIsOnline && mobjApplication.CurrentDocument != null && mobjApplication.CurrentDocument.mblnIsServerDocument;
            return lblnIsOnline;
        }

        /// <summary>
        /// Saves the current document and hands it to the desktop program for upload. Once it is
        /// handed on, the ribbon shows the document's new data and the "Saved to" message.
        /// </summary>
        public void OnSaveandPublish(IRibbonControl control)
        {
            try
            {
                OfficeDocument lobjDocument = mobjApplication.CurrentDocument;
                BackgroundWorker lobjBackgroundWorker = null;
                if (lobjDocument.Save(string.Empty, string.Empty, lobjDocument.mobjProperties.objSite, ref lobjBackgroundWorker))
                {
                    mobjApplication.FillTaskPaneData(lobjDocument);
                    mobjApplication.InitializeRibbonTab(Constants.OFFICE_CHAT, false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ThisAddIn.cs - OnSaveandPublish " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Downloads the site's newer version of the current document, then previews the merge with
        /// it (the preview opens as XPS) or merges it into the document, by the menu's button.
        /// </summary>
        public void OnUpdate(IRibbonControl control)
        {
            string lstrNewerFile = string.Empty;
            try
            {
                OfficeDocument lobjDocument = mobjApplication.CurrentDocument;
                SiteOffice lobjSite = lobjDocument.mobjProperties.objSite;
                Connector lobjConnector = new Connector(lobjSite.URL);
                DataTable lobjFile = lobjConnector.GetFileDetails(lobjDocument.mobjProperties.ID, lobjSite.Cookies).Tables["file"];
                lstrNewerFile = Helper.GetTempPath() + "\\" + lobjDocument.mobjProperties.FileName;
                int lintDownloadedVersionNo;
                BackgroundWorker lobjBackgroundWorker = null;
                lobjConnector.DownloadFile(lobjFile.Rows[0]["short_url"].ToString(), lstrNewerFile, lobjSite.Cookies, out lintDownloadedVersionNo, ref lobjBackgroundWorker);
                if (control.Id == "btnPreviewUpdate")
                {
                    string lstrTempXPS = Path.ChangeExtension(lstrNewerFile, ".xps");
                    if (lobjDocument.Preview(lstrNewerFile, lstrTempXPS))
                        Helper.StartProcess(lstrTempXPS);
                }
                else if (lobjDocument.Merge(lstrNewerFile, false, Convert.ToInt32(lobjFile.Rows[0]["version_no"])))
                {
                    mobjApplication.FillTaskPaneData(lobjDocument);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ThisAddIn.cs - OnUpdate " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            finally
            {
                if (File.Exists(lstrNewerFile))
                    File.Delete(lstrNewerFile);
            }
        }

        /// <summary>
        /// Signs the user in to the file service of the button (Box, Dropbox or Google Docs) in the
        /// service's own page, with the keys the add-in's configuration holds.
        /// </summary>
        public void OnRepositorySignIn(IRibbonControl control)
        {
            try
            {
                RepositoryAuthenticate lobjAuthentication;
                if (control.Id == "btnSignInBox")
                    lobjAuthentication = new BoxAuthentication(GetRepositoryKey("BoxClientID"), GetRepositoryKey("BoxClientSecret"), GetSignedInSite().URL);
                else if (control.Id == "btnSignInDropbox")
                    lobjAuthentication = new DropBoxAuthentication(GetRepositoryKey("DropboxAppKey"), GetRepositoryKey("DropboxAppSecret"));
                else
                    lobjAuthentication = new GoogleDocsAuthentication(GetRepositoryKey("GoogleDocsClientID"), GetRepositoryKey("GoogleDocsClientSecret"), GetRepositoryKey("GoogleDocsRedirectURL"));
                new BrowserAuthentication(lobjAuthentication).ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ThisAddIn.cs - OnRepositorySignIn " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// A key the file service gave for this add-in, from the add-in's configuration
        /// (OfficeConnectUI.dll.config, which ships with none); empty when it holds none.
        /// </summary>
        private static string GetRepositoryKey(string pstrName)
        {
            KeyValueConfigurationElement lobjKey = ConfigurationManager.OpenExeConfiguration(typeof(ThisAddIn).Assembly.Location).AppSettings.Settings[pstrName];
            return lobjKey == null ? string.Empty : lobjKey.Value;
        }

        #endregion
    }
}
