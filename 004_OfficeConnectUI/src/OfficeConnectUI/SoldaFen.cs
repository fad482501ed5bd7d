using SeldaTra;

namespace OfficeConnectUI
{
    /// <summary>
    /// A request to a file service outside the site (Box, Dropbox, Google Drive) during sign-in.
    /// </summary>
    public class SoldaFen : SoldaFenWrapper
    {
        public SoldaFen(string pstrServerURL, string pstrRequestURL)
            : base(false, pstrServerURL, pstrRequestURL)
        {
        }

        /// <summary>The reply in pstrResponse; on failure isError, with the error text in pstrResponse.</summary>
        public void GetResponse(string pstrRequestMethod, string pstrRequestText, out string pstrResponse, out bool isError, string pstrCookie)
        {
            string lstrError;
            mstrCookie = pstrCookie;
            pstrResponse = GetResponse(pstrRequestMethod, pstrRequestText, out lstrError);
            isError = lstrError != string.Empty;
            if (isError)
                pstrResponse = lstrError;
        }
    }
}
