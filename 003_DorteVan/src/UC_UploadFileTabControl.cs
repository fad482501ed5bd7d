/*
 * Shows a static status row for one upload entry: the constructor takes the entry, shows the file
 * name and its formatted size, and leaves the destination folder name in the tooltip.
 * IsFileorDirectory and SetFolderorFilesImage choose between a folder icon, an icon looked up from
 * the file extension and a generic file icon. No upload runs from this control.
 */
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Input;
using System.IO;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_UploadFileTabControl.xaml
    /// </summary>
    public partial class UC_UploadFileTabControl : UserControl
    {
        public UC_UploadFileTabControl()
        {
            InitializeComponent(); 
        }
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }
        MainFrame mobjMainFrameControl = null;
        BitmapImage Imageclose = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_mnuLeaveConvo_onhover.png", UriKind.Absolute);
        BitmapImage Imagedone = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Done.png", UriKind.Absolute);
        BitmapImage imgCancelled = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/upload_cancel.png", UriKind.Absolute);
        BitmapImage imgFile = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Upload_files.png", UriKind.Absolute);
        BitmapImage imgfolder = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/folder.png", UriKind.Absolute);
        BitmapImage Uploadimage = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/upload_menu.png", UriKind.Absolute);

        public UploadFilesorFolderList Uploadfileordirpaths = null;
        public UC_UploadFileTabControl(MainFrame MainFrameControl,UploadFilesorFolderList Uploadfileordirpaths)
        {
            InitializeComponent(); 
            this.MainFrameControl = MainFrameControl;
            this.Uploadfileordirpaths = Uploadfileordirpaths;
            // The order matters here: the tooltip copies the XAML-defined text plus
            // DestiFoldername before StatusbarInitialize replaces the visible text with the file
            // name, so only the tooltip keeps the destination folder.
            txtStatus.Text = txtStatus.Text + Uploadfileordirpaths.DestiFoldername;
            txtStatus.ToolTip = txtStatus.Text;
            // FileInfo.Length throws when the path is missing or is a directory, so this
            // constructor needs the path of an existing file; the length is read twice, once raw
            // and once for the formatted size.
            StatusbarInitialize(new FileInfo(Uploadfileordirpaths.Uploadsrcfilepath).Length, System.IO.Path.GetFileName(Uploadfileordirpaths.Uploadsrcfilepath), Helper.GetFileSize(new FileInfo(Uploadfileordirpaths.Uploadsrcfilepath).Length), Uploadfileordirpaths.DestiFoldername);
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Directories get the folder icon; otherwise the extension without its dot (for example
        /// "report.pdf" gives "pdf") is turned into a file name under Resources/Common, with
        /// imgFile used when Helper returns null. Any exception is logged and gives null.
        /// </summary>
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
                    BitmapImage imgsourcepath = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/" + Helper.GetFileIconFromExtension_Downloadfiles(System.IO.Path.GetExtension(Filepath).TrimStart('.'),false), UriKind.Absolute);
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
        void StatusbarInitialize(long progrsspermax, string statusText, string Totalsize, string Foldername)
        {
            imgClose.Visibility = Visibility.Visible;
            imgClose.Source = Imageclose;
            txtStatus.Text = txtStatus.GetDottedPath(statusText);
            txtStatus_FileSize.Text =" " + Totalsize;
        }
        /// <summary>
        /// Returns true only when the path's attributes include the Directory flag. A plain file
        /// gives false, and so does any failure such as a missing path (logged first), so a false
        /// result can't tell a file apart from an unreadable path.
        /// </summary>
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
                Helper.WriteToLogFile("IsFileorDirectory Ex_::" + ex.Message, LoggingLevel.Error);
            }
            return false;
        }
    }
}
