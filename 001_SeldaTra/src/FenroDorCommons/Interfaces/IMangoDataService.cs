namespace FenroDorCommons.Interfaces
{
    /// <summary>
    /// The server calls of the data service that the sign-up wizard makes.
    /// </summary>
    public interface IMangoDataService
    {
        FenroDorCommons.Model.SignUp.DomainAvailability.RootObject CheckDomainAvailability(string signupEmailId);

        FenroDorCommons.Model.SignUp.CreateAccount.RootObject SignUpWithEmailId(string signupEmailId, string signupDomain = "");
    }
}
