/*
 * Prepares the domain-choice screen from either a domain-availability reply or a create-account
 * reply, and both are mapped onto one private constructor. Its properties raise change
 * notifications through Set, and the create command passes this view model to the controller's
 * Signup inside RunBusy.
 */
using GalaSoft.MvvmLight.CommandWpf;
using DomainAvailability = FenroDorCommons.Model.SignUp.DomainAvailability;
using CreateAccount = FenroDorCommons.Model.SignUp.CreateAccount;

namespace DrareTo.ViewModel {
    /// <summary>
    /// Choosing a new domain: the user types a prefix that the controller puts before the domain
    /// name; a taken domain and the server's suggestions are shown.
    /// </summary>
    public class CreateNewDomainViewModel : SignupViewModelBase {
        private string _domainNamePreFix;
        private string _domainName;
        private string _domainUrl;
        private string _lastSubmittedDomainUrl;
        private bool _isDomainNotAvailable;
        private string _domainSuggestions;

        /// <summary>
        /// From an availability reply the domain URL comes from the controller, not from the reply.
        /// </summary>
        public CreateNewDomainViewModel(SignupController controller, DomainAvailability.RootObject domainAvailabilityResponse)
            : this(controller, domainAvailabilityResponse.ms_response.domain_name, controller.SignupDomainUrl, domainAvailabilityResponse.ms_response.domain_suggestions) {
        }

        /// <summary>
        /// From a create-account reply the domain name is taken from domain_key and the URL from
        /// the reply itself.
        /// </summary>
        public CreateNewDomainViewModel(SignupController controller, CreateAccount.RootObject signUpResponse)
            : this(controller, signUpResponse.ms_response.domain_key, signUpResponse.ms_response.domain_url, signUpResponse.ms_response.domain_suggestions) {
        }

        private CreateNewDomainViewModel(SignupController controller, string domainName, string domainUrl, string domainSuggestions) : base(controller) {
            DomainName = domainName;
            DomainUrl = domainUrl;
            SetDomainSuggestions(domainSuggestions);
            CreateDomainCommand = new RelayCommand(() => RunBusy(() => Controller.Signup(this)));
        }

        public string DomainNamePreFix { get => _domainNamePreFix; set => Set(ref _domainNamePreFix, value); }

        public string DomainName { get => _domainName; set => Set(ref _domainName, value); }

        public string DomainUrl { get => _domainUrl; set => Set(ref _domainUrl, value); }

        /// <summary>
        /// Nothing in this class sets this property or IsDomainNotAvailable, so they start as null
        /// and false.
        /// </summary>
        public string LastSubmittedDomainUrl { get => _lastSubmittedDomainUrl; set => Set(ref _lastSubmittedDomainUrl, value); }

        public bool IsDomainNotAvailable { get => _isDomainNotAvailable; set => Set(ref _isDomainNotAvailable, value); }

        public string DomainSuggestions => _domainSuggestions;

        public RelayCommand CreateDomainCommand { get; }

        /// <summary>
        /// Bindings can only read the suggestions, so this method is how they change; Set raises
        /// PropertyChanged for DomainSuggestions only when the new string differs.
        /// </summary>
        public void SetDomainSuggestions(string domainSuggestions) {
            Set(nameof(DomainSuggestions), ref _domainSuggestions, domainSuggestions);
        }
    }
}
