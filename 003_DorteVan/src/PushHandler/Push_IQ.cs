/*
 * Routes an incoming "iq" push, already parsed into a DataSet, to the main window's controls.
 * CheckMessage first looks for a custom_presence column, which CheckCustomPresence treats as a
 * sign that the connection is live. Otherwise it reads system.msgSubType from row 0 and branches
 * on it case-insensitively. The branches update profile images, names, mute state, deleted
 * messages or conversations, or force a logout or device wipe. All work goes through the MainFrame
 * passed to the constructor, and several updates run on newly started STA threads. Any exception,
 * such as a missing table, column or row 0, is caught and logged, so a malformed push is dropped
 * rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using Polenter.Serialization;
using System.Threading;
using SeldaTra;
using FenroDorTransferObject;
using System.Data.SQLite;
using System.Windows;
using Unity;

namespace DorteVan.PushHandler
{
    class Push_IQ
    {
        /// <summary>
        /// Main window shared by CheckMessage, DeviceWipeOut and CheckCustomPresence; every branch
        /// reads or changes controls through it.
        /// </summary>
        MainFrame MainFrameControl;
        public Push_IQ(MainFrame MainFrameControl)
        {
            this.MainFrameControl = MainFrameControl;
        }

        /// <summary>
        /// Only row 0 of each table is read. Every branch except custom presence needs a "system"
        /// table. When the iq table has no type column or there is no system table, nothing
        /// happens.
        /// </summary>
        internal void CheckMessage(System.Data.DataSet ds, PushData pushData)
        {
            try
            {
                // Filled only when the push changes the signed-in user's own picture, then handed
                // to ImageThumbnail.
                List<ImageThumbnailList> lstThumbnails = new List<ImageThumbnailList>();
                if (ds.Tables["iq"].Columns.Contains("custom_presence"))
                {
                    CheckCustomPresence(ds);
                }
                else if (ds.Tables["iq"].Columns.Contains("type") && ds.Tables.Contains("system"))
                {

                    // General branch: the iq type must be exactly "set" (case-sensitive), and the
                    // subtype must not be one of the five handled by the branches below. Of those,
                    // UUN also requires "set", while USC, UMC, UUC and UDC are matched for any iq
                    // type.
                    if (ds.Tables["iq"].Rows[0]["type"].ToString() == "set" && ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() != "UUN" && ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() != "USC" && ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() != "UDC" && ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() != "UMC" && ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() != "UUC")
                    {
                        string userId = string.Empty;
                        string strUserImage = string.Empty;
                        string msgSubType = string.Empty;
                        string systemMessage = string.Empty;
                        string convId = string.Empty;
                        string type = string.Empty;
                        msgSubType = ds.Tables["system"].Rows[0]["msgSubType"].ToString();

                        // Defaults for every subtype: the iq "to" value serves as both
                        // conversation id and user id, and image and type stay empty unless a case
                        // below sets them. For example a subtype of "dcm" still matches the DCM
                        // case, because each comparison upper-cases it first.
                        convId = userId = ds.Tables["iq"].Rows[0]["to"].ToString();
                        // UUP: a user's profile picture changed; the user id and image come from
                        // the system row and the target is a one-to-one chat.
                        if (msgSubType.ToUpper() == "UUP")
                        {
                            userId = ds.Tables["system"].Rows[0]["userId"].ToString();
                            strUserImage = ds.Tables["system"].Rows[0]["userImage"].ToString();
                            type = "chat";

                        }
                        else if (msgSubType.ToUpper() == "UTP")
                        {
                            userId = ds.Tables["iq"].Rows[0]["to"].ToString();
                            strUserImage = ds.Tables["system"].Rows[0]["convImage"].ToString();
                            type = "groupchat";
                        }
                        else if (msgSubType.ToUpper() == "DP" || msgSubType.ToUpper() == "DL" || msgSubType.ToUpper() == "WP")
                        {
                            DeviceWipeOut(ds);
                        }
                        else if (msgSubType.ToUpper() == "DCM")
                        {
                            userId = ds.Tables["iq"].Rows[0]["to"].ToString();
                            string Ids = string.Empty;
                            // ids is optional and stays empty when absent; type is read without a
                            // check, so a missing type column ends processing in the outer catch.
                            if (ds.Tables["system"].Columns.Contains("ids"))
                            {
                                Ids = ds.Tables["system"].Rows[0]["ids"].ToString();
                            }
                            type = ds.Tables["system"].Rows[0]["type"].ToString();

                            // Messages are removed only when the chat screen exists.
                            if (MainFrameControl.tabchatscreen != null)
                            {
                                MainFrameControl.tabchatscreen.DeleteMessage(userId, Ids, type);
                            }
                        }


                        //system message
                        if (ds.Tables["iq"].Columns.Contains("desc"))
                        {
                            // desc passes through Helper.GetSpecialCharactersFromString before
                            // use; it stays empty when the column is absent, which suppresses the
                            // chat-screen system message below.
                            systemMessage = Helper.GetSpecialCharactersFromString(ds.Tables["iq"].Rows[0]["desc"].ToString());
                        }

                        // The signed-in user's own picture changed. The account document is
                        // rewritten with each stored field passed back, except that strUserImage
                        // fills the argument after pblnisFenroDorite. It is then reread so
                        // CurrentSite and LOGGED_IN_USER_ID come from the saved values.
                        if (userId == pushData.strUserID && strUserImage != string.Empty)
                        {
                            AccountConfiguration ac = new AccountConfiguration(false);
                            AccountDocument doc = ac.GetDocumentDetails();
                            ac.Add("FenroDor", doc.pstrURL, doc.pstrUserID, doc.pstrPassword, doc.pstrDomain, doc.pstrAuthenticationKey, doc.pintRank, doc.pblnStatus, doc.pblnisAD, doc.pblnIsInviteSetting, doc.pblnemployeeInvitFlag, doc.pblnemployeeModeratorFlag, doc.pstrCookies, doc.pblnisFenroDorite, strUserImage, doc.pUserName, doc.pUserPrimaryID, doc.pSessionID, doc.ppushURL, doc.EmailID, doc.userType, doc.domain_email_name, doc.domain_plan, doc.domainenable_sync, doc.has_default_photo, doc.userenable_sync, doc.psecondaryPushUrl, doc.lastSuccessPushURL, doc.ISPremiumAccount, doc.pstrUsersDomainURLS, doc.domain_setting_delete_chat, doc.domain_setting_delete_team, doc.domain_enable_messages, doc.domain_enable_poll, doc.domain_enable_question, doc.enable_status_update, doc.profile_label_singular, doc.profile_label_plural, doc.msg_settings, doc.huddle_enabled, doc.storage_location, doc.user_logged_into_box, doc.user_date_format, doc.user_time_format, doc.DomainStarttrial, doc.DomainEndtrial);

                            doc = ac.GetDocumentDetails();
                            MainFrameControl.CurrentSite = MainFrameControl.GetSite(doc);
                            Constants.LOGGED_IN_USER_ID = MainFrameControl.CurrentSite.UserPrimaryID;
                            // If the header still shows the profile placeholder, the default-photo
                            // flag is cleared before the new image is loaded.
                            if (this.MainFrameControl.headertabUserControl.gridProfilePlaceHolder.Visibility == Visibility.Visible)
                            {
                                MainFrameControl.setHasDefaultPhotoFlagToFalse();
                            }
                            // One thumbnail entry links the header image control, plus the profile
                            // window when open, to the new image URL; ImageThumbnail then loads it
                            // through its background thread call.
                            ImageThumbnailList objThumbnail = new ImageThumbnailList();
                            objThumbnail.ImageControl = this.MainFrameControl.headertabUserControl.imgUser;
                            if (MainFrameControl.LoggedInUserProfileWindow != null)
                            {
                                objThumbnail.profile = MainFrameControl.LoggedInUserProfileWindow;
                            }
                            objThumbnail.SenderUserId = userId;
                            objThumbnail.SenderUserProfileImageURL = strUserImage;
                            lstThumbnails.Add(objThumbnail);
                            Helper.WriteToLogFile("Thubnail issue Pushnotification ProfilePIC  UserID :: " + userId + "Local Path :: Default PhotoUrl- > " + this.MainFrameControl.headertabUserControl.has_default_photo + " Server Path :: " + objThumbnail.SenderUserProfileImageURL, LoggingLevel.Debug);

                            ImageThumbnail objImgThumbnail = new ImageThumbnail(lstThumbnails, MainFrameControl);

                            objImgThumbnail.CallBacgroundThredtoSetThumbnail();
                        }
                        // Only UUP and UTP set an image, so only they reach this colleague-list
                        // update, using the "chat" or "groupchat" type chosen above.
                        if (MainFrameControl.chatColleaguesListControl != null && strUserImage != string.Empty)
                        {
                            MainFrameControl.chatColleaguesListControl.UpdateImageThumbnail(userId, strUserImage, type);
                        }
                        if (MainFrameControl.tabchatscreen != null)
                        {
                            // A system message is added only for UTP and UUP with a non-empty
                            // desc; convId is the iq "to" value, which for UUP can differ from
                            // userId.
                            if (systemMessage != string.Empty)
                            {
                                if (msgSubType.ToUpper() == "UTP" || msgSubType.ToUpper() == "UUP")
                                {
                                    MainFrameControl.tabchatscreen.UpdateChatImageThumbnailAndAddSytemMessage(userId, strUserImage, systemMessage, convId);
                                }
                            }
                        }
                    }
                    else if (ds.Tables["iq"].Rows[0]["type"].ToString() == "set" && ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() == "UUN")
                    {
                        string strUserId = string.Empty;
                        string strUserImage = string.Empty;
                        string systemMessage = string.Empty;
                        string userName = string.Empty;
                        string type = string.Empty;
                        string msgSubType = ds.Tables["system"].Rows[0]["msgSubType"].ToString();

                        strUserId = ds.Tables["system"].Rows[0]["userId"].ToString();
                        strUserImage = ds.Tables["system"].Rows[0]["userImage"].ToString();
                        userName = Helper.GetSpecialCharactersFromString(ds.Tables["system"].Rows[0]["userName"].ToString());

                        type = "chat";

                        if (MainFrameControl.chatColleaguesListControl != null && userName != string.Empty)
                        {
                            // The delegate captures strUserId, userName and type, none of which
                            // change after the thread starts.
                            Thread t = new Thread(delegate ()
                            {
                                MainFrameControl.chatColleaguesListControl.UpdateUserName(strUserId, userName, type);
                            }
                            );
                            t.SetApartmentState(ApartmentState.STA);
                            t.Start();
                        }


                        if (MainFrameControl.NotificationControl != null && userName != string.Empty)
                        {
                            Thread notificationThread = new Thread(delegate ()
                            {
                                MainFrameControl.NotificationControl.UpdateUserName(strUserId, userName, type);
                            }
                            );
                            notificationThread.SetApartmentState(ApartmentState.STA);
                            notificationThread.Start();
                        }
                    }
                    else if (ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() == "USC")
                    {
                        MainFrameControl.showSystemTrayNotification = true;
                        Helper.WriteToLogFile("calling mnuLogout_Click() from MSG_SUB_TYPE_USC----", LoggingLevel.Debug);
                        MainFrameControl.footerUserControl.mnuLogout_Click(null, null);
                    }
                    else if (ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() == "UMC")
                    {
                        string convoId = ds.Tables["iq"].Rows[0]["to"].ToString();
                        string endTime = "0";
                        try
                        {
                            if (ds.Tables["system"].Columns.Contains("mute_end_time"))
                            {
                                endTime = ds.Tables["system"].Rows[0]["mute_end_time"].ToString();
                            }
                        }
                        catch
                        { }
                        // Mute and unmute both require a non-empty conversation id, an existing
                        // colleague list and a non-empty pushData.strUserName.
                        if (convoId != null && convoId != string.Empty && MainFrameControl.chatColleaguesListControl != null && pushData.strUserName != string.Empty)
                        {
                            Thread muteUnMutethread = new Thread(delegate ()
                            {
                                MainFrameControl.chatColleaguesListControl.MuteConvo(convoId, endTime);
                            }
                              );
                            muteUnMutethread.SetApartmentState(ApartmentState.STA);
                            muteUnMutethread.Start();
                        }
                    }
                    else if (ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() == "UUC")
                    {
                        string convoId = ds.Tables["iq"].Rows[0]["to"].ToString();
                        if (convoId != null && convoId != string.Empty && MainFrameControl.chatColleaguesListControl != null && pushData.strUserName != string.Empty)
                        {
                            Thread muteUnMutethread = new Thread(delegate ()
                            {
                                MainFrameControl.chatColleaguesListControl.UnMuteConvo(convoId);
                            }
                              );
                            muteUnMutethread.SetApartmentState(ApartmentState.STA);
                            muteUnMutethread.Start();


                        }

                    }
                    else if (ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() == "UDC")
                    {
                        string convoId = ds.Tables["iq"].Rows[0]["to"].ToString();
                        string strChatMessage = ds.Tables["iq"].Rows[0]["desc"].ToString();
                        string type = ds.Tables["iq"].Rows[0]["to"].ToString();
                        if (convoId != null && convoId != string.Empty)
                        {
                            if (MainFrameControl.tabchatscreen != null)
                            {
                                MainFrameControl.tabchatscreen.DeleteConversationFromPush(convoId);
                                MainFrameControl.txtMessage.Text = strChatMessage;
                                MainFrameControl.gridMessage.Visibility = Visibility.Visible;
                                MainFrameControl.MessageGridHideTimer.Start();
                            }
                            MainFrameControl.DeleteConvo(convoId, strChatMessage, type);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, at Debug level, not the stack trace.
                Helper.WriteToLogFile("Push_IQ.cs CheckMessage Ex_= " + ex.Message, LoggingLevel.Debug);
            }
        }

        /// <summary>
        /// Passes desc as the event description and the subtype (DP, DL or WP) as the event id,
        /// with empty strings for the last two arguments. Its own catch logs any failure, so
        /// CheckMessage carries on with the shared steps afterwards.
        /// </summary>
        private void DeviceWipeOut(DataSet ds)
        {
            try
            {
                string event_desc = ds.Tables["iq"].Rows[0]["desc"].ToString();
                string event_id = ds.Tables["system"].Rows[0]["msgSubType"].ToString();
                if (MainFrameControl != null && MainFrameControl.updateUI_Login_Logout != null)
                {
                    MainFrameControl.updateUI_Login_Logout.DeviceWipeOut(event_desc, event_id, "", "");
                }
            }
            catch (Exception e)
            { Helper.WriteToLogFile("Push_IQ.cs DeviceWipeOut Ex_= " + e.Message, LoggingLevel.Debug); }
        }

        /// <summary>
        /// Receiving the user's own presence is taken as proof that the connection is up. Network
        /// availability is set, the login retry counter returns to 1, the reconnect timer returns
        /// to 0 and the online logo is shown, even when the presence value is empty.
        /// </summary>
        private void CheckCustomPresence(System.Data.DataSet ds)
        {
            try
            {
                MainFrameControl.isNetworkAvailable = true;
                Helper.WriteToLogFile("Setting isInReauthenticationProcess=false----1", LoggingLevel.Verbose);
                FenroDorJsonConnector.loginRequestRetryCounter = 1;

                string strPresenceColumn = ds.Tables["iq"].Rows[0]["custom_presence"].ToString();

                string custom_status = string.Empty;
                if (ds.Tables["iq"].Columns.Contains("custom_status"))
                {
                    custom_status = ds.Tables["iq"].Rows[0]["custom_status"].ToString();
                }
                // With no custom_status in the push, Constants.STR_CUSTOMSTATUS_TEXT is used
                // instead when it is non-empty; a push carrying only custom_presence therefore
                // still shows that stored text.
                if (custom_status == string.Empty && Constants.STR_CUSTOMSTATUS_TEXT != string.Empty)
                {
                    custom_status = Constants.STR_CUSTOMSTATUS_TEXT;
                }

                // The header and the presence timer are touched only for a non-empty presence
                // value.
                if (strPresenceColumn != string.Empty)
                {
                    Helper.WriteToLogFile("PushNotification---Subscribe Response presence for self  ::" + strPresenceColumn + "::" + custom_status, LoggingLevel.Debug);
                    MainFrameControl.headertabUserControl.SetPresenceandCustomStatus(strPresenceColumn, custom_status);
                    MainFrameControl.mainApplicationWindowObject.ResetPresenceTimer();
                }
                MainFrameControl.retryConnectionTimer = 0;
                MainFrameControl.SetOnlineLogo();
                //Used to refresh current tab after network disconnections

                if (Constants.refreshCurrentTab)
                {
                    // The flag is cleared before the tab check, so if a tab other than 0 is
                    // selected the pending refresh is dropped, not kept.
                    Constants.refreshCurrentTab = false;
                    if (MainFrameControl.selectedTab == 0)
                    {
                        MainFrameControl.notificationheaderControl.mnuRefresh_Click(null, null);
                    }
                }
            }
            catch (Exception e)
            { Helper.WriteToLogFile("Push_IQ.cs CheckCustomPresence Ex_= " + e.Message, LoggingLevel.Debug); }
        }
    }
}
