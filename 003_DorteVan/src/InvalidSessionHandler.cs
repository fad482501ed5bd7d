using SeldaTra;
namespace DorteVan
{
    /// <summary>
    /// Manager class to manage the delegates that takes care of Invalid session and invalid SSO Tokens
    /// </summary>
    public static class InvalidSessionHandler
    {
        /// <summary>
        /// Function Signature when session time out happens.
        /// </summary>
        public delegate void NotifyInvalidSessionEvent(object sender);
        /// <summary>
        /// Every notification here uses the same (object sender) signature.
        /// </summary>
        public delegate void NotifyInvalidSessionEventInboxTab(object sender);
        public delegate void NotifyInvalidUsernamePasswordEvent(object sender);
        public delegate void NotifySyncLimitExceededEvent(object sender);
        /// <summary>
        /// Function Signature when SSO Token validation failed
        /// </summary>
        public delegate void NotifyInvalidGoogleSessionEvent(object sender);

        /// <summary>
        /// To notify that the push engine should be restarted.
        /// </summary>
        private static event NotifyInvalidSessionEvent _restartPushEngine;

        /// <summary>
        /// Removing before adding keeps a handler subscribed at most once, so a repeated
        /// subscription still gets one call per raise. Removing a handler that is not subscribed
        /// does nothing.
        /// </summary>
        public static event NotifyInvalidSessionEvent restartPushEngine
        {
            add { _restartPushEngine -= value; _restartPushEngine += value; }
            remove { _restartPushEngine -= value; }
        }

        public static void RestartPushEngine()
        {
            // The null check is needed because invoking an event with no subscribers would throw
            // NullReferenceException.
            if (_restartPushEngine != null)
            {
                // Handlers run synchronously on the raising thread, in subscription order. If one
                // handler throws, the rest are skipped and the exception reaches the caller. The
                // sender is always null.
                _restartPushEngine(null);
            }
        }

        /// <summary>
        /// To notify that the username or password is invalid.
        /// </summary>
        private static event NotifyInvalidUsernamePasswordEvent _invalidUsernamePasswordEvent;

        /// <summary>
        /// Uses the same at-most-once subscription rule as restartPushEngine.
        /// </summary>
        public static event NotifyInvalidUsernamePasswordEvent invalidUsernamePasswordEvent
        {
            add { _invalidUsernamePasswordEvent -= value; _invalidUsernamePasswordEvent += value; }
            remove { _invalidUsernamePasswordEvent -= value; }
        }

        public static void RaiseInvalidUsernamePasswordEvent()
        {
            if (_invalidUsernamePasswordEvent != null)
            {
                _invalidUsernamePasswordEvent(null);
            }
        }



        private static event NotifyInvalidGoogleSessionEvent _invalidGoogleSessionEvent;

        /// <summary>
        /// Uses the same at-most-once subscription rule as restartPushEngine.
        /// </summary>
        public static event NotifyInvalidGoogleSessionEvent invalidGoogleSessionEvent
        {
            add { _invalidGoogleSessionEvent -= value; _invalidGoogleSessionEvent += value; }
            remove { _invalidGoogleSessionEvent -= value; }
        }

        public static void RaiseInvalidGoogleSessionEvent()
        {
            if (_invalidGoogleSessionEvent != null)
            {
                _invalidGoogleSessionEvent(null);
            }
        }



        /// <summary>
        /// To notify that inbox tab related session exipred.
        /// </summary>
        private static event NotifyInvalidSessionEventInboxTab _invalidSessionEventInboxTab;

        /// <summary>
        /// Uses the same at-most-once subscription rule as restartPushEngine.
        /// </summary>
        public static event NotifyInvalidSessionEventInboxTab invalidSessionEventInboxTab
        {
            add { _invalidSessionEventInboxTab -= value; _invalidSessionEventInboxTab += value; }
            remove { _invalidSessionEventInboxTab -= value; }
        }

        public static void RaiseInvalidSessionEventInboxTab()
        {
            if (_invalidSessionEventInboxTab != null)
            {
                _invalidSessionEventInboxTab(null);
            }
        }

        /// <summary>
        /// To notify that sync limit is exceeded.
        /// </summary>
        private static event NotifySyncLimitExceededEvent _SyncLimitExceededEvent;

        /// <summary>
        /// Uses the same at-most-once subscription rule as restartPushEngine.
        /// </summary>
        public static event NotifySyncLimitExceededEvent SyncLimitExceededEvent
        {
            add { _SyncLimitExceededEvent -= value; _SyncLimitExceededEvent += value; }
            remove { _SyncLimitExceededEvent -= value; }
        }

        public static void RaiseSyncLimitExceededEvent()
        {
            if (_SyncLimitExceededEvent != null)
            {
                _SyncLimitExceededEvent(null);
            }
        }

    }
}
