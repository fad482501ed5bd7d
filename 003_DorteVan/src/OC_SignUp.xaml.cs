/*
 * Runs a multi-screen sign-up flow inside one WPF user control. A single MODE field decides which
 * grid is shown, and ChangeWindowMode maps each mode to a Show method that calls
 * SetWindowsVisibility and then sets the back, cancel and header elements. The public Show methods
 * are the entry points: each stores its data in shared fields such as domainKey, emailID,
 * strdomainURL, AlldomainURLS and AdminName, sets MODE, and only then calls ChangeWindowMode,
 * because the screen reads those fields while it switches. Button handlers and the Enter key check
 * the input, call BlockUI to disable the control and swap a button for a progress bar, and pass
 * the work to the OC_Sub_SignUp_StartSignUp helper or to oC_UC_Login. BlockUI and UnBlockUI both
 * branch on MODE, and message boxes reach the main window through oC_UC_Login, so that field must
 * be assigned before the handlers run.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for OC_SignUp.xaml
    /// </summary>
    public partial class OC_SignUp : UserControl
    {
        /// <summary>
        /// Set from outside this class. Many handlers dereference it through uC_LoginScreen to show
        /// messages or reach the main frame, and btnLoginUp_Click is the only handler here that
        /// checks it for null.
        /// </summary>
        public OC_UC_Login oC_UC_Login;
        /// <summary>
        /// Created in the constructor with a reference back to this control. Starting sign-up,
        /// creating accounts and sending password resets all go through it.
        /// </summary>
        public OC_Sub_SignUp_StartSignUp oC_Sub_SignUp_StartSignUp;
        /// <summary>
        /// Domain URL the current flow works on. It is set by ShowEnterPassword, by the
        /// single-domain branch of ShowUserAlreadyExist, by rButton_Checked and by the
        /// already-exists create button, and cleared by MainSignUpUnBlock. It is read as the
        /// selection guard in btnLogin_UserAlreadyExist_Click and as the domain sent with a
        /// password reset.
        /// </summary>
        public string strdomainURL = String.Empty;
        /// <summary>
        /// Short domain name from the latest Show call. ShowCustomizeDomain turns it into the
        /// suffix label, with a dash placed in front of it.
        /// </summary>
        public string domainKey = String.Empty;
        /// <summary>
        /// E-mail address of the current flow. ShowEnterPassword, ShowUserAlreadyExist and
        /// ShowAfterSendRequest_AdminApprove store it; the user-exists and forgot-password screens
        /// and the reset request read it.
        /// </summary>
        public string emailID = String.Empty;
        public string JoinDomain = String.Empty;
        /// <summary>
        /// Written by ShowomainAlreadyExist_AdminApprove and copied into nameAdmin when that screen
        /// is drawn. The customize-request variant leaves it unchanged.
        /// </summary>
        public string AdminName = String.Empty;

        /// <summary>
        /// Passed as it is to the ConfirmNewSignUp dialog in btnCustomize_Click. Nothing in this
        /// class assigns it, so it holds whatever an outside caller set, or null.
        /// </summary>
        public DataTable DomainDetails;
        /// <summary>
        /// Holds the very list object given to ShowUserAlreadyExist, not a copy. btnSignUp_Click
        /// empties that list with Clear, and stcBack_MouseLeftButtonUp rebuilds the domain list
        /// from it.
        /// </summary>
        public List<string> AlldomainURLS;
        /// <summary>
        /// These three keep the arguments of the most recent ShowCustomizeDomainAlreadyExits call.
        /// </summary>
        string domain_key = string.Empty;
        string domain_suggestions = string.Empty;
        string domain_url = string.Empty;

        // Login Mode.
        private enum WindowsMode
        {

            /// <summary>
            /// MainSignUp is the first member and so has the value 0, which makes it the value of
            /// MODE before any method assigns it.
            /// </summary>
            MainSignUp,                         // Sign Up (Enter Email ID)
            DomainAvailable,                    // Show the available Domain. 
            AfterSendRequest_AdminApprove,      // Request to Admin. 
            /// <summary>
            /// AnyJoin and AdminApprove both show gridDomainAlreadyExit; the AdminApprove screen
            /// also writes the admin's name into it.
            /// </summary>
            DomainAlreadyExist_AnyJoin,         // Literaly when ever domain exits
            DomainAlreadyExist_AdminApprove,    // Request to Admin. 
            CustomizeDomain,                    // Cutsomize Domain URL While Creating new domain     
            CustomizeDomainAlreadyExits,        // Cutsomize Domain URL While Adding domain     
            UserAlreadyExist,                   // User Alerady exist with same Emai id. --Login conformation
            /// <summary>
            /// EnterPassword and EnterPassword_ForgotFlow share gridAfterDomainCreate. They differ
            /// only in which caption inside it is visible, and in that the forgot flow sends a
            /// reset request each time it is drawn.
            /// </summary>
            EnterPassword,                      // After user Create Domain
            EnterPassword_ForgotFlow            // Enter Password when user Forgot his password, this is in continuation with "User Already Exist"

        }

        // Default key.
        WindowsMode MODE;

        #region Constructor
        /// <summary>
        /// InitializeComponent has to come first, because the handler attached below belongs to
        /// gridSignUp, which exists only once the XAML is loaded. The helper is also built here, so
        /// it exists before any click handler needs it.
        /// </summary>
        public OC_SignUp()
        {
            InitializeComponent();
            this.oC_Sub_SignUp_StartSignUp = new OC_Sub_SignUp_StartSignUp(this);

            // To focus the email id Txt box.
            gridSignUp.IsVisibleChanged += new DependencyPropertyChangedEventHandler(gridSignUp_IsVisibleChanged);

            // Records one screen view each time a sign-up control is constructed, not each time it
            // is shown.
            GoogleAnalyticsLogger.LogScreen("SignUp");
        }

        /// <summary>
        /// Show the cursor at EmailID Txt box.
        /// If clicked to "Change my email id to ...", This function will execute
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void gridSignUp_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible matters. The focus call is queued at ContextIdle so it
            // runs after layout has finished; a Focus call made while the grid is still becoming
            // visible may not take effect.
            if ((bool)e.NewValue)
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => txtboxEmailId.Focus()));
        }
        #endregion

        /// <summary>
        /// Change the page to login.xaml
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLoginUp_Click(object sender, RoutedEventArgs e)
        {
            // The only handler here that guards against oC_UC_Login being unset.
            if (oC_UC_Login != null)
                oC_UC_Login.ShowLogin();
        }

        /// <summary>
        /// If User clicked on change my email id
        /// To clear the cursor from whole screen
        /// Duplicate of "OC_UC_Login.xaml.cs/txtboxUsername_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtEmailId_beforeCreatedomain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Puts the top of the form into edit mode: the read-only address moves into
            // txtBoxEditEmail and the display text is cleared. btnSignUp_Click checks
            // txtBoxEditEmail.Visibility to decide which box is compared with the confirmation
            // box, so making it visible here changes that comparison.
            txtBoxEditEmail.Visibility = Visibility.Visible;
            // Copying the confirmation box's brush makes the editable box look like a normal input
            // box.
            txtBoxEditEmail.Foreground = txtboxEmailId.Foreground;
            txtBoxEditEmail.Text = txtEmailId_beforeCreatedomain.Text;
            txtEmailId_beforeCreatedomain.Text = "";
            txtAboutSignup.Text = "Enter your Email ID";
            txtAboutSignup.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FF432C7E"));

            txtReenteremailId.Text = "Confirm your Email ID";
            txtEmailNonEditMode.Visibility = Visibility.Collapsed;
            // Left alignment goes with the edit-mode labels; MainSignUp sets it back to Center for
            // the read-only layout.
            txtAboutSignup.HorizontalAlignment = HorizontalAlignment.Left;
        }

        /// <summary>
        /// After plan selected
        /// </summary>
        public void MainSignUp(string emailId)
        {
            // Puts the form back into read-only confirm mode for a given address. The edit box is
            // hidden and the three e-mail text boxes are emptied before the new address is shown,
            // so nothing typed in an earlier attempt survives.
            try
            {
                // Reseting values
                txtEmailNonEditMode.Visibility = Visibility.Visible;
                txtBoxEditEmail.Visibility = Visibility.Collapsed;
                txtEmailId_beforeCreatedomain.Text = String.Empty;
                txtBoxEditEmail.Text = String.Empty;
                txtboxEmailId.Text = String.Empty;

                // MODE is assigned before ChangeWindowMode reads it below; the text changes in
                // between do not depend on it.
                MODE = WindowsMode.MainSignUp;


                // The given address goes into the read-only display. The user must type it again
                // in txtboxEmailId, and btnSignUp_Click compares the two.
                txtEmailId_beforeCreatedomain.Text = emailId;
                txtAboutSignup.Text = "You are about to SignUp as";
                txtReenteremailId.Text = "Re-Enter your Email ID to confirm";
                txtAboutSignup.HorizontalAlignment = HorizontalAlignment.Center;

                ChangeWindowMode();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp MainSignUp" + ex.Message, LoggingLevel.Error);
            }
        }



        /// <summary>
        /// Change windows mode to DomainAvailable OR DomainAlreadyExist or Customize
        /// </summary>
        public void ChangeWindowMode()
        {
            // Calling this without first assigning MODE simply redraws the current screen. Each
            // Show method reached from here calls SetWindowsVisibility and then sets the back,
            // cancel and header elements for its screen.
            try
            {
                // AfterSendRequest_AdminApprove maps to ShowDomainAlreadyExist, which shows
                // gridAdminApprove; the mode name and the method name differ, and the grid is what
                // is shown.
                switch (MODE)
                {
                    // Show main signup page
                    case WindowsMode.MainSignUp: ShowMainSignUp(); break;

                    // Customize Domain == DomainAlreadyExist_AnyJoin
                    case WindowsMode.CustomizeDomain: ShowCustomizeDomain(); break;

                    // Show the customize making the using address,becaz they adding doamin
                    case WindowsMode.CustomizeDomainAlreadyExits: ShowCustomizeDomainAlreadyExits(); break;

                    // This is when admin approval is needed 
                    case WindowsMode.AfterSendRequest_AdminApprove: ShowDomainAlreadyExist(); break;

                    // Got request popup
                    case WindowsMode.DomainAlreadyExist_AdminApprove: ShowDomainAlreadyExist_AdminApprove(); break;

                    // Join directly popup
                    case WindowsMode.DomainAlreadyExist_AnyJoin: ShowDomainAlreadyExist_AnyJoin(); break;

                    // If domain available, then create it.
                    case WindowsMode.DomainAvailable: ShowDomainAvailable(); break;

                    // Enter Password
                    case WindowsMode.EnterPassword: ShowEnterPassword(); break;

                    // Enter Password After Forgot Password
                    case WindowsMode.EnterPassword_ForgotFlow: ShowEnterPassword_ForgotFlow(); break;

                    // Choose URL from the domain list
                    case WindowsMode.UserAlreadyExist: ShowUserAlreadyExist(); break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ChangeWindowMode" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Show the list of domains the user already belongs to.
        /// </summary>
        private void ShowUserAlreadyExist()
        {
            // Ninth position is UserAlreadyExist, so gridUserAlreadyExist is the only grid shown.
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible);

            stcBack.Visibility = Visibility.Visible;
            stcCancel.Visibility = Visibility.Visible;
            imgMsHeader.Visibility = Visibility.Collapsed;

            // ShowUserAlreadyExist(list, email, name) assigns emailID before it calls
            // ChangeWindowMode, so the label gets the current address.
            txtEmailId_userAlreadyexist.Text = emailID;
        }

        /// <summary>
        /// Show the password screen after the domain is created.
        /// </summary>
        private void ShowEnterPassword()
        {
            // Eighth position is EnterPassword, so gridAfterDomainCreate is the only grid shown;
            // the forgot-password screen uses the same grid.
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed);

            stcBack.Visibility = Visibility.Visible;
            stcCancel.Visibility = Visibility.Visible;
            imgMsHeader.Visibility = Visibility.Collapsed;

            // Inside the shared grid this shows the domain-created caption and hides the
            // forgot-flow caption; ShowEnterPassword_ForgotFlow does the reverse.
            gridTxtAfterDomainCreate.Visibility = Visibility.Visible;
            txtEnterPasswordFlow.Visibility = Visibility.Collapsed;

            // ShowEnterPassword cleared the password box before this runs, so the focus lands on
            // an empty box.
            txtboxPassword.Focus();
        }


        /// <summary>
        /// Show the password screen for an existing user and send a password reset.
        /// </summary>
        private void ShowEnterPassword_ForgotFlow()
        {
            // Reuses the password grid and fills the domain label and both e-mail labels from
            // strdomainURL and emailID. btnLogin_UserAlreadyExist_Click only switches to this mode
            // when strdomainURL is non-empty.
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed);

            txtDomain_EnterPassword.Text = strdomainURL;
            txtEmailId_afterCreatedomain.Text = emailID;
            txtEmail_EnterPassword.Text = emailID;

            imgMsHeader.Visibility = Visibility.Collapsed;

            gridTxtAfterDomainCreate.Visibility = Visibility.Collapsed;
            txtEnterPasswordFlow.Visibility = Visibility.Visible;

            stcBack.Visibility = Visibility.Visible;
            stcCancel.Visibility = Visibility.Visible;

            txtboxPassword.Focus();

            // Every drawing of this screen sends a reset request for emailID on strdomainURL,
            // including a redraw through ChangeWindowMode. It runs after the labels above are
            // filled, and it sends the same values they show.
            ResetPassword_Click(null, null);
        }


        /// <summary>
        /// Show the domain availability screen
        /// </summary>
        private void ShowDomainAvailable()
        {
            // Seventh position is DomainAvailable; ShowDomainAvailable(string) has already written
            // the domain name into txtDomainName_beforeDomainCreate.
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed);

            stcBack.Visibility = Visibility.Visible;
            stcCancel.Visibility = Visibility.Visible;

            imgMsHeader.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Show The Domain Already exist pop up to join the domain.
        /// </summary>
        private void ShowDomainAlreadyExist_AnyJoin()
        {
            // Positions five and six are both Visible because SetWindowsVisibility maps both onto
            // gridDomainAlreadyExit.
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible, Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);

            stcBack.Visibility = Visibility.Visible;
            stcCancel.Visibility = Visibility.Visible;

            imgMsHeader.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Show The Domain Already exist pop up to join the domain.
        /// </summary>
        private void ShowDomainAlreadyExist_AdminApprove()
        {
            // Same grid as the any-join screen; the only difference is that the admin's name is
            // written into nameAdmin.
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible, Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);

            stcBack.Visibility = Visibility.Visible;
            stcCancel.Visibility = Visibility.Visible;

            imgMsHeader.Visibility = Visibility.Collapsed;

            // AdminName is whatever the last ShowomainAlreadyExist_AdminApprove call stored;
            // ShowomainAlreadyExist_CustomizeRequest does not change it.
            nameAdmin.Text = AdminName;
        }

        /// <summary>
        /// Show the request sent to admin screen.
        /// </summary>
        private void ShowDomainAlreadyExist()
        {
            // Fourth position maps to gridAdminApprove, the screen shown after a join request has
            // been sent.
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);

            stcBack.Visibility = Visibility.Visible;
            stcCancel.Visibility = Visibility.Visible;
            imgMsHeader.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Show the cutomize domain screen if domain taken
        /// </summary>
        private void ShowCustomizeDomainAlreadyExits()
        {
            // Third position is gridCustomize_DomainAlreadyExist.
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);

            stcBack.Visibility = Visibility.Visible;
            stcCancel.Visibility = Visibility.Visible;

            imgMsHeader.Visibility = Visibility.Collapsed;

            // The prefix box is emptied each time the screen is drawn, even after a suggestion
            // radio has filled it. Focus then moves into the box through the GotFocus handler.
            txtboxCustomizeDomainAlreadyExist.Text = String.Empty;
            txtDomainKeyCustomizeAlready_GotFocus(null, null);
        }


        /// <summary>
        /// Show the cutomize the domain name if not availabe
        /// </summary>
        private void ShowCustomizeDomain()
        {
            // Second position is gridCustomizeDomain, the prefix screen for a new domain.
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);

            stcBack.Visibility = Visibility.Visible;
            stcCancel.Visibility = Visibility.Visible;

            imgMsHeader.Visibility = Visibility.Collapsed;

            // The suffix label is rebuilt from domainKey with a leading dash, so domainKey 'acme'
            // shows as '-acme'.
            txtDomainKey.Text = "-" + domainKey;
            // Calling the GotFocus handler directly focuses the prefix box and puts the caret
            // after any text already in it.
            txtDomainKey_GotFocus(null, null);
        }

        /// <summary>
        /// Show the main signup page
        /// </summary>
        private void ShowMainSignUp()
        {
            // Main sign-up is the one screen without back and cancel, and the only one that shows
            // the header image.
            SetWindowsVisibility(Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);

            stcBack.Visibility = Visibility.Collapsed;
            stcCancel.Visibility = Visibility.Collapsed;
            imgMsHeader.Visibility = Visibility.Visible;

            txtboxEmailId.Focus();
        }

           /// <summary>
        /// Set all windows visibility.
        /// </summary>
        private void SetWindowsVisibility(
            Visibility MainSignUp,
            Visibility CustomizeDomain,
            Visibility CustomizeDomainAlreadyExits,
            Visibility DomainAlreadyExist,
            Visibility DomainAlreadyExist_AdminApprove,
            Visibility DomainAlreadyExist_AnyJoin,
            Visibility DomainAvailable,
            Visibility EnterPassword,
            Visibility UserAlreadyExist
            )
        {
            // Arguments are positional, and their order differs from the order of the assignments
            // below, so count each call by parameter position. Every Show method passes exactly
            // one Visible value except the two already-exists screens, which pass Visible in both
            // of their slots because both slots set the same grid.
            try
            {
                gridSignUp.Visibility = MainSignUp;
                gridCustomizeDomain.Visibility = CustomizeDomain;
                gridCustomize_DomainAlreadyExist.Visibility = CustomizeDomainAlreadyExits;
                gridAdminApprove.Visibility = DomainAlreadyExist;

                // Both already-exists values land on gridDomainAlreadyExit, and the value assigned
                // second is the one that stays.
                gridDomainAlreadyExit.Visibility = DomainAlreadyExist_AdminApprove;
                gridDomainAlreadyExit.Visibility = DomainAlreadyExist_AnyJoin;

                griddomainAvailable.Visibility = DomainAvailable;

                gridUserAlreadyExist.Visibility = UserAlreadyExist;
                gridAfterDomainCreate.Visibility = EnterPassword;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp SetWindowsVisibility" + ex.Message, LoggingLevel.Error);
            }
        }

        #region Call from signup window
        /// <summary>
        /// Calling while user press "Enter" key.
        /// </summary>
        public void WindowsKeyDown()
        {
            // Enter goes to the main button of the current screen by calling its click handler
            // with null arguments; those handlers do not read sender or e. The admin,
            // already-exists, user-already-exists and forgot-password modes have no case, so Enter
            // does nothing there.
            try
            {
                switch (MODE)
                {
                    // Sign new user.
                    case WindowsMode.MainSignUp: btnSignUp_Click(null, null); break;

                    // Use cutomize new Domain.
                    case WindowsMode.CustomizeDomain: btnCreateDomian_CustomizeDomian_Click(null, null); break;

                    // Use cutomize new Domain.
                    case WindowsMode.CustomizeDomainAlreadyExits: btnCreateDomian_CustomizeDomianAlreadyExist_Click(null, null); break;

                    // New domain available.
                    case WindowsMode.DomainAvailable: btnCreateDomain_Click(null, null); break;

                    // after domain created
                    case WindowsMode.EnterPassword: btnLogin_afterDomainCreate_Click(null, null); break;
                }
            }
            catch (Exception ex)
            { Helper.WriteToLogFile("OC_SignUp WindowsKeyDown" + ex.Message, LoggingLevel.Error); }
        }

        /// <summary>
        /// Start to SignUp new user.
        /// </summary>
        public void btnSignUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clear empties the list object itself, the one ShowUserAlreadyExist stored.
                // Afterwards AlldomainURLS is non-null with Count 0, and btnCustomize_Click treats
                // that as fewer than three domains.
                if (AlldomainURLS != null && AlldomainURLS.Count > 0)
                {
                    AlldomainURLS.Clear();
                }
                // txtboxEmailId is the confirmation box. With the edit box hidden, the read-only
                // address is compared; with it visible, the edited address is compared, after an
                // emptiness check of its own.
                if (txtboxEmailId.Text.Length > 0)
                {
                    if (txtBoxEditEmail.Visibility != Visibility.Visible)
                    {
                        if (txtEmailId_beforeCreatedomain.Text.ToUpper().Trim().Equals(txtboxEmailId.Text.ToUpper().Trim()))
                            StartSignUp();
                        else
                            InvalidConfirmEmail();
                    }
                    else
                    {
                        if (txtBoxEditEmail.Text.Length > 0)
                        {
                            if (txtBoxEditEmail.Text.ToUpper().Trim().Equals(txtboxEmailId.Text.ToUpper().Trim()))
                                StartSignUp();
                            else
                                InvalidConfirmEmail();
                        }
                        else
                        {
                            // An empty edited address gets the same message as an empty
                            // confirmation box below.
                            ConnectorHelper.ShowMessage("Please enter your Email ID.", "Office Chat", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                        }
                    }
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please enter your Email ID.", "Office Chat", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                }

            }
            catch (Exception ex)
            { Helper.WriteToLogFile("OC_SignUp btnSignUp_Click" + ex.Message, LoggingLevel.Error); }
        }

        /// <summary>
        /// Show error message if both emails not equal
        /// </summary>
        private void InvalidConfirmEmail()
        {
            try
            {
                // Shows the mismatch message first and then logs an analytics event; an exception
                // from either is only written to the log file.
                ConnectorHelper.ShowMessage("The two Email ID's don't match. Try again?", "Office Chat", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                GoogleAnalyticsLogger.LogEvent("Account Management", "Signup Events", "Email ID's don't match");
            }
            catch (Exception ex)
            { Helper.WriteToLogFile("OC_SignUp InvalidConfirmEmail" + ex.Message, LoggingLevel.Error); }
        }

        /// <summary>
        /// To start signup
        /// </summary>
        private void StartSignUp()
        {
            try
            {
                // Check Email ID is valid or not.
                if (System.Text.RegularExpressions.Regex.IsMatch(txtboxEmailId.Text.ToLower().Trim(), @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z"))
                { oC_Sub_SignUp_StartSignUp.StartSignUp(txtboxEmailId.Text.ToLower().Trim()); }
                else
                { SeldaTra.ConnectorHelper.ShowMessage("Please enter your valid Email ID.", "Office Chat", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject); }
            }
            catch (Exception ex)
            { Helper.WriteToLogFile("OC_SignUp StartSignUp" + ex.Message, LoggingLevel.Error); }
        }

        /// <summary>
        /// While pressing Enter button will calls..
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is handled, and it goes through WindowsKeyDown so the action follows the
            // current MODE.
            if (e.Key == Key.Enter)
            {
                WindowsKeyDown();
            }
        }

        #region UI Blocking
        /// <summary>
        /// To show the progress bar imtaditly
        /// </summary>
        public void BlockUI()
        {
            try
            {
                // Disabling the whole control stops further clicks and typing while a request is
                // out; the switch only chooses which button is swapped for its progress bar. Modes
                // without a case are disabled and show no progress bar.
                this.IsEnabled = false;

                switch (MODE)
                {
                    case WindowsMode.MainSignUp: MainSignUpBlock(); break;
                    case WindowsMode.CustomizeDomain: CustomizeDomainBlock(); break;
                    case WindowsMode.CustomizeDomainAlreadyExits: CustomizeDomainAlreadyExitsBlock(); break;
                    // Both already-exists modes map to an empty method, so on those screens
                    // blocking only disables the control.
                    case WindowsMode.DomainAlreadyExist_AdminApprove: DomainAlreadyExist_AnyJoinBlock(); break;
                    case WindowsMode.DomainAlreadyExist_AnyJoin: DomainAlreadyExist_AnyJoinBlock(); break;
                    case WindowsMode.DomainAvailable: DomainAvailableBlock(); break;
                    case WindowsMode.EnterPassword: EnterPasswordBlock(); break;
                }
            }
            catch (Exception ex)
            {
                // If any step fails, the control is enabled again so the user is not left with a
                // form that ignores input.
                UnBlockUI();
                Helper.WriteToLogFile("OC_SignUp BlockUI" + ex.Message, LoggingLevel.Error);
            }

        }

        /// <summary>
        /// CustomizeDomainAlreadyExits block.
        /// </summary>
        private void CustomizeDomainAlreadyExitsBlock()
        {
            // Hidden, unlike Collapsed, keeps the button's layout space, so the elements around it
            // do not move while the progress bar shows.
            btnCreateDomian_CustomizeDomianAlreadyExist.Visibility = Visibility.Hidden;
            // The progress stroke is set to the same fixed colour in every block and unblock
            // method.
            ProgressBar_CreateDomian_CustomizeDomianAlreadyExist.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF432C7E"));
            ProgressBar_CreateDomian_CustomizeDomianAlreadyExist.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Customize domain block.
        /// </summary>
        private void CustomizeDomainBlock()
        {
            // Same swap as the other block methods, for the create button of the new-domain prefix
            // screen.
            btnCreateDomian_CustomizeDomian.Visibility = Visibility.Hidden;
            ProgressBar_CreateDomian_CustomizeDomian.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF432C7E"));
            ProgressBar_CreateDomian_CustomizeDomian.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// DomainAlreadyExist block.
        /// </summary>
        private void DomainAlreadyExist_AnyJoinBlock()
        {

        }

        /// <summary>
        /// Enter password block.
        /// </summary>
        private void EnterPasswordBlock()
        {
            // Hides the login button of the password screen while the login started in
            // btnLogin_afterDomainCreate_Click runs.
            btnLogin_afterDomainCreate.Visibility = Visibility.Hidden;
            ProgressBar_AfterDomainCreate.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF432C7E"));
            ProgressBar_AfterDomainCreate.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Domain available block.
        /// </summary>
        private void DomainAvailableBlock()
        {
            // Hides the create button of the domain-available screen while CreateAccount runs.
            btnCreateDomain.Visibility = Visibility.Hidden;
            ProgressBarCreateDomian_DomainAvailable.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF432C7E"));
            ProgressBarCreateDomian_DomainAvailable.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// SignUp block.
        /// </summary>
        private void MainSignUpBlock()
        {
            // Hides the sign-up button of the main screen and shows its progress bar.
            btnSignUp.Visibility = Visibility.Hidden;
            ProgressBarLogin.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF432C7E"));
            ProgressBarLogin.Visibility = Visibility.Visible;

        }


        /// <summary>
        /// Reverses BlockUI, choosing the controls from MODE as it is at this call. BlockUI and
        /// UnBlockUI each read MODE at their own call, so they restore the same button only when
        /// MODE has not changed in between.
        /// </summary>
        public void UnBlockUI()
        {
            try
            {
                // The control is enabled before the switch, so it becomes usable even if the
                // mode-specific step throws.
                this.IsEnabled = true;

                switch (MODE)
                {
                    case WindowsMode.MainSignUp: MainSignUpUnBlock(); break;
                    case WindowsMode.CustomizeDomain: CustomizeDomainUnBlock(); break;
                    case WindowsMode.CustomizeDomainAlreadyExits: CustomizeDomainAlreadyExitsUnBlock(); break;
                    case WindowsMode.DomainAlreadyExist_AdminApprove: DomainAlreadyExist_AnyJoinUnBlock(); break;
                    case WindowsMode.DomainAlreadyExist_AnyJoin: DomainAlreadyExist_AnyJoinUnBlock(); break;
                    case WindowsMode.DomainAvailable: DomainAvailableUnBlock(); break;
                    case WindowsMode.EnterPassword: EnterPasswordUnBlock(); break;
                }

            }
            catch (Exception ex)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_SignUp BlockUI" + ex.Message, LoggingLevel.Error);
            }

        }

        /// <summary>
        /// CustomizeDomainAlreadyExits unblock.
        /// </summary>
        private void CustomizeDomainAlreadyExitsUnBlock()
        {
            // Brings back the create button and hides the progress bar that
            // CustomizeDomainAlreadyExitsBlock showed.
            btnCreateDomian_CustomizeDomianAlreadyExist.Visibility = Visibility.Visible;
            ProgressBar_CreateDomian_CustomizeDomianAlreadyExist.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF432C7E"));
            ProgressBar_CreateDomian_CustomizeDomianAlreadyExist.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Customize domain unblock.
        /// </summary>
        private void CustomizeDomainUnBlock()
        {
            // Reverse of CustomizeDomainBlock for the new-domain prefix screen.
            btnCreateDomian_CustomizeDomian.Visibility = Visibility.Visible;
            ProgressBar_CreateDomian_CustomizeDomian.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF432C7E"));
            ProgressBar_CreateDomian_CustomizeDomian.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// DomainAlreadyExist unblock.
        /// </summary>
        private void DomainAlreadyExist_AnyJoinUnBlock()
        {

        }

        /// <summary>
        /// Enter password unblock.
        /// </summary>
        private void EnterPasswordUnBlock()
        {
            // Reverse of EnterPasswordBlock; the login button is visible again.
            btnLogin_afterDomainCreate.Visibility = Visibility.Visible;
            ProgressBar_AfterDomainCreate.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF432C7E"));
            ProgressBar_AfterDomainCreate.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Domain available unblock.
        /// </summary>
        private void DomainAvailableUnBlock()
        {
            // Reverse of DomainAvailableBlock; the create button is visible again.
            btnCreateDomain.Visibility = Visibility.Visible;
            ProgressBarCreateDomian_DomainAvailable.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF432C7E"));
            ProgressBarCreateDomian_DomainAvailable.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// SignUp unblock.
        /// </summary>
        private void MainSignUpUnBlock()
        {
            // Reverse of MainSignUpBlock; the sign-up button is visible again.
            btnSignUp.Visibility = Visibility.Visible;
            ProgressBarLogin.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF432C7E"));
            ProgressBarLogin.Visibility = Visibility.Collapsed;

            // Empty domain BEFORE creating domian, bcoz for next time no need to check for the URLS
            strdomainURL = String.Empty;
        }
        #endregion

        /// <summary>
        /// To check Netowrk is avilable or not.
        /// </summary>
        /// <returns></returns>
        public bool Network()
        {
            // Starts as true, so if the check below throws, the method reports the network as
            // available after unblocking the UI.
            bool NetWork = true;
            try
            {
                // GetIsNetworkAvailable only tells whether some non-loopback, non-tunnel interface
                // is up; it does not show that any server can be reached.
                NetWork = NetworkInterface.GetIsNetworkAvailable();

                if (!NetWork)
                {
                    // When offline, the unblock and the message are queued on the main frame's
                    // dispatcher with BeginInvoke. This method therefore returns false at once,
                    // and the UI work runs on the dispatcher thread whichever thread called
                    // Network.
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            UnBlockUI();
                            ConnectorHelper.ShowMessage("No network available!!! Try again.", "Unable To Connect", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                        }
                        catch (Exception exception)
                        {
                            Helper.WriteToLogFile("OC_SignUp.cs  Network Ex_" + exception.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
                return NetWork;
            }
            catch (Exception ex)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_SignUp Network" + ex.Message, LoggingLevel.Error);
            }
            return NetWork;
        }

        /// <summary>
        /// Uses Invoke, unlike the BeginInvoke in Network, so the caller waits until the queued
        /// call has run on the main frame's thread. Any failure inside it is swallowed without
        /// logging.
        /// </summary>
        public void GenericErrorMessage()
        {
            oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    SeldaTra.ConnectorHelper.ShowMessage(SeldaTra.Constants.STR_DEFAULT_UNEXPECTED_ERROR,
                    oC_UC_Login.uC_LoginScreen.resBundle.GetString(@"CommonResourceBundle", "str_dortevan"),
                   "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    SeldaTra.GoogleAnalyticsLogger.LogEvent("Account Management", "Sign up", "Failed : Error");
                }
                catch (Exception)
                {

                }
            }));
        }
        #endregion

        #region Create Domain

        /// <summary>
        /// Show the main signup screen
        /// </summary>
        /// <param name="email"></param>
        public void ShowMainSignUp(String email)
        {
            try
            {
                // Only switches MODE and redraws. Unlike MainSignUp(string), it leaves the e-mail
                // boxes as they are.
                MODE = WindowsMode.MainSignUp;
                ChangeWindowMode();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ShowDomainAvailable" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Show the domain Availability screen, if not then show cutomize
        /// </summary>
        /// <param name="domainName"></param>
        public void ShowDomainAvailable(String domainName)
        {
            try
            {
                // The domain name is both shown and kept in domainKey. btnCreateDomain_Click later
                // sends the shown text, and a later switch to the customize screen uses domainKey
                // as the suffix.
                MODE = WindowsMode.DomainAvailable;
                txtDomainName_beforeDomainCreate.Text = domainName;
                domainKey = domainName;
                ChangeWindowMode();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ShowDomainAvailable" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Show Password screen
        /// </summary>
        /// <param name="domainName"></param>
        public void ShowEnterPassword(String domain_key, String domain_url, String emailId, bool join = false)
        {
            try
            {
                // strdomainURL and emailID are stored so the forgot-password and reset paths see
                // the domain just created or joined.
                MODE = WindowsMode.EnterPassword;

                strdomainURL = domain_url;
                emailID = emailId;

                // The domain URL goes into three places: this label, domainUrlAfterCreateDomain
                // and strdomainURL. btnLogin_afterDomainCreate_Click reads
                // domainUrlAfterCreateDomain and txtEmailId_afterCreatedomain.
                txtDomainName_afterDomainCreate.Text = domain_url;

                txtEmailId_afterCreatedomain.Text = emailId;

                // Remove last password
                txtboxPassword.Password = String.Empty;

                domainUrlAfterCreateDomain.Text = domain_url;

                // join true means the user was added to a domain that already exists: the header
                // reads as an addition and the footer is blank. false shows the created-domain
                // wording.
                if (join == true)
                {
                    txtDomainName_afterDomainCreate_header.Text = "You are added to";
                    txtDomainName_afterDomainCreate_footer.Text = "";
                }
                else
                {
                    txtDomainName_afterDomainCreate_header.Text = "Domain";
                    txtDomainName_afterDomainCreate_footer.Text = "Successfully created";
                }

                // Next Mode change.
                ChangeWindowMode();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ShowEnterPassword" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// To remove the selected state from the selected radiobutton.
        /// </summary>
        private void txtboxCustomizeDomainAlreadyExist_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Letters, top-row and keypad digits, minus and Backspace count as edits; arrows,
                // Shift and similar keys leave the selection as it is. An edit means the text no
                // longer matches the chosen suggestion, so all radios are unchecked, but only when
                // the panel holds exactly three of them; any other count keeps its selection.
                if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key == Key.OemMinus) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key == Key.Back))
                {
                    // To uncheck the last one.
                    if (stcDomailURLS != null && stcDomailURLS.Children.Count == 3)
                    {
                        ((RadioButton)stcDomailURLS.Children[0]).IsChecked = false;
                        ((RadioButton)stcDomailURLS.Children[1]).IsChecked = false;
                        ((RadioButton)stcDomailURLS.Children[2]).IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp txtboxCustomizeDomainAlreadyExist_KeyUp" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Show Customize screen
        /// </summary>
        /// <param name="domainName"></param>
        public void ShowCustomizeDomainAlreadyExits(String domain_key, String domain_suggestions, String domain_url, bool empty = true)
        {
            try
            {
                // reset values to firsttime
                this.domain_key = domain_key;
                // The parameters share their names with the fields, so the this qualifier is what
                // makes these lines store the arguments in the fields.
                this.domain_suggestions = domain_suggestions;
                this.domain_url = domain_url;
                // MODE is set before the radios are built and before ChangeWindowMode. The Show
                // method that then runs empties the prefix box and focuses it.
                MODE = WindowsMode.CustomizeDomainAlreadyExits;

                txtDomainAlreadyExits.Text = domain_url;

                // To set the last key
                if (empty == true)
                {
                    // With empty false, the suffix label keeps its previous text, so a caller can
                    // redraw the screen without replacing the key. With true it becomes a dash
                    // plus domain_key, for example '-acme'.
                    txtDomainKeyDomainAlreadyExist.Text = "-" + domain_key;
                }

                // Old suggestion radios are removed first so that repeated calls do not keep
                // adding buttons.
                ClearDomain();

                // Split on commas with no trimming and no removal of empty entries: 'a,b,c' gives
                // three radios, 'a, b' gives a second radio with a leading space, and an empty
                // string gives one radio with empty text. A null string throws; the catch below
                // logs it and the screen is not switched.
                String[] actual_radio = domain_suggestions.Split(',');

                // To make it Visible
                stcDomailURLS.Visibility = Visibility.Visible;

                foreach (String radiovalues in actual_radio)
                {
                    RadioButton rBtnSuggFirst = new RadioButton();
                    TextBlock domainName = new TextBlock();
                    domainName.Text = radiovalues;
                    rBtnSuggFirst.Content = domainName;

                    rBtnSuggFirst.Visibility = Visibility.Visible;

                    // Each radio copies its text into the prefix box when checked; the KeyUp
                    // handler clears the check when the user types over it.
                    rBtnSuggFirst.Checked += new RoutedEventHandler(rButtomSuggFirst_Checked);
                    // FindResource throws if RadioButtonStyle cannot be found, and the catch below
                    // then ends the whole method.
                    rBtnSuggFirst.Style = (Style)FindResource("RadioButtonStyle");
                    stcDomailURLS.Children.Add(rBtnSuggFirst);
                }

                txtboxCustomizeDomainAlreadyExist.Focus();
                ChangeWindowMode();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ShowCustomizeDomainAlreadyExits" + ex.Message, LoggingLevel.Error);
            }
        }


        /// <summary>
        /// Clear All child elements
        /// </summary>
        private void ClearDomain()
        {
            try
            {
                // Only the suggestion panel is cleared; gridDomains, which holds the user's domain
                // list, is cleared in ShowUserAlreadyExist.
                stcDomailURLS.Children.Clear();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ClearDomain" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// To set the domain which is clicked on textbox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rButtomSuggFirst_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The TextBlock cast matches how the suggestion radios are built; the IsChecked
                // test guards against being called for a radio that is not checked.
                RadioButton rBtn = sender as RadioButton;

                if (rBtn != null)
                {
                    if (rBtn.IsChecked == true)
                    {
                        TextBlock text = (TextBlock)rBtn.Content;
                        if (text != null)
                        {
                            // The chosen suggestion replaces the prefix text;
                            // btnCreateDomian_CustomizeDomianAlreadyExist_Click later joins it to
                            // the suffix label.
                            txtboxCustomizeDomainAlreadyExist.Text = text.Text;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ShowCustomizeDomainAlreadyExits" + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        #region Request to Admin for comfirmations
        /// <summary>
        /// Show Admin label, if approvale needed.
        /// </summary>
        /// <param name="domainName"></param>
        public void ShowomainAlreadyExist_AdminApprove(String domainName, String adminName)
        {
            // The display gets a fixed host suffix added to the short name, while domainKey keeps
            // the short name alone.
            MODE = WindowsMode.DomainAlreadyExist_AdminApprove;
            txtDomainName_DomainAlreadyExist.Text = domainName + ".chatapp.example";
            domainKey = domainName;
            // AdminName is stored before ChangeWindowMode, because
            // ShowDomainAlreadyExist_AdminApprove copies it into nameAdmin during the switch.
            AdminName = adminName;
            ChangeWindowMode();
        }


        /// <summary>
        /// Show Admin label, if approvale needed.
        /// </summary>
        /// <param name="domainName"></param>
        public void ShowomainAlreadyExist_CustomizeRequest(String domainName)
        {
            // Same mode and display as the admin-approve entry, but AdminName keeps the value of
            // an earlier call, or stays empty if there was none.
            MODE = WindowsMode.DomainAlreadyExist_AdminApprove;
            txtDomainName_DomainAlreadyExist.Text = domainName + ".chatapp.example";
            domainKey = domainName;
            ChangeWindowMode();
        }

        // Display the UI with List of Domains in Radio buttons
        public void ShowUserAlreadyExist(List<string> domainURLS, string emailId, string domainName)
        {
            try
            {
                // The old radios are removed below before new ones are added, so a redraw from
                // stcBack does not duplicate them.
                MODE = WindowsMode.UserAlreadyExist;

                // Clear the children
                gridDomains.Children.Clear();
                emailID = emailId;
                // Keeps this list object itself, so stcBack can rebuild the screen from it and the
                // Clear in btnSignUp_Click empties it.
                AlldomainURLS = domainURLS;

                domainKey = domainName;

                // With one domain no choice is needed: strdomainURL is set at once so
                // btnLogin_UserAlreadyExist_Click can go ahead, and the create-domain option stays
                // visible. With several domains strdomainURL is not changed here; it changes when
                // a radio is checked.
                if (domainURLS.Count == 1)
                {
                    txtDomainName_Single.Text = domainURLS[0];
                    strdomainURL = domainURLS[0];

                    // The single domain is also written to domainUrlAfterCreateDomain, the label
                    // the password login reads.
                    domainUrlAfterCreateDomain.Text = domainURLS[0];

                    txtHelpTxt_MUlti.Visibility = Visibility.Collapsed;
                    borderDomainURLS.Visibility = Visibility.Collapsed;
                    txtHelpTxt_Single.Visibility = Visibility.Visible;

                    stcCreateDomain_UserAlreadyExist.Visibility = Visibility.Visible;
                    txtContactUs_UserAlreadyExist.Visibility = Visibility.Collapsed;
                }
                else
                {
                    txtHelpTxt_MUlti.Visibility = Visibility.Visible;
                    borderDomainURLS.Visibility = Visibility.Visible;
                    txtHelpTxt_Single.Visibility = Visibility.Collapsed;

                    CreateRadioButton(domainURLS);
                }
                // ChangeWindowMode runs after the panels are ready; if building them throws, the
                // catch skips the switch and the previous screen stays.
                ChangeWindowMode();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ShowUserAlreadyExist" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Create radio buttons 
        /// Check height is also one to one pixel distance, 447 x 40 OK
        /// </summary>
        /// <param name="domainURLS"></param>
        private void CreateRadioButton(List<string> domainURLS)
        {
            // One radio per URL, each with a TextBlock as content, which rButton_Checked casts
            // back to read the URL.
            foreach (string str in domainURLS)
            {
                RadioButton rBtnAlm = new RadioButton();
                TextBlock textBlock = new TextBlock();
                textBlock.Text = str;
                rBtnAlm.Content = textBlock;
                rBtnAlm.Style = (Style)FindResource("RadioButtonStyle");
                rBtnAlm.Checked += new RoutedEventHandler(rButton_Checked);
                gridDomains.Children.Add(rBtnAlm);
            }

            RadioButton radio = ((RadioButton)gridDomains.Children[0]);

            // To remove padding from the border.
            if (gridDomains.Children.Count < 4)
            {
                // Up to three domains are drawn without a border or margin; from four on the list
                // gets a one-pixel border and padding. For example, 3 URLs give thickness 0, and 5
                // URLs give thickness 1 with margins 5,3,5,3.
                borderDomainURLS.BorderThickness = new Thickness(0);
                gridDomains.Margin = new Thickness(0);
            }
            else
            {
                borderDomainURLS.BorderThickness = new Thickness(1);
                gridDomains.Margin = new Thickness(5, 3, 5, 3);
            }

            // More than two domains hides the create-domain option and shows contact-us instead: 2
            // URLs keep create-domain, 3 URLs switch to contact-us. btnCustomize_Click uses the
            // matching limit of fewer than three.
            if (gridDomains.Children.Count > 2)
            {
                stcCreateDomain_UserAlreadyExist.Visibility = Visibility.Collapsed;
                txtContactUs_UserAlreadyExist.Visibility = Visibility.Visible;
            }
            else
            {
                stcCreateDomain_UserAlreadyExist.Visibility = Visibility.Visible;
                txtContactUs_UserAlreadyExist.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Set domain value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets strdomainURL from the checked radio's text; btnLogin_UserAlreadyExist_Click
                // requires that value, and the reset request sends it.
                RadioButton rBtn = sender as RadioButton;
                if (rBtn != null)
                {
                    if (rBtn.IsChecked == true)
                    {
                        TextBlock text = (TextBlock)rBtn.Content;
                        if (text != null)
                        {
                            strdomainURL = text.Text;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp rButton_Checked" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// After send request to admin.
        /// </summary>
        /// <param name="domainName"></param>
        public void ShowAfterSendRequest_AdminApprove(string domainURL, String domainName, String emailId)
        {
            try
            {
                // domainURL is only displayed, domainName is kept as domainKey, and emailId goes
                // both into emailID and onto the screen.
                MODE = WindowsMode.AfterSendRequest_AdminApprove;
                emailID = emailId;

                domainKey = domainName;
                txtDomainName_AdminRequest.Text = domainURL;
                txtEmailId_AdminApprove.Text = emailId;
                ChangeWindowMode();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ShowAfterSendRequest_AdminApprove" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Create domain button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCreateDomain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // BlockUI runs before the request, so the control is disabled and the create
                // button replaced by its progress bar while CreateAccount works. The name sent is
                // the text on screen, which ShowDomainAvailable filled.
                BlockUI();
                oC_Sub_SignUp_StartSignUp.CreateAccount(txtDomainName_beforeDomainCreate.Text);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ShowDomainAvailable" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Start Customize domain 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With a known list of fewer than three domains, a modal dialog first asks whether
                // to sign in to an existing domain instead. With no list, or with three or more
                // domains, the customize screen opens directly. A list emptied by btnSignUp_Click
                // has Count 0 and so takes the dialog path.
                if (AlldomainURLS != null && AlldomainURLS.Count < 3)
                {
                    ConfirmNewSignUp confirmWindow = new ConfirmNewSignUp(DomainDetails, this);
                    confirmWindow.ShowDialog();
                    // GetInfo is read after ShowDialog returns: 0 leads to the existing-domain
                    // login path, and any other value to customization.
                    int flag = confirmWindow.GetInfo();

                    if (flag == 0)
                    {
                        // This path needs strdomainURL to be set; otherwise
                        // btnLogin_UserAlreadyExist_Click only shows a select-domain message.
                        btnLogin_UserAlreadyExist_Click(null, null);
                    }
                    else
                    {

                        MODE = WindowsMode.CustomizeDomain;
                        // The gray foreground marks the placeholder text.
                        // txtboxCustomizeDomain_KeyDown clears it on the first key, and
                        // btnCreateDomian_CustomizeDomian_Click refuses to submit while the text
                        // is still gray.
                        txtboxCustomizeDomain.Foreground = Brushes.Gray;
                        txtboxCustomizeDomain.Text = "Enter prefix";
                        // ShowCustomizeDomain is called directly instead of through
                        // ChangeWindowMode; with MODE already set, the result is the same.
                        ShowCustomizeDomain();
                    }
                }
                else
                {
                    MODE = WindowsMode.CustomizeDomain;
                    txtboxCustomizeDomain.Foreground = Brushes.Gray;
                    txtboxCustomizeDomain.Text = "Enter prefix";
                    ShowCustomizeDomain();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp btnCustomize_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Login after Domain created screen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLogin_afterDomainCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Trimming is only used for the emptiness check: a password made only of spaces is
                // refused, but any other password is passed exactly as typed, spaces included.
                if (txtboxPassword.Password.Trim().Length > 0)
                {
                    BlockUI();
                    // E-mail and domain are read from the labels the Show methods filled, so the
                    // values sent are the ones the user sees.
                    oC_UC_Login.LoginAfterDomianCreate(txtEmailId_afterCreatedomain.Text, txtboxPassword.Password, domainUrlAfterCreateDomain.Text);
                }
                else
                {
                    SeldaTra.ConnectorHelper.ShowMessage("Please enter valid credentials.",
                    oC_UC_Login.uC_LoginScreen.resBundle.GetString(@"CommonResourceBundle", "str_dortevan"),
                    "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp btnLogin_afterDomainCreate_Click" + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        #region ButtonClick
        /// <summary>
        /// If click ed on Change Mode
        /// Change the windows mode to main signup page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stcBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Back from the forgot-password step returns to the domain list; from any other
                // screen it goes to the main sign-up form and hides the suggestion panel.
                if (MODE == WindowsMode.EnterPassword_ForgotFlow)
                {
                    // Going back from the forgot-password step returns to the domain list with the
                    // same list and e-mail. The current domainKey is passed as domainName, so it
                    // keeps the short name.
                    ShowUserAlreadyExist(AlldomainURLS, emailID, domainKey);
                }
                else
                {
                    stcDomailURLS.Visibility = Visibility.Collapsed;
                    ShowMainSignUp("");
                }

                // To get the textbox fur change email
                if (MODE == WindowsMode.MainSignUp && txtEmailNonEditMode.Visibility == Visibility.Visible)
                {
                    // MODE is MainSignUp here only after the else branch. If the read-only e-mail
                    // display is showing, the form switches to edit mode so the user can change
                    // the address.
                    txtEmailId_beforeCreatedomain_MouseLeftButtonDown(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp stcBack_MouseLeftButtonUp" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Button click ok in admin alert popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGotIt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ends this flow by asking the login control to show its login screen.
                oC_UC_Login.ShowLogin();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp btnGotIt_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Login process
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLogin_UserAlreadyExist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // strdomainURL is the selection guard, set either by the radio list or by the
                // single-domain case. Switching to the forgot-password mode also sends a reset
                // request, because ShowEnterPassword_ForgotFlow calls ResetPassword_Click.
                if (!String.IsNullOrEmpty(strdomainURL))
                {
                    // To knwo when pressed the forgot
                    // Point back to prev page.
                    MODE = WindowsMode.EnterPassword_ForgotFlow;
                    ChangeWindowMode();
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please select domain.",
                    oC_UC_Login.uC_LoginScreen.resBundle.GetString(@"CommonResourceBundle", "str_dortevan"),
                    "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp btnLogin_UserAlreadyExist_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Create cutomize domain.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCreateDomian_CustomizeDomian_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A gray foreground means the placeholder is still in the box, so it is refused
                // just like empty text. The test compares brush objects, so it depends on the same
                // Brushes.Gray object that btnCustomize_Click sets.
                if (txtboxCustomizeDomain.Foreground == Brushes.Gray)
                {
                    ConnectorHelper.ShowMessage("Please enter valid Domain URL.",
                    oC_UC_Login.uC_LoginScreen.resBundle.GetString(@"CommonResourceBundle", "str_dortevan"),
                   "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                }
                else if (txtboxCustomizeDomain.Text.Length > 0)
                {
                    String domainName = txtboxCustomizeDomain.Text;
                    // Only the first and last characters are checked: '-sales' and 'sales_' are
                    // refused, 'sa-les' passes, and no other character is checked here.
                    if (domainName.StartsWith("-") || domainName.StartsWith("_") || domainName.EndsWith("-") || domainName.EndsWith("_"))
                    {
                        ConnectorHelper.ShowMessage("Domain name must start and end with alpha-numeric characters.",
                        oC_UC_Login.uC_LoginScreen.resBundle.GetString(@"CommonResourceBundle", "str_dortevan"),
                       "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);

                    }
                    else
                    {
                        BlockUI();
                        // Prefix and suffix label are joined with no separator because the label
                        // already starts with a dash: 'sales' plus '-acme' gives 'sales-acme'.
                        oC_Sub_SignUp_StartSignUp.CreateAccount(domainName + txtDomainKey.Text);
                    }
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please enter valid Domain URL.",
                    oC_UC_Login.uC_LoginScreen.resBundle.GetString(@"CommonResourceBundle", "str_dortevan"),
                   "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp btnCreateDomian_CustomizeDomian_Click" + ex.Message, LoggingLevel.Error);
            }

        }
        #endregion

        #region UserDefine

        /// <summary>
        /// Show the login screen and show will show Error message if user already exist.
        /// </summary>
        public void ShowLoginUserAlreadyExist(String emailId, String message)
        {

            // Shows the message first, then asks the login control to show its login screen with
            // the given address.
            ConnectorHelper.ShowMessage(message,
                    oC_UC_Login.uC_LoginScreen.resBundle.GetString(@"CommonResourceBundle", "str_dortevan"),
                   "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);

            oC_UC_Login.ShowLogin(emailId);
        }

        /// <summary>
        /// To focus txt box if secondary textbox in focussed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDomainKey_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clicking the suffix label sends focus to the prefix box, and the caret goes after
            // the existing text so typing continues the prefix.
            this.txtboxCustomizeDomain.Focus();
            this.txtboxCustomizeDomain.SelectionStart = this.txtboxCustomizeDomain.Text.Length;
        }

        /// <summary>
        /// Create cutomize domain.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCreateDomian_CustomizeDomianAlreadyExist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // strdomainURL is stored before the request, so later steps see the name just
                // requested; for example, 'team' in the box and '-acme' in the label give
                // 'team-acme'.
                BlockUI();
                strdomainURL = txtboxCustomizeDomainAlreadyExist.Text + txtDomainKeyDomainAlreadyExist.Text;
                oC_Sub_SignUp_StartSignUp.CreateAccount(strdomainURL);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp btnCreateDomian_CustomizeDomianAlreadyExist_Click" + ex.Message, LoggingLevel.Error);
            }

        }

        /// <summary>
        /// To rerdiret the focus if clicked on first textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDomainKeyCustomizeAlready_GotFocus(object sender, RoutedEventArgs e)
        {
            // Sends focus to the prefix box; ShowCustomizeDomainAlreadyExits also calls this
            // directly with null arguments.
            this.txtboxCustomizeDomainAlreadyExist.Focus();
        }


        /// <summary>
        /// Passes control back to the login control's ShowSignUp.
        /// </summary>
        private void lnkTakeATour_Click(object sender, RoutedEventArgs e)
        {
            oC_UC_Login.ShowSignUp();
        }

        /// <summary>
        /// To redirect the TOS led to website 
        /// </summary>
        private void TOS_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the terms page in the system's default browser.
            Helper.LaunchURLInDefaultBrowser("http://blog.chatapp.example/tos");
        }

        /// <summary>
        /// To redirect to contact my about page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Contact_Click(object sender, RoutedEventArgs e)
        {
            // Opens the contact page in the default browser; ContactUs_Click sends logs instead.
            Helper.LaunchURLInDefaultBrowser("http://chatapp.example/contact-us");
        }

        /// <summary>
        /// To clear the grey color when clicked in cusomized textbox
        /// </summary>
        private void txtboxCustomizeDomain_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyDown runs before the typed character reaches the box, so the placeholder is
            // removed before the first character is inserted. The new brush is no longer
            // Brushes.Gray, so the create button's placeholder test then passes.
            if (txtboxCustomizeDomain.Foreground == Brushes.Gray)
            {
                txtboxCustomizeDomain.Text = "";
                txtboxCustomizeDomain.Foreground = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF343434"));
            }
        }

        private void txtEmailId_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void txtEmailId_MouseLeave(object sender, MouseEventArgs e)
        {

        }
        #endregion
        /// <summary>
        /// Focus the password box once the UI is idle.
        /// </summary>
        internal void SetTxtBoxFocus()
        {
            try
            {
                // Queued at ContextIdle so the password box gets focus after layout has settled,
                // which lets callers use this right after changing screens.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                  new Action(() => this.txtboxPassword.Focus()));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp SetTxtBoxFocus" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// User Control Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // ContactUs_Click reaches the main frame through userControlSupport, so it depends
                // on this having run; if oC_UC_Login is unset at load time, the exception is only
                // logged.
                this.userControlSupport.MainFrameControl = oC_UC_Login.uC_LoginScreen.MainFrameControl;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp UserControl_Loaded" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// To Send logs 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContactUs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Domain and login ID are taken from the main frame's login control text boxes,
                // not from this sign-up control's fields.
                String domainurl = this.userControlSupport.MainFrameControl.loginUserControl.txtDomainURL.Text;
                String emailid = this.userControlSupport.MainFrameControl.loginUserControl.txtLoginID.Text;
                SendLogToHub.CreateLogs(domainurl, emailid, false, userControlSupport.MainFrameControl);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ContactUs_Click ContactUs_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// To reset the password
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sends emailID and strdomainURL as they are; ShowEnterPassword_ForgotFlow fills
                // both before calling this with null arguments.
                oC_Sub_SignUp_StartSignUp.ResertPassword(emailID, strdomainURL);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp ResetPassword_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// To cancel the signup process
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelSignUpprocess(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Asks a Yes/No question and then reads the answer from
                // ConnectorHelper.mstrResult, comparing it without regard to case. Only Yes hides
                // the suggestions and returns to the main form; No keeps the current screen.
                ConnectorHelper.ShowMessage("Do you want to cancel the signup process and go back to starting screen?", "Cancel signup?", "YesNo", "Exclamation", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    stcDomailURLS.Visibility = Visibility.Collapsed;
                    ShowMainSignUp("");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_SignUp CancelSignUpprocess" + ex.Message, LoggingLevel.Error);
            }
        }

    }
}
