namespace FenroDorCommons.Model
{
    /// <summary>
    /// What the sign-up wizard hands to the main window's login.
    /// </summary>
    public class LoginDataModel
    {
        public string LoginEmailId { get; set; }
        public string Password { get; set; }
        public string DomainUrl { get; set; }
    }
}
