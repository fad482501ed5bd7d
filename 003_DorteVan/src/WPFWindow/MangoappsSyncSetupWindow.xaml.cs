/*
 * Lets the user choose which remote folders to sync, then applies that choice to
 * FileUtilities.FenrodorSyncedFolderList. On load the window requests the folder list off the UI
 * thread. The response handler parses the reply into the shared DataSet ldsListData, loads the
 * ancestors of already synced folders by fetching their children, and builds the tree on the UI
 * thread. A 5-second timer re-sends the request until a response stops it. Expanding a node
 * fetches that folder's children with a second request mode, merges them into the same "children"
 * table and rebuilds the tree. The button runs DoSelectiveSyncProceesing on the UI thread, which
 * compares the selection with the synced list, shows confirmation dialogs and passes its result
 * through fields to StartUpdate on a worker thread; StartUpdate removes dropped folders, adds new
 * ones, sends the accumulated ID strings over SocketEngine and returns to the dispatcher to close
 * or reset the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SeldaTra;
using System.Collections;
using System.Threading;
using System.Windows.Threading;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Web;

namespace DorteVan.WPFWindow
{    
    public partial class FenroDorSyncSetupWindow : Window
    {
        /// <summary>
        /// Supplies the current site URL, the shared sync flags and the sync operations used
        /// throughout the window; the constructor sets it, so it is in place before Window_Loaded
        /// sends the first request.
        /// </summary>
        public MainFrame MainFrameControl { get; set; }
        public ResourceBundle ResBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// These delegate types let SendRequest and StartUpdate start on a thread-pool thread
        /// through BeginInvoke, and let UpdateUI be queued on the dispatcher with its string
        /// argument.
        /// </summary>
        private delegate void DoWorkDelegate();
        private delegate void DoWorkOneArgDelegate(string errormessage);
        private delegate void DoWorkTwoArgDelegate(bool confirmation, bool rootFolderSelected);
        public bool SelectiveSyncSelected;
        /// <summary>
        /// Retry timer for the initial folder request. SendRequest starts it, the response handler
        /// stops it, and each 5-second tick while logged in sends the request again.
        /// </summary>
        public DispatcherTimer GetFolderSyncTimer; 
        /// <summary>
        /// One-shot timer that hides the message banner 3 seconds after ShowDispatcherMsg starts it
        /// with animation.
        /// </summary>
        DispatcherTimer MsgDispatcherTimer;
        /// <summary>
        /// Folder data from the server. Its "children" table holds the folder rows (path, id, name,
        /// parent link in children_id_0, plus the added isExpanded column). The response thread,
        /// the expansion threads and the UI all read it, and AddChildFoldersToDataSet adds rows to
        /// it in place.
        /// </summary>
        private DataSet ldsListData;
        /// <summary>
        /// Built in DoSelectiveSyncProceesing. It starts as a copy of the synced keys and loses
        /// every selected path, so it ends up holding the folders being dropped; StartUpdate
        /// removes each of its keys from the synced list.
        /// </summary>
        private Dictionary<string, string> tempMangoappsSyncFolderList = new Dictionary<string, string>();
        /// <summary>
        /// The dropped folders tagged "ChildFolderSelected", "RootFolderSelected" or empty; it
        /// replaces the field above when the confirmation popup path is taken.
        /// </summary>
        private Dictionary<string, string> tempMangoappsSyncFolderList1 = new Dictionary<string, string>();
        /// <summary>
        /// Set when a selected folder with a children_Id value is not yet in the synced list,
        /// meaning something is being added.
        /// </summary>
        private bool showModificationPopupOnChange;
        /// <summary>
        /// Set when at least one synced folder is no longer selected.
        /// </summary>
        private bool showConfirmationPopupOnChange;
        /// <summary>
        /// Whether the user accepted the change. It is passed to StartUpdate, which changes the
        /// synced list only when it is true.
        /// </summary>
        public bool onSuccessConfirmation = true;
        /// <summary>
        /// Snapshot of the selected tree rows taken on click; StartUpdate reads it later on another
        /// thread to add folders.
        /// </summary>
        private DataTable selectedList;


        public FenroDorSyncSetupWindow(MainFrame mainFrameControl)
        {
            // Named controls exist only after this call, and RefreshResourceBundleUi and
            // ShowDispatcherMsg below set properties on them.
            InitializeComponent();
            // Busy cursor until the folder list arrives; the response handler sets it back to
            // Arrow.
            this.Cursor = Cursors.AppStarting;

            // Creates both timers before anything can start them; the first request itself is sent
            // only from Window_Loaded.
            InitTimer();
            RefreshResourceBundleUi();
            MainFrameControl = mainFrameControl;
            // The tree edits a copy, so FenrodorSyncedFolderList changes only when StartUpdate
            // commits.
            TreeViewModel.CurrentTempFolderList = new Dictionary<string, ArrayList>(FileUtilities.FenrodorSyncedFolderList);
            // Shown without animation, so the banner stays until the tree is built and hides it,
            // or until another message replaces it.
            ShowDispatcherMsg("Fetching Folders...");
        }

        /// <summary>
        /// Creates the timers without starting them. A failure here is only logged and leaves any
        /// timer not yet created null.
        /// </summary>
        private void InitTimer()
        {
            try
            {
                GetFolderSyncTimer = new DispatcherTimer();
                // 5000 ms between retries of the initial folder request.
                GetFolderSyncTimer.Interval = TimeSpan.FromMilliseconds(5000);
                GetFolderSyncTimer.Tick += new EventHandler(GetFolderSyncTimer_Tick);

                MsgDispatcherTimer = new DispatcherTimer();
                MsgDispatcherTimer.Tick += new EventHandler(MsgDispatcherTimer_Tick);
                MsgDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 3);
                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SyncSetupWindow InitTimer " + ex.Message);
            }
        }
        private void GetFolderSyncTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("Inside GetFolderSyncTimer_Tick ----", LoggingLevel.Level4, null, false);
                // While the user is not logged in, the tick does nothing and the timer keeps
                // firing, so the request is retried on a later tick once login completes.
                if (Constants.loggedInState == (int)MangoUtilConstants.LoggedInState.Loggedin)
                {
                    // Stopped before re-sending because SendRequest starts the timer again after
                    // it issues its request.
                    GetFolderSyncTimer.Stop();
                    GetFolderSyncTimer.IsEnabled = false;
                    MainFrameControl.isDisableSyncCheckBoxSelected = true;

                    // As in Window_Loaded, the request runs on a thread-pool thread through the
                    // delegate's BeginInvoke, so the UI thread is not blocked.
                    DoWorkDelegate sendRequestWorker = new DoWorkDelegate(SendRequest);
                    sendRequestWorker.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetNotificationTimer_Tick " + ex.Message);
            }
        }
        /// <summary>
        /// Sets the button background from a color string in the resource bundle and logs a screen
        /// view under the window's type name.
        /// </summary>
        public void RefreshResourceBundleUi()
        {
            btnOpenMangoAppsSyncFolderAdvance.Background = new SolidColorBrush(Helper.returnBrushColor(ResBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }
        /// <summary>
        /// Undoes what the window set up: the sync-limit subscription, and the retry timer's
        /// handler, so a pending tick cannot send another request after close.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            unSubscribeForSyncLimitExceededEvent();
            MainFrameControl.isSelectiveSyncLaunchFromSyncSetupWindow = false;
            if (GetFolderSyncTimer != null)
            {
                // A new delegate with the same target and method removes the existing
                // subscription.
                GetFolderSyncTimer.Tick -= new EventHandler(GetFolderSyncTimer_Tick);
                GetFolderSyncTimer.IsEnabled = false;
            }

        }
        /// <summary>
        /// The hover pair swaps the button text between black and white.
        /// </summary>
        private void btnOpenMangoAppsSyncFolderAdvance_MouseEnter(object sender, MouseEventArgs e)
        {
            btnOpenMangoAppsSyncFolderAdvance.Foreground = Brushes.Black;
        }
        private void btnOpenMangoAppsSyncFolderAdvance_MouseLeave(object sender, MouseEventArgs e)
        {
            btnOpenMangoAppsSyncFolderAdvance.Foreground = Brushes.White;
        }
        /// <summary>
        /// Sets the main frame's sync checkbox flag and sends the first folder-list request off the
        /// UI thread.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainFrameControl.isDisableSyncCheckBoxSelected = true;
            DoWorkDelegate sendRequestWorker = new DoWorkDelegate(SendRequest);
            sendRequestWorker.BeginInvoke(null, null);
        }

        
        /// <summary>
        /// Number of rows TreeViewModel.GetTree returns, refreshed by the checkbox handlers on
        /// every check and uncheck.
        /// </summary>
        public int Foldercounter
        {
            get;
            set;
        }

        /// <summary>
        /// Runs on a worker thread. It asks for the full folder list; the reply arrives through
        /// GetFolderSyncListSetupResponseEvent at OnGetFolderSyncListSetupResponse, which
        /// unsubscribes and stops the retry timer.
        /// </summary>
        private void SendRequest()
        {
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                connector.GetFolderSyncListSetupResponseEvent += OnGetFolderSyncListSetupResponse;
                connector.GetFolderSyncList("setupwindow", "");
                // Started only after the request call returns without throwing, so a call that
                // throws never schedules a retry.
                GetFolderSyncTimer.Start();
            }
            catch (Exception)
            {
                // This runs off the UI thread, so showing the error and closing the window are
                // queued to the dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    string strTempMessage = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                    ConnectorHelper.ShowMessage(strTempMessage,
                                                "Office Chat", "OK",
                                                "Error", this, "", false, false, false);
                    Close();
                }));
            }
        }

        /// <summary>
        /// Synchronous variant used for one folder. The "PROPFINDRequest" mode returns the reply
        /// text, which AddChildFoldersToDataSet parses as XML.
        /// </summary>
        private string SendRequest(string FolderPath)
        {
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string responseStr = connector.GetFolderSyncList("PROPFINDRequest", FolderPath);
                return responseStr;
            }
            catch (Exception)
            {
                // On failure the window is closed through the dispatcher and an empty string is
                // returned; CreateHierarchyForFolderPath and FetchFoldersForPath both skip merging
                // when the result is empty.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    string strTempMessage = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                    ConnectorHelper.ShowMessage(strTempMessage,
                                                "Office Chat", "OK",
                                                "Error", this, "", false, false, false);
                    Close();
                }));
                return string.Empty;
            }
        }

        /// <summary>
        /// Checked for every row of the children table before the tree is built; one failing row
        /// rejects the whole list.
        /// </summary>
        public bool IsPathAndFolderIdValid(DataRow row)
        {            
            // A DBNull cell converts to an empty string, so a missing path or id fails the check
            // the same way as an empty one.
            string remotePath = row["path"].ToString(), folderId = row["id"].ToString();

            if (remotePath.Length == 0 || folderId.Length == 0)
            {
                Helper.WriteToLogFile("Invalid Folder Data - Remote Path = " + remotePath + " Folder Id is = " + folderId, LoggingLevel.Level2, null, false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Event handler for the initial request. The work moves to a new STA thread, so parsing
        /// and the follow-up child requests in CreateHierarchyForFolderPath run there; only tree
        /// building and messages are posted back to the UI.
        /// </summary>
        public void OnGetFolderSyncListSetupResponse(Object sender)
        {
            Thread threadSyncFoldersResponse = new Thread(new ThreadStart(delegate
            {                    
                try
                {
                    // Subscribed here, once a response arrives, and removed again in
                    // Window_Closed.
                    subscribeForSyncLimitExceededEvent();

                    // Stops the 5-second retry so the request is not sent again after this reply.
                    GetFolderSyncTimer.Stop();

                    SoldaFen requestData = (SoldaFen)sender;
                    // Detaching from this connector keeps its later events from reaching this
                    // handler.
                    requestData.mobjConnector.GetFolderSyncListSetupResponseEvent -= OnGetFolderSyncListSetupResponse;

                    string strResponse = requestData.requestData.strResponse;
                    // A reply counts only when it is non-empty, is not the word ERROR in any
                    // letter case, and the server error text is empty; anything else shows the
                    // connection error and closes the window.
                    if (strResponse != string.Empty && strResponse != null && strResponse.ToUpper() != "ERROR" && requestData.requestData.strServerError == string.Empty)
                    {
                        ldsListData = new DataSet();                        
                        // The JSON is wrapped under a "root" element so it can be loaded as XML
                        // into the DataSet.
                        XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(strResponse, "root");
                        ldsListData.ReadXml(FenroDorJsonConnector.GetXmlString(xmldoc));

                        MainFrameControl.CreateSyncFolderListForExplorerOperationUsingDataSet(ldsListData);

                        // No "children" table means the server returned no folders; the banner
                        // then shows with animation and hides after 3 seconds.
                        DataTable tblchildren = ldsListData.Tables["children"];
                        if (tblchildren == null)
                        {
                            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Cursor = Cursors.Arrow;
                                ShowDispatcherMsg("No Folders Found", true);
                            }));
                            requestData.nullifySoldaFenDataObject(requestData);
                            return;
                        }
                        // The added column starts as DBNull in every row;
                        // CreateHierarchyForFolderPath sets it true on the ancestors of synced
                        // folders.
                        tblchildren.Columns.Add("isExpanded", typeof(bool));

                        // Runs on this worker thread before the tree is built, so the ancestors of
                        // already synced folders are loaded and expanded when the tree first
                        // appears. Each ancestor without child rows costs one synchronous request.
                        foreach (string oPath in FileUtilities.FenrodorSyncedFolderList.Keys)
                        {
                            CreateHierarchyForFolderPath(oPath, tblchildren);
                        }

                        // Queued at Background priority on the main frame's dispatcher. It reads
                        // ldsListData there, so it sees any rows the hierarchy step added.
                        MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                        {

                            bool dataSetContainsValidFolder = true;

                            // Stops at the first row lacking a path or id; one bad row is enough
                            // to reject the list.
                            foreach (DataRow folderData in ldsListData.Tables["children"].Rows)
                            {
                                if (!IsPathAndFolderIdValid(folderData))
                                {
                                    dataSetContainsValidFolder = false;
                                    break;
                                }
                            }

                            if (!dataSetContainsValidFolder)
                            {
                                string strErrorMessage = string.Format("There was an error in fetching the Folder list. Please try again.");
                                
                                ConnectorHelper.ShowMessage(strErrorMessage,
                                                           "Office Chat", "OK", "Error", this , "", false, false, false);
                                Close();
                            } 
                            else
                            {
                                this.Cursor = Cursors.Arrow;

                                // The banner shown by the constructor stays visible until this
                                // point.
                                CreateTree(ldsListData);                                
                                brdNoFoldersMsg.Visibility = Visibility.Hidden;
                                
                            }

                        }), DispatcherPriority.Background);

                    }
                    else
                    {
                        string strTempMessage = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                        this.Dispatcher.BeginInvoke(new Action( () =>
                        {
                            ConnectorHelper.ShowMessage(strTempMessage,
                                            "Office Chat", "OK", "Error", this, "", false, false, false);

                            Close();
                        }));
                    }
                    // Releases the reply object once it is handled; the no-folders branch above
                    // does this before its early return.
                    requestData.nullifySoldaFenDataObject(requestData);
                }
                catch (Exception ex)
                {
                    // An exception here is only logged; the window stays open showing its current
                    // banner.
                    Helper.WriteToLogFile("OnGetFolderSyncListSetupResponse Ex_:: " + ex.Message);
                }
            }));
            // The apartment state has to be set before Start, which throws if it is set
            // afterwards.
            threadSyncFoldersResponse.SetApartmentState(ApartmentState.STA);
            threadSyncFoldersResponse.Start();
        }

        /// <summary>
        /// Marks each ancestor of a synced folder as expanded and makes sure its children are in
        /// the table. Example: "/A/B/C" trims to "A/B/C" and splits into A, B, C; the loop handles
        /// "/A", then "/A/B", and returns on C, so the folder itself is neither expanded nor
        /// fetched. "/A" or "/" yields a single token and returns at once.
        /// </summary>
        private void CreateHierarchyForFolderPath(string FolderPath, DataTable childrenTable)
        {
            try
            {
                FolderPath = FolderPath.TrimStart('/');
                
                //Gives path tokens
                var pathTokens = FolderPath.Split('/');
                
                string tempPath = "/";
                
                int i = 0;
                foreach (var token in pathTokens)
                {
                    if (i == pathTokens.Length - 1)
                    {
                        return;
                    }

                    //tempPath will be keep on changing with each token in loop
                    tempPath += token;

                    // Single quotes are doubled so a name such as Q1's becomes Q1''s and stays a
                    // valid DataTable.Select filter literal.
                    string path = tempPath.Replace("'", "''");
                    path = "path='" + path + "'";
                    
                    var folderRows = childrenTable.Select(path);
                    if (folderRows.Length > 0)
                    {
                        // Only the first matching row is used; each path is expected once in the
                        // table.
                        folderRows[0]["isExpanded"] = true;
                        var children_id = folderRows[0]["children_id"].ToString();

                        // Rows whose children_id_0 equals this row's children_id are its children;
                        // none means this folder's contents have not been loaded yet.
                        DataRow[] children = childrenTable.Select("children_id_0=" + children_id);
                        
                        if (children.Length == 0)
                        {
                            // Synchronous request on this worker thread; an empty reply after an
                            // error leaves the table unchanged.
                            string responseStr = SendRequest(tempPath);
                            if (!string.IsNullOrEmpty(responseStr))
                            {
                                // AddChildFoldersToDataSet changes ldsListData in place and
                                // returns that same object, so tblchildren sees the new rows on
                                // the next token.
                                ldsListData = AddChildFoldersToDataSet(responseStr, false);
                            }
                        }
                    }
                    // The separator is appended after each token so the next pass builds the
                    // following level: "/A", then "/A/B".
                    tempPath = tempPath + "/";
                    i++;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateHierarchyForFolderPath Ex_:: " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from the DataSet and rebinds it; it sets ItemsSource, so it must
        /// run on the UI thread.
        /// </summary>
        private void CreateTree(DataSet ldsListData)
        {
            try
            {
                List<TreeViewModel> treeViewModel = TreeViewModel.SetTree(ldsListData);
                treeView.ItemsSource = treeViewModel;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateTree ==" + ex.Message);
            }
        }

        /// <summary>
        /// Offers the current sync folder and "Other". Selecting index 0 raises SelectionChanged
        /// with the path string, which does nothing there.
        /// </summary>
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            List<string> comboboxItemsList = new List<string>();
            comboboxItemsList.Add(Constants.FENRODORSYNCFOLDERPATH);
            comboboxItemsList.Add("Other");

            var senderComboBox = sender as ComboBox;
            if (senderComboBox != null)
            {
                senderComboBox.ItemsSource = comboboxItemsList;
                senderComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Choosing "Other" opens a folder browser. On OK the sync folder becomes the chosen folder
        /// plus a fixed subfolder, local sync data and the database are cleared, the new location
        /// is saved to the user config, and every synced entry's index-2 value is reset to "0". On
        /// cancel nothing changes.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = sender as ComboBox;
            if (box != null)
            {
                var currentSelection = box.SelectedItem as string;
                if (currentSelection == "Other")
                {
                    System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

                    folderBrowserDialog.Description = "Choose a new place to put your MangoAppsSync folder. A folder named 'MangoAppsSync' will be created in the folder you select.";
                    folderBrowserDialog.SelectedPath = Constants.FENRODORSYNCFOLDERPATH;

                    // DialogResult.OK converts to the string "OK", so this tests for the OK
                    // button.
                    string result = folderBrowserDialog.ShowDialog().ToString();
                    if (result.Equals("OK"))
                    {
                        String strSelectedSyncFolderPath = folderBrowserDialog.SelectedPath;

                        // Example: choosing D:\Data gives a sync path of D:\Data, the fixed
                        // subfolder and a trailing backslash, while USERFOLDERPATH below becomes
                        // plain D:\Data.
                        Constants.FENRODORSYNCFOLDERPATH = strSelectedSyncFolderPath + @"\MangoAppsSync\";

                        // If the sync folder path was changed, delete syncing data
                        if (Constants.FENRODORSYNCFOLDERPATH != strSelectedSyncFolderPath)
                        {                            
                            Helper.MangoAppsSyncData_Clear();
                            //clear all records from database also

                            bool acquired = false;
                            try
                            {
                                // The lock is taken with the ref-bool overload, so the finally
                                // releases it only if it was actually acquired.
                                Monitor.Enter(MainWindow._DBLock, ref acquired );
                                try
                                {
                                    DatabaseManager.ClearDataBase();
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("ComboBox_SelectionChanged ex=Lock" + ex.Message);
                                }
                            }
                            finally
                            {
                                if (acquired) 
                                    Monitor.Exit(MainWindow._DBLock); 
                            }
                        }

                        Constants.USERFOLDERPATH = strSelectedSyncFolderPath;

                        var items = new List<string>();
                        items.Add(Constants.FENRODORSYNCFOLDERPATH);
                        items.Add("Other");
                        // A new list replaces the items so the new path is entry 0. Selecting it
                        // re-enters this handler with a path string, which is not "Other", so the
                        // browser does not open again.
                        box.ItemsSource = items;

                        box.SelectedIndex = 0;

                        // save this path locally 
                        DocUserConfig.document.syncDonwloadFolder = Constants.USERFOLDERPATH;
                        DocUserConfig.SaveUserDocumentConfig();
                        // The reset applies to every entry of FenrodorSyncedFolderList, not only
                        // to selected folders.
                        foreach (var syncedFolderArray in from string strKey in FileUtilities.FenrodorSyncedFolderList.Keys
                                                          select FileUtilities.FenrodorSyncedFolderList[strKey])
                        {
                            syncedFolderArray[2] = "0";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recounts the selection after each check; setting e.Handled stops the routed event from
        /// bubbling further.
        /// </summary>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable tblSelectedFolders = TreeViewModel.GetTree();
                if (tblSelectedFolders != null && tblSelectedFolders.Rows != null)
                {
                    Foldercounter = tblSelectedFolders.Rows.Count;
                }

                e.Handled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("checkBox_Checked ex=" + ex.Message);
            }
        }

        /// <summary>
        /// Receives Expanded events bubbling up from every TreeViewItem; OriginalSource is the item
        /// that expanded. The root "/" is not fetched, and the spinner flags are set on the UI
        /// thread before the worker starts.
        /// </summary>
        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            try
            {
                //Show Loading animation on the Folder

                TreeViewItem TreeItem = (TreeViewItem)e.OriginalSource;
                if (TreeItem.Header == null)
                { return; }

                TreeViewModel model = (TreeViewModel)TreeItem.Header;
                if (model != null && "/" != model.Path)
                {
                    TreeViewItemProps.SetIsCanceled(TreeItem, false);
                    TreeViewItemProps.SetIsLoaded(TreeItem, true);
                    TreeViewItemProps.SetIsLoading(TreeItem, true);
                    
                    //Fetch Child Folders
                    Thread threadFetchFolders = new Thread(new ThreadStart(delegate 
                    { 
                        // Each expansion gets its own STA thread, so several folders can load at
                        // once; they all share ldsListData and CurrentTempFolderList.
                        FetchFoldersForPath(model, TreeItem); 
                    }));
                    threadFetchFolders.SetApartmentState(ApartmentState.STA);
                    threadFetchFolders.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SyncSetupWindow OnExpanded ex=" + ex.Message);
            }
        }

        /// <summary>
        /// Collapse only passes the path on to TreeViewModel. Unlike OnExpanded, "/" is passed on
        /// and only an empty path is skipped.
        /// </summary>
        private void OnCollapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewItem TreeItem = (TreeViewItem)e.OriginalSource;
                if (TreeItem.Header == null)
                { return; }

                TreeViewModel model = (TreeViewModel)TreeItem.Header;
                if (model != null && "" != model.Path)
                {
                    TreeViewModel.CollapseFolderTreeNode(model.Path);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SyncSetupWindow OnCollapsed ex=" + ex.Message);
            }
        }

        /// <summary>
        /// Fetches Folders for the passed FolderPath not Local Path
        /// </summary>
        /// <param name="FolderTreeNode">FolderTreeNode with Folder Path</param>
        /// <param name="TreeItem">TreeItem from TreeView</param>
        private void FetchFoldersForPath(TreeViewModel FolderTreeNode, TreeViewItem TreeItem)
        {
            try
            {
                // Runs on a worker thread. An empty path returns here, but the finally block still
                // clears the spinner.
                if (string.IsNullOrEmpty(FolderTreeNode.Path))
                { return; }

                //Used to set the Path for which folders are requested from server
                TreeViewModel.PathSelectedForExpanding = FolderTreeNode.Path;

                //Check if any child folders are already present for the Path expanded
                foreach (TreeViewModel model in FolderTreeNode.Children)
                {
                    // A null child is the placeholder that makes a node expandable; finding one
                    // clears the list so real children can replace it.
                    if (model == null)
                    {
                        FolderTreeNode.Children.Clear();
                        break;
                    }
                }

                #region Update CurrentTempFolderList for refresh option

                // The current selection is copied into CurrentTempFolderList before the tree is
                // rebuilt, so checked folders keep their state in the new tree.
                DataTable selectedFolders = TreeViewModel.GetTree();

                //Add Selected Folders for Operations while repeated refresh
                //Update CurrentTempFolderList For Refresh Option
                TreeViewModel.CurrentTempFolderList.Clear();
                foreach (DataRow row in selectedFolders.Rows)
                {
                    string RemotePath = row["path"].ToString();
                    if (!TreeViewModel.CurrentTempFolderList.ContainsKey(RemotePath))
                    {
                        TreeViewModel.CurrentTempFolderList.Add(RemotePath, new ArrayList());
                    }
                }

                //Below if conditon is True when the User has selected only "Select All(checkbox)". for this case we are adding one dummy folder entry to avid all folders fetching
                bool bClearList = false;
                if (TreeViewModel.CurrentTempFolderList.Count == 0 && FileUtilities.FenrodorSyncedFolderList.Count == 0)
                {
                    // The "Temp" key is removed again right after the rebuild in the UI block
                    // below.
                    TreeViewModel.CurrentTempFolderList.Add("Temp", new ArrayList());
                    bClearList = true;
                }

                #endregion

                string FolderPath = FolderTreeNode.Path;

                string path = FolderPath.Replace("'", "''");
                path = "path='" + path + "'";

                string responseStr = string.Empty;
                var tblchildren = ldsListData.Tables["children"];
                // When the folder is already in the table it is marked expanded before the
                // request, so the rebuilt tree keeps it open.
                var rows = tblchildren.Select(path);
                if (rows.Length > 0)
                {
                    TreeViewModel.ExpandFolderTreeNode(FolderPath, null);
                }

                // Blocking request on this worker thread.
                string xmlString = SendRequest(FolderPath);

                double horizontalScroll = 0;
                ScrollViewer scroll = null;
                // Invoke waits for the UI thread, so scroll and horizontalScroll are set before
                // the code moves on; the ScrollViewer is found by name in the tree's template.
                Dispatcher.Invoke(new Action(() =>
                {
                    scroll = treeView.Template.FindName("_tv_scrollviewer_", treeView) as ScrollViewer;
                    if (scroll != null)
                    {
                        horizontalScroll = scroll.HorizontalOffset;
                    }
                }));

                if (!string.IsNullOrEmpty(xmlString))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            TreeViewItemProps.SetIsLoading(TreeItem, false);
                            // Merges the reply into ldsListData and rebuilds the tree in one
                            // UI-thread step; since this is the UI thread,
                            // AddChildFoldersToDataSet may show its "No Folders Found" banner
                            // here.
                            CreateTree(AddChildFoldersToDataSet(xmlString, true));

                            if (bClearList)
                            {
                                TreeViewModel.CurrentTempFolderList.Clear();
                                bClearList = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("MangoAppsSyncSetupWindow.cs  FetchFoldersForPath Ex_" + ex.Message, LoggingLevel.Level2, null, false);
                        }
                    }));

                }

                // The 200 ms pause lets the dispatcher process the rebuilt tree before the saved
                // horizontal offset is applied back, so the view stays where it was horizontally.
                Thread.Sleep(200);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (scroll != null)
                        {
                            scroll.ScrollToHorizontalOffset(horizontalScroll);
                        }

                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("MangoAppsSyncSetupWindow.cs  FetchFoldersForPath Ex1_" + ex.Message, LoggingLevel.Level2, null, false);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SyncSetupWindow FetchFoldersForPath ex=" + ex.Message);
            }
            finally
            {
                // Queued even after an exception or an early return, so the loading spinner does
                // not stay on.
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            TreeViewItemProps.SetIsLoading(TreeItem, false);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("MangoAppsSyncSetupWindow.cs  FetchFoldersForPath Ex2_" + ex.Message, LoggingLevel.Level2, null, false);
                        }
                    }));
            }
        }
        
        /// <summary>
        /// Merges a PROPFIND reply into ldsListData's children table and always returns ldsListData
        /// itself, never the parsed reply. Only entries whose href ends in "/" are added, and only
        /// when no row has that path yet, so repeated expansion adds no duplicate rows.
        /// </summary>
        public DataSet AddChildFoldersToDataSet(string xmlString, bool showMessage = false)
        {
            try
            {
                XmlTextReader schemaReader = new XmlTextReader(new StringReader(xmlString));
                // With no resolver, external DTDs and entities referenced by the reply are not
                // fetched.
                schemaReader.XmlResolver = null;
                // Moves the reader to the first node before the DataSet reads from it.
                schemaReader.Read();

                DataSet ds = new DataSet();
                ds.ReadXml(schemaReader, XmlReadMode.Auto);

                if (ds != null && ds.Tables["response"] != null)
                {
                    DataTable tblData = ldsListData.Tables["children"];
                    DataTable tblResponse = ds.Tables["response"];
                    DataTable tblProp = ds.Tables["prop"];

                    // Row 0 is treated as the requested folder itself and skipped, so one response
                    // or fewer means there are no child folders.
                    int respCount = tblResponse.Rows.Count;
                    //Return prepared DataSet if there are no child folders
                    if (respCount <= 1)
                    {
                        // showMessage is true only from FetchFoldersForPath, which calls this on
                        // the UI thread; ShowDispatcherMsg sets controls directly.
                        if (showMessage)
                        {
                            ShowDispatcherMsg("No Folders Found", true);
                        }
                        return ldsListData;
                    }

                    //Modify the Original DataSet

                    for (int i = 1; i < respCount; i++)
                    {
                        // Hrefs arrive URL-encoded; unescaping turns "%20" into a space before the
                        // path is compared and stored.
                        string href = Uri.UnescapeDataString(tblResponse.Rows[i]["href"].ToString());
                        if (href.EndsWith("/"))
                        {
                            var resp_id = tblResponse.Rows[i]["response_id"];
                            // Takes the prop row whose position equals response_id, which relies
                            // on each response yielding exactly one prop row, in order.
                            var currentId = tblProp.Rows[(int)resp_id]["id"];

                            // Example: the fixed WebDAV prefix followed by "/Team/Docs/" becomes
                            // "/Team/Docs".
                            href = href.Replace("/mangoappssync/remote.php/webdav", "");                            
                            href = href.TrimEnd('/');

                            string path = href.Replace("'", "''");
                            path = "path='" + path + "'";
                            DataRow[] currentRowCheck = tblData.Select(path);

                            if (currentRowCheck.Length == 0)
                            {                                
                                string FolderName = href;
                                var splitArray = FolderName.Split('/');
                                if (splitArray.Length > 0)
                                {
                                    // For "/Team/Docs" the name is "Docs".
                                    FolderName = splitArray[splitArray.Length - 1];
                                }
                                
                                DataRow newDataRow = tblData.NewRow();
                                newDataRow["id"] = currentId;
                                newDataRow["name"] = FolderName;
                                newDataRow["path"] = href;

                                // The parent path is everything before the last slash:
                                // "/Team/Docs" gives "/Team", while a top-level "/Team" gives "",
                                // which matches no row, so that new row gets no parent link.
                                var lastFileIndex = href.LastIndexOf("/");
                                var parentFolderPath = href.Substring(0, lastFileIndex);

                                path = parentFolderPath.Replace("'", "''");
                                path = "path='" + path + "'";

                                string children_id = string.Empty;
                                var rows = tblData.Select(path);
                                if (rows.Length > 0)
                                {
                                    children_id = rows[0]["children_Id"].ToString();
                                }

                                if (!string.IsNullOrEmpty(children_id))
                                {
                                    // Linking the new row under its parent through children_id_0
                                    // is what CreateHierarchyForFolderPath queries to tell whether
                                    // a folder's children are loaded.
                                    newDataRow["children_id_0"] = children_id;
                                }
                                tblData.Rows.Add(newDataRow);
                            }
                        }
                    }
                }

                return ldsListData;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SyncSetupWindow AddChildFoldersToDataSet ex = " + ex.Message);
                // On a parse error the banner is shown and the unchanged ldsListData is returned,
                // so callers still rebuild from the existing data.
                ShowDispatcherMsg("Error in Fetching Folders", true);
                return ldsListData;
            }
        }

        /// <summary>
        /// Shows text in the banner and must be called on the UI thread. With Animation the
        /// 3-second timer hides it; if that timer is already running, its earlier countdown hides
        /// the new text instead.
        /// </summary>
        private void ShowDispatcherMsg(string strMessage, bool Animation = false)
        {
            try
            {
                txtMsgTextbox.Text = strMessage;
                txtMsgTextbox.Visibility = System.Windows.Visibility.Visible;
                brdNoFoldersMsg.Visibility = System.Windows.Visibility.Visible;

                if (Animation && !MsgDispatcherTimer.IsEnabled)
                {
                    MsgDispatcherTimer.Start();
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SyncSetupWindow ShowDispatcherMsg = " + ex.Message);
            }
        }

        /// <summary>
        /// One-shot: hides the banner and stops itself, so each animated message is hidden once.
        /// </summary>
        private void MsgDispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                brdNoFoldersMsg.Visibility = System.Windows.Visibility.Hidden;
                MsgDispatcherTimer.Stop();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SyncSetupWindow MsgDispatcherTimer_Tick = " + ex.Message);
            }
        }

        /// <summary>
        /// Same recount as checkBox_Checked.
        /// </summary>
        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable tblSelectedFolders = TreeViewModel.GetTree();
                if (tblSelectedFolders != null && tblSelectedFolders.Rows != null)
                {
                    Foldercounter = tblSelectedFolders.Rows.Count;
                }

                e.Handled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("checkBox_Unchecked ex=" + ex.Message);
            }
        }

        /// <summary>
        /// Acts only when logged in and when the main frame's sync checks pass; the tree is hidden
        /// and the progress bar shown while the selection is processed.
        /// </summary>
        private void btnOpenMangoAppsSyncFolderAdvance_Click(object sender, RoutedEventArgs e)
        {
            if (Constants.loggedInState == (int)MangoUtilConstants.LoggedInState.Loggedin)
            {
                bool syncSetupCondition = MainFrameControl.checkAllSyncCondition(this);
                // if there is memmory with user then only process 
                if (syncSetupCondition)
                {
                    // Clears earlier sync history on the main frame before the new selection is
                    // evaluated.
                    MainFrameControl.CheckAndClearPreviousSyncHistoryIfAny();
                    gridTreeview.Visibility = Visibility.Hidden;
                    ProgressBar.Visibility = Visibility.Visible;
                    btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Hidden;
                    // Runs on the UI thread because it may show modal dialogs; only StartUpdate
                    // moves to a worker thread.
                    DoSelectiveSyncProceesing();
                 }
            }
        }

        /// <summary>
        /// Compares the selection with FenrodorSyncedFolderList, asks the user to confirm deletions
        /// or merges and, when confirmed, starts StartUpdate on a worker. The fields reset here are
        /// read later by StartUpdate, so they must not change while it runs.
        /// </summary>
        private void DoSelectiveSyncProceesing()
        {
            try
            {
                bool startupdateSuccess = true;
                tempMangoappsSyncFolderList = new Dictionary<string, string>();
                tempMangoappsSyncFolderList1 = new Dictionary<string, string>();
                selectedList = TreeViewModel.GetTree();
                showModificationPopupOnChange = false;
                showConfirmationPopupOnChange = false;
                bool rootFolderSelected = false;
                onSuccessConfirmation = true;

                //to check root folder is selected or not
                if ((selectedList.Rows.Count == 1 && selectedList.Rows[0]["path"].ToString() == "/") || selectedList.Rows.Count == 0 )
                {
                    rootFolderSelected = true;
                }

                //copy existing folder list in temp dictionary
                foreach (var str in FileUtilities.FenrodorSyncedFolderList.Keys)
                {
                    tempMangoappsSyncFolderList.Add(str.ToString(), string.Empty);
                }

                foreach (DataRow dr in selectedList.Rows)
                {
                    string tempSynced = string.Empty;
                    string tempPath = dr["path"].ToString();
                    // The selected path is normalised and stripped of its leading slash. It is
                    // then re-prefixed with "/" so it matches the keys of
                    // FenrodorSyncedFolderList, which start with "/".
                    tempPath = Helper.GetSpecialCharactersFromString(tempPath);
                    tempPath = tempPath.TrimStart('/');
                    if (selectedList.Columns.Contains("children_Id"))
                    {
                        tempSynced = dr["children_Id"].ToString();
                    }

                    // Only selected rows with a children_Id value that are not yet synced count as
                    // additions; those whose folder already exists locally are collected in
                    // MainFrame.syncedDirList for the merge dialog.
                    if (tempSynced != string.Empty && !FileUtilities.FenrodorSyncedFolderList.ContainsKey("/" + tempPath))
                    {
                        //Enable synced modification popup on change flag
                        showModificationPopupOnChange = true;

                        //check whether directories are already synced
                        bool directoryExists = MainFrameControl.checkFolderPresentInFenroDorSync("/" + tempPath);

                        if (directoryExists)
                        {
                            // add to existing directories and setup title text accordingly
                            if (MainFrame.syncedDirList == null)
                            {
                                MainFrame.syncedDirList = new List<string>();
                            }
                            MainFrame.syncedDirList.Add("/" + tempPath);

                        }
                    }

                    // Example: with "/A" and "/B" synced and "/A" and "/C" selected, {"/B"} is
                    // left; removing a missing key such as "/C" does nothing.
                    if (tempMangoappsSyncFolderList.Keys.Count != 0)
                    {
                        //Remove current folders from temp dictionary
                        tempMangoappsSyncFolderList.Remove("/" + tempPath);
                    }
                }

                // Any key left over is a synced folder the user no longer selected.
                if (tempMangoappsSyncFolderList.Keys.Count > 0)
                {
                    //Enabled confirmation popup on change flag
                    showConfirmationPopupOnChange = true;

                    bool childFolderSelected = false;
                    foreach (string str in tempMangoappsSyncFolderList.Keys)
                    {
                        // Each dropped folder gets a tag. It is "ChildFolderSelected" when a
                        // selected path lies under it, meaning a subfolder stays selected. It is
                        // "RootFolderSelected" when it lies under a selected path, meaning a
                        // parent is selected. Otherwise it is empty. Example: dropped "/A" with
                        // "/A/B" selected becomes "ChildFolderSelected", but with "/AB" selected
                        // it stays empty.
                        childFolderSelected = checkChildFolderSelected(str,selectedList);

                        if (!childFolderSelected)
                        {
                            //check whether the root folder is selected 
                            childFolderSelected = checkRootLevelFolderSelected(str, selectedList);
                            if (childFolderSelected)
                            {
                                tempMangoappsSyncFolderList1.Add(str, "RootFolderSelected");
                            }
                            else
                            {
                                tempMangoappsSyncFolderList1.Add(str, string.Empty);
                            }
                        }
                        else
                        {
                            tempMangoappsSyncFolderList1.Add(str, "ChildFolderSelected");
                        }
                    }
                }

                //below condition is used from sync setup window
                if (!MainFrameControl.isSelectiveSyncLaunchFromSyncSetupWindow)
                {
                    // The deletion dialog appears only when some dropped folder has an empty tag,
                    // that is, when neither a selected parent nor a selected child covers it.
                    if (showConfirmationPopupOnChange)
                    {
                        // From here on the tagged dictionary is what StartUpdate walks through;
                        // its keys are the same dropped folders.
                        tempMangoappsSyncFolderList = tempMangoappsSyncFolderList1;

                        //check deleted folders from other locations
                        string tempDeletedSyncFolders = createDeletedSyncFolderList(tempMangoappsSyncFolderList);

                        if (tempDeletedSyncFolders != string.Empty)
                        {
                            // Modal and owned by the main application window; its
                            // confirmDeleteFiles answer decides whether anything changes.
                            SyncDeleteFolderMessageWindow SyncDeleteFolderMessageWindow = new SyncDeleteFolderMessageWindow { Owner = MainFrameControl.mainApplicationWindowObject };

                            SyncDeleteFolderMessageWindow.tblkfolderList.Text = tempDeletedSyncFolders;
                            SyncDeleteFolderMessageWindow.ShowDialog();

                            showConfirmationPopupOnChange = false;

                            if (SyncDeleteFolderMessageWindow.confirmDeleteFiles)
                            {
                                onSuccessConfirmation = true;
                            }
                            else
                            {
                                onSuccessConfirmation = false;
                            }
                        }
                        else
                        {
                            onSuccessConfirmation = true;
                        }
                    }
                    else if (showModificationPopupOnChange)
                    {
                        showConfirmationPopupOnChange = false;
                        onSuccessConfirmation = true;
                    }
                }
                else
                {
                    onSuccessConfirmation = true;
                }

                // The merge dialog appears only when sync is already configured and some newly
                // added folder already exists locally.
                if (onSuccessConfirmation)
                {
                    if (MainFrame.isFenroDorSyncConfigured && MainFrame.syncedDirList != null && MainFrame.syncedDirList.Count > 0)
                    {
                        StringBuilder existingSyncedDirList = new StringBuilder();
                        int folderCount = 1;
                        foreach (string syncedDir in MainFrame.syncedDirList)
                        {
                            // Lines read "1. A/B\n2. C\n", numbered from 1 with the leading slash
                            // removed.
                            existingSyncedDirList.Append(folderCount).Append(".").Append(" ").Append(syncedDir.TrimStart('/')).Append("\n");
                            folderCount++;
                        }

                       SyncCleanMegeConfirmationWindow SyncCleanMegeConfirmationWindow = new SyncCleanMegeConfirmationWindow();
                       SyncCleanMegeConfirmationWindow.tblkfolderList.Text = existingSyncedDirList.ToString();
                       SyncCleanMegeConfirmationWindow.Owner = this;
                       SyncCleanMegeConfirmationWindow.ShowDialog();

                       // -1 cancels and brings back the tree; 0 moves the existing local folders
                       // to the recycle bin first; 1 keeps them. Both 0 and 1 go on to
                       // StartUpdate.
                       switch (SyncCleanMegeConfirmationWindow.syncOptionSelected)
                       {
                              //close
                           case -1:
                               gridTreeview.Visibility = Visibility.Visible;
                               ProgressBar.Visibility = Visibility.Hidden;
                               btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Visible;
                               startupdateSuccess = false;
                               MainFrame.syncedDirList = null;
                               startupdateSuccess = false;
                               break;
                            //move
                           case 0:

                               int syncedFolderCount = MainFrame.syncedDirList.Count();
                               if (syncedFolderCount != 0)
                               {
                                   foreach (string syncedDir in MainFrame.syncedDirList)
                                   {
                                       //move to recycle bin
                                       string tempFolder = Constants.USERFOLDERPATH;
                                       tempFolder = tempFolder.TrimEnd('\\');
                                       tempFolder += "\\MangoAppsSync";

                                       // Example: USERFOLDERPATH "D:\Data\" and "/Team/Docs" give
                                       // D:\Data, then the fixed subfolder, then Team\Docs.
                                       string fullLocalPath = tempFolder + "\\" + syncedDir.TrimStart('/').Replace('/', '\\');

                                       Helper.MoveToRecycleBin(fullLocalPath);
                                   }
                               }
                               startupdateSuccess = true;
                               break;
                           //replace
                           case 1:
                               startupdateSuccess = true;
                               break;
                       }
                       MainFrame.syncedDirList = null;
                    }
                  
                }
                else
                {
                    // The deletion was declined: the tree comes back and nothing is changed.
                    gridTreeview.Visibility = Visibility.Visible;
                    ProgressBar.Visibility = Visibility.Hidden;
                    btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Visible;
                    startupdateSuccess = false;
                    MainFrame.syncedDirList = null;
                }
                                
                // The tree stays hidden while StartUpdate runs on a thread-pool thread;
                // StartUpdate queues the UI restore or the close back to the dispatcher.
                if (startupdateSuccess)
                {
                    gridTreeview.Visibility = Visibility.Hidden;
                    ProgressBar.Visibility = Visibility.Visible;
                    btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Hidden;
                    DoWorkTwoArgDelegate startUpdateWorker = new DoWorkTwoArgDelegate(StartUpdate);
                    startUpdateWorker.BeginInvoke(onSuccessConfirmation, rootFolderSelected, null, null);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("btnOk_Click2 ex=" + ex.Message);
            }
        }

        /// <summary>
        /// True when a selected path is a proper ancestor of pstrKey. Example: key "/A/B" with "/A"
        /// selected tests StartsWith("/A/") and is true; with "/" selected the prefix is just "/",
        /// so every longer key matches.
        /// </summary>
        private bool checkRootLevelFolderSelected(string pstrKey, DataTable selectedList)
        {
            bool folderSelected = false;
            string strRemotePath = string.Empty;
            foreach (DataRow dr in selectedList.Rows)
            {
                strRemotePath = dr["path"].ToString().ToUpper();
                // The match is a case-insensitive ancestor path in either direction, and the lengths
                // must differ. Equal paths never count as parent or child.
                if (pstrKey.ToUpper().StartsWith(strRemotePath.TrimEnd('/') + "/") && strRemotePath.Length < pstrKey.Length)
                {
                    folderSelected = true;
                    break;
                }
            }
            return folderSelected;
        }

        /// <summary>
        /// Reverse test: true when a selected path lies under pstrKey. Example: key "/A" matches a
        /// selected "/A/B" but not "/AB", because the prefix tested is "/A/".
        /// </summary>
        private bool checkChildFolderSelected(string pstrKey, DataTable selectedList)
        {
            bool folderSelected = false;
            string strRemotePath = string.Empty;

            foreach (DataRow dr in selectedList.Rows)
            {
                strRemotePath = dr["path"].ToString().ToUpper();
                if (strRemotePath.StartsWith(pstrKey.ToUpper().TrimEnd('/') + "/") && strRemotePath.Length > pstrKey.Length)
                {
                    folderSelected = true;
                    break;
                }
            }
            return folderSelected;
        }

        /// <summary>
        /// Lists only the dropped folders with an empty tag, numbered from 1 without leading
        /// slashes; an empty string means no dialog is needed.
        /// </summary>
        private string createDeletedSyncFolderList(Dictionary<string, string> tempMangoappsSyncFolderList)
        {
            string tempSyncedFolderLists = null;

            StringBuilder folderList = new StringBuilder();
            int number = 1;

            foreach (string str in tempMangoappsSyncFolderList.Keys)
            {
                string tempStr = tempMangoappsSyncFolderList[str].ToString(); 
                if(tempStr ==string.Empty)
                {
                    folderList.Append(number).Append(". ").Append(str.TrimStart('/')).Append("\n");
                    number++;
                }
            }

            tempSyncedFolderLists = folderList.ToString();
            
            return tempSyncedFolderLists;
        }

        /// <summary>
        /// Returns the local paths (index 1) of synced entries whose path appears in
        /// MainFrame.syncedDirList. The test is a substring search over the ";"-joined list, not an
        /// exact match; with a null list the result is empty.
        /// </summary>
        private List<string> getSyncedList()
        {
            string tempDirectory = string.Empty;
            List<string> syncedFolderList = new List<string>();

            if (MainFrame.syncedDirList != null)
            {
                foreach (string str in MainFrame.syncedDirList)
                {
                    tempDirectory = tempDirectory + ";" + str;
                }

                foreach (var syncedFolderArray in from string strKey in FileUtilities.FenrodorSyncedFolderList.Keys
                                                  select FileUtilities.FenrodorSyncedFolderList[strKey])
                {
                    if (tempDirectory.Contains(syncedFolderArray[1].ToString()))
                    {
                        syncedFolderList.Add(syncedFolderArray[1].ToString());
                    }
                }
            }

            return syncedFolderList;
        }
        
        /// <summary>
        /// Called through the dispatcher with "success" or an error text. On success the window
        /// closes and the main frame is refreshed; the flag is cleared just before the check, so
        /// the refresh steps follow Close. Any other text is shown as an error and the window stays
        /// open.
        /// </summary>
        public void UpdateUI(string pstrErrorMessage)
        {
            if (pstrErrorMessage == "success")
            {
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Resuming";
                MainFrameControl.SetNotificationIcon("Sync Resuming");
                MainFrameControl.isDisableSyncCheckBoxSelected = false;
                this.Close();

                if (!MainFrameControl.isDisableSyncCheckBoxSelected)
                {
                    MainFrameControl.fileSyncControl.UpdateSyncSummaryUI();
                    MainFrameControl.SetFenroDorConfigured();
                    MainFrameControl.refreshAfterSyncOpration(false);
                    MainFrameControl.SetSyncTaskBarIconVisible(true);
                }
            }
            else
            {
                ProgressBar.Visibility = Visibility.Hidden;
                btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Visible;

                ConnectorHelper.ShowMessage(pstrErrorMessage,
                                                "Office Chat", "OK",
                                                "Error", this, "", false, false, false);
            }

            // These run in both branches and bring the tree view back.
            ProgressBar.Visibility = Visibility.Hidden;
            btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Visible;
            gridTreeview.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Like the two-argument overload, but tested against FenrodorSyncedFolderList keys: true
        /// when some synced folder lies under pstrKey.
        /// </summary>
        private bool checkChildFolderSelected(string pstrKey)
        {
            bool folderSelected = false;

            foreach (string str in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                if (str.ToUpper().StartsWith(pstrKey.ToUpper().TrimEnd('/') + "/") && str.Length > pstrKey.Length)
                {
                    folderSelected = true;
                    break;
                }
            }
            return folderSelected;
        }

        /// <summary>
        /// Produces the same numbered list as createDeletedSyncFolderList, using a query to pick
        /// the keys with an empty tag.
        /// </summary>
        private string CreateDeletedSyncFolderList(Dictionary<string, string> tempMangoappsSyncFolderList)
        {
            string tempSyncedFolderLists;

            StringBuilder folderList = new StringBuilder();
            int number = 1;
            foreach (var str in from string item in tempMangoappsSyncFolderList.Keys
                                select
                                new { item, value = tempMangoappsSyncFolderList[item] }
                                       into entry
                                       where entry.value == string.Empty
                                       select entry.item)
            {
                folderList.Append(number).Append(". ").Append(str.TrimStart('/')).Append("\n");
                number++;
            }

            tempSyncedFolderLists = folderList.ToString();

            return tempSyncedFolderLists;
        }
        /// <summary>
        /// Runs on a thread-pool thread started by DoSelectiveSyncProceesing. It reads
        /// tempMangoappsSyncFolderList and selectedList as set there, removes each dropped folder,
        /// adds each new one, sends the accumulated ID strings, saves the list, and finally queues
        /// UI work on the dispatcher.
        /// </summary>
        private void StartUpdate(bool onSuccessConfirmation, bool rooFolderSelected)
        {
            bool startupdateSuccess = true;
            try
            {
                if (onSuccessConfirmation)
                {
                    //clear syncedDirlist detal the final list
                    MainFrame.syncedDirList = null;

                    foreach (string str in tempMangoappsSyncFolderList.Keys)
                    {
                        // remove deleted folders
                        string tempStr = tempMangoappsSyncFolderList[str];
                        // Each synced-folder entry is an ArrayList. Index 0 is passed to
                        // RemoveFromConfigFolder when it is non-empty, index 1 is the local folder
                        // path, and index 2 is reset to "0" when the download location changes.
                        // Every key here was copied from FenrodorSyncedFolderList, so the indexer
                        // finds it.
                        ArrayList syncedFolderList = FileUtilities.FenrodorSyncedFolderList[str];
                        string strSyncFolder = syncedFolderList[1].ToString();
                        string returnStr = syncedFolderList[0].ToString();

                        Helper.WriteToLogFile("RemoveFolder " + str, LoggingLevel.Level2, null, false);
                        string filename = str.TrimStart('/').Replace('/', '_');

                        // An empty index-0 value means there is no config entry to remove.
                        if (returnStr != string.Empty)
                        {
                            MainFrameControl.RemoveFromConfigFolder(returnStr);
                        }

                        // The database entry deleted below is keyed by the local path, a "‡"
                        // separator and the remote key.
                        Boolean isRootFolderSelected = false;

                        //delete the database
                        MainFrameControl.DeleteDatabase(strSyncFolder + "‡" + str);

                        if (MainFrame.isFenroDorSyncConfigured)
                        {
                            if (Directory.Exists(strSyncFolder))
                            {
                                // The no-argument overloads check against
                                // FenrodorSyncedFolderList, and this loop is removing entries
                                // from it. So the answer for a key depends on which keys were
                                // already removed earlier in this loop.
                                isRootFolderSelected = checkChildFolderSelected(str);

                                if (!isRootFolderSelected)
                                {
                                    isRootFolderSelected = checkRootLevelFolderSelected(str);

                                }

                                // A dropped folder with a synced ancestor or descendant still on
                                // the list is recorded in FenrodorSyncedDeleteFolderList, once per
                                // key.
                                if (isRootFolderSelected)
                                {
                                    // we have onServer level folder synced
                                    if (!FileUtilities.FenrodorSyncedDeleteFolderList.ContainsKey(str))
                                    {
                                        // This must run before the Remove below, because it reads
                                        // the same entry from FenrodorSyncedFolderList.
                                        FileUtilities.FenrodorSyncedDeleteFolderList.Add(str, FileUtilities.FenrodorSyncedFolderList[str]);
                                    }
                                }
                            }

                        }

                        // Removal happens for every dropped key, whether or not its local folder
                        // exists.
                        FileUtilities.FenrodorSyncedFolderList.Remove(str.ToString());

                    }

                    // The second pass adds selected folders; a folder already synced is added
                    // again only when its config file under
                    // FENRODORSYNC_CONFIG_FOLDER_PATH\folders is missing.
                    foreach (DataRow dr in selectedList.Rows)
                    {
                        string tempSynced = string.Empty;
                        string parentSyncId = string.Empty;
                        string tempPath = dr["path"].ToString();
                        tempPath = Helper.GetSpecialCharactersFromString(tempPath);
                        tempPath = tempPath.TrimStart('/');
                        if (selectedList.Columns.Contains("children_Id"))
                        {
                            tempSynced = dr["children_Id"].ToString();
                        }

                        if (selectedList.Columns.Contains("id"))
                        {
                            parentSyncId = dr["id"].ToString();
                        }

                        if (tempSynced != string.Empty)
                        {
                            string tempPath1 = Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + tempPath;

                            if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey("/" + tempPath) || !File.Exists(tempPath1))
                            {
                                // AddFolder receives the normalised path with its leading slash
                                // and the row's id.
                                AddFolder(Helper.GetSpecialCharactersFromString(dr["path"].ToString()), parentSyncId);
                            }
                        }
                    }

                    // The ID strings are sent after both loops, one send each, and then cleared so
                    // a later update does not send them again.
                    if (MainFrameControl.AddFolders_IDs != string.Empty)
                    {
                        SocketEngine.Send(MainFrameControl.AddFolders_IDs);
                        MainFrameControl.AddFolders_IDs = string.Empty;
                    }

                    if (MainFrameControl.RemoveFolders_IDs != string.Empty)
                    {
                        SocketEngine.Send(MainFrameControl.RemoveFolders_IDs);
                        MainFrameControl.RemoveFolders_IDs = string.Empty;
                    }

                    FileUtilities.saveFenroDorSyncFolderList();

                    MainFrameControl.ResetSyncMenuProcess();
                    MainFrameControl.fileSyncControl.isSyncFolderListUpdated = true;
                    MainFrameControl.fileSyncControl.createSyncFolderList();
                    
                    // An empty list after the update means sync is no longer configured; the UI
                    // step below then calls the unlink API, unless the preferences window owns
                    // this one, and closes.
                    if (FileUtilities.FenrodorSyncedFolderList.Count == 0)
                    {
                        MainFrame.isFenroDorSyncConfigured = false;
                        startupdateSuccess = false;
                    }
                    else
                    {
                        
                        startupdateSuccess = true;
                        // Opening the sync summary touches the main frame's UI, so it is queued to
                        // the dispatcher.
                        this.Dispatcher.BeginInvoke(new Action(() => { MainFrameControl.OpensyncSummary(); }));
                    }
                }
                else
                {
                    startupdateSuccess = false;
                }

            }
            catch (Exception ex)
            {
                // After an exception, startupdateSuccess keeps its last value, which is true
                // unless the failure came after it was set false.
                Helper.WriteToLogFile("StartUpdate1 ex=" + ex.Message);
            }


            // The configured flag is read here and again inside the queued action, since it may
            // change before the action runs.
            if (!MainFrame.isFenroDorSyncConfigured)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (!MainFrame.isFenroDorSyncConfigured)
                        {
                            if (startupdateSuccess)
                            {
                                //fresh sync setup
                                doOpenMangoAppsSyncfolderActivity();
                            }
                            else
                            {
                                Helper.WriteToLogFile("StartUpdate22", LoggingLevel.Level2, null, false);
                                gridTreeview.Visibility = Visibility.Visible;
                                ProgressBar.Visibility = Visibility.Hidden;
                                btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Visible;
                                // The unlink call is skipped when the preferences window owns this
                                // one.
                                if (!(Owner is FenroDorPreferencesWindow))
                                {
                                    MainFrameControl.callUnlinkSyncAPIandUpdateUI(Owner);
                                }
                                Close();
                            }
                        }
                        else
                        {
                            if (startupdateSuccess)
                            {
                                gridTreeview.Visibility = Visibility.Visible;
                                ProgressBar.Visibility = Visibility.Hidden;
                                btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Visible;
                                Close();
                            }
                            else
                            {
                                Helper.WriteToLogFile("StartUpdate22", LoggingLevel.Level2, null, false);
                                gridTreeview.Visibility = Visibility.Visible;
                                ProgressBar.Visibility = Visibility.Hidden;
                                btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Visible;
                                if (!(Owner is FenroDorPreferencesWindow))
                                {
                                    MainFrameControl.callUnlinkSyncAPIandUpdateUI(Owner);
                                }
                                Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("MangoAppsSyncSetupWindow.cs  StartUpdate Ex_" + ex.Message, LoggingLevel.Level2, null, false);
                    }
                }));
            }
            else
            {
                //folder modified or delete is done.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // A failed modification leaves the window open with the tree visible.
                        if (startupdateSuccess)
                        {
                            gridTreeview.Visibility = Visibility.Visible;
                            ProgressBar.Visibility = Visibility.Hidden;
                            btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Visible;
                            if (!MainFrameControl.isSelectiveSyncLaunchFromSyncSetupWindow)
                            {
                                Helper.WriteToLogFile("StartUpdate11", LoggingLevel.Level2, null, false);
                            }
                            Close();
                        }
                        else
                        {
                            Helper.WriteToLogFile("StartUpdate22", LoggingLevel.Level2, null, false);
                            gridTreeview.Visibility = Visibility.Visible;
                            ProgressBar.Visibility = Visibility.Hidden;
                            btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Visible;
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("MangoAppsSyncSetupWindow.cs  StartUpdate Ex1_" + ex.Message, LoggingLevel.Level2, null, false);
                    }

                }));
            }
        }
         /// <summary>
         /// Explorer operation 
         /// </summary>
        public void doOpenMangoAppsSyncfolderActivity()
        {
            // Ends either with UpdateUI("success") or with the tree brought back;
            // mergeOprationCanceled true is the path that leads to UpdateUI.
            bool mergeOprationCanceled = false;
            // Creates the sync folder if it is missing; if that throws, the main frame's fallback
            // runs, and the next check decides whether to go on.
            if (!Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
            {
                try
                {
                    Directory.CreateDirectory(Constants.FENRODORSYNCFOLDERPATH);
                }
                catch { 
                    MainFrameControl.CheckAndSetSyncFolderPathIfNotExist();
                }
                    
            }

            if (Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
            {
                // calculateSyncedDirPath decides whether existing local folders must be compared
                // with the synced list before the setup finishes.
                bool calculateSyncedDirPath = false;

                //  if the folder is not empty last time then run the script.
                if (!MainFrame.isSyncedfolderEmpty)
                {
                    // After the selective screen the flag is used up once, and the comparison runs
                    // with the current MainFrame.syncedDirList.
                    if (MainFrame.isSyncedUsingSelectiveScreen)
                    {
                        MainFrame.isSyncedUsingSelectiveScreen = false;
                        calculateSyncedDirPath = true;
                    }
                    else
                    {
                        new DirectoryInfo(Constants.FENRODORSYNCFOLDERPATH);
                        // Only top-level folders count; with none there is nothing to merge.
                        string[] directories = Directory.GetDirectories(Constants.FENRODORSYNCFOLDERPATH, "*", SearchOption.TopDirectoryOnly);
                        int folderNumber = directories.Count();

                        if (folderNumber == 0)
                        {
                            calculateSyncedDirPath = false;
                        }
                        else
                        {
                            //clear the strings
                            MainFrame.syncedDirList = null;
                            try
                            {
                                // A failure here is only logged; the comparison still runs with
                                // whatever list results.
                                MainFrameControl.calculateSycedFolderList(directories);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("doOpenMangoAppsSyncfolderActivity calculateSycedFolderList=" + ex.Message);
                            }
                            calculateSyncedDirPath = true;
                        }
                    }

                }
                else
                {
                    // Resets the empty-folder flag so the next call scans the folder again.
                    MainFrame.isSyncedfolderEmpty = false;
                    //no folder found which is synced.
                    MainFrame.syncedDirList = null;
                }


                if (calculateSyncedDirPath)
                {
                    // Only local folders that belong to synced entries bring up the merge dialog.
                    List<string> mangoAppsSyncList = getSyncedList();

                    if (mangoAppsSyncList.Count() > 0)
                    {
                        StringBuilder existingSyncedDirList = new StringBuilder();
                        int folderCount = 1;
                        string fold = string.Empty;
                        foreach (string str in mangoAppsSyncList)
                        {
                            // Only the last path segment is listed: a local path ending in
                            // \Sub\Docs is shown as "Docs".
                            fold = str.Substring(str.LastIndexOf('\\') + 1);
                            existingSyncedDirList.Append(folderCount).Append(".").Append(" ").Append(fold.TrimStart('/')).Append("\n");
                            folderCount++;
                        }

                        SyncCleanMegeConfirmationWindow SyncCleanMegeConfirmationWindow = new SyncCleanMegeConfirmationWindow();
                        SyncCleanMegeConfirmationWindow.tblkfolderList.Text = existingSyncedDirList.ToString().TrimStart('/');
                        SyncCleanMegeConfirmationWindow.Owner = this;
                        SyncCleanMegeConfirmationWindow.ShowDialog();
                        // -1 leaves mergeOprationCanceled false and brings back the tree; 0 moves
                        // each listed folder that still exists to the recycle bin; 0 and 1 then
                        // finish the setup.
                        switch (SyncCleanMegeConfirmationWindow.syncOptionSelected)
                        {
                            case -1:
                                mergeOprationCanceled = false;
                                //close
                                break;
                            case 0:
                                //move to recycle bin
                                //so, first delete all the sync folder from the mangoappssync folder then run the normal process
                                int syncedFolderCount = MainFrame.syncedDirList.Count();
                                if (syncedFolderCount != 0)
                                {
                                    foreach (string str in mangoAppsSyncList)
                                    {
                                        //delete the folder bye 
                                        if (Directory.Exists(str))
                                        {
                                            Helper.MoveToRecycleBin(str);
                                        }
                                    }
                                }


                                mergeOprationCanceled = true;
                                break;
                            case 1:
                                //do nothing
                                //done fresh sync opreation

                                mergeOprationCanceled = true;
                                break;
                        }
                    }
                    else
                    {
                        mergeOprationCanceled = true;
                        //clear the string
                        MainFrame.syncedDirList = null;
                    }
                }
                else
                {
                    mergeOprationCanceled = true;
                    MainFrame.syncedDirList = null;
                }
            }
            if (mergeOprationCanceled)
            {
                btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Hidden;
                ProgressBar.Visibility = Visibility.Visible;
                // UpdateUI is queued at Normal priority rather than called directly, so it runs
                // after the current dispatcher work; "success" selects its closing branch.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DoWorkOneArgDelegate)UpdateUI, "success");
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ProgressBar.Visibility = Visibility.Hidden;
                    btnOpenMangoAppsSyncFolderAdvance.Visibility = Visibility.Visible;
                    gridTreeview.Visibility = Visibility.Visible;
                }));
            }

        }
       
        /// <summary>
        /// Tested against FenrodorSyncedFolderList: true when some synced key is a proper ancestor
        /// of pstrKey. Example: "/A/B" with "/A" synced is true.
        /// </summary>
        private bool checkRootLevelFolderSelected(string pstrKey)
        {
            bool folderSelected = false;

            foreach (string str in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                if (pstrKey.ToUpper().StartsWith(str.ToUpper().TrimEnd('/') + "/") && str.Length < pstrKey.Length)
                {
                    folderSelected = true;
                    break;
                }
            }
            return folderSelected;
        }

        /// <summary>
        /// Failures are logged here, so one folder that cannot be added does not stop StartUpdate's
        /// loop.
        /// </summary>
        private void AddFolder(string folderName, string folderID)
        {
            try
            {
                MainFrameControl.CreateSyncFolderFile(folderName, folderID);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddFolder ex=" + ex.Message);
            }
        }

        /// <summary>
        /// Saves the folder list, marks sync configured, starts syncing, refreshes, and clears the
        /// main frame's reference to this window.
        /// </summary>
        public void UpdateSyncUiAfterConfigure()
        {
            MainFrameControl.gridMessage.Visibility = Visibility.Hidden;
            FileUtilities.saveFenroDorSyncFolderList();
            MainFrameControl.ResetSyncMenuProcess();
            MainFrameControl.SetFenroDorConfigured();
            MainFrameControl.StartSync();
            MainFrameControl.refreshAfterSyncOpration(false);
            MainFrameControl.syncSetupWindow = null;
        }
        
        #region Event Subscribtion
        /// <summary>
        /// The handler is added each time a folder-list response is handled and removed in
        /// Window_Closed.
        /// </summary>
        public void subscribeForSyncLimitExceededEvent()
        {
            InvalidSessionHandler.SyncLimitExceededEvent += InvalidSessionHandler_SyncLimitExceededEvent;
        }

        public void unSubscribeForSyncLimitExceededEvent()
        {
            InvalidSessionHandler.SyncLimitExceededEvent -= InvalidSessionHandler_SyncLimitExceededEvent;
        }

        #endregion

        #region Event Handling
        /// <summary>
        /// The message is marshalled to the main frame's dispatcher, so the event can be raised
        /// from any thread.
        /// </summary>
        private void InvalidSessionHandler_SyncLimitExceededEvent(object sender)
        {            
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                ConnectorHelper.ShowMessage("The folder has been blocked from syncing as the number of files in this folder exceeded maximum sync limit.\n\n1. Please contact your domain admin to move some files in different folder.\n2. After first step is done, please contact Brightpath customer support to unblock the folder.",
                                            "Office Chat", "OK",
                                            "Error", this, "", false, false, false);
            }));
        }

        #endregion

}
}
