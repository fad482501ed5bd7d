namespace DorteVan
{
    /// <summary>
    /// What a queued request carries to the handler of its reply (SoldaFen.requestData).
    /// </summary>
    public class RequestData
    {
        public TransactionType transactionType;
        public string strResponse = string.Empty;
        public string strServerError = string.Empty;
        public bool updateUI;
        public object associateObject;
        public string domainURL = string.Empty;
        public string userID = string.Empty;
        public string password = string.Empty;
        public string strOffsetValue = string.Empty;
        public string strUpdated_at = string.Empty;
        public string strFollowName = string.Empty;
        public string strFeedIDForMarkRead = string.Empty;
        // Read from the reply of ETransClientUpgrade.
        public string strVersionURL = string.Empty;
        public string strVersionNumber = string.Empty;
        public string crc = string.Empty;
        public bool versionFound;
        public bool forceUpdate;
        public bool silentUpdate;
    }
}
