/*
 * A crash-report window that assembles a report from environment details, optional extra text and
 * an exception, shows it in text_Report, and lets the user save it, send it, relaunch the
 * application or quit. GetErrorString wraps the displayed text in a header and appends Application
 * event log errors from the last eight days. Saving and sending both use that text, and fall back
 * to the bare report when the event log cannot be read. Sending goes through SendLogToHub when the
 * main window has a current site, and through an Outlook mail draft otherwise.
 * SendLogToHub__SendLogsStatus then either closes the window or re-enables it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Diagnostics;
using SeldaTra;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for BugReportForm.xaml
    /// </summary>
    public partial class BugReportForm : Window
    {
        /// <summary>
        /// Set only by the exception constructor, and used there to build the report text.
        /// </summary>
        System.Exception exception;
       /// <summary>
       /// Stays null with the parameterless constructor, which makes sending always take the
       /// Outlook path.
       /// </summary>
       public MainWindow mMainWindow;
       /// <summary>
       /// Shared resource bundle that supplies the button colours and the application name used in
       /// titles and subjects.
       /// </summary>
       public ResourceBundle resBundle = ResourceBundle.GetInstance();

       /// <summary>
       /// Builds no report text, so text_Report keeps whatever the XAML gives it.
       /// </summary>
       public BugReportForm()
        {

            InitializeComponent();
            refreshResourceBundleUI();
            SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
            SetForOCW();
        }

       /// <summary>
       /// The report is laid out as environment info, then the optional extra text, then the
       /// exception text, each separated by CRLF. For example, extra text "X" gives env + "\r\n" +
       /// "X\r\n" + exception text.
       /// </summary>
       public BugReportForm(System.Exception ex, string strExtraBoddy = null, MainWindow mMainWindow = null)
        {
            InitializeComponent();
            this.mMainWindow = mMainWindow;
            refreshResourceBundleUI();
            string body = SeldaTra.EnvironmentInfo.EnvironmentToString() + "\r\n";
            if (!string.IsNullOrEmpty(strExtraBoddy))
            {
                body += strExtraBoddy + "\r\n";
            }
            this.exception = ex;
            body += SeldaTra.EnvironmentInfo.ExceptionToString(this.exception);
            this.text_Report.Text = body;

            SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
            // Logs the whole assembled report rather than only the exception.
            SeldaTra.GoogleAnalyticsLogger.LogException(this.text_Report.Text, true);
            // Runs last in both constructors, so its label text replaces anything set earlier.
            SetForOCW();
        }


     /// <summary>
     /// Gives the report button a fixed caption instead of one from the resource bundle.
     /// </summary>
     private void SetForOCW()
        {
            lblReportToFenroDor.Content = "Report to Office Chat";

        }



        private void grid_Relaunch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

                try
                {
                    // When the login is not remembered, both Helper refreshes are called with true
                    // before the new process starts. A null document skips them.
                    if (DocUserConfig.document != null)
                    {
                        if (!DocUserConfig.document.RemenberLoginData)
                        {
                            Helper.GetAccountPublishingConfigFile(true);
                            Helper.GetFenroDorCustomStatusList(true);
                        }
                    }

                    // Launch fenrodor with previouse User Choice data

                    string path = SeldaTra.Constants.STR_LAUNCH_APPLICATION_PATH;
                    // Starts the configured executable with no arguments. This window stays open,
                    // and failures are only written to the log file.
                    SeldaTra.Helper.StartProcess(path,string.Empty);
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("grid_Relaunch_MouseLeftButtonDown ex ::" + ex.Message);
                }
        }


        private void grid_Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // For auto-destruct accounts the default download folder is deleted before exit. A
            // null document skips the deletion.
            if (SeldaTra.DocUserConfig.document != null && SeldaTra.DocUserConfig.document.IsAutoDestructAccount)
            {
                SeldaTra.Helper.DeleteDownloadFolder(SeldaTra.Constants.STR_DEFAULT_DOWNLOAD_LOCATION);
            }
            // Ends the whole application, not just this window.
            Application.Current.Shutdown();

        }

        private void grid_Save_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;

                // Needs a non-null document. If it is null, the exception reaches the outer catch
                // and is only logged, so no save message appears.
                string strSaveLog = SeldaTra.DocUserConfig.document.downloadLocation;
                if (!Directory.Exists(strSaveLog))
                {
                    Directory.CreateDirectory(strSaveLog);
                }
                // Getting the the system log
                StringBuilder strMessageBuilder = GetErrorString();

                // GetErrorString returns null if reading the event log fails. This rebuilds the
                // same header and report without any event entries.
                if (strMessageBuilder == null)
                {
                    strMessageBuilder = new StringBuilder();
                    strMessageBuilder.AppendLine("Report");
                    strMessageBuilder.AppendLine("= = = = = =");
                    strMessageBuilder.Append(text_Report.Text);
                    strMessageBuilder.AppendLine();
                    strMessageBuilder.AppendLine();
                }

                // The writer opens in append mode, so repeated saves pile up in one CrashReport
                // file.
                try
                {
                    // writing the report
                    using (StreamWriter file = new StreamWriter(strSaveLog + "\\Office Chat_CrashReport.txt", true))
                    {
                        file.Write(strMessageBuilder.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // Retries in the default download location. If that also throws, the outer
                    // catch logs it.
                    SeldaTra.Helper.WriteToLogFile("grid_Save_MouseLeftButtonUp Ex_::" + ex.Message);
                    //try saving emergency file path.
                    using (StreamWriter file = new StreamWriter(SeldaTra.Constants.STR_DEFAULT_DOWNLOAD_LOCATION + "\\Office Chat_CrashReport.txt", true))
                    {
                        file.Write(strMessageBuilder.ToString());
                    }
                    // Makes the confirmation message name the folder that was actually written.
                    strSaveLog = SeldaTra.Constants.STR_DEFAULT_DOWNLOAD_LOCATION;

                }
                SeldaTra.ConnectorHelper.ShowMessage("Report is saved in the " + strSaveLog, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", this, "", false, false, false);
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("grid_Save_MouseLeftButtonUp" + ex.Message, SeldaTra.LoggingLevel.Error, lineNumberregex: false);
            }
        }

        private void gridReportToFenroDor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The hub upload is used only when the whole main-window chain down to CurrentSite
                // exists.
                if (mMainWindow != null && mMainWindow.MainFrameControl != null && mMainWindow.MainFrameControl.CurrentSite != null)
                {
                    // The window stays disabled until the status callback runs.
                    Pleasewait.Visibility = System.Windows.Visibility.Visible;
                    IsEnabled = false;
                    // Getting the the system log
                    StringBuilder strMessageBuilder = GetErrorString();
                    // Writes the same report to Exception.log before the upload starts.
                    CreateExceptionFile(strMessageBuilder);


                    Task.Run(new Action (() =>
                    {
                        // Removing and then adding keeps the handler subscribed at most once
                        // across repeated clicks. Removing a handler that is not subscribed does
                        // nothing.
                        SendLogToHub._SendLogsStatus -= SendLogToHub__SendLogsStatus;
                        SendLogToHub._SendLogsStatus += SendLogToHub__SendLogsStatus;
                        // Runs on a thread-pool thread, so the UI thread is not blocked while logs
                        // are gathered.
                        SendLogToHub.CreateLogs("", "", true, mMainWindow.MainFrameControl);
                    }));


                }
                else
                {
                    // Any failure to start Outlook or build the mail ends in the catch, which
                    // shows the support message.
                    Microsoft.Office.Interop.Outlook.Application outlookApp = new Microsoft.Office.Interop.Outlook.Application();
                    Microsoft.Office.Interop.Outlook.MailItem msg = null;
                    msg = outlookApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) as Microsoft.Office.Interop.Outlook.MailItem;

                    msg.To = Constants.SupportEmail;
                    // Getting the the system log
                    StringBuilder strMessageBuilder = GetErrorString();

                    // Prefers the event-log version and falls back to the plain report when
                    // GetErrorString failed.
                    if (strMessageBuilder != null)
                    {
                        msg.Body = strMessageBuilder.ToString();
                    }
                    else
                    {
                        msg.Body = text_Report.Text;
                    }

                    msg.Subject = resBundle.GetString("CommonResourceBundle", "str_dortevan") + " Crash Report";
                    // Opens the draft for the user to review; nothing is sent automatically.
                    msg.Display(System.Type.Missing);
                }
            }
            catch
            {
                // Catches everything from both branches and points the user to support instead.
                MessageBox.Show(Constants.STR_REPORT_TO_SUPPORT_MSG, "Office Chat");
            }

        }


        /// <summary>
        /// Function to create the file contains the exception while lanching
        /// </summary>
        private   void CreateExceptionFile(StringBuilder strMessageBuilder)
        {
            try
            {
                // Build-output segments are stripped from the data path. For example,
                // "C:\app\bin\Debug\" becomes "C:\app", which gives "C:\app\LOGS\Exception.log".
                string strDebugFolder = "\\bin\\Debug\\";
                string strLOGS = "\\LOGS\\";
                string strReleaseFolder = "\\bin\\Release\\";

                string exectutionFolderPath = Helper.GetBelveTecApplicationDataPath();
                exectutionFolderPath = exectutionFolderPath.Replace(strDebugFolder, string.Empty);
                exectutionFolderPath = exectutionFolderPath.Replace(strReleaseFolder, string.Empty);

                // Checking the file directory before writing on that
                if (!Directory.Exists(exectutionFolderPath + strLOGS))
                {
                    Directory.CreateDirectory(exectutionFolderPath + strLOGS);
                }
                exectutionFolderPath = exectutionFolderPath + strLOGS;
                string exceptionFile = "Exception.log";
                exectutionFolderPath = exectutionFolderPath + exceptionFile;
                // if file is already existing just deleting and createing new file
                if (File.Exists(exectutionFolderPath))
                {
                    // Deleting and recreating means the file only ever holds the latest report. A
                    // null builder leaves an empty file behind.
                    File.Delete(exectutionFolderPath);
                }
                File.Create(exectutionFolderPath).Dispose();
                if (strMessageBuilder != null)
                {
                    using (StreamWriter writer = new StreamWriter(exectutionFolderPath))
                    {
                        try
                        {
                            // Write errors are swallowed after flushing; only failures outside
                            // this inner block reach the logged catch.
                            writer.Write(strMessageBuilder.ToString());
                            writer.Flush();
                            writer.Close();
                        }
                        catch (Exception)
                        {
                            writer.Flush();
                            writer.Close();
                        }
                    }
                }
                strMessageBuilder = null;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CreateExceptionFile" + ex.Message, SeldaTra.LoggingLevel.Error, lineNumberregex: false);
            }
        }

        /// <summary>
        /// Send true closes the window; otherwise it is only re-enabled for another try. The work
        /// is queued on the MainFrame.Current task scheduler, because the callback can arrive from
        /// the background thread that raised it.
        /// </summary>
        private void SendLogToHub__SendLogsStatus(bool Send )
        {
            Task.Factory.StartNew(  new Action (()=>
            {
                if (Send)
                {
                    this.Close();
                }
                this.IsEnabled = true;
            }), CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
        }



        /// <summary>
        /// Gettting the Evailt Viewer error log
        /// </summary>
        /// <returns>Returns error log</returns>
        public StringBuilder GetErrorString()
        {
            try
            {

                // Uses the same header layout as the fallback in grid_Save_MouseLeftButtonUp, so
                // both outputs look alike.
                StringBuilder strMessageBuilder = new StringBuilder();
                strMessageBuilder.AppendLine("Report");
                strMessageBuilder.AppendLine("= = = = = =");
                strMessageBuilder.Append(text_Report.Text);
                strMessageBuilder.AppendLine();
                strMessageBuilder.AppendLine();
                // Reads the Windows Application log. Access or read errors drop to the catch and
                // make the method return null.
                EventLog myLog = new EventLog("Application");
                // Report error detail of past 8 days only.
                DateTime past8Days = DateTime.Now.AddDays(-8);

                foreach (EventLogEntry entry in myLog.Entries)
                {
                    // Only Error entries pass; warnings and information entries are skipped, even
                    // though every entry in the log is enumerated.
                    if (entry.EntryType == EventLogEntryType.Error && entry.TimeGenerated >= past8Days)
                    {
                        strMessageBuilder.AppendLine("Event  TimeGenerated: " + entry.TimeGenerated);
                        strMessageBuilder.AppendLine("Event  Site: " + entry.Site);
                        strMessageBuilder.AppendLine("Event MachineName : " + entry.MachineName);
                        strMessageBuilder.AppendLine("Event UserName : " + entry.UserName);
                        strMessageBuilder.AppendLine("Event Source : " + entry.Source);
                        strMessageBuilder.AppendLine("Event Category : " + entry.Category);
                        strMessageBuilder.AppendLine("Event Message : " + entry.Message);
                        strMessageBuilder.AppendLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                    }
                }

                return strMessageBuilder;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetErrorString" + ex.Message, SeldaTra.LoggingLevel.Error, lineNumberregex: false);
            }
            // Null tells callers that the event log part failed, so they use the bare report text.
            return null;
        }

        /// <summary>
        /// Applies one colour resource to four grids. It must run after InitializeComponent,
        /// because the named grids exist only after that call.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            gridReportToFenroDor.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            grdLable.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            grid_Save.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            grid_Relaunch.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }
    }
}
