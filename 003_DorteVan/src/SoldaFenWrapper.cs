/*
 * Extends SoldaFen so that a failed request yields an error code instead of throwing, and so that
 * a request can run off the calling thread. GetInstance attaches the connector. The caller then
 * fills the public fields and calls either GetResponse for a blocking reply or
 * GetResponseUsingQueue for a queued one. The queued path copies the fields into a RequestData and
 * runs the request on a BackgroundWorker. For a client-upgrade request it also parses the reply
 * XML, then calls the connector's Raise method for the transaction type. ServerError turns any
 * failure into a short upper-case code, and for a refused session it asks the connector to log in
 * again.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Xml;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// A request of FenroDorJsonConnector: SoldaFen plus the values the request carries to its
    /// reply. GetResponseUsingQueue sends on a background worker and raises the connector event of
    /// the transaction type with this request as sender.
    /// </summary>
    public class SoldaFenWrapper : SoldaFen
    {
        // The network flags are the ones of SeldaTra.SoldaFenWrapper, so there is one set.
        public static bool mblnIsOnlineMode { get { return SeldaTra.SoldaFenWrapper.mblnIsOnlineMode; } set { SeldaTra.SoldaFenWrapper.mblnIsOnlineMode = value; } }
        public static bool mblnIsNetWorkConnected { get { return SeldaTra.SoldaFenWrapper.mblnIsNetWorkConnected; } set { SeldaTra.SoldaFenWrapper.mblnIsNetWorkConnected = value; } }

        /// <summary>
        /// Public request state set by callers before sending. GetResponseUsingQueue copies
        /// updateUI, associateObject, userID, password, strOffsetValue, strUpdated_at, FollowName
        /// and strFeedIDForMarkRead into RequestData; the others are read by handlers through this
        /// object, the event's sender.
        /// </summary>
        public bool mblnIsTimerRequest;
        public string mstrFormName = string.Empty;
        public bool updateUI, Refresh, ISSearchCall;
        public object associateObject, associateObject1;
        public string userID = string.Empty, password = string.Empty, strOffsetValue = string.Empty, strUpdated_at = string.Empty, FollowName = string.Empty, strFeedIDForMarkRead = string.Empty, strattachmentIDForPermission = string.Empty, strRelativePathForPermission = string.Empty;

        public SoldaFenWrapper(bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL) : base(pstrServerURL, pstrRequestURL, null)
        {
            mblnIsTimerRequest = pblnIsTimerRequest;
        }

        /// <summary>
        /// Without a connector, ServerError cannot trigger a re-login and the queued path raises no
        /// event.
        /// </summary>
        public static SoldaFenWrapper GetInstance(FenroDorJsonConnector pobjConnector, bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL)
        {
            SoldaFenWrapper lobjRequest = new SoldaFenWrapper(pblnIsTimerRequest, pstrServerURL, pstrRequestURL);
            lobjRequest.mobjConnector = pobjConnector;
            return lobjRequest;
        }

        /// <summary>
        /// The reply body; on failure an empty string with the error code in pstrServerError.
        /// </summary>
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, out string pstrServerError, bool pblnIsRetry = false)
        {
            try
            {
                // Any exception from the base call is turned into a code by ServerError; the
                // caller then gets an empty string, so it must check pstrServerError, not the
                // body.
                return base.GetResponse(pstrRequestMethod, pstrRequestText, out pstrServerError);
            }
            catch (Exception ex)
            {
                // The retry flag goes on so a request that is already a re-login retry does not
                // start another one.
                pstrServerError = ServerError(ex, pblnIsRetry);
            }
            return string.Empty;
        }

        /// <summary>
        /// SoldaFen.HttpUploadFile without the error text; failures reach the caller as exceptions.
        /// </summary>
        public string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType, ref BackgroundWorker pobjBackgroundWorker)
        {
            string lstrResponse = string.Empty;
            // The response text the base call fills through lstrResponse is discarded; only its
            // return value reaches the caller.
            return HttpUploadFile(file, pstrHeaderFileName, paramName, contentType, ref lstrResponse, ref pobjBackgroundWorker);
        }

        public void GetResponseUsingQueue(string pstrRequestMethod, string pstrRequestText, string pstrServerError, TransactionType ptransactionType, bool pblnIsRetry = false)
        {
            // A snapshot of the fields at call time: changing this wrapper's fields after the call
            // does not change what the worker sends or reports.
            requestData = new RequestData { transactionType = ptransactionType, updateUI = updateUI, associateObject = associateObject, domainURL = ServerURL, userID = userID, password = password, strOffsetValue = strOffsetValue, strUpdated_at = strUpdated_at, strFollowName = FollowName, strFeedIDForMarkRead = strFeedIDForMarkRead };
            // The local keeps this call's RequestData for the worker even if a later call on the
            // same wrapper assigns a new one to requestData.
            RequestData lobjData = requestData;
            BackgroundWorker lobjWorker = new BackgroundWorker();
            // DoWork runs on a thread-pool thread, so the connector's events, and so their
            // handlers, run off the UI thread.
            lobjWorker.DoWork += delegate
            {
                try
                {
                    // GetResponseQueue is inherited; a failure here leaves its code in
                    // lobjData.strServerError, and the event below is still raised.
                    GetResponseQueue(pstrRequestMethod, pstrRequestText, pstrServerError);
                }
                catch (Exception ex)
                {
                    lobjData.strServerError = ServerError(ex, pblnIsRetry);
                }
                // A separate try, so that a failed request still reaches its handler; only
                // failures while parsing or handling are logged here.
                try
                {
                    // When the reply is not valid XML, for example empty after a failed request,
                    // LoadXml throws, the catch logs it, and no upgrade event is raised.
                    if (ptransactionType == TransactionType.ETransClientUpgrade)
                        ReadUpgradeResponse(lobjData);
                    if (mobjConnector != null)
                        RaiseResponseEvent(mobjConnector, ptransactionType);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("SoldaFenWrapper - " + ptransactionType + " " + ex.Message, LoggingLevel.Error, null, true);
                }
            };
            // Returns at once; the reply arrives only through the connector event.
            lobjWorker.RunWorkerAsync();
        }

        /// <summary>
        /// A refused session (401) outside the login calls makes the connector log in again with
        /// this request, unless the request is already a retry. The code is e.g. "404NOTFOUND",
        /// "SERVERTIMEOUT" or "TRUSTFAILURE".
        /// </summary>
        private string ServerError(Exception pobjException, bool pblnIsRetry)
        {
            // Each failure is logged with its URL, retries included.
            Helper.WriteToLogFile("SoldaFenWrapper - " + RequestURL + " " + pobjException.Message, LoggingLevel.Error);
            WebException lobjWebEx = pobjException as WebException;
            // A failure that is not a WebException, such as a parse error, is reported by its
            // message text.
            if (lobjWebEx == null)
                return pobjException.Message;
            HttpWebResponse lobjResponse = lobjWebEx.Response as HttpWebResponse;
            // A failure with no HTTP reply gives its status name; for example, Timeout becomes
            // "SERVER" + "TIMEOUT", and NameResolutionFailure becomes "NAMERESOLUTIONFAILURE".
            if (lobjResponse == null)
                return (lobjWebEx.Status == WebExceptionStatus.Timeout ? "SERVER" : string.Empty) + lobjWebEx.Status.ToString().ToUpper();
            // The login URL is excluded, so a rejected login does not start a re-login.
            // ReAuthenticate is called before the code is returned.
            if (lobjResponse.StatusCode == HttpStatusCode.Unauthorized && !pblnIsRetry && mobjConnector != null && !RequestURL.Contains("login.json"))
                mobjConnector.ReAuthenticate(this, updateUI);
            // The numeric code comes before the name; for example, 401 Unauthorized gives
            // "401UNAUTHORIZED".
            return (int)lobjResponse.StatusCode + lobjResponse.StatusCode.ToString().ToUpper();
        }

        private static void ReadUpgradeResponse(RequestData pobjData)
        {
            XmlDocument lobjXml = new XmlDocument();
            lobjXml.LoadXml(pobjData.strResponse);
            // "//name" finds the first element of that name anywhere in the document; a missing
            // element gives an empty string.
            Func<string, string> lobjValue = pstrName => lobjXml.SelectSingleNode("//" + pstrName)?.InnerText.Trim() ?? string.Empty;
            pobjData.strVersionURL = lobjValue("version_url");
            pobjData.strVersionNumber = lobjValue("version_number");
            pobjData.crc = lobjValue("crc");
            // Case is ignored, so "True" counts; a missing or other value is false.
            pobjData.forceUpdate = lobjValue("force_update").ToLower() == "true";
            pobjData.silentUpdate = lobjValue("silent_update").ToLower() == "true";
            // versionFound depends only on version_url; version_number and crc may still be empty.
            pobjData.versionFound = pobjData.strVersionURL != string.Empty;
        }

        private void RaiseResponseEvent(FenroDorJsonConnector c, TransactionType ptransactionType)
        {
            // Each case passes this wrapper as sender so the handler reads the reply and the
            // copied fields from it; a transaction type not listed raises no event.
            switch (ptransactionType)
            {
                case TransactionType.ETransLogin: c.RaiseLoginResponseEvent(this); break;
                case TransactionType.ETransReLogin: c.RaiseReLoginResponseEvent(this); break;
                case TransactionType.ETransGoogleLogin: c.RaiseGoogleAuthLoginResponseEvent(this); break;
                case TransactionType.ETransLogout: c.RaiseLogoutResponseEvent(this); break;
                case TransactionType.ETransInviteResponse: c.RaiseSendFenroDorInvitationResponseEvent(this); break;
                case TransactionType.ETransShareFileResponse: c.RaiseShareFileResponseEvent(this); break;
                case TransactionType.ETransShareFile1Response: c.RaiseShareFile1ResponseEvent(this); break;
                case TransactionType.ETransMakePublic: c.RaiseMakePublicResponseEvent(this); break;
                case TransactionType.ETransNotificationFeedList: c.RaiseNotificationFeedListResponseEvent(this); break;
                case TransactionType.ETransNotificationUnReadFeedList: c.RaiseNotificationUnReadFeedListResponseEvent(this); break;
                case TransactionType.ETransSpecialFeedList: c.RaiseSpecialFeedListResponseEvent(this); break;
                case TransactionType.ETransClientUpgrade: c.RaiseClientUpgradeResponseEvent(this); break;
                case TransactionType.ETransFollowActionNotificationScreen: c.RaiseFollowNotificationScreenResponseEvent(this); break;
                case TransactionType.ETransFollowActionChatScreen: c.RaiseFollowChatScreenResponseEvent(this); break;
                case TransactionType.ETransFollowActionProfileScreen: c.RaiseFollowProfileScreenResponseEvent(this); break;
                case TransactionType.ETransPostPrivateMessage: c.RaisePostPrivateMessageResponseEvent(this); break;
                case TransactionType.ETransMarkAsReadFeed: c.RaisemarkFeedAsReadResponseEvent(this); break;
                case TransactionType.ETransMarkAsReadFeedFromPopup: c.RaisemarkFeedAsReadFromPopupResponseEvent(this); break;
                case TransactionType.ETransMarkAllAsReadFeed: c.RaiseMarkAllFeedsAsReadResponseEvent(this); break;
                case TransactionType.ETransMarkEverythingAsRead: c.RaiseMarkEverythingAsReadResponseEvent(this); break;
                case TransactionType.ETransGetFollowerList: c.RaiseFollowerListResponseEvent(this); break;
                case TransactionType.ETransWhatsNewChat: c.RaiseWhtsNewChatResponseEvent(this); break;
                case TransactionType.ETransSearchColleagueList: c.RaiseSearchColleaguesListResponseEvent(this); break;
                case TransactionType.ETransSearchColleagueListChatScreen: c.RaiseSearchColleaguesListChatScreenResponseEvent(this); break;
                case TransactionType.ETransSearchColleagueListComposeWindowScreen: c.RaiseSearchColleaguesListComposeWindowScreenResponseEvent(this); break;
                case TransactionType.ETransSearchColleagueListComposeTeamWindowScreen: c.RaiseSearchColleaguesListComposeTeamWindowScreenResponseEvent(this); break;
                case TransactionType.ETransSearchColleagueListShareFileScreen: c.RaiseSearchColleaguesListShareFileScreenResponseEvent(this); break;
                case TransactionType.ETransSearchColleagueListRichTextBoxScreen: c.RaiseSearchColleaguesListRichTextBoxResponseEvent(this); break;
                case TransactionType.ETransGetMLinkSingle: c.RaisegetMLinkResponseEvent(this); break;
                case TransactionType.ETransGetMLink: c.RaiseGetMLinkResponseEvent(this); break;
                case TransactionType.ETransSharePermission: c.RaiseSharePermissionResponseEvent(this); break;
                case TransactionType.ETransSharePermissionWithRelativePath: c.RaiseSharePermissionRelativePathResponseEvent(this); break;
                case TransactionType.ETransGetDocumetInfo: c.RaiseGetDocumentInfoResponseEvent(this); break;
                case TransactionType.ETransRestoreDocumentVersion: c.RaiseRestoreDocumentVerResponseEvent(this); break;
                case TransactionType.ETransGetRole: c.RaiseShareRoleResponseEvent(this); break;
                case TransactionType.ETransGetTeamGroupList: c.RaiseTeamGroupListResponseEvent(this); break;
                case TransactionType.ETransGetTeamAll: c.RaiseGetTeamAllResponseEvent(this); break;
                case TransactionType.ETransSetProfile: c.RaiseSetProfileResponseEvent(this); break;
                case TransactionType.ETransGetProfileDate: c.RaiseGetProfileDateResponseEvent(this); break;
                case TransactionType.ETransGetProfileDatePS: c.RaiseGetProfileDatePSResponseEvent(this); break;
                case TransactionType.ETransGetProfileInfo: c.RaiseGetProfileInfoResponseEvent(this); break;
                case TransactionType.ETransGetProfileLevelsAndPointsData: c.RaiseGetProfileLevelsAndPointsDataResponseEvent(this); break;
                case TransactionType.ETransSetUserState: c.RaiseSetUserStateResponseEvent(this); break;
                case TransactionType.ETransGetAdhocList: c.RaiseAdhocListResponseEvent(this); break;
                case TransactionType.ETransMuteConversation: c.RaiseSetMuteConvResponseEvent(this); break;
                case TransactionType.ETransDeleteMessage: c.RaiseDeleteChatMessageResponseEvent(this); break;
                case TransactionType.ETransSendAckMessageReport: c.RaiseGetSendAckReportResponseEvent(this); break;
                case TransactionType.ETransReceiveAckMessageReport: c.RaiseGetReceiveAckReportResponseEvent(this); break;
                case TransactionType.ETransGetFolderSyncListIfZero: c.RaiseGetFolderSyncListIfZeroResponseEvent(this); break;
                case TransactionType.ETransGetFolderSyncListSetup: c.RaiseGetFolderSyncListSetupResponseEvent(this); break;
                case TransactionType.ETransReLinkSync: c.RaiseCallLinkSyncApiResponseEvent(this); break;
                case TransactionType.ETransLinkSyncSummary: c.RaiseCallLinkSyncApiSyncSummaryResponseEvent(this); break;
                case TransactionType.ETransLinkSyncSetup: c.RaiseCallLinkSyncApiSyncSetupResponseEvent(this); break;
                case TransactionType.ETransUnLinkSync: c.RaiseCallUnLinkSyncApiResponseEvent(this); break;
                case TransactionType.ETransUnLinkReSync: c.RaiseCallUnLinkSyncApiReLinkResponseEvent(this); break;
                case TransactionType.ETransUpgradeToEnterprise: c.RaisecallUpgradeToEnterpriseAPIResponseEvent(this); break;
                case TransactionType.ETransUpdateFeedSettings: c.RaisePushOnDesktopFeedResponseEvent(this); break;
                case TransactionType.ETransMarkFolderSynched: c.RaiseMarkFolderSynchedResponseEvent(this); break;
                case TransactionType.ETransGetPendingSyncFoldersList: c.RaisePendingSyncFoldersResponseEvent(this); break;
                case TransactionType.ETransGetHashTagList: c.RaiseHashTagResponseEvent(this); break;
                case TransactionType.ETransOfficeDocumentOpen: c.RaiseOfficeDocumentOpenResponseEvent(this); break;
            }
        }
    }
}
