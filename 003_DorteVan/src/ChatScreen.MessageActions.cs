/*
 * Handles the message-related actions of a chat screen: acknowledgement checks, colleague search,
 * message deletion, the emoji/GIF picker and menu hover effects. Acknowledgement display work goes
 * to chatScreen_AckMessage, search and team-combo work to sub_ChatScreen, and hover effects to
 * menuActions; each call does nothing when its helper is null. Deletion runs in two stages. A
 * DeleteMessage overload first settles confirmation on the UI thread, then hands the server call
 * to a background delegate or thread. The background work updates ChatListBox,
 * conversation.messageList and the gridChatMessage banner only through Dispatcher.Invoke. The
 * emoji board is a single instance held on MainFrameControl.tabchatscreen; this screen wires its
 * handlers when opening it and unwires them when it closes.
 */
using GalaSoft.MvvmLight.Messaging;
using DorteVan.Acknowledgement;
using DorteVan.Data;
using SeldaTra;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polenter.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for ChatScreen.xaml
    /// </summary>
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Like the other acknowledgement members below, this forwards to chatScreen_AckMessage and
        /// silently does nothing while that helper is null.
        /// </summary>
        internal void SetAckedMsg(System.Data.DataRow dataRow, DorteVan.UC_ChatReceiveMessageControl ucChatReceiveMessage)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.SetAckedMsg(dataRow, ucChatReceiveMessage);
            }
        }
        internal void SetAckedMsgReportStatus(DataRow dataRow, UC_ChatSendMessageControl ucChatSendMessage)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.SetAckedMsgReportStatus(dataRow, ucChatSendMessage);
            }
        }
    
        public void DisplayAckedMessageStatus(UC_ChatReceiveMessageControl pucChatMessageControl, MessageData pmessage)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.DisplayAckedMessageStatus(pucChatMessageControl, pmessage);
            }
        }
        /// <summary>
        /// Unlike its sibling forwarders, this one catches any exception from the helper and logs
        /// it, so a failure while drawing a received message's acknowledgement state never reaches
        /// the caller.
        /// </summary>
        public void DisplayReceiveMessageAcknowledgementStatus(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl)
        {
            try
            {
                if (chatScreen_AckMessage != null)
                {
                    chatScreen_AckMessage.DisplayReceiveMessageAcknowledgementStatus(pmessage, pucChatMessageControl);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("DisplayReceiveMessageAcknowledgementStatus ex::" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }
       
        /// <summary>
        /// Returns true only when is_acked reads "true" or "Y" in any letter case and ack_type is
        /// one of T, D or S. For example, is_acked "y" with ack_type "d" gives true, while is_acked
        /// "True" with ack_type "X" gives false.
        /// </summary>
        public bool IsAcked(DorteVan.Data.MessageData message)
        {
            try
            {
                // An empty or null is_acked short-circuits to false. A null ack_type throws inside
                // the try and also ends as false after being logged.
                if (!string.IsNullOrEmpty(message.is_acked))
                    if (message.is_acked.ToUpper().Equals(Boolean.TrueString.ToUpper()) || message.is_acked.ToUpper().Equals("Y"))
                        if (message.ack_type.ToUpper().Equals("T") || message.ack_type.ToUpper().Equals("D") || message.ack_type.ToUpper().Equals("S"))
                            return true;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("IsAcked ex::" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// True means the message still needs acknowledging: is_ack_required is "true" or "Y" (any
        /// case), IsAcked is false, and ack_type is T, D or S. There is no try block here, so an
        /// exception from a null ack_type propagates to the caller.
        /// </summary>
        public bool IsAckRequired(DorteVan.Data.MessageData message)
        {
            if (!string.IsNullOrEmpty(message.is_ack_required))
                if (message.is_ack_required.ToUpper().Equals(Boolean.TrueString.ToUpper()) || message.is_ack_required.ToUpper().Equals("Y".ToUpper()))
                    if (!IsAcked(message))
                        if (message.ack_type.ToUpper().Equals("T") || message.ack_type.ToUpper().Equals("D") || message.ack_type.ToUpper().Equals("S"))
                            return true;
            return false;
        }

        /// <summary>
        /// Converts text to an int with 0 as the fallback, e.g. "12" gives 12 while "abc", "" or
        /// null give 0.
        /// </summary>
        public int TryToParse(string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : 0;
        }

        /// <summary>
        /// Resets the compose-area acknowledgement request: no type, the required flag stored as
        /// the string "FALSE", and the indicator image collapsed.
        /// </summary>
        void ClearAckRequiredStatus()
        {
            AcknowledgementType = string.Empty;
            // The flag is kept as text, and false.ToString().ToUpper() yields "FALSE", the same
            // form IsAckRequired compares case-insensitively.
            IsAcknowledgementRequired = false.ToString().ToUpper();
            ImgAcknowledgementRequired.Visibility = Visibility.Collapsed;
        }

        
        public void DisplaySendMessageAcknowledgementStatus(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.DisplaySendMessageAcknowledgementStatus(pmessage, pucChatMessageControl);
            }
        }
        /// <summary>
        /// Opens the acknowledgement dialog for this screen as a modal window owned by
        /// tabchatscreen; ShowDialog blocks until the dialog closes.
        /// </summary>
        public void imgAcknowledgement_MouseDown(object sender, RoutedEventArgs routedEventArgs)
        {
            ChatAcknowledgement acknowledgementWindow = new ChatAcknowledgement(this);
            acknowledgementWindow.Owner = MainFrameControl.tabchatscreen;
            acknowledgementWindow.ShowDialog();
        }
        private void mnuEditAck_Click(object sender, MouseButtonEventArgs e)
        {
            // The handler ignores its sender and arguments, so the edit menu reuses it by passing
            // nulls.
            imgAcknowledgement_MouseDown(null, null);
        }
        /// <summary>
        /// Clears the same two acknowledgement values as ClearAckRequiredStatus but leaves
        /// ImgAcknowledgementRequired's visibility as it is.
        /// </summary>
        private void mnuRemoveAck_Click(object sender, RoutedEventArgs e)
        {
            IsAcknowledgementRequired = false.ToString().ToUpper();
            AcknowledgementType = string.Empty;
        }
        
        public void pucChatMessageControl_AcknowledgementReportRequest(object sender, RoutedEventArgs e)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.pucChatMessageControl_AcknowledgementReportRequest(sender, e);
            }
        }
        
        /// <summary>
        /// The worker is passed through so the search implementation receives the same
        /// BackgroundWorker the search box started.
        /// </summary>
        public void SearchServiceCall(string SearchText, BackgroundWorker mobjBackgroundWorker)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SearchServiceCall(SearchText, mobjBackgroundWorker);
            }
        }
        public void RefreshImageThumbnail_Autocomplete(System.Data.DataTable prefresh_previewURL_dataTable)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.RefreshImageThumbnail_Autocomplete(prefresh_previewURL_dataTable);
            }
           
        }
       
      
        /// <summary>
        /// Starts a colleague search for the typed text. Any previous worker is cancelled and
        /// replaced, so only the latest keystroke's search is kept as mobjBackgroundWorker.
        /// </summary>
        private void TeamSearch_Populating(object sender, PopulatingEventArgs e)
        {
            try
            {
                // Completing population right away lets the AutoCompleteBox continue without
                // waiting. Results are delivered later by the background search.
                this.ColleagueSearch.PopulateComplete();
                // Null, empty or the prompt text shown in an empty box do not trigger a search.
                if (ColleagueSearch.Text != null && ColleagueSearch.Text != string.Empty && ColleagueSearch.Text != "Start typing in a Co-worker name or email..")
                {
                    if (this.mobjBackgroundWorker != null)
                    {
                        // CancelAsync only requests cancellation; the old worker is not awaited
                        // before the new one starts.
                        this.mobjBackgroundWorker.CancelAsync();
                    }
                    this.mobjBackgroundWorker = new BackgroundWorker();
                    this.mobjBackgroundWorker.WorkerSupportsCancellation = true;
                    this.mobjBackgroundWorker.DoWork += new DoWorkEventHandler(this.mobjBackgroundWorker_DoWork);
                    // The box text at this moment becomes e.Argument for the DoWork handler, so
                    // later typing cannot change what this worker searches for.
                    this.mobjBackgroundWorker.RunWorkerAsync(this.ColleagueSearch.Text);

                }              
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("TeamSearch_Populating Ex_chatscreen" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

      
        /// <summary>
        /// Runs on the worker's thread-pool thread, so SearchServiceCall and what it calls execute
        /// off the UI thread.
        /// </summary>
        private void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!e.Cancel)
                {
                    var str = e.Argument as string;
                    BackgroundWorker worker = sender as BackgroundWorker;
                    SearchServiceCall(str, worker);
                 
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("TeamSearch_Populating mobjBackgroundWorker_DoWork chatscreen" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Caches the chat-type rows of the colleague master list in ldrDataRow_Masterlist.
        /// </summary>
        public void GetMasterListcontacts()
        {
            try
            {
                // Cleared first so a missing master list, or an exception, leaves null rather than
                // rows from an earlier call.
                ldrDataRow_Masterlist = null;
                if (MainFrameControl != null && MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    // DataTable.Select with this filter returns only rows whose
                    // chatconversation_type column equals 'chat', or an empty array if none match.
                    ldrDataRow_Masterlist = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatconversation_type='chat'");
                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetMasterListcontacts Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }

        }

        public void SetTeamMemberCombo(DataTable dt = null)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetTeamMemberCombo(dt);
            }
        }
      
        #region Delete Message
        /// <summary>
        /// Deletes a sent message on the server and, on success, removes it from the screen and the
        /// conversation. It runs on a background thread (see CallDeleteMessageDelegate), so every
        /// UI change goes through the Dispatcher.
        /// </summary>
        public void CalldeleteMessageServiceCall(string msgID, UC_ChatSendMessageControl SendControl, MessageData msgdata)
        {
            try
            {
                FenroDorJsonConnector jc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string result = jc.DeleteChatMessage(msgID, conversation.id);

                if (result != string.Empty)
                {
                    // An error table may mean the domain is suspended or the user deactivated.
                    // That check runs before the normal success/error handling.
                    if (jc.GetDataSetFromJSON(result).Tables["error"] != null)
                    {
                        System.Data.DataSet tempDataSet = jc.GetDataSetFromJSON(result);
                        bool status = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (status)
                        {
                            // The logout and error display are queued on the UI thread with
                            // BeginInvoke. doLogout itself is started asynchronously through its
                            // delegate.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                UpdateNotificationUIDelegate updatePanels = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                updatePanels.BeginInvoke(null, null);
                                MainFrameControl.getErrorMessageString(tempDataSet);
                            }));
                            // Returning here skips the banner and NewSettings, since the session
                            // is being ended.
                            return;
                        }
                    }
                }

                // The response is parsed again. A null DataSet falls through to the generic
                // failure text.
                System.Data.DataSet dt = jc.GetDataSetFromJSON(result);
                string SuccessorErrormsg = string.Empty;


                if (dt != null)
                {
                    if (dt.Tables.Contains("Success"))
                    {
                        // Invoke blocks until the UI thread has removed both the control and the
                        // MessageData, so the list and the data stay in step before the banner is
                        // shown.
                        this.Dispatcher.Invoke(new UpdaterDelegate(() =>
                        {
                            ChatListBox.Items.Remove(SendControl);
                            conversation.messageList.Remove(msgdata);
                        }));
                        // The server's text from the first row of the Success table becomes the
                        // banner text.
                        SuccessorErrormsg = dt.Tables["Success"].Rows[0]["message"].ToString();
                    }
                    else if (dt.Tables.Contains("error"))
                    {
                        SuccessorErrormsg = dt.Tables["error"].Rows[0]["message"].ToString();
                        // An error reply carries the current chat settings, which NewSettings
                        // stores before the error message is shown.
                        NewSettings(dt);
                    }
                    else SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";
                }
                else SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";


                // Shows the outcome in gridChatMessage. ChatMessageGridHideTimer is started so the
                // banner can be hidden later.
                this.Dispatcher.Invoke(new UpdaterDelegate(() =>
                {
                    if (SuccessorErrormsg != string.Empty)
                    {
                        gridChatMessage.Visibility = Visibility.Visible;
                        txtChatMessage.Text = SuccessorErrormsg;
                        ChatMessageGridHideTimer.Start();
                    }
                }));

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.CalldeleteMessageServiceCall():- " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Copies private_chat_setting and team_chat_setting from the first row of the error table
        /// into the stored account document, then reloads CurrentSite from it and refreshes the
        /// conversation menu through CheckMenu.
        /// </summary>
        private void NewSettings(DataSet dt)
        {
            try
            {
                // If the error row lacks either column, the DataRow indexer throws, nothing is
                // saved, and the exception is only logged.
                string private_chat_setting = dt.Tables["error"].Rows[0]["private_chat_setting"].ToString();
                string team_chat_setting = dt.Tables["error"].Rows[0]["team_chat_setting"].ToString();
                SeldaTra.AccountConfiguration accconf = new SeldaTra.AccountConfiguration(false);
                SeldaTra.AccountDocument accountsettingsdoc = accconf.GetDocumentDetails();

                if (accountsettingsdoc != null)
                {
                    // The account is re-added with every field taken from the stored document,
                    // except the two chat settings from the server and the cookie and session id
                    // taken from SeldaTra.Constants.
                    accconf.Add(accountsettingsdoc.pstrName, accountsettingsdoc.pstrURL, accountsettingsdoc.pstrUserID, accountsettingsdoc.pstrPassword, accountsettingsdoc.pstrDomain, accountsettingsdoc.pstrAuthenticationKey, accountsettingsdoc.pintRank, accountsettingsdoc.pblnStatus, accountsettingsdoc.pblnisAD, accountsettingsdoc.pblnIsInviteSetting, accountsettingsdoc.pblnemployeeInvitFlag, accountsettingsdoc.pblnemployeeModeratorFlag, SeldaTra.Constants.COOKIE, accountsettingsdoc.pblnisFenroDorite, accountsettingsdoc.puserPhoto, accountsettingsdoc.pUserName, accountsettingsdoc.pUserPrimaryID, SeldaTra.Constants.SESSION_ID, accountsettingsdoc.ppushURL, accountsettingsdoc.EmailID, accountsettingsdoc.userType, accountsettingsdoc.domain_email_name, accountsettingsdoc.domain_plan, accountsettingsdoc.domainenable_sync, accountsettingsdoc.has_default_photo, accountsettingsdoc.userenable_sync, accountsettingsdoc.psecondaryPushUrl, accountsettingsdoc.lastSuccessPushURL, accountsettingsdoc.ISPremiumAccount, accountsettingsdoc.pstrUsersDomainURLS, private_chat_setting, team_chat_setting, accountsettingsdoc.domain_enable_messages, accountsettingsdoc.domain_enable_poll, accountsettingsdoc.domain_enable_question, accountsettingsdoc.enable_status_update, accountsettingsdoc.profile_label_singular, accountsettingsdoc.profile_label_plural, accountsettingsdoc.msg_settings, accountsettingsdoc.huddle_enabled, accountsettingsdoc.storage_location, accountsettingsdoc.user_logged_into_box, accountsettingsdoc.user_date_format, accountsettingsdoc.user_time_format, accountsettingsdoc.DomainStarttrial, accountsettingsdoc.DomainEndtrial);

                }
                // The document is re-read after saving, so CurrentSite is rebuilt from what was
                // actually stored.
                accountsettingsdoc = accconf.GetDocumentDetails();
                MainFrameControl.CurrentSite = MainFrameControl.GetSite(accountsettingsdoc);

                // Runs last so the conversation menu reflects the updated site settings.
                CheckMenu(conversation, MainFrameControl);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.NewSettings():- " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Same server call and result handling as the sent-message overload, applied to a received
        /// message's control.
        /// </summary>
        public void CalldeleteMessageServiceCall(string msgID, UC_ChatReceiveMessageControl ReceiveControl, MessageData msgdata)
        {
            try
            {
                FenroDorJsonConnector jc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string result = jc.DeleteChatMessage(msgID, conversation.id);

                if (result != string.Empty)
                {
                    if (jc.GetDataSetFromJSON(result).Tables["error"] != null)
                    {
                        System.Data.DataSet tempDataSet = jc.GetDataSetFromJSON(result);
                        bool status = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (status)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                UpdateNotificationUIDelegate updatePanels = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                updatePanels.BeginInvoke(null, null);
                                MainFrameControl.getErrorMessageString(tempDataSet);
                            }));
                            return;
                        }
                    }
                }

                System.Data.DataSet dt = jc.GetDataSetFromJSON(result);
                string SuccessorErrormsg = string.Empty;


                if (dt != null)
                {
                    if (dt.Tables.Contains("Success"))
                    {
                        this.Dispatcher.Invoke(new UpdaterDelegate(() =>
                        {
                            ChatListBox.Items.Remove(ReceiveControl);
                            conversation.messageList.Remove(msgdata);
                        }));
                        SuccessorErrormsg = dt.Tables["Success"].Rows[0]["message"].ToString();
                    }
                    else if (dt.Tables.Contains("error"))
                    {
                        SuccessorErrormsg = dt.Tables["error"].Rows[0]["message"].ToString();
                        NewSettings(dt);
                    }
                    else SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";
                }
                else SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";


                this.Dispatcher.Invoke(new UpdaterDelegate(() =>
                {
                    if (SuccessorErrormsg != string.Empty)
                    {
                        gridChatMessage.Visibility = Visibility.Visible;
                        txtChatMessage.Text = SuccessorErrormsg;
                        ChatMessageGridHideTimer.Start();
                    }

                }));

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.CalldeleteMessageServiceCall():- " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Deletes a system message. With DeleteConfirmationMessagePreference true it deletes
        /// straight away. Otherwise it asks first, and unlike the other overloads it does not save
        /// a changed preference from the dialog.
        /// </summary>
        public void DeleteMessage(string MsgId, UC_ChatSystemMessageControl uC_ChatSystemMessageControl)
        {
            try
            {
                if (DocUserConfig.document.DeleteConfirmationMessagePreference)
                {
                    CallDeleteMessageDelegate(MsgId, uC_ChatSystemMessageControl);
                }
                else
                {
                    // deleteMessgaeCount above 1 selects the plural wording; 0 or 1 selects the
                    // singular.
                    if (deleteMessgaeCount > 1)
                        ConnectorHelper.ShowMessage("This will permanently delete the messages from the history. Are you sure you want to delete ?", "Office Chat", "YesNo", "Question", MainFrameControl.tabchatscreen);
                    else
                        ConnectorHelper.ShowMessage("This will permanently delete the message from the history. Are you sure you want to delete this message?", "Office Chat", "YesNo", "Question", MainFrameControl.tabchatscreen);

                    // ShowMessage leaves the user's answer in the static
                    // ConnectorHelper.mstrResult, which is read right after the dialog returns.
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        CallDeleteMessageDelegate(MsgId, uC_ChatSystemMessageControl);
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.CalldeleteMessageServiceCall():- " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Deletes a received message. This is allowed only when the domain plan supports
        /// "DeleteMessage"; otherwise the upgrade message is shown instead.
        /// </summary>
        public void DeleteMessage(string msgID, UC_ChatReceiveMessageControl ReceiveControl, MessageData msgdata)
        {
            try
            {
                if (SeldaTra.Helper.CheckFeatureIsSupportedByDomainPlan(MainFrameControl.CurrentSite.domain_plan, "DeleteMessage"))
                {

                    if (DocUserConfig.document.DeleteConfirmationMessagePreference)
                    {
                        CallDeleteMessageDelegate(msgID, ReceiveControl, msgdata);
                    }
                    // A separate check rather than else: after the first branch starts the delete,
                    // the preference is still true, so this block is skipped and the delete
                    // happens once.
                    if (!DocUserConfig.document.DeleteConfirmationMessagePreference)
                    {
                        if (deleteMessgaeCount > 1)
                            ConnectorHelper.ShowMessage("This will permanently delete the messages from the history. Are you sure you want to delete ?", "Office Chat", "YesNo", "Question", MainFrameControl.tabchatscreen);
                        else
                            ConnectorHelper.ShowMessage("This will permanently delete the message from the history. Are you sure you want to delete this message?", "Office Chat", "YesNo", "Question", MainFrameControl.tabchatscreen);
                        // The dialog reports its preference choice through
                        // ConnectorHelper.DeleteConfirmationMessagePreferenceResult. The config is
                        // saved only when that differs from the stored value, so unchanged answers
                        // cause no write.
                        if (DocUserConfig.document.DeleteConfirmationMessagePreference != ConnectorHelper.DeleteConfirmationMessagePreferenceResult)
                        {
                            DocUserConfig.document.DeleteConfirmationMessagePreference = ConnectorHelper.DeleteConfirmationMessagePreferenceResult;
                            DocUserConfig.SaveUserDocumentConfig();
                        }
                        // The preference is saved whether the user answers Yes or No; only Yes
                        // starts the deletion.
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            CallDeleteMessageDelegate(msgID, ReceiveControl, msgdata);
                        }

                    }
                }
                else
                {
                    MainFrameControl.showUpgradeToEnterpriserVersionMessage(MainFrameControl.tabchatscreen, 4);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.CalldeleteMessageServiceCall():- " + ex.Message, LoggingLevel.Error);
            }
        }

        
      

        /// <summary>
        /// Starts CalldeleteMessageServiceCall for a received message through the delegate's
        /// BeginInvoke. The caller returns at once while the server call runs on a thread-pool
        /// thread.
        /// </summary>
        private void CallDeleteMessageDelegate(string msgID, UC_ChatReceiveMessageControl ReceiveControl, MessageData msgdata)
        {
            DoWorkDelDelegateReceive dlg = new DoWorkDelDelegateReceive(CalldeleteMessageServiceCall);
            dlg.BeginInvoke(msgID, ReceiveControl, msgdata, null, null);
        }

        /// <summary>
        /// Runs the system-message deletion on a new STA thread. It handles the reply like
        /// CalldeleteMessageServiceCall but without the suspended-domain check.
        /// </summary>
        private void CallDeleteMessageDelegate(string msgID, UC_ChatSystemMessageControl uC_ChatSystemMessageControl)
        {
            Thread t = new Thread(
           delegate ()
           {
               try
               {
                   FenroDorJsonConnector jc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                   string result = jc.DeleteChatMessage(msgID, conversation.id);
                   // The response is parsed once with no empty-result test, so an unparseable
                   // reply ends in the generic failure text or the catch.
                   System.Data.DataSet dt = jc.GetDataSetFromJSON(result);
                   string SuccessorErrormsg = string.Empty;
                   if (dt != null)
                   {
                       if (dt.Tables.Contains("Success"))
                       {
                           this.Dispatcher.Invoke(new UpdaterDelegate(() =>
                           {
                               // Only the control is removed here; no MessageData is passed for
                               // system messages, so conversation.messageList is not touched.
                               ChatListBox.Items.Remove(uC_ChatSystemMessageControl);
                           }));
                           SuccessorErrormsg = dt.Tables["Success"].Rows[0]["message"].ToString();
                       }
                       else if (dt.Tables.Contains("error"))
                       {
                           SuccessorErrormsg = dt.Tables["error"].Rows[0]["message"].ToString();
                           NewSettings(dt);
                       }
                       else SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";
                   }
                   else SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";


                   this.Dispatcher.Invoke(new UpdaterDelegate(() =>
                   {
                       if (SuccessorErrormsg != string.Empty)
                       {
                           gridChatMessage.Visibility = Visibility.Visible;
                           txtChatMessage.Text = SuccessorErrormsg;
                           ChatMessageGridHideTimer.Start();
                       }

                   }));
               }
               catch (Exception ex)
               {
                   SeldaTra.Helper.WriteToLogFile("ChatScreen.CalldeleteMessageServiceCall():- " + ex.Message, LoggingLevel.Error);
               }
           });
            // The thread is marked single-threaded apartment before Start, which is required
            // because apartment state cannot be changed after a thread starts.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }


        /// <summary>
        /// Deletes a sent message with the same confirmation and preference-saving flow as the
        /// received-message overload, but without the domain-plan check.
        /// </summary>
        public void DeleteMessage(string msgID, UC_ChatSendMessageControl SendControl, MessageData msgdata)
        {
            try
            {

                if (DocUserConfig.document.DeleteConfirmationMessagePreference)
                {
                    CallDeleteMessageDelegate(msgID, SendControl, msgdata);
                }
                if (!DocUserConfig.document.DeleteConfirmationMessagePreference)
                {
                    if (deleteMessgaeCount > 1)
                        ConnectorHelper.ShowMessage("This will permanently delete the messages from the history. Are you sure you want to delete ?", "Office Chat", "YesNo", "Question", MainFrameControl.tabchatscreen);
                    else
                        ConnectorHelper.ShowMessage("This will permanently delete the message from the history. Are you sure you want to delete this message?", "Office Chat", "YesNo", "Question", MainFrameControl.tabchatscreen);
                    if (DocUserConfig.document.DeleteConfirmationMessagePreference != ConnectorHelper.DeleteConfirmationMessagePreferenceResult)
                    {
                        DocUserConfig.document.DeleteConfirmationMessagePreference = ConnectorHelper.DeleteConfirmationMessagePreferenceResult;
                        DocUserConfig.SaveUserDocumentConfig();

                    }
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        CallDeleteMessageDelegate(msgID, SendControl, msgdata);
                    }

                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.CalldeleteMessageServiceCall():- " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Asynchronous counterpart for sent messages; DoWorkDelDelegate binds to the
        /// UC_ChatSendMessageControl overload of CalldeleteMessageServiceCall.
        /// </summary>
        private void CallDeleteMessageDelegate(string msgID, UC_ChatSendMessageControl SendControl, MessageData msgdata)
        {
            DoWorkDelDelegate dlg = new DoWorkDelDelegate(CalldeleteMessageServiceCall);
            dlg.BeginInvoke(msgID, SendControl, msgdata, null, null);
        }
      
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Event declared to satisfy INotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        /// <summary>
        /// Opens the shared emoji/GIF board next to btnInsertEmojis and wires it to this screen.
        /// </summary>
        private void MenuItem_OnChatTextBox_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {

                // A board is created on the first click after the last one closed, because
                // EmojiBoard_Closed disposes and drops it. Placement is set only at creation, but
                // the target is reset on every open.
                if (MainFrameControl.tabchatscreen.emojiBoard == null)
                {
                    MainFrameControl.tabchatscreen.emojiBoard = new EmojiBoard_GIF(MainFrameControl);
                    MainFrameControl.tabchatscreen.emojiBoard.Placement = PlacementMode.Left;

                }
                MainFrameControl.tabchatscreen.emojiBoard.PlacementTarget = this.btnInsertEmojis;

                // Each handler is removed before being added so reopening an existing board leaves
                // exactly one subscription per event rather than stacking duplicates.
                MainFrameControl.tabchatscreen.emojiBoard.EmojiSelectedEvent -= EmojiBoard_ChatTextBox_EmojiSelectedEvent;
                MainFrameControl.tabchatscreen.emojiBoard.EmojiSelectedEvent += EmojiBoard_ChatTextBox_EmojiSelectedEvent;
                MainFrameControl.tabchatscreen.emojiBoard.GifSelectedEvent -= EmojiBoard_GifSelectedEvent;
                MainFrameControl.tabchatscreen.emojiBoard.GifSelectedEvent += EmojiBoard_GifSelectedEvent;
                MainFrameControl.tabchatscreen.emojiBoard.Closed -= EmojiBoard_Closed;
                MainFrameControl.tabchatscreen.emojiBoard.Closed += EmojiBoard_Closed;
                MainFrameControl.tabchatscreen.emojiBoard.IsOpen = true;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CharScreen.cs MenuItem_OnChatTextBox_Click :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Sends the chosen GIF URL through handleConversationcs. This happens only when this
        /// screen's conversation is the one selected in tabchatscreen; otherwise the choice is
        /// dropped.
        /// </summary>
        private void EmojiBoard_GifSelectedEvent(string URL)
        {
            try
            {
                if (handleConversationcs != null && MainFrameControl.tabchatscreen.SelectedTabConversationId == conversation.id)
                {
                    handleConversationcs.SendGifChatMessage(URL);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CharScreen.cs EmojiBoard_GifSelectedEvent :: " + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Unwires this screen's handlers from the closing board and disposes it, so the next click
        /// on the emoji button builds a fresh one.
        /// </summary>
        private void EmojiBoard_Closed(object sender, EventArgs e)
        {
            EmojiBoard_GIF emojiBoard = sender as EmojiBoard_GIF;
            if (emojiBoard != null)
            {
                emojiBoard.EmojiSelectedEvent -= EmojiBoard_ChatTextBox_EmojiSelectedEvent;
                emojiBoard.GifSelectedEvent -= EmojiBoard_GifSelectedEvent;
                emojiBoard.Closed -= EmojiBoard_Closed;
                // The shared reference is cleared only when it still points to this board, so a
                // newer board stored there is left alone.
                if (MainFrameControl != null && MainFrameControl.tabchatscreen != null && MainFrameControl.tabchatscreen.emojiBoard == emojiBoard)
                {
                    MainFrameControl.tabchatscreen.emojiBoard = null;
                }
                emojiBoard.Dispose();
            }
        }
        private void EmojiBoard_ChatTextBox_EmojiSelectedEvent(object sender, EmojiSelectedEventArgs updateInformation)
        {
            SetEmojiInTextBox(this.ChatTextBox, updateInformation.EmojiSelectedMessage);
        }
        /// <summary>
        /// Inserts emojiChar at the start of the current selection without replacing any selected
        /// text, then puts the caret just after it. For example, "hi there" with SelectionStart 2
        /// and ":)" gives "hi:) there" with the caret at 4.
        /// </summary>
        private static void SetEmojiInTextBox(TextBox textBox, string emojiChar)
        {
            if (!string.IsNullOrEmpty(emojiChar))
            {
                int curIndex = textBox.SelectionStart;
                textBox.Text = textBox.Text.Insert(curIndex, emojiChar);
                textBox.CaretIndex = curIndex + emojiChar.Length;
            }

            // Focus returns to the text box even when emojiChar is empty, so the user can keep
            // typing.
            System.Windows.Input.Keyboard.Focus(textBox);
        }
        /// <summary>
        /// Clicking the connection-status grid opens the security level information window through
        /// MainFrameControl.
        /// </summary>
        private void WebSocketGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainFrameControl.OpenSecurityLevelInfoWindow();
        }

        /// <summary>
        /// These hover handlers pass through to menuActions, which applies the enter and leave
        /// effects for each menu item; they do nothing while menuActions is null.
        /// </summary>
        private void _mnuCreateGroupConversation_MouseEnter(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions._mnuCreateGroupConversation_MouseEnter();
            }
        }

        private void _mnuCreateGroupConversation_MouseLeave(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions._mnuCreateGroupConversation_MouseLeave();
            }
        }
      
       
        private void _mnuCopyChat_MouseEnter(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions._mnuCopyChat_MouseEnter();
            }
        }
        private void _mnuCopyChat_MouseLeave(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions._mnuCopyChat_MouseLeave();
            }
        }
        private void mnuCopyChat_MouseEnter(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.mnuCopyChat_MouseEnter();
            }


        }

        private void mnuCopyChat_MouseLeave(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.mnuCopyChat_MouseLeave();
            }
        }

        private void mnuDeleteConv_MouseEnter(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.mnuDeleteConv_MouseEnter();
            }

            
        }

        private void mnuDeleteConv_MouseLeave(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.mnuDeleteConv_MouseLeave();
            }

            
        }
        private void _mnuRefreshChat_MouseEnter(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions._mnuRefreshChat_MouseEnter();
            }

        }
        private void _mnuRefreshChat_MouseLeave(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions._mnuRefreshChat_MouseLeave();
            }

        }
        private void mnuRefreshChat_MouseEnter(object sender, MouseEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.mnuRefreshChat_MouseEnter();
            }
        }
    }
}
