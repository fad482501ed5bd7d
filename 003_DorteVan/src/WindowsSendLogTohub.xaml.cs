/*
 * A WPF window collects a message and an email address and passes them to a sender through the
 * static _SendLogs event. The first constructor fills the editor with given text and a known
 * email. The support constructor hides the log panel, shows a placeholder and attaches
 * SendLogToHub's handler to _SendLogs. Send checks the input, appends the email and, in support
 * mode, environment details, then raises the event with the window disabled and a wait notice
 * shown. SendLogToHub._SendLogsStatus reports back to re-enable the window and, on success, swap
 * the inputs for a success panel.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using SeldaTra;
using System;
using System.Threading.Tasks;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for WindowsSendLogTohub.xaml
    /// </summary>

    public partial class WindowsSendLogTohub : Window
    {
        string strBody;
        /// <summary>
        /// False unless the support constructor ran; forwarded with every send, and Window_Loaded
        /// uses it to decide whether to place the caret after prefilled text.
        /// </summary>
        bool Support;
        /// <summary>
        /// Static, so handlers attached here outlive any single window and serve every instance.
        /// </summary>
        public static event SendLogs _SendLogs;

        /// <summary>
        /// Set only by the support constructor; while null, SendLogs_Click appends no environment
        /// details.
        /// </summary>
        MainFrame MainFrameControl;

        public WindowsSendLogTohub(string strBody, string email)
        {
            InitializeComponent();
            this.strBody = strBody;
            Paragraph para = new Paragraph();
            Run run = new Run();
            run.Text = strBody;
            run.BaselineAlignment = BaselineAlignment.Center;
            para.Inlines.Add(run);

            txtBody.Document = new FlowDocument(para);

            SendLogToHub._SendLogsStatus -= SendLogToHub__SendLogsStatus;
            SendLogToHub._SendLogsStatus += SendLogToHub__SendLogsStatus;

            gridEmail.Visibility = Visibility.Visible;
            if (!String.IsNullOrEmpty(email))
            {
                // A black foreground marks this as real text, so txtEmail_KeyDown will not clear
                // it as a placeholder.
                txtEmail.Text = email;
                txtEmail.Foreground = Brushes.Black;
            }
            SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }
        public WindowsSendLogTohub(bool Support, MainFrame MainFrameControl)
        {
            InitializeComponent();
            this.MainFrameControl = MainFrameControl;
            this.Support = Support;
            this.stcLogs.Visibility = Visibility.Collapsed;
            this.txtPlaceholder.Visibility = Visibility.Visible;
            this.txtBody.Height = 150;
            this.Send.Content = "Send";
            this.Title = "Contact Office Chat Support";

            // The handler is a static method, so removing it before adding keeps one subscription
            // however many support windows are opened.
            _SendLogs -= SendLogToHub.WindowsSendLogTohub__SendLogs;
            _SendLogs += SendLogToHub.WindowsSendLogTohub__SendLogs;
            SendLogToHub._SendLogsStatus -= SendLogToHub__SendLogsStatus;
            SendLogToHub._SendLogsStatus += SendLogToHub__SendLogsStatus;
            SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        /// <summary>
        /// Queued on the MainFrame.Current scheduler so the controls are touched from that
        /// scheduler's thread. A false result only re-enables the window and hides the wait notice,
        /// leaving the inputs in place for another try.
        /// </summary>
        private void SendLogToHub__SendLogsStatus(bool send)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    this.txtpleasewait.Visibility = Visibility.Collapsed;
                    this.IsEnabled = true;

                    if (send)
                    {
                        this.stcSuccess.Visibility = Visibility.Visible;
                        this.txtPlaceholder.Visibility = Visibility.Collapsed;
                        this.txtBody.Visibility = Visibility.Collapsed;
                        this.stcLogs.Visibility = Visibility.Collapsed;
                        this.Send.Visibility = Visibility.Collapsed;
                        this.txtpleasewait.Visibility = Visibility.Collapsed;
                        this.gridEmail.Visibility = Visibility.Collapsed;
                        gridEmail.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    Error();

                }
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
        }

        private void SendLogs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window stays disabled while a send is pending; each early exit below
                // re-enables it, and otherwise the status callback does.
                this.IsEnabled = false;

                TextRange tr = new TextRange(txtBody.Document.ContentStart, txtBody.Document.ContentEnd);

                if (tr.Text.Length > 0)
                {
                    // ValidEmail shows its own message and re-enables the window on failure, so
                    // there is no else branch here.
                    if (ValidEmail(txtEmail.Text))
                    {
                        if (_SendLogs != null)
                        {
                            this.txtpleasewait.Visibility = Visibility.Visible;
                            string strBody = tr.Text;
                            strBody = strBody + txtEmail.Text;

                            // Failures while reading environment details are swallowed, so the
                            // message is still sent without them.
                            try
                            {
                                if (MainFrameControl != null)
                                {
                                    string domainURL = MainFrameControl.loginUserControl.txtDomainURL.Text;
                                    string loginID = MainFrameControl.loginUserControl.txtLoginID.Text;
                                    strBody = strBody + MainFrameControl.getEnvironmentVariableValue(domainURL, loginID);
                                }
                            }
                            catch
                            {
                            }

                            _SendLogs(true, strBody, Support);
                        }
                        else
                        {
                            Error();
                            this.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    SeldaTra.ConnectorHelper.ShowMessage("Empty query, Please try again.", "OfficeChat", "OK", "Error", this, "", false, false, false);
                    this.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Error();
                this.txtpleasewait.Visibility = Visibility.Collapsed;
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Rejects input by showing a message box and re-enabling the window before returning
        /// false. A null argument throws at Length and is caught, so it returns false with no
        /// message.
        /// </summary>
        private bool ValidEmail(string email)
        {
            try
            {

                Regex regex = new Regex(@"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
                if (email.Length > 0 && regex.IsMatch(email))
                {
                    return true;
                }
                else
                {
                    SeldaTra.ConnectorHelper.ShowMessage("Please enter your valid Email ID.", "Office Chat", "OK", "Error", this, "", false, false, false);
                    this.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        private void Error()
        {
            SeldaTra.ConnectorHelper.ShowMessage("Unable to upload logs. Please try again.", "OfficeChat", "OK", "Error", this, "", false, false, false);
        }

        /// <summary>
        /// In prefilled mode, a line break is appended and the caret moved to the end so the user
        /// types below the supplied text.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Support)
                {
                    txtBody.AppendText("\r\n");
                    txtBody.CaretPosition = txtBody.Document.ContentEnd;
                    txtBody.ScrollToEnd();
                }
                txtBody.Focus();
            }
            catch
            {
                Error();
            }
        }
        
        public delegate void SendLogs(bool Send, string body, bool Support);

        /// <summary>
        /// The hover colour is black and it reverts to white on leave.
        /// </summary>
        private void Send_MouseEnter(object sender, MouseEventArgs e)
        {
            Send.Foreground = Brushes.Black;
        }
        private void Send_MouseLeave(object sender, MouseEventArgs e)
        {
            Send.Foreground = Brushes.White;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clicking the email box reuses the key handler, so a click also clears the placeholder.
        /// </summary>
        private void txtEmail_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            txtEmail_KeyDown(null, null);
        }

        private void txtEmail_KeyDown(object sender, KeyEventArgs e)
        {
            // A gray foreground marks placeholder text, which the first key or click clears before
            // switching to black.
            if(txtEmail.Foreground == Brushes.Gray)
            {
                txtEmail.Text = "";
                txtEmail.Foreground = Brushes.Black;
            }
        }
    }
}
