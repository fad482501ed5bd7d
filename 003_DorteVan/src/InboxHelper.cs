using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace DorteVan
{
    /// <summary>
    /// Owns the conversation collections bound to uC_Inbox.InboxList and applies server responses
    /// and live updates to them. Methods that touch controls expect the UI thread; GetInbox is the
    /// part run on a worker.
    /// </summary>
    public class InboxHelper
    {
        public delegate void AutoDestructiveStripStripChange(Boolean Show);
        public delegate void ChatMessageSettingChange(string PrivateSetting, string TeamSetting);
        public delegate void GroupCanCreate(Boolean Create);
        private delegate void UpdateNotificationUIDelegate();
        public delegate void AfterUpgrade(Boolean Show);
        public event AutoDestructiveStripStripChange _AutoDestructiveStripStripChange;
        public event ChatMessageSettingChange _ChatMessageSettingChange;
        /// <summary>
        /// Static events are shared by every InboxHelper instance, so subscribers stay attached
        /// across instances.
        /// </summary>
        public static event GroupCanCreate _GroupCanCreate;
        public static event AfterUpgrade _AfterUpgrade;

        private const String DefaultHeaderText = "Conversations";

        public UC_Inbox uC_Inbox;
        private InboxHelper_Message_Send_Receive inboxHelper_Send_Receive;

        /// <summary>
        /// inboxControlCollection backs the all-chats view, inboxUnreadOnlyControlCollection backs
        /// the unread filter, and searchInboxControlCollection holds search hits. Which one is
        /// bound follows mnuUnreadChat and the search text.
        /// </summary>
        public ObservableCollection<UC_InboxControl> inboxControlCollection;
        public ObservableCollection<UC_InboxControl> searchInboxControlCollection;
        public ObservableCollection<UC_InboxControl> inboxUnreadOnlyControlCollection;
        private DateTime _lastRefreshTime;
        public Boolean _isRefreshing = false;
        public Boolean _isViewBusy = false;
        public Boolean _isSendRequest = false;
        public Boolean _isAllData = false;
        private Boolean isFilter = false;

        public InboxHelper(UC_Inbox uC_Inbox)
        {
            this.uC_Inbox = uC_Inbox;
            inboxHelper_Send_Receive = new InboxHelper_Message_Send_Receive(this);
            inboxControlCollection = new ObservableCollection<UC_InboxControl>();
            searchInboxControlCollection = new ObservableCollection<UC_InboxControl>();
            inboxUnreadOnlyControlCollection = new ObservableCollection<UC_InboxControl>();
            // The list starts bound to the full collection.
            uC_Inbox.InboxList.ItemsSource = inboxControlCollection;

            RegisterEvents();
        }

        /// <summary>
        /// A -= on a handler that is not attached does nothing. Removing first therefore keeps
        /// exactly one subscription per handler if this runs again for the same
        /// inboxHelper_Send_Receive.
        /// </summary>
        private void RegisterEvents()
        {
            try
            {
                ChatEngine.MessageRecieveEvent -= inboxHelper_Send_Receive.ChatEngine_MessageRecieveEvent;
                ChatEngine.MessageRecieveEvent += inboxHelper_Send_Receive.ChatEngine_MessageRecieveEvent;

                ChatEngine.MessageSentEvent -= inboxHelper_Send_Receive.ChatEngineMessageSentEvent;
                ChatEngine.MessageSentEvent += inboxHelper_Send_Receive.ChatEngineMessageSentEvent;

                ChatEngine.AckRecieveEvent -= inboxHelper_Send_Receive.ChatEngine_ackRecieveEvent;
                ChatEngine.AckRecieveEvent += inboxHelper_Send_Receive.ChatEngine_ackRecieveEvent;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper RegisterEvents = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        public void UnRegisterEvents()
        {
        }

        private Boolean IsNetworkAvailable()
        {
            Boolean ldrRetValue = this.uC_Inbox.MainFrameControl.isNetworkAvailable;
            return ldrRetValue;
        }

        /// <summary>
        /// Decides whether a refresh may start. Being offline, having a refresh in flight or having
        /// a busy view always refuses. A manual refresh also needs at least 10 seconds since the
        /// last first-page fetch: after a fetch at 12:00:00, a manual refresh at 12:00:07 gives a
        /// delta of 7 s and is refused, while one at 12:00:10 is allowed. Before any fetch,
        /// _lastRefreshTime is DateTime.MinValue, so the first manual refresh always passes the
        /// time check. Automatic refreshes skip only the time check.
        /// </summary>
        public Boolean CanExecuteRefresh(Boolean isManualRefresh = true)
        {

            Boolean isAllow = true;
            TimeSpan delta = DateTime.Now - _lastRefreshTime;

            // This check uses NetworkStatus, while the fallback branch in SilentRefreshChatInbox
            // reads the MainFrameControl flag through IsNetworkAvailable.
            if (!NetworkStatus.IsNetworkAvailable() || this._isRefreshing || this._isViewBusy)
            {
                isAllow = false;
            }
            else
            {
                if (isManualRefresh && delta.TotalSeconds < 10)
                {
                    isAllow = false;
                }
            }
            return isAllow;
        }

        /// <summary>
        /// Loads the next page. The cursor is the smallest Last_UpdateTime among the rows in the
        /// collection of the active filter, that is, the oldest row shown. Enumerable.Min throws on
        /// an empty sequence, so at least one page must already be in that collection.
        /// </summary>
        internal void FetchNextMessages(Boolean Unread = false)
        {
            try
            {
                uC_Inbox.BlockUI();

                Task<InboxData> task = Task.Run(() =>
                {
                    long timestamp = 0;
                    if (!Unread)
                        timestamp = inboxControlCollection.Min(x => x.Last_UpdateTime);
                    else
                        timestamp = inboxUnreadOnlyControlCollection.Min(x => x.Last_UpdateTime);
                    return GetInbox(false, timestamp.ToString(), Unread);
                });
                // The continuation is scheduled on the synchronization context captured here, so
                // this method must be called from the UI thread. RetriveData and UnblockUI touch
                // WPF controls.
                task.ContinueWith((task1) =>
                {
                    InboxData data = task1.Result;
                    if (data != null && data.dataSet != null)
                    {
                        RetriveData(data.dataSet, data.firstTime);
                    }
                    uC_Inbox.UnblockUI();
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper FetchNextMessages = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Reloads the first page from scratch (empty cursor, firstTime true). When rows arrive,
        /// CreateList clears both collections.
        /// </summary>
        internal void SilentRefreshChatInbox(Boolean isManualRefresh = false)
        {
            try
            {
                if (CanExecuteRefresh(isManualRefresh))
                {

                    uC_Inbox.BlockUI();
                    // Read on the UI thread before the worker starts, because WPF controls may
                    // only be touched from their dispatcher thread. The worker uses this copy.
                    Boolean Unread = uC_Inbox.mnuUnreadChat.IsChecked;
                    Thread thread = new Thread(() =>
                    {
                        InboxData data = GetInbox(true, "", Unread);
                        // Results return through the dispatcher because RetriveData updates the
                        // list and controls.
                        this.uC_Inbox.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (data != null && data.dataSet != null)
                            {
                                RetriveData(data.dataSet, data.firstTime);
                            }
                            uC_Inbox.UnblockUI();
                        }));
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
                else if (!IsNetworkAvailable())
                {
                    UpdateOnNetworkLost(IsNetworkAvailable());
                }
            }
            catch (Exception Ex)
            {
                uC_Inbox.UnblockUI();
                Helper.WriteToLogFile("InboxHelper SilentRefreshChatInbox = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        private void UpdateOnNetworkLost(Boolean Network)
        {
            try
            {
                if (uC_Inbox != null && uC_Inbox.MainFrameControl != null)
                {
                    Helper.WriteToLogFile("***********UpdateOnNetworkLost()----calling showNetworkUnavailableGrid: ", LoggingLevel.Errors, null, false);
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper UpdateOnNetworkLost = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        private InboxData GetInbox(Boolean firstTime, String Last_updated_time, Boolean Unread = false)
        {
            InboxData data = new InboxData();
            try
            {
                FenroDorJsonConnector jsonConnector = null;
                string result = string.Empty;

                // While _isSendRequest is true, no request goes out and the returned InboxData
                // keeps a null dataSet. Both callers then skip RetriveData and only unblock the
                // UI.
                if (!_isSendRequest)
                {
                    _isSendRequest = true;
                    if (firstTime)
                    {
                        jsonConnector = new FenroDorJsonConnector(uC_Inbox.MainFrameControl.CurrentSite.URL);
                        result = jsonConnector.GetInboxData(string.Empty, Unread);
                        // Only a first-page fetch stamps _lastRefreshTime. Paging through
                        // FetchNextMessages does not restart the ten-second manual refresh window
                        // checked in CanExecuteRefresh.
                        _lastRefreshTime = DateTime.Now;
                    }
                    else
                    {
                        jsonConnector = new FenroDorJsonConnector(uC_Inbox.MainFrameControl.CurrentSite.URL);
                        result = jsonConnector.GetInboxData(Last_updated_time, Unread);
                    }

                    DataSet tempDataSet = jsonConnector.GetDataSetFromJSON(result);

                    if (!string.IsNullOrEmpty(jsonConnector.serverError))
                    {
                        Helper.WriteToLogFile("InboxHelper GetInbox Error calling ShowRequestProcessingError = " + jsonConnector.serverError, LoggingLevel.Errors);
                        // Matched as a case-insensitive substring, so "TrustFailure" anywhere in
                        // the server error counts. Every other error reports a non-trust failure.
                        if (jsonConnector.serverError.ToUpper().Contains("TRUSTFAILURE"))
                        {
                            uC_Inbox.MainFrameControl.InboxHelper__TrustErrorConnection(true);
                        }
                        else
                        {
                            uC_Inbox.MainFrameControl.InboxHelper__TrustErrorConnection(false);
                        }
                        // On a server error the returned data stays empty, so the caller skips
                        // RetriveData. The error grid is shown from here instead.
                        ShowRequestProcessingError(false);
                        _isAllData = false;
                        jsonConnector.serverError = string.Empty;

                    }
                    else
                    {
                        data.dataSet = tempDataSet;
                        data.firstTime = firstTime;
                    }
                }
            }
            catch (Exception Ex)
            {
                uC_Inbox.UnblockUI();
                _isAllData = false;
                Helper.WriteToLogFile("InboxHelper GetInbox = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
            return data;
        }


        /// <summary>
        /// Runs RetriveData on the MainFrame.Current scheduler instead of the caller's thread.
        /// </summary>
        private void InboxHelper__updateInbox(DataSet dataSet, Boolean firstTime)
        {
            Task.Factory.StartNew(() =>
            {
                RetriveData(dataSet, firstTime);
            }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
        }

        /// <summary>
        /// Applies one server response. The order matters: the header count and the immediate
        /// auto-destruct flag are set first, then the list is built, then message settings are
        /// applied, then the empty-list UI is updated. The remaining workspace settings run about 2
        /// seconds later on the dispatcher. When ms_response is present, it must have at least row
        /// 0.
        /// </summary>
        private void RetriveData(DataSet tempDataSet,Boolean firstTime)
        {
            try
            {
                // Every response continues past here unless it is a suspension, even one that
                // carries an error table.
                if (!IsError(tempDataSet))
                {
                    DataTable ms_response = tempDataSet.Tables["ms_response"];
                    DataTable conversations = tempDataSet.Tables["conversations"];
                    // Neither table means the response is an error payload. That branch checks for
                    // an IP restriction and then shows the generic error.
                    if (ms_response != null || conversations != null)
                    {
                        #region  
                        if (ms_response != null)
                            SetInboxHeaderUnreadMessagesCount(ms_response.Rows[0]["unread_count"].ToString());
                        // Only IsAutoDestructAccount is set here, so the flag is current during
                        // the delay before CheckAutoDestruct applies the full setting below.
                        if (ms_response != null)
                            CheckAutoDestruct_OnlySetting(ms_response); 


                        if (conversations != null)
                        {
                            uC_Inbox.IsDirty = false;
                            CreateList(conversations,firstTime);
                            if (ms_response != null)
                                this.uC_Inbox.MainFrameControl.SetMessageSettings(ms_response);
                        }
                        else
                        {
                            if (ms_response != null)
                            {
                                // Settings without a conversations table mark the end of paging.
                                // In this class, _isAllData is cleared again only on the error
                                // paths.
                                _isAllData = true;
                                this.uC_Inbox.MainFrameControl.SetMessageSettings(ms_response);
                            }
                        }
                        uC_Inbox.UnblockUI();

                        // An unread filter that returns no conversations while the list is empty
                        // falls back to all chats. The handler receives a null sender and null
                        // args, so it must not rely on them.
                        if (uC_Inbox.mnuUnreadChat.IsChecked && conversations == null && uC_Inbox.InboxList.Items.Count == 0)
                        {
                            uC_Inbox.mnuAllChat_Click(null, null);
                        }


                        if (uC_Inbox.InboxList.Items.Count == 0)
                        {
                            uC_Inbox.BtnStartConversation.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            uC_Inbox.BtnStartConversation.Visibility = Visibility.Collapsed;
                        }

                        // A background thread sleeps 2000 ms and then marshals these checks to the
                        // dispatcher. They run on the UI thread about 2 seconds after the list is
                        // shown, in the order listed. Each check catches its own exceptions, so
                        // one failure does not stop the others.
                        Thread thread = new Thread(delegate ()
                        {

                            Thread.Sleep(2000);
                            this.uC_Inbox.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (ms_response != null)
                                {
                                    CheckInviteSetting(ms_response);
                                    CheckAutoDestruct(ms_response);
                                    Checkistrial(ms_response);
                                    CheckGroupCreateSetting(ms_response);
                                    CheckGIFSetting(ms_response);
                                    CheckChatMessageSetting(ms_response);
                                }
                            }));

                        }); thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                        #endregion
                    }
                    else
                    {
                        CheckIpRestriction(tempDataSet);
                        _isAllData = false;
                        uC_Inbox.UnblockUI();
                        Helper.WriteToLogFile("InboxHelper RetriveData Error calling ShowRequestProcessingError 1= ", LoggingLevel.Errors, null, false);
                        ShowRequestProcessingError(false);

                    }
                   
                }
                else
                {
                    _isAllData = false;
                    uC_Inbox.UnblockUI();
                    Helper.WriteToLogFile("InboxHelper GetInbox Error calling ShowRequestProcessingError 2= ", LoggingLevel.Errors, null, false);
                    ShowRequestProcessingError(false);
                }
            }
            catch (Exception Ex)
            {
                _isAllData = false;
                uC_Inbox.UnblockUI();
                Helper.WriteToLogFile("InboxHelper GetInbox Error calling ShowRequestProcessingError = 3::" + Ex.Message, LoggingLevel.Errors, null, false);
                ShowRequestProcessingError(false);
            }
        }

        /// <summary>
        /// Raised only when both columns exist. The values are passed on as raw strings.
        /// </summary>
        private void CheckChatMessageSetting(DataTable ms_response)
        {
            try
            {

                if (ms_response.Columns.Contains("private_chat_setting") && (ms_response.Columns.Contains("team_chat_setting")))
                {
                    String PrivateSetting = ms_response.Rows[0]["private_chat_setting"].ToString();
                    String TeamSetting = ms_response.Rows[0]["team_chat_setting"].ToString();
                    if (_ChatMessageSettingChange != null)
                    {
                        _ChatMessageSettingChange(PrivateSetting, TeamSetting);
                    }

                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper CheckChatMessageSetting::" + Ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>
        /// Only "TRUE" or "FALSE", in any case, change EnableGIF. Any other value, empty included,
        /// keeps the current setting.
        /// </summary>
        private void CheckGIFSetting(DataTable ms_response)
        {
            try
            {
                if (ms_response.Columns.Contains("is_gif_enabled"))
                {
                    String GIF_valiue = ms_response.Rows[0]["is_gif_enabled"].ToString();
                    if (GIF_valiue.ToUpper() == "TRUE")
                    {
                        DocUserConfig.document.EnableGIF = true;
                    }
                    else if (GIF_valiue.ToUpper() == "FALSE")
                    {
                        DocUserConfig.document.EnableGIF = false;
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper CheckGIFSetting::" + Ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>
        /// Only the codes "ONA" and "ANU", in any case, change CanCreateGroup. Any other value
        /// changes nothing and raises no event. The stored flag is written before the static event
        /// fires.
        /// </summary>
        private void CheckGroupCreateSetting(DataTable ms_response)
        {
            try
            {
                if (ms_response.Columns.Contains("adhoc_group_create_permission"))
                {
                    String IsAllowedToCreateGroup = ms_response.Rows[0]["adhoc_group_create_permission"].ToString();
                    if (IsAllowedToCreateGroup.ToUpper() == "ONA")
                    {
                        DocUserConfig.document.CanCreateGroup = false;
                        _GroupCanCreate(false);
                    }
                    else if (IsAllowedToCreateGroup.ToUpper() == "ANU")
                    {
                        DocUserConfig.document.CanCreateGroup = true;
                        _GroupCanCreate(true);
                    }

                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper CheckGroupCreateSetting::" + Ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>
        /// Immediate, flag-only form of CheckAutoDestruct. Only "N", in any case, means off; any
        /// other value, empty included, means on. A missing column leaves the flag unchanged,
        /// whereas CheckAutoDestruct disables the feature in that case.
        /// </summary>
        private void CheckAutoDestruct_OnlySetting(DataTable ms_response)
        {
            try
            {
                if (ms_response.Columns.Contains("auto_destruct_value"))
                {
                    string autodestructValue = ms_response.Rows[0]["auto_destruct_value"].ToString();
                    if (autodestructValue.ToUpper().Equals("N"))
                    {
                        DocUserConfig.document.IsAutoDestructAccount = false;
                    }
                    else
                    {
                        DocUserConfig.document.IsAutoDestructAccount = true;
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper CheckAutoDestruct_OnlySetting::" + Ex.Message, LoggingLevel.Errors);
            }
        }

        private void FenroDorAutoDestructDisable()
        {
            try
            {
                DocUserConfig.document.IsAutoDestructAccount = false;
                DocUserConfig.document.AutoDestructDuration = "0";
                DocUserConfig.document.AutoDestructMessage_ChatScreen = false;
                if (uC_Inbox.MainFrameControl != null && uC_Inbox.MainFrameControl.mainApplicationWindowObject != null)
                    uC_Inbox.MainFrameControl.mainApplicationWindowObject.CheckAdmin();
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper FenroDorAutoDestructDisable3::" + Ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>
        /// Applies the full self-deleting setting. "N", in any case, turns it off, resets the
        /// duration to "0" and hides the strip. Any other value is taken as the duration.
        /// AutoDestructMessage_ChatScreen is set only when the duration changes: with "0" stored
        /// and "24" from the server, "24" is stored and the flag is set, while a later refresh with
        /// "24" leaves the flag alone. A missing column disables the feature like "N" does, but
        /// calls CheckAdmin and raises no strip event.
        /// </summary>
        private void CheckAutoDestruct(DataTable ms_response)
        {
            try
            {
                if (ms_response.Columns.Contains("auto_destruct_value"))
                {
                    string autodestructValue = ms_response.Rows[0]["auto_destruct_value"].ToString();
                    if (autodestructValue.ToUpper().Equals("N"))
                    {
                        DocUserConfig.document.IsAutoDestructAccount = false;
                        DocUserConfig.document.AutoDestructDuration = "0";
                        DocUserConfig.document.AutoDestructMessage_ChatScreen = false;

                        if (this._AutoDestructiveStripStripChange != null)
                        {
                            _AutoDestructiveStripStripChange(false);
                        }
                    }
                    else
                    {
                        DocUserConfig.document.IsAutoDestructAccount = true;
                        if (DocUserConfig.document.AutoDestructDuration != autodestructValue)
                        {
                            DocUserConfig.document.AutoDestructDuration = autodestructValue;
                            DocUserConfig.document.AutoDestructMessage_ChatScreen = true;
                        }

                        // These run on every refresh that keeps the feature on, whether or not the
                        // duration changed.
                        Helper.GetChatHistoryConfigFile(true);
                        uC_Inbox.MainFrameControl.StartAutoDestruct();
                        if (this._AutoDestructiveStripStripChange != null)
                        {
                            _AutoDestructiveStripStripChange(true);
                        }
                    }
                }
                else
                {
                    FenroDorAutoDestructDisable();
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper CheckAutoDestruct::" + Ex.Message, LoggingLevel.Errors);
            }
        }
        /// <summary>
        /// show_upgrade goes through Convert.ToBoolean, which accepts only "True" or "False",
        /// ignoring case. Any other text throws FormatException: the catch logs it and
        /// _AfterUpgrade is not raised. When show_upgrade is present, domain_plan must also be a
        /// column, or the row lookup throws. _AfterUpgrade is raised with false on every call that
        /// reaches the end, even when neither column exists.
        /// </summary>
        private void Checkistrial(DataTable ms_response)
        {
            try
            {

                if (ms_response.Columns.Contains("trial_end_date"))
                {
                    DocUserConfig.document.TrialEndDate = ms_response.Rows[0]["trial_end_date"].ToString();
                }

                 if (ms_response.Columns.Contains("show_upgrade"))
                {
                    Boolean showupgrade =  Convert.ToBoolean(ms_response.Rows[0]["show_upgrade"].ToString());
                    String trialOrPaid =
                                            ms_response.Rows[0]["domain_plan"].ToString();

                    uC_Inbox.MainFrameControl.CheckPlan_UpgradeMenuChanges(showupgrade, trialOrPaid);
                }

                if (_AfterUpgrade != null)
                {
                    _AfterUpgrade(false);
                }

            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper Checkistrial::" + Ex.Message, LoggingLevel.Errors);
            }
        }


        /// <summary>
        /// Passes invitation_privacy on as sent. A missing column leaves the header untouched.
        /// </summary>
        private void CheckInviteSetting(DataTable ms_response)
        {
            try
            {
                if (ms_response.Columns.Contains("invitation_privacy"))
                {
                    String Privacy_value =
                        ms_response.Rows[0]["invitation_privacy"].ToString();
                    uC_Inbox.MainFrameControl.headertabUserControl.UpdateInvitePricacy(Privacy_value);
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper CheckInviteSetting::" + Ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>
        /// Only an IP_NOT_ALLOWED code, in any case, on the first error row shows the server's
        /// message and logs out. Other errors fall through to the generic error grid shown by the
        /// caller. The logout handler receives a null sender and null args.
        /// </summary>
        private void CheckIpRestriction(DataSet tempDataSet)
        {
            try
            {
                DataTable errors = tempDataSet.Tables["error"];
                if (errors != null && errors.Rows.Count > 0)
                {
                    if (errors.Columns.Contains("error_code")
                        && errors.Rows[0]["error_code"].ToString().ToUpper().Equals("IP_NOT_ALLOWED"))
                    {

                        String alertMessage = errors.Rows[0]["message"].ToString();
                        ConnectorHelper.ShowMessage(alertMessage, "Office Chat",
                            "OK", "Error", uC_Inbox.MainFrameControl.mainApplicationWindowObject, "", false, false, false);
                        uC_Inbox.MainFrameControl.footerUserControl.mnuLogout_Click(null, null);
                    }
                }
            }
            catch (Exception Ex)
            {
                _isAllData = false;
                uC_Inbox.UnblockUI();
                Helper.WriteToLogFile("InboxHelper CheckIpRestriction ::" + Ex.Message, LoggingLevel.Errors);
                ShowRequestProcessingError(false);
            }

        }

        /// <summary>
        /// Safe to call from any thread, because the work is queued on the dispatcher. proxyError
        /// selects the proxy wording; every call in this class passes false.
        /// </summary>
        private void ShowRequestProcessingError(Boolean proxyError = false)
        {
            try
            {
                if (uC_Inbox != null)
                {
                    uC_Inbox.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            uC_Inbox.UnblockUI();
                            uC_Inbox.IsEnabled = true;
                            String txtError = "There was an error processing this request.";
                            if (proxyError)
                            {
                                txtError = "Unable to process this request, please check your proxy settings.";
                            }

                            uC_Inbox.txtErrorMessage.Text = txtError;
                            uC_Inbox.GridError.Visibility = Visibility.Visible;
                        }
                        catch (Exception Ex)
                        {
                            _isAllData = false;
                            uC_Inbox.UnblockUI();
                            Helper.WriteToLogFile("InboxHelper ShowRequestProcessingError  = " + Ex.Message, LoggingLevel.Errors, null, true);
                        }
                    }));
                }
            }
            catch (Exception Ex)
            {
                _isAllData = false;
                uC_Inbox.UnblockUI();
                Helper.WriteToLogFile("InboxHelper ShowRequestProcessingError 1 = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// A null or empty table changes nothing, even on a first-time fetch, so the old rows stay.
        /// New rows go only into the collection of the active filter, and the list is rebound to
        /// that collection; the other collection is not updated.
        /// </summary>
        private void CreateList(DataTable conversations,Boolean firstTime)
        {
            try
            {
                if(conversations!=null && conversations.Rows.Count>0)
                {
                    // A first-time fetch replaces the list, so both collections are emptied before
                    // the new page is added. Later pages append.
                    if (firstTime)
                    {
                        inboxControlCollection.Clear();
                        inboxUnreadOnlyControlCollection.Clear();
                    }
                    foreach (DataRow item in conversations.Rows)
                    {
                        UC_InboxControl controller = new UC_InboxControl(item, uC_Inbox, 2000);
                        if(!uC_Inbox.mnuUnreadChat.IsChecked)
                        {
                            inboxControlCollection.Add(controller);
                        }
                        else
                        {
                            inboxUnreadOnlyControlCollection.Add(controller);
                        }
                    }

                    if (!uC_Inbox.mnuUnreadChat.IsChecked)
                    {
                        uC_Inbox.InboxList.ItemsSource = inboxControlCollection;
                    }
                    else
                    {
                        uC_Inbox.InboxList.ItemsSource = inboxUnreadOnlyControlCollection;
                    }

                }
            }
            catch (Exception Ex)
            {
                uC_Inbox.UnblockUI();
                Helper.WriteToLogFile("InboxHelper CreateList = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Returns true only when the response has an error table and
        /// checkDomainSuspendedOrUserDeActivated confirms it. The logout is queued on the
        /// dispatcher and runs after this returns. Any other dataset, null included, returns false.
        /// </summary>
        private Boolean IsError(DataSet tempDataSet)
        {
            try
            {
                if (tempDataSet != null
                    && tempDataSet.Tables["error"] != null)
                {
                    Boolean status = this.uC_Inbox.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);

                    if (status)
                    {
                        this.uC_Inbox.MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                
                                this.uC_Inbox.MainFrameControl.getErrorMessageString(tempDataSet);
                                // It will automatically logged out the user
                                this.uC_Inbox.MainFrameControl.footerUserControl.mnuLogout_Click(null, null);
                                uC_Inbox.UnblockUI();
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteToLogFile("InboxHelper.cs  IsError Ex_" + Ex.Message, LoggingLevel.Errors);
                            }
                        }));
                        return true;
                    }
                }

                // Queued for every response that is not a suspension. It calls DeviceWipeOut only
                // when the dataset has both ms_errors and access tables and access has a message
                // column. Row 0 of access must then also carry status. Because it runs later on
                // the dispatcher, the caller has already continued with a false result.
                this.uC_Inbox.MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                            if (tempDataSet != null
                            && tempDataSet.Tables.Contains("ms_errors")
                            && tempDataSet.Tables.Contains("access")
                            && tempDataSet.Tables["access"].Columns.Contains("message"))
                        {
                                uC_Inbox.UnblockUI();

                                this.uC_Inbox.MainFrameControl.updateUI_Login_Logout.DeviceWipeOut(tempDataSet.Tables["access"].Rows[0]["message"].ToString(),
                                    tempDataSet.Tables["access"].Rows[0]["status"].ToString(), "", "");
                        }
                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteToLogFile("InboxHelper.cs  IsError Ex_" + Ex.Message, LoggingLevel.Errors);
                    }
                }));

                return false;
            }
            catch (Exception Ex)
            {
                uC_Inbox.UnblockUI();
                Helper.WriteToLogFile("InboxHelper IsError = " + Ex.Message, LoggingLevel.Errors, null, true);
                return false;
            }
        }

        /// <summary>
        /// A count of "0" becomes an empty string, so the header shows no number. UpdateControl
        /// treats an empty header text as zero unread.
        /// </summary>
        internal void SetInboxHeaderUnreadMessagesCount(string unreadMessagesCount)
        {
            try
            {
                if (unreadMessagesCount == "0")
                {
                    unreadMessagesCount = "";
                }
                 uC_Inbox.MainFrameControl.SetInboxHeaderUnreadMessagesCount(unreadMessagesCount);
            }
            catch (Exception Ex)
            {
                uC_Inbox.UnblockUI();
                Helper.WriteToLogFile("InboxHelper SetInboxHeaderUnreadMessagesCount = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Applies only when chatColleagueID and chatPresenceImage are present and not DBNull.
        /// chatPresenceImage must be an absolute URI, or the Uri constructor throws and the catch
        /// logs it. The unread collection is updated only while the unread filter is on.
        /// </summary>
        internal void SetPresence(DataRow ldrDataRow)
        {
            try
            {
                if (ldrDataRow != null
                   && ldrDataRow.Table.Columns.Contains("chatColleagueID")
                   && ldrDataRow["chatColleagueID"] != null && ldrDataRow["chatColleagueID"] != DBNull.Value
                   && ldrDataRow.Table.Columns.Contains("chatPresenceImage")
                   && ldrDataRow["chatPresenceImage"] != DBNull.Value)
                {
                    IEnumerable<UC_InboxControl> inboxControls;
                    if (inboxControlCollection != null && inboxControlCollection.Count > 0)
                    {
                        int id = Convert.ToInt32(ldrDataRow["chatColleagueID"]);
                        inboxControls = inboxControlCollection.Where(x => x.other_user_id == id);
                        if (inboxControls != null)
                        {
                            foreach (UC_InboxControl obj in inboxControls)
                            {
                                if (obj != null)
                                {
                                    obj.ImgStatus.Source = new BitmapImage(
                                            new Uri(ldrDataRow["chatPresenceImage"].ToString(), UriKind.Absolute));
                                }
                            }
                        }
                    }
                    if (uC_Inbox.mnuUnreadChat.IsChecked && inboxUnreadOnlyControlCollection != null && inboxUnreadOnlyControlCollection.Count > 0)
                    {
                        int id = Convert.ToInt32(ldrDataRow["chatColleagueID"]);
                        inboxControls = inboxUnreadOnlyControlCollection.Where(x => x.other_user_id == id);
                        if (inboxControls != null)
                        {
                            foreach (UC_InboxControl obj in inboxControls)
                            {
                                if (obj != null)
                                {
                                    obj.ImgStatus.Source = new BitmapImage(
                                            new Uri(ldrDataRow["chatPresenceImage"].ToString(), UriKind.Absolute));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper SetPresence = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Maps the status text, ignoring case, to a packed icon. Any unknown text gets the offline
        /// icon. puserID must parse as an int.
        /// </summary>
        internal void SetPresence(String puserID, String ppresenceID, String pstatusText, String pstruserName, String pstruserImage, String pstrplatform, String customStatusText, String strActiveAt)
        {
            try
            {
                String ProfilePath = String.Empty;
                if (pstatusText.ToLower() == "Online".ToLower())
                {
                    ProfilePath = "pack://application:,,,/Resources/UserControl/chat_online.png";
                }
                else if (pstatusText.ToLower() == "Online On Mobile".ToLower())
                {
                    ProfilePath = "pack://application:,,,/Resources/UserControl/chat_mobile.png";
                }
                else if (pstatusText.ToLower() == "Busy".ToLower())
                {
                    ProfilePath = "pack://application:,,,/Resources/UserControl/chat_busy.png";
                }
                else if (pstatusText.ToLower() == "Idle".ToLower())
                {
                    ProfilePath = "pack://application:,,,/Resources/UserControl/chat_idle.png";
                }
                else if (pstatusText.ToLower() == "Outlook".ToLower())
                {
                    ProfilePath = "pack://application:,,,/Resources/UserControl/contact_outlook.png";
                }
                else
                {
                    ProfilePath = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                }

                IEnumerable<UC_InboxControl> inboxControls;

                if (inboxControlCollection != null && inboxControlCollection.Count > 0)
                {
                    int id = Convert.ToInt32(puserID);
                    inboxControls = inboxControlCollection.Where(x => x.other_user_id == id);
                    if (inboxControls != null)
                    {
                        foreach (UC_InboxControl obj in inboxControls)
                        {
                            if (obj != null)
                            {
                                obj.ImgStatus.Source = new BitmapImage(
                                new Uri(ProfilePath, UriKind.Absolute));
                            }
                        }
                    }
                }
                if (uC_Inbox.mnuUnreadChat.IsChecked && inboxUnreadOnlyControlCollection != null && inboxUnreadOnlyControlCollection.Count > 0)
                {
                    int id = Convert.ToInt32(puserID);
                    inboxControls = inboxUnreadOnlyControlCollection.Where(x => x.other_user_id == id);
                    if (inboxControls != null)
                    {
                        foreach (UC_InboxControl obj in inboxControls)
                        {
                            if (obj != null)
                            {
                                obj.ImgStatus.Source = new BitmapImage(
                                new Uri(ProfilePath, UriKind.Absolute));
                            }
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper SetPresence2 = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Anything other than a UC_InboxControl, null included, opens the conversation tab
        /// instead.
        /// </summary>
        internal void OpenChat(object obj)
        {
            try
            {
                UC_InboxControl controller = obj as UC_InboxControl;

                if (controller != null)
                {
                    //This will fix the blank chat screen issue irrespective of the sync event from the server
                   
                    ConversationData data = new ConversationData(String.Empty);
                    ConversationRepository.conversationList.Remove(ConversationRepository.GetConversationWithUserID(controller.id + ""));
                    data = new ConversationData(String.Empty)
                    {
                        id = controller.id.ToString(),
                        userID = controller.other_user_id.ToString(),
                        userName = controller.name.Text,
                        group_state = controller.group.ToString(),
                        creator_id = controller.creator_id,
                        mute = controller.is_muted,
                        mute_end_time = controller.mute_end_time,
                        has_default_photo = true,
                        sub_type = controller.sub_type,
                        is_default = controller.is_default

                    };

                    if (controller.group)
                    {
                        data.type = "groupchat";

                        // Groups whose sub_type is "A", in any case, or empty are opened as
                        // "ADHOC". Other sub types pass through unchanged.
                        if (data.sub_type.ToUpper() == "A" || data.sub_type == String.Empty)
                        {
                            data.sub_type = "ADHOC";
                        }
                    }
                    else
                    {
                        data.type = "chat";

                    }
                    
                    uC_Inbox.MainFrameControl.DisplayChatScreen(data);
                }
                else
                {
                    uC_Inbox.MainFrameControl.headertabUserControl.gridTabConversationImage_MouseLeftButtonDown(null, null);
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("InboxHelper OpenChat = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Searches only the collection of the active filter. The header count is set once per
        /// matching control, and not at all when nothing matches. conversationId must parse as an
        /// int, or the catch logs it.
        /// </summary>
        internal void MarkAsReadMessage(string conversationId, string unreadMessageCount)
        {
            try
            {
                if (!uC_Inbox.mnuUnreadChat.IsChecked)
                {
                    IEnumerable<UC_InboxControl> UC_Controls = inboxControlCollection.Where(x => x.id == Convert.ToInt32(conversationId));
                    foreach (UC_InboxControl uc in UC_Controls)
                    {
                        uc.MarkAsRead();
                        this.SetInboxHeaderUnreadMessagesCount(unreadMessageCount);
                    }
                }
                else
                {
                    IEnumerable<UC_InboxControl> UC_Controls = inboxUnreadOnlyControlCollection.Where(x => x.id == Convert.ToInt32(conversationId));
                    foreach (UC_InboxControl uc in UC_Controls)
                    {
                        uc.MarkAsRead();
                        this.SetInboxHeaderUnreadMessagesCount(unreadMessageCount);
                    }
                }


            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox MarkAsReadMessage = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// For "chat", id is the other user's ID, and every conversation with that user is updated.
        /// Any other chatType treats id as a conversation ID and passes true. Both collections are
        /// searched regardless of the filter.
        /// </summary>
        internal void SetProfileImage(String Preview_URL, String id, String chatType)
        {
            try
            {
                if (chatType == "chat")
                {
                    if (inboxControlCollection != null)
                    {
                        IEnumerable<UC_InboxControl> userControlCollection =
                            inboxControlCollection.Where(x => x.other_user_id == Convert.ToInt32(id));

                        foreach (UC_InboxControl uc in userControlCollection)
                        {
                            uc.SetProfileImage(Preview_URL, false);
                        }
                    }
                    if (inboxUnreadOnlyControlCollection != null)
                    {
                        IEnumerable<UC_InboxControl> userControlCollection =
                            inboxUnreadOnlyControlCollection.Where(x => x.other_user_id == Convert.ToInt32(id));

                        foreach (UC_InboxControl uc in userControlCollection)
                        {
                            uc.SetProfileImage(Preview_URL, false);
                        }
                    }
                }
                else
                {
                    if (inboxControlCollection != null)
                    {
                        IEnumerable<UC_InboxControl> userControlCollection =
                            inboxControlCollection.Where(x => x.id == Convert.ToInt32(id));

                        foreach (UC_InboxControl uc in userControlCollection)
                        {
                            uc.SetProfileImage(Preview_URL, true);
                        }
                    }
                    if (inboxUnreadOnlyControlCollection != null)
                    {
                        IEnumerable<UC_InboxControl> userControlCollection =
                            inboxUnreadOnlyControlCollection.Where(x => x.id == Convert.ToInt32(id));

                        foreach (UC_InboxControl uc in userControlCollection)
                        {
                            uc.SetProfileImage(Preview_URL, true);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox SetProfileImage = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// messageRequest.to is compared with conversation ids (x.id). With all chats shown, an
        /// unknown conversation starts an automatic refresh, which skips the 10-second manual
        /// window. With the unread filter on and an empty header count, the filter is reapplied
        /// through its click handler. Only controls in the collection being shown are updated.
        /// </summary>
        internal void UpdateControl(MessageData messageRequest, ConversationData conversationData)
        {
            try
            {
                int userId = Convert.ToInt32(messageRequest.to);
                if (!uC_Inbox.mnuUnreadChat.IsChecked)
                {
                    IEnumerable<UC_InboxControl> InboxControl_Controls = inboxControlCollection.Where(x => x.id == userId);
                    if (InboxControl_Controls.Count() == 0)
                    {
                        SilentRefreshChatInbox(false);
                    }
                }
                else
                {
                    if (uC_Inbox.MainFrameControl != null && uC_Inbox.MainFrameControl.headertabUserControl != null && uC_Inbox.MainFrameControl.headertabUserControl.UnreadMessagesCount.Text == String.Empty)
                    {
                        uC_Inbox.mnuUnreadChat_Click(null, null);
                    }

                }

                Boolean isGroup = false;
                if (messageRequest.type == "groupchat")
                {
                    isGroup = true;
                }

                if (inboxControlCollection != null && !uC_Inbox.mnuUnreadChat.IsChecked)
                {
                    for (int i = 0; i < inboxControlCollection.Count; i++)
                    {
                        UC_InboxControl obj = inboxControlCollection[i];
                        if (obj != null)
                        {
                            if (obj.id == userId)
                            {
                                obj.UpdateInboxControler(messageRequest, isGroup);
                            }
                        }
                    }
                }
                else if (inboxUnreadOnlyControlCollection != null)
                {
                    for (int i = 0; i < inboxUnreadOnlyControlCollection.Count; i++)
                    {
                        UC_InboxControl obj = inboxUnreadOnlyControlCollection[i];
                        if (obj != null)
                        {
                            if (obj.id == userId)
                            {
                                obj.UpdateInboxControler(messageRequest, isGroup);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox UpdateControl = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// An empty or whitespace-only text restores the collection of the active filter. Any other
        /// text searches only inboxControlCollection, even under the unread filter. Name matches
        /// are added first, then controls for which ContaindSearch is true. The list is then bound
        /// to searchInboxControlCollection, which holds the same control objects. searchText must
        /// not be null.
        /// </summary>
        internal void Search(string searchText)
        {
            try
            {
                searchText = searchText.Trim();

                searchInboxControlCollection.Clear();
                ObservableCollection<UC_InboxControl> searchEmployeeCollection = new ObservableCollection<UC_InboxControl>();

                if (searchText == string.Empty)
                {
                    isFilter = false;
                    uC_Inbox.GridRefresh.Visibility = Visibility.Visible;
                    uC_Inbox.NoData.Visibility = Visibility.Collapsed;
                    uC_Inbox.gridMoreSearch.Visibility = Visibility.Collapsed;

                    if (!uC_Inbox.mnuUnreadChat.IsChecked)
                    {
                        uC_Inbox.InboxList.ItemsSource = inboxControlCollection;
                    }
                    else
                    {
                        uC_Inbox.InboxList.ItemsSource = inboxUnreadOnlyControlCollection;
                    }
                }
                else
                {
                    isFilter = true;
                    uC_Inbox.GridRefresh.Visibility = Visibility.Collapsed;
                    uC_Inbox.imgCancelSearch.Visibility = Visibility.Visible;
                    uC_Inbox.GridRefresh.Visibility = Visibility.Collapsed;
                    List<UC_InboxControl> listEmployeeCollection =
                        inboxControlCollection.Where(e => e.Name.ToLower().Contains(searchText.ToLower())).ToList();

                    if (listEmployeeCollection.Count > 0)
                    {
                        foreach (UC_InboxControl uC_InboxControl in listEmployeeCollection)
                        {
                            searchInboxControlCollection.Add(uC_InboxControl);
                        }
                    }

                    foreach (UC_InboxControl inboxcontrolContainerObj in inboxControlCollection)
                    {
                        if (inboxcontrolContainerObj.ContaindSearch(searchText))
                        {
                            searchInboxControlCollection.Add(inboxcontrolContainerObj);
                        }

                    }
                    uC_Inbox.InboxList.ItemsSource = searchInboxControlCollection;
                    if (searchInboxControlCollection.Count == 0)
                    {
                        uC_Inbox.NoData.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        uC_Inbox.NoData.Visibility = Visibility.Collapsed;
                    }
                    uC_Inbox.gridMoreSearch.Visibility = Visibility.Visible; ;

                }

            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox Search = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        //Shellcopy
        private void FillInboxMessage(ObservableCollection<UC_InboxControl> InboxControlCollection, ObservableCollection<UC_InboxControl> searchInboxControlCollection)
        {
            try
            {
                // The target is not cleared first, so earlier items stay. Each source item is
                // added as the object ShellCopy returns, and the list is then bound to the target.
                foreach (UC_InboxControl obj in InboxControlCollection)
                {
                    UC_InboxControl inboxControler = obj.ShellCopy();
                    searchInboxControlCollection.Add(inboxControler);
                }


                uC_Inbox.InboxList.ItemsSource = searchInboxControlCollection;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox Search = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// word is used as a regex pattern, not literal text, so characters such as "." or "(" keep
        /// their regex meaning. Each text run counts once toward ctr, and the loop stops after the
        /// 21st run or at the content end.
        /// </summary>
        private void HighlightWordInRichTextBox(RichTextBox MyTextInput, string word, SolidColorBrush color)
        {
            try
            {
                TextRange OriginalRange = new TextRange(MyTextInput.Document.ContentStart, MyTextInput.Document.ContentEnd);
                Regex reg;
                switch (word.ToUpper())
                {
                    default:
                        reg = new Regex(word, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                        break;
                }
                int ctr = 0;
                for (TextPointer navigator = MyTextInput.Document.ContentStart;
                    navigator != null;
                    navigator = navigator.GetNextContextPosition(LogicalDirection.Forward)
                    )
                {
                    if (navigator.GetPointerContext(LogicalDirection.Forward) ==
                        TextPointerContext.Text)
                    {
                        Match regMatch = reg.Match(navigator.GetTextInRun(LogicalDirection.Forward));
                        TextRange selectedTextRange = new TextRange(navigator.GetPositionAtOffset(regMatch.Index, LogicalDirection.Forward),
                                                              navigator.GetPositionAtOffset(regMatch.Index + regMatch.Length, LogicalDirection.Backward));


                        selectedTextRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.Yellow));
                        navigator = selectedTextRange.End;
                        ctr++;
                    }
                    if (navigator.Equals(MyTextInput.Document.ContentEnd) || ctr > 20)
                    {
                        navigator = null;
                        break;
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox HighlightWordInRichTextBox = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Same walk as the RichTextBox overload, over the TextBlock's inline content.
        /// </summary>
        private void HighlightWordInRichTextBox(TextBlock MyTextInput, string word, SolidColorBrush color)
        {
            try
            {
                TextRange OriginalRange = new TextRange(MyTextInput.ContentStart, MyTextInput.ContentEnd);
                Regex reg;
                switch (word.ToUpper())
                {
                    default:
                        reg = new Regex(word, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                        break;
                }
                int ctr = 0;
                for (TextPointer navigator = MyTextInput.ContentStart;
                    navigator != null;
                    navigator = navigator.GetNextContextPosition(LogicalDirection.Forward)
                    )
                {
                    if (navigator.GetPointerContext(LogicalDirection.Forward) ==
                        TextPointerContext.Text)
                    {
                        Match regMatch = reg.Match(navigator.GetTextInRun(LogicalDirection.Forward));
                        TextRange selectedTextRange = new TextRange(navigator.GetPositionAtOffset(regMatch.Index, LogicalDirection.Forward),
                                                              navigator.GetPositionAtOffset(regMatch.Index + regMatch.Length, LogicalDirection.Backward));


                        selectedTextRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.Yellow));
                        navigator = selectedTextRange.End;
                        ctr++;
                    }
                    if (navigator.Equals(MyTextInput.ContentEnd) || ctr > 20)
                    {
                        navigator = null;
                        break;
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox HighlightWordInRichTextBox = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Rebinds the full collection without a server call.
        /// </summary>
        internal void AllChat()
        {
            try
            {
                uC_Inbox.InboxList.ItemsSource = inboxControlCollection;
                uC_Inbox.mnuAllChat.IsChecked = true;
                uC_Inbox.mnuUnreadChat.IsChecked = false;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox AllChat = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Rebuilt locally from the unread flag of loaded controls, with no server call. The
        /// objects are shared with inboxControlCollection. With no unread control, the list keeps
        /// its current source while the menu still switches to unread.
        /// </summary>
        internal void UnreadOnly()
        {
            try
            {                
                inboxUnreadOnlyControlCollection.Clear();
                List<UC_InboxControl> listEmployeeCollection =
                        inboxControlCollection.Where(e => e.unread).ToList();

                if (listEmployeeCollection.Count > 0)
                {
                    foreach (UC_InboxControl uC_InboxControl in listEmployeeCollection)
                    {
                        inboxUnreadOnlyControlCollection.Add(uC_InboxControl);
                    }
                    uC_Inbox.InboxList.ItemsSource = inboxUnreadOnlyControlCollection;
                }
                uC_Inbox.mnuAllChat.IsChecked = false;
                uC_Inbox.mnuUnreadChat.IsChecked = true;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox UnreadOnly = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Only inboxControlCollection is searched. convoId must parse as an int.
        /// </summary>
        internal void MuteConvo(string convoId, string endTime)
        {
            try
            {
                IEnumerable<UC_InboxControl> uC_Controls = inboxControlCollection.Where(x => x.id == Convert.ToInt32(convoId));
                foreach (UC_InboxControl uc in uC_Controls)
                {
                    uc.Mute();
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox MuteConvo = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        internal void UnMuteConvo(string convoId)
        {
            try
            {
                IEnumerable<UC_InboxControl> uC_Controls = inboxControlCollection.Where(x => x.id == Convert.ToInt32(convoId));
                foreach (UC_InboxControl uc in uC_Controls)
                {
                    uc.UnMute();
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox UnMuteConvo = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }

        /// <summary>
        /// Removes every control with this conversation id, from inboxControlCollection only.
        /// </summary>
        internal void DeleteGroup(string convoId)
        {
            try
            {
                // The matches are materialized with ToArray before removal, because removing from
                // the collection while its Where query is still being enumerated would throw.
                UC_InboxControl[] uC_Controls = inboxControlCollection.Where(x => x.id == Convert.ToInt32(convoId)).ToArray();
                for (int i = 0; i < uC_Controls.Count(); i++)
                {
                    inboxControlCollection.Remove(uC_Controls[i]);
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_Inbox DeleteGroup = " + Ex.Message, LoggingLevel.Errors, null, true);
            }
        }
    }
}
