/*
 * Content for a taskbar balloon or popup that shows one file's upload progress. The constructor
 * themes the borders, writes the file name into the message, and sizes the progress bar to the
 * file's length in bytes. The uploader then pushes values through SetProgressBarStatus_Upload.
 * Closing goes through CloseTaskIcon. It prefers the taskbar icon that hosts this control as its
 * balloon and falls back to the taskbarIcon_local field, which callers assign.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SeldaTra;
using System.Windows.Media;
using System.IO;
using Hardcodet.Wpf.TaskbarNotification;
namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_PopupUploadPogress.xaml
    /// </summary>
    public partial class UC_PopupUploadPogress : UserControl
    {
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        public static readonly DependencyProperty BalloonTextProperty = DependencyProperty.Register("BalloonText", typeof(string), typeof(UC_PopupUploadPogress), new FrameworkPropertyMetadata(""));
        public string BalloonText
        {
            get { return (string)GetValue(BalloonTextProperty); }
            set { SetValue(BalloonTextProperty, value); }
        }

        MainFrame MainFrameControl;
       
        public TaskbarIcon taskbarIcon_local;
        public Popup popup;

        public UC_PopupUploadPogress(MainFrame MainFrameControl, string path)
        {
            this.InitializeComponent();

            // Themes the borders before anything else, so the popup never appears with default
            // border colors.
            refreshResourceBundleUI();
            
            rtbNotificationBody.Text = "Uploading document (" + System.IO.Path.GetFileName(path) + ") to OfficeChat";
            // The file must exist when the popup is built, since reading its length throws
            // otherwise. The bar's range becomes 0 to the size in bytes.
            fileStatusBar.prgBarStatus1.Maximum = new System.IO.FileInfo(path).Length;
            // The brush key must resolve from this control's resources or those of an ancestor or
            // the application, or FindResource throws.
            fileStatusBar.prgBarStatus1.Foreground = (SolidColorBrush)this.FindResource("PBInProgress");

            this.MainFrameControl = MainFrameControl;
            TaskbarIcon.AddBalloonClosingHandler(this, this.OnBalloonClosing);

        }

        void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
        }

        void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseTaskIcon();
        }

        public void CloseTaskIcon()
        {
            try
            {
                // Finds the TaskbarIcon that displays this control as a balloon, if any. It
                // returns null when the control is hosted some other way, such as in a popup
                // opened directly.
                TaskbarIcon taskIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                if (taskIcon != null)
                {
                    // Closes the balloon only when one is actually shown.
                    if (taskIcon.CustomBalloon != null)
                    {
                        taskIcon.CloseBalloon();
                    }
                }
                else
                {
                    // Falls back to the icon stored by the caller when no hosting taskbar icon is
                    // found.
                    if (taskbarIcon_local.CustomBalloon != null)
                    {
                        taskbarIcon_local.CloseBalloon();
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("CloseTaskIcon ex_ " + Ex.Message);
            }
        }

        public void SetProgressBarStatus_Upload(long pintProgressPercentage)
        {
            // The value is on the bar's byte scale. For a 2,000-byte file, a value of 1,000 shows
            // the bar half full.
            fileStatusBar.prgBarStatus1.Value = pintProgressPercentage;
        }

        void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // Closes the hosting Popup only when the control's parent is one. A null parent is
            // left alone.
            Popup pp = (Popup)this.Parent;
            if (pp != null)
                pp.IsOpen = false;
        }

        /// <summary>
        /// To update UI to as per new theme settings
        /// </summary>
        public void refreshResourceBundleUI()
        {
            // Both borders read the same theme key, so calling this again after a theme change
            // recolors them together.
            brdPopupUpload.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            brdCancel.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }
    }
}
