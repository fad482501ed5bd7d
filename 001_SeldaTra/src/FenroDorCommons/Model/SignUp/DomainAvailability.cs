using System.Collections.Generic;

namespace FenroDorCommons.Model.SignUp.DomainAvailability
{
    /// <summary>
    /// Reply of /api/domain/available.json for an e-mail address.
    /// </summary>
    public class RootObject
    {
        public MsResponse ms_response { get; set; }
    }

    public class MsResponse
    {
        public string domain_name { get; set; }
        public bool public_domain { get; set; }
        public bool available { get; set; }
        public bool valid { get; set; }
        public List<string> domain_urls { get; set; }
        public string domain_suggestions { get; set; }
    }
}
