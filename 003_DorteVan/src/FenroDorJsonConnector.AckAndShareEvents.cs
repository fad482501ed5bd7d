/*
 * Exposes sixteen response notifications on the connector, each built from the same three parts: a
 * delegate type that takes only a sender, a private backing event, and a public event whose
 * accessors forward to that backing field. Listeners attach through the public event, and a caller
 * fires a notification through the matching public Raise method, which invokes every handler
 * currently attached to that backing field. The custom add accessor removes a handler before
 * adding it, so attaching the same handler repeatedly leaves one copy. Each notification has its
 * own backing field, so handlers on one receive none of the others.
 */
using System;
using System.Web;
using System.Windows;
using FenroDorCommons.Interfaces;
using System.Windows.Controls;
using DorteVan;

namespace DorteVan
{
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        #region NotifyDeleteConversationResponseEvent
        /// <summary>
        /// The delegate carries only a sender, so a handler learns which response arrived from
        /// which event fired, and any data has to come from the sender object the raiser passes or
        /// from other state.
        /// </summary>
        public delegate void NotifyDeleteConversationResponseEvent(object sender);
        /// <summary>
        /// Backing store for the public event below; kept private so outside code can only attach
        /// or detach through the accessors, while this class can also invoke it directly.
        /// </summary>
        private event NotifyDeleteConversationResponseEvent _DeleteConversationResponseEvent;
        public event NotifyDeleteConversationResponseEvent DeleteConversationResponseEvent
        {
            // Remove-then-add makes subscription idempotent for the same handler. Example: with A
            // then B attached, adding A again removes A and appends it, giving B then A with one
            // copy each, so A also moves to the end of the call order.
            add
            {
                // Matching uses delegate equality: the same method on the same target object
                // matches, but a separately written lambda is a different method and would be
                // added as another copy.
                _DeleteConversationResponseEvent -= value;
                // Delegates are immutable, so a handler attached from inside a running handler
                // only takes part in later raises; the invocation already in progress keeps the
                // list it started with.
                _DeleteConversationResponseEvent += value;
            }
            remove
            {
                // Removing a handler that was never attached leaves the list unchanged and throws
                // nothing.
                _DeleteConversationResponseEvent -= value;
            }
        }
        /// <summary>
        /// Handlers run synchronously on the thread that calls this method, in attachment order; if
        /// one throws, later handlers are skipped and the exception reaches the caller.
        /// </summary>
        public void RaiseDeleteConversationResponseEvent(object sender)
        {
            // With no handlers attached the backing field is null, so this check turns raising
            // into a no-op instead of a NullReferenceException.
            if (null != _DeleteConversationResponseEvent)
                _DeleteConversationResponseEvent(sender);
        }
        #endregion

        #region NotifyGetAcknowledgedMessageForInitialsResponseEvent
        /// <summary>
        /// Kept separate from the GetAcknowledgedMessage notification below, so a handler attached
        /// here is not called when that one is raised, and vice versa.
        /// </summary>
        public delegate void NotifyGetAcknowledgedMessageForInitialsResponseEvent(object sender);
        private event NotifyGetAcknowledgedMessageForInitialsResponseEvent _GetAcknowledgedMessageForInitialsResponseEvent;
        public event NotifyGetAcknowledgedMessageForInitialsResponseEvent GetAcknowledgedMessageForInitialsResponseEvent
        {
            add
            {
                _GetAcknowledgedMessageForInitialsResponseEvent -= value;
                _GetAcknowledgedMessageForInitialsResponseEvent += value;
            }
            remove
            {
                _GetAcknowledgedMessageForInitialsResponseEvent -= value;
            }
        }
        /// <summary>
        /// Nothing is queued: a raise that happens before any handler attaches is simply lost, and
        /// a handler attached afterwards does not see it.
        /// </summary>
        public void RaiseGetAcknowledgedMessageForInitialsResponseEvent(object sender)
        {
            if (null != _GetAcknowledgedMessageForInitialsResponseEvent)
                _GetAcknowledgedMessageForInitialsResponseEvent(sender);
        }
        #endregion

        #region NotifyGetAcknowledgedMessageResponseEvent
        public delegate void NotifyGetAcknowledgedMessageResponseEvent(object sender);
        private event NotifyGetAcknowledgedMessageResponseEvent _GetAcknowledgedMessageResponseEvent;
        public event NotifyGetAcknowledgedMessageResponseEvent GetAcknowledgedMessageResponseEvent
        {
            add
            {
                _GetAcknowledgedMessageResponseEvent -= value;
                _GetAcknowledgedMessageResponseEvent += value;
            }
            remove
            {
                _GetAcknowledgedMessageResponseEvent -= value;
            }
        }
        /// <summary>
        /// Returns only after every attached handler has finished, so a slow handler delays
        /// whatever code raised this response.
        /// </summary>
        public void RaiseGetAcknowledgedMessageResponseEvent(object sender)
        {
            if (null != _GetAcknowledgedMessageResponseEvent)
                _GetAcknowledgedMessageResponseEvent(sender);
        }
        #endregion

        #region NotifyGetSendAckReportResponseEvent
        /// <summary>
        /// The send and receive acknowledgement reports use separate delegates and fields, so code
        /// interested in both must attach to each event.
        /// </summary>
        public delegate void NotifyGetSendAckReportResponseEvent(object sender);
        private event NotifyGetSendAckReportResponseEvent _GetSendAckReportResponseEvent;
        public event NotifyGetSendAckReportResponseEvent GetSendAckReportResponseEvent
        {
            add
            {
                _GetSendAckReportResponseEvent -= value;
                _GetSendAckReportResponseEvent += value;
            }
            remove
            {
                _GetSendAckReportResponseEvent -= value;
            }
        }
        /// <summary>
        /// Raising more than once calls each handler each time; only subscriptions are
        /// deduplicated, not raises.
        /// </summary>
        public void RaiseGetSendAckReportResponseEvent(object sender)
        {
            if (null != _GetSendAckReportResponseEvent)
                _GetSendAckReportResponseEvent(sender);
        }
        #endregion

        #region NotifyGetReceiveAckReportResponseEvent
        public delegate void NotifyGetReceiveAckReportResponseEvent(object sender);
        private event NotifyGetReceiveAckReportResponseEvent _GetReceiveAckReportResponseEvent;
        public event NotifyGetReceiveAckReportResponseEvent GetReceiveAckReportResponseEvent
        {
            add
            {
                // To detach later, pass the same method on the same target object; a different
                // delegate instance for the same method and target still matches.
                _GetReceiveAckReportResponseEvent -= value;
                _GetReceiveAckReportResponseEvent += value;
            }
            remove
            {
                _GetReceiveAckReportResponseEvent -= value;
            }
        }
        public void RaiseGetReceiveAckReportResponseEvent(object sender)
        {
            if (null != _GetReceiveAckReportResponseEvent)
                _GetReceiveAckReportResponseEvent(sender);
        }
        #endregion

        #region NotifyGetProfileLevelsAndPointsDataResponseEvent
        public delegate void NotifyGetProfileLevelsAndPointsDataResponseEvent(object sender);
        private event NotifyGetProfileLevelsAndPointsDataResponseEvent _GetProfileLevelsAndPointsDataResponseEvent;
        public event NotifyGetProfileLevelsAndPointsDataResponseEvent GetProfileLevelsAndPointsDataResponseEvent
        {
            add
            {
                _GetProfileLevelsAndPointsDataResponseEvent -= value;
                _GetProfileLevelsAndPointsDataResponseEvent += value;
            }
            remove
            {
                _GetProfileLevelsAndPointsDataResponseEvent -= value;
            }
        }
        /// <summary>
        /// The sender is forwarded unchanged, so handlers must cope with whatever object the raiser
        /// supplies, including null.
        /// </summary>
        public void RaiseGetProfileLevelsAndPointsDataResponseEvent(object sender)
        {
            if (null != _GetProfileLevelsAndPointsDataResponseEvent)
                _GetProfileLevelsAndPointsDataResponseEvent(sender);
        }
        #endregion

        #region NotifygetMLinkResponseEvent
        /// <summary>
        /// Unlike its neighbours, this delegate, event and raiser are named with a lowercase get;
        /// callers must use exactly getMLinkResponseEvent and RaisegetMLinkResponseEvent.
        /// </summary>
        public delegate void NotifygetMLinkResponseEvent(object sender);
        private event NotifygetMLinkResponseEvent _getMLinkResponseEvent;
        public event NotifygetMLinkResponseEvent getMLinkResponseEvent
        {
            add
            {
                _getMLinkResponseEvent -= value;
                _getMLinkResponseEvent += value;
            }
            remove
            {
                _getMLinkResponseEvent -= value;
            }
        }
        public void RaisegetMLinkResponseEvent(object sender)
        {
            if (null != _getMLinkResponseEvent)
                _getMLinkResponseEvent(sender);
        }
        #endregion

        #region NotifyGetTeamMemberListResponseEvent
        public delegate void NotifyGetTeamMemberListResponseEvent(object sender);
        private event NotifyGetTeamMemberListResponseEvent _GetTeamMemberListResponseEvent;
        public event NotifyGetTeamMemberListResponseEvent GetTeamMemberListResponseEvent
        {
            add
            {
                // Attaching a handler that is not yet present makes the removal a no-op, so the
                // first subscription simply appends it.
                _GetTeamMemberListResponseEvent -= value;
                _GetTeamMemberListResponseEvent += value;
            }
            remove
            {
                _GetTeamMemberListResponseEvent -= value;
            }
        }
        public void RaiseGetTeamMemberListResponseEvent(object sender)
        {
            if (null != _GetTeamMemberListResponseEvent)
                _GetTeamMemberListResponseEvent(sender);
        }
        #endregion

        #region NotifyGetConversationDataResponseEvent
        /// <summary>
        /// Conversation data and conversation messages below are two distinct notifications with
        /// their own backing fields; attaching to one does not deliver the other.
        /// </summary>
        public delegate void NotifyGetConversationDataResponseEvent(object sender);
        private event NotifyGetConversationDataResponseEvent _GetConversationDataResponseEvent;
        public event NotifyGetConversationDataResponseEvent GetConversationDataResponseEvent
        {
            add
            {
                _GetConversationDataResponseEvent -= value;
                _GetConversationDataResponseEvent += value;
            }
            remove
            {
                _GetConversationDataResponseEvent -= value;
            }
        }
        public void RaiseGetConversationDataResponseEvent(object sender)
        {
            if (null != _GetConversationDataResponseEvent)
                _GetConversationDataResponseEvent(sender);
        }
        #endregion

        #region NotifyGetConversationMessagesResponseEvent
        /// <summary>
        /// A handler that detaches itself while this event is being raised still finishes the
        /// current raise, and is skipped only from the next one.
        /// </summary>
        public delegate void NotifyGetConversationMessagesResponseEvent(object sender);
        private event NotifyGetConversationMessagesResponseEvent _GetConversationMessagesResponseEvent;
        public event NotifyGetConversationMessagesResponseEvent GetConversationMessagesResponseEvent
        {
            add
            {
                _GetConversationMessagesResponseEvent -= value;
                _GetConversationMessagesResponseEvent += value;
            }
            remove
            {
                _GetConversationMessagesResponseEvent -= value;
            }
        }
        public void RaiseGetConversationMessagesResponseEvent(object sender)
        {
            if (null != _GetConversationMessagesResponseEvent)
                _GetConversationMessagesResponseEvent(sender);
        }
        #endregion

        #region NotifySendFenroDorInvitationResponseEvent
        public delegate void NotifySendFenroDorInvitationResponseEvent(object sender);
        private event NotifySendFenroDorInvitationResponseEvent _SendFenroDorInvitationResponseEvent;
        public event NotifySendFenroDorInvitationResponseEvent SendFenroDorInvitationResponseEvent
        {
            add
            {
                _SendFenroDorInvitationResponseEvent -= value;
                _SendFenroDorInvitationResponseEvent += value;
            }
            remove
            {
                _SendFenroDorInvitationResponseEvent -= value;
            }
        }
        /// <summary>
        /// Invokes the backing field directly, so the add accessor's deduplication guarantees each
        /// attached handler runs once per raise.
        /// </summary>
        public void RaiseSendFenroDorInvitationResponseEvent(object sender)
        {
            if (null != _SendFenroDorInvitationResponseEvent)
                _SendFenroDorInvitationResponseEvent(sender);
        }
        #endregion

        #region NotifyShareFileResponseEvent
        public delegate void NotifyShareFileResponseEvent(object sender);
        private event NotifyShareFileResponseEvent _ShareFileResponseEvent;
        public event NotifyShareFileResponseEvent ShareFileResponseEvent
        {
            add
            {
                _ShareFileResponseEvent -= value;
                _ShareFileResponseEvent += value;
            }
            remove
            {
                _ShareFileResponseEvent -= value;
            }
        }
        public void RaiseShareFileResponseEvent(object sender)
        {
            if (null != _ShareFileResponseEvent)
                _ShareFileResponseEvent(sender);
        }
        #endregion

        #region NotifyShareFile1ResponseEvent
        /// <summary>
        /// ShareFile1ResponseEvent is independent of ShareFileResponseEvent; raising one never
        /// invokes handlers of the other.
        /// </summary>
        public delegate void NotifyShareFile1ResponseEvent(object sender);
        private event NotifyShareFile1ResponseEvent _ShareFile1ResponseEvent;
        public event NotifyShareFile1ResponseEvent ShareFile1ResponseEvent
        {
            add
            {
                _ShareFile1ResponseEvent -= value;
                _ShareFile1ResponseEvent += value;
            }
            remove
            {
                _ShareFile1ResponseEvent -= value;
            }
        }
        public void RaiseShareFile1ResponseEvent(object sender)
        {
            if (null != _ShareFile1ResponseEvent)
                _ShareFile1ResponseEvent(sender);
        }
        #endregion

        #region NotifyMakePublicResponseEvent
        public delegate void NotifyMakePublicResponseEvent(object sender);
        private event NotifyMakePublicResponseEvent _MakePublicResponseEvent;
        public event NotifyMakePublicResponseEvent MakePublicResponseEvent
        {
            add
            {
                _MakePublicResponseEvent -= value;
                _MakePublicResponseEvent += value;
            }
            remove
            {
                _MakePublicResponseEvent -= value;
            }
        }
        /// <summary>
        /// The sender given here is the only argument handlers receive.
        /// </summary>
        public void RaiseMakePublicResponseEvent(object sender)
        {
            if (null != _MakePublicResponseEvent)
                _MakePublicResponseEvent(sender);
        }
        #endregion

        #region NotifyLogoutResponseEvent
        public delegate void NotifyLogoutResponseEvent(object sender);
        private event NotifyLogoutResponseEvent _LogoutResponseEvent;
        public event NotifyLogoutResponseEvent LogoutResponseEvent
        {
            add
            {
                _LogoutResponseEvent -= value;
                _LogoutResponseEvent += value;
            }
            remove
            {
                _LogoutResponseEvent -= value;
            }
        }
        /// <summary>
        /// Handlers stay attached after this is raised; nothing here detaches them, so a handler
        /// that should not outlive logout must remove itself.
        /// </summary>
        public void RaiseLogoutResponseEvent(object sender)
        {
            if (null != _LogoutResponseEvent)
                _LogoutResponseEvent(sender);
        }
        #endregion

        #region NotifyGetDomainInformationResponseEvent
        public delegate void NotifyGetDomainInformationResponseEvent(object sender);
        private event NotifyGetDomainInformationResponseEvent _GetDomainInformationResponseEvent;
        public event NotifyGetDomainInformationResponseEvent GetDomainInformationResponseEvent
        {
            add
            {
                _GetDomainInformationResponseEvent -= value;
                _GetDomainInformationResponseEvent += value;
            }
            remove
            {
                _GetDomainInformationResponseEvent -= value;
            }
        }
        /// <summary>
        /// Like every raiser in this class, this is public, so code outside the class can also
        /// trigger these handlers.
        /// </summary>
        public void RaiseGetDomainInformationResponseEvent(object sender)
        {
            if (null != _GetDomainInformationResponseEvent)
                _GetDomainInformationResponseEvent(sender);
        }
        #endregion
    }
}
