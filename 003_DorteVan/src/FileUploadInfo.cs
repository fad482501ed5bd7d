namespace DorteVan
{
    /// <summary>
    /// A file waiting to be uploaded into a conversation: who sends it where, and the message
    /// control that shows its progress (null when nothing shows it).
    /// </summary>
    public class FileUploadInfo
    {
        public string FilePath { get; set; }
        public string ConversationID { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public object SendMessageControl { get; set; }
        public string IsAcknowledgementRequired { get; set; }
        public string AcknowledgementType { get; set; }

        public FileUploadInfo(string pstrFilePath, string pstrConversationID, string pstrUserID, string pstrUserName, object pobjSendMessageControl = null, string pstrIsAcknowledgementRequired = "", string pstrAcknowledgementType = "")
        {
            FilePath = pstrFilePath;
            ConversationID = pstrConversationID;
            UserID = pstrUserID;
            UserName = pstrUserName;
            SendMessageControl = pobjSendMessageControl;
            IsAcknowledgementRequired = pstrIsAcknowledgementRequired;
            AcknowledgementType = pstrAcknowledgementType;
        }
    }
}
