namespace DorteVan
{
    /// <summary>
    /// Values of Constants.loggedInState (0 logged out).
    /// </summary>
    public static class MFW_Session_State
    {
        public const int LOGGED_IN_LIST_ACTIVE = 1;
    }

    /// <summary>
    /// The socket the Office plugin last connected through, saved as the last successful port.
    /// </summary>
    public enum DocPluginSocketType
    {
        BERKLY = 1,
        HTML = 2
    }
}
