using GalaSoft.MvvmLight.CommandWpf;
using FenroDorCommons.Model.SignUp.CreateAccount;

namespace DrareTo.ViewModel {
    /// <summary>
    /// Last step: the new account's e-mail and domain with the server's message; the password the
    /// user types goes to the main window's login.
    /// </summary>
    public class LoginViewModel : SignupViewModelBase {
        public LoginViewModel(SignupController controller, RootObject signUpResponse) : base(controller) {
            Message = signUpResponse.ms_response.message;
            LoginCommand = new RelayCommand(() => Controller.UpdateDataToMainWindowLogin(this));
        }

        public string LoginEmailId => Controller.SignupEmailId;

        public string DomainUrl => Controller.SignupDomainUrl;

        public string Message { get; }

        public string Password { get; set; }

        public RelayCommand LoginCommand { get; }
    }
}
