/*
 * Runs the non-XAML behaviour of one ChatScreen tab, reading and changing controls and collections
 * that all live on the ChatScreen passed to the constructor. Bulk deletion is a chain:
 * MnuDeleteMessage opens selection mode, DeleteSelection confirms, and CheckAllDeleteMessage joins
 * the chosen ids and starts an STA thread for StartDeleteMessages, whose server reply is applied
 * on the UI thread through Dispatcher.Invoke. Colleague search runs SearchServiceCall on a
 * BackgroundWorker, binds results through SetSearchColleaguesList on the UI thread, then fetches
 * photos on another thread in RefreshImageThumbnail_Autocomplete. The remaining methods set typing
 * indicators, profile images, presence icons, send-box permissions, tab closing and old-message
 * trimming.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// This class is use to manage partial method of class , This class will have delegate method and its
    /// none UI method.
    /// </summary>
    public class Sub_ChatScreen
    {
        #region Constructor
        /// <summary>
        /// Constructor to initialize the chat screen.
        /// </summary>
        /// <param name="chatScreen"></param>
        public Sub_ChatScreen(ChatScreen chatScreen)
        {
            // Every method reaches the chat screen's controls, collections and helpers through
            // this one reference. It is assigned only here, so the null checks that many methods
            // make on chatScreen can only fail if null is passed to the constructor.
            this.chatScreen = chatScreen;
        }
        #endregion

        #region Delegate Methods

        #region UpdaterDelegate

        /// <summary>
        /// Delegate used to run UI updates on the dispatcher.
        /// </summary>
        private delegate void UpdaterDelegate();

        #endregion

        #region UpdateNotificationUIDelegate

        /// <summary>
        /// Delegate used to run notification UI actions asynchronously.
        /// </summary>
        public delegate void UpdateNotificationUIDelegate();

        #endregion
        #endregion

        #region Private Property

        /// <summary>
        /// Use to hold the reference of the ChatScreen.
        /// </summary>
        private ChatScreen chatScreen;

        #endregion

        /// <summary>
        /// Function use to check-in/check-off all the check boxes to be delete
        /// </summary>
        public void DeteleBulkSelectAll()
        {
            // Ticks the delete checkbox of each message control, but only when the select-all box
            // is exactly true. A null or false state leaves every control untouched. Items of
            // other types in ChatListBox, such as the date separators that removePreviousMessages
            // also handles, match none of the three branches and are skipped.
            try
            {
                bool? b = chatScreen.chkSelectAll.IsChecked;
                if (b == true)
                {
                    // The loop walks ChatListBox.Items directly, so only controls that are in the
                    // list at this moment are ticked; messages added later are not affected by
                    // this call.
                    foreach (var item in chatScreen.ChatListBox.Items)
                    {
                        if (item is UC_ChatReceiveMessageControl)
                        {
                            UC_ChatReceiveMessageControl userControl = (UC_ChatReceiveMessageControl)item;
                            // Each of the three message control types exposes its own
                            // CheckForDeleteCheck, so the type test has to come before the cast
                            // and the call.
                            userControl.CheckForDeleteCheck();
                        }
                        else if (item is UC_ChatSendMessageControl)
                        {
                            UC_ChatSendMessageControl userControl = (UC_ChatSendMessageControl)item;
                            userControl.CheckForDeleteCheck();
                        }
                        else if (item is UC_ChatSystemMessageControl)
                        {
                            UC_ChatSystemMessageControl userControl = (UC_ChatSystemMessageControl)item;
                            userControl.CheckForDeleteCheck();
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception is logged and swallowed, so controls ticked before the failure
                // stay ticked and the caller gets no sign that the loop stopped early.
                SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs DeteleBulkSelectAll :: " + Ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// Function use to check-off all the check boxes when uncheck from select all
        /// </summary>
        public void DeteleBulkUnSelectAll()
        {
            try
            {

                // The delete counter is cleared before the checkbox is even read, so it drops to
                // zero even when the box is null or true and no control is unticked.
                chatScreen.DeleteMessgaeCount = 0;

                bool? b = chatScreen.chkSelectAll.IsChecked;
                // Trace of the two tests: IsChecked false passes both and unticks every control;
                // null passes this test, because GetValueOrDefault turns null into false, but then
                // fails the b == false test below; true fails here and nothing else happens.
                if (!b.GetValueOrDefault())
                {
                    if (b == false)
                    {
                        foreach (var item in chatScreen.ChatListBox.Items)
                        {
                            if (item is UC_ChatReceiveMessageControl)
                            {
                                UC_ChatReceiveMessageControl userControl = (UC_ChatReceiveMessageControl)item;
                                // CheckForDeleteUncheck is the untick counterpart of the
                                // CheckForDeleteCheck call used by DeteleBulkSelectAll, applied to
                                // each of the three message control types.
                                userControl.CheckForDeleteUncheck();
                            }
                            else if (item is UC_ChatSendMessageControl)
                            {
                                UC_ChatSendMessageControl userControl = (UC_ChatSendMessageControl)item;
                                userControl.CheckForDeleteUncheck();
                            }
                            else if (item is UC_ChatSystemMessageControl)
                            {
                                UC_ChatSystemMessageControl userControl = (UC_ChatSystemMessageControl)item;
                                userControl.CheckForDeleteUncheck();
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs DeteleBulkUnSelectAll :: " + Ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// Function use to hide the delete selection header.
        /// </summary>
        public void CancelDeleteSelection()
        {
            try
            {

                // Leaves selection mode: the normal header comes back and the delete grid opened
                // by MnuDeleteMessage is collapsed. StartDeleteMessages and CheckMessageDelete
                // also call this after a server reply, always from inside a Dispatcher.Invoke,
                // because it touches controls and must run on the UI thread.
                chatScreen.gridHeader.Visibility = Visibility.Visible;
                chatScreen.gridDelete.Visibility = Visibility.Collapsed;
                // Unticking select-all here means a later MnuDeleteMessage will not re-tick every
                // message through DeteleBulkSelectAll.
                chatScreen.chkSelectAll.IsChecked = false;

                foreach (var item in chatScreen.ChatListBox.Items)
                {
                    if (item is UC_ChatReceiveMessageControl)
                    {
                        UC_ChatReceiveMessageControl userControl = (UC_ChatReceiveMessageControl)item;
                        // Each message's checkbox is both unticked and collapsed, so the next time
                        // selection mode opens it starts with nothing checked.
                        userControl.chkDelete.IsChecked = false;
                        userControl.chkDelete.Visibility = Visibility.Collapsed;
                    }
                    else if (item is UC_ChatSendMessageControl)
                    {
                        UC_ChatSendMessageControl userControl = (UC_ChatSendMessageControl)item;
                        userControl.chkDelete.IsChecked = false;
                        userControl.chkDelete.Visibility = Visibility.Collapsed;
                    }
                    else if (item is UC_ChatSystemMessageControl)
                    {
                        UC_ChatSystemMessageControl userControl = (UC_ChatSystemMessageControl)item;
                        // For the system message control the tick is cleared on chkboxDelete,
                        // while the collapse is applied to chkDelete.
                        userControl.chkboxDelete.IsChecked = false;
                        userControl.chkDelete.Visibility = Visibility.Collapsed;
                    }
                }
                // Resetting the counter and EnabledeleteMessage completes the exit from selection
                // mode. DeleteSelection reads the counter to choose the prompt wording, and
                // CheckAllDeleteMessage reads it to decide whether anything is sent at all.
                chatScreen.DeleteMessgaeCount = 0;
                chatScreen.EnabledeleteMessage = false;
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs CancelDeleteSelection :: " + Ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// Function use to delete the selected message if exist one or more.
        /// </summary>
        public void DeleteSelection()
        {
            try
            {
                // When the user's DeleteConfirmationMessagePreference is true, deletion starts at
                // once with no dialog; the Yes/No question is shown only when the preference is
                // false.
                if (DocUserConfig.document.DeleteConfirmationMessagePreference)
                {
                    CheckAllDeleteMessage();
                }
                else
                {
                    // The wording follows the selected count: more than one selected message gives
                    // the plural question, one or zero gives the singular. Both dialogs pass the
                    // same title, buttons and icon arguments and the tab window tabchatscreen.
                    if (chatScreen.deleteMessgaeCount > 1)
                    {
                        ConnectorHelper.ShowMessage("This will permanently delete the messages from the history. Are you sure you want to delete ?", "Office Chat", "YesNo", "Question", chatScreen.MainFrameControl.tabchatscreen, "", true, false, false);
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("This will permanently delete the message from the history. Are you sure you want to delete this message?", "Office Chat", "YesNo", "Question", chatScreen.MainFrameControl.tabchatscreen, "", true, false, false);
                    }

                    // The answer is read from ConnectorHelper.mstrResult after ShowMessage returns
                    // and compared in upper case, so any casing of yes proceeds. Any other answer
                    // ends the method with the selection mode still open and the checkboxes still
                    // ticked.
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        CheckAllDeleteMessage();
                    }
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs DeleteSelection :: " + Ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// Function use to delete the selected message if exist one or more.
        /// </summary>
        private void CheckAllDeleteMessage()
        {
            // Builds a comma-separated list of message ids from every control that reports one,
            // then hands it to a background thread. Nothing happens when DeleteMessgaeCount is
            // zero or less, or when no control returns an id. Example: controls returning 101,
            // string.Empty and 205, in list order, give ids = "101,205"; the control returning
            // string.Empty is skipped.
            string ids = string.Empty;
            if (chatScreen.DeleteMessgaeCount > 0)
            {
                for (int ichatlistscreenChild = 0; ichatlistscreenChild < chatScreen.ChatListBox.Items.Count; ichatlistscreenChild++)
                {
                    var item = chatScreen.ChatListBox.Items[ichatlistscreenChild];

                    if (item is UC_ChatReceiveMessageControl)
                    {
                        UC_ChatReceiveMessageControl userControl = (UC_ChatReceiveMessageControl)item;
                        string id = userControl.GetMsgIdforDelete();
                        if (id != string.Empty)
                        {
                            // The first id is stored bare and each later one is prefixed with a
                            // comma, so the list has no leading or trailing separator.
                            // StartDeleteMessages and CheckMessageDelete split it back on commas,
                            // so ids must not contain commas themselves.
                            if (ids == string.Empty)
                            {
                                ids = id;
                            }
                            else
                            {
                                ids = ids + "," + id;
                            }
                        }
                    }
                    else if (item is UC_ChatSendMessageControl)
                    {
                        UC_ChatSendMessageControl userControl = (UC_ChatSendMessageControl)item;
                        string id = userControl.GetMsgIdforDelete();
                        if (id != string.Empty)
                        {
                            if (ids == string.Empty)
                            {
                                ids = id;
                            }
                            else
                            {
                                ids = ids + "," + id;
                            }
                        }
                    }
                    else if (item is UC_ChatSystemMessageControl)
                    {
                        UC_ChatSystemMessageControl userControl = (UC_ChatSystemMessageControl)item;
                        string id = userControl.GetMsgIdforDelete();
                        if (id != string.Empty)
                        {
                            if (ids == string.Empty)
                            {
                                ids = id;
                            }
                            else
                            {
                                ids = ids + "," + id;
                            }
                        }
                    }
                }
                if (ids != string.Empty)
                {
                    // The delete and cancel buttons are hidden and the progress bar shown before
                    // the thread starts, so those buttons are not available while the request is
                    // running. StartDeleteMessages hides the progress bar again in its finally
                    // block.
                    chatScreen.btnDeleteSelction.Visibility = Visibility.Collapsed;
                    chatScreen.btnCancelSelection.Visibility = Visibility.Collapsed;
                    chatScreen.ProgressBarDelete.Visibility = Visibility.Visible;

                    // The server call runs on its own thread so the UI thread stays responsive.
                    // SetApartmentState must be called before Start, which is why it sits between
                    // construction and Start. The lambda captures the finished ids string.
                    ThreadStart objThead = new ThreadStart(() => StartDeleteMessages(ids));
                    Thread thrAPIFetchDetails = new Thread(objThead);
                    thrAPIFetchDetails.SetApartmentState(System.Threading.ApartmentState.STA);
                    thrAPIFetchDetails.Start();
                }
            }
        }
        /// <summary>
        /// Function use to delete all message by their ids
        /// </summary>
        /// <param name="ids"></param>
        private void StartDeleteMessages(string ids)
        {
            try
            {
                // Runs on the worker thread started by CheckAllDeleteMessage. It sends the ids for
                // the current conversation to the server, turns the JSON reply into a DataSet and
                // picks an outcome by the tables it contains: Success, error, messages, or none.
                // Every UI change goes through chatScreen.Dispatcher.Invoke, which blocks this
                // thread until the UI thread has run the delegate.
                FenroDorJsonConnector objJsonRandAConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                // DeleteChatMessages receives the comma-separated ids together with this
                // conversation's id, so every id in the list is taken as belonging to the open
                // conversation.
                string DeleteJSON = objJsonRandAConnector.DeleteChatMessages(ids, chatScreen.conversation.id);
                // When GetDataSetFromJSON gives null, the else branch below sets the generic
                // "unable to delete" text, which is then shown in the banner.
                DataSet dt = objJsonRandAConnector.GetDataSetFromJSON(DeleteJSON);
                string SuccessorErrormsg = string.Empty;
                if (dt != null)
                {
                    // A Success table means the delete went through: the lambda splits ids back
                    // into single ids, removes their controls with DeleteMsgById and closes
                    // selection mode. SuccessorErrormsg stays string.Empty on this path, so no
                    // banner is shown afterwards.
                    if (dt.Tables.Contains("Success"))
                    {
                        chatScreen.Dispatcher.Invoke(new UpdaterDelegate(() =>
                        {
                            try
                            {
                                //success
                                string[] str = ids.Split(',');

                                DeleteMsgById(str);
                                CancelDeleteSelection();
                            }
                            catch (Exception ex)
                            {
                                SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs  StartDeleteMessages Ex_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                            }
                        }));
                    }
                    else
                    {
                        // An error table carries new chat settings, applied by NewSettings on the
                        // UI thread; without one, the generic failure text is set. If the same
                        // reply also has a messages table, the text is then replaced by the result
                        // of CheckMessageDelete, which may be string.Empty.
                        if (dt.Tables.Contains("error"))
                        {
                            chatScreen.Dispatcher.Invoke(new UpdaterDelegate(() =>
                            {
                                try
                                {
                                    NewSettings(dt);
                                }
                                catch (Exception ex)
                                {
                                    SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs  StartDeleteMessages Ex1_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                                }
                            }));
                        }
                        else
                        {
                            SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";
                        }
                        if (dt.Tables.Contains("messages"))
                        {
                            // CheckMessageDelete is called here on the worker thread; it makes its
                            // own Dispatcher.Invoke calls for the UI work and returns only the
                            // reason text to show.
                            SuccessorErrormsg = CheckMessageDelete(dt, ids);

                        }
                    }
                }
                else
                {
                    SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";
                }

                // Runs for every outcome. A non-empty SuccessorErrormsg is written to
                // txtChatMessage, gridChatMessage is shown and ChatMessageGridHideTimer is
                // started; with an empty message nothing on screen changes.
                chatScreen.Dispatcher.Invoke(new UpdaterDelegate(() =>
                {
                    try
                    {
                        if (SuccessorErrormsg != string.Empty)
                        {
                            chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                            chatScreen.txtChatMessage.Text = SuccessorErrormsg;
                            //start timer to hide
                            chatScreen.ChatMessageGridHideTimer.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs  StartDeleteMessages Ex2_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                    }
                }));

            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs StartDeleteMessages :: " + Ex.Message, LoggingLevel.BasicInfo, null);
            }
            finally
            {
                // The finally block hides the progress bar on every path, including after an
                // exception above, so the screen does not remain in its busy state when the
                // request fails.
                chatScreen.Dispatcher.Invoke(new UpdaterDelegate(() =>
                {
                    try
                    {
                        chatScreen.ProgressBarDelete.Visibility = Visibility.Collapsed;
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs  StartDeleteMessages Ex3_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                    }
                }));

            }
        }
        /// <summary>
        /// USed to check error messages
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="ids"></param>
        /// <returns>return Removed error message if exist else empty</returns>
        private string CheckMessageDelete(DataSet dt, string ids)
        {
            //CHECK MESSAGES
            string[] str = ids.Split(',');
            // Starts with every requested id in strList and strikes out each id the server marks
            // with reason YNA, compared in upper case; the ids left in strList are the ones
            // removed from view. Example: ids "11,12,13" and one row with id 12 and reason YNA
            // leave strList = 11, 13 and set reason to the "some of these messages" text.
            List<string> strList = new List<string>(str);

            string reason = string.Empty;
            try
            {
                DataTable messageTable = dt.Tables["messages"];
                // With an empty messages table nothing is removed from view, no UI call is made,
                // and the method returns string.Empty.
                if (messageTable.Rows.Count > 0)
                {
                    foreach (DataRow item in messageTable.Rows)
                    {
                        string id = item["id"].ToString();
                        string reason1 = item["reason"].ToString();

                        if (reason1.ToUpper().Equals("YNA"))
                        {
                            reason = "You are not authorized to delete some of these messages";
                            strList.Remove(id);
                        }
                    }

                    // Both steps run through Dispatcher.Invoke because this method is called from
                    // the worker thread in StartDeleteMessages. Since Invoke waits for the UI
                    // thread, the reason set inside the second lambda is already in place when the
                    // return statement runs.
                    chatScreen.Dispatcher.Invoke(new UpdaterDelegate(() => DeleteMsgById(strList.ToArray())));
                    chatScreen.Dispatcher.Invoke(new UpdaterDelegate(() =>
                    {
                        try
                        {
                            // Equal counts mean no id was struck out; in the example above, that
                            // is 3 against 3 when no row has YNA. Then reason becomes the "these
                            // messages" text, selection mode is closed and CheckSettings refreshes
                            // the delete menu items. With any id struck out, selection mode is
                            // closed and reopened through MnuDeleteMessage.
                            if (str.Length == strList.Count)
                            {
                                reason = "You are not authorized to delete these messages";
                                CancelDeleteSelection();
                                CheckSettings();
                            }
                            else
                            {
                                CancelDeleteSelection();
                                MnuDeleteMessage();
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs  CheckMessageDelete Ex_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                        }
                    }));
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs CheckMessageDelete :: " + Ex.Message, LoggingLevel.BasicInfo, null);
            }
            return reason;
        }
        /// <summary>
        /// Used to check Setting
        /// </summary>
        private void CheckSettings()
        {
            try
            {
                // Sets the two delete menu items from the chat screen's own setting checks:
                // mnuDeleteMessage follows CheckDeleteMenuGroupSetting and _mnuDeleteMessage
                // follows CheckDeleteMenuChatSetting, each collapsed when its check returns true.
                // MnuDeleteMessage later reads these visibilities to decide whether selection mode
                // may open.
                if (chatScreen.CheckDeleteMenuGroupSetting())
                {
                    chatScreen.mnuDeleteMessage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    chatScreen.mnuDeleteMessage.Visibility = Visibility.Visible;
                }
                if (chatScreen.CheckDeleteMenuChatSetting())
                {
                    chatScreen._mnuDeleteMessage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    chatScreen._mnuDeleteMessage.Visibility = Visibility.Visible;
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs CheckSettings :: " + Ex.Message, LoggingLevel.BasicInfo, null);
            }
        }
        /// <summary>
        /// Used to Delete Message by their id.
        /// </summary>
        /// <param name="str"></param>
        private void DeleteMsgById(string[] str)
        {
            try
            {
                // For each id, scans the whole ChatListBox and collapses and removes the message
                // controls whose GetMsgIdforDelete value equals it, so the work grows with ids
                // times list items. An empty array does nothing. Both callers run it inside
                // Dispatcher.Invoke, since it changes the list's Items.
                if (str.Length > 0)
                {
                    for (int j = 0; j < str.Length; j++)
                    {
                        string id = str[j];
                        for (int i = 0; i < chatScreen.ChatListBox.Items.Count; i++)
                        {
                            var item = chatScreen.ChatListBox.Items[i];

                            if (item is UC_ChatReceiveMessageControl)
                            {
                                UC_ChatReceiveMessageControl userControl = (UC_ChatReceiveMessageControl)item;
                                string msgid = userControl.GetMsgIdforDelete();
                                if (msgid == id)
                                {
                                    userControl.Visibility = Visibility.Collapsed;
                                    chatScreen.ChatListBox.Items.Remove(item);
                                }
                            }
                            else if (item is UC_ChatSendMessageControl)
                            {
                                UC_ChatSendMessageControl userControl = (UC_ChatSendMessageControl)item;
                                string msgid = userControl.GetMsgIdforDelete();
                                if (msgid == id)
                                {
                                    userControl.Visibility = Visibility.Collapsed;
                                    chatScreen.ChatListBox.Items.Remove(item);
                                }
                            }
                            else if (item is UC_ChatSystemMessageControl)
                            {
                                UC_ChatSystemMessageControl userControl = (UC_ChatSystemMessageControl)item;
                                string msgid = userControl.GetMsgIdforDelete();
                                if (msgid == id)
                                {
                                    userControl.Visibility = Visibility.Collapsed;
                                    chatScreen.ChatListBox.Items.Remove(item);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs DeleteMsgById :: " + Ex.Message, LoggingLevel.BasicInfo, null);
            }
        }
        /// <summary>
        /// This function is use to apply the new chat settings returned with a delete error.
        /// </summary>
        /// <param name="dt"></param>
        private void NewSettings(DataSet dt)
        {
            try
            {
                // Reads the new private and team chat settings from the first row of the error
                // table. A missing row or column throws, and the outer catch logs it with the
                // account left unchanged.
                string new_private_chat_setting = dt.Tables["error"].Rows[0]["private_chat_setting"].ToString();
                string new_team_chat_setting = dt.Tables["error"].Rows[0]["team_chat_setting"].ToString();
                string new_userType = chatScreen.MainFrameControl.CurrentSite.userType;
                // user_type is optional in the reply: when the column is absent, the current
                // site's user type is kept as the new value.
                if (dt.Tables["error"].Columns.Contains("user_type"))
                {
                    new_userType = dt.Tables["error"].Rows[0]["user_type"].ToString();
                }
                // The stored account document's values are passed back to objAccConfig.Add, except
                // that the private and team chat settings and the user type take the new values
                // and the cookie and session id come from Constants. When no document is stored,
                // nothing is saved.
                AccountConfiguration objAccConfig = new AccountConfiguration(false);
                AccountDocument m_document = objAccConfig.GetDocumentDetails();
                if (m_document != null)
                {
                    objAccConfig.Add(m_document.pstrName, m_document.pstrURL,
                        m_document.pstrUserID, m_document.pstrPassword, m_document.pstrDomain, m_document.pstrAuthenticationKey,
                        m_document.pintRank, m_document.pblnStatus, m_document.pblnisAD,
                        m_document.pblnIsInviteSetting, m_document.pblnemployeeInvitFlag,
                        m_document.pblnemployeeModeratorFlag, Constants.COOKIE,
                        m_document.pblnisFenroDorite, m_document.puserPhoto, m_document.pUserName, m_document.pUserPrimaryID,
                        Constants.SESSION_ID, m_document.ppushURL, m_document.EmailID, new_userType, m_document.domain_email_name,
                        m_document.domain_plan, m_document.domainenable_sync, m_document.has_default_photo, m_document.userenable_sync,
                         m_document.psecondaryPushUrl, m_document.lastSuccessPushURL, m_document.ISPremiumAccount, m_document.pstrUsersDomainURLS,
                         new_private_chat_setting, new_team_chat_setting,
                         m_document.domain_enable_messages, m_document.domain_enable_poll,
                         m_document.domain_enable_question, m_document.enable_status_update, m_document.profile_label_singular, m_document.profile_label_plural, m_document.msg_settings, m_document.huddle_enabled,
                         m_document.storage_location, m_document.user_logged_into_box, m_document.user_date_format, m_document.user_time_format, m_document.DomainStarttrial, m_document.DomainEndtrial);
                }
                // The document is read again after saving and turned into a new CurrentSite
                // through GetSite, and userType is then set on that site explicitly, so the rest
                // of the screen works from the updated values.
                m_document = objAccConfig.GetDocumentDetails();
                chatScreen.MainFrameControl.CurrentSite = chatScreen.MainFrameControl.GetSite(m_document);
                chatScreen.MainFrameControl.CurrentSite.userType = new_userType;
                try
                {
                    // CheckMenu is rerun for this conversation with the updated site. If the
                    // server listed as many messages as were selected, the normal header replaces
                    // the delete grid. dt.Tables["messages"] gives null when there is no such
                    // table, so that comparison is then skipped.
                    chatScreen.CheckMenu(chatScreen.conversation, chatScreen.MainFrameControl);
                    if (dt != null)
                    {
                        //check Message
                        DataTable messageTable = dt.Tables["messages"];
                        if (messageTable != null)
                        {
                            if (messageTable.Rows.Count == chatScreen.deleteMessgaeCount)
                            {
                                chatScreen.gridHeader.Visibility = Visibility.Visible;
                                chatScreen.gridDelete.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
                catch (Exception Ex)
                {
                    SeldaTra.Helper.WriteToLogFile("ChatScreen.NewSettings 1():- " + Ex.Message, LoggingLevel.BasicInfo, null);
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.NewSettings():- " + Ex.Message, LoggingLevel.BasicInfo, null);
            }
        }


        /// <summary>
        /// Function use to show the header of the chat screen delete offer i.e. delete selection, select all and cancel. 
        /// </summary>
        public void MnuDeleteMessage()
        {
            try
            {

                // Selection mode opens only if the delete menu item for this conversation type is
                // visible: mnuDeleteMessage for groupchat and huddle, _mnuDeleteMessage for chat;
                // CheckSettings sets both. Any other conversation type leaves
                // isDeleteMessageAllowed true.
                bool isDeleteMessageAllowed = true;
                if (chatScreen.conversation.type == "groupchat" || chatScreen.conversation.type == "huddle")
                {
                    if (chatScreen.mnuDeleteMessage.Visibility != Visibility.Visible)
                    {
                        isDeleteMessageAllowed = false;
                    }
                }
                else if (chatScreen.conversation.type == "chat")
                {
                    if (chatScreen._mnuDeleteMessage.Visibility != Visibility.Visible)
                    {
                        isDeleteMessageAllowed = false;
                    }
                }
                if (isDeleteMessageAllowed)
                {
                    // Swaps the header for the delete grid and resets it from any earlier busy
                    // state: progress bar hidden, delete and cancel buttons shown again, as
                    // CheckAllDeleteMessage had hidden them.
                    chatScreen.gridHeader.Visibility = Visibility.Collapsed;
                    chatScreen.gridDelete.Visibility = Visibility.Visible;
                    chatScreen.ProgressBarDelete.Visibility = Visibility.Collapsed;
                    chatScreen.btnDeleteSelction.Visibility = Visibility.Visible;
                    chatScreen.btnCancelSelection.Visibility = Visibility.Visible;

                    chatScreen.EnabledeleteMessage = true;
                    foreach (var item in chatScreen.ChatListBox.Items)
                    {
                        if (item is UC_ChatReceiveMessageControl)
                        {
                            UC_ChatReceiveMessageControl userControl = (UC_ChatReceiveMessageControl)item;
                            // Each message control gets CheckForDelete; date separators and other
                            // item types are left alone.
                            userControl.CheckForDelete();
                        }
                        else if (item is UC_ChatSendMessageControl)
                        {
                            UC_ChatSendMessageControl userControl = (UC_ChatSendMessageControl)item;
                            userControl.CheckForDelete();
                        }
                        else if (item is UC_ChatSystemMessageControl)
                        {
                            UC_ChatSystemMessageControl userControl = (UC_ChatSystemMessageControl)item;
                            userControl.CheckForDelete();
                        }
                    }

                    // When select-all is still ticked, every message is re-ticked at once through
                    // DeteleBulkSelectAll, so the tick state of the controls matches the
                    // select-all box.
                    if (chatScreen.chkSelectAll.IsChecked == true)
                    {
                        DeteleBulkSelectAll();
                    }
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("Sub_ChatScreen.cs MnuDeleteMessage :: " + Ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// This function is use to update the UI when add in another team function called from another chat screen or 
        /// since it is master list combobox item.
        /// </summary>
        /// <param name="Teamselecteditem"></param>
        /// <param name="pconversation"></param>
        internal void AddTeamControl(ChatScreen.TeamOrFollowersList Teamselecteditem, ConversationData pconversation)
        {
            try
            {
                // Adds one chosen person as a ComposeTeamControl to colleagueListBox. With a null
                // item, the person is looked up from pconversation through
                // chatScreen.getTeamControlFromTeamMemberList; if that also yields null, nothing
                // is added and nothing else changes.
                if (chatScreen != null)
                {
                    if (Teamselecteditem == null)
                    {
                        Teamselecteditem = chatScreen.getTeamControlFromTeamMemberList(pconversation);
                    }
                    if (Teamselecteditem != null)
                    {
                        ComposeTeamControl composeTeam = new ComposeTeamControl();
                        // When the person has only a default photo, the image grid is swapped for
                        // a placeholder whose colour resource is chosen by Helper.getSumOfDigits
                        // of the ID; a result of 7 selects the resource named
                        // profilePlaceHolderGridColor7.
                        if (Teamselecteditem.hasDefaultPhoto.ToUpper() == "TRUE")
                        {
                            composeTeam.gridProfileImage.Visibility = Visibility.Collapsed;
                            composeTeam.gridProfilePlaceHolder.Visibility = Visibility.Visible;
                            long psumofdigits = Helper.getSumOfDigits(Teamselecteditem.ID);
                            // FindResource throws when no resource has the built key, and the
                            // outer catch then logs it before the control is inserted.
                            composeTeam.gridProfilePlaceHolder.Background = (SolidColorBrush)chatScreen.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(psumofdigits));
                            composeTeam.profilePlaceHolderName.Text = Teamselecteditem.profileName;

                        }
                        composeTeam.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        composeTeam.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        composeTeam.DataContext = Teamselecteditem;
                        // Clicking the control's close grid is routed to
                        // chatScreen.imgClose_MouseLeftButtonUp.
                        composeTeam.imgCloseGrid.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(chatScreen.imgClose_MouseLeftButtonUp);
                        // Inserting at Count - 1 places the new control just before the list's
                        // last item, so that item always stays last; with one item in the list,
                        // the new control goes to index 0.
                        chatScreen.colleagueListBox.Items.Insert(chatScreen.colleagueListBox.Items.Count - 1, composeTeam);

                        // CheckCanGroupCreate is run right after the insert so the send box
                        // reflects the new item count.
                        CheckCanGroupCreate(chatScreen.colleagueListBox);

                        chatScreen.ShowTeamChatTooltipPopup(composeTeam);
                        // The person is removed from teamMembers so the search box no longer
                        // offers them. Setting ItemsSource to null before reassigning the same
                        // list makes ColleagueSearch rebind to the changed contents.
                        chatScreen.teamMembers.Remove(Teamselecteditem);
                        chatScreen.ColleagueSearch.Text = "";
                        chatScreen.ColleagueSearch.ItemsSource = null;
                        chatScreen.ColleagueSearch.ItemsSource = chatScreen.teamMembers;
                        if (Teamselecteditem.MenuItem != null)
                        {
                            Teamselecteditem.MenuItem.Style = (Style)chatScreen.FindResource("SimpleMenuItem");
                        }
                        // For a one-to-one chat, the close grid in the new header is made visible
                        // once a person has been added.
                        if (chatScreen.newHeadercloseGrid.Visibility == System.Windows.Visibility.Collapsed && chatScreen.conversation.type == "chat")
                        {
                            chatScreen.newHeadercloseGrid.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs AddTeamControl :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// This function is use to check alloedd to send or not when add in another team
        /// </summary>
        public void CheckCanGroupCreate(ListBox listBox)
        {
            try
            {
                // More than two items in the list, with CanCreateGroup false, blocks sending for
                // any user whose user type is not S (compared in upper case):
                // DisbaleSendBox(false) shows gridGroupCreate instead of the send box. Example:
                // three items with CanCreateGroup false disable sending for such a user; two items
                // always re-enable it.
                if (listBox.Items.Count > 2 && !SeldaTra.DocUserConfig.document.CanCreateGroup)
                {
                    if (chatScreen.MainFrameControl.CurrentSite.userType.ToUpper() != "S")
                    {
                        DisbaleSendBox(false);
                    }
                    else
                    {
                        EnableSendBox();
                    }
                }
                else
                {
                    EnableSendBox();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs AddTeamControl :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// This function is use to create control when enter key or muliple select using semicolon is used from
        /// combobox control.
        /// </summary>
        internal void CreateControl(string pemailIDs)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Takes addresses from pemailIDs when it is not null, otherwise from the
                    // search box text, and splits them on semicolons and commas. Two addresses
                    // separated by a semicolon give two entries; pieces that fail
                    // Helper.IsEmailaddressValid are skipped without a message.
                    string emailIds = chatScreen.ColleagueSearch.Text.Trim();
                    if (pemailIDs != null)
                    {
                        emailIds = pemailIDs.Trim();
                    }
                    string[] emailIDs = emailIds.Split(new char[] { ';', ',' });
                    foreach (string item in emailIDs)
                    {
                        if (Helper.IsEmailaddressValid(item))
                        {
                            try
                            {
                                // Both ID and Name hold the typed address and Conversation_ID is
                                // empty. The entry is set to show its image grid rather than a
                                // placeholder, with the first colour in
                                // Helper.ProfilePlaceHolderGridColor as its border colour.
                                ChatScreen.TeamOrFollowersList Teamselecteditem = new ChatScreen.TeamOrFollowersList();
                                Teamselecteditem.ID = item;
                                Teamselecteditem.Name = item;
                                Teamselecteditem.Conversation_ID = string.Empty;

                                Teamselecteditem.ImageFilePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";

                                Teamselecteditem.hasDefaultPhoto = "false";
                                Teamselecteditem.gridProfileImageVisibility = "Visible";
                                Teamselecteditem.gridProfilePlaceHolderVisibility = "Collapsed";
                                Teamselecteditem.profileName = string.Empty;
                                Teamselecteditem.borderPlaceHolderColor = Helper.ProfilePlaceHolderGridColor[0];
                                try
                                {
                                    Teamselecteditem.Imagebitmap = new BitmapImage(new Uri(Teamselecteditem.ImageFilePath));
                                }
                                catch (Exception)
                                {
                                    Teamselecteditem.Imagebitmap = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                                }
                                // The entry is added to teamMembers and then passed to
                                // chatScreen.AddTeamControl, which receives null for the
                                // conversation.
                                chatScreen.teamMembers.Add(Teamselecteditem);
                                chatScreen.AddTeamControl(Teamselecteditem, null);
                            }
                            catch (Exception Ex)
                            {
                                // A failure on one address is logged and the loop goes on with the
                                // next one.
                                SeldaTra.Helper.WriteToLogFile("TeamSearch_KeyUp Ex_" + Ex.Message, LoggingLevel.BasicInfo, null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs CreateControl :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// This function is use to get add member privlege.
        /// </summary>
        internal void GetAddMemberSetting()
        {
            try
            {
                // Fetches this conversation's member settings from the server and copies them onto
                // the chat screen: IM permission, whether other members may invite, the team admin
                // flag, member visibility and the chat message settings. The admin and view-member
                // values are also pushed to chatColleaguesListControl, keyed by conversation id,
                // when that control exists.
                if (chatScreen != null)
                {
                    FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                    string lobSettingJson = lobjConnector.GetMemberInviteSetting(chatScreen.conversation.id);
                    // An empty reply skips every setting and SetMemberMenuItem; only the
                    // createGroupWindow refresh at the end still runs.
                    if (lobSettingJson != string.Empty)
                    {
                        DataSet ldsMemberSettingSet = lobjConnector.GetDataSetFromJSON(lobSettingJson);
                        // Only row 0 of the conversation table is read. With an empty table,
                        // CheckImPermission logs its own failure, then the other_member_invite
                        // read throws and the outer catch logs it, skipping the rest of the
                        // method, including UpdateData.
                        if (ldsMemberSettingSet.Tables["conversation"] != null)
                        {
                            DataTable dt = ldsMemberSettingSet.Tables["conversation"];
                            CheckImPermission(ldsMemberSettingSet);
                            chatScreen.AddMemeberToGroup = dt.Rows[0]["other_member_invite"].ToString();
                            // Only the text TRUE, in any case, sets IsTeamAdmin; a missing
                            // is_team_admin column or any other value clears it.
                            if (dt.Rows[0].Table.Columns.Contains("is_team_admin") && dt.Rows[0]["is_team_admin"].ToString().ToUpper().Equals("TRUE"))
                            {
                                chatScreen.IsTeamAdmin = true;
                                if (chatScreen.MainFrameControl.chatColleaguesListControl != null)
                                {
                                    chatScreen.MainFrameControl.chatColleaguesListControl.SetAdminValue(chatScreen.conversation.id, chatScreen.IsTeamAdmin);
                                }
                            }
                            else
                            {
                                chatScreen.IsTeamAdmin = false;
                                if (chatScreen.MainFrameControl.chatColleaguesListControl != null)
                                {
                                    chatScreen.MainFrameControl.chatColleaguesListControl.SetAdminValue(chatScreen.conversation.id, chatScreen.IsTeamAdmin);
                                }
                            }
                            if (dt.Rows[0].Table.Columns.Contains("can_view_member"))
                            {
                                // can_view_member is copied only when the column exists; otherwise
                                // CanViewMember keeps whatever value it held before.
                                chatScreen.CanViewMember = dt.Rows[0]["can_view_member"].ToString();
                                if (chatScreen.MainFrameControl.chatColleaguesListControl != null)
                                {
                                    chatScreen.MainFrameControl.chatColleaguesListControl.SetCanViewMember(chatScreen.conversation.id, chatScreen.CanViewMember);
                                }
                            }
                            // The private and team chat settings are forwarded to the tab window
                            // only when both columns exist and MainFrameControl and tabchatscreen
                            // are available.
                            if (dt.Rows[0].Table.Columns.Contains("private_chat_setting") && dt.Rows[0].Table.Columns.Contains("team_chat_setting") && chatScreen.MainFrameControl != null && chatScreen.MainFrameControl.tabchatscreen != null)
                            {
                                chatScreen.MainFrameControl.tabchatscreen.ChatMessageSettingChange(dt.Rows[0]["private_chat_setting"].ToString(), dt.Rows[0]["team_chat_setting"].ToString());
                            }
                            // For the conversation's creator, other_member_invite decides the
                            // menu: Y, in any case, shows Add Members; anything else hides it and
                            // the add-member grid, while the delete-conversation item is visible
                            // either way. Anyone else, and the case with no conversation table,
                            // gets the delete item hidden.
                            if (chatScreen.MainFrameControl.CurrentSite != null && chatScreen.conversation.creator_id == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                            {
                                if (chatScreen.AddMemeberToGroup.ToUpper() == "Y")
                                {
                                    // These menu changes are queued with BeginInvoke rather than
                                    // made inline, so they run later on the UI thread and may take
                                    // effect after the rest of this method has finished.
                                    chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                  {
                                      try
                                      {
                                          chatScreen.mnuAddMembers.Visibility = Visibility.Visible;
                                          chatScreen.mnuDeleteConv.Visibility = Visibility.Visible;
                                          chatScreen.mnuFourthSeparator.Visibility = Visibility.Visible;
                                      }
                                      catch (Exception ex)
                                      {
                                          Helper.WriteToLogFile("Sub_ChatScreen.cs  GetAddMemberSetting Ex_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                                      }
                                  }));
                                }
                                else
                                {
                                    chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        try
                                        {
                                            chatScreen.gridAddMemberToTeam.Visibility = Visibility.Collapsed;
                                            chatScreen.mnuAddMembers.Visibility = Visibility.Collapsed;
                                            chatScreen.mnuDeleteConv.Visibility = Visibility.Visible;
                                            chatScreen.mnuFourthSeparator.Visibility = Visibility.Visible;
                                        }
                                        catch (Exception ex)
                                        {
                                            Helper.WriteToLogFile("Sub_ChatScreen.cs  GetAddMemberSetting Ex1_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                                        }
                                    }));
                                }
                            }
                            else
                            {
                                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                  {
                                      try
                                      {
                                          chatScreen.mnuDeleteConv.Visibility = Visibility.Collapsed;
                                      }
                                      catch (Exception ex)
                                      {
                                          Helper.WriteToLogFile("Sub_ChatScreen.cs  GetAddMemberSetting Ex2_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                                      }
                                  }));
                            }
                        }
                        else
                        {
                            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                              {
                                  try
                                  {
                                      chatScreen.mnuDeleteConv.Visibility = Visibility.Collapsed;
                                  }
                                  catch (Exception ex)
                                  {
                                      Helper.WriteToLogFile("Sub_ChatScreen.cs  GetAddMemberSetting Ex3_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                                  }
                              }));
                        }
                        // SetMemberMenuItem(true) runs whenever the reply was non-empty, whether
                        // or not it contained a conversation table.
                        chatScreen.SetMemberMenuItem(true);
                    }
                }
                // The create-group window, when one is open, refreshes after the settings above,
                // even when the server returned nothing.
                if (chatScreen.createGroupWindow != null)
                {
                    chatScreen.createGroupWindow.UpdateData();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs GetAddMemberSetting :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// Use to CheckImPermission
        /// </summary>
        /// <param name="ldsInboxDataSet"></param>
        private void CheckImPermission(DataSet ldsInboxDataSet)
        {
            try
            {
                // Reads im_permission from the first conversation row and may replace the send box
                // with a notice. S blocks every user whose user type is not S; G blocks the same
                // users unless they created the conversation; any other value changes nothing.
                // Both comparisons use upper case.
                DataTable dt = ldsInboxDataSet.Tables["conversation"];
                if (dt.Columns.Contains("im_permission"))
                {
                    chatScreen.IMPermission = dt.Rows[0]["im_permission"].ToString();
                    // The check is queued with BeginInvoke, so it reads chatScreen.IMPermission at
                    // the time the UI thread runs it, not necessarily the value just assigned
                    // here.
                    if (chatScreen.IMPermission != null)
                    {
                        chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                          {
                              try
                              {
                                  if (chatScreen.IMPermission.ToUpper() == "S")
                                  {
                                      if (chatScreen.MainFrameControl.CurrentSite.userType.ToUpper() != "S")
                                      {
                                          DisbaleSendBox();
                                          chatScreen.txtHelpSendBox.Text = "Only domain admins can send IM in this group.";
                                      }
                                  }
                                  else if (chatScreen.IMPermission.ToUpper() == "G")
                                  {
                                      if (chatScreen.MainFrameControl.CurrentSite.userType.ToUpper() != "S")
                                      {
                                          if (chatScreen.conversation.creator_id != chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                                          {
                                              DisbaleSendBox();
                                              chatScreen.txtHelpSendBox.Text = "Only domain and group admins can send IM in this group.";
                                          }
                                      }
                                  }
                              }
                              catch (Exception ex)
                              {
                                  Helper.WriteToLogFile("Sub_ChatScreen.cs CheckImPermission1 :: " + ex.Message, LoggingLevel.BasicInfo, null);
                              }
                          }));
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs CheckImPermission :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// Use to Enable SendBox
        /// </summary>
        private void EnableSendBox()
        {
            try
            {
                // Shows the send box and hides both the no-send notice and the group-create
                // notice; CheckCanGroupCreate calls it whenever sending is allowed.
                chatScreen.gridSendBox.Visibility = Visibility.Visible;
                chatScreen.gridNoSend.Visibility = Visibility.Collapsed;
                chatScreen.gridGroupCreate.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs EnableSendBox :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// Use to DisbaleSendBox
        /// </summary>
        private void DisbaleSendBox(bool canGroupCreate = true)
        {
            try
            {
                // With the default true it shows the no-send notice, whose text CheckImPermission
                // sets right after the call. With false, as CheckCanGroupCreate passes, the
                // group-create notice is shown in its place and the no-send notice stays
                // collapsed.
                chatScreen.gridSendBox.Visibility = Visibility.Collapsed;
                chatScreen.gridNoSend.Visibility = Visibility.Visible;
                if (!canGroupCreate)
                {
                    chatScreen.gridNoSend.Visibility = Visibility.Collapsed;
                    chatScreen.gridGroupCreate.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs DisbaleSendBox :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// To get the data row from the master chatColleagueList
        /// </summary>
        internal List<DataRow> GetDataRowfromMasterorColleaguesList()
        {
            // Looks up this conversation's rows in the colleague master list with a
            // DataTable.Select filter. Group chats and huddles match on conversation id and type;
            // if that finds nothing, the search is repeated with type groupchat. Other types match
            // on the other user's id. Returns null when chatScreen or the master list is null, or
            // after a logged exception.
            List<DataRow> ldrDataRowMasterList = null;
            try
            {
                if (chatScreen != null)
                {
                    if (chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                    {
                        if (chatScreen.conversation.type == "groupchat" || chatScreen.conversation.type == "huddle")
                        {
                            ldrDataRowMasterList = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + chatScreen.conversation.id + "' and chatconversation_type='" + chatScreen.conversation.type + "'").ToList();
                            if (ldrDataRowMasterList == null || (ldrDataRowMasterList != null && ldrDataRowMasterList.Count == 0))
                            {
                                ldrDataRowMasterList = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + chatScreen.conversation.id + "' and chatconversation_type='groupchat'").ToList();
                            }
                        }
                        else
                        {
                            ldrDataRowMasterList = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + chatScreen.conversation.userID + "' and chatconversation_type='" + chatScreen.conversation.type + "'").ToList();
                        }
                    }
                    return ldrDataRowMasterList;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs GetDataRowfromMasterorColleaguesList :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
            return ldrDataRowMasterList;
        }


        /// <summary>
        /// Function to get the TeamOrFollowersList item from the teamMember list based on conversation.userID
        /// </summary>
        /// <param name="pconversation">ConversationData Object</param>
        /// <returns>TeamOrFollowersList Object</returns>
        internal ChatScreen.TeamOrFollowersList getTeamControlFromTeamMemberList(ConversationData pconversation)
        {
            // Returns the teamMembers entry whose ID equals the conversation's userID, or builds
            // one from the server when none exists. A found entry is returned as it is; a built
            // entry is also added to teamMembers with its MenuItem, so the next call finds it in
            // the list.
            ChatScreen.TeamOrFollowersList selectedTeamControl = null;
            try
            {
                string selecteduserID = pconversation.userID;
                string conversationID = pconversation.id;
                bool hasTeamControlwithSameselecteduserID = false;

                for (int i = 0; i < chatScreen.teamMembers.Count; i++)
                {
                    selectedTeamControl = chatScreen.teamMembers[i];
                    if (selectedTeamControl.ID == selecteduserID)
                    {
                        hasTeamControlwithSameselecteduserID = true;
                        break;
                    }
                }
                // The scan above leaves selectedTeamControl pointing at the last entry it checked,
                // so it is reset to null here; otherwise a failed server lookup would return that
                // unrelated member.
                if (!hasTeamControlwithSameselecteduserID)
                {
                    selectedTeamControl = null;
                    FenroDorJsonConnector objJsonRandAConnector = null;
                    objJsonRandAConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                    // Asks the server for the user's details in the current domain; an empty reply
                    // or a reply without a user table leaves the result null.
                    string ActivityListJSON = objJsonRandAConnector.getUserInfo(chatScreen.MainFrameControl.domainID, selecteduserID);
                    if (ActivityListJSON != string.Empty)
                    {
                        System.Data.DataSet returndataSetFetching = objJsonRandAConnector.GetDataSetFromJSON(ActivityListJSON);
                        if (returndataSetFetching.Tables["user"] != null)
                        {

                            selectedTeamControl = new ChatScreen.TeamOrFollowersList();
                            // Only row 0 of the user table is used. NameandEmail joins name and
                            // email with a space, and Conversation_ID comes from the conversation
                            // passed in, not from the reply.
                            selectedTeamControl.ID = returndataSetFetching.Tables["user"].Rows[0]["id"].ToString();
                            selectedTeamControl.Name = returndataSetFetching.Tables["user"].Rows[0]["name"].ToString();
                            selectedTeamControl.NameandEmail = returndataSetFetching.Tables["user"].Rows[0]["name"].ToString() + " " + returndataSetFetching.Tables["user"].Rows[0]["email"].ToString();
                            selectedTeamControl.Conversation_ID = conversationID;
                            selectedTeamControl.ImageFilePath = returndataSetFetching.Tables["user"].Rows[0]["image_url"].ToString();

                            // A TRUE has_default_photo switches the entry to a placeholder: the
                            // border colour is indexed by Helper.getSumOfDigits of the ID, so a
                            // result of 4 takes ProfilePlaceHolderGridColor[4], and the
                            // placeholder text comes from Helper.GetUserNameForPlaceHolder. A
                            // missing column is treated as False.
                            if (returndataSetFetching.Tables["user"].Columns.Contains("has_default_photo"))
                            {
                                selectedTeamControl.hasDefaultPhoto = returndataSetFetching.Tables["user"].Rows[0]["has_default_photo"].ToString();
                                if (selectedTeamControl.hasDefaultPhoto.ToUpper() == "TRUE")
                                {
                                    selectedTeamControl.gridProfileImageVisibility = "Collapsed";
                                    selectedTeamControl.gridProfilePlaceHolderVisibility = "Visible";
                                    long psumofdigits = Helper.getSumOfDigits(selectedTeamControl.ID);
                                    selectedTeamControl.borderPlaceHolderColor = Helper.ProfilePlaceHolderGridColor[Convert.ToInt16(psumofdigits)];
                                    selectedTeamControl.profileName = Helper.GetUserNameForPlaceHolder(selectedTeamControl.Name, "chat");
                                }
                                else
                                {
                                    chatScreen.hideTeamMemberGridPlaceHolder(selectedTeamControl);
                                }
                            }
                            else
                            {
                                selectedTeamControl.hasDefaultPhoto = "False";
                                chatScreen.hideTeamMemberGridPlaceHolder(selectedTeamControl);
                            }
                            BitmapImage imagebitmap = null;
                            try
                            {
                                // If image_url cannot be turned into a Uri or loaded, the bundled
                                // default user picture is used instead.
                                selectedTeamControl.Imagebitmap = new BitmapImage(new Uri(selectedTeamControl.ImageFilePath));
                            }
                            catch (Exception)
                            {
                                selectedTeamControl.Imagebitmap = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                            }
                            selectedTeamControl.TeamType = pconversation.sub_type;
                            chatScreen.teamMembers.Add(selectedTeamControl);
                            MenuItem menuItem = new MenuItem();
                            menuItem.DataContext = selectedTeamControl;
                            menuItem.Header = selectedTeamControl.Name;
                            menuItem.Icon = new Image { Source = imagebitmap, Width = 30, Height = 30, Stretch = Stretch.UniformToFill };

                            // The menu style depends on the list size after the add: the bottom
                            // style when other members exist, the single style when this is the
                            // only one.
                            if (chatScreen.teamMembers.Count > 1)
                                menuItem.Style = (Style)chatScreen.FindResource("SimpleBottomMenuItem");
                            else
                                menuItem.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");

                            selectedTeamControl.MenuItem = menuItem;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs getTeamControlFromTeamMemberList :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
            return selectedTeamControl;
        }

        /// <summary>
        /// Function to close the conversation tab and release its data.
        /// </summary>
        /// <param name="sender">Object Sender</param>
        /// <param name="e">Mouse Event</param>
        internal void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Closes this conversation tab and frees its data. Unsent text first triggers
                // chatScreen.SendInactiveMessage; then the message count is reset, the
                // conversation is dropped from ChatManager.conversationList under a lock, chat
                // events are unsubscribed and the last receive time is saved.
                if (chatScreen != null)
                {
                    if (!string.IsNullOrEmpty(chatScreen.ChatTextBox.Text.Trim()))
                    {
                        chatScreen.SendInactiveMessage();
                    }
                    chatScreen.ResetmessageListCount();

                    bool lockTaken = false;
                    try
                    {
                        // Monitor.Enter with lockTaken means the Exit in the finally block runs
                        // only when the lock was really acquired. The entry is removed under both
                        // the conversation id and the user id.
                        Monitor.Enter(ChatManager.conversationList, ref lockTaken);
                        try
                        {
                            ChatManager.conversationList.Remove(chatScreen.conversation.id);
                            ChatManager.conversationList.Remove(chatScreen.conversation.userID);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("imgClose_MouseLeftButtonDown ex=Lock" + ex.Message, LoggingLevel.BasicInfo, null);
                        }

                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(ChatManager.conversationList);
                        }
                    }
                    chatScreen.UnSubscribeForChatEvents();
                    chatScreen.MainFrameControl.tabchatscreen.SaveLastReceveTime();
                    // With only one tab open, the whole tab window is closed; otherwise the
                    // selection moves one tab to the left, or stays at 0 when the first tab was
                    // selected.
                    if (chatScreen.MainFrameControl.tabchatscreen.ChatTabControl.Items.Count == 1)
                    {
                        chatScreen.MainFrameControl.tabchatscreen.Close();
                    }
                    else
                    {
                        int selectedTabIndex = chatScreen.MainFrameControl.tabchatscreen.ChatTabControl.SelectedIndex;

                        if (selectedTabIndex != 0)
                        {
                            chatScreen.MainFrameControl.tabchatscreen.ChatTabControl.SelectedIndex = selectedTabIndex - 1;
                        }
                        else
                        {
                            chatScreen.MainFrameControl.tabchatscreen.ChatTabControl.SelectedIndex = 0;
                        }
                        // The TabItem torn down is the one at the index that was selected before
                        // the move. Example: with three tabs and index 2 selected, the selection
                        // moves to 1 and the tab at index 2 is cleared and removed.
                        TabItem tabitem = chatScreen.MainFrameControl.tabchatscreen.ChatTabControl.Items[selectedTabIndex] as TabItem;

                        if (tabitem != null)
                        {
                            ChatScreen chatScreenObj = tabitem.Content as ChatScreen;

                            // MainFrame.SaveChatHistoryConfigfile runs before any of the screen's
                            // message lists are cleared.
                            MainFrame.SaveChatHistoryConfigfile();
                            // The screen's message list, message dictionary, member list and sent,
                            // received and attachment collections are all emptied, and its
                            // BWHyperRealtime reference dropped, before its conversation is set to
                            // null.
                            chatScreenObj.conversation.messageList.Clear();
                            chatScreenObj.gridAutoDeleteMessage.Visibility = Visibility.Collapsed;
                            chatScreenObj.conversation.messageListDictionary.Clear();
                            chatScreenObj.ChatListBox.Items.Clear();

                            // The repository copy is fetched before chatScreenObj.conversation is
                            // set to null, because the lookup needs its id; that copy's lists are
                            // then cleared and it is removed from ConversationRepository.
                            var _conversion = ConversationRepository.GetConversation(chatScreenObj.conversation.id);
                            if (chatScreenObj.conversation.members != null)
                            {
                                chatScreenObj.conversation.members.Clear();
                            }
                            chatScreenObj.sentMessages.Clear();
                            chatScreenObj.ReceiveMessages.Clear();
                            chatScreenObj.sentAttachmentMessages.Clear();
                            if (chatScreenObj.BWHyperRealtime != null)
                            {
                                chatScreenObj.BWHyperRealtime = null;
                            }
                            chatScreenObj.conversation = null;
                            if (_conversion != null)
                            {
                                _conversion.messageList.Clear();
                                _conversion.messageListDictionary.Clear();
                                if (_conversion.members != null)
                                {
                                    _conversion.members.Clear();
                                }
                                ConversationRepository.RemoveConversation(_conversion);
                            }

                            // After the tab is removed, the screen is disposed, the tab's content
                            // reference is cleared, and a full garbage collection is requested.
                            chatScreen.MainFrameControl.tabchatscreen.ChatTabControl.Items.Remove(tabitem);
                            chatScreenObj.Dispose();
                            tabitem.Content = null;
                            GC.Collect();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs getTeamControlFromTeamMemberList :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
        }

        /// <summary>
        /// Service to search the Colleague using searchText
        /// </summary>
        internal void SearchServiceCall(string SearchText, BackgroundWorker mobjBackgroundWorker)
        {
            try
            {
                // Runs the colleague search for SearchText on the caller's BackgroundWorker
                // thread. Cancellation is checked before the request, after it, and again inside
                // the UI delegate, so a search cancelled while waiting does not update the list.
                if (chatScreen != null && chatScreen.MainFrameControl != null && mobjBackgroundWorker != null && mobjBackgroundWorker.CancellationPending == false)
                {
                    // The connector is stored on chatScreen.lobjConnector, not in a local, because
                    // SetSearchColleaguesList parses the reply through that same field.
                    chatScreen.lobjConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                    string lstrFilesJSON = chatScreen.lobjConnector.getSearchColleaguesList(SearchText);
                    // When the reply contains an error table, it is checked for a suspended domain
                    // or deactivated user. In that case a UI step is queued that starts logout
                    // asynchronously through UpdateNotificationUIDelegate.BeginInvoke and produces
                    // the error text, and the method returns without binding results.
                    if (lstrFilesJSON != string.Empty && chatScreen.lobjConnector.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                    {
                        DataSet tempDataSet = chatScreen.lobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                        bool domainSuspended = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (domainSuspended)
                        {
                            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    Sub_ChatScreen.UpdateNotificationUIDelegate updater = chatScreen.MainFrameControl.footerUserControl.doLogout;
                                    updater.BeginInvoke(null, null);
                                    chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("Sub_ChatScreen.cs  SearchServiceCall Ex_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                                }
                            }));
                            return;
                        }
                    }
                    if (mobjBackgroundWorker != null && mobjBackgroundWorker.CancellationPending == false)
                    {
                        // Invoke waits for the UI thread, so this worker stays busy until
                        // SetSearchColleaguesList has finished binding the results.
                        chatScreen.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                if (mobjBackgroundWorker != null && mobjBackgroundWorker.CancellationPending == false)
                                {
                                    SetSearchColleaguesList(lstrFilesJSON);
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("Sub_ChatScreen.cs  SearchServiceCall Ex1_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                            }
                        }), DispatcherPriority.Normal);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs SearchServiceCall :: " + ex.Message, LoggingLevel.BasicInfo, null);
            }
        }


        /// <summary>
        /// This function is use to set serach colleguelist in ui and bind to chatcolleague control
        /// </summary>
        /// <param name="lstrFilesJSON"></param>
        public void SetSearchColleaguesList(string lstrFilesJSON)
        {
            try
            {
                DataRow dataRowOfColleaguesSearch, refresh_previewURL_dataRow;
                DataTable refresh_previewURL_SearchdataTable = null;
                DataTable chatSearchColleagueList = null;

                // Turns the search reply into rows shaped like the colleague master list. Users
                // already in the master list, compared by lower-case, trimmed id, are skipped.
                // Each new user gets two rows: one for display with the bundled default photo, and
                // one carrying the real image_url, later handed to
                // RefreshImageThumbnail_Autocomplete.
                if (lstrFilesJSON != string.Empty)
                {
                    DataSet ldsFilesDataSet = chatScreen.lobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                    if (ldsFilesDataSet.Tables["users"] != null && chatScreen.teamMembers != null)
                    {
                        refresh_previewURL_SearchdataTable = new DataTable();
                        refresh_previewURL_SearchdataTable = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clone();
                        chatSearchColleagueList = new DataTable();
                        chatSearchColleagueList = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clone();

                        DataTable ColleaguesTable = ldsFilesDataSet.Tables["users"];

                        // The master rows are loaded first when they are null, because the
                        // duplicate check below reads chatScreen.ldrDataRow_Masterlist.
                        if (chatScreen.ldrDataRow_Masterlist == null || chatScreen.ldrDataRow_Masterlist.Length < 0)
                        {
                            chatScreen.GetMasterListcontacts();
                        }
                        for (int i = 0; i < ColleaguesTable.Rows.Count; i++)
                        {
                            IEnumerable<DataRow> drResults = chatScreen.ldrDataRow_Masterlist.AsEnumerable().Where(n => n.Field<string>("chatColleagueID").ToLower() == ColleaguesTable.Rows[i]["id"].ToString().ToLower().Trim());
                            if (drResults.Count() <= 0)
                            {
                                dataRowOfColleaguesSearch = chatSearchColleagueList.NewRow();
                                refresh_previewURL_dataRow = refresh_previewURL_SearchdataTable.NewRow();

                                dataRowOfColleaguesSearch["chatColleagueID"] = ColleaguesTable.Rows[i]["id"];
                                refresh_previewURL_dataRow["chatColleagueID"] = ColleaguesTable.Rows[i]["id"];
                                dataRowOfColleaguesSearch["chatEmailID"] = ColleaguesTable.Rows[i]["email"];
                                string tempName = string.Empty;
                                if (ColleaguesTable.Rows[i]["name"] != null)
                                {
                                    string guest = "";
                                    // A user_type of G appends " (Guest)" to the display name,
                                    // while tempName keeps the plain name for
                                    // setImageOrProfilePlaceHolderRow.
                                    if (ColleaguesTable.Rows[i]["user_type"].ToString().ToUpper() == "G")
                                    {
                                        guest = " (Guest)";
                                    }
                                    else
                                    {
                                        guest = "";
                                    }
                                    // Names are URL-unescaped and then passed through
                                    // Helper.GetSpecialCharactersFromString, both for tempName and
                                    // for the display column.
                                    tempName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ColleaguesTable.Rows[i]["name"])));
                                    dataRowOfColleaguesSearch["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ColleaguesTable.Rows[i]["name"]))) + guest;
                                }

                                // setImageOrProfilePlaceHolderRow receives the users table, the
                                // new row, index i and the plain name. Right after it, chatPhoto
                                // is set to the bundled default picture, while the real URL goes
                                // to chatWebURL and to the refresh row.
                                chatScreen.MainFrameControl.chatColleaguesListControl.setImageOrProfilePlaceHolderRow(ColleaguesTable, dataRowOfColleaguesSearch, i, tempName, "chat");
                                dataRowOfColleaguesSearch["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                refresh_previewURL_dataRow["chatPhoto"] = ColleaguesTable.Rows[i]["image_url"];
                                dataRowOfColleaguesSearch["chatWebURL"] = ColleaguesTable.Rows[i]["image_url"];
                                dataRowOfColleaguesSearch["gridColleagueViewVisibility"] = "Visible";
                                dataRowOfColleaguesSearch["gridSameDomainColleaguesVisibility"] = "Collapsed";
                                dataRowOfColleaguesSearch["gridOtherDomainColleaguesVisibility"] = "Collapsed";
                                dataRowOfColleaguesSearch["chatPresence"] = ColleaguesTable.Rows[i]["presence_option_id"];
                                string presence_string = ColleaguesTable.Rows[i]["presence_string"].ToString();
                                dataRowOfColleaguesSearch["chatPresenceString"] = presence_string;

                                // The presence string, compared without case, picks the icon and
                                // codes: Online gives chatType 1 and presence type 1, Online On
                                // Mobile 1 and 4, Busy 1 and 2, Idle 1 and 3. Any other string
                                // shows the offline icon with chatType 0 and presence type 5.
                                if (presence_string.ToLower() == "Online".ToLower())
                                {
                                    dataRowOfColleaguesSearch["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_online.png";
                                    dataRowOfColleaguesSearch["chatType"] = 1;
                                    dataRowOfColleaguesSearch["chatPresenceType"] = 1;

                                }
                                else if (presence_string.ToLower() == "Online On Mobile".ToLower())
                                {
                                    dataRowOfColleaguesSearch["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_mobile.png";
                                    dataRowOfColleaguesSearch["chatType"] = 1;
                                    dataRowOfColleaguesSearch["chatPresenceType"] = 4;

                                }
                                else if (presence_string.ToLower() == "Busy".ToLower())
                                {
                                    dataRowOfColleaguesSearch["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_busy.png";
                                    dataRowOfColleaguesSearch["chatType"] = 1;
                                    dataRowOfColleaguesSearch["chatPresenceType"] = 2;
                                }
                                else if (presence_string.ToLower() == "Idle".ToLower())
                                {
                                    dataRowOfColleaguesSearch["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_idle.png";
                                    dataRowOfColleaguesSearch["chatType"] = 1;
                                    dataRowOfColleaguesSearch["chatPresenceType"] = 3;
                                }
                                else
                                {
                                    dataRowOfColleaguesSearch["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                                    dataRowOfColleaguesSearch["chatType"] = 0;
                                    dataRowOfColleaguesSearch["chatPresenceType"] = 5;
                                }
                                chatSearchColleagueList.Rows.Add(dataRowOfColleaguesSearch);
                                refresh_previewURL_SearchdataTable.Rows.Add(refresh_previewURL_dataRow);

                            }

                        }
                        if (chatSearchColleagueList != null)
                        {
                            // Invoke returns only after chatScreen.SetTeamMemberCombo has run with
                            // the new rows, so teamMembers is rebuilt before the search box is
                            // rebound below.
                            chatScreen.MainFrameControl.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                            {
                                try
                                {
                                    chatScreen.SetTeamMemberCombo(chatSearchColleagueList);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("Sub_ChatScreen.cs  SearchServiceCall Ex2_" + ex.Message, LoggingLevel.BasicInfo, null, false);
                                }
                            }));
                            chatScreen.ColleagueSearch.ItemsSource = null;
                            chatScreen.ColleagueSearch.ItemsSource = chatScreen.teamMembers;
                            chatScreen.ColleagueSearch.PopulateComplete();
                        }
                        // A thumbnail thread from an earlier search that is still alive is aborted
                        // before the new one is created. The new thread fetches photos only when
                        // the refresh table has rows, and it is started only when
                        // Constants.loggedInState is 1.
                        if (chatScreen.lthrThread_search != null && chatScreen.lthrThread_search.IsAlive)
                        {
                            chatScreen.lthrThread_search.Abort();
                        }
                        chatScreen.lthrThread_search = new Thread(new ThreadStart(delegate()
                        {
                            if (refresh_previewURL_SearchdataTable != null && refresh_previewURL_SearchdataTable.Rows.Count > 0)
                            {
                                chatScreen.RefreshImageThumbnail_Autocomplete(refresh_previewURL_SearchdataTable);
                            }
                        }));
                        chatScreen.lthrThread_search.SetApartmentState(ApartmentState.STA);
                        if (Constants.loggedInState == 1)
                        {
                            chatScreen.lthrThread_search.Start();
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("SetSearchColleaguesList  chatscreen Ex_" + Ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }


        /// <summary>
        /// This function is use to set the chatTeamMember
        /// </summary>
        /// <param name="dt"></param>
        internal void SetTeamMemberCombo(DataTable dt)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Rebuilds teamMembers, the people the search box offers, from the master list
                    // merged with dt. Rows are skipped for people already in the conversation, for
                    // the signed-in user, and for ids that checkMemberObjectPresentInTextBox
                    // reports. Each remaining person becomes a TeamOrFollowersList entry with its
                    // own styled MenuItem.
                    if (chatScreen.ldrDataRow_Masterlist == null || chatScreen.ldrDataRow_Masterlist.Length < 0)
                    {
                        chatScreen.GetMasterListcontacts();
                    }
                    DataTable masterListTable = null;
                    if (chatScreen.ldrDataRow_Masterlist != null && chatScreen.ldrDataRow_Masterlist.Length > 0)
                    {
                        // CopyToDataTable is used only when there is at least one master row,
                        // since it throws on an empty sequence; otherwise an empty clone of the
                        // master schema takes its place so that dt can still be merged in.
                        masterListTable = chatScreen.ldrDataRow_Masterlist.CopyToDataTable();
                    }
                    else
                    {
                        masterListTable = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clone();
                    }
                    if (dt != null && masterListTable != null)
                    {
                        masterListTable.Merge(dt);
                    }

                    DataRow[] ldrDataRow_Masterlist_Search = masterListTable.Select();
                    if (ldrDataRow_Masterlist_Search != null && ldrDataRow_Masterlist_Search.Length > 0)
                    {
                        // teamMembers is cleared only when the merged table has rows; with no rows
                        // the previous list is kept unchanged.
                        chatScreen.teamMembers.Clear();
                        int lval = 0;
                        for (int i = 0; i < ldrDataRow_Masterlist_Search.Length; i++)
                        {
                            try
                            {
                                // A failure on one row, for example a missing column, is caught by
                                // the per-row catch below and the loop moves on to the next row.
                                bool memberExist = chatScreen.conversation.members.Any(memeber => memeber.id == ldrDataRow_Masterlist_Search[i]["chatColleagueID"].ToString());
                                if (!memberExist)
                                {
                                    if (chatScreen.MainFrameControl.CurrentSite.UserPrimaryID != ldrDataRow_Masterlist_Search[i]["chatColleagueID"].ToString())
                                    {
                                        if (chatScreen.colleagueListBox.Items != null)
                                        {
                                            if (chatScreen.checkMemberObjectPresentInTextBox(ldrDataRow_Masterlist_Search[i]["chatColleagueID"].ToString()))
                                            {
                                                continue;
                                            }
                                        }

                                        // Each added person sets IsChatCalliuguelistPresent and
                                        // calls EnableTeamWrapPanel on the chat screen.
                                        chatScreen.IsChatCalliuguelistPresent = true;
                                        chatScreen.EnableTeamWrapPanel();
                                        ChatScreen.TeamOrFollowersList Teamselecteditem = new ChatScreen.TeamOrFollowersList();
                                        Teamselecteditem.ID = ldrDataRow_Masterlist_Search[i]["chatColleagueID"].ToString();
                                        Teamselecteditem.Name = ldrDataRow_Masterlist_Search[i]["chatScreenname"].ToString();
                                        Teamselecteditem.NameandEmail = ldrDataRow_Masterlist_Search[i]["chatScreenname"].ToString() + " " + ldrDataRow_Masterlist_Search[i]["chatEmailID"].ToString();
                                        Teamselecteditem.Conversation_ID = ldrDataRow_Masterlist_Search[i]["chatconversation_id"].ToString();
                                        Teamselecteditem.ImageFilePath = ldrDataRow_Masterlist_Search[i]["chatPhoto"].ToString();
                                        Teamselecteditem.hasDefaultPhoto = ldrDataRow_Masterlist_Search[i]["has_default_photo"].ToString();
                                        // A placeholder is used when has_default_photo is TRUE or
                                        // the row already has its image grid collapsed; otherwise
                                        // the image grid is shown.
                                        if (Teamselecteditem.hasDefaultPhoto.ToUpper() == "TRUE" || ldrDataRow_Masterlist_Search[i]["gridProfileImageVisibility"].ToString().ToUpper() == "Collapsed".ToUpper())
                                        {
                                            chatScreen.setTeamMemberGridPlaceHolder(Teamselecteditem, ldrDataRow_Masterlist_Search[i]);
                                        }
                                        else
                                        {
                                            chatScreen.hideTeamMemberGridPlaceHolder(Teamselecteditem);
                                        }
                                        BitmapImage imagebitmap = null;
                                        try
                                        {
                                            Teamselecteditem.Imagebitmap = new BitmapImage(new Uri(Teamselecteditem.ImageFilePath));
                                        }
                                        catch (Exception)
                                        {
                                            Teamselecteditem.Imagebitmap = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                                        }
                                        Teamselecteditem.TeamType = ldrDataRow_Masterlist_Search[i]["conv_sub_type"].ToString();
                                        chatScreen.teamMembers.Add(Teamselecteditem);
                                        MenuItem menuItem = new MenuItem();
                                        menuItem.DataContext = Teamselecteditem;
                                        menuItem.Header = Teamselecteditem.Name;
                                        menuItem.Icon = new Image { Source = imagebitmap, Width = 30, Height = 30, Stretch = Stretch.UniformToFill };

                                        // lval counts only members actually added and picks the
                                        // style position. Example: four rows, none skipped, give
                                        // lval 0 the top style, 1 and 2 the middle style and 3 the
                                        // bottom style. Two rows give top then bottom, and one row
                                        // the single style.
                                        if (ldrDataRow_Masterlist_Search.Length > 2)
                                        {
                                            if (lval == 0)
                                                menuItem.Style = (Style)chatScreen.FindResource("SimpleTopMenuItem");
                                            else if (lval == ldrDataRow_Masterlist_Search.Length - 1)
                                                menuItem.Style = (Style)chatScreen.FindResource("SimpleBottomMenuItem");
                                            else
                                                menuItem.Style = (Style)chatScreen.FindResource("SimpleMenuItem");
                                        }
                                        else if (ldrDataRow_Masterlist_Search.Length == 2)
                                        {
                                            if (lval == 0)
                                                menuItem.Style = (Style)chatScreen.FindResource("SimpleTopMenuItem");
                                            else
                                                menuItem.Style = (Style)chatScreen.FindResource("SimpleBottomMenuItem");
                                        }
                                        else if (ldrDataRow_Masterlist_Search.Length == 1)
                                        {
                                            menuItem.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");
                                        }

                                        Teamselecteditem.MenuItem = menuItem;
                                        lval++;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("SetTeamMemberCombo Ex1_::" + ex.Message, LoggingLevel.ExceptionInfo, null, true);
                            }
                        }
                        // The search box is rebound only when at least one member was added.
                        if (chatScreen.teamMembers.Count > 0)
                        {
                            chatScreen.ColleagueSearch.ItemsSource = null;
                            chatScreen.ColleagueSearch.ItemsSource = chatScreen.teamMembers;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {

                Helper.WriteToLogFile("Sub_ChatScreen.cs  SetTeamMemberCombo Ex_" + Ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }

        /// <summary>
        /// This function is use to remove preivous message from control based on message listcount.
        /// Listcount is 50(Preliminary set).
        /// </summary>
        /// <param name="pchatScreenObj"></param>
        internal bool removePreviousMessages(ChatScreen pchatScreenObj)
        {
            bool recordsav = false;
            try
            {
                // Trims a long chat list: with more than 50 items, it removes older entries from
                // the list and the matching messages from the conversation's list and dictionary,
                // then redraws the top date separator. Returns true only when the trim ran and no
                // item failed.
                if (chatScreen != null)
                {
                    // Work is done on the list returned by messageList.Clone(), which is assigned
                    // back to the conversation after the loop.
                    List<MessageData> messageList = pchatScreenObj.conversation.messageList.Clone() as List<MessageData>;

                    ItemCollection itemColl = pchatScreenObj.ChatListBox.Items;
                    int messageCount = itemColl.Count;
                    if (messageCount > 50)
                    {
                        // The loop runs from index Count - 30 down to 1. Example: 80 items give
                        // counting 50, so indices 50 to 1 are visited and 30 items stay untouched:
                        // index 0 and indices 51 to 79. Going downwards keeps the lower indices
                        // valid after each Remove.
                        int counting = itemColl.Count - 30;

                        string msgID = string.Empty;
                        bool isRemoved = false;
                        recordsav = true;
                        for (int i = counting; i > 0; i--)
                        {
                            try
                            {
                                isRemoved = false;
                                msgID = string.Empty;
                                // Previous-message controls are kept; date separators are removed
                                // without touching message data; system, sent and received
                                // controls are removed and their MsgId noted.
                                UC_ChatPreviousMessageControl previousMessageControl = itemColl[i] as UC_ChatPreviousMessageControl;
                                if (previousMessageControl != null)
                                {
                                    continue;
                                }

                                UC_ChatDateSepratorControl dateSeperatorControl = itemColl[i] as UC_ChatDateSepratorControl;
                                if (dateSeperatorControl != null)
                                {
                                    isRemoved = true;
                                    pchatScreenObj.ChatListBox.Items.Remove(dateSeperatorControl);
                                }

                                if (!isRemoved)
                                {
                                    UC_ChatSystemMessageControl systemMessageControl = itemColl[i] as UC_ChatSystemMessageControl;
                                    if (systemMessageControl != null)
                                    {
                                        msgID = systemMessageControl.MsgId;
                                        isRemoved = true;
                                        pchatScreenObj.ChatListBox.Items.Remove(systemMessageControl);
                                    }
                                }
                                if (!isRemoved)
                                {
                                    UC_ChatSendMessageControl sendMessageControl = itemColl[i] as UC_ChatSendMessageControl;
                                    if (sendMessageControl != null)
                                    {
                                        msgID = sendMessageControl.MsgId;
                                        isRemoved = true;
                                        pchatScreenObj.ChatListBox.Items.Remove(sendMessageControl);
                                    }
                                }

                                if (!isRemoved)
                                {
                                    UC_ChatReceiveMessageControl receiveMessageControl = itemColl[i] as UC_ChatReceiveMessageControl;
                                    if (receiveMessageControl != null)
                                    {
                                        msgID = receiveMessageControl.MsgId;
                                        isRemoved = true;
                                        pchatScreenObj.ChatListBox.Items.Remove(receiveMessageControl);
                                    }
                                }

                                // For a removed message, the first entry with the same msgID is
                                // dropped from the list and the msgID key from
                                // messageListDictionary.
                                if (msgID != string.Empty)
                                {
                                    IEnumerable<MessageData> resultlist = messageList.Where(message => message != null);

                                    foreach (var single in resultlist.Where(message =>
                                        (message.msgID == msgID)))
                                    {

                                        messageList.Remove(single);
                                        break;
                                    }
                                    pchatScreenObj.conversation.messageListDictionary.Remove(msgID);
                                }
                            }
                            catch (Exception ex)
                            {
                                // One failing item marks the whole trim as failed, so the date
                                // separator is not redrawn, but the loop still goes on with the
                                // remaining items.
                                recordsav = false;
                                Helper.WriteToLogFile("ChatScreen removePreviousMessages for loop ex_::" + ex.Message, LoggingLevel.BasicInfo, null, true);
                            }
                        }
                        pchatScreenObj.conversation.messageList = messageList;
                    }


                    // The new top separator uses the first remaining message: its msgID is read as
                    // a number, divided by 1000 and given to Helper.GetDateTime. Today's date
                    // shows "Today", a date after seven days ago shows the weekday name, and
                    // anything older shows the abbreviated month and the day.
                    if (recordsav)
                    {
                        MessageData tempMessageData = pchatScreenObj.conversation.messageList[0];
                        string date = string.Empty;
                        DateTime dt = Helper.GetDateTime((Convert.ToInt64(tempMessageData.msgID) / 1000));
                        if (dt.Date.Equals(DateTime.Today.Date))
                        {
                            date = "Today";
                        }
                        else if (dt.Date.CompareTo(DateTime.Today.AddDays(-7)) > 0)
                        {
                            date = dt.DayOfWeek.ToString();
                        }
                        else
                        {
                            date = dt.ToString("MMM d");
                        }
                        chatScreen.SetDateSeprator(1, date, false, dt.ToString("MMM d"));
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  removePreviousMessages Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
            return recordsav;
        }

        /// <summary>
        /// Function to abort the active threads and cancel the running workers and downloads.
        /// </summary>
        internal void ResetThread()
        {
            try
            {
                // Stops this screen's background work: the fetch and general threads are aborted,
                // the upload worker is asked to cancel, each download thread is aborted, and each
                // thumbnail download is cancelled and flagged IsdownloadCancelled. The search
                // thread is aborted only while alive. Null entries are skipped; an exception stops
                // the rest and is logged.
                if (chatScreen != null)
                {
                    if (chatScreen.lthrFetchThread != null)
                    {
                        chatScreen.lthrFetchThread.Abort();
                    }

                    if (chatScreen.lthrThread != null)
                    {
                        chatScreen.lthrThread.Abort();
                    }
                    if (chatScreen.uploadworker != null)
                    {
                        chatScreen.uploadworker.CancelAsync();
                    }

                    foreach (Thread thr in chatScreen.downloadthread)
                    {
                        if (thr != null)
                        {
                            thr.Abort();
                        }
                    }

                    foreach (ImageThumbnail b in chatScreen.backdownloadthred)
                    {
                        if (b != null)
                        {
                            b.mobjBackgroundWorker.CancelAsync();
                            b.IsdownloadCancelled = true;
                        }
                    }
                    if (chatScreen.lthrThread_search != null && chatScreen.lthrThread_search.IsAlive)
                    {
                        chatScreen.lthrThread_search.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  ResetThread Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }

        /// <summary>
        /// Function to set the chatreceivecontroller picture based userID
        /// </summary>
        /// <param name="pucChatMessageControl"></param>
        internal void SetChatReceiveControlProfileImage(UC_ChatReceiveMessageControl pucChatMessageControl)
        {
            try
            {
                // Sets the sender photo of a received message. The master list is used only while
                // UC_ChatColleaguesList.IsFetchStarted is false; a matching chat row gives a
                // placeholder when its has_default_photo is TRUE, and its chatPhoto URI otherwise.
                if (chatScreen != null)
                {
                    DataRow[] ldr = null;
                    if (chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null && UC_ChatColleaguesList.IsFetchStarted == false)
                    {
                        ldr = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select(string.Format("[chatColleagueID] = '{0}' AND chatconversation_type = '{1}'",
                                 pucChatMessageControl.userID, "chat"));
                    }
                    if (ldr != null && ldr.Length > 0)
                    {
                        string hasDefaultPhoto = ldr[0]["has_default_photo"].ToString();
                        if (hasDefaultPhoto.ToUpper() == "TRUE")
                        {
                            chatScreen.setChatReceiveControlPlaceHolder(pucChatMessageControl, pucChatMessageControl.userID);
                        }
                        else
                        {
                            if (ldr[0]["chatPhoto"].ToString().StartsWith("/"))
                            {
                                pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri(ldr[0]["chatPhoto"].ToString()));
                            }
                            else
                            {
                                pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri(ldr[0]["chatPhoto"].ToString()));
                            }
                            pucChatMessageControl.gridProfileImage.Visibility = Visibility.Visible;
                            pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // Without a master row, a cached file under the data path's Temp folder is
                        // tried: in a one-to-one chat the conversation user's id is used, in
                        // groups the sender's. The order is id.png, replaced by
                        // Helper.GetMaxImagePathID's result when that file exists, then the bare
                        // id, then the bundled default picture.
                        string tempUserId = string.Empty;
                        if (chatScreen.conversation != null)
                        {
                            if (chatScreen.conversation.type == "chat")
                            {
                                tempUserId = chatScreen.conversation.userID;
                            }
                            else
                            {
                                tempUserId = pucChatMessageControl.userID;
                            }
                        }
                        string PresencetempImagePath = Helper.GetFenroDorDataPath() + "\\Temp\\" + tempUserId + ".png";
                        if (System.IO.File.Exists(PresencetempImagePath))
                        {
                            string maxImageName = Helper.GetMaxImagePathID(PresencetempImagePath);
                            if (System.IO.File.Exists(maxImageName))
                            {
                                PresencetempImagePath = maxImageName;
                            }
                            pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri(PresencetempImagePath));
                        }
                        else
                        {
                            PresencetempImagePath = Helper.GetFenroDorDataPath() + "\\Temp\\" + tempUserId;
                            if (System.IO.File.Exists(PresencetempImagePath))
                            {
                                pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri(PresencetempImagePath));
                            }
                            else
                            {
                                pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  SetChatReceiveControlProfileImage Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }

        /// <summary>
        /// Function to set the ConversationData  based userID
        /// </summary>
        /// <param name="chatUserID"></param>
        internal void SetDataToConversation(string chatUserID)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Sets the tab's image from the cached Temp file for chatUserID, trying id.png
                    // and then the bare id. Without either, a bundled default for the conversation
                    // type is used and, unless the user id is #NEW#, the tab header shows that
                    // image or, for a conversation with a default photo, a placeholder.
                    string PresencetempImagePath = Helper.GetFenroDorDataPath() + "\\Temp\\" + chatUserID + ".png";
                    if (System.IO.File.Exists(PresencetempImagePath))
                    {
                        chatScreen.ChatImageSource = new BitmapImage(new Uri(PresencetempImagePath));
                    }
                    else
                    {
                        PresencetempImagePath = Helper.GetFenroDorDataPath() + "\\Temp\\" + chatUserID;
                        if (System.IO.File.Exists(PresencetempImagePath))
                        {
                            chatScreen.ChatImageSource = new BitmapImage(new Uri(PresencetempImagePath));
                        }
                        else
                        {
                            if (chatScreen.conversation.type == "groupchat")
                            {
                                chatScreen.ChatImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultgroup.png"));
                            }
                            else if (chatScreen.conversation.type == "huddle")
                            {
                                chatScreen.ChatImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/huddleTabdefault.png"));
                            }
                            else
                            {
                                chatScreen.ChatImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                            }

                            if (chatScreen.conversation.userID != "#NEW#")
                            {
                                TabItem item = chatScreen.Parent as TabItem;
                                if (item != null)
                                {
                                    TabScreenHeader tabHeader = item.Header as TabScreenHeader;
                                    if (!chatScreen.conversation.has_default_photo)
                                    {
                                        tabHeader.imgchatUserPhoto.Source = chatScreen.ChatImageSource;
                                    }
                                    else
                                    {
                                        chatScreen.setPlaceHolderGrid(tabHeader, chatScreen.conversation);
                                    }
                                }
                            }
                        }
                    }


                    // Presence is drawn only for one-to-one conversations, starting from "online"
                    // with the unescaped user name and the Tag of txtChatUserActiveAt; groups and
                    // huddles hide the status image instead.
                    if (chatScreen.conversation.type != "groupchat" && chatScreen.conversation.type != "huddle")
                    {
                        chatScreen.setPresenceImage("Online".ToLower(), Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(chatScreen.txtChatUserName.Text)), false, chatScreen.txtChatUserActiveAt.Tag.ToString(), "#");
                    }
                    else
                    {
                        chatScreen.imgStatus.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  SetDataToConversation Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }


        /// <summary>
        /// This function is use to display placeholder grid at chatscreen tabheader;
        /// </summary>
        /// <param name="Tabheader"></param>
        internal void SetPlaceHolderGrid(TabScreenHeader Tabheader, ConversationData conversation)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Shows a placeholder in the tab header. The colour number comes from
                    // Helper.getSumOfDigits of the user id for chats, or of the conversation id
                    // when set for other types; a result of 10 or more is passed through
                    // getSumOfDigits again. The number names the brush,
                    // profilePlaceHolderGridColor3 for 3, and any failure falls back to 0.
                    Tabheader.gridProfileImage.Visibility = Visibility.Collapsed;
                    Tabheader.tabProfilePlaceHolderGrid.Visibility = Visibility.Visible;
                    long psumofdigits = 0;
                    try
                    {
                        if (conversation.type == "chat")
                        {
                            psumofdigits = Helper.getSumOfDigits(conversation.userID);
                        }
                        else
                        {
                            if (conversation.id != string.Empty)
                            {
                                psumofdigits = Helper.getSumOfDigits(conversation.id);
                            }
                            else
                            {
                                psumofdigits = Helper.getSumOfDigits(conversation.userID);
                            }
                        }
                        if (psumofdigits >= 10)
                        {
                            psumofdigits = Helper.getSumOfDigits(psumofdigits);
                        }
                    }
                    catch (Exception ex)
                    {
                        psumofdigits = 0;
                        Helper.WriteToLogFile("setPlaceHolderGrid Ex_" + ex.Message + "::" + conversation.id + "::" + conversation.userID, LoggingLevel.BasicInfo, null, true);
                    }
                    Tabheader.gridProfilePlaceHolder.Background = (SolidColorBrush)chatScreen.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(psumofdigits));
                    string placeHolderName = Helper.GetUserNameForPlaceHolder(conversation.userName, conversation.type);
                    Tabheader.profilePlaceHolderName.Text = placeHolderName;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  SetPlaceHolderGrid Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }

        /// <summary>
        /// This function is use to set profile Image to profile message image;
        /// </summary>
        internal void SetProfileImageForTypingIndicator(string strPreview_URL)
        {
            // With typing controls present and no URL given, each control gets the chatPhoto of
            // the conversation user's chat row in the master list; no row leaves them unchanged.
            // With a URL, each control gets that URL; an empty URL with no controls loops over
            // nothing.
            try
            {
                if (chatScreen != null)
                {
                    if (chatScreen.TypingListBox.Children.Count > 0 && string.IsNullOrEmpty(strPreview_URL))
                    {
                        DataRow[] ldr = null;
                        if (chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                        {
                            ldr = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select(string.Format("[chatColleagueID] = '{0}' AND chatconversation_type = '{1}'",
                             chatScreen.conversation.userID, "chat"));
                        }
                        if (ldr != null && ldr.Length > 0)
                        {
                            for (int i = 0; i < chatScreen.TypingListBox.Children.Count; i++)
                            {
                                TypingControl typingControlObj = chatScreen.TypingListBox.Children[i] as TypingControl;
                                if (typingControlObj != null)
                                {
                                    typingControlObj.imgchatTypingControlUserPhoto.Source = new BitmapImage(new Uri(ldr[0]["chatPhoto"].ToString()));
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < chatScreen.TypingListBox.Children.Count; i++)
                        {
                            TypingControl typingControlObj = chatScreen.TypingListBox.Children[i] as TypingControl;
                            if (typingControlObj != null)
                            {
                                typingControlObj.imgchatTypingControlUserPhoto.Source = new BitmapImage(new Uri(strPreview_URL));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  SetProfileImageForTypingIndicator Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }

        /// <summary>
        /// This function is use to set profile Image to profile message image;
        /// </summary>
        internal void SetProfileImageOrPlaceHolderForTypingControl(TypingControl pucChatMessageControl, MessageData pmessage)
        {
            try
            {
                // Fills a typing control for pmessage.from: the placeholder colour and text are
                // set in both branches, and either the photo or the placeholder is shown. A
                // master-list chat row, consulted only while IsFetchStarted is false, decides by
                // has_default_photo; otherwise id.png, the bare id and the default picture are
                // tried, and a chosen path containing "default" shows the placeholder.
                if (chatScreen != null)
                {
                    DataRow[] ldr = null;
                    if (chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null && UC_ChatColleaguesList.IsFetchStarted == false)
                    {
                        ldr = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select(string.Format("[chatColleagueID] = '{0}' AND chatconversation_type = '{1}'",
                                 pmessage.from, "chat"));
                    }
                    if (ldr != null && ldr.Length > 0)
                    {
                        pucChatMessageControl.txtUserID.Text = pmessage.from;
                        string hasDefaultPhoto = ldr[0]["has_default_photo"].ToString();
                        string cName = ldr[0]["chatScreenname"].ToString();
                        long psumofdigits = Helper.getSumOfDigits(pmessage.from);
                        pucChatMessageControl.gridProfilePlaceHolder.Background = (SolidColorBrush)chatScreen.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(psumofdigits));
                        pucChatMessageControl.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(cName, "chat");
                        if (hasDefaultPhoto.ToUpper() == "TRUE")
                        {
                            pucChatMessageControl.gridProfileImage.Visibility = Visibility.Collapsed;
                            pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            pucChatMessageControl.gridProfileImage.Visibility = Visibility.Visible;
                            pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                            pucChatMessageControl.imgchatTypingControlUserPhoto.Source = new BitmapImage(new Uri(ldr[0]["chatPhoto"].ToString()));
                        }
                    }
                    else
                    {
                        string uName = pmessage.userName;
                        long psumofdigits = Helper.getSumOfDigits(pmessage.from);
                        pucChatMessageControl.gridProfilePlaceHolder.Background = (SolidColorBrush)chatScreen.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(psumofdigits));
                        pucChatMessageControl.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(uName, "chat");
                        string tempUserId = string.Empty;
                        if (chatScreen.conversation.type == "chat")
                        {
                            tempUserId = chatScreen.conversation.userID;
                        }
                        else
                        {
                            tempUserId = pmessage.from;
                        }
                        // txtUserID records which id the control was filled for;
                        // SetComposeOrPausedActivity and SetInactiveActivity compare it with the
                        // sender before refreshing the shown name.
                        pucChatMessageControl.txtUserID.Text = tempUserId;
                        string strTempupdateURL = string.Empty;
                        string PresencetempImagePath = Helper.GetFenroDorDataPath() + "\\Temp\\" + tempUserId + ".png";
                        strTempupdateURL = PresencetempImagePath;
                        if (System.IO.File.Exists(PresencetempImagePath))
                        {
                            pucChatMessageControl.imgchatTypingControlUserPhoto.Source = new BitmapImage(new Uri(PresencetempImagePath));
                        }
                        else
                        {
                            PresencetempImagePath = Helper.GetFenroDorDataPath() + "\\Temp\\" + tempUserId;
                            if (System.IO.File.Exists(PresencetempImagePath))
                            {
                                pucChatMessageControl.imgchatTypingControlUserPhoto.Source = new BitmapImage(new Uri(PresencetempImagePath));
                                strTempupdateURL = PresencetempImagePath;
                            }
                            else
                            {
                                pucChatMessageControl.imgchatTypingControlUserPhoto.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                                strTempupdateURL = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            }
                        }
                        if (strTempupdateURL.Contains("default"))
                        {
                            pucChatMessageControl.gridProfileImage.Visibility = Visibility.Collapsed;
                            pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Visible;

                        }
                        else
                        {
                            pucChatMessageControl.gridProfileImage.Visibility = Visibility.Visible;
                            pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  SetProfileImageOrPlaceHolderForTypingControl Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }

        /// <summary>
        /// This function is use to check whether typing control is present or not when after receive message from using id.
        /// </summary>
        /// <param name="pfromUserID"></param>
        /// <param name="pOpacity"></param>
        /// <returns></returns>
        private bool checkTypingControlPresentOrNot(string pfromUserID, double pOpacity)
        {
            // Finds the typing control named "cc" plus the sender id and sets its opacity. The
            // match is only tried in group chats and huddles, so for any other conversation type
            // the method returns false.
            bool check = false;
            TypingControl typingControlObj = null;
            foreach (var item in chatScreen.TypingListBox.Children)
            {
                if (item != null)
                {
                    if (chatScreen.conversation.type == "groupchat" || chatScreen.conversation.type == "huddle")
                    {
                        typingControlObj = item as TypingControl;
                        if (typingControlObj != null && typingControlObj.Name == "cc" + pfromUserID)
                        {
                            check = true;
                            typingControlObj.txtReceiveBlock.Opacity = pOpacity;
                            break;
                        }
                    }
                }
            }
            return check;
        }

        /// <summary>
        /// This function is use to set Composing or paused activity-When other use is typing...the message is populate to that control
        /// </summary>
        internal void SetComposeOrPausedActivity(MessageNotificationEventArgs updateInformation, double pOpacity)
        {
            try
            {
                if (chatScreen != null)
                {
                    TypingControl typingControlObj = null;
                    // Stopping and then starting inactiveDisplayTypingTimer restarts it on every
                    // composing or paused event.
                    chatScreen.inactiveDisplayTypingTimer.Stop();
                    chatScreen.inactiveDisplayTypingTimer.Start();
                    // Groups keep one typing control per sender, reusing it when found; one-to-one
                    // chats keep a single control, created only when none exists, and otherwise
                    // only the opacity of the existing controls is updated.
                    if (chatScreen.conversation.type == "groupchat" || chatScreen.conversation.type == "huddle")
                    {
                        bool check = checkTypingControlPresentOrNot(updateInformation.message.from, pOpacity);

                        if (!check)
                        {
                            typingControlObj = new TypingControl(chatScreen);
                            chatScreen.setChatMessageControl(updateInformation.message, typingControlObj, false, true);
                            // The Name is what checkTypingControlPresentOrNot and
                            // SetInactiveActivity search for, so it must be "cc" plus the sender
                            // id.
                            typingControlObj.Name = "cc" + updateInformation.message.from;
                            chatScreen.TypingListBox.Children.Add(typingControlObj);
                            typingControlObj.txtReceiveBlock.Opacity = pOpacity;
                        }
                    }
                    else if (chatScreen.TypingListBox.Children.Count == 0)
                    {
                        typingControlObj = new TypingControl(chatScreen);
                        chatScreen.setChatMessageControl(updateInformation.message, typingControlObj, false, true);
                        typingControlObj.Name = "cc" + updateInformation.message.from;
                        chatScreen.TypingListBox.Children.Add(typingControlObj);
                        typingControlObj.txtReceiveBlock.Opacity = pOpacity;
                    }
                    else
                    {
                        for (int icounter = 0; icounter < chatScreen.TypingListBox.Children.Count; icounter++)
                        {
                            typingControlObj = chatScreen.TypingListBox.Children[icounter] as TypingControl;
                            if (typingControlObj != null)
                            {
                                typingControlObj.txtReceiveBlock.Opacity = pOpacity;
                            }
                        }
                    }
                    // The typing grid is made visible on every event, whether or not a new control
                    // was created.
                    chatScreen.TypingGrid.Visibility = Visibility.Visible;
                    // Outside hyper real-time mode the text is reset to three dots with automatic
                    // width. When the control belongs to the sender, its shown name is replaced if
                    // it differs, ignoring case.
                    if (typingControlObj != null && !chatScreen.MainFrameControl.hyperRealTimeChat && typingControlObj.txtReceiveBlock.Text != "•••")
                    {
                        typingControlObj.txtReceiveBlock.Text = "•••";
                        typingControlObj.txtReceiveBlock.Width = Double.NaN;
                    }
                    if (typingControlObj != null && typingControlObj.txtUserID.Text.ToUpper() == updateInformation.message.from.ToUpper())
                    {
                        if (typingControlObj.txtchatUseName.Text.ToUpper() != updateInformation.message.userName.ToUpper())
                        {
                            typingControlObj.txtchatUseName.Text = updateInformation.message.userName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  SetComposeOrPausedActivity Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }

        /// <summary>
        /// This function is use to set removetypinactivity control from the UI.
        /// </summary>
        /// <param name="updateInformation"></param>
        internal void SetInactiveActivity(MessageNotificationEventArgs updateInformation)
        {
            try
            {
                if (chatScreen != null)
                {
                    string fromUserID = updateInformation.message.from;
                    // Clears a typing indicator and resets currentRevision to 0. In groups only
                    // the sender's control is removed and the grid hides once none remain; in
                    // one-to-one chats the grid is hidden and the loop leaves typingControlObj at
                    // the last control, which is then reset to the dots text.
                    chatScreen.currentRevision = 0;
                    TypingControl typingControlObj = null;
                    if (chatScreen.conversation.type == "groupchat" || chatScreen.conversation.type == "huddle")
                    {
                        foreach (var item in chatScreen.TypingListBox.Children)
                        {
                            if (item != null)
                            {
                                typingControlObj = item as TypingControl;
                                if (typingControlObj != null && typingControlObj.Name == "cc" + fromUserID)
                                {
                                    chatScreen.TypingListBox.Children.Remove(typingControlObj);
                                    break;
                                }
                            }
                        }
                        if (chatScreen.TypingListBox.Children.Count == 0)
                        {
                            // Hidden, unlike Collapsed, keeps the grid's layout space, so the area
                            // does not shrink when typing stops.
                            chatScreen.TypingGrid.Visibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        if (chatScreen.TypingListBox.Children.Count > 0)
                        {
                            for (int icounter = 0; icounter < chatScreen.TypingListBox.Children.Count; icounter++)
                            {
                                typingControlObj = chatScreen.TypingListBox.Children[icounter] as TypingControl;
                            }
                        }
                        chatScreen.TypingGrid.Visibility = Visibility.Hidden;
                    }
                    if (typingControlObj != null && typingControlObj.txtReceiveBlock.Text != "•••")
                    {
                        typingControlObj.txtReceiveBlock.Text = "•••";
                        typingControlObj.txtReceiveBlock.Width = Double.NaN;
                    }
                    if (typingControlObj != null && typingControlObj.txtUserID.Text.ToUpper() == updateInformation.message.from.ToUpper())
                    {
                        if (typingControlObj.txtchatUseName.Text.ToUpper() != updateInformation.message.userName.ToUpper())
                        {
                            typingControlObj.txtchatUseName.Text = updateInformation.message.userName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  SetComposeOrPausedActivity Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }

        /// <summary>
        /// Function to set the Presence Image to the control..
        /// </summary>
        /// <param name="image"></param>
        /// <param name="presence_id"></param>
        /// <param name="presence_string"></param>
        internal void SetPresenceImagetoControl(System.Windows.Controls.Image image, string presence_id, string presence_string)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Maps a presence id to an icon; every case applies the
                    // Image14StyleHighQuality style. Ids 5, 2 and any unknown id show the offline
                    // icon, 4 busy, 6 idle, 7 mobile, and 3 online unless presence_string is
                    // Online On Mobile, compared in upper case, which shows the mobile icon.
                    switch (Convert.ToString(presence_id))
                    {
                        case "5":
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_offline.png"));
                            image.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
                            break;
                        case "2":
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_offline.png"));
                            image.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
                            break;
                        case "3":
                            if (presence_string.ToUpper() == "Online On Mobile".ToUpper())
                            {
                                image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_mobile.png"));
                            }
                            else
                            {
                                image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_online.png"));
                            }
                            image.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
                            break;
                        case "4":
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_busy.png"));
                            image.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
                            break;
                        case "6":
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_idle.png"));
                            image.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
                            break;
                        case "7":
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_mobile.png"));
                            image.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
                            break;
                        default:
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_offline.png"));
                            image.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  SetPresenceImagetoControl Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }

        /// <summary>
        /// This function is use to call through backgroudworker or thread to iterate the datatable and 
        /// call imagedownloadservice and then to refresh the control.
        /// </summary>
        /// <param name="prefresh_previewURL_dataTable"></param>
        internal void RefreshImageThumbnail_Autocomplete(DataTable prefresh_previewURL_dataTable)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Runs on the thread started by SetSearchColleaguesList. For each row it
                    // downloads the user's photo through ImageThumbnail.DownlodChatImage and, on
                    // the UI thread, switches the matching teamMembers entry from placeholder to
                    // that image. It stops once Constants.loggedInState is 0, and rows whose
                    // chatPhoto contains one of the two default image paths are skipped.
                    int iCount = prefresh_previewURL_dataTable.Rows.Count;
                    string id = string.Empty;
                    string Preview_URL = string.Empty;
                    for (int i = 0; i < iCount; i++)
                    {
                        try
                        {
                            if (Constants.loggedInState == 0)
                            {
                                break;
                            }
                            string photoUrl = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatPhoto");
                            id = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatColleagueID");
                            if (photoUrl.Contains("/images/users/default/1.gif") || photoUrl.Contains("/images/default_images"))
                            {
                                continue;
                            }
                            Preview_URL = ImageThumbnail.DownlodChatImage(id, photoUrl);
                            if (Preview_URL != null)
                            {
                                // Dispatcher.Invoke waits for the UI thread, so the lambda still
                                // sees this row's id and Preview_URL even though both variables
                                // are declared outside the loop.
                                chatScreen.Dispatcher.Invoke(new Action(() =>
                                {
                                    try
                                    {
                                        ChatScreen.TeamOrFollowersList comboMember = null;
                                        if (chatScreen.teamMembers != null)
                                        {
                                            foreach (ChatScreen.TeamOrFollowersList item in chatScreen.teamMembers)
                                            {
                                                if (item.ID == id)
                                                {
                                                    comboMember = item;
                                                    break;
                                                }
                                            }
                                            if (comboMember != null)
                                            {
                                                try
                                                {
                                                    chatScreen.hideTeamMemberGridPlaceHolder(comboMember);
                                                    comboMember.Imagebitmap = new BitmapImage(new Uri(Preview_URL));
                                                }
                                                catch (Exception)
                                                {
                                                }
                                                // ImageFilePath is set to the new URL even when
                                                // creating the bitmap failed, because that failure
                                                // is ignored by the empty catch.
                                                comboMember.ImageFilePath = Preview_URL;
                                            }
                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        Helper.WriteToLogFile("RefreshImageThumbnail_Autocomplete chatscreen ex::" + Ex.Message, LoggingLevel.BasicInfo, null, true);
                                    }
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("RefreshImageThumbnail_Autocomplete chatscreen ex::" + id + "::" + Preview_URL + "::" + ex.Message, LoggingLevel.BasicInfo, null, true);
                        }
                    }
                    // Rebinding ItemsSource once after the loop makes the search box show all the
                    // updated images at once.
                    chatScreen.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                            chatScreen.ColleagueSearch.ItemsSource = null;
                            chatScreen.ColleagueSearch.ItemsSource = chatScreen.teamMembers;
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteToLogFile("RefreshImageThumbnail_Autocomplete chatscreen ex::" + Ex.Message, LoggingLevel.BasicInfo, null, true);
                            }
                        }));           
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Sub_ChatScreen.cs  RefreshImageThumbnail_Autocomplete Ex_" + ex.Message.ToString(), LoggingLevel.BasicInfo, null, true);
            }
        }
    }

}
