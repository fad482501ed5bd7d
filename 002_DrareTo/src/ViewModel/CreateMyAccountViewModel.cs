/*
 * Shows the e-mail and domain that the controller holds and offers two commands: creating the
 * account, which runs inside the base class's RunBusy, or going to the domain-change screen, which
 * does not.
 */
using GalaSoft.MvvmLight.CommandWpf;
using FenroDorCommons.Model.SignUp.DomainAvailability;

namespace DrareTo.ViewModel {
    /// <summary>
    /// The e-mail's domain is free: create the account on it, or pick another domain.
    /// </summary>
    public class CreateMyAccountViewModel : SignupViewModelBase {
        /// <summary>
        /// Internal, so code in this assembly and in Client.Tests can read the stored sign-up
        /// response.
        /// </summary>
        internal readonly RootObject _signUpResponse;

        public CreateMyAccountViewModel(SignupController controller, RootObject signUpResponse) : base(controller) {
            _signUpResponse = signUpResponse;
            CreateAccountCommand = new RelayCommand(() => RunBusy(() => Controller.SignupAndShowLoginViewModel(this)));
            ModifyDomainCommand = new RelayCommand(() => Controller.ShowModifyNewDomain(this));
        }

        public string EmailId => Controller.SignupEmailId;

        public string DomainUrl => Controller.SignupDomainUrl;

        public RelayCommand CreateAccountCommand { get; }

        public RelayCommand ModifyDomainCommand { get; }
    }
}
