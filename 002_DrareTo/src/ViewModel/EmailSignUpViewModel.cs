using GalaSoft.MvvmLight.CommandWpf;

namespace DrareTo.ViewModel {
    /// <summary>
    /// First step: the e-mail address the server checks for a domain.
    /// </summary>
    public class EmailSignUpViewModel : SignupViewModelBase {
        private string _emailId;

        public EmailSignUpViewModel(SignupController controller) : base(controller) {
            SignupCommand = new RelayCommand(() => RunBusy(() => Controller.CheckDomainAvailability(this, EmailId)));
        }

        public string EmailId { get => _emailId; set => Set(ref _emailId, value); }

        public RelayCommand SignupCommand { get; }
    }
}
