/*
 * Runs a multi-step signup flow in a WPF app, one modal window per step. Each step queues a new
 * window on the application dispatcher and binds it to a view model that holds this controller.
 * Those view models call the internal methods here to move forward. CheckDomainAvailability lazily
 * resolves the data service and branches on the server's availability reply. Signup and
 * SignupAndShowLoginViewModel then submit the account and open either a login window or the domain
 * entry window. Email, domain and signup URL live on the instance, while the open window is
 * tracked in a static field, and results leave the flow through Messenger.Default as
 * LoginDataModel or SignupController messages.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using FenroDorCommons.Interfaces;
using FenroDorCommons.Model;
using DrareTo.ViewModel;
using SeldaTra;
using Unity;
using Unity.Resolution;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using DrareTo.Views;

namespace DrareTo {
    public class SignupController : IDisposable {
        #region Const
        /// <summary>
        /// Format pattern for a signup window title; the {0} slot is filled through string.Format.
        /// </summary>
        public const string SignUpWindowTitle = "Signup for {0}";

        #endregion

        #region Private data Members

        /// <summary>
        /// Used once to resolve the data service, and disposed together with this controller in
        /// Dispose.
        /// </summary>
        private IUnityContainer _container;
        /// <summary>
        /// Resolved on the first CheckDomainAvailability call. Signup and
        /// SignupAndShowLoginViewModel use it without a null check, so they need that call to have
        /// run first.
        /// </summary>
        private IMangoDataService _mangoDataService;

        /// <summary>
        /// Static, so it is shared by every instance. It is assigned inside each dispatcher
        /// callback just before ShowWindowAsDialog and cleared by CurrentWindowOnClosed.
        /// </summary>
        private static Window _currentWindow;

        #endregion

        #region Properties
        /// <summary>
        /// Passed to the data service as its "pstrServerURL" argument, and scanned by GetMainDomain
        /// to pick the host suffix.
        /// </summary>
        public string SignupUrl { get; internal set; }

        /// <summary>
        /// Holds only the domain part without the host suffix. It is set from the availability
        /// reply and later from the signup reply.
        /// </summary>
        public string DomainName { get; internal set; }

        /// <summary>
        /// Example: DomainName "acme" with a SignupUrl containing ".teamservice.example" gives
        /// "acme.teamservice.example".
        /// </summary>
        public string SignupDomainUrl => DomainName + GetMainDomain();

        /// <summary>
        /// Keeps the last non-empty email passed to CheckDomainAvailability. Every later service
        /// call and login hand-off uses it.
        /// </summary>
        public string SignupEmailId { get; internal set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the container and seeds the URL; the service itself is resolved later, on
        /// first use.
        /// </summary>
        public SignupController(IUnityContainer container) {
            _container = container;
            SignupUrl = Constants.SIGNUP_URL_Selected;
        }

        #endregion

        #region External Methods
        /// <summary>
        /// Does nothing while a window is tracked. The window is built inside BeginInvoke, so this
        /// returns before it appears, and errors while building it are logged rather than thrown to
        /// the caller.
        /// </summary>
        public void ShowInitialSignupWindow() {
            if (_currentWindow != null) {
                return;
            }
            var dispatcher = Application.Current.Dispatcher;
            dispatcher.BeginInvoke(new Action(() => {
                try {
                    _currentWindow = new Views.EmailSignUp {
                        DataContext = new EmailSignUpViewModel(this)
                    };
                    ShowWindowAsDialog();
                }
                catch (Exception ex) {
                    Helper.WriteToLogFile("SignUpController.cs  ShowInitialSignupWindow Ex_" + ex.Message, LoggingLevel.Error);
                } // To display Modal windows
            })); // To invoke it Asynchronously
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Branches are tried in this order: public domain, available, invalid email, existing
        /// domain URLs, suggestions. The first match wins, so a reply that is both public and
        /// available goes to CreateNewDomain. If no branch matches, the current window stays open
        /// with no error shown.
        /// </summary>
        internal void CheckDomainAvailability(ViewModelBase sender, string emailId = "") {
            var viewModel = sender as EmailSignUpViewModel;
            if (viewModel == null) {
                return;
            }

            // Clears any earlier error so a retry does not keep showing the previous message.
            viewModel.ErrorText = "";
            viewModel.IsError = false;
            // An empty argument keeps the earlier SignupEmailId, so calling again with the default
            // value re-checks the last address.
            if (!string.IsNullOrEmpty(emailId)) {
                SignupEmailId = emailId;
            }
            // Resolved only once, with SignupUrl supplied as the constructor parameter. Later
            // changes to SignupUrl do not reach the service this instance already holds.
            if (_mangoDataService == null) {
                _mangoDataService = _container.Resolve<IMangoDataService>(new ParameterOverride("pstrServerURL", SignupUrl));
            }
            try {
                FenroDorCommons.Model.SignUp.DomainAvailability.RootObject domainAvailabilityResponse = _mangoDataService.CheckDomainAvailability(SignupEmailId);
                if (domainAvailabilityResponse != null) {
                    // Stored before branching so every following window, and SignupDomainUrl, see
                    // the returned domain.
                    DomainName = domainAvailabilityResponse.ms_response.domain_name;
                    if (domainAvailabilityResponse.ms_response.public_domain) {
                        // The current view model is told to close, and the next window is only
                        // queued. It is created after this method returns, when the dispatcher
                        // runs the callback.
                        viewModel.CloseTrigger = true;
                        var dispatcher = Application.Current.Dispatcher;
                        dispatcher.BeginInvoke(new Action(() => {
                            try {
                                _currentWindow = new Views.CreateNewDomain {
                                    DataContext = new CreateNewDomainViewModel(this, domainAvailabilityResponse)
                                };
                                ShowWindowAsDialog();
                            }
                            catch (Exception ex) {
                                Helper.WriteToLogFile("SignUpController.cs  CheckDomainAvailability Ex_" + ex.Message, LoggingLevel.Error);
                            } // To display Modal windows
                        })); // To invoke it Asynchronously
                        // Runs straight after queuing, so the event is logged before the next
                        // window is shown.
                        GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, "Is Domain Public:" + domainAvailabilityResponse.ms_response.public_domain);
                    }
                    else if (domainAvailabilityResponse.ms_response.available) {
                        viewModel.CloseTrigger = true;
                        var dispatcher = Application.Current.Dispatcher;
                        dispatcher.BeginInvoke(new Action(() => {
                            try {
                                _currentWindow = new Views.CreateMyAccount {
                                    DataContext = new CreateMyAccountViewModel(this, domainAvailabilityResponse)
                                };
                                ShowWindowAsDialog();
                            }
                            catch (Exception ex) {
                                Helper.WriteToLogFile("SignUpController.cs  CheckDomainAvailability Ex1_" + ex.Message, LoggingLevel.Error);
                            } // To display Modal windows
                        })); // To invoke it Asynchronously
                        GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, "Is Domain Available:" + domainAvailabilityResponse.ms_response.available);
                    }

                    else if (!domainAvailabilityResponse.ms_response.valid) {
                        viewModel.IsViewBusy = false;
                        viewModel.IsError = true;
                        viewModel.ErrorText = "Email-id is not valid";
                        GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, "Is Emailid Invalid:" + domainAvailabilityResponse.ms_response.valid);
                    }
                    else if (domainAvailabilityResponse.ms_response.domain_urls != null && domainAvailabilityResponse.ms_response.domain_urls.Any()) {
                        // Reached only when the domain is neither public nor available and the
                        // email is valid, but the server lists existing domains for it.
                        viewModel.CloseTrigger = true;
                        var dispatcher = Application.Current.Dispatcher;
                        dispatcher.BeginInvoke(new Action(() => {
                            try {
                                _currentWindow = new Views.AssociatedDomains {
                                    DataContext = new AssociatedDomainsViewModel(this, domainAvailabilityResponse)
                                };
                                ShowWindowAsDialog();
                            }
                            catch (Exception ex) {
                                Helper.WriteToLogFile("SignUpController.cs  CheckDomainAvailability Ex2_" + ex.Message, LoggingLevel.Error);
                            } // To display Modal windows
                        })); // To invoke it Asynchronously
                        // The count of associated domain URLs is sent as the event value.
                        GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, "Emailid associated with domains count",
                          domainAvailabilityResponse.ms_response.domain_urls.Count);
                    }
                    else if (!string.IsNullOrEmpty(domainAvailabilityResponse.ms_response.domain_suggestions)) {
                        // Last fallback: only suggested names came back, so the user is sent to
                        // choose a new domain.
                        viewModel.CloseTrigger = true;
                        var dispatcher = Application.Current.Dispatcher;
                        dispatcher.BeginInvoke(new Action(() => {
                            try {
                                _currentWindow = new Views.CreateNewDomain {
                                    DataContext = new CreateNewDomainViewModel(this, domainAvailabilityResponse)
                                };
                                ShowWindowAsDialog();
                            }
                            catch (Exception ex) {
                                Helper.WriteToLogFile("SignUpController.cs  CheckDomainAvailability Ex3_" + ex.Message, LoggingLevel.Error);
                            } // To display Modal windows
                        })); // To invoke it Asynchronously
                        GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name,
                          "Domains Suggested instead of:" + domainAvailabilityResponse.ms_response.domain_urls);
                    }
                }
            }
            catch (Exception ex) {
                viewModel.ErrorText = ex.Message;
                viewModel.IsViewBusy = false;
                viewModel.IsError = true;
                Helper.WriteToLogFile("CheckDomainAvailability Ex::" + ex.Message, true, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Requests the domain prefix + "-" + DomainName; for example, prefix "sales" and
        /// DomainName "acme" request "sales-acme". It relies on _mangoDataService having been
        /// resolved by CheckDomainAvailability.
        /// </summary>
        internal void Signup(CreateNewDomainViewModel viewModel) {
            if (viewModel == null) {
                return;
            }
            viewModel.ErrorText = "";
            viewModel.IsError = false;
            try {
                FenroDorCommons.Model.SignUp.CreateAccount.RootObject signUpResponse = _mangoDataService.SignUpWithEmailId(SignupEmailId, viewModel.DomainNamePreFix + "-" + DomainName);
                if (signUpResponse != null) {
                    // A success_type not listed below changes nothing in the view, but it is still
                    // logged afterwards.
                    switch (signUpResponse.ms_response.success_type) {
                        case "DOMAIN_CREATED":
                            // Removes the host suffix chosen by GetMainDomain. For example,
                            // "sales-acme.chatservice.example" on a chatservice URL leaves
                            // "sales-acme", which SignupDomainUrl then rebuilds into the full
                            // host.
                            DomainName = signUpResponse.ms_response.domain_url.Replace(GetMainDomain(), "");
                            viewModel.CloseTrigger = true;
                            var dispatcher = Application.Current.Dispatcher;
                            dispatcher.BeginInvoke(new Action(() => {
                                try {
                                    _currentWindow = new Views.Login {
                                        DataContext = new LoginViewModel(this, signUpResponse)
                                    };
                                    ShowWindowAsDialog();
                                }
                                catch (Exception ex) {
                                    Helper.WriteToLogFile("SignUpController.cs  Signup Ex_" + ex.Message, LoggingLevel.Error);
                                } // To display Modal windows
                            })); // To invoke it Asynchronously
                            break;
                        // Both outcomes keep the current window open and offer other names.
                        case "DOMAIN_ALREADY_EXISTING":
                        case "USER_ALREADY_PRESENT":
                            // The domain fields are updated only when the server sent a message,
                            // but the suggestions are applied either way.
                            if (!string.IsNullOrEmpty(signUpResponse.ms_response.message)) {
                                viewModel.DomainName = signUpResponse.ms_response.domain_key;
                                viewModel.LastSubmittedDomainUrl = signUpResponse.ms_response.domain_url;
                                // Strips "prefix-" from the returned URL;
                                // "sales-acme.chatservice.example" with prefix "sales" becomes
                                // "acme.chatservice.example".
                                viewModel.DomainUrl = signUpResponse.ms_response.domain_url.Replace(viewModel.DomainNamePreFix + "-", "");
                                viewModel.IsDomainNotAvailable = true;
                            }
                            viewModel.SetDomainSuggestions(signUpResponse.ms_response.domain_suggestions);
                            break;
                    }
                    GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, signUpResponse.ms_response.success_type);
                }
            }
            catch (Exception ex) {
                viewModel.ErrorText = ex.Message;
                viewModel.IsViewBusy = false;
                viewModel.IsError = true;
                Helper.WriteToLogFile("Signup EX_::" + ex.Message, true, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Creates the account with an empty domain argument. Unlike Signup, it does not clear
        /// earlier error state first.
        /// </summary>
        internal void SignupAndShowLoginViewModel(CreateMyAccountViewModel viewModel) {
            if (viewModel == null) {
                return;
            }
            try {
                FenroDorCommons.Model.SignUp.CreateAccount.RootObject signUpResponse = _mangoDataService.SignUpWithEmailId(SignupEmailId, "");
                if (signUpResponse != null) {
                    // Any success_type other than DOMAIN_CREATED sends the user to
                    // CreateNewDomain, seeded with this signup reply.
                    if (signUpResponse.ms_response.success_type == "DOMAIN_CREATED") {
                        // DomainName is taken from domain_key here, not trimmed from domain_url as
                        // Signup does.
                        DomainName = signUpResponse.ms_response.domain_key;
                        viewModel.CloseTrigger = true;
                        var dispatcher = Application.Current.Dispatcher;
                        dispatcher.BeginInvoke(new Action(() => {
                            try {
                                _currentWindow = new Views.Login {
                                    DataContext = new LoginViewModel(this,
                                      signUpResponse)
                                };
                                ShowWindowAsDialog();
                            }
                            catch (Exception ex) {
                                Helper.WriteToLogFile("SignUpController.cs  SignupAndShowLoginViewModel Ex_" + ex.Message, LoggingLevel.Error);
                            } // To display Modal windows
                        })); // To invoke it Asynchronously
                    }
                    else {
                        viewModel.CloseTrigger = true;
                        var dispatcher = Application.Current.Dispatcher;
                        dispatcher.BeginInvoke(new Action(() => {
                            try {
                                _currentWindow = new Views.CreateNewDomain {
                                    DataContext = new CreateNewDomainViewModel(this,
                                      signUpResponse)
                                };
                                ShowWindowAsDialog();
                            }
                            catch (Exception ex) {
                                Helper.WriteToLogFile("SignUpController.cs  SignupAndShowLoginViewModel Ex1_" + ex.Message, LoggingLevel.Error);
                            } // To display Modal windows
                        })); // To invoke it Asynchronously
                    }
                    GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, signUpResponse.ms_response.success_type);
                }
            }
            catch (Exception ex) {
                viewModel.ErrorText = ex.Message;
                viewModel.IsViewBusy = false;
                viewModel.IsError = true;
                Helper.WriteToLogFile("SignupAndShowLoginViewModel Ex_::" + ex.Message, true,
                  LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Closes the calling login window and opens a new Login window. That window is bound to a
        /// LoginDataModel prefilled with the signup email and full domain URL, not to a
        /// LoginViewModel.
        /// </summary>
        internal void ShowLoginViewModel(ViewModelBase sender) {
            var viewModel = sender as LoginViewModel;
            if (viewModel == null) {
                return;
            }
            viewModel.CloseTrigger = true;
            viewModel.IsViewBusy = false;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                try {
                    _currentWindow = new Views.Login {
                        DataContext = new LoginDataModel()
                        {
                            LoginEmailId = SignupEmailId,
                            DomainUrl = SignupDomainUrl
                        }
                    };
                    ShowWindowAsDialog();
                }
                catch (Exception ex) {
                    Helper.WriteToLogFile("SignUpController.cs  ShowLoginViewModel Ex_" + ex.Message, LoggingLevel.Error);
                } // To display Modal windows
            }))
            ; // To invoke it Asynchronously
        }

        /// <summary>
        /// Opens no new window. It closes the associated-domains window and hands the email and
        /// domain URL to whatever receiver is registered for LoginDataModel on the default
        /// messenger.
        /// </summary>
        internal void UpdateDataToMainWindowLogin(AssociatedDomainsViewModel viewModel) {
            if (viewModel == null) {
                return;
            }
            viewModel.ErrorText = "";
            viewModel.IsError = false;
            viewModel.CloseTrigger = true;
            viewModel.IsViewBusy = false;
            Messenger.Default.Send<LoginDataModel>(new LoginDataModel() {
                LoginEmailId = SignupEmailId,
                DomainUrl = SignupDomainUrl
            });
        }

        /// <summary>
        /// Same hand-off from the login window, adding the typed password. CloseTrigger is not set
        /// here, so the window is not told to close.
        /// </summary>
        internal void UpdateDataToMainWindowLogin(LoginViewModel viewModel) {
            if (viewModel == null)
            {
                return;
            }

            viewModel.IsViewBusy = false;
            Messenger.Default.Send<LoginDataModel>(new LoginDataModel()
            {
                LoginEmailId = SignupEmailId, Password = viewModel.Password, DomainUrl = SignupDomainUrl
            });
        }

        /// <summary>
        /// Reuses the availability reply kept on the associated-domains view model, so no new
        /// service call is made.
        /// </summary>
        internal void ShowModifyNewDomain(AssociatedDomainsViewModel viewModel) {
            if (viewModel == null) {
                return;
            }
            viewModel.ErrorText = "";
            viewModel.IsError = false;
            viewModel.CloseTrigger = true;
            viewModel.IsViewBusy = false;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                try {
                    _currentWindow = new Views.CreateNewDomain() {
                        DataContext = new CreateNewDomainViewModel(this, viewModel.DomainAvailabilityResponse)
                    };
                    ShowWindowAsDialog();
                }
                catch (Exception ex) {
                    Helper.WriteToLogFile("SignUpController.cs  ShowModifyNewDomain Ex_" + ex.Message, LoggingLevel.Error);
                } // To display Modal windows
            }))
            ; // To invoke it Asynchronously
        }

        /// <summary>
        /// Reuses the signup reply held by CreateMyAccountViewModel to seed the domain entry
        /// window.
        /// </summary>
        internal void ShowModifyNewDomain(CreateMyAccountViewModel viewModel) {
            if (viewModel == null) {
                return;
            }
            viewModel.CloseTrigger = true;
            viewModel.IsViewBusy = false;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                try {
                    _currentWindow = new Views.CreateNewDomain() {
                        DataContext = new CreateNewDomainViewModel(this, viewModel._signUpResponse)
                    };
                    ShowWindowAsDialog();
                }
                catch (Exception ex) {
                    Helper.WriteToLogFile("SignUpController.cs  ShowModifyNewDomain Ex1_" + ex.Message, LoggingLevel.Error);
                } // To display Modal windows
            }))
            ; // To invoke it Asynchronously
        }

        #endregion

        #region Private Method
        /// <summary>
        /// Needs the UI thread and a freshly assigned _currentWindow. Every caller meets this by
        /// calling it inside a dispatcher callback right after the assignment.
        /// </summary>
        private static void ShowWindowAsDialog()
        {
            Helper.CreateModalDialog(_currentWindow);
            // Each new window gets its own Closed handler, which clears the static field when that
            // window closes.
            _currentWindow.Closed += CurrentWindowOnClosed;
            // Show is skipped when the window is already visible, so it is not shown twice.
            if (!_currentWindow.IsVisible)
            {
                _currentWindow.Show();
            }

            if (_currentWindow.WindowState == WindowState.Minimized)
            {
                _currentWindow.WindowState = WindowState.Normal;
            }

            _currentWindow.Activate();
            // Setting Topmost on and then off brings the window in front of other windows without
            // leaving it pinned on top.
            _currentWindow.Topmost = true;
            _currentWindow.Topmost = false;
            _currentWindow.Focus();
        }
        /// <summary>
        /// Clearing the field is what lets ShowInitialSignupWindow open a window again.
        /// </summary>
        private static void CurrentWindowOnClosed(object sender, EventArgs e) {
            _currentWindow = null;
        }


        /// <summary>
        /// Picks the host suffix from the first matching substring of SignupUrl. When none match,
        /// it returns the chatservice suffix, so the first check only repeats the default. After
        /// Dispose sets SignupUrl to "", it also returns that default.
        /// </summary>
        internal string GetMainDomain() {
            var signUpDomain = ".chatservice.example";
            if (SignupUrl.Contains(".chatservice.example")) {
                signUpDomain = ".chatservice.example";
            }
            else if (SignupUrl.Contains(".teamservice.example")) {
                signUpDomain = ".teamservice.example";
            }
            else if (SignupUrl.Contains(".expressservice.example")) {
                signUpDomain = ".expressservice.example";
            }
            return signUpDomain;
        }

        /// <summary>
        /// Disposes the container that was passed in, so its owner must not use it afterwards. It
        /// clears the static window reference shared by all instances but does not close the
        /// window.
        /// </summary>
        public void Dispose() {
            _container?.Dispose();
            _container = null;
            _currentWindow = null;
            SignupUrl = "";
            DomainName = "";
            SignupEmailId = "";
        }

        /// <summary>
        /// For a login view model, it sends the email, password and domain URL on. For any other
        /// IUserWindow, it sends this controller only when CloseTrigger is false, because the
        /// flow's own step changes always set CloseTrigger before closing a window.
        /// </summary>
        internal void ModuleExit(ViewModelBase viewModel) {
            if (viewModel is LoginViewModel) {
                var viewmodel = viewModel as LoginViewModel;
                viewmodel.IsViewBusy = false;
                Messenger.Default.Send<LoginDataModel>(new LoginDataModel() {
                    LoginEmailId = SignupEmailId,
                    Password = viewmodel.Password,
                    DomainUrl = SignupDomainUrl
                });
            }
            else if (viewModel is IUserWindow) {
                if (!(viewModel as IUserWindow).CloseTrigger)
                {
                    Messenger.Default.Send<SignupController>(this);
                }
            }
        }

        #endregion
    }
}
