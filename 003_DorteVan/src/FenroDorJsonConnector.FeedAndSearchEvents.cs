/*
 * Declares a set of response notifications for one partial class. Callers subscribe to them, and
 * other code fires them through the matching public Raise method. Each notification pairs a
 * delegate that takes only a sender object, a private backing event, and a public event whose
 * custom accessors route subscriptions into that backing event. The add accessor detaches a
 * handler before attaching it, so subscribing the same handler repeatedly leaves it registered
 * once. Raising is synchronous: each Raise method checks for subscribers and invokes them on the
 * caller's thread, in invocation-list order, with the sender passed through unchanged.
 */
namespace DorteVan
{
    using System;
    using System.IO;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using FenroDorCommons.Interfaces;

    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        #region CallBack handlers 
        #region [FeedAsCookies]-- markFeedAsReadFromPopupResponseEvent

        /// <summary>
        /// The delegate has no event-args parameter, so anything a handler needs from the response
        /// must arrive through the sender object the raiser supplies.
        /// </summary>
        public delegate void NotifymarkFeedAsReadFromPopupResponseEvent(object sender);

        /// <summary>
        /// Private backing event that holds the handler list. Only this class can invoke or
        /// reassign it, and it is null until the first handler is attached and again after the last
        /// one is removed.
        /// </summary>
        private event NotifymarkFeedAsReadFromPopupResponseEvent _markFeedAsReadFromPopupResponseEvent;

        public event NotifymarkFeedAsReadFromPopupResponseEvent markFeedAsReadFromPopupResponseEvent
        {
            // Removing first makes subscription idempotent: if handler H is already attached, -=
            // drops it and += puts it back, so H runs once per raise instead of twice. Re-adding
            // also moves H to the end of the invocation order, so handlers A, H, B become A, B, H.
            add { _markFeedAsReadFromPopupResponseEvent -= value; _markFeedAsReadFromPopupResponseEvent += value; }
            // Removing a handler that was never attached leaves the list unchanged and does not
            // throw.
            remove { _markFeedAsReadFromPopupResponseEvent -= value; }
        }

        /// <summary>
        /// Public so that code outside this class can fire the notification; when no handler is
        /// attached, the null check turns the call into a no-op.
        /// </summary>
        public void RaisemarkFeedAsReadFromPopupResponseEvent(object sender)
        {
            if (_markFeedAsReadFromPopupResponseEvent != null)
            {
                // Handlers run synchronously here. An exception thrown by one handler propagates
                // to whoever called the Raise method, and the handlers after it in the list are
                // not called.
                _markFeedAsReadFromPopupResponseEvent(sender);
            }
        }


        #endregion
        #region [FeedAsCookies]-- MarkAllFeedsAsReadResponseEvent

        /// <summary>
        /// Each notification has its own delegate type, so a delegate instance built for one event
        /// cannot be passed to another, even though their signatures match.
        /// </summary>
        public delegate void NotifyMarkAllFeedsAsReadResponseEvent(object sender);

        private event NotifyMarkAllFeedsAsReadResponseEvent _MarkAllFeedsAsReadResponseEvent;

        public event NotifyMarkAllFeedsAsReadResponseEvent MarkAllFeedsAsReadResponseEvent
        {
            // Because add always removes first, code that subscribes every time it is set up does
            // not accumulate duplicate handlers here.
            add { _MarkAllFeedsAsReadResponseEvent -= value; _MarkAllFeedsAsReadResponseEvent += value; }
            remove { _MarkAllFeedsAsReadResponseEvent -= value; }
        }

        /// <summary>
        /// Firing with no handlers attached does nothing and returns normally, so callers need no
        /// subscriber check of their own.
        /// </summary>
        public void RaiseMarkAllFeedsAsReadResponseEvent(object sender)
        {
            if (_MarkAllFeedsAsReadResponseEvent != null)
            {
                _MarkAllFeedsAsReadResponseEvent(sender);
            }
        }

        #endregion
        #region following people EVENT RELATED


        public delegate void NotifyFollowerListResponseEvent(object sender);

        private event NotifyFollowerListResponseEvent _FollowerListResponseEvent;

        public event NotifyFollowerListResponseEvent FollowerListResponseEvent
        {
            // Unsubscribing through remove and subscribing again through add restores exactly one
            // registration.
            add { _FollowerListResponseEvent -= value; _FollowerListResponseEvent += value; }
            remove { _FollowerListResponseEvent -= value; }
        }

        public void RaiseFollowerListResponseEvent(object sender)
        {
            if (_FollowerListResponseEvent != null)
            {
                // The sender is forwarded exactly as given, including null, so handlers must cope
                // with whatever the raiser passes.
                _FollowerListResponseEvent(sender);
            }
        }

        #endregion
        #region TeamGroupListResponseEvent

        public delegate void NotifyTeamGroupListResponseEvent(object sender);

        private event NotifyTeamGroupListResponseEvent _TeamGroupListResponseEvent;

        public event NotifyTeamGroupListResponseEvent TeamGroupListResponseEvent
        {
            // Subscribing the same method from two different object instances creates two distinct
            // handlers, so both stay attached; only an identical target and method pair is
            // collapsed.
            add { _TeamGroupListResponseEvent -= value; _TeamGroupListResponseEvent += value; }
            remove { _TeamGroupListResponseEvent -= value; }
        }

        public void RaiseTeamGroupListResponseEvent(object sender)
        {
            if (_TeamGroupListResponseEvent != null)
            {
                // Handlers are invoked in the order they currently sit in the invocation list,
                // which a repeated subscription can change.
                _TeamGroupListResponseEvent(sender);
            }
        }
        #endregion
        #region AdhocListResponseEvent

        public delegate void NotifyAdhocListResponseEvent(object sender);

        private event NotifyAdhocListResponseEvent _AdhocListResponseEvent;

        public event NotifyAdhocListResponseEvent AdhocListResponseEvent
        {
            // Same detach-then-attach rule: at most one registration per handler, whatever the
            // number of subscribe calls.
            add { _AdhocListResponseEvent -= value; _AdhocListResponseEvent += value; }
            remove { _AdhocListResponseEvent -= value; }
        }
        public void RaiseAdhocListResponseEvent(object sender)
        {
            if (_AdhocListResponseEvent != null)
            {
                // Runs on the raiser's thread; handlers that touch thread-bound state must arrange
                // any marshalling themselves.
                _AdhocListResponseEvent(sender);
            }
        }
        #endregion
        #region WhtsNewChatResponseEvent

        public delegate void NotifyWhtsNewChatResponseEvent(object sender);

        private event NotifyWhtsNewChatResponseEvent _WhtsNewChatResponseEvent;

        public event NotifyWhtsNewChatResponseEvent WhtsNewChatResponseEvent
        {
            // A handler that was subscribed and then removed is no longer called by later raises;
            // calling remove twice has the same effect as calling it once.
            add { _WhtsNewChatResponseEvent -= value; _WhtsNewChatResponseEvent += value; }
            remove { _WhtsNewChatResponseEvent -= value; }
        }

        public void RaiseWhtsNewChatResponseEvent(object sender)
        {
            if (_WhtsNewChatResponseEvent != null)
            {
                // If no handler is attached, the backing event is null and nothing is invoked.
                _WhtsNewChatResponseEvent(sender);
            }
        }
        #endregion
        #region SearchColleaguesListResponseEvent

        public delegate void NotifySearchColleaguesListResponseEvent(object sender);

        private event NotifySearchColleaguesListResponseEvent _SearchColleaguesListResponseEvent;

        public event NotifySearchColleaguesListResponseEvent SearchColleaguesListResponseEvent
        {
            // Subscribers to this general search notification are kept apart from the
            // screen-specific search notifications below, because each one has its own backing
            // field.
            add { _SearchColleaguesListResponseEvent -= value; _SearchColleaguesListResponseEvent += value; }
            remove { _SearchColleaguesListResponseEvent -= value; }
        }

        public void RaiseSearchColleaguesListResponseEvent(object sender)
        {
            if (_SearchColleaguesListResponseEvent != null)
            {
                // Raising this does not invoke the screen-specific search events; each must be
                // raised through its own method.
                _SearchColleaguesListResponseEvent(sender);
            }
        }
        #endregion
        #region SearchColleaguesListShareFileScreenResponseEvent

        public delegate void NotifySearchColleaguesListShareFileScreenResponseEvent(object sender);

        private event NotifySearchColleaguesListShareFileScreenResponseEvent _SearchColleaguesListShareFileScreenResponseEvent;

        public event NotifySearchColleaguesListShareFileScreenResponseEvent SearchColleaguesListShareFileScreenResponseEvent
        {
            // Handlers attached here receive only raises made through
            // RaiseSearchColleaguesListShareFileScreenResponseEvent.
            add { _SearchColleaguesListShareFileScreenResponseEvent -= value; _SearchColleaguesListShareFileScreenResponseEvent += value; }
            remove { _SearchColleaguesListShareFileScreenResponseEvent -= value; }
        }

        public void RaiseSearchColleaguesListShareFileScreenResponseEvent(object sender)
        {
            if (_SearchColleaguesListShareFileScreenResponseEvent != null)
            {
                // The sender is forwarded unchanged to each handler, in list order.
                _SearchColleaguesListShareFileScreenResponseEvent(sender);
            }
        }
        #endregion
        #region SearchColleaguesListChatScreenResponseEvent

        public delegate void NotifySearchColleaguesListChatScreenResponseEvent(object sender);

        private event NotifySearchColleaguesListChatScreenResponseEvent _SearchColleaguesListChatScreenResponseEvent;

        public event NotifySearchColleaguesListChatScreenResponseEvent SearchColleaguesListChatScreenResponseEvent
        {
            // The same handler may subscribe to several search events at once; deduplication
            // applies only within a single event.
            add { _SearchColleaguesListChatScreenResponseEvent -= value; _SearchColleaguesListChatScreenResponseEvent += value; }
            remove { _SearchColleaguesListChatScreenResponseEvent -= value; }
        }

        public void RaiseSearchColleaguesListChatScreenResponseEvent(object sender)
        {
            if (_SearchColleaguesListChatScreenResponseEvent != null)
            {
                // With no subscribers, the call returns without effect.
                _SearchColleaguesListChatScreenResponseEvent(sender);
            }
        }
        #endregion
        #region SearchColleaguesListComposeWindowScreenResponseEvent

        public delegate void NotifySearchColleaguesListComposeWindowScreenResponseEvent(object sender);

        private event NotifySearchColleaguesListComposeWindowScreenResponseEvent _SearchColleaguesListComposeWindowScreenResponseEvent;

        public event NotifySearchColleaguesListComposeWindowScreenResponseEvent SearchColleaguesListComposeWindowScreenResponseEvent
        {
            // Re-subscribing moves the handler to the end of this event's invocation order.
            add { _SearchColleaguesListComposeWindowScreenResponseEvent -= value; _SearchColleaguesListComposeWindowScreenResponseEvent += value; }
            remove { _SearchColleaguesListComposeWindowScreenResponseEvent -= value; }
        }

        public void RaiseSearchColleaguesListComposeWindowScreenResponseEvent(object sender)
        {
            if (_SearchColleaguesListComposeWindowScreenResponseEvent != null)
            {
                // An exception in one handler stops the remaining handlers and surfaces to the
                // raiser.
                _SearchColleaguesListComposeWindowScreenResponseEvent(sender);
            }
        }
        #endregion
        #region SearchColleaguesListComposeTeamWindowScreenResponseEvent

        public delegate void NotifySearchColleaguesListComposeTeamWindowScreenResponseEvent(object sender);

        private event NotifySearchColleaguesListComposeTeamWindowScreenResponseEvent _SearchColleaguesListComposeTeamWindowScreenResponseEvent;

        public event NotifySearchColleaguesListComposeTeamWindowScreenResponseEvent SearchColleaguesListComposeTeamWindowScreenResponseEvent
        {
            // Kept separate from the single compose-window search event, so a raise of one never
            // reaches the other's handlers.
            add { _SearchColleaguesListComposeTeamWindowScreenResponseEvent -= value; _SearchColleaguesListComposeTeamWindowScreenResponseEvent += value; }
            remove { _SearchColleaguesListComposeTeamWindowScreenResponseEvent -= value; }
        }

        public void RaiseSearchColleaguesListComposeTeamWindowScreenResponseEvent(object sender)
        {
            if (_SearchColleaguesListComposeTeamWindowScreenResponseEvent != null)
            {
                // Invoked synchronously, with the supplied sender passed through unchanged.
                _SearchColleaguesListComposeTeamWindowScreenResponseEvent(sender);
            }
        }
        #endregion
        #region GetMLinkResponseEvent

        public delegate void NotifyGetMLinkResponseEvent(object sender);

        private event NotifyGetMLinkResponseEvent _GetMLinkResponseEvent;

        public event NotifyGetMLinkResponseEvent GetMLinkResponseEvent
        {
            // Detach-then-attach keeps a handler to a single registration on this event.
            add { _GetMLinkResponseEvent -= value; _GetMLinkResponseEvent += value; }
            remove { _GetMLinkResponseEvent -= value; }
        }

        public void RaiseGetMLinkResponseEvent(object sender)
        {
            if (_GetMLinkResponseEvent != null)
            {
                // Handlers run in list order on the calling thread.
                _GetMLinkResponseEvent(sender);
            }
        }
        #endregion
        #region GetDocumentInfoResponseEvent

        public delegate void NotifyGetDocumentInfoResponseEvent(object sender);

        private event NotifyGetDocumentInfoResponseEvent _GetDocumentInfoResponseEvent;

        public event NotifyGetDocumentInfoResponseEvent GetDocumentInfoResponseEvent
        {
            // Removing a handler that was never attached is a harmless no-op.
            add { _GetDocumentInfoResponseEvent -= value; _GetDocumentInfoResponseEvent += value; }
            remove { _GetDocumentInfoResponseEvent -= value; }
        }

        public void RaiseGetDocumentInfoResponseEvent(object sender)
        {
            if (_GetDocumentInfoResponseEvent != null)
            {
                // No handlers attached means the null check skips invocation.
                _GetDocumentInfoResponseEvent(sender);
            }
        }
        #endregion
        #region SharePermissionResponseEvent

        public delegate void NotifySharePermissionResponseEvent(object sender);

        private event NotifySharePermissionResponseEvent _SharePermissionResponseEvent;

        public event NotifySharePermissionResponseEvent SharePermissionResponseEvent
        {
            // A duplicate subscribe leaves one registration, and one remove then detaches it
            // completely.
            add { _SharePermissionResponseEvent -= value; _SharePermissionResponseEvent += value; }
            remove { _SharePermissionResponseEvent -= value; }
        }

        public void RaiseSharePermissionResponseEvent(object sender)
        {
            if (_SharePermissionResponseEvent != null)
            {
                // Exceptions from handlers propagate to the raiser, so the handlers after a
                // failing one do not run.
                _SharePermissionResponseEvent(sender);
            }
        }
        #endregion
        #region SharePermission Relative Path ResponseEvent

        public delegate void NotifySharePermissionRelativePathResponseEvent(object sender);

        private event NotifySharePermissionRelativePathResponseEvent _SharePermissionRelativePathResponseEvent;

        public event NotifySharePermissionRelativePathResponseEvent SharePermissionRelativePathResponseEvent
        {
            // Separate from SharePermissionResponseEvent; the two share no handler list.
            add { _SharePermissionRelativePathResponseEvent -= value; _SharePermissionRelativePathResponseEvent += value; }
            remove { _SharePermissionRelativePathResponseEvent -= value; }
        }

        public void RaiseSharePermissionRelativePathResponseEvent(object sender)
        {
            if (_SharePermissionRelativePathResponseEvent != null)
            {
                // The sender is forwarded as given, including null.
                _SharePermissionRelativePathResponseEvent(sender);
            }
        }
        #endregion
        #region RestoreDocumentVerResponseEvent

        public delegate void NotifyRestoreDocumentVerResponseEvent(object sender);

        /// <summary>
        /// Private field-like event of the delegate declared just above; being private, it can be
        /// subscribed, assigned or invoked only from inside this class.
        /// </summary>
        private event NotifyRestoreDocumentVerResponseEvent _RestoreDocumentVerResponseEvent;
        #endregion
        #endregion
    }
}
