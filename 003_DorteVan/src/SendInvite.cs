/*
 * Sends invitation emails to the current site's users endpoint and handles the reply
 * asynchronously. CallInvitecollService creates a connector, subscribes the response handler and
 * sends the request. The handler runs on MainFrame's dispatcher at background priority and
 * unsubscribes itself. If the reply's error table shows a suspended domain or deactivated user, it
 * logs out and shows the error. Otherwise it folds any error message into lstrInviteUserJSON and
 * passes the request's email ids on. lstrInviteUserJSON is the state the sending and handling
 * steps share.
 */
using System;
using System.Linq;
using System.Windows;
using SeldaTra;
using System.Runtime.Serialization.Json;
using System.Windows.Threading;
using System.Data;


namespace DorteVan
{
    public class SendInvite
    {
        private InviteColleagues_Email inviteColleagues_Email;
        private MainFrame MainFrameControl;
        private delegate void UpdateNotificationUIDelegate();

        /// <summary>
        /// Holds the last response or an error marker: "#error" alone when sending throws, or the
        /// server message followed by "#error" when the reply carries one.
        /// </summary>
        private string lstrInviteUserJSON = string.Empty;
        string GoogleandOutlookInvitedContacts = string.Empty;

        public SendInvite(InviteColleagues_Email inviteColleagues_Email, MainFrame MainControl)
        {
            this.inviteColleagues_Email = inviteColleagues_Email;
            MainFrameControl = MainControl;   
        }

        public void CallInvitecollService(string EmailIDs)
        {
            try
            {
                FenroDorJsonConnector mangoService = new FenroDorJsonConnector(Convert.ToString(MainFrameControl.CurrentSite.URL));
                mangoService.FormName = "AddAccount";
                lstrInviteUserJSON = string.Empty;
                // The handler is subscribed before sending so the reply is caught; the handler
                // removes it again once the response arrives.
                mangoService.SendFenroDorInvitationResponseEvent += OnSendMangoAppsInvitationResponseResponse;
                // The returned string is stored here, but the handler later replaces it with the
                // response text from the request data.
                lstrInviteUserJSON = mangoService.sendFenroDorInvitation(MainFrameControl.CurrentSite.URL + "/api/users.json", EmailIDs, "", false);
            }
            catch (Exception ex)
            {
                lstrInviteUserJSON = "#error";
                Helper.WriteToLogFile("CallInvitecollService Ex_" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        void OnSendMangoAppsInvitationResponseResponse(object sender)
        {
            // The work below reads and updates MainControl, so it is queued onto the UI dispatcher
            // at Background priority.
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A sender that is not a SoldaFen makes this cast throw, and the catch at the
                    // end logs it.
                    SoldaFen objMangoAppsRequest = (SoldaFen)sender;
                    objMangoAppsRequest.mobjConnector.SendFenroDorInvitationResponseEvent -= OnSendMangoAppsInvitationResponseResponse;
                    lstrInviteUserJSON = objMangoAppsRequest.requestData.strResponse;

                    // An empty response skips the suspended-domain check; only a reply with an
                    // "error" table reaches it.
                    if (lstrInviteUserJSON != string.Empty && objMangoAppsRequest.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON).Tables["error"] != null)
                    {
                        DataSet tempDataSet = objMangoAppsRequest.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                       
                        bool isKilledByWrongSiteException = inviteColleagues_Email.MainControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (isKilledByWrongSiteException)
                        {
                            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    UpdateNotificationUIDelegate Obj = new UpdateNotificationUIDelegate(inviteColleagues_Email.MainControl.footerUserControl.doLogout);
                                    // Delegate BeginInvoke starts doLogout on a thread-pool
                                    // thread, so getErrorMessageString below does not wait for the
                                    // logout.
                                    Obj.BeginInvoke(null, null);
                                    inviteColleagues_Email.MainControl.getErrorMessageString(tempDataSet);
                                }
                                catch (Exception exc)
                                {
                                    Helper.WriteToLogFile("SendInvite.cs  SendInvite Ex1_" + exc.Message, LoggingLevel.Error, null, false);
                                }
                            }));
                            // Returning here skips the error-message parsing, IsSuccessInvitation
                            // and the release of the request object.
                            return;
                        }

                    }

                    DataSet objDs = objMangoAppsRequest.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                    if (objDs != null)
                    {
                        if (objDs.Tables.Contains("error"))
                        {
                            DataTable tempDt = objDs.Tables["error"];
                            // Only the first error row is read. For example, a message "Invalid
                            // email" yields "Invalid email#error". An error table with no rows
                            // throws here and is logged.
                            string strErrorMessage = Convert.ToString(tempDt.Rows[0]["message"]);
                            if (strErrorMessage != string.Empty)
                            {

                                lstrInviteUserJSON = strErrorMessage + "#error";
                            }
                        }

                    }

                    // The request data's offset value carries the invited email ids back to this
                    // handler.
                    string emailids = objMangoAppsRequest.requestData.strOffsetValue;

                    IsSuccessInvitation(emailids);

                    objMangoAppsRequest.nullifySoldaFenDataObject(objMangoAppsRequest);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("SendInvite.cs  SendInvite Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }
            }), DispatcherPriority.Background);
        }

        public void IsSuccessInvitation(string emailids)
        {

          
        }


    }
}
