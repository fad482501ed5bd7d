/*
 * Runs the change-password flow for a MainFrame: it shows a shared ChangePasswordWindow as a modal
 * dialog, sends the current and new password to a JSON service, and shows the outcome in that
 * dialog and in the main window. ChangePassword turns the service reply into either an error or a
 * success message and posts both strings to UpdateChangePasswordFlowUI through the main frame's
 * Dispatcher, so the UI work runs on that dispatcher's thread. The dialog lives in the static
 * MainFrame.ChangePasswordWindowObj, which ChangePasswordFlowUI creates only when it is null and
 * which the Closed handler and the success path set back to null. ChangePassword always posts
 * exactly one non-empty message.
 */
using SeldaTra;
using System.Data;
using System.Windows;
using System.Windows.Threading;

namespace DorteVan
{
    public class MainFrame_ChangePswd
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public MainFrame_ChangePswd(MainFrame mainFrame)
        {
            // Every method checks this reference for null before touching the main frame.
            this.mainFrame = mainFrame;
        }
        #endregion

        #region delegates

        /// <summary>
        /// Has the same signature as UpdateChangePasswordFlowUI, so Dispatcher.BeginInvoke can pass
        /// it the error and success strings.
        /// </summary>
        public delegate void UpdaterDelegate(string failMessage, string successMessage);
        #endregion

        #region Methods
        /// <summary>
        /// Calls the service synchronously and only queues the UI update, so the dialog changes
        /// after this method returns. If mainFrame is null, no update is posted at all.
        /// </summary>
        internal void ChangePassword(string strNewPassword, string currentPassword)
        {
            try
            {
                if (this.mainFrame != null)
                {
                    FenroDorJsonConnector JsonConnector = null;
                    // The selected site's URL is used when there is one; otherwise the default URL
                    // from Constants is used.
                    if (mainFrame.CurrentSite != null)
                    {
                        JsonConnector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                    }
                    else
                    {
                        JsonConnector = new FenroDorJsonConnector(Constants.CURRENT_URL);


                    }


                    // The service call takes the current password first and the new one second,
                    // which is the reverse of this method's parameter order.
                    string jsonResponseData = JsonConnector.changePassword(currentPassword, strNewPassword);
                    string strSuccessMessage = string.Empty;
                    string strErrorMessage = string.Empty;
                    // An empty reply, or one with neither an "error" nor a "success" table, is
                    // reported as a failure below.
                    if (jsonResponseData != string.Empty)
                    {
                        DataSet tbl = JsonConnector.GetDataSetFromJSON(jsonResponseData);
                        if (tbl != null)
                        {
                            // An "error" table wins over a "success" table when both are present.
                            // An empty table makes Rows[0] throw, and the catch block then reports
                            // the generic failure.
                            if (tbl.Tables.Contains("error"))
                            {
                                DataTable dataTable = tbl.Tables["error"];
                                strErrorMessage = dataTable.Rows[0]["message"].ToString();
                                // The comparison goes through ToUpper, so for example
                                // "password_not_changed" also gets the friendlier same-password
                                // message.
                                if (dataTable.Rows[0]["message"].ToString().ToUpper() == "PASSWORD_NOT_CHANGED")
                                {
                                    strErrorMessage = "The current and new password cannot be the same. Please enter a different password.";
                                }

                            }
                            else if (tbl.Tables.Contains("success"))
                            {
                                DataTable dataTable = tbl.Tables["success"];
                                strSuccessMessage = dataTable.Rows[0]["message"].ToString();

                            }
                        }
                    }
                    // This also covers a table whose message is itself empty, so the caller never
                    // receives two empty strings.
                    if (strErrorMessage == string.Empty && strSuccessMessage == string.Empty)
                    {
                        strErrorMessage = "Unable to change the password. Please try again.";
                    }
                    // BeginInvoke queues the update at Normal priority without waiting for it.
                    mainFrame.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdaterDelegate(UpdateChangePasswordFlowUI), strErrorMessage, strSuccessMessage);
                }
            }
            catch (System.Exception excep)
            {
                // Failures are logged and reported to the dialog as an error.
                Helper.WriteToLogFile("MainFrame_ChangePswd.cs ChangePassword= " + excep.Message);
                if (this.mainFrame != null)
                {
                    mainFrame.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdaterDelegate(UpdateChangePasswordFlowUI), "Unable to change the password. Please try again.", string.Empty);
                }
            }
        }

        /// <summary>
        /// Whichever message is set, it hides the wait panel, stops the dialog's animation timer,
        /// re-enables Submit and shows the message. The error string decides the branch, so a
        /// non-empty error hides any success text.
        /// </summary>
        public void UpdateChangePasswordFlowUI(string strErrorMessage, string strSuccessMessage)
        {
            try
            {
                if (strErrorMessage != string.Empty)
                {
                    MainFrame.ChangePasswordWindowObj.IsPasswordChangeSuccess = false;
                    MainFrame.ChangePasswordWindowObj.waitPanel.Visibility = Visibility.Collapsed;
                    MainFrame.ChangePasswordWindowObj.ShowAnimationTimer.Stop();
                    MainFrame.ChangePasswordWindowObj.BtnSubmit.IsEnabled = true;
                    MainFrame.ChangePasswordWindowObj.MsgWrapPanel.Visibility = Visibility.Visible;
                    MainFrame.ChangePasswordWindowObj.tblkMessage.Text = strErrorMessage;
                }
                else
                {
                    MainFrame.ChangePasswordWindowObj.IsPasswordChangeSuccess = true;
                    MainFrame.ChangePasswordWindowObj.waitPanel.Visibility = Visibility.Collapsed;
                    MainFrame.ChangePasswordWindowObj.ShowAnimationTimer.Stop();
                    MainFrame.ChangePasswordWindowObj.BtnSubmit.IsEnabled = true;
                    MainFrame.ChangePasswordWindowObj.MsgWrapPanel.Visibility = Visibility.Visible;
                    string strResponseMessage = string.Empty;
                    strResponseMessage = strSuccessMessage;
                    // The advice to log in again is added only for an online user whose login data
                    // is not remembered. Remembered users are logged back in automatically below.
                    if (Constants.loggedInState == LoggedInState.ONLINE_USER && DocUserConfig.document.RemenberLoginData == false)
                    {
                        strResponseMessage += " Please login with your new password.";
                    }
                    MainFrame.ChangePasswordWindowObj.tblkMessage.Text = strResponseMessage;

                    // The same text is also shown in the main window's message grid, which its
                    // hide timer later dismisses.
                    mainFrame.txtMessage.Text = strResponseMessage;
                    mainFrame.gridMessage.Visibility = Visibility.Visible;
                    mainFrame.MessageGridHideTimer.Start();

                    // Online users get the logged-out UI state after a successful change.
                    if (Constants.loggedInState == LoggedInState.ONLINE_USER)
                    {
                        mainFrame.UpdateLogoutUI(string.Empty);
                    }
                    if (MainFrame.ChangePasswordWindowObj != null)
                    {
                        if (!MainFrame.ChangePasswordWindowObj.IsPasswordChangeSuccess)
                        {
                            mainFrame.UpdateLogoutUI(string.Empty);
                            MainFrame.ChangePasswordWindowObj.Close();
                        }
                        else if (DocUserConfig.document.RemenberLoginData)
                        {
                            // The new password is read from the dialog before Close and before the
                            // static is cleared, because it cannot be read once the reference is
                            // null.
                            mainFrame.saveNewPassword(MainFrame.ChangePasswordWindowObj.TxtNewPassword.Password);
                            mainFrame.loginUserControl.txtPassword.Password = MainFrame.ChangePasswordWindowObj.TxtNewPassword.Password;
                            MainFrame.ChangePasswordWindowObj.Close();
                            // The Closed handler also clears the static. Clearing it here as well
                            // keeps the reference from pointing at a closed window.
                            MainFrame.ChangePasswordWindowObj = null;
                            // The login button handler is called directly with null arguments to
                            // sign in again with the new password, and then the login control's
                            // post-change step runs.
                            mainFrame.loginUserControl.btnLogin_Click(null, null);
                            mainFrame.loginUserControl.oC_UC_Login.AfterPasswordChangeLogin();
                        }
                        else
                        {
                            MainFrame.ChangePasswordWindowObj.Close();
                            MainFrame.ChangePasswordWindowObj = null;
                        }
                    }
                }
            }
            catch (System.Exception excep)
            {
                Helper.WriteToLogFile("MainFrame_ChangePswd.cs  UpdateChangePasswordFlowUI Ex_" + excep.Message);
            }

        }

        //Show the Change Password Window
        internal void ChangePasswordFlowUI(bool isAskedForOldPassword)
        {
            // Stops the login animation and then shows the dialog modally. ShowDialog blocks until
            // the window closes.
            try
            {
                if (this.mainFrame != null)
                {
                    //Stop the animation
                    if (this.mainFrame.loginUserControl.showAnimationTimer!=null)
                    {
                        mainFrame.loginUserControl.showAnimationTimer.Stop();
                    }
                    //Create a new change password window
                    if (MainFrame.ChangePasswordWindowObj == null)
                    {
                        // An existing window is reused as it is, so isAskedForOldPassword only
                        // takes effect when a new window is created here.
                        MainFrame.ChangePasswordWindowObj = new ChangePasswordWindow(isAskedForOldPassword);
                        // The Closed handler resets the static, so the next call builds a fresh
                        // window.
                        MainFrame.ChangePasswordWindowObj.Closed += ChangePasswordWindowObj_Closed;
                        // Setting Owner to the application window keeps the dialog above it.
                        MainFrame.ChangePasswordWindowObj.Owner = mainFrame.mainApplicationWindowObject;                      
                        MainFrame.ChangePasswordWindowObj.MainFrameControl = mainFrame;
                    }
                    MainFrame.ChangePasswordWindowObj.ShowDialog();
                }
            }
            catch (System.Exception excep)
            {
                Helper.WriteToLogFile("MainFrame_ChangePswd.cs ChangePasswordFlowUI= " + excep.Message);
            }
        }

        private void ChangePasswordWindowObj_Closed(object sender, System.EventArgs e)
        {
            // Clearing the static here lets ChangePasswordFlowUI create a new window next time
            // instead of showing a closed one.
            MainFrame.ChangePasswordWindowObj = null;
        }
        #endregion

        #region Data Members

        // Reference to parent form
        MainFrame mainFrame;
        #endregion
    }
}
