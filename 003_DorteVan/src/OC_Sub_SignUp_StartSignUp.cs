/*
 * Drives sign-up for an email address on behalf of an OC_SignUp screen. StartSignUp blocks the UI
 * and starts a domain availability check on a thread-pool thread through a delegate's BeginInvoke.
 * The server's JSON reply becomes a DataSet and is handed back to the UI thread through the main
 * frame's Dispatcher. There its ms_response table decides whether to list existing accounts, open
 * the customize view, create a domain or ask for admin approval. Domain creation repeats the same
 * background-then-dispatcher pattern and ends in the password screen or the domain-taken view,
 * with the email and domain name kept in fields between steps.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace DorteVan
{
    public class OC_Sub_SignUp_StartSignUp
    {
        /// <summary>
        /// Screen that owns this helper; every UI change, network check and message shown goes
        /// through it.
        /// </summary>
        OC_SignUp oC_SignUp;
        public string emailId { get; set; }
        public string domainURL { get; set; }
        /// <summary>
        /// Filled from the availability reply's domain_name. When it is not empty,
        /// RetriveData_DomainCreate uses it in place of the key that the create reply returns.
        /// </summary>
        public string domainName = string.Empty;

        public OC_Sub_SignUp_StartSignUp(OC_SignUp oC_SignUp)
        {
            this.oC_SignUp = oC_SignUp;
        }

        /// <summary>
        /// Returns at once. The result arrives later on the UI thread, and the UI stays blocked
        /// until one of the later steps unblocks it.
        /// </summary>
        public void StartSignUp(string emailId)
        {
            try
            {
                oC_SignUp.BlockUI();
                CheckDomainAvailability(emailId);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp StartSignUp Ex_" + ex.Message, LoggingLevel.Error);
            }
        }
        #region DomainAvailabilityCheck
        private void CheckDomainAvailability(string emailId)
        {
            try
            {
                // Stored before the background call because AfterDomainAvailability,
                // AfterRequestTo_Join_Admin and CreateAccount read this property instead of taking
                // the email as a parameter.
                this.emailId = emailId;
                SignUpDelegate signUpDelegate = StartAvailabilityCheck;
                // No callback or state is passed, so the outcome is delivered only through the
                // dispatcher calls inside StartAvailabilityCheck.
                signUpDelegate.BeginInvoke(emailId, string.Empty, null, null);
            }
            catch (Exception ex)
            {
                oC_SignUp.UnBlockUI();
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp CheckDomainAvailability" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Runs off the UI thread. When Network() returns false, the method returns without any
        /// further call.
        /// </summary>
        private void StartAvailabilityCheck(string emailId, string domainKey)
        {
            try
            {
                if (oC_SignUp.Network())
                {
                    FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(Constants.OC_DEFAULT_DOMAINURL);
                    fenroDorJsonConnector.FormName = "AddAccount";
                    // The check always goes to Constants.OC_DEFAULT_DOMAINURL. An empty response
                    // string is handled as a failure: the UI is unblocked and a generic error is
                    // shown.
                    string jsonResponse = fenroDorJsonConnector.CheckDomainAvailability(emailId, "false");
                    if (jsonResponse != string.Empty)
                    {
                        DataSet dsJSON = new DataSet();
                        dsJSON = fenroDorJsonConnector.GetDataSetFromJSON(jsonResponse);
                        RetriveData_DomainAvailabilityCheck(dsJSON);
                    }
                    else
                    {
                        oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(oC_SignUp.UnBlockUI));
                        oC_SignUp.GenericErrorMessage();
                    }

                }
            }
            catch (Exception ex)
            {
                oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(oC_SignUp.UnBlockUI));
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp StartAvailabilityCheck" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// On the UI thread, reads the first ms_response row's domain_url, success_type and
        /// domain_key and passes them on. A DataSet without an ms_response table leads to no call
        /// at all.
        /// </summary>
        private void RetriveData_AfterRequestTo_Join_Admin(DataSet ldtUserDetails)
        {
            oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    if (ldtUserDetails != null)
                    {
                        if (ldtUserDetails.Tables.Contains("ms_response"))
                        {
                            oC_SignUp.UnBlockUI();
                            DataTable dt = ldtUserDetails.Tables["ms_response"];
                            string domainURL = dt.Rows[0]["domain_url"].ToString();
                            string moderated = dt.Rows[0]["success_type"].ToString();
                            string domainKey = dt.Rows[0]["domain_key"].ToString();
                            // domain_key is passed as the domainName argument.
                            AfterRequestTo_Join_Admin(domainURL, moderated, domainKey);

                        }
                    }
                    else
                    {
                        oC_SignUp.GenericErrorMessage();
                    }

                }
                catch (Exception ex)
                {
                    oC_SignUp.UnBlockUI();
                    Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp RetriveData_After_DomainAvailabilityCheck" + ex.Message, LoggingLevel.Error);
                }
            }));
        }

        private void AfterRequestTo_Join_Admin(string domainURL, string moderated, string domainName)
        {
            try
            {
                // A success_type of P, in any letter case, leads to the admin-approval screen. Any
                // other value opens the password screen with true as the last argument, whereas
                // AfterDomainCreate passes false.
                if (moderated.ToUpper().Equals("P"))
                {
                    oC_SignUp.ShowAfterSendRequest_AdminApprove(domainURL, domainName, emailId);
                    GoogleAnalyticsLogger.LogEvent("Account Management", "Sign up", "Success AdminApprove");
                }
                else
                {
                    oC_SignUp.ShowEnterPassword(domainName, domainURL, emailId, true);
                    GoogleAnalyticsLogger.LogEvent("Account Management", "Sign up", "Success Join");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp AfterDomainAvailability" + ex.Message, LoggingLevel.Error);
            }
        }

        private void RetriveData_DomainAvailabilityCheck(DataSet ldtUserDetails)
        {
            // Dispatcher.Invoke runs the body on the UI thread and holds the background caller
            // until it finishes. Only the first row of ms_response is read; an empty table throws
            // on Rows[0] and reaches the catch, which unblocks the UI.
            oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    if (ldtUserDetails != null)
                    {
                        if (ldtUserDetails.Tables.Contains("ms_response"))
                        {
                            DataTable dt = ldtUserDetails.Tables["ms_response"];

                            // Convert.ToBoolean on a string accepts only True or False in any
                            // case, ignoring surrounding spaces. Other text, such as "1" or an
                            // empty string, throws and ends in the catch.
                            bool domainAvailable = Convert.ToBoolean(dt.Rows[0]["available"].ToString());
                            string moderated = dt.Rows[0]["privacy"].ToString();
                            bool public_domain = Convert.ToBoolean(dt.Rows[0]["public_domain"].ToString());
                            // Kept in the field so that the later create step can prefer it over
                            // the key returned by the server.
                            domainName = dt.Rows[0]["domain_name"].ToString();
                            List<string> domainURLS = new List<string>();

                            // This column is optional; when it is present, its text is handed to
                            // oC_SignUp.JoinDomain unchanged.
                            if (dt.Columns.Contains("possible_domain_urls"))
                            {
                                oC_SignUp.JoinDomain = dt.Rows[0]["possible_domain_urls"].ToString();
                            }

                            // Existing accounts arrive in one of two shapes: a separate
                            // domain_urls table with one URL per row in its domain_urls_Text
                            // column, or a comma-separated domain_urls column on the response row.
                            // Either shape leads to UserAlreadyExist. Only when neither is present
                            // does the flow go on to AfterDomainAvailability.
                            if (ldtUserDetails.Tables.Contains("domain_urls"))
                            {
                                DataTable dt1 = ldtUserDetails.Tables["domain_urls"];
                                if (dt1 != null)
                                {
                                    oC_SignUp.UnBlockUI();
                                    System.Data.DataRow[] dr = dt1.Select();
                                    foreach (DataRow drDr in dr)
                                    {
                                        domainURLS.Add(drDr["domain_urls_Text"].ToString());
                                    }
                                    UserAlreadyExist(domainURLS, emailId, domainName);
                                }
                                else
                                {
                                    AfterDomainAvailability(domainAvailable, moderated, domainName, public_domain, ldtUserDetails);
                                }
                            }
                            else if (dt.Columns.Contains("domain_urls"))
                            {
                                oC_SignUp.UnBlockUI();
                                // Example: "url1,url2" gives two entries. Nothing is trimmed, so a
                                // space after a comma stays at the start of the next URL.
                                string[] domainUrls = dt.Rows[0]["domain_urls"].ToString().Split(',');
                                foreach (string tempDomainURL in domainUrls)
                                {
                                    domainURLS.Add(tempDomainURL);
                                }
                                UserAlreadyExist(domainURLS, emailId, domainName);
                            }
                            else
                            {
                                AfterDomainAvailability(domainAvailable, moderated, domainName, public_domain, ldtUserDetails);
                            }
                            // Runs after the chosen branch has returned, so DomainDetails is set
                            // only after that branch's screen call has finished.
                            CheckDomainDetail(ldtUserDetails);
                        }
                        else
                        {
                            oC_SignUp.UnBlockUI();
                            oC_SignUp.GenericErrorMessage();
                        }
                    }
                    else
                    {
                        oC_SignUp.UnBlockUI();
                        oC_SignUp.GenericErrorMessage();
                    }
                }
                catch (Exception ex)
                {
                    oC_SignUp.UnBlockUI();
                    Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp RetriveData_After_DomainAvailabilityCheck" + ex.Message, LoggingLevel.Error);
                }
            }));
        }

        /// <summary>
        /// Leaves DomainDetails unchanged when the reply has no domain table.
        /// </summary>
        private void CheckDomainDetail(DataSet ldtUserDetails)
        {
            try
            {
                if (ldtUserDetails.Tables.Contains("domain"))
                {
                    DataTable dt1 = ldtUserDetails.Tables["domain"];
                    oC_SignUp.DomainDetails = dt1;
                }
            }
            catch (Exception ex)
            {
                oC_SignUp.UnBlockUI();
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp CheckDomainDetail" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// The caller has already unblocked the UI before this shows the existing account URLs and
        /// logs the analytics event.
        /// </summary>
        private void UserAlreadyExist(List<string> domainURLS, string emailId, string domainName)
        {
            try
            {
                oC_SignUp.ShowUserAlreadyExist(domainURLS, emailId, domainName);
                GoogleAnalyticsLogger.LogEvent("Account Management", "Signup Events", "UserAlreadyExist");
            }
            catch (Exception ex)
            {
                oC_SignUp.UnBlockUI();
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp UserAlreadyExist" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Decides by precedence. public_domain wins, so a public domain goes to the customize
        /// handler even when available is true. An available domain is created without unblocking,
        /// so the UI stays blocked through CreateAccount. Otherwise the admin-request screen is
        /// shown with the first row's admin value from the domain table, or "Admin" when there is
        /// no domain table.
        /// </summary>
        private void AfterDomainAvailability(bool domainAvailable, string moderated, string domainName, bool public_domain, DataSet ldtUserDetails)
        {
            try
            {
                if (public_domain)
                {
                    oC_SignUp.UnBlockUI();
                    oC_SignUp.domainKey = domainName;
                    oC_SignUp.emailID = emailId;
                    // The click handler is called directly with null sender and arguments, after
                    // domainKey and emailID have been set on oC_SignUp.
                    oC_SignUp.btnCustomize_Click(null, null);
                }
                else if (domainAvailable)
                {
                    CreateAccount(domainName);
                }
                else
                {
                    oC_SignUp.UnBlockUI();
                    string adminName = "Admin";
                    if (ldtUserDetails.Tables.Contains("domain"))
                    {
                        DataTable dt1 = ldtUserDetails.Tables["domain"];
                        if (dt1 != null)
                        {
                            // An empty domain table throws here; the catch below logs it and
                            // nothing further is shown.
                            adminName = dt1.Rows[0]["admin"].ToString();
                        }
                    }
                    ShowAdminRequest(domainName, adminName);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp AfterDomainAvailability" + ex.Message, LoggingLevel.Error);
            }
        }

        private void ShowDomainAvailable(string domainName)
        {
            try
            {
                oC_SignUp.ShowDomainAvailable(domainName);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp ShowDomainAvailable" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Wraps the screen call so that a failure is logged instead of reaching
        /// AfterDomainAvailability.
        /// </summary>
        private void ShowAdminRequest(string domainName, string adminName)
        {
            try
            {
                oC_SignUp.ShowomainAlreadyExist_AdminApprove(domainName, adminName);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp ShowAdminRequest" + ex.Message, LoggingLevel.Error);
            }
        }

        private void ShowJoinMeCustomizeRequest(string domainName)
        {
            try
            {
                oC_SignUp.ShowomainAlreadyExist_CustomizeRequest(domainName);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp ShowAdminRequest" + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion DomainAvailabilityCheck

        #region DomainAvailabilityCreate

        /// <summary>
        /// AfterDomainAvailability passes the domain name from the availability reply as this URL.
        /// The URL is stored in domainURL, and StartCreatingAccount is started on a thread-pool
        /// thread with the stored emailId.
        /// </summary>
        public void CreateAccount(string domainURL)
        {
            try
            {
                this.domainURL = domainURL;
                CreateDomainDelegate createDomainDelegate = StartCreatingAccount;
                createDomainDelegate.BeginInvoke(domainURL, emailId, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp CreateAccount" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Same pattern as StartAvailabilityCheck but calls CreateDomain; the parsed reply and the
        /// email go to RetriveData_DomainCreate.
        /// </summary>
        private void StartCreatingAccount(string domainURL, string emailId)
        {
            try
            {
                if (oC_SignUp.Network())
                {
                    FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(Constants.OC_DEFAULT_DOMAINURL);
                    fenroDorJsonConnector.FormName = "AddAccount";
                    string jsonResponse = fenroDorJsonConnector.CreateDomain(emailId, domainURL);
                    if (jsonResponse != string.Empty)
                    {
                        DataSet dsJSON = new DataSet();
                        dsJSON = fenroDorJsonConnector.GetDataSetFromJSON(jsonResponse);
                        RetriveData_DomainCreate(dsJSON, emailId);
                    }
                    else
                    {
                        oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(oC_SignUp.UnBlockUI));
                        oC_SignUp.GenericErrorMessage();
                    }
                }
            }
            catch (Exception ex)
            {
                oC_SignUp.GenericErrorMessage();
                oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(oC_SignUp.UnBlockUI));
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp StartCreatingAccount" + ex.Message, LoggingLevel.Error);
            }
        }

        private void RetriveData_DomainCreate(DataSet ldtUserDetails, string emailId)
        {
            try
            {
                oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                {
                    try
                    {
                        if (ldtUserDetails != null)
                        {
                            if (ldtUserDetails.Tables.Contains("ms_response"))
                            {
                                oC_SignUp.UnBlockUI();
                                DataTable dt = ldtUserDetails.Tables["ms_response"];


                                string success_type = dt.Rows[0]["success_type"].ToString();
                                string domain_key = dt.Rows[0]["domain_key"].ToString();
                                // Example: a domain_key of "abc-123-team" splits into three parts
                                // and becomes "team". A key without a hyphen stays whole, because
                                // Split always returns at least one element. A non-empty
                                // domainName from the availability step then replaces this value
                                // entirely.
                                string[] KeyArray = domain_key.Split('-');
                                if (KeyArray.Length > 0)
                                {
                                    domain_key = KeyArray[KeyArray.Length - 1];
                                }
                                if (domainName != string.Empty)
                                {
                                    domain_key = domainName;
                                }
                                string domain_url = dt.Rows[0]["domain_url"].ToString();

                                string message = dt.Rows[0]["message"].ToString();
                                // The comparisons are case-sensitive. DOMAIN_CREATED opens the
                                // password screen, and DOMAIN_ALREADY_EXISTING or
                                // USER_ALREADY_PRESENT opens the domain-taken view. Any other
                                // value shows nothing, although the UI has already been unblocked.
                                if (success_type.Equals("DOMAIN_CREATED"))
                                {
                                    AfterDomainCreate(success_type, domain_key, domain_url, emailId);
                                }
                                else if (success_type.Equals("DOMAIN_ALREADY_EXISTING") || success_type.Equals("USER_ALREADY_PRESENT"))
                                {
                                    // Read only in this branch, so a DOMAIN_CREATED reply does not
                                    // need this column.
                                    string domain_suggestions = dt.Rows[0]["domain_suggestions"].ToString();
                                    AfterDomainAlreadyExits(domain_key, domain_suggestions, domain_url);
                                }
                            }
                        }
                        else
                        {
                            oC_SignUp.GenericErrorMessage();
                        }
                    }
                    catch (Exception ex)
                    {
                        oC_SignUp.GenericErrorMessage();
                        oC_SignUp.UnBlockUI();
                        Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp RetriveData_DomainCreate" + ex.Message, LoggingLevel.Error);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp RetriveData_DomainCreate" + ex.Message, LoggingLevel.Error);
            }
        }

        private void AfterDomainAlreadyExits(string domain_key, string domain_suggestions, string domain_url)
        {
            try
            {
                oC_SignUp.ShowCustomizeDomainAlreadyExits(domain_key, domain_suggestions, domain_url, true);
                GoogleAnalyticsLogger.LogEvent("Account Management", "Signup Events", "DomainAlreadyExits");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp AfterDomainAlreadyExits" + ex.Message, LoggingLevel.Error);
            }
        }

        private void AfterUserAlreadyExist(string emailId, string message)
        {
            try
            {
                oC_SignUp.ShowLoginUserAlreadyExist(emailId, message);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp AfterUserAlreadyExist" + ex.Message, LoggingLevel.Error);
            }
        }

        private void AfterDomainCreate(string success_type, string domain_key, string domain_url, string emailId)
        {
            try
            {
                // Receives the shortened or replaced key from RetriveData_DomainCreate as the
                // domain key.
                oC_SignUp.ShowEnterPassword(domain_key, domain_url, emailId, false);
                GoogleAnalyticsLogger.LogEvent("Account Management", "Sign up", "Success");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp AfterDomainCreate" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Does nothing when either argument is an empty string. Otherwise it swaps the reset text
        /// for a progress bar and starts CallResertPassword in the background. The swap touches WPF
        /// controls directly, so this must be called on the UI thread. CreateDomainDelegate is
        /// reused because its (URL, email) signature matches.
        /// </summary>
        internal void ResertPassword(string emailID, string domainURL)
        {
            try
            {
                if (emailID != string.Empty && domainURL != string.Empty)
                {
                    oC_SignUp.ProgressBarResetPassword.Visibility = Visibility.Visible;
                    oC_SignUp.txtResetPassword.Visibility = Visibility.Hidden;
                    CreateDomainDelegate urlProcessingDelegate = CallResertPassword;
                    urlProcessingDelegate.BeginInvoke(domainURL, emailID, null, null);
                }
            }
            catch (Exception ex)
            {
                oC_SignUp.ProgressBarResetPassword.Visibility = Visibility.Collapsed;
                oC_SignUp.txtResetPassword.Visibility = Visibility.Visible;
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp ResertPassword" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Asks the server at domainURL to reset the password, passing an empty first argument.
        /// Success is judged only by the response text containing ms_response. On success the
        /// trimmed URL is copied into domainUrlAfterCreateDomain and a confirmation is shown.
        /// </summary>
        private void CallResertPassword(string domainURL, string emailId)
        {
            try
            {
                FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(domainURL);
                string response = fenroDorJsonConnector.ForgotPassword("", emailId);
                oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                {
                    try
                    {
                        // Runs whatever the response was, so the progress bar never stays visible
                        // after a reply.
                        oC_SignUp.ProgressBarResetPassword.Visibility = Visibility.Collapsed;
                        oC_SignUp.txtResetPassword.Visibility = Visibility.Visible;

                        if (!string.IsNullOrEmpty(response) && response.Contains("ms_response"))
                        {
                            oC_SignUp.domainUrlAfterCreateDomain.Text = domainURL.Trim();
                            SeldaTra.ConnectorHelper.ShowMessage("Your new password has been sent to " + emailId, "Office Chat", "OK", "GreenCheckMark", oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp CallResertPassword" + ex.Message, LoggingLevel.Error);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp CallResertPassword" + ex.Message, LoggingLevel.Error);
                // A failure before or during dispatching still restores the reset controls,
                // through the dispatcher because this code runs on a background thread.
                oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                {
                    oC_SignUp.ProgressBarResetPassword.Visibility = Visibility.Collapsed;
                    oC_SignUp.txtResetPassword.Visibility = Visibility.Visible;
                }));
            }
        }

        #endregion DomainAvailabilityCreate
        /// <summary>
        /// These delegate types let BeginInvoke start the network steps on a thread-pool thread.
        /// StartAvailabilityCheck matches this first one, and StartCreatingAccount and
        /// CallResertPassword match the second.
        /// </summary>
        public delegate void SignUpDelegate(string emailId, string domainKey);
        public delegate void CreateDomainDelegate(string domainURL, string emailId);
        public delegate void SendRequestDelegate(string emailId);
    }
}
