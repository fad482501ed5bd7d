/*
 * Hosts the login and sign-up child controls, switches between them and records the visible one in
 * MODE. The constructor gives both children a back-reference to this control and starts on the
 * login view. When the control loads, remembered credentials are filled in or cleared according to
 * the user configuration. The remaining methods pass requests to the login child, such as a new
 * password, an invalid session or a login after domain creation. ShowSignUp opens the shared tour
 * window instead of the sign-up child.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SeldaTra;

namespace DorteVan
{
    public partial class OC_UC_Login : UserControl
    {
        public UC_LoginScreen uC_LoginScreen;
        /// <summary>
        /// SignUp is 0 and Login implicitly 1. The ShowLogin overloads set MODE to Login, and
        /// ShowSignUpWithEmail sets it to SignUp.
        /// </summary>
        enum WindowsMode { SignUp = 0, Login };
        WindowsMode MODE;
        /// <summary>
        /// The back-references are set before ShowLogin so the children can call into this control.
        /// The remember-me check waits for Loaded and runs again on each Loaded event.
        /// </summary>
        public OC_UC_Login(UC_LoginScreen uC_LoginScreen)
        {
            InitializeComponent();
            this.uC_LoginScreen = uC_LoginScreen;
            this.oCLogin.oC_UC_Login = this;
            this.oCSignUp.oC_UC_Login = this;
            this.Loaded += OC_UC_Login_Loaded;
            ShowLogin();
        }

        void OC_UC_Login_Loaded(object sender, RoutedEventArgs e)
        {
            CheckRememberMe();    
        }

        /// <summary>
        /// If RemenberLoginData is true, the login child fills in the saved data; otherwise it
        /// clears its fields.
        /// </summary>
        private void CheckRememberMe()
        {
            if (DocUserConfig.document.RemenberLoginData == true)
            {
                if (oCLogin != null)
                {
                    oCLogin.FillData();
                }
            }
            else
            {
                if (oCLogin != null)
                {
                    oCLogin.ClearData();
                }
            }
        }
        /// <summary>
        /// Points the login child at the current site URL, then calls its click handler directly
        /// with null arguments so the normal login path runs again.
        /// </summary>
        public void AfterPasswordChangeLogin()
        {
            if (oCLogin != null)
            {
                oCLogin.strdomainURL = uC_LoginScreen.MainFrameControl.CurrentSite.URL;
                oCLogin.btnLogin_Click(null, null);
            }
        }
        public void SetNewPassword(string password)
        {
            if (oCLogin != null)
            {
                oCLogin.SetNewPassword(password);
            }
        }
        public void ClearLoginData()
        {
            if (oCLogin != null)
            {
                oCLogin.ClearData();
            }
        }
        /// <summary>
        /// Acts only when the login screen, its frame control and the main window all exist. It
        /// shows the singleton tour window, or activates it if already visible, then minimizes the
        /// main window.
        /// </summary>
        public void ShowSignUp()
        {
            if (uC_LoginScreen != null && uC_LoginScreen.MainFrameControl != null && uC_LoginScreen.MainFrameControl.mainApplicationWindowObject != null)
            {OC_TakeATour oc_TakeATour = OC_TakeATour.Instance;
                oc_TakeATour.MainControl = uC_LoginScreen.MainFrameControl.mainApplicationWindowObject;
                if (oc_TakeATour.Visibility != Visibility.Visible)
                {
                    oc_TakeATour.Show();
                }
                else
                {
                    oc_TakeATour.Activate();
                }
                uC_LoginScreen.MainFrameControl.mainApplicationWindowObject.WindowState = WindowState.Minimized;
            }
        }
        /// <summary>
        /// With exactly one domain URL, only the email is filled; otherwise the full list and the
        /// selected domain are passed. A null list throws before the view switches, and the
        /// exception is logged.
        /// </summary>
        public void ShowLogin(string emailID, List<string> AlldomainURLS, string selectedDomain)
        {
            try
            {
                if (AlldomainURLS.Count == 1)
                {
                    oCLogin.FillData(emailID);
                }
                else
                {
                    oCLogin.FillData(emailID, AlldomainURLS, selectedDomain);
                }
                ShowLogin();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ShowLogin" + ex.Message);
            }
        }

        /// <summary>
        /// Trims the email and blanks the password before showing the login view. A null emailId
        /// throws first, so the view does not change.
        /// </summary>
        public void ShowLogin(string emailId)
        {
            try
            {
                oCLogin.txtboxEmailId.Text = emailId.Trim();
                oCLogin.txtboxPassword.Password = "";
                oCLogin.Visibility = Visibility.Visible;
                oCSignUp.Visibility = Visibility.Hidden;
                MODE = WindowsMode.Login;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ShowLogin" + ex.Message);
            }
        }

        public void ShowLogin()
        {
            try
            {
                oCLogin.Visibility = Visibility.Visible;
                oCSignUp.Visibility = Visibility.Hidden;
                MODE = WindowsMode.Login;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ShowLogin" + ex.Message);
            }
        }
        /// <summary>
        /// The sign-up child is prefilled with the email before it is made visible.
        /// </summary>
        public void ShowSignUpWithEmail(string emailId)
        {
            try
            {
                oCSignUp.MainSignUp(emailId);
                oCLogin.Visibility = Visibility.Hidden;
                oCSignUp.Visibility = Visibility.Visible;
                MODE = WindowsMode.SignUp;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ShowSignUpWithEmail" + ex.Message);
            }
        }
        /// <summary>
        /// Starts the login, then subscribes to LoginEvent. Each call adds another subscription, so
        /// after two calls the handler runs twice per event.
        /// </summary>
        public void LoginAfterDomianCreate(string emailID, string password, string url)
        {
            try
            {
                oCLogin.Login_WithDomainURL(url, emailID, password);
                oCLogin.LoginEvent += oCLogin_LoginEvent;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login LoginAfterDomianCreate" + ex.Message);
            }
        }
        /// <summary>
        /// The sign-up UI is unblocked on either outcome. Success shows the login view; failure
        /// returns focus to the sign-up text box.
        /// </summary>
        void oCLogin_LoginEvent(bool result, string responce)
        {
            try
            {
                oCSignUp.UnBlockUI();
                if (result == true)
                {
                    ShowLogin();
                }
                else
                {
                    oCSignUp.SetTxtBoxFocus();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login LoginAfterDomianCreate" + ex.Message);
            }
        }

        /// <summary>
        /// Passes an invalid-session notice from push handling to the login child when it exists.
        /// </summary>
        internal void mobjMainFrameControl__invalidSessionReceivedonPush()
        {
            if (oCLogin != null)
            {
                oCLogin.InvalidSessionID();
            }
        }
    }
}
