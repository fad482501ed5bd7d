// Stand-in for the Google and LinkedIn sign-in services (see the class summary).
using System.IO;
using SeldaTra;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Stand-in for the Google and LinkedIn sign-in services (contact import and LinkedIn
    /// invitations), which can't be reached from here: it answers as a service that grants no
    /// access, so callers take their "not signed in" paths.
    /// </summary>
    public class AuthenticationAccesstoken
    {
        public AuthenticationAccesstoken(MainFrame pobjMainFrame)
        {
        }

        /// <summary>The access token for a sign-in code or refresh token; empty: no access granted.</summary>
        public string GetAccessToken(string pstrCode, string pstrService)
        {
            Helper.WriteToLogFile("GetAccessToken " + pstrService + ": sign-in service not available", LoggingLevel.Info);
            return string.Empty;
        }

        public string GetLinkedinCompanyname(string pstrAccessToken)
        {
            return string.Empty;
        }

        /// <summary>The service's answer to a request; empty: not "Created".</summary>
        public string LinkedinWebRequest(string pstrMethod, string pstrURL, string pstrBody, string pstrAuthorization)
        {
            return string.Empty;
        }

        /// <summary>The picture at the address; null: none.</summary>
        public Stream GoogleWebRequest_image(string pstrMethod, string pstrURL, string pstrBody, string pstrAuthorization)
        {
            return null;
        }
    }
}
