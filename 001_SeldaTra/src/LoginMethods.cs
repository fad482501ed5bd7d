namespace SeldaTra
{
    /// <summary>
    /// How the user signed in. The value is appended to the saved authentication key, which
    /// later tells which sign-in to repeat (1 Google, 2 SSO).
    /// </summary>
    public enum LoginMethodForAuthentication
    {
        DirectWithUserNameAndPassword = 0,
        GoogleAuth = 1,
        SSO = 2
    }

    public static class MangoUtilConstants
    {
        /// <summary>
        /// Values of Constants.loggedInState and the document's LoggedInState.
        /// </summary>
        public enum LoggedInState
        {
            Loggedin = 1
        }
    }
}
