/*
 * Keeps network and online-mode flags in step across this class, Connector and SoldaFenWrapper,
 * and refreshes the ribbon when they change. The constructor subscribes to network availability
 * changes. Each change updates the flags, may restore online mode from a one-shot per-application
 * state in the settings file, saves that file, then invalidates ribbon controls and calls the
 * subclass's UpdateTimerStatus. Other helpers format transfer progress text, find and activate
 * ribbon tabs by walking the accessibility tree, keep recent and drafts lists, and pull IDs out of
 * file and attachment URLs. The static flags are shared by every instance in the process.
 */
#region Includes

using System;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;

using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Microsoft.Win32;
using Newtonsoft.Json;
using RibbonAccessibility;
using System.Linq;

using System.Threading;
using System.Text.RegularExpressions;
using SeldaTra;

#endregion

/// <summary>
/// Methods and Functionalities corresponding to each application (like start activity, ending activity, ribbon creation, etc) 
/// are defined in the generic class OfficeApplication<T>. The Class OfficeApplication has two features. It acts as the main 
/// logical controller for account settings, pane settings, etc. and it also acts as a wrapper class (OfficeApplication<T>) which
/// contains implementation which is specific to Word, Excel or PowerPoint. The Class OfficeApplication is abstract and cannot 
/// be instantiated by itself. Connector has an instance of this class, so that the Connector class can access the 
/// functionalities of all the classes (Independent of the Office Application being accessed).
/// </summary>
namespace OfficeConnectUI.MSOffice
{
    public abstract class OfficeApplication
    {
        /// <summary>
        /// Chooses which per-application no-network state the network handler reads and clears; any
        /// value other than Excel or Word takes the PowerPoint branch.
        /// </summary>
        public SeldaTra.ApplicationType mobjApplicationType;
        protected bool mblnIsServerDocument;

        /// <summary>
        /// Null until a subclass or caller assigns it; UpdateOnNetworkAvailability skips the
        /// control refresh while it is null.
        /// </summary>
        public IRibbonUI CurrentRibbon;
        protected delegate void UpdaterDelegate();
        public bool mblnISAlldocClose = false;
        private delegate void FillTaskPaneDataDelegate();
        private delegate void GetNewCookiesDelegate();
        public bool mblnIsOpenCalled;

        public bool mblnIsSaveClick;
        public bool mblnIsSaveLocalClicked;
        public bool mblnIsFileFromRecentList;

        /// <summary>
        /// Static, so one value is shared by all instances; set at construction and again on each
        /// availability event.
        /// </summary>
        public static bool mblnIsNetworkAvailable;

        /// <summary>
        /// Flag to decide whether the application should run in OnLine mode or Offline mode
        /// </summary>
        public static bool mblnIsOnlineMode;

        /// <summary>
        /// Instance load/save the Setting Configuration values to/from local file
        /// </summary>
        SeldaTra.Serializer lobjSerializer;

        /// <summary>
        /// Instances holds the Setting Configuration values
        /// </summary>
        SeldaTra.SettingsConfig lobjSettingsConfig;

        /// <summary>
        /// Holds the last accessible tab that InitializeRibbonTab matched and clicked; it keeps its
        /// earlier value when no tab matches.
        /// </summary>
        public IAccessible mobjDocumentTab;
        /// <summary>
        /// When true, InitializeRibbonTab skips the automatic lock even if the publishing config
        /// asks for it.
        /// </summary>
        public bool doNotLockDocument;

        public abstract OfficeApplication Application
        {
            get;
        }
        public abstract OfficeDocument CurrentDocument
        {
            get;
        }
        public abstract void Open(string pstrFileURL, DocumentProperties pobjProperties, bool IsExcelReview = false);
        public abstract void AddFirstDocument();
        public abstract void UpdateTimerStatus();

        #region Constructor
        public OfficeApplication()
        {
            //Register for network events.
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;

            //Updates the network availability flag in all the application classes.
            Connector.mblnIsNetWorkConnected = NetworkInterface.GetIsNetworkAvailable();
            SoldaFenWrapper.mblnIsNetWorkConnected = NetworkInterface.GetIsNetworkAvailable();
            // The wrapper's online mode starts as true here, while this class's static
            // mblnIsOnlineMode is left as it is.
            SoldaFenWrapper.mblnIsOnlineMode = true;
            mblnIsNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
        }
        #endregion

        /// <summary>
        /// handled the Network Availablility change event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // The three flags are set before any settings file I/O, so a read or save failure
            // still leaves them current; only the ribbon refresh is lost, and the exception is
            // logged.
            try
            {
                mblnIsNetworkAvailable = e.IsAvailable;
                Connector.mblnIsNetWorkConnected = e.IsAvailable;
                SoldaFenWrapper.mblnIsNetWorkConnected = e.IsAvailable;

                // A fresh serializer and config are read on every event, replacing whatever the
                // fields held before.
                lobjSerializer = new SeldaTra.Serializer();
                lobjSettingsConfig = lobjSerializer.ReadSettingsConfig(SeldaTra.Helper.GetSettingsConfigFile());

                if (mobjApplicationType == ApplicationType.Excel)
                {
                    // Only a stored "OnLine" turns online mode back on, and any other value leaves
                    // it alone. The state is cleared either way, so it acts once. For example,
                    // "OnLine" sets both online flags to true and is saved back as empty, and the
                    // next event finds it empty and changes nothing. This runs on both available
                    // and unavailable events.
                    if (lobjSettingsConfig.MOCSettings.ExcelNoNetWorkState == "OnLine")
                    {
                        mblnIsOnlineMode = true;
                        SoldaFenWrapper.mblnIsOnlineMode = true;
                    }
                    lobjSettingsConfig.MOCSettings.ExcelNoNetWorkState = string.Empty;
                }
                else if (mobjApplicationType == ApplicationType.Word)
                {
                    if (lobjSettingsConfig.MOCSettings.WordNoNetWorkState == "OnLine")
                    {
                        mblnIsOnlineMode = true;
                        SoldaFenWrapper.mblnIsOnlineMode = true;
                    }
                    lobjSettingsConfig.MOCSettings.WordNoNetWorkState = string.Empty;
                }
                else
                {
                    // Covers PowerPoint and any other application type.
                    if (lobjSettingsConfig.MOCSettings.PowerPointNoNetWorkState == "OnLine")
                    {
                        mblnIsOnlineMode = true;
                        SoldaFenWrapper.mblnIsOnlineMode = true;
                    }
                    lobjSettingsConfig.MOCSettings.PowerPointNoNetWorkState = string.Empty;
                }

                // The cleared state is saved before the ribbon refresh, so it stays cleared even
                // if the refresh throws.
                lobjSerializer.SaveSettingsConfig(lobjSettingsConfig, SeldaTra.Helper.GetSettingsConfigFile());
                // The argument isn't read by the method; the invalidated controls pick up the new
                // state when Office queries their callbacks again.
                UpdateOnNetworkAvailability(e.IsAvailable);
               
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OfficeApplication.cs -  NetworkChange_NetworkAvailabilityChanged " + ex.Message + " " + ex.StackTrace, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Named controls are invalidated one by one, then the whole ribbon; UpdateTimerStatus runs
        /// even when there is no ribbon. Errors are logged and not rethrown.
        /// </summary>
        public void UpdateOnNetworkAvailability(bool pblnNetWorkAvailable)
        {
            try
            {
                if (CurrentRibbon != null)
                {
                    CurrentRibbon.InvalidateControl("tglbtnSocial");
                    CurrentRibbon.InvalidateControl("menuDashboard");
                    CurrentRibbon.InvalidateControl("menuUpdate");
                    CurrentRibbon.InvalidateControl("btnSaveandPublish");
                    CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    CurrentRibbon.InvalidateControl("btnSaveAs");
                    CurrentRibbon.InvalidateControl("btnOpen");
                    CurrentRibbon.InvalidateControl("menuOnLineOffLine");
                    CurrentRibbon.InvalidateControl("btnOnLineOffLine");
                    CurrentRibbon.InvalidateControl("btnSettings");
                    CurrentRibbon.InvalidateControl("glrCollaborators");
                    // Invalidate makes Office query the callbacks of every custom control on the
                    // ribbon again.
                    CurrentRibbon.Invalidate();
                }

                UpdateTimerStatus();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OfficeApplication.cs -  UpdateOnNetworkAvailability " + ex.Message + " " + ex.StackTrace, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// A null document is ignored.
        /// </summary>
        public void FillTaskPaneData(OfficeDocument pobjOfficeDocument)
        {
            if (pobjOfficeDocument != null)
            {
                pobjOfficeDocument.FillTaskpaneData();
            }
        }

        public void SetCustomTaskPaneVisibility(Microsoft.Office.Tools.CustomTaskPane pobjCustomTaskPane, bool pblIsVisible)
        {
            if (pobjCustomTaskPane != null)
            {
                // Width is reset to 320 on every call, including calls that hide the pane.
                pobjCustomTaskPane.Width = 320;
                pobjCustomTaskPane.Visible = pblIsVisible;
            }
        }

        public void GetNewCookies()
        {
        }

        /// <summary>
        /// Builds text of the form "&lt;verb&gt; &lt;first amount&gt; &lt;unit&gt; of &lt;second
        /// amount&gt;&lt;unit&gt;", where the first amount is element [1] and the second is element
        /// [0]. The array needs at least two elements and the window must not be null. Because the
        /// window is WPF, the call has to run on the thread that owns it. Each amount is sized on
        /// its own against the 1024, 1048576 and 1073741824 byte thresholds.
        /// </summary>
        public static void SetProgressBarStatus(string pstrUploadOrDownload, ProgressBarWindow pobjProgressBarWindow, int pintProgressPercentage, long[] plngarrProgressdata)
        {
            double lintRemainingMB = 0;
            double lintRemainingBytes = 0;
            string lstrSize;
            string lstrSizeRem = string.Empty;
            double lblnSize, lblnSizeR;
            // The percentage goes straight to the bar, with no range check.
            pobjProgressBarWindow.ProgressBar.Value = pintProgressPercentage;
            // Integer division on long values keeps whole units only. For example, 1536 becomes 1
            // KB and 3145728 becomes 3 MB. The first amount is always printed with ".0" after it.
            if (plngarrProgressdata[1] < 1024) //B
            {
                lstrSize = " Bytes of ";
                lblnSize = plngarrProgressdata[1];
            }
            else if (plngarrProgressdata[1] >= 1024 && plngarrProgressdata[1] < 1048576) //KB
            {
                lstrSize = " KB of ";
                lblnSize = plngarrProgressdata[1] / 1024;
                lintRemainingMB = plngarrProgressdata[1] % 1024;
            }
            else if (plngarrProgressdata[1] >= 1048576 && plngarrProgressdata[1] < 1073741824) //M
            {
                lstrSize = " MB of ";
                lblnSize = plngarrProgressdata[1] / 1048576;
                lintRemainingMB = plngarrProgressdata[1] % 1048576;
            }
            else
            {
                lstrSize = " GB of ";
                lblnSize = plngarrProgressdata[1] / 1073741824;
                lintRemainingMB = plngarrProgressdata[1] % 1073741824;
            }

            if (plngarrProgressdata[0] < 1024) //B
            {
                lstrSizeRem = " Bytes";
                lblnSizeR = plngarrProgressdata[0];
            }
            else if (plngarrProgressdata[0] >= 1024 && plngarrProgressdata[0] < 1048576) //KB
            {
                lstrSizeRem = " KB";
                lblnSizeR = plngarrProgressdata[0] / 1024;
                // The "decimal" part of the second amount is the first two digits of the leftover
                // bytes, not a true fraction. For example, 1536 leaves 512, which gives "51", so
                // it shows as 1.51 KB.
                lintRemainingBytes = plngarrProgressdata[0] % 1024;
            }
            else if (plngarrProgressdata[0] >= 1048576 && plngarrProgressdata[0] < 1073741824) //M
            {
                lstrSizeRem = " MB";
                lblnSizeR = plngarrProgressdata[0] / 1048576;
                lintRemainingBytes = plngarrProgressdata[0] % 1048576;
            }
            else
            {
                lstrSizeRem = " GB";
                lblnSizeR = plngarrProgressdata[0] / 1073741824;
                lintRemainingBytes = plngarrProgressdata[0] % 1073741824;
            }
            if (lintRemainingMB.ToString().Length >= 2)
            {
                lintRemainingMB.ToString().Substring(0, 2);
            }
            else
            {
                lintRemainingMB.ToString();
            }
            string remBytes = string.Empty;
            if (lintRemainingBytes.ToString().Length >= 2)
            {
                remBytes = lintRemainingBytes.ToString().Substring(0, 2);
            }
            else
            {
                remBytes = lintRemainingBytes.ToString();
            }
            // lblnSizeR is zero only when element [0] is zero or negative. Amounts under 1024 stay
            // in bytes, so any positive value takes this branch.
            if (lblnSizeR > 0)
            {
                if (pobjProgressBarWindow.prgBarStatus1.Visibility == System.Windows.Visibility.Visible)
                    pobjProgressBarWindow.prgBarStatus1.Visibility = System.Windows.Visibility.Collapsed;
                if (pobjProgressBarWindow.prgBarStatus.Visibility == System.Windows.Visibility.Collapsed)
                    pobjProgressBarWindow.prgBarStatus.Visibility = System.Windows.Visibility.Visible;
                pobjProgressBarWindow.ProgressStatus.Text = string.Format("{0} {1}.{2} {3}{4}.{5}{6}",
                    pstrUploadOrDownload, lblnSize, 0, lstrSize, lblnSizeR, remBytes, lstrSizeRem
                    );
            }
            else
            {
                if (pobjProgressBarWindow.prgBarStatus.Visibility == System.Windows.Visibility.Visible)
                    pobjProgressBarWindow.prgBarStatus.Visibility = System.Windows.Visibility.Collapsed;
                if (pobjProgressBarWindow.prgBarStatus1.Visibility == System.Windows.Visibility.Collapsed)
                    pobjProgressBarWindow.prgBarStatus1.Visibility = System.Windows.Visibility.Visible;
                // With no second amount, only the first is shown. Cutting the last three
                // characters turns " KB of " into " KB ", so 5 MB shows as "<verb> 5.0  MB ", and
                // the alternate status element is made visible.
                pobjProgressBarWindow.ProgressStatus.Text = string.Format("{0} {1}.{2} {3}",
                    pstrUploadOrDownload, lblnSize, 0,
                    lstrSize.Substring(0, lstrSize.Length - 3));
            }
        }

        /// <summary>
        /// Checks whether the given ribbon tab has a visible item
        /// </summary>
        /// <param name="pstrRibbonName"></param>
        /// <returns></returns>	
        public static bool GetRibbonState(string pstrRibbonName)
        {
            bool isVisible = false;
            // Walks the accessibility tree from the process main window: first the "Ribbon"
            // property page, then the "Ribbon Tabs" page tab list. The Regex patterns are
            // unanchored, so any name that contains the text matches.
            var fenroDorWindow = MSAAHelper.GetAccessibleObjectFromHandle(Process.GetCurrentProcess().MainWindowHandle);
            var ribbonFrameWindow = MSAAHelper.GetAccessibleObjectByNameAndRole(fenroDorWindow, new Regex("Ribbon"), "property page", false);

            var align = MSAAHelper.GetAccessibleChildren(MSAAHelper.GetAccessibleObjectByNameAndRole(ribbonFrameWindow, new Regex("Ribbon Tabs"), "page tab list", true));
            foreach (var item in align)
            {
                if (item.accChildCount > 0)
                {
                    var arrayOFORibbonNames = MSAAHelper.GetAccessibleChildren(item);
                    foreach (var ORibbonItem in arrayOFORibbonNames)
                    {
                        // The name comparison is exact and case-sensitive. Unlike
                        // InitializeRibbonTab, this check ignores whether the tab itself is
                        // visible.
                        if (ORibbonItem[Type.Missing] == pstrRibbonName)
                        {
                            var arrayOfOribbonItems = MSAAHelper.GetAccessibleChildren(ORibbonItem);
                            foreach (var oRibbonName in arrayOfOribbonItems)
                            {
                                var mobjStatesText = MSAAHelper.GetStateText((MSAAStateConstants)oRibbonName.get_accState());
                                var oRibbonNames = oRibbonName[Type.Missing];
                                // Returns true as soon as one child of the matching tab is not in
                                // an invisible state.
                                if (!mobjStatesText.Contains("invisible"))
                                {
                                    oRibbonNames = oRibbonNames + " ";
                                    isVisible = true;
                                    return isVisible;

                                }
                            }
                            // Only the first tab whose name matches is inspected; if none of its
                            // children is visible, the search stops and returns false.
                            break;
                        }
                    }
                }
            }
            return isVisible;
        }

        /// <summary>
        /// Activates the given ribbon tab and locks the current server document if configured
        /// </summary>
        /// <param name="pstrRibbonName"></param>
        public void InitializeRibbonTab(string pstrRibbonName, bool doLockDocuement = true)
        {
           
            try
            {
                SeldaTra.Helper.ShowFenroDorfromOffice();

                var fenroDorWindow = MSAAHelper.GetAccessibleObjectFromHandle(Process.GetCurrentProcess().MainWindowHandle);
                var ribbonFrameWindow = MSAAHelper.GetAccessibleObjectByNameAndRole(fenroDorWindow, new Regex("Ribbon"), "property page", false);

                var align = MSAAHelper.GetAccessibleChildren(MSAAHelper.GetAccessibleObjectByNameAndRole(ribbonFrameWindow, new Regex("Ribbon Tabs"), "page tab list", true));

                // There is no break, so every visible tab whose name matches gets its default
                // action, which selects it. The last match is the one left in mobjDocumentTab.
                foreach (var item in align)
                {
                    if (item.accChildCount > 0)
                    {
                        var arrayOFORibbonNames = MSAAHelper.GetAccessibleChildren(item);

                        foreach (var ORibbonItem in arrayOFORibbonNames)
                        {
                            var mobjStatesText = MSAAHelper.GetStateText((MSAAStateConstants)ORibbonItem.get_accState());
                            if (!mobjStatesText.Contains("invisible"))
                            {
                                if (ORibbonItem[Type.Missing] == pstrRibbonName)
                                {
                                    mobjDocumentTab = ORibbonItem;

                                    if (mobjDocumentTab != null)
                                    {
                                        mobjDocumentTab.accDoDefaultAction(System.Reflection.Missing.Value);
                                    }
                                }
                            }
                        }
                    }
                }

                // The publishing config is loaded into the static DocUserConfig.document once;
                // later calls reuse it.
                if (DocUserConfig.document == null)
                {
                    DocUserConfig lobjDocUserConfig = new DocUserConfig();
                    lobjDocUserConfig.InitializeDocUserConfig(SeldaTra.Helper.GetDocumentPublishingConfigFile());
                }

                // A logged-in state of 0 forces offline mode for all instances, because the flag
                // is static.
                if (CurrentRibbon != null && DocUserConfig.document.LoggedInState == 0)
                {
                    mblnIsOnlineMode = false;
                    CurrentRibbon.Invalidate();
                }

                if (DocUserConfig.document.autoLockOfficeDocument)
                {
                    //Lock the document once the documnet is open if the current document is docChat document.
                    if (CurrentDocument != null && CurrentDocument.mobjProperties != null && !CurrentDocument.mobjProperties.isChecked
                        && CurrentDocument.mblnIsServerDocument && !doNotLockDocument)
                    {
                        CurrentDocument.LockDocument(doLockDocuement);
                        CurrentRibbon.Invalidate();
                    }
                }
                // The saved-to popup depends only on doLockDocuement being false; it doesn't check
                // whether a lock happened. Any exception is logged, and steps already done, such
                // as a tab click or a mode change, stay done.
                if (!doLockDocuement)
                {
                    string popUpMessage = string.Format("Saved to {0}", "OfficeChat");
                    CurrentDocument.DisplayTaskbarPopUp(popUpMessage, string.Empty, false, false);
                }
            }
            catch (Exception ex1)
            {
                SeldaTra.Helper.WriteToLogFile(string.Concat("OfficeApplication.cs- InitializeRibbonTab() : ", ex1.Message, "::", ex1.StackTrace), SeldaTra.LoggingLevel.Error, null, true);
            }
        }
        public void DeleteTempFolder()
        {
        }
        public void DeleteFolder()
        {
            // Waits briefly before deleting, then removes the file and the folder named by the
            // text before its last backslash. For example, "...\\work\\a.docx" removes a.docx and
            // then "...\\work".
            Thread.Sleep(100);
            if (deleteFilePath != string.Empty)
            {
                try
                {
                    File.Delete(deleteFilePath);
                    // Directory.Delete without the recursive flag throws if the folder still holds
                    // anything else. In that case the path is not cleared, so a later call tries
                    // again.
                    Directory.Delete(deleteFilePath.Substring(0, deleteFilePath.LastIndexOf("\\")));
                    deleteFilePath = string.Empty;
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("OfficeApplication.cs-  DeleteFolder " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Debug, null, false);
                }
            }
        }
        /// <summary>
        /// An empty string means there is nothing waiting to be deleted.
        /// </summary>
        public string deleteFilePath = string.Empty;
        /// <summary>
        /// Looks the ID up in the drafts list only; fileType is not used. When no index above -1
        /// comes back, it returns a new, empty RecentFile rather than null.
        /// </summary>
        public SeldaTra.RecentFile GetRecentFile(string fileType, string fileID)
        {
            DraftsList draftsFile = new DraftsList();
            RecentFile file = new RecentFile();
            int index = -1;
            if (draftsFile != null)
            {
                draftsFile.IsIDExists(fileID, out index);
                if (index > -1)
                {
                    file = draftsFile.DraftsFiles[index];
                }
            }
            return file;
        }
        public void AddToRecentList(string fileType, string url, string siteName, string localFilePath, string fileID, string fileName, bool Isonlinemode, string FileDestiPath, bool isNewVersionAvailable, bool isSaveToDrafts)
        {
            // An entry for the same local path is added again only if its site URL differs,
            // comparing trimmed, upper-cased text. Both url and the stored SiteURL must not be
            // null.
            bool isSame = false;
            RecentFileList recentFiles = new RecentFileList(fileType);
            RecentFile file = new RecentFile();
            file = recentFiles.GetRecentFile(localFilePath);
            if (file != null)
            {
                if (url.Trim().ToUpper() == file.SiteURL.Trim().ToUpper())
                {
                    isSame = true;
                }
            }
            //To Add Local Content to recent list in Word and Excel Apps
            if (!isSame)
            {
                recentFiles.AddRecentFiles(fileID, fileName, localFilePath, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, siteName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, url, Isonlinemode, FileDestiPath, isNewVersionAvailable, isSaveToDrafts);
            }
        }

        /// <summary>
        /// Unescapes the URL and takes the text after the first '?'; if there is no '?', it takes
        /// the whole string. It then splits that text on '&amp;'. folderID stays "CLOUD" unless a
        /// folderID pair has a value, and if fileID appears more than once the last one wins.
        /// </summary>
        public void GetFenroDorDetails(string filePath, out string fileID, out string fileName, out string folderID)
        {
            filePath = Uri.UnescapeDataString(filePath);
            fileName = string.Empty;
            fileID = string.Empty;
            folderID = "CLOUD";

            filePath = filePath.Substring(filePath.IndexOf('?') + 1, filePath.Length - (filePath.IndexOf('?') + 1));

            string[] ids = filePath.Split('&');

            foreach (var idPair in ids)
            {
                if (idPair.Contains("fileID="))
                {
                    fileID = idPair.Substring("fileID=".Length, idPair.Length - "fileID=".Length);
                }
                else if (idPair.Contains("folderID=") && idPair != "folderID=")
                {
                    folderID = idPair.Substring("folderID=".Length, idPair.Length - "folderID=".Length);
                }
            }
            // fileName takes everything after "fileName=" to the end of the string, including any
            // later pairs. For example, "x?fileID=12&folderID=&fileName=a b.docx" gives ID "12",
            // folder "CLOUD" and name "a b.docx".
            if (filePath.Contains("fileName="))
            {
                fileName = filePath.Substring(filePath.IndexOf("fileName=") + 9, filePath.Length - (filePath.IndexOf("fileName=") + 9));
            }
        }

        #region RepositoryDetails
        public bool GetRepositoryDetails(SeldaTra.SiteOffice site, string fullPath, out string pathUrl, out string fileName, out string repositoyryID)
        {
            string responseString = string.Empty;
            pathUrl = string.Empty;
            fileName = string.Empty;
            repositoyryID = string.Empty;
            string method = string.Empty;
            string attachmentRefId = string.Empty;
            int index = 0;

            //for felix
            if (fullPath.Contains("_felix_session_id=") && fullPath.Contains("attachmentRefId="))
            {
                string url = fullPath;
                // 16 and 18 are the lengths of "attachmentRefId=" and "_felix_session_id=". Each
                // value runs to the next '&' or to the end of the string.
                index = url.IndexOf("attachmentRefId=") + 16;
                attachmentRefId = url.Substring(index, url.Length - index);
                if (attachmentRefId.Contains("&"))
                {
                    attachmentRefId = attachmentRefId.Substring(0, attachmentRefId.IndexOf('&'));
                }
                index = url.IndexOf("_felix_session_id=") + 18;

                method = url.Substring(index, url.Length - index);
                if (method.Contains("&"))
                {
                    method = method.Substring(0, method.IndexOf('&'));
                }

            }
            else
            {
                return false;
            }

            // The key is put back on so the session id can be sent as a query string.
            method = "_felix_session_id=" + method;
            SoldaFenWrapper req = new SoldaFenWrapper(false, site.URL, site.URL + "/api/files/references/" + attachmentRefId + ".json?" + method);
            // method is reused as the out argument, so after this call it no longer holds the
            // session query.
            responseString = req.GetResponse("GET", string.Empty, out method, false);
            if (responseString != string.Empty)
            {
                DataTable response = Connector.GetDataFromJSON(responseString, "ms_response");
                // Requires the filename, parent_url and repository_id columns and at least one
                // row; only the first row is read.
                if (response != null && response.Columns.Contains("filename") && response.Columns.Contains("parent_url") && response.Columns.Contains("repository_id") && response.Rows.Count > 0)
                {
                    pathUrl = response.Rows[0]["parent_url"] as string;
                    // When parent_url has a path parameter, its value up to the next '&' is kept,
                    // then unescaped. For example, "...?path=a%2Fb&x=1" becomes "a/b". The method
                    // returns true only after all three outputs are set.
                    if (pathUrl.Contains("path="))
                    {
                        pathUrl = pathUrl.Substring(pathUrl.IndexOf("path=") + 5, pathUrl.Length - (pathUrl.IndexOf("path=") + 5));
                        if (pathUrl.Contains('&'))
                        {
                            pathUrl = pathUrl.Substring(0, pathUrl.IndexOf('&'));
                        }
                    }
                    pathUrl = Uri.UnescapeDataString(pathUrl);
                    fileName = response.Rows[0]["filename"] as string;
                    repositoyryID = response.Rows[0]["repository_id"] as string;
                    return true;
                }
            }
            return false;
        }
        #endregion

    }
}
