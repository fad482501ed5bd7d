/*
 * Shows and runs one file upload as a status row: the constructor fills in the icon, name, size
 * and destination, then at once starts a BackgroundWorker that sends the file to the upload
 * service. The string IsSuccessed holds the state shared by the worker callbacks and the
 * close-image click: "waiting", then "Processing", then "Success", "Failed" or "Cancelled".
 * Progress callbacks move the bar, whose maximum is the file length in bytes, and swap the close
 * image for PB2 above 90 percent. On completion the bar is coloured by outcome and
 * UploadFileCompleted is raised, with AttachmentId set from the service reply on success.
 */
using SeldaTra;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Input;
using System.IO;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.Web;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UploadFilesControl.xaml
    /// </summary>
    public partial class UploadFilesControl : UserControl
    {
        public UploadFilesControl(MainFrame MainFrameControl, UploadFilesorFolderList Uploadfileordirpaths)
        {
            InitializeComponent();
            this.MainFrameControl = MainFrameControl;
            this.Uploadfileordirpaths = Uploadfileordirpaths;
            txtStatus.Text = txtStatus.Text + Uploadfileordirpaths.DestiFoldername;
            txtStatus.ToolTip = txtStatus.Text;
            // Uploadfiles comes last so every label and the bar maximum are in place before any
            // worker event can arrive; FileInfo.Length needs an existing file path, so a directory
            // or missing path throws here.
            StatusbarInitialize(SetFolderorFilesImage(Uploadfileordirpaths.Uploadsrcfilepath), new FileInfo(Uploadfileordirpaths.Uploadsrcfilepath).Length, System.IO.Path.GetFileName(Uploadfileordirpaths.Uploadsrcfilepath), Helper.GetFileSize(new FileInfo(Uploadfileordirpaths.Uploadsrcfilepath).Length), Uploadfileordirpaths.DestiFoldername);
            Uploadfiles();
        }
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value;}
        }
        /// <summary>
        /// State string read across this class: "waiting" at creation, "Processing" once the worker
        /// starts, then "Success", "Failed" or "Cancelled"; only exact matches of these values are
        /// checked.
        /// </summary>
        public string IsSuccessed = "waiting";
        /// <summary>
        /// Filled from row 1 of the service reply only when the reply's status is "200"; stays
        /// empty otherwise.
        /// </summary>
        public string AttachmentId = string.Empty;
        

        BitmapImage Imageclose = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Attachment_Close.png", UriKind.Absolute);
        BitmapImage imgFile = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Upload_files.png", UriKind.Absolute);
        BitmapImage imgfolder = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/folder.png", UriKind.Absolute);
        BitmapImage Imagedone = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Done.png", UriKind.Absolute);
        BitmapImage Uploadimage = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/upload_menu.png", UriKind.Absolute);
        BitmapImage imgCancelled = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/upload_cancel.png", UriKind.Absolute);

        private UploadFilesorFolderList Uploadfileordirpaths = null;
        private MainFrame mobjMainFrameControl = null;

        public event CustomImageClickedHandler CustomImageClicked;

        public event UploadFileCompletedHandler UploadFileCompleted;
        public delegate void CustomImageClickedHandler(object sender, EventArgs e);
        public delegate void UploadFileCompletedHandler(object sender, EventArgs e);

        DateTime m_operationStart;
        BackgroundWorker mobjBackgroundWorker;
        public string exc = null;
        public string uploadShortURL = null;
        public string uploadFileID = null;

        /// <summary>
        /// Set when the control is created, so CalculateTotalFileUploadTime measures elapsed time
        /// from construction.
        /// </summary>
        DateTime m_operationStart_toal = DateTime.Now;
        long TotalTimeleft = 0;

        private void StatusbarInitialize(BitmapImage Imagefolderorfile, long progrsspermax, string statusText, string Totalsize, string Foldername)
        {
            try
            {
                imgUploadMenu.Source = Imagefolderorfile;
                imgClose.Visibility = Visibility.Visible;
                imgClose.Source = Imageclose;
                // The maximum is the file length in bytes, so later bar values must be byte counts
                // rather than percentages.
                prgBarStatus1.Maximum = progrsspermax;
                prgBarStatus1.Foreground = (SolidColorBrush)this.FindResource("PBInProgress"); ;
                txtStatus.Text = txtStatus.GetDottedPath(statusText);
                txtStatus_FileSize.Text = " - " + Totalsize; 
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StatusbarInitialize" + ex.Message, LoggingLevel.Error);
            }
        }
        private BitmapImage SetFolderorFilesImage(string Filepath)
        {
            try
            {
                if (IsFileorDirectory(Filepath) == true)
                {
                    return imgfolder;
                }
                else
                {
                    BitmapImage imgsourcepath = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/" + Helper.GetFileIconFromExtension_Downloadfiles(System.IO.Path.GetExtension(Filepath).TrimStart('.'), false), UriKind.Absolute);
                    if (imgsourcepath == null)
                        return imgFile;
                    else
                        return imgsourcepath;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetFolderorFilesImage" + ex.Message, LoggingLevel.Error);
            }
            return null;
        }
        public bool IsFileorDirectory(string Filepath)
        {
            try
            {
                FileAttributes attr = File.GetAttributes(Filepath);
                //detect whether its a directory or file
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("IsFileorDirectory Ex2_::" + ex.Message, LoggingLevel.Error);
            }
            return false;
        }
        /// <summary>
        /// IsSuccessed becomes "Processing" before the worker starts, so a close click during the
        /// run takes the cancel branch; all three handlers are attached before RunWorkerAsync so no
        /// event is missed.
        /// </summary>
        private void Uploadfiles()
        {
           
            m_operationStart = DateTime.Now;
            IsSuccessed = "Processing";
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(mobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mobjBackgroundWorker_ProgressChanged);
            mobjBackgroundWorker.RunWorkerAsync(); 
        }
        /// <summary>
        /// Runs on the worker thread and encodes the outcome in e.Result: null means success, the
        /// string "Failed" means the service refused, an exception object means an error. When the
        /// state is already "Cancelled" a thrown exception is swallowed and Result stays null.
        /// </summary>
        void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (CallUploadService() == false)
                {
                    exc = "Upload failed, please try again.";
                    e.Result = "Failed";
                }
            }
            catch (Exception ex)
            {
                if (IsSuccessed != "Cancelled")
                {
                    exc = ex.Message;
                    e.Result = ex;
                }
            }
        }
        /// <summary>
        /// Builds a connector for the current site, uploads the source file for the current user
        /// while handing over the worker by reference, then parses the JSON reply into a DataSet
        /// with an "info" table. A missing table gives false; exceptions are rethrown to DoWork's
        /// handler.
        /// </summary>
        private bool CallUploadService()
        {
            try
            {
                FenroDorJsonConnector mobjFenroDorHttpConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string strResult = mobjFenroDorHttpConnector.UploadcomposeFile(Uploadfileordirpaths.Uploadsrcfilepath, MainFrameControl.CurrentSite.UserPrimaryID, ref mobjBackgroundWorker);
                DataSet mobjDataSet = FenroDorJsonConnector.GetDataSetFromJSON(strResult, "info");

                if (mobjDataSet != null && mobjDataSet.Tables.Contains("info"))
                {
                        // Row 0 carries the status and row 1 the id, so a "200" reply needs at
                        // least two rows; fewer rows throw, and that exception reaches DoWork's
                        // handler.
                        if (mobjDataSet.Tables["info"].Rows[0]["status"].ToString() == "200")
                        {
                            AttachmentId = mobjDataSet.Tables["info"].Rows[1]["id"].ToString();
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                  
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Runs on the UI thread. UserState must be a long[] of at least two elements: element 1
        /// becomes the bar value against the byte-count maximum and element 0 is shown as the
        /// formatted size. After a cancel, progress updates are ignored.
        /// </summary>
        void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (IsSuccessed != "Cancelled")
            {
                long[] llngarrProgressdata = e.UserState as long[];
                SetWaitingPogrssBar_single(e.ProgressPercentage);
                string strstatustext_filename = System.IO.Path.GetFileName(Uploadfileordirpaths.Uploadsrcfilepath);
                SetProgressBarStatus_Upload(strstatustext_filename, llngarrProgressdata[1],
                                                                llngarrProgressdata, Uploadfileordirpaths.DestiFoldername, TotalTimeleft);
            }
        }

        private void SetProgressBarStatus_Upload(string pstrUploadOrDownload, long pintProgressPercentage,
                                    long[] plngarrProgressdata, string Foldername, long TimeLeft)
        {
            prgBarStatus1.Value = pintProgressPercentage;
            string pstrUploadOrDownload_Percentage = string.Empty;
            string strUploadOrDownload = string.Empty;
            if (plngarrProgressdata != null)
            {
                strUploadOrDownload = Helper.GetFileSize(plngarrProgressdata[0]);
                pstrUploadOrDownload_Percentage = Helper.GetFileSize(plngarrProgressdata[1]);

            }
            txtStatus.Text = txtStatus.GetDottedPath(pstrUploadOrDownload);
            txtStatus_FileSize.Text =" - " + strUploadOrDownload;

        }
        /// <summary>
        /// Turns seconds into text: 150 gives 150/60 = 2, plus 1, so "3 Minutes Left"; 45 gives "45
        /// Seconds Left"; 0 gives an empty string. The minutes count is always rounded up by one
        /// whole minute.
        /// </summary>
        string GetTotalTimeleftString(long TotalTimeleft)
        {
            if (TotalTimeleft != 0)
            {
                if (TotalTimeleft / 60 > 0)
                {
                    long calc = TotalTimeleft / 60;
                    calc = calc + 1;
                    return calc + " Minutes Left";
                }
                else
                {
                    return ((TotalTimeleft % 60)) + " Seconds Left";
                }
            }
            return "";
        }
        /// <summary>
        /// Success needs both a null Error and a null Result and a state other than "Cancelled";
        /// any non-null Result or Error, including DoWork's "Failed" string, sets "Failed" whatever
        /// the state was. A cancelled run whose exception was swallowed keeps "Cancelled".
        /// </summary>
        void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && e.Result == null)
            {
                if (IsSuccessed != "Cancelled")
                {
                    prgBarStatus1.Value = prgBarStatus1.Maximum;
                    PB2.Visibility = Visibility.Collapsed;
                    imgClose.Visibility = Visibility.Visible;
                    IsSuccessed = "Success";
                }
            }
            else
            {
                PB2.Visibility = Visibility.Collapsed;
                imgClose.Visibility = Visibility.Visible;
                IsSuccessed = "Failed";
            }
            setSuccessorFailedStatusbar();
        }
        /// <summary>
        /// Projects the total time as elapsed × element 0 ÷ element 1, then subtracts elapsed time.
        /// With 10000 ms elapsed, element 0 = 1000 and element 1 = 250: 40000 ms total, 30000 ms
        /// left, returned as 30 seconds. Element 1 must be nonzero or the division throws.
        /// </summary>
        public long CalculateTotalFileUploadTime(long[] llngarrProgressdata_total)
        {


            TimeSpan ts = DateTime.Now.Subtract(m_operationStart_toal);

            long bytescalc = Convert.ToInt64(ts.TotalMilliseconds * llngarrProgressdata_total[0]) / llngarrProgressdata_total[1];
            long newTotalFileTimeout = Convert.ToInt64(bytescalc - ts.TotalMilliseconds);
            newTotalFileTimeout = Convert.ToInt64(ConvertMillisecondsToSeconds(newTotalFileTimeout));
            return newTotalFileTimeout;
        }
        public static double ConvertMillisecondsToSeconds(double milliseconds)
        {
            return TimeSpan.FromMilliseconds(milliseconds).TotalSeconds;
        }
        /// <summary>
        /// Each of the three end states raises UploadFileCompleted once: success turns the bar
        /// green-brushed via PBSuccess; failure shows imgerror with exc, or a fallback text, as its
        /// tooltip and uses PBFail; cancel empties the bar and paints it white.
        /// </summary>
        private void setSuccessorFailedStatusbar()
        {
            if (IsSuccessed == "Success")
            {
                prgBarStatus1.Foreground = (SolidColorBrush)this.FindResource("PBSuccess");
                imgClose.Source = Imageclose;
               
                if (UploadFileCompleted != null)
                    UploadFileCompleted(this, null);
            }
            else if (IsSuccessed == "Failed")
            {
                imgClose.Visibility = Visibility.Visible;

                prgBarStatus1.Value = prgBarStatus1.Maximum;
                PB2.Visibility = Visibility.Collapsed;
              
                imgerror.Visibility = Visibility.Visible;
                if (exc != null)
                    imgerror.ToolTip = exc.ToString();

                else
                    imgerror.ToolTip = "Unknown Error !! ";
                prgBarStatus1.Foreground = (SolidColorBrush)this.FindResource("PBFail");
                if (UploadFileCompleted != null)
                    UploadFileCompleted(this, null);
            }
            if (IsSuccessed == "Cancelled")
            {
                prgBarStatus1.Value = 0;
                prgBarStatus1.Foreground = Brushes.White;
                if (UploadFileCompleted != null)
                    UploadFileCompleted(this, null);
            }
        }
        /// <summary>
        /// The threshold is strict: 91 shows PB2 and hides the close image, while 90 keeps the
        /// close image clickable, so cancelling is only offered up to 90 percent.
        /// </summary>
        void SetWaitingPogrssBar_single(int Percentage)
        {
            if (Percentage > 90)
            {
                imgClose.Visibility = Visibility.Collapsed;
                PB2.Visibility = Visibility.Visible;
              
            }
            else
            {
                
               
                imgClose.Visibility = Visibility.Visible;
                PB2.Visibility = Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Cancelling only changes state and the image; during "Processing" it also calls
        /// CancelAsync, which just requests cancellation from the worker. CustomImageClicked is
        /// raised on every click, in any state, including after success or failure.
        /// </summary>
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsSuccessed != "Cancelled")
           {
               if (IsSuccessed == "waiting")
               {
                   IsSuccessed = "Cancelled";
                   imgClose.Source = imgCancelled;

               }
               else if (IsSuccessed == "Processing")
               {
                   IsSuccessed = "Cancelled";
                   imgClose.Source = imgCancelled;
                   mobjBackgroundWorker.CancelAsync();
               }
           }

            if (CustomImageClicked != null)
                CustomImageClicked(this, e);
        }
    }
}                                       
