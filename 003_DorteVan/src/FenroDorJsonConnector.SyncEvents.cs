/*
 * Lets other code subscribe to, and fire, the notifications this partial connector class raises
 * for responses from its sync, conversation, profile, user-state and chat-message operations. Most
 * notifications pair a private backing event with a public event whose custom add accessor removes
 * the handler before adding it, so a given handler is registered at most once. Public Raise
 * methods pass a sender object to the current subscribers and do nothing when there are none. No
 * state is shared between the notifications; each has its own invocation list.
 */
using FenroDorCommons.Interfaces;
using Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;

namespace DorteVan
{
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        /// <summary>
        /// Subscribing runs remove-then-add on _StartNewAdhocConversationResponseEvent, so the same
        /// handler passed twice is still called only once per notification.
        /// </summary>
        public event NotifyStartNewAdhocConversationResponseEvent StartNewAdhocConversationResponseEvent
        {
            add
            {
                // Removing before adding also moves a re-subscribed handler to the end of the
                // list: with [A, B] registered, adding A again gives [B] and then [B, A], so A now
                // runs after B.
                this._StartNewAdhocConversationResponseEvent -= value;
                this._StartNewAdhocConversationResponseEvent += value;
            }
            remove
            {
                // Because add keeps at most one copy, one removal fully unsubscribes; removing a
                // handler that was never added leaves the list unchanged and throws nothing.
                this._StartNewAdhocConversationResponseEvent -= value;
            }
        }
        public void RaiseStartNewAdhocConversationResponseEvent(object sender)
        {
            if (this.zm != null)
            {
                this.zm(sender);
            }
        }
        /// <summary>
        /// As a field-like event, the backing list can be invoked or replaced only inside this
        /// class; outside code reaches it only through the public accessors. It is null while
        /// nobody is subscribed.
        /// </summary>
        private event NotifySetMuteConvResponseEvent _SetMuteConvResponseEvent;
        public event NotifySetMuteConvResponseEvent SetMuteConvResponseEvent
        {
            add
            {
                // Delegate removal matches by target and method, so a handler built again from the
                // same instance method on the same object also counts as a duplicate and is not
                // added twice.
                this._SetMuteConvResponseEvent -= value;
                this._SetMuteConvResponseEvent += value;
            }
            remove
            {
                this._SetMuteConvResponseEvent -= value;
            }
        }
        /// <summary>
        /// With no subscribers the null check makes this a no-op. Otherwise handlers run
        /// synchronously on the caller's thread in subscription order, and an exception from one
        /// stops the rest and reaches the caller.
        /// </summary>
        public void RaiseSetMuteConvResponseEvent(object sender)
        {
            if (this._SetMuteConvResponseEvent != null)
            {
                this._SetMuteConvResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the unmute notification, kept apart from the mute list so the two can
        /// have different subscribers.
        /// </summary>
        private event NotifySetUnMuteConvResponseEvent _SetUnMuteConvResponseEvent;
        public event NotifySetUnMuteConvResponseEvent SetUnMuteConvResponseEvent
        {
            add
            {
                // Re-adding an existing handler keeps the count at one, so a view that subscribes
                // on every load gets no extra calls.
                this._SetUnMuteConvResponseEvent -= value;
                this._SetUnMuteConvResponseEvent += value;
            }
            remove
            {
                this._SetUnMuteConvResponseEvent -= value;
            }
        }
        /// <summary>
        /// The sender is passed on unchanged; this method adds no data of its own to the
        /// notification.
        /// </summary>
        public void RaiseSetUnMuteConvResponseEvent(object sender)
        {
            if (this._SetUnMuteConvResponseEvent != null)
            {
                this._SetUnMuteConvResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the first of four folder sync list notifications; each has its own
        /// list, so raising one never calls subscribers of the others.
        /// </summary>
        private event NotifyGetFolderSyncListIfZeroResponseEvent _GetFolderSyncListIfZeroResponseEvent;
        public event NotifyGetFolderSyncListIfZeroResponseEvent GetFolderSyncListIfZeroResponseEvent
        {
            add
            {
                this._GetFolderSyncListIfZeroResponseEvent -= value;
                this._GetFolderSyncListIfZeroResponseEvent += value;
            }
            remove
            {
                this._GetFolderSyncListIfZeroResponseEvent -= value;
            }
        }
        /// <summary>
        /// Public, so any code holding the connector can fire it, not only code that handles a
        /// response.
        /// </summary>
        public void RaiseGetFolderSyncListIfZeroResponseEvent(object sender)
        {
            if (this._GetFolderSyncListIfZeroResponseEvent != null)
            {
                this._GetFolderSyncListIfZeroResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the second folder sync list notification, separate from the first one.
        /// </summary>
        private event NotifyGetFolderSyncListRefreshResponseEvent _GetFolderSyncListRefreshResponseEvent;
        public event NotifyGetFolderSyncListRefreshResponseEvent GetFolderSyncListRefreshResponseEvent
        {
            add
            {
                // Same remove-then-add guard: at most one copy of each handler.
                this._GetFolderSyncListRefreshResponseEvent -= value;
                this._GetFolderSyncListRefreshResponseEvent += value;
            }
            remove
            {
                this._GetFolderSyncListRefreshResponseEvent -= value;
            }
        }
        public void RaiseGetFolderSyncListRefreshResponseEvent(object sender)
        {
            if (this._GetFolderSyncListRefreshResponseEvent != null)
            {
                this._GetFolderSyncListRefreshResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the third folder sync list notification.
        /// </summary>
        private event NotifyGetFolderSyncListSetupResponseEvent _GetFolderSyncListSetupResponseEvent;
        public event NotifyGetFolderSyncListSetupResponseEvent GetFolderSyncListSetupResponseEvent
        {
            add
            {
                this._GetFolderSyncListSetupResponseEvent -= value;
                this._GetFolderSyncListSetupResponseEvent += value;
            }
            remove
            {
                this._GetFolderSyncListSetupResponseEvent -= value;
            }
        }
        /// <summary>
        /// Raising reads the current list at call time, so a handler added after this call returns
        /// is not called for it.
        /// </summary>
        public void RaiseGetFolderSyncListSetupResponseEvent(object sender)
        {
            if (this._GetFolderSyncListSetupResponseEvent != null)
            {
                this._GetFolderSyncListSetupResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the last folder sync list notification.
        /// </summary>
        private event NotifyGetFolderSyncListSelectiveResponseEvent _GetFolderSyncListSelectiveResponseEvent;
        public event NotifyGetFolderSyncListSelectiveResponseEvent GetFolderSyncListSelectiveResponseEvent
        {
            add
            {
                this._GetFolderSyncListSelectiveResponseEvent -= value;
                this._GetFolderSyncListSelectiveResponseEvent += value;
            }
            remove
            {
                this._GetFolderSyncListSelectiveResponseEvent -= value;
            }
        }
        /// <summary>
        /// Handlers are run one after another, and control returns only after the last one
        /// finishes.
        /// </summary>
        public void RaiseGetFolderSyncListSelectiveResponseEvent(object sender)
        {
            if (this._GetFolderSyncListSelectiveResponseEvent != null)
            {
                this._GetFolderSyncListSelectiveResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the first of three link sync notifications; the summary and setup ones
        /// below keep separate lists.
        /// </summary>
        private event NotifyCallLinkSyncApiResponseEvent _CallLinkSyncApiResponseEvent;

        public event NotifyCallLinkSyncApiResponseEvent CallLinkSyncApiResponseEvent
        {
            add
            {
                this._CallLinkSyncApiResponseEvent -= value;
                this._CallLinkSyncApiResponseEvent += value;
            }
            remove
            {
                this._CallLinkSyncApiResponseEvent -= value;
            }
        }
        /// <summary>
        /// The sender is all that subscribers receive; any further result must come through it.
        /// </summary>
        public void RaiseCallLinkSyncApiResponseEvent(object sender)
        {
            if (this._CallLinkSyncApiResponseEvent != null)
            {
                this._CallLinkSyncApiResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the link sync summary notification.
        /// </summary>
        private event NotifyCallLinkSyncApiSyncSummaryResponseEvent _CallLinkSyncApiSyncSummaryResponseEvent;
        public event NotifyCallLinkSyncApiSyncSummaryResponseEvent CallLinkSyncApiSyncSummaryResponseEvent
        {
            add
            {
                this._CallLinkSyncApiSyncSummaryResponseEvent -= value;
                this._CallLinkSyncApiSyncSummaryResponseEvent += value;
            }
            remove
            {
                this._CallLinkSyncApiSyncSummaryResponseEvent -= value;
            }
        }
        public void RaiseCallLinkSyncApiSyncSummaryResponseEvent(object sender)
        {
            if (this._CallLinkSyncApiSyncSummaryResponseEvent != null)
            {
                this._CallLinkSyncApiSyncSummaryResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the link sync setup notification.
        /// </summary>
        private event NotifyCallLinkSyncApiSyncSetupResponseEvent _CallLinkSyncApiSyncSetupResponseEvent;
        public event NotifyCallLinkSyncApiSyncSetupResponseEvent CallLinkSyncApiSyncSetupResponseEvent
        {
            add
            {
                this._CallLinkSyncApiSyncSetupResponseEvent -= value;
                this._CallLinkSyncApiSyncSetupResponseEvent += value;
            }
            remove
            {
                this._CallLinkSyncApiSyncSetupResponseEvent -= value;
            }
        }
        public void RaiseCallLinkSyncApiSyncSetupResponseEvent(object sender)
        {
            if (this._CallLinkSyncApiSyncSetupResponseEvent != null)
            {
                this._CallLinkSyncApiSyncSetupResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the unlink notification; the relink variant below is a separate event
        /// with its own subscribers.
        /// </summary>
        private event NotifyCallUnLinkSyncApiResponseEvent _CallUnLinkSyncApiResponseEvent;
        public event NotifyCallUnLinkSyncApiResponseEvent CallUnLinkSyncApiResponseEvent
        {
            add
            {
                this._CallUnLinkSyncApiResponseEvent -= value;
                this._CallUnLinkSyncApiResponseEvent += value;
            }
            remove
            {
                this._CallUnLinkSyncApiResponseEvent -= value;
            }
        }
        /// <summary>
        /// A subscriber that throws here stops later subscribers and the exception reaches the
        /// caller.
        /// </summary>
        public void RaiseCallUnLinkSyncApiResponseEvent(object sender)
        {
            if (this._CallUnLinkSyncApiResponseEvent != null)
            {
                this._CallUnLinkSyncApiResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the relink variant of the unlink notification.
        /// </summary>
        private event NotifyCallUnLinkSyncApiReLinkResponseEvent _CallUnLinkSyncApiReLinkResponseEvent;
        public event NotifyCallUnLinkSyncApiReLinkResponseEvent CallUnLinkSyncApiReLinkResponseEvent
        {
            add
            {
                this._CallUnLinkSyncApiReLinkResponseEvent -= value;
                this._CallUnLinkSyncApiReLinkResponseEvent += value;
            }
            remove
            {
                this._CallUnLinkSyncApiReLinkResponseEvent -= value;
            }
        }
        public void RaiseCallUnLinkSyncApiReLinkResponseEvent(object sender)
        {
            if (this._CallUnLinkSyncApiReLinkResponseEvent != null)
            {
                this._CallUnLinkSyncApiReLinkResponseEvent(sender);
            }
        }
        /// <summary>
        /// The field, the public event and the Raise method here start with a lowercase "call",
        /// unlike their neighbours, so references must use that exact spelling.
        /// </summary>
        private event NotifycallUpgradeToEnterpriseAPIResponseEvent _callUpgradeToEnterpriseAPIResponseEvent;

        public event NotifycallUpgradeToEnterpriseAPIResponseEvent callUpgradeToEnterpriseAPIResponseEvent
        {
            add
            {
                this._callUpgradeToEnterpriseAPIResponseEvent -= value;
                this._callUpgradeToEnterpriseAPIResponseEvent += value;
            }
            remove
            {
                this._callUpgradeToEnterpriseAPIResponseEvent -= value;
            }
        }
        /// <summary>
        /// Does nothing when the list is empty, so callers need not check for subscribers first.
        /// </summary>
        public void RaisecallUpgradeToEnterpriseAPIResponseEvent(object sender)
        {
            if (this._callUpgradeToEnterpriseAPIResponseEvent != null)
            {
                this._callUpgradeToEnterpriseAPIResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the profile info notification.
        /// </summary>
        private event NotifyGetProfileInfoResponseEvent _GetProfileInfoResponseEvent;
        public event NotifyGetProfileInfoResponseEvent GetProfileInfoResponseEvent
        {
            add
            {
                this._GetProfileInfoResponseEvent -= value;
                this._GetProfileInfoResponseEvent += value;
            }
            remove
            {
                this._GetProfileInfoResponseEvent -= value;
            }
        }
        /// <summary>
        /// The sender is forwarded unchanged to every profile info subscriber.
        /// </summary>
        public void RaiseGetProfileInfoResponseEvent(object sender)
        {
            if (this._GetProfileInfoResponseEvent != null)
            {
                this._GetProfileInfoResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the user state notification.
        /// </summary>
        private event NotifySetUserStateResponseEvent _SetUserStateResponseEvent;
        public event NotifySetUserStateResponseEvent SetUserStateResponseEvent
        {
            add
            {
                this._SetUserStateResponseEvent -= value;
                this._SetUserStateResponseEvent += value;
            }
            remove
            {
                this._SetUserStateResponseEvent -= value;
            }
        }
        /// <summary>
        /// Synchronous: a slow handler delays the caller until it returns.
        /// </summary>
        public void RaiseSetUserStateResponseEvent(object sender)
        {
            if (this._SetUserStateResponseEvent != null)
            {
                this._SetUserStateResponseEvent(sender);
            }
        }
        /// <summary>
        /// Backing list for the chat message deletion notification.
        /// </summary>
        private event NotifyDeleteChatMessageResponseEvent _DeleteChatMessageResponseEvent;
        public event NotifyDeleteChatMessageResponseEvent DeleteChatMessageResponseEvent
        {
            add
            {
                // Remove-then-add keeps the handler unique and puts it last in the call order.
                this._DeleteChatMessageResponseEvent -= value;
                this._DeleteChatMessageResponseEvent += value;
            }
            remove
            {
                this._DeleteChatMessageResponseEvent -= value;
            }
        }
        /// <summary>
        /// With no subscribers nothing happens. Otherwise each handler is called once with the same
        /// sender.
        /// </summary>
        public void RaiseDeleteChatMessageResponseEvent(object sender)
        {
            if (this._DeleteChatMessageResponseEvent != null)
            {
                this._DeleteChatMessageResponseEvent(sender);
            }
        }
    }
}
