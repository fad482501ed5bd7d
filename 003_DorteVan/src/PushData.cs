/*
 * Carries connection and user details to the push engine in public fields, set once by the
 * constructor in parameter order. Nothing is validated, so null or empty values pass through
 * unchanged, and the fields can still be reassigned afterwards.
 */
namespace DorteVan
{
    /// <summary>
    /// What the push engine needs to connect and subscribe: addresses and the logged-in user.
    /// </summary>
    public class PushData
    {
        public string strpush_url;
        public string strUserID;
        public string strUserName;
        public string strUserImgSourceFile;
        public string strSessionID;
        public string secondaryPushUrl;
        public int lastSuccessfullPort;

        public PushData(string strpush_url, string strUserID, string strUserName, string strUserImgSourceFile, string strSessionID, string secondaryPushUrl, int lastSuccessfullPort)
        {
            this.strpush_url = strpush_url;
            this.strUserID = strUserID;
            this.strUserName = strUserName;
            this.strUserImgSourceFile = strUserImgSourceFile;
            this.strSessionID = strSessionID;
            this.secondaryPushUrl = secondaryPushUrl;
            this.lastSuccessfullPort = lastSuccessfullPort;
        }
    }
}
