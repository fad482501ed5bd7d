/*
 * A WPF window that requests a password reset for an email address. Submit checks the address and
 * the main frame's network flag, then starts ForgotPassword asynchronously through a delegate, so
 * the connector call runs off the UI thread and its JSON result is marshalled back through the
 * Dispatcher. The reply either lists domain URLs, shown as radio buttons whose checked one sets
 * domainURL for the next submit, or carries a success or error message. domainURL is the state
 * shared between these steps: while it is empty the default domain constant is used, and typing in
 * the email box clears it along with the list.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using SeldaTra;
using System.Windows.Threading;

namespace DorteVan
{
    public partial class Forgot_Password : Window
    {
        public DispatcherTimer ShowAnimationTimer;

        MainFrame _mainFrameControl = null;
        FenroDorJsonConnector _lobjConnector = null;

        /// <summary>
        /// Domain picked from the radio-button list. It is empty until the server returns a list,
        /// and ClearDomianURLS resets it to empty, in which case submit falls back to
        /// Constants.OC_DEFAULT_DOMAINURL.
        /// </summary>
        private string domainURL = string.Empty;

        /// <summary>
        /// Keeps the main frame for its network flag and for prefilling the email on load, and logs
        /// the screen under the class name, "Forgot_Password".
        /// </summary>
        public Forgot_Password(MainFrame mainFrameControl)
        {
        	this.InitializeComponent();

            _mainFrameControl = mainFrameControl;
            txtEmail.Focus();

            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            Boolean lblnNetworkAvailability = _mainFrameControl.isNetworkAvailable;

            // Whitespace-only text passes this test, but Trim turns it into "", which then fails
            // the pattern and gets the "valid Email ID" message.
            if (txtEmail.Text != string.Empty && txtEmail.Text.Length > 0)
            {
                if (Regex.IsMatch(txtEmail.Text.Trim(), @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$"))
                {
                    if (lblnNetworkAvailability)
                    {
                        // Hiding submit while the request runs also blocks Enter, because
                        // Window_KeyDown only submits when the button is visible. This stops a
                        // second request starting before the first finishes.
                        ProgressBar.Visibility = Visibility.Visible;
                        btnSubmit.Visibility = Visibility.Hidden;
                        DoWorkOneArgDelegate _lobjDelegate = new DoWorkOneArgDelegate(ForgotPassword);

                        // An empty domainURL means no domain has been chosen from a
                        // server-supplied list, so the default domain is used.
                        if (domainURL == string.Empty)
                        {
                            _lobjDelegate.BeginInvoke(txtEmail.Text.Trim(), Constants.OC_DEFAULT_DOMAINURL, null, null);
                        }
                        else
                        {
                            _lobjDelegate.BeginInvoke(txtEmail.Text.Trim(), domainURL, null, null);
                        }
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("No network available!!! Try again.", "Office Chat", "OK", "Error", this);
                    }
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please enter your valid Email ID.", "Office Chat", "OK", "Error", this);
                }
            }
            else
            {
                ConnectorHelper.ShowMessage("Please enter your email ID.", "Office Chat", "OK", "Error", this);
            }
        }

        /// <summary>
        /// Request a password reset for the given email at the given domain
        /// </summary>
        /// <param name="email">Email ID of the user</param>
        /// <param name="domainUrl">Domain URL to send the request to</param>
        private void ForgotPassword(string email, string domainUrl)
        {
            // Runs on a worker thread, so every UI change below goes through the Dispatcher. A
            // blank domain leaves the connector null, and only the generic error is shown.
            FenroDorJsonConnector loConnector = null;

            var stringDomainUrl = domainUrl.Trim();

            if(stringDomainUrl != string.Empty)
                loConnector = new FenroDorJsonConnector(stringDomainUrl);
            else
            {
                ShowError();
            }


            if(loConnector != null)
            {
                var pstrResponse = loConnector.ForgotPassword("", email.Trim());
                // A null or empty reply is treated as a failure and gets the generic error.
                if (!string.IsNullOrEmpty(pstrResponse))
                {
                    UpdateUiDelegate lobjDelegate = null;
                    // Invoke is synchronous, so the worker waits while the JSON is parsed and the
                    // UI is updated on the UI thread.
                    this.Dispatcher.Invoke(lobjDelegate = delegate
                    {
                        DataSet dataSet = loConnector.GetDataSetFromJSON(pstrResponse);
                        DataTable dataTableResponse = dataSet.Tables["ms_response"];
                        DataTable dataTableDomainURL = dataSet.Tables["domain_url"];


                        // A domain_url table takes precedence over the other tables. It fills the
                        // radio list and restores submit, so the user can resubmit with the chosen
                        // domain.
                        if (dataTableDomainURL != null)
                        {
                            ShowAllDomainURL(dataTableDomainURL);
                            ProgressBar.Visibility = Visibility.Hidden;
                            btnSubmit.Visibility = Visibility.Visible;
                            return;
                        }
                        else if (dataTableResponse != null)
                        {
                            // On success, reads the first row's message and switches to the
                            // message view. The domain list and submit are hidden, Close is shown,
                            // the radio buttons are removed, and the event is logged.
                            DataTable dataTableSuccess = dataSet.Tables["success"];
                            if (dataTableSuccess.Columns.Contains("message"))
                            {
                                string strMessage = dataTableSuccess.Rows[0]["message"].ToString();
                                griddomainURLS.Visibility = Visibility.Hidden;
                                ProgressBar.Visibility = Visibility.Hidden;
                                txtMessage.Text = strMessage;
                                gridMessage.Visibility = Visibility.Visible;
                                btnSubmit.Visibility = Visibility.Hidden;
                                btnClose.Visibility = Visibility.Visible;
                                gridDomains.Children.Clear();
                                GoogleAnalyticsLogger.LogEvent("Account Management", "Forgot Password", "Success : " + strMessage);
                            }
                            else
                            {
                                ShowError();
                            }
                        }
                        else
                        {
                            // An ms_errors table with an error message passes the server's text to
                            // ShowError.
                            dataTableResponse = dataSet.Tables["ms_errors"];
                            if (dataTableResponse != null)
                            {
                                DataTable dataTableError = dataSet.Tables["error"];
                                if (dataTableError != null && dataTableError.Columns.Contains("message"))
                                {
                                    string pstrError = dataTableError.Rows[0]["message"].ToString();
                                    ShowError(pstrError);
                                }
                            }
                            else
                            {
                                // A reply with none of the known tables gets the generic error.
                                ShowError();
                            }
                        }
                    });
                }
                else
                {
                    ShowError();
                }
            }

        }


        /// <summary>
        /// Add domain urls to the stackpanel
        /// </summary>
        private void ShowAllDomainURL(DataTable dataTableDomainURL)
        {
            try
            {
                // Select with no filter returns every row. Each row becomes one radio button whose
                // TextBlock holds domain_url_Text.
                var rows = dataTableDomainURL.Select();

                RadioButton radioButton;
                TextBlock textBlock;


                foreach (var row in rows)
                {
                    radioButton = new RadioButton();
                    textBlock = new TextBlock();
                    textBlock.Text = row["domain_url_Text"].ToString();

                    radioButton.Content = textBlock;
                    radioButton.Style = (Style)FindResource("RadioButtonStyle");

                    // rButton_Checked copies the button's text into domainURL.
                    radioButton.Checked += new RoutedEventHandler(rButton_Checked);
                    gridDomains.Children.Add(radioButton);
                }

                // Checking the first button raises Checked, so domainURL holds the first domain
                // before the user clicks anything. An empty table makes this index throw, and the
                // catch logs it while the list stays hidden.
                var defaultRadioButton = (RadioButton)gridDomains.Children[0];
                defaultRadioButton.IsChecked = true;

                // Three or fewer domains are shown without a border or margin. Four or more get a
                // one-pixel border and a 5,3 margin.
                if (gridDomains.Children.Count < 4)
                {
                    borderDomainURLS.BorderThickness = new Thickness(0);
                    gridDomains.Margin = new Thickness(0);

                }
                else
                {
                    borderDomainURLS.BorderThickness = new Thickness(1);
                    gridDomains.Margin = new Thickness(5, 3, 5, 3);
                }

                griddomainURLS.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ShowAllDomainURL" + ex.Message);
            }
        }

        private void rButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton radioButton = sender as RadioButton;

                if (radioButton != null)
                {
                    // Buttons that share the same parent act as one group, so the last one checked
                    // decides domainURL.
                    if (radioButton.IsChecked == true)
                    {
                        // The cast relies on ShowAllDomainURL having set each button's Content to
                        // a TextBlock.
                        var txtBlock = (TextBlock)radioButton.Content;
                        if (txtBlock != null)
                        {
                            domainURL = txtBlock.Text;
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login rButton_Checked" + ex.Message);
            }
        }

        private void ShowError(string pstrMessage = null)
        {
            // Uses BeginInvoke so it can be called from the worker thread or the UI thread. It
            // restores submit, hides progress and shows the message. A null message becomes
            // Constants.UNEXPECTED_ERROR_MESSAGE, and both cases are logged with a "Failed :"
            // prefix.
            this.Dispatcher.BeginInvoke((UpdateUiDelegate)delegate
            {
                btnSubmit.Visibility = Visibility.Visible;
                ProgressBar.Visibility = Visibility.Hidden;

                if (pstrMessage != null)
                {
                    ConnectorHelper.ShowMessage(pstrMessage, "Office Chat",
                        "OK", "Error", this);
                    GoogleAnalyticsLogger.LogEvent("Account Management", "Forgot Password", "Failed : " + pstrMessage);
                }
                else
                {
                    ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "Office Chat",
                        "OK", "Error", this);
                    GoogleAnalyticsLogger.LogEvent("Account Management", "Forgot Password", "Failed : Error");

                }

            });
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter submits only while submit is visible. That excludes the time a request is
            // running and the time after a success, when Close has replaced submit.
            if (e.Key == Key.Return && btnSubmit.Visibility == Visibility.Visible)
            {
                // btnSubmit_Click never reads its sender or args, so nulls are passed.
                btnSubmit_Click(null, null);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_mainFrameControl != null)
            {
                // Prefills the trimmed email from the login screen's email box.
                txtEmail.Text = _mainFrameControl.loginUserControl.oC_UC_Login.oCLogin.txtboxEmailId.Text.Trim();
            }
        }

        private delegate void DoWorkOneArgDelegate(string email, string domainUrl);
        private delegate void UpdateUiDelegate();

        private void txtEmail_KeyUp(object sender, KeyEventArgs e)
        {
            // Any key released while the domain list is showing discards the list and the chosen
            // domain. A changed email then goes to the default domain again.
            if (griddomainURLS.Visibility == Visibility.Visible)
            {
                ClearDomianURLS();
            }

        }


        private void ClearDomianURLS()
        {
            try
            {
                // Hides the list, resets domainURL to empty so the next submit uses the default
                // domain, and removes the radio buttons.
                griddomainURLS.Visibility = Visibility.Hidden;
                domainURL = string.Empty;
                gridDomains.Children.Clear();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ClearDomianURLS" + ex.Message);
            }
        }


    }
}
