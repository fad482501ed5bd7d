namespace FenroDorTransferObject
{
    /// <summary>
    /// A presence push as broadcast through the MvvmLight messenger.
    /// </summary>
    public class UserPresence
    {
        public string Platform { get; set; }
        public string PresenceId { get; set; }
        public string StatusText { get; set; }
        public string UserId { get; set; }
        public string UserImage { get; set; }
        public string UserName { get; set; }
        public string CustomStatusText { get; set; }
    }
}
