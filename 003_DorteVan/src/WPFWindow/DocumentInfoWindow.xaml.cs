/*
 * Shows the details of one file or folder from a remote site: its name, icon, size, owner and
 * dates, the latest version, older versions each with a restore button, and access records. The
 * constructor starts GetDocumentInfo on a background thread. When ID is empty, GetDocumentInfo
 * first asks for an MLink by filename, and OnGetMLinkResponse takes the ID from that reply before
 * requesting the info; otherwise it requests the info directly. OnGetDocumentInfoResponse then
 * builds the panels on the UI thread. A restore click asks for confirmation and sends a restore
 * request; OnRestoreDocumentVersion then shows a timed message and reloads the whole view through
 * GetDocumentInfo. Each response handler detaches itself from the connector it came from, and a
 * suspended-domain or deactivated-user reply triggers logout instead.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SeldaTra;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for DocumentInfoWindow.xaml
    /// </summary>
    public partial class DocumentInfoWindow : Window
    {
        /// <summary>
        /// The fields must be set before the background call starts, because GetDocumentInfo reads
        /// ID, filename and MainFrameControl when it runs. An empty ID means the item is looked up
        /// by filename first. An empty folderIcon means the packaged folder image is used.
        /// </summary>
        public DocumentInfoWindow(MainFrame MainFrameControl,string ID, string filename, bool Isfolder, string folderIcon = "")
        {
            InitializeComponent();
            this.MainFrameControl = MainFrameControl;
            this.ID = ID;
            this.filename = filename;
            this.Isfolder = Isfolder;
            this.folderIcon = folderIcon;

            // BeginInvoke on the delegate runs GetDocumentInfo on a thread-pool thread, so the
            // window opens without waiting for the request. The string argument is not read by
            // GetDocumentInfo.
            DoWorkOneArgDelegate lobjDoWorkDelegate = new DoWorkOneArgDelegate(GetDocumentInfo);
            lobjDoWorkDelegate.BeginInvoke("", null, null);

            // The message strip starts hidden. Restore results show it, and MessageGridHideTimer
            // hides it again five seconds later.
            txtMessage.Text = "";
            gridMessage.Visibility = System.Windows.Visibility.Collapsed;
            MessageGridHideTimer = new System.Windows.Threading.DispatcherTimer();
            MessageGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageGridHideTimer.Tick += MessageGridHideTimer_Tick;

            //Google Analytics
            GoogleAnalyticsLogger.LogScreen(GetType().Name);
            GoogleAnalyticsLogger.LogEvent("Sync Explorer", "Get File Info");
        }

        /// <summary>
        /// Path or URI of the icon shown for folders; when empty, the packaged folder.png is used
        /// instead.
        /// </summary>
        private string folderIcon = string.Empty;

        private MainFrame MainFrameControl;
        /// <summary>
        /// Server-side identifier of the item. While empty, GetDocumentInfo asks for the MLink
        /// first, and OnGetMLinkResponse fills this field from the reply's file table before the
        /// info request is sent.
        /// </summary>
        private string ID;
        private string filename;
        /// <summary>
        /// True for folders, which get a folder icon and a hidden size label instead of the preview
        /// image.
        /// </summary>
        private bool Isfolder;

        /// <summary>
        /// Used to start the footer's doLogout on a thread-pool thread through BeginInvoke.
        /// </summary>
        private delegate void UpdateNotificationUIDelegate();

        /// <summary>
        /// Handles the reply to getMLink. It reads the ID from the first row of the "file" table,
        /// then attaches OnGetDocumentInfoResponse to a new connector and requests the document
        /// info, so the rest of the flow matches the case where an ID was given. Exceptions are
        /// logged, not rethrown.
        /// </summary>
        public void OnGetMLinkResponse(object sender)
        {
            // The first step detaches this handler from the connector the request carries, so that
            // connector does not call it again.
            try
            {
                ((SoldaFen)sender).mobjConnector.GetMLinkResponseEvent -= OnGetMLinkResponse;
                SoldaFen lobjRequest = (SoldaFen)sender;
                string lstrFilesJSON = lobjRequest.requestData.strResponse;
                // An "error" table is checked first. If MainFrameControl reports a suspended
                // domain or deactivated user, logout starts in the background, the error text is
                // handled on the UI thread, and the handler returns without requesting the
                // document info.
                if (lstrFilesJSON != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                    if (MainFrameControl.checkDomainSuspendedOrUserDeActivated(lobjRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON)))
                    {
                        // Queued to the window's dispatcher so that these calls run on the UI
                        // thread.
                        Dispatcher.BeginInvoke(new Action(() =>
                                                              {
                                                                  UpdateNotificationUIDelegate lobjDelegate = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                                                  lobjDelegate.BeginInvoke(null, null);
                                                                  MainFrameControl.getErrorMessageString(lobjRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON));
                                                              }));
                        return;
                    }
                // A fresh connector parses the reply and also carries the follow-up info request,
                // whose reply arrives through its GetDocumentInfoResponseEvent.
                FenroDorJsonConnector lobjMLinkConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                DataSet lobjDataSet = lobjMLinkConnector.GetDataSetFromJSON(lstrFilesJSON);
                if (lstrFilesJSON != string.Empty)
                {
                    if (lobjDataSet.Tables["file"] != null)
                    {
                        DataTable ldtblfiles = lobjDataSet.Tables["file"];
                        // Only the first row is read. If the table has no rows, Rows[0] throws,
                        // the catch below logs it, and no info request is sent.
                        if (ldtblfiles.Columns.Contains("ID"))
                            this.ID = ldtblfiles.Rows[0]["ID"].ToString();
                    }
                    else if (lobjDataSet.Tables["error"] != null)
                    {
                        // Each row's message gets its own message box, and the info request below
                        // is still sent with the current ID.
                        DataTable ldtblfiles = lobjDataSet.Tables["error"];
                        for (int lintCounter = 0; lintCounter < ldtblfiles.Rows.Count; lintCounter++)
                        {
                            if (ldtblfiles.Columns.Contains("message"))
                            {
                                string lstrMsg = ldtblfiles.Rows[lintCounter]["message"].ToString();
                                System.Windows.MessageBox.Show(lstrMsg, "ERROR");
                            }
                        }
                    }
                }
                // The handler is attached before the request goes out, so the reply cannot arrive
                // with nothing listening.
                lobjMLinkConnector.GetDocumentInfoResponseEvent += OnGetDocumentInfoResponse;
                lstrFilesJSON = lobjMLinkConnector.getDocumentInfoList(ID);
                lobjRequest.nullifySoldaFenDataObject(lobjRequest);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OnGetMLinkResponse DocumentInfoWindow Ex::" + ex.Message);
            }
        }


        /// <summary>
        /// Handles the document-info reply. Everything after reading the response is queued to the
        /// dispatcher at Background priority, because it builds WPF controls. That priority also
        /// puts it behind the panel clearing that GetDocumentInfo queued at normal priority, so a
        /// reload starts from empty panels.
        /// </summary>
        public void OnGetDocumentInfoResponse(object sender)
        {
            SoldaFen lobjRequest = (SoldaFen)sender;
            // Detaches this handler from the connector held by the request, so a later reply on
            // that connector is not handled again.
            lobjRequest.mobjConnector.GetDocumentInfoResponseEvent -= OnGetDocumentInfoResponse;
            string lstrFilesJSON = lobjRequest.requestData.strResponse;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // This is the same suspended-domain check as in OnGetMLinkResponse. Returning
                    // here skips all of the panel building below.
                    if (lstrFilesJSON != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                        if (MainFrameControl.checkDomainSuspendedOrUserDeActivated(lobjRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON)))
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                                                                  {
                                                                      UpdateNotificationUIDelegate lobjDelegate = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                                                      lobjDelegate.BeginInvoke(null, null);
                                                                      MainFrameControl.getErrorMessageString(lobjRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON));
                                                                  }));
                            return;
                        }
                    FenroDorJsonConnector lobjDocumentInfoConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    DataSet lobjDataSet = null;
                    if (lstrFilesJSON != string.Empty)
                    {
                        lobjDataSet = lobjDocumentInfoConnector.GetDataSetFromJSON(lstrFilesJSON);
                        // When a "file" table is present, the fetching label is swapped for the
                        // version and access section. Each file row then fills the header labels
                        // and, inside the same loop, the version and statistics panels.
                        if (lobjDataSet.Tables["file"] != null)
                        {
                            this.lbldocinfofetching.Visibility = System.Windows.Visibility.Collapsed;
                            this.versionaccessinfo.Visibility = System.Windows.Visibility.Visible;
                            DataTable ldtblfiles = lobjDataSet.Tables["file"];
                            for (int lintCounter = 0; lintCounter < ldtblfiles.Rows.Count; lintCounter++)
                            {
                                lblTitle.Text = ldtblfiles.Rows[lintCounter]["filename"].ToString();

                                // Folders use the supplied folderIcon or the packaged folder image
                                // and hide the size label. Files load their preview_url instead.
                                if (Isfolder)
                                {
                                    if (folderIcon.Length > 0)
                                        imgdoc.Source = Helper.GetBitmapImage(folderIcon,
                                                                              UriKind.RelativeOrAbsolute);
                                    else
                                        imgdoc.Source =
                                            Helper.GetBitmapImage("pack://application:,,,/Resources/common/folder.png",
                                                                  UriKind.RelativeOrAbsolute);

                                    lblsize.Visibility = Visibility.Collapsed;
                                }
                                else
                                    imgdoc.Source = Helper.GetBitmapImage(ldtblfiles.Rows[lintCounter]["preview_url"].ToString(), UriKind.RelativeOrAbsolute);

                                // The size label is set only when the column value is non-empty.
                                // Convert.ToInt64 on a non-numeric value throws, and the catch
                                // below logs it, ending the rendering at that point.
                                if (ldtblfiles.Rows[lintCounter]["size"] != null
                                    && ldtblfiles.Rows[lintCounter]["size"].ToString() != string.Empty)
                                {
                                    lblsize.Text =
                                        FileSizeToWords(Convert.ToInt64(ldtblfiles.Rows[lintCounter]["size"]));
                                }

                                // Builds a short zone suffix from the first letter of each word of
                                // the local standard zone name. For example, "Pacific Standard
                                // Time" splits into three words and gives "PST". The suffix is
                                // appended right after the formatted time, with no space.
                                var dateTimeZone = System.TimeZone.CurrentTimeZone.StandardName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                string timeZone = string.Empty;
                                foreach (var s in dateTimeZone)
                                {
                                    timeZone = timeZone + s[0];
                                }
                                // The display format is the site user's date pattern followed by
                                // the time pattern, each looked up with the key stored on
                                // CurrentSite.
                                string dateFormat = Constants.FenrodorDateFormat[MainFrameControl.CurrentSite.user_date_format] + Constants.FenrodorTimeFormat[MainFrameControl.CurrentSite.user_time_format];

                                // The timestamps are Unix seconds, turned into local time by
                                // GetDateTime.
                                DateTime createdDate = GetDateTime(Convert.ToInt64(ldtblfiles.Rows[lintCounter]["created_at"].ToString()));
                                DateTime updatedDate = GetDateTime(Convert.ToInt64(ldtblfiles.Rows[lintCounter]["updated_at"].ToString()));

                                // The owner comes from creator_name when that column exists,
                                // otherwise from uploader_name. If neither exists, the created and
                                // owner labels keep their previous text. The last-updated labels
                                // need uploader_name. All names pass through
                                // Helper.GetSpecialCharactersFromString before display.
                                if (ldtblfiles.Columns.Contains("creator_name"))
                                {
                                    lblcreated.Text = "Created on: " + createdDate.ToString(dateFormat) + timeZone;
                                    lblOwner.Text = "Owner: " + Helper.GetSpecialCharactersFromString(ldtblfiles.Rows[lintCounter]["creator_name"].ToString());
                                } else if (ldtblfiles.Columns.Contains("uploader_name"))
                                {
                                    lblcreated.Text = "Created on: " + createdDate.ToString(dateFormat) + timeZone;
                                    lblOwner.Text = "Owner: " + Helper.GetSpecialCharactersFromString(ldtblfiles.Rows[lintCounter]["uploader_name"].ToString());
                                }
                                if (ldtblfiles.Columns.Contains("uploader_name"))
                                {
                                    lblmodified.Text = "Last updated on: " + updatedDate.ToString(dateFormat) + timeZone;
                                    lblmodifiedby.Text = "Last updated by: " + Helper.GetSpecialCharactersFromString(ldtblfiles.Rows[lintCounter]["uploader_name"].ToString());
                                }

                                // The latest version is drawn as a bold hyperlink labelled with
                                // ui_version_no and "(Latest)", opened in the browser by
                                // hlink_Click. Below it is a grey line with the edit time and
                                // uploader.
                                StackPanel stkVersions = new StackPanel();
                                stkVersions.Orientation = System.Windows.Controls.Orientation.Vertical;
                                stkVersions.Margin = new System.Windows.Thickness(5, 5, 5, 2);

                                TextBlock lblDocVersion = new TextBlock();
                                lblDocVersion.FontSize = 12;
                                lblDocVersion.TextWrapping = TextWrapping.Wrap;
                                lblDocVersion.FontWeight = FontWeights.Bold;

                                string verNum = "Version " + ldtblfiles.Rows[lintCounter]["ui_version_no"] + " (Latest)";
                                Hyperlink lblVersionMobileLink = new Hyperlink(new Run(verNum));
                                // new Uri needs an absolute URI here. An empty or relative mlink
                                // throws UriFormatException, which the catch logs, and no further
                                // panels are filled.
                                lblVersionMobileLink.NavigateUri = new Uri(ldtblfiles.Rows[lintCounter]["mlink"].ToString());
                                lblVersionMobileLink.Click += hlink_Click;
                                lblDocVersion.Inlines.Add(lblVersionMobileLink);

                                TextBlock lblDocEdited = new TextBlock();
                                lblDocEdited.FontSize = 11;
                                lblDocEdited.Foreground = Brushes.DarkGray;
                                lblDocEdited.TextWrapping = TextWrapping.Wrap;
                                lblDocEdited.VerticalAlignment = VerticalAlignment.Top;

                                // This holds the same value as updatedDate, converted again from
                                // updated_at.
                                DateTime dtupdatedatnow = GetDateTime(Convert.ToInt64(ldtblfiles.Rows[lintCounter]["updated_at"].ToString()));
                                if (ldtblfiles.Columns.Contains("uploader_name"))
                                {
                                    lblDocEdited.Text = "Edited: " + dtupdatedatnow.ToString(dateFormat) + ", " + Helper.GetSpecialCharactersFromString(ldtblfiles.Rows[lintCounter]["uploader_name"].ToString());
                                }

                                stkVersions.Children.Add(lblDocVersion);
                                stkVersions.Children.Add(lblDocEdited);

                                // Entries are added without clearing here. GetDocumentInfo empties
                                // stkmainversions and stkaccessinfo before each request, so
                                // reloads do not stack entries.
                                stkmainversions.Children.Add(stkVersions);
                                
                                // Each row of the "versions" table becomes a two-column grid, with
                                // the version text in the star column and a restore button in the
                                // auto column. The section becomes visible only when at least one
                                // row exists.
                                if (lobjDataSet.Tables["versions"] != null)
                                {
                                    DataTable ldtblversionfiles = lobjDataSet.Tables["versions"];
                                    for (int i = 0; i < ldtblversionfiles.Rows.Count; i++)
                                    {
                                        this.grdpreviousversions.Visibility = Visibility.Visible;
                                        StackPanel stkOldVersions = new StackPanel();
                                        stkOldVersions.Orientation = System.Windows.Controls.Orientation.Vertical;
                                        stkOldVersions.Margin = new System.Windows.Thickness(5, 5, 5, 2);

                                        TextBlock lblDocOldVersion = new TextBlock();
                                        lblDocOldVersion.FontSize = 12;
                                        lblDocOldVersion.TextWrapping = TextWrapping.Wrap;
                                        lblDocOldVersion.FontWeight = FontWeights.Bold;

                                        string verANum = "";
                                        // The last row is labelled "(Initial version)", so the
                                        // table is read as newest first. With a single row, that
                                        // row is the initial version.
                                        if (i == ldtblversionfiles.Rows.Count - 1)
                                        {
                                            verANum = "Version " + ldtblversionfiles.Rows[i]["ui_version_no"] + " (Initial version)";
                                        }
                                        else
                                        {
                                            verANum = "Version " + ldtblversionfiles.Rows[i]["ui_version_no"];
                                        }
                                        Hyperlink lblOldVersionMobileLink = new Hyperlink(new Run(verANum));
                                        lblOldVersionMobileLink.NavigateUri = new Uri(ldtblversionfiles.Rows[i]["mlink"].ToString());
                                        lblOldVersionMobileLink.Click += hlink_Click;
                                        lblDocOldVersion.Inlines.Add(lblOldVersionMobileLink);
                                        
                                        TextBlock lblDocOldVersionEdited = new TextBlock();
                                        lblDocOldVersionEdited.FontSize = 11;
                                        lblDocOldVersionEdited.Foreground = Brushes.DarkGray;
                                        lblDocOldVersionEdited.TextWrapping = TextWrapping.Wrap;
                                        lblDocOldVersionEdited.VerticalAlignment = VerticalAlignment.Top;

                                        DateTime dtOldupdatedatnow = GetDateTime(Convert.ToInt64(ldtblversionfiles.Rows[i]["updated_at"].ToString()));
                                        if (ldtblversionfiles.Columns.Contains("uploader_name"))
                                        {
                                            lblDocOldVersionEdited.Text = "Edited: " + dtOldupdatedatnow.ToString(dateFormat) + ", " + Helper.GetSpecialCharactersFromString(ldtblversionfiles.Rows[i]["uploader_name"].ToString());
                                        }

                                        stkOldVersions.Children.Add(lblDocOldVersion);
                                        stkOldVersions.Children.Add(lblDocOldVersionEdited);

                                        Grid grid = new Grid();
                                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                                        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                                        Grid.SetColumn(stkOldVersions, 0);
                                        Grid.SetRow(stkOldVersions, 0);
                                        grid.Children.Add(stkOldVersions);

                                        var imgRestore = new Image
                                        {
                                            Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/RestoreVersion.png", UriKind.RelativeOrAbsolute)),
                                            Style = (Style)FindResource("Image24StyleHighQuality"),
                                            Margin = new Thickness(5)
                                        };
                                        // The restore button's Tag carries the request query. For
                                        // example, file id 12 and version id 7 give
                                        // "attachmentId=12&versionId=7", which
                                        // RestoreVersionImageOnMouseDown passes unchanged to
                                        // GetRestoreDocumentVer. The file id is taken from the
                                        // first row of the "file" table. FindResource throws if
                                        // either style key cannot be found.
                                        var grdRestore = new Grid
                                        {
                                            Name = "RestoreVersionGrid",
                                            Style = (Style)FindResource("GridWithBackground"),
                                            Cursor = Cursors.Hand,
                                            ToolTip = "Restore to this version",
                                            Tag = string.Format("attachmentId={0}&versionId={1}", lobjDataSet.Tables["file"].Rows[0]["id"], ldtblversionfiles.Rows[i]["id"]),
                                            Margin = new Thickness(5)
                                        };
                                        // Removing the handler before adding it keeps one
                                        // subscription per grid; on a new grid the removal does
                                        // nothing.
                                        grdRestore.MouseDown -= RestoreVersionImageOnMouseDown;
                                        grdRestore.MouseDown += RestoreVersionImageOnMouseDown;
                                        grdRestore.Children.Add(imgRestore);
                                        // The button is wrapped in a StackPanel so it can be
                                        // centred vertically in column 1.
                                        var gridContainer = new StackPanel();
                                        gridContainer.Children.Add(grdRestore);
                                        gridContainer.VerticalAlignment = VerticalAlignment.Center;

                                        Grid.SetColumn(gridContainer, 1);
                                        Grid.SetRow(gridContainer, 0);
                                        grid.VerticalAlignment = VerticalAlignment.Center;
                                        grid.Children.Add(gridContainer);
                                        stkmainversions.Children.Add(grid);
                                    }
                                }

                                // Each "statistics" row adds its access_type in bold, with "By
                                // user on date" beneath it. The access section is shown only when
                                // a row exists, and these dates get no zone suffix.
                                if (lobjDataSet.Tables["statistics"] != null)
                                {
                                    DataTable ldtblstats = lobjDataSet.Tables["statistics"];
                                    for (int i = 0; i < ldtblstats.Rows.Count; i++)
                                    {
                                        this.grdaccessinfo.Visibility = Visibility.Visible;
                                        StackPanel stkAccess = new StackPanel();
                                        stkAccess.Orientation = System.Windows.Controls.Orientation.Vertical;
                                        stkAccess.Margin = new System.Windows.Thickness(5, 5, 5, 2);

                                        TextBlock lblAccessType = new TextBlock();
                                        lblAccessType.FontSize = 12;
                                        lblAccessType.TextWrapping = TextWrapping.Wrap;
                                        lblAccessType.FontWeight = FontWeights.Bold;
                                        lblAccessType.Text = ldtblstats.Rows[i]["access_type"].ToString();

                                        TextBlock lblAccessDate = new TextBlock();
                                        lblAccessDate.FontSize = 11;
                                        lblAccessDate.Foreground = Brushes.DarkGray;
                                        lblAccessDate.TextWrapping = TextWrapping.Wrap;
                                        lblAccessDate.VerticalAlignment = VerticalAlignment.Top;

                                        DateTime dtaccessdatnow = GetDateTime(Convert.ToInt64(ldtblstats.Rows[i]["access_time"].ToString()));
                                        lblAccessDate.Text = "By " + Helper.GetSpecialCharactersFromString(ldtblstats.Rows[i]["user_name"].ToString()) + " on " + dtaccessdatnow.ToString(dateFormat);

                                        stkAccess.Children.Add(lblAccessType);
                                        stkAccess.Children.Add(lblAccessDate);

                                        stkaccessinfo.Children.Add(stkAccess);
                                    }
                                }

                            }
                        }
                        else if (lobjDataSet.Tables["error"] != null)
                        {
                            // Each error row with a "message" column is shown in its own message
                            // box; the version and access section stays hidden.
                            DataTable ldtblerror = lobjDataSet.Tables["error"];
                            for (int i = 0; i < ldtblerror.Rows.Count; i++)
                            {
                                if (ldtblerror.Columns.Contains("message"))
                                {
                                    string lstrMsg = ldtblerror.Rows[i]["message"].ToString();
                                    System.Windows.MessageBox.Show(lstrMsg, "ERROR");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("GetDocumentInfo " + ex.Message);
                }
                // This runs after the try/catch, so the request reaches nullifySoldaFenDataObject
                // even when rendering threw. The only exception is the logout path, which returns
                // first.
                lobjRequest.nullifySoldaFenDataObject(lobjRequest);
            }), System.Windows.Threading.DispatcherPriority.Background, new object[] { });
        }


        /// <summary>
        /// The signature matches GetDocumentInfo, so it can be started with BeginInvoke on a
        /// thread-pool thread.
        /// </summary>
        private delegate void DoWorkOneArgDelegate(string EmailIDs);

        /// <summary>
        /// Starts one load of the window's data, used both for the first load and for each reload
        /// after a restore. It queues the clearing of both dynamic panels to the UI thread, then
        /// picks the request: getMLink by filename while ID is empty, otherwise getDocumentInfoList
        /// by ID. The id parameter is not read, and send failures are only logged.
        /// </summary>
        public void GetDocumentInfo(string id)
        {
            try
            {
                // BeginInvoke is needed because this method runs on a thread-pool thread, and WPF
                // controls throw when touched from a thread other than their own.
                this.Dispatcher.BeginInvoke(new Action(() => 
                {
                    this.stkmainversions.Children.Clear();
                    this.stkaccessinfo.Children.Clear(); 
                }));
                // Each call uses a new connector, so the handler attached below serves only this
                // request.
                FenroDorJsonConnector lobjDocumentInfoConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                if (ID == string.Empty)
                {
                    lobjDocumentInfoConnector.GetMLinkResponseEvent += OnGetMLinkResponse;
                    lobjDocumentInfoConnector.getMLink(filename);
                }
                else
                {
                    lobjDocumentInfoConnector.GetDocumentInfoResponseEvent += OnGetDocumentInfoResponse;
                    lobjDocumentInfoConnector.getDocumentInfoList(ID);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetDocumentInfo " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the clicked version link in the default browser; a sender that is not a Hyperlink
        /// is ignored.
        /// </summary>
        void hlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink lobjLink = sender as Hyperlink;
            if (lobjLink != null)
                Helper.LaunchURLInDefaultBrowser(lobjLink.NavigateUri.ToString());
        }

        /// <summary>
        /// Handles the restore reply. The body runs on the UI thread through Dispatcher.Invoke
        /// because it updates the message strip and starts the timer. Any reply other than
        /// "success", compared without case, is reported as a permission failure. Both outcomes
        /// reload the whole view, which also replaces the progress indicator left in the clicked
        /// restore button.
        /// </summary>
        public void OnRestoreDocumentVersion(object sender)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                SoldaFen request = (SoldaFen)sender;
                request.mobjConnector.RestoreDocumentVerResponseEvent -= OnRestoreDocumentVersion;

                string lstrRet = request.requestData.strResponse;

                if (lstrRet != string.Empty && request.mobjConnector.GetDataSetFromJSON(lstrRet).Tables["error"] != null)
                    if (MainFrameControl.checkDomainSuspendedOrUserDeActivated(request.mobjConnector.GetDataSetFromJSON(lstrRet)))
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            UpdateNotificationUIDelegate lobjDelegate = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                            lobjDelegate.BeginInvoke(null, null);
                            MainFrameControl.getErrorMessageString(request.mobjConnector.GetDataSetFromJSON(lstrRet));
                        }));
                        return;
                    }
                // ToUpper on both sides makes the check case-insensitive, so "Success" and
                // "SUCCESS" both count as success.
                if (lstrRet.ToUpper().Equals("success".ToUpper()))
                {
                    var msg = string.Format("File restored successfully.");
                    // IsLoadedFromPlugin chooses the follow-up line: reopen the file when true,
                    // otherwise wait for the desktop sync.
                    msg = IsLoadedFromPlugin ? string.Format("{0}\nPlease close the file and reopen to view the restored version.", msg): string.Format("{0}\nIt will be synced to your desktop shortly.", msg);
                    txtMessage.Text = msg;
                    gridMessage.Visibility = System.Windows.Visibility.Visible;
                    // The strip is hidden again once the timer's five-second interval elapses.
                    MessageGridHideTimer.Start();
                    // The reload runs on a thread-pool thread, matching how the constructor starts
                    // GetDocumentInfo.
                    DoWorkOneArgDelegate lobjDoWorkDelegate = new DoWorkOneArgDelegate(GetDocumentInfo);
                    lobjDoWorkDelegate.BeginInvoke("", null, null);
                }
                else
                {
                    var msg = string.Format("Unable to restore this file to an older version.\nInsufficient permission.");
                    txtMessage.Text = msg;
                    gridMessage.Visibility = System.Windows.Visibility.Visible;
                    MessageGridHideTimer.Start();
                    DoWorkOneArgDelegate lobjDoWorkDelegate = new DoWorkOneArgDelegate(GetDocumentInfo);
                    lobjDoWorkDelegate.BeginInvoke("", null, null);
                }
                request.nullifySoldaFenDataObject(request);
            }));
        }

        /// <summary>
        /// Handles a click on a restore button. After a Yes in the confirmation box, it swaps the
        /// button's icon for a CircularProgressBar and sends the Tag query through a new connector,
        /// whose reply goes to OnRestoreDocumentVersion. Any other answer leaves the view
        /// unchanged.
        /// </summary>
        private void RestoreVersionImageOnMouseDown(object sender, RoutedEventArgs e)
        {
            var imgoverlay = sender as FrameworkElement;
            if (imgoverlay != null)
            {
                //Shows a popup to confirm the answer
                var msg = string.Format("Are you sure you want to restore this file to an older version?");
                // The answer is read from ConnectorHelper.mstrResult right after ShowMessage
                // returns, and the comparison ignores case.
                ConnectorHelper.ShowMessage(msg, "Office Chat", "YesNo", "Question", this);
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    // The cast relies on the sender being the Grid built in
                    // OnGetDocumentInfoResponse; any other FrameworkElement would throw
                    // InvalidCastException.
                    var restoreVersionGrid = (Grid)sender;
                    string restoreVersionAttributes = restoreVersionGrid.Tag.ToString();
                    // Invoke from the UI thread runs the action at once, so the progress indicator
                    // is in place before the request is sent.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        restoreVersionGrid.Children.Clear();
                        var view = new CircularProgressBar { Margin = new Thickness(5) };
                        restoreVersionGrid.Children.Add(view);
                    }));
                    FenroDorJsonConnector lobjDocumentInfoConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    lobjDocumentInfoConnector.RestoreDocumentVerResponseEvent += OnRestoreDocumentVersion;
                    lobjDocumentInfoConnector.GetRestoreDocumentVer(restoreVersionAttributes);
                }
            }
        }

        /// <summary>
        /// Converts Unix seconds to local time by adding the value to midnight of the Unix epoch in
        /// UTC, then calling ToLocalTime. For example, 86400 gives one day after the epoch, shown
        /// in the machine's zone. AddSeconds throws ArgumentOutOfRangeException for values beyond
        /// DateTime's range.
        /// </summary>
        public static DateTime GetDateTime(long pintUnixTimeStamp)
        {
            System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            System.DateTime dtdate = dtDateTime.AddSeconds(pintUnixTimeStamp).ToLocalTime();
            return dtdate;
        }

        /// <summary>
        /// Turns a byte count into a whole-number label using integer division, which truncates.
        /// Sizes above 1048575 are divided by 1048575, so 5000000 gives "4 MB". Sizes from 1025 to
        /// 1048575 are divided by 1024, so 1048575 gives "1023 KB" and 1500 gives "1 KB". Anything
        /// up to 1024, including 0 and negatives, is shown in bytes, so 1024 gives "1024 Bytes".
        /// </summary>
        public static string FileSizeToWords(long size)
        {
            string lstrSize = string.Empty;
            if (size > 1048575)
            {
                long ldbltmp = size / 1048575;
                lstrSize = ldbltmp.ToString() + " MB";
            }
            else if (size > 1024)
            {
                lstrSize = (size / 1024).ToString() + " KB";
            }
            else
            {
                lstrSize = size.ToString() + " Bytes";
            }
            return lstrSize;
        }

        /// <summary>
        /// Chooses the wording of the restore success message; false unless set.
        /// </summary>
        public bool IsLoadedFromPlugin { get; set; }

        /// <summary>
        /// Created in the constructor with a 5000 ms interval and started whenever a restore
        /// message is shown.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer MessageGridHideTimer;

        /// <summary>
        /// Hides the message strip and stops the timer, so each Start produces a single hide.
        /// </summary>
        private void MessageGridHideTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside mainframe MessageGridHideTimer_Tick----", LoggingLevel.Info, null, false);
            gridMessage.Visibility = System.Windows.Visibility.Collapsed;
            MessageGridHideTimer.Stop();
        }   
       
    }

}
