/*
 * Offers two ways on once the e-mail is found in existing domains: each command hands this view
 * model to the controller, which then either goes to the main window's login or opens the
 * new-domain screen.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.CommandWpf;
using FenroDorCommons.Model.SignUp.DomainAvailability;

namespace DrareTo.ViewModel {
    /// <summary>
    /// The e-mail already belongs to domains: log in, or create a new domain.
    /// </summary>
    public class AssociatedDomainsViewModel : SignupViewModelBase {
        public AssociatedDomainsViewModel(SignupController controller, RootObject domainAvailabilityResponse) : base(controller) {
            DomainAvailabilityResponse = domainAvailabilityResponse;
            LoginCommand = new RelayCommand(() => Controller.UpdateDataToMainWindowLogin(this));
            CreateNewDomainCommand = new RelayCommand(() => Controller.ShowModifyNewDomain(this));
        }

        public RootObject DomainAvailabilityResponse { get; }

        /// <summary>
        /// Read from the response on each get, so ms_response must be set by then.
        /// </summary>
        public List<string> DomainUrls => DomainAvailabilityResponse.ms_response.domain_urls;

        public RelayCommand LoginCommand { get; }

        public RelayCommand CreateNewDomainCommand { get; }
    }
}
