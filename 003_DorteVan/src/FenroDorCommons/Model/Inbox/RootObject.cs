namespace FenroDorCommons.Model.Inbox
{
    /// <summary>
    /// The inbox reply as MainFrame reads it: the domain's plan and whether the account is premium.
    /// </summary>
    public class RootObject
    {
        public MsResponse ms_response { get; set; }
    }

    public class MsResponse
    {
        public string domain_plan { get; set; }
        public string has_premium_account { get; set; }
    }
}
