namespace SeldaTra
{
    /// <summary>
    /// The server site the user is signed in to: its address, name, the user's id there and the
    /// session cookie (_felix_session_id=...).
    /// </summary>
    public class SiteOffice
    {
        public string URL = string.Empty;
        public string Name = string.Empty;
        public string ID = string.Empty;
        public string Cookies = string.Empty;
    }
}
