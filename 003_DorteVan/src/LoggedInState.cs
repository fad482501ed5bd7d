namespace DorteVan
{
    /// <summary>
    /// Values of Constants.loggedInState.
    /// </summary>
    public static class LoggedInState
    {
        public const int ONLINE_USER = 1;
    }
}
