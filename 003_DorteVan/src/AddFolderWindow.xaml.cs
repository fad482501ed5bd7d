/*
 * Dialog that takes a folder name, rejects it if it contains any forbidden character, and asks the
 * server to create the folder under parentFolderID. The OK handler validates on the UI thread,
 * then runs createFolder through a delegate's BeginInvoke. createFolder calls
 * FenroDorJsonConnector and passes its outcome back through the Dispatcher to UpdateUI. UpdateUI
 * either shows the error and re-enables OK, or records FileName, sets isFolderCreated and closes.
 * MainFrameControl must be set before OK is clicked, because its CurrentSite supplies the server
 * URL. Callers read isFolderCreated, newFolderName and newFolderID after the window closes.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeldaTra;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Data;

namespace DorteVan 
{
    /// <summary>
    /// Interaction logic for AddFolderWindow.xaml
    /// </summary>
    public partial class AddFolderWindow : Window 
    {
        /// <summary>
        /// Must be assigned before OK is clicked: btnOk_Click reads its CurrentSite, and
        /// createFolder calls back into it after the request.
        /// </summary>
        public MainFrame MainFrameControl 
        {
            get;
            set;
        }

        private delegate void DoWorkDelegate(String pstrURL, String pstrFolderURL, String pstrFolderID);
        private delegate void DoWorkOneArgDelegate(String pstrFolderName, Site pObjSite);
        private bool mblnIsFolder = false;
        /// <summary>
        /// Only UpdateUI sets this, and only on success, so a caller can tell a created folder from
        /// a cancelled dialog.
        /// </summary>
        public bool isFolderCreated = false;

        public String FileName 
        {
            get;
            set;
        }

        public String parentFolderID 
        {
            get;
            set;
        }

        public String newFolderName 
        {
            get;
            set;
        }

        public String newFolderID 
        {
            get; 
            set;
        }

        // Added for resource bundle
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// currentSite is accepted but not stored; the site used is MainFrameControl.CurrentSite.
        /// newFolderID starts empty here, while the one-argument constructor leaves it null.
        /// </summary>
        public AddFolderWindow(bool pblnIsFolder, Site currentSite = null, String folderID = null) 
        {
            InitializeComponent();
            mblnIsFolder = pblnIsFolder;
            parentFolderID = folderID;
            newFolderID = string.Empty;
        }

        public AddFolderWindow(bool pblnIsFolder) 
        {
            InitializeComponent();
            mblnIsFolder = pblnIsFolder;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) 
        {
            // OK stays disabled and the cursor stays busy across the asynchronous call; each path
            // that keeps the window open re-enables OK, and the cursor is reset on both the
            // validation and UpdateUI paths.
            btnOk.IsEnabled = false;
            this.Cursor = Cursors.Wait;
            String strError = String.Empty;

            // Matches any single listed character anywhere in the name, e.g. "a:b" is rejected
            // while "a.b" passes.
            Regex regexPattern = new Regex("[~\"#/\\%&*:<>?{|}]");

            if (mblnIsFolder) 
            {
                // Validation runs on the untrimmed text, so leading or trailing spaces pass and
                // are trimmed afterwards.
                if (regexPattern.IsMatch(txtFolderName.Text))
                {
                    MessageWindow mesgWindow = new MessageWindow();
                    mesgWindow.Show("Failed to create a new folder. The folder name '" + txtFolderName.Text + "' contains invalid characters. Please use a different name. Invalid characters include:~#%&*:<>?{|}/\". The name can't begin or end with dot and cannot contain consecutive dots.", "Invalid Character in Name", "Ok", "Error");
                    mesgWindow.ShowDialog();

                    txtFolderName.Focus();
                    btnOk.IsEnabled = true;
                    this.Cursor = Cursors.Arrow;
                    return;
                }

                newFolderName = txtFolderName.Text.Trim();
                DoWorkOneArgDelegate workDelegate = new DoWorkOneArgDelegate(createFolder);
                // No callback or state object is passed, so the result comes back only through the
                // Dispatcher call at the end of createFolder.
                workDelegate.BeginInvoke(txtFolderName.Text.Trim(), MainFrameControl.CurrentSite, null, null);
            }
        }

        /// <summary>
        /// Runs off the UI thread, so it must not touch controls directly. An "error" table yields
        /// its first row's message as the error; otherwise the first row of the "folder" table
        /// supplies newFolderID. Any exception, including a missing "folder" table, becomes the
        /// error text.
        /// </summary>
        private void createFolder(String pstrFolderName, Site pobjSite)
        {
            String strParentMangoFolderID = String.Empty;
            String strURL = String.Empty;
            String strUserName = String.Empty;
            String strPassword = String.Empty;
            String strDomain = String.Empty;
            String strCookie = String.Empty;
            String strIsFenroDorite = String.Empty;

            String strResponse = String.Empty;

            String strError = String.Empty;

            strURL = pobjSite.URL;
            strParentMangoFolderID = parentFolderID;
            strUserName = pobjSite.UserID;
            strPassword = pobjSite.Password;
            strDomain = pobjSite.Domain;
            strCookie = Constants.COOKIE;
            strIsFenroDorite = pobjSite.isFenroDorite.ToString();

            FenroDorJsonConnector conn = null;
            try
            {

            conn = new FenroDorJsonConnector(strURL);
            strResponse = conn.createFolder(pstrFolderName, strParentMangoFolderID);
            MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();

            DataSet resultSet = conn.GetDataSetFromJSON(strResponse);

            if (resultSet != null)
            {
                if (resultSet.Tables.Contains("error"))
                {
                    DataTable errorTable = resultSet.Tables["error"];                    
                    String errorMessage = errorTable.Rows[0]["message"].ToString();

                    // An empty server message leaves strError empty, so UpdateUI treats the
                    // response as success; a null result set does the same.
                    if (errorMessage != string.Empty)
                    {
                        strError = errorMessage;
                    }
                }
                else
                {                    
                    newFolderID = resultSet.Tables["folder"].Rows[0]["id"].ToString();
                }
            }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }

            // Marshals the outcome to the UI thread; the parent folder ID travels as the second
            // argument.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoWorkDelegate(UpdateUI), strError, strParentMangoFolderID, newFolderID);
        }

        /// <summary>
        /// Runs on the UI thread. A non-empty message keeps the dialog open for another attempt,
        /// and an empty one means success.
        /// </summary>
        private void UpdateUI(String pstrErrorMesage, String pstrFolderURL, String pnewFolderID)
        {
            if (pstrErrorMesage != string.Empty)
            {
                URLLookUpDictionary.GetMangoURL(pstrFolderURL);
                String strTitle = resBundle.GetString("CommonResourceBundle", "appTitle");

                MessageWindow mesgWindow = new MessageWindow();
                mesgWindow.Show(pstrErrorMesage, strTitle, "Ok", "Exclamation");
                mesgWindow.ShowDialog();

                txtFolderName.Focus();
                btnOk.IsEnabled = true;
            }
            else
            {
                FileName = txtFolderName.Text.Trim();
                isFolderCreated = true;
                this.Close();
            }

            this.Cursor = Cursors.Arrow;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) 
        {
            this.Close();
        }

        /// <summary>
        /// Only a truly empty string disables OK. A name of only spaces enables it, passes the
        /// character check and is sent as an empty trimmed name.
        /// </summary>
        private void txtFolderName_TextChanged(object sender, TextChangedEventArgs e) 
        {
            if (txtFolderName.Text != string.Empty) 
            {
                btnOk.IsEnabled = true;
            } 
            else 
            {
                btnOk.IsEnabled = false;
            }
        }  

        private void Window_Loaded(object sender, RoutedEventArgs e) 
        {
            // OK starts disabled until TextChanged sees text.
            btnOk.IsEnabled = false;
            txtFolderName.Focus();
        }
    }
}
