namespace FenroDorCommons.Model
{
    /// <summary>
    /// Error reply of the server: {"ms_errors":{"error":{"message":"..."}}}.
    /// </summary>
    public class RootObject
    {
        public MsErrors ms_errors { get; set; }
    }

    public class MsErrors
    {
        public MsError error { get; set; }
    }

    public class MsError
    {
        public string message { get; set; }
    }
}
