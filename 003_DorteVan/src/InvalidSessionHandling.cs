using System;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Recovers the push connection: an invalid session logs in again (FenroDorJsonConnector
    /// restarts the push engine on success), and a retry from Mainframe_NetworkChange reconnects.
    /// </summary>
    public class InvalidSessionHandling
    {
        /// <summary>
        /// Mode 0 stops retrying, 1 counts as a socket drop, 2 shows "Connecting...".
        /// </summary>
        public delegate void RetryConnection(int Mode);
        public static event RetryConnection _RetryConnection;

        /// <summary>
        /// Invalid sessions in a row after which no further login is tried until Reset.
        /// </summary>
        private const int MAX_INVALID_SESSIONS = 3;

        private MainFrame MainFrameControl;
        private int invalidSessionCount = 0;

        public InvalidSessionHandling(MainFrame_Push_Socket mainFrame_Push_Socket, MainFrame MainFrameControl)
        {
            this.MainFrameControl = MainFrameControl;
            Mainframe_NetworkChange._RetryConnectionAgain -= RetryConnectionAgain;
            Mainframe_NetworkChange._RetryConnectionAgain += RetryConnectionAgain;
        }

        public void InvalidSession(string sessionId)
        {
            try
            {
                invalidSessionCount++;
                Helper.WriteToLogFile("InvalidSessionHandling InvalidSession count = " + invalidSessionCount, LoggingLevel.Error);
                if (invalidSessionCount > MAX_INVALID_SESSIONS)
                {
                    RaiseRetryConnection(0);
                }
                else if (!Helper.CheckConnection(MainFrameControl.CurrentSite.URL))
                {
                    RaiseRetryConnection(1);
                }
                else
                {
                    RaiseRetryConnection(2);
                    new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL).ReAuthenticate();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InvalidSessionHandling InvalidSession Ex_= " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Called once the site answers on a connected socket.
        /// </summary>
        public void Reset()
        {
            invalidSessionCount = 0;
        }

        /// <summary>
        /// Without a session a new login is needed; otherwise the push engine reconnects with it.
        /// </summary>
        private void RetryConnectionAgain(bool ForceRetry)
        {
            try
            {
                Helper.WriteToLogFile("InvalidSessionHandling RetryConnectionAgain ForceRetry = " + ForceRetry, LoggingLevel.Error);
                if (string.IsNullOrEmpty(Constants.SESSION_ID))
                {
                    InvalidSession(Constants.SESSION_ID);
                }
                else
                {
                    InvalidSessionHandler.RestartPushEngine();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InvalidSessionHandling RetryConnectionAgain Ex_= " + ex.Message, LoggingLevel.Error);
            }
        }

        private static void RaiseRetryConnection(int Mode)
        {
            if (_RetryConnection != null)
                _RetryConnection(Mode);
        }
    }
}
