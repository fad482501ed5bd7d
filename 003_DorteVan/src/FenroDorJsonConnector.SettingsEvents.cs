/*
 * Declares the response events and several settings and notification requests for a partial
 * connector class that implements IMangoDataService and IDisposable. Each response event keeps its
 * handlers in a private delegate field behind a public event. Its add accessor removes a handler
 * before adding it, and its Raise method invokes the field synchronously when it is not null. The
 * request methods build a URL from mstrServerURL, get a SoldaFenWrapper from GetInstance and set
 * its form name. They then either block on GetResponse and return the body text, or hand the
 * request to GetResponseUsingQueue with a TransactionType and return an empty string. The static
 * fields here hold one value shared by every connector instance, and Dispose blanks mstrServerURL,
 * so URLs built afterwards lack the server part.
 */
using SeldaTra;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Web;


using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using Newtonsoft.Json;

using System.IO.Compression;
using FenroDorCommons.Interfaces;
using Point = System.Windows.Point;

namespace DorteVan
{
    #region MangoAppsJsonConnector class

    /// <summary>
    /// This class implements the MangoConnector Class methods in Json format
    /// </summary>
    public partial class FenroDorJsonConnector:IMangoDataService, IDisposable
    {
        /// <summary>
        /// Public, static and writable, so one value is shared by all connector instances and any
        /// caller can change it; it starts as "DATASET".
        /// </summary>
        public static string strOutputType = "DATASET";

        /// <summary>
        /// Private and static, starting as an empty string; one value is held for the whole process
        /// rather than one per connector.
        /// </summary>
        private static string mstrLastFolderID = string.Empty;

        /// <summary>
        /// new DateTime() equals DateTime.MinValue, so until something assigns it, any comparison
        /// treats the start time as the earliest possible value.
        /// </summary>
        public static DateTime mdtStart = new DateTime();

        /// <summary>
        /// Starts false; being static, a change made through one instance is seen by every other
        /// instance.
        /// </summary>
        public static bool mblnIsOpenClicked = false;

        /// <summary>
        /// Starts false and is shared across instances like the other static flags; nothing in
        /// these members sets it.
        /// </summary>
        public static bool mblnIsNetWorkConnected = false;

        /// <summary>
        /// int.Parse("1") yields 1, so the counter starts at one, and being static, all connectors
        /// share a single count.
        /// </summary>
        public static int loginRequestRetryCounter = int.Parse("1");

        #region ALL EVENT DECLARATIONS & RELATED FUNCTIONS

        #region Response Delegates

        /// <summary>
        /// These delegate types pass only the sender object, so handlers get no payload and must
        /// take any result they need from the sender.
        /// </summary>
        public delegate void NotifyCallLinkSyncApiResponseEvent(object sender);
        public delegate void NotifyCallLinkSyncApiSyncSetupResponseEvent(object sender);
        public delegate void NotifyCallLinkSyncApiSyncSummaryResponseEvent(object sender);
        public delegate void NotifyCallUnLinkSyncApiReLinkResponseEvent(object sender);
        public delegate void NotifyCallUnLinkSyncApiResponseEvent(object sender);
        public delegate void NotifyChangePasswordResponseEvent(object sender);
        public delegate void NotifyDeleteChatMessageResponseEvent(object sender);
        public delegate void NotifyGetFolderSyncListIfZeroResponseEvent(object sender);
        public delegate void NotifyGetFolderSyncListRefreshResponseEvent(object sender);
        public delegate void NotifyGetFolderSyncListSelectiveResponseEvent(object sender);
        public delegate void NotifyGetFolderSyncListSetupResponseEvent(object sender);
        public delegate void NotifyGetMemberInviteSettingResponseEvent(object sender);
        public delegate void NotifyGetProfileDatePSResponseEvent(object sender);
        public delegate void NotifyGetProfileDateResponseEvent(object sender);
        public delegate void NotifyGetProfileInfoResponseEvent(object sender);
        public delegate void NotifyGetTeamAllResponseEvent(object sender);
        public delegate void NotifyGetTeamGroupResponseEvent(object sender);
        public delegate void NotifyGetUserInfoCSResponseEvent(object sender);
        public delegate void NotifyGetUserInfoResponseEvent(object sender);
        public delegate void NotifyLeaveConversationResponseEvent(object sender);
        public delegate void NotifyRemoveMembersResponseEvent(object sender);
        public delegate void NotifyRenameConversationResponseEvent(object sender);
        public delegate void NotifySetMemberSettingEvent(object sender);
        public delegate void NotifySetMuteConvResponseEvent(object sender);
        public delegate void NotifySetProfileResponseEvent(object sender);
        public delegate void NotifySetUnMuteConvResponseEvent(object sender);
        public delegate void NotifySetUserStateResponseEvent(object sender);
        public delegate void NotifyShareRoleResponseEvent(object sender);
        public delegate void NotifyStartNewAdhocConversationResponseEvent(object sender);
        public delegate void NotifyStartNewConversationResponseEvent(object sender);
        public delegate void NotifycallUpgradeToEnterpriseAPIResponseEvent(object sender);
        /// <summary>
        /// Unlike the delegates above, this one passes the two bool values Logout and SAMLFAIL and
        /// no sender.
        /// </summary>
        public delegate void ReAuthnticationFail(bool Logout, bool SAMLFAIL);

        #endregion

        #region GENERIC EVENTS

        #region AddMembers Event

        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyAddMembersResponseEvent(object sender);

        #endregion
        #region SearchColleaguesListRichTextBox Event

        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifySearchColleaguesListRichTextBoxResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifySearchColleaguesListRichTextBoxResponseEvent _SearchColleaguesListRichTextBoxResponseEvent;
        /// <summary>
        /// Subscribers reach the private field only through these accessors, so only code inside
        /// the class can invoke the handlers directly.
        /// </summary>
        public event NotifySearchColleaguesListRichTextBoxResponseEvent SearchColleaguesListRichTextBoxResponseEvent
        {
            add
            {
                // Removing first makes subscription idempotent: removing a handler that is not
                // attached does nothing, so subscribing the same handler twice leaves one copy,
                // which then fires once per raise instead of twice.
                _SearchColleaguesListRichTextBoxResponseEvent -= value;
                _SearchColleaguesListRichTextBoxResponseEvent += value;
            }
            // A single remove detaches the handler completely, because the add accessor never lets
            // more than one copy of it build up.
            remove
            {
                _SearchColleaguesListRichTextBoxResponseEvent -= value;
            }
        }
        /// <summary>
        /// Function to Raise Event SearchColleaguesListRichTextBox
        /// </summary>
        /// <param name="sender"></param>
        public void RaiseSearchColleaguesListRichTextBoxResponseEvent(object sender)
        {
            // With no subscribers the field is null, so this check turns the raise into a no-op
            // instead of a NullReferenceException.
            if (_SearchColleaguesListRichTextBoxResponseEvent != null)
            {
                // Handlers run synchronously on the calling thread in subscription order; if one
                // throws, the exception reaches the caller and the handlers after it do not run.
                _SearchColleaguesListRichTextBoxResponseEvent(sender);
            }
        }

        #endregion

        #region SearchColleaguesList Event


        #endregion
        #region Login Event


        #endregion
        #region Relogin Event

        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyReLoginResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifyReLoginResponseEvent _ReLoginResponseEvent;
        /// <summary>
        /// Uses the same remove-then-add accessors, so a handler attached repeatedly still runs
        /// only once per raise.
        /// </summary>
        public event NotifyReLoginResponseEvent ReLoginResponseEvent
        {
            add
            {
                _ReLoginResponseEvent -= value;
                _ReLoginResponseEvent += value;
            }
            remove
            {
                _ReLoginResponseEvent -= value;
            }
        }

        /// <summary>
        /// Function to Raise Event Relogin
        /// </summary>
        /// <param name="sender"></param>
        public void RaiseReLoginResponseEvent(object sender)
        {
            // Raising with nobody subscribed does nothing; otherwise the sender given here is what
            // every handler receives.
            if (_ReLoginResponseEvent != null)
            {
                _ReLoginResponseEvent(sender);
            }
        }

        #endregion
        #region forgotPassword Event

        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyForgotPasswordResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifyForgotPasswordResponseEvent _forgotPasswordResponseEvent;
        /// <summary>
        /// The backing field is spelled with a lower-case f, unlike the public event; both
        /// accessors below must use the field name exactly.
        /// </summary>
        public event NotifyForgotPasswordResponseEvent ForgotPasswordResponseEvent
        {
            add
            {
                _forgotPasswordResponseEvent -= value;
                _forgotPasswordResponseEvent += value;
            }
            remove
            {
                _forgotPasswordResponseEvent -= value;
            }
        }

        /// <summary>
        /// Function to Raise Event forgotPassword
        /// </summary>
        /// <param name="sender"></param>
        public void RaiseForgotPasswordResponseEvent(object sender)
        {
            // Invokes the forgot-password handlers on the current thread and returns only after
            // all of them finish.
            if (_forgotPasswordResponseEvent != null)
            {
                _forgotPasswordResponseEvent(sender);
            }
        }
        /// <summary>
        /// Dispose only blanks the server URL; it detaches no event handlers, so existing
        /// subscribers can still be raised after disposal.
        /// </summary>
        public void Dispose()
        {
            // After this, a request URL built as mstrServerURL plus a path is only the path, for
            // example "/api/v2/get_user_settings.json", so requests made later carry no host.
            mstrServerURL = "";
        }
        #endregion
        #region DocumentInfo Event

        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyDocumentInfoResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifyDocumentInfoResponseEvent _DocumentInfoResponseEvent;
        /// <summary>
        /// Same deduplicating accessors: subscribing a handler that is already attached is not an
        /// error and does not double it.
        /// </summary>
        public event NotifyDocumentInfoResponseEvent DocumentInfoResponseEvent
        {
            add
            {
                _DocumentInfoResponseEvent -= value;
                _DocumentInfoResponseEvent += value;
            }
            remove
            {
                _DocumentInfoResponseEvent -= value;
            }
        }

        /// <summary>
        /// Function to Raise Event DocumentInfo
        /// </summary>
        /// <param name="sender"></param>
        public void RaiseDocumentInfoResponseEvent(object sender)
        {
            // Calls every attached document-info handler in order, passing the given sender
            // unchanged.
            if (_DocumentInfoResponseEvent != null)
            {
                _DocumentInfoResponseEvent(sender);
            }
        }

        #endregion
        #region PushOnDesktopFeed Event

        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyPushOnDesktopFeedResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifyPushOnDesktopFeedResponseEvent _PushOnDesktopFeedResponseEvent;
        /// <summary>
        /// Remove-then-add again keeps at most one copy of each handler attached to the
        /// desktop-feed event.
        /// </summary>
        public event NotifyPushOnDesktopFeedResponseEvent PushOnDesktopFeedResponseEvent
        {
            add
            {
                _PushOnDesktopFeedResponseEvent -= value;
                _PushOnDesktopFeedResponseEvent += value;
            }
            remove
            {
                _PushOnDesktopFeedResponseEvent -= value;
            }
        }

        /// <summary>
        /// Function to Raise Event PushOnDesktopFeed
        /// </summary>
        /// <param name="sender"></param>
        public void RaisePushOnDesktopFeedResponseEvent(object sender)
        {
            // No-op when nothing is attached; otherwise runs the desktop-feed handlers
            // synchronously.
            if (_PushOnDesktopFeedResponseEvent != null)
            {
                _PushOnDesktopFeedResponseEvent(sender);
            }
        }
        #endregion

        #region MarkFolderSynched Event

        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyMarkFolderSynchedResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifyMarkFolderSynchedResponseEvent _MarkFolderSynchedResponseEvent;
        /// <summary>
        /// Deduplicating accessors, so repeated subscription to the folder-synched event does not
        /// make handlers fire more than once.
        /// </summary>
        public event NotifyMarkFolderSynchedResponseEvent MarkFolderSynchedResponseEvent
        {
            add
            {
                _MarkFolderSynchedResponseEvent -= value;
                _MarkFolderSynchedResponseEvent += value;
            }
            remove
            {
                _MarkFolderSynchedResponseEvent -= value;
            }
        }

        /// <summary>
        /// Function to Raise Event MarkFolderSynched
        /// </summary>
        /// <param name="sender"></param>
        public void RaiseMarkFolderSynchedResponseEvent(object sender)
        {
            // Runs the folder-synched handlers on the caller's thread; an exception from one stops
            // the rest.
            if (_MarkFolderSynchedResponseEvent != null)
            {
                _MarkFolderSynchedResponseEvent(sender);
            }
        }

        #endregion

        #region PendingSyncFolders Event

        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyPendingSyncFoldersResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifyPendingSyncFoldersResponseEvent _PendingSyncFoldersResponseEvent;
        /// <summary>
        /// Same accessor pattern; removing a handler that was never added is harmless.
        /// </summary>
        public event NotifyPendingSyncFoldersResponseEvent PendingSyncFoldersResponseEvent
        {
            add
            {
                _PendingSyncFoldersResponseEvent -= value;
                _PendingSyncFoldersResponseEvent += value;
            }
            remove
            {
                _PendingSyncFoldersResponseEvent -= value;
            }
        }

        /// <summary>
        /// Function to Raise Event PendingSyncFolders
        /// </summary>
        /// <param name="sender"></param>
        public void RaisePendingSyncFoldersResponseEvent(object sender)
        {
            // Invokes the pending-sync-folders handlers only when at least one is attached.
            if (_PendingSyncFoldersResponseEvent != null)
            {
                _PendingSyncFoldersResponseEvent(sender);
            }
        }

        #endregion

        #region HashTag Event

        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyHashTagResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifyHashTagResponseEvent _HashTagResponseEvent;
        /// <summary>
        /// Keeps each hashtag handler attached at most once, whatever the number of subscribe
        /// calls.
        /// </summary>
        public event NotifyHashTagResponseEvent HashTagResponseEvent
        {
            add
            {
                _HashTagResponseEvent -= value;
                _HashTagResponseEvent += value;
            }
            remove
            {
                _HashTagResponseEvent -= value;
            }
        }

        /// <summary>
        /// Function to Raise Event HashTag
        /// </summary>
        /// <param name="sender"></param>
        public void RaiseHashTagResponseEvent(object sender)
        {
            // Null check first, so raising before anyone subscribes is safe to call and simply
            // does nothing.
            if (_HashTagResponseEvent != null)
            {
                _HashTagResponseEvent(sender);
            }
        }

        #endregion

        #region SpecialFeedList Event

        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifySpecialFeedListResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifySpecialFeedListResponseEvent _SpecialFeedListResponseEvent;
        /// <summary>
        /// Deduplicating accessors for the special-feed-list event.
        /// </summary>
        public event NotifySpecialFeedListResponseEvent SpecialFeedListResponseEvent
        {
            add
            {
                _SpecialFeedListResponseEvent -= value;
                _SpecialFeedListResponseEvent += value;
            }
            remove
            {
                _SpecialFeedListResponseEvent -= value;
            }
        }

        /// <summary>
        /// Function to Raise Event SpecialFeedList
        /// </summary>
        /// <param name="sender"></param>
        public void RaiseSpecialFeedListResponseEvent(object sender)
        {
            // Passes the sender straight to the special-feed-list handlers, synchronously.
            if (_SpecialFeedListResponseEvent != null)
            {
                _SpecialFeedListResponseEvent(sender);
            }
        }

        #endregion

        /// <summary>
        /// Queues a GET for the important-dates endpoint and returns at once; strResponse is never
        /// assigned, so the method returns an empty string both when queueing succeeds and when it
        /// throws, and the request is tagged with ETransSpecialFeedList instead of returning data.
        /// </summary>
        public string getSpecialFeedList()
        {
            try
            {
                // A log entry is written before any request object is built, so a call that fails
                // later still leaves a trace.
                Helper.WriteToLogFile("Helper.cs -  getSpecialFeedList ::");
                SoldaFenWrapper mobjRequest;

                string strResponse = string.Empty;
                string strRequestUrl = mstrServerURL + "/api/users/notifications/get_important_dates.json";
                string strHeader = string.Empty;
                // The wrapper gets this connector, the timer-request flag, the server URL and the
                // full request URL.
                mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strRequestUrl);

                mobjRequest.updateUI = true;
                mobjRequest.mstrFormName = FormName;
                // serverError is passed by value, so this call cannot reassign the field, unlike
                // the out argument used by GetResponse in GetSettings.
                mobjRequest.GetResponseUsingQueue(GET_METHOD, strHeader, serverError, TransactionType.ETransSpecialFeedList);
                return strResponse;
            }
            catch (Exception) {
            }
            // Reached only through the empty catch, which swallows every exception, including one
            // from GetInstance, so the caller sees the same empty string as on success.
            return string.Empty;
        }
        /// <summary>
        /// Unlike the queued methods, this one blocks on GetResponse and returns the response body;
        /// it has no try/catch, so wrapper exceptions reach the caller.
        /// </summary>
        internal string GetSettings()
        {
            SoldaFenWrapper mobjRequest;

            string strResponse = string.Empty;
            string strRequestUrl = mstrServerURL + "/api/v2/get_user_settings.json";
            string strHeader = string.Empty;
            mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strRequestUrl);
            mobjRequest.updateUI = true;
            mobjRequest.mstrFormName = FormName;
            // A GET with an empty body; serverError is an out argument, so each call overwrites
            // the field.
            strResponse = mobjRequest.GetResponse(GET_METHOD, string.Empty, out serverError);
            return strResponse;
        }
        /// <summary>
        /// Posts one reminder flag to set_user_settings and returns the server's reply
        /// synchronously.
        /// </summary>
        internal string SetReminderSettings(string value)
        {
            SoldaFenWrapper mobjRequest;

            string strResponse = string.Empty;
            string strRequestUrl = mstrServerURL + "/api/v2/set_user_settings.json";
            // Despite its name, this variable holds the JSON body; value "true" gives
            // {"ms_request":{"reminder_setting":{"is_notification_on_desktop":"true"}}}, and the
            // value is sent as a JSON string, not a boolean.
            string strDateTime = "{\"ms_request\":{\"reminder_setting\":{\"is_notification_on_desktop\":\"" + value + "\"}}}";
            mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strRequestUrl);
            mobjRequest.updateUI = true;
            mobjRequest.mstrFormName = FormName;
            // The POST blocks until the reply arrives, and serverError is overwritten through the
            // out argument.
            strResponse = mobjRequest.GetResponse(POST_METHOD, strDateTime, out serverError);
            return strResponse;
        }
        /// <summary>
        /// Posts to the same endpoint as SetReminderSettings but under a different key, so each
        /// call changes only one of the two settings.
        /// </summary>
        internal string SetNotifySettings(string value)
        {
            SoldaFenWrapper mobjRequest;

            string strResponse = string.Empty;
            string strRequestUrl = mstrServerURL + "/api/v2/set_user_settings.json";
            // Value "false" gives
            // {"ms_request":{"notification_setting":{"notify_on_desktop":"false"}}}; the value is
            // inserted between quotes exactly as passed.
            string strDateTime = "{\"ms_request\":{\"notification_setting\":{\"notify_on_desktop\":\"" + value + "\"}}}";
            mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strRequestUrl);
            mobjRequest.updateUI = true;
            mobjRequest.mstrFormName = FormName;
            strResponse = mobjRequest.GetResponse(POST_METHOD, strDateTime, out serverError);
            return strResponse;
        }


        /// <summary>
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyMarkEverythingAsReadResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifyMarkEverythingAsReadResponseEvent _MarkEverythingAsReadResponseEvent;
        /// <summary>
        /// Deduplicating accessors, so handlers for mark-all-as-read fire once per raise.
        /// </summary>
        public event NotifyMarkEverythingAsReadResponseEvent MarkEverythingAsReadResponseEvent
        {
            add
            {
                _MarkEverythingAsReadResponseEvent -= value;
                _MarkEverythingAsReadResponseEvent += value;
            }
            remove
            {
                _MarkEverythingAsReadResponseEvent -= value;
            }
        }
        /// <summary>
        /// Function to Raise Event MarkEverythingAsRead
        /// </summary>
        /// <param name="sender"></param>
        public void RaiseMarkEverythingAsReadResponseEvent(object sender)
        {
            // Skips the call when no handler is attached; otherwise runs them synchronously with
            // the given sender.
            if (_MarkEverythingAsReadResponseEvent != null)
            {
                _MarkEverythingAsReadResponseEvent(sender);
            }
        }

        /// <summary>
        /// Marks all notifications as read
        /// </summary>
        /// <returns></returns>
        public string markEverythingAsRead()
        {
            // Sends a PUT with an empty body to mark_all_as_read through the queue and returns an
            // empty string; the request is tagged ETransMarkEverythingAsRead.
            SoldaFenWrapper mobjRequest;

            string strResponse = string.Empty;
            string strRequestUrl = mstrServerURL + "/api/users/notifications/mark_all_as_read.json";

            string strHeader = string.Empty;
            mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strRequestUrl);
            mobjRequest.updateUI = true;
            mobjRequest.mstrFormName = FormName;
            // PUT, not POST, is the method used here; strHeader is still empty, so no body is
            // sent.
            mobjRequest.GetResponseUsingQueue(PUT_METHOD, strHeader, serverError, TransactionType.ETransMarkEverythingAsRead);
            return strResponse;
        }

        #region NotifyOfficeDocumentOpenResponseEvent

        /// <summary> 
        /// Delegate required for the event
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyOfficeDocumentOpenResponseEvent(object sender);

        /// <summary>
        /// Actual Event
        /// </summary>
        private event NotifyOfficeDocumentOpenResponseEvent _OfficeDocumentOpenResponseEvent;
        /// <summary>
        /// Same remove-then-add accessors for the office-document-open event.
        /// </summary>
        public event NotifyOfficeDocumentOpenResponseEvent OfficeDocumentOpenResponseEvent
        {
            add
            {
                _OfficeDocumentOpenResponseEvent -= value;
                _OfficeDocumentOpenResponseEvent += value;
            }
            remove
            {
                _OfficeDocumentOpenResponseEvent -= value;
            }
        }

        /// <summary>
        /// Function to Raise Event OfficeDocumentOpen
        /// </summary>
        /// <param name="sender"></param>
        public void RaiseOfficeDocumentOpenResponseEvent(object sender)
        {
            // Invokes the document-open handlers only if any are attached, on the caller's thread.
            if (_OfficeDocumentOpenResponseEvent != null)
            {
                _OfficeDocumentOpenResponseEvent(sender);
            }
        }

        #endregion

        #region sendDocumentOpenFlag method

        /// <summary>
        /// Queues a POST that reports one attachment with the platform fixed to "Windows"; for
        /// attachmentID "42" the body is
        /// {"ms_request":{"web_sync":{"attachment_id":"42","platform":"Windows"}}}.
        /// </summary>
        public string sendOfficeDocumentOpenFlag(string attachmentID)
        {
            string strRequestUrl = mstrServerURL + "/api/sync_users/mark_file_synched.json";

            string strBodyRequest = "{\"ms_request\":{\"web_sync\":{\"attachment_id\":\"" + attachmentID + "\",\"platform\":\"Windows\"}}}";
            SoldaFenWrapper mobjRequest;
            mobjRequest = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strRequestUrl);
            // Unlike the other requests here, this one does not set updateUI on the wrapper before
            // sending.
            mobjRequest.mstrFormName = FormName;
            // The request is tagged ETransOfficeDocumentOpen, and serverError is passed by value
            // as in the other queued calls.
            mobjRequest.GetResponseUsingQueue(POST_METHOD, strBodyRequest, serverError, TransactionType.ETransOfficeDocumentOpen);

            // Always returns an empty string; the queued request's outcome is not passed back to
            // the caller.
            return string.Empty;

        }
        #endregion
        #endregion

        #endregion
    }

    #endregion

}
