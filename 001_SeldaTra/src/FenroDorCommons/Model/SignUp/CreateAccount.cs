namespace FenroDorCommons.Model.SignUp.CreateAccount
{
    /// <summary>
    /// Reply of /api/domain/signup.json.
    /// </summary>
    public class RootObject
    {
        public MsResponse ms_response { get; set; }
    }

    public class MsResponse
    {
        public string success_type { get; set; }
        public string message { get; set; }
        public string domain_key { get; set; }
        public string domain_url { get; set; }
        public string domain_suggestions { get; set; }
    }
}
