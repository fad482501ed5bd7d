/*
 * Shows and hides one chat screen's menu items by conversation type and site settings, and runs
 * the actions behind them: transcript copy, mute and unmute, follow, leave, delete, rename, the
 * add-member setting, group picture upload and the member list. Every action works on the single
 * ChatScreen given to the constructor and on its current conversation. Server calls use a new
 * FenroDorJsonConnector each time, and several run off the UI thread before returning through the
 * screen's Dispatcher. Replies with an error table are checked for a suspended domain or
 * deactivated user, which starts logout and ends the action. The rest swap menu icons on hover.
 */
using SeldaTra;
using DorteVan.Data;
using DorteVan.HelperClasses;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.Data;
using System.ComponentModel;
using Microsoft.Win32;
using System.Xml;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using DorteVan.WPFWindow;
using System.Text;

namespace DorteVan
{
    /// <summary>
    /// Holds one ChatScreen reference for its whole life. Most methods do nothing when that
    /// reference is null. Nearly every method wraps its body in a try/catch that writes the message
    /// to the log file and swallows it, so a failing step leaves any earlier UI changes in place
    /// rather than rolling them back.
    /// </summary>
    public class MenuActions
    {
        //common instance of mainframe class which shouldn't be lost
        private ChatScreen chatScreen = null;
        /// <summary>
        /// Static event typed by the GroupImSetting delegate declared at the end of the class,
        /// carrying a setting string and an error flag. Because it is static, one subscriber list
        /// is shared by every MenuActions instance, not kept per screen.
        /// </summary>
        public static event GroupImSetting _GroupImSetting;

        /// <summary>
        /// Stores the screen whose controls and conversation all actions read and write. With a
        /// null screen, most public methods skip their body. The private helpers and the upload and
        /// delete workers have no null check, so they would throw, and their catch blocks log it.
        /// </summary>
        public MenuActions(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        #region public functions
        /// <summary>
        /// Sets the more-menu layout from conversation.type. "groupchat" and "huddle" hide the
        /// one-to-one more menu and decide the group delete-message item. "chat" shows the
        /// one-to-one more menu, arranges follow and create-group by the follow state, and decides
        /// the one-to-one delete-message item. Any other type, including differently cased text
        /// such as "Chat", changes nothing, because the comparisons are exact.
        /// </summary>
        public void CheckMenu(ConversationData conversation, MainFrame mainFrameControl)
        {
            try
            {
                if (chatScreen != null)
                {
                    if (conversation.type == "groupchat" || conversation.type == "huddle")
                    {
                        chatScreen.gridMoreMenuchat.Visibility = Visibility.Collapsed;
                        // The screen's own delete check is read as "hide when true": a true result
                        // collapses the group delete-message item and false shows it. The same
                        // reading is applied to the chat check further down.
                        if (chatScreen.CheckDeleteMenuGroupSetting())
                        { chatScreen.mnuDeleteMessage.Visibility = Visibility.Collapsed; }
                        else
                        { chatScreen.mnuDeleteMessage.Visibility = Visibility.Visible; }
                    }
                    else if (conversation.type == "chat")
                    {
                        chatScreen.gridMoreMenuchat.Visibility = Visibility.Visible;

                        // Asks ContactCardHelper.GetFollow whether the current user already
                        // follows the other person in the conversation, passing the conversation's
                        // userID and the main frame given by the caller. The answer decides which
                        // item closes the menu with the bottom style.
                        bool existingFollow = DorteVan.HelperClasses.ContactCardHelper.GetFollow(conversation.userID, mainFrameControl);
                        if (existingFollow)
                        {
                            // When the other user is already followed, the follow item is hidden
                            // and create-group takes the bottom style, so the last visible entry
                            // in the menu keeps the bottom look.
                            chatScreen.mnuFollow.Visibility = Visibility.Collapsed;
                            chatScreen.SetBottomMenuItem(chatScreen._mnuCreateGroupConversation);
                        }
                        else
                        {
                            // When the other user is not followed, create-group goes back to the
                            // plain style and follow takes the bottom style, because follow
                            // becomes the last entry.
                            chatScreen.SetSimpleMenuItem(chatScreen._mnuCreateGroupConversation);
                            chatScreen.SetBottomMenuItem(chatScreen.mnuFollow);
                            // A user_type of "G", in any case, hides follow even though the user
                            // is not followed yet. ToUpper on a null user_type throws, and the
                            // outer catch logs it after the styles above were already set.
                            if (conversation.user_type.ToUpper() == "G")
                            {
                                chatScreen.mnuFollow.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                chatScreen.mnuFollow.Visibility = Visibility.Visible;
                            }

                        }
                        // Applies the one-to-one delete setting to _mnuDeleteMessage. This is a
                        // different control from the group menu's mnuDeleteMessage handled in the
                        // branch above.
                        if (chatScreen.CheckDeleteMenuChatSetting())
                        { chatScreen._mnuDeleteMessage.Visibility = Visibility.Collapsed; }
                        else
                        { chatScreen._mnuDeleteMessage.Visibility = Visibility.Visible; }

                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("CheckMenu.cs CheckMenu" + e.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Returns true when the site's one-to-one delete setting means the delete item should be
        /// hidden. Only "N", in any case, gives true. "U", any other value, a null screen, or an
        /// exception while reading the setting all give false. A caller that hides on true
        /// therefore keeps the item visible for unknown settings.
        /// </summary>
        public bool CheckDeleteMenuChatSetting()
        {
            try
            {
                if (chatScreen != null)
                {
                    // The "U" branch returns the same false as the fall-through at the end of the
                    // method. It makes that value explicit rather than adding a case.
                    if (chatScreen.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "U")
                    {
                        return false;
                    }
                    else if (chatScreen.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "N")
                    {
                        //delete chat is None
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("CheckMenu.cs CheckMenu" + e.Message, LoggingLevel.Error);
            }
            // Reached for a null screen, for a setting other than "U" or "N", or after an
            // exception has been logged.
            return false;
        }

        /// <summary>
        /// Returns true when group message deletion should be hidden for the current user. Setting
        /// "A" allows only users whose site userType is "S" or who created the conversation, and
        /// hides it from everyone else. "N" hides it from all users. Any other setting, a null
        /// screen or an exception gives false. Example: setting "a", userType "u", and a creator_id
        /// that differs from UserPrimaryID: "A" matches after upper-casing, neither test passes, so
        /// the result is true.
        /// </summary>
        public bool CheckDeleteMenuGroupSetting()
        {
            try
            {
                if (chatScreen != null)
                {
                    if (chatScreen.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "A")
                    {
                        //delete chat is only for admins
                        if (chatScreen.MainFrameControl.CurrentSite.userType.ToUpper() == "S" || chatScreen.conversation.creator_id == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                        {
                            // A user of type "S" or the conversation's creator keeps the delete
                            // item even under the admin-only setting.
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else if (chatScreen.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "N")
                    {
                        //delete chat is none
                        return true;
                    }

                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("CheckMenu.cs CheckDeleteMenuGroupSetting" + e.Message, LoggingLevel.Error);
            }
            // Fall-through result for unknown settings, a null screen or a logged exception. It
            // leaves deletion visible to callers that hide on true.
            return false;
        }

        /// <summary>
        /// Applies the local effects of a mute. It shifts the chat name 35 units to the right and
        /// marks the in-memory conversation as muted. It sends nothing to the server.
        /// ConversationMute calls it after building the mute banner.
        /// </summary>
        public void SetAfterMuteMenuItem()
        {
            try
            {
                if (chatScreen != null)
                {
                    chatScreen.txtChatUserName.Padding = new Thickness(35, 0, 0, 0);
                    // If no conversation is loaded yet, only the padding changes and the mute flag
                    // is left alone.
                    if (chatScreen.conversation != null)
                    {
                        chatScreen.conversation.mute = true;
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("CheckMenu.cs SetAfterMuteMenuItem" + e.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Undoes SetAfterMuteMenuItem. It removes the name padding, clears the conversation's mute
        /// flag and resets the leave item: manipulation off, no tooltip, full opacity and the
        /// single-item style. It is called after a confirmed unmute and when a group is shown
        /// unmuted.
        /// </summary>
        public void SetAfterUnMuteMenuItem()
        {
            try
            {
                if (chatScreen != null)
                {
                    chatScreen.txtChatUserName.Padding = new Thickness(0, 0, 0, 0);
                    // This line has no conversation null check. If it throws, the catch logs the
                    // error, and the padding has already been reset.
                    chatScreen.conversation.mute = false;
                    chatScreen.mnuLeaveChat.IsManipulationEnabled = false;
                    chatScreen.mnuLeaveChat.ToolTip = null;
                    chatScreen.mnuLeaveChat.Opacity = 1;
                    // FindResource searches the screen's resource scope and throws when the
                    // "SimpleSingleMenuItem" key is missing. The catch then logs the error, and
                    // the earlier property changes stay applied.
                    chatScreen.mnuLeaveChat.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("CheckMenu.cs SetAfterUnMuteMenuItem" + e.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Takes the screen out of service when the current user's id appears in the string of
        /// added or removed ids. The match is a substring test on the whole string; for example,
        /// UserPrimaryID "42" is found in "17,42,8". An empty string is skipped before the search.
        /// </summary>
        public void setMenuBaseOnRemoveIDs(string addedOrRemoveIDs)
        {
            try
            {
                if (chatScreen != null && addedOrRemoveIDs != string.Empty && addedOrRemoveIDs.Contains(chatScreen.MainFrameControl.CurrentSite.UserPrimaryID))
                {
                    // The send box's enabled state works as a once-only flag. The first matching
                    // call hides leave, mute, team list and refresh, disables the send box and
                    // restyles copy as the only item. Later calls find it disabled and change
                    // nothing.
                    if (chatScreen.gridSendBox.IsEnabled)
                    {
                        chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;
                        chatScreen.mnuMuteConvo.Visibility = Visibility.Collapsed;
                        chatScreen.btnTeamList.Visibility = Visibility.Collapsed;
                        chatScreen.mnuRefreshChat.Visibility = Visibility.Collapsed;
                        chatScreen.gridSendBox.IsEnabled = false;
                        chatScreen.mnuCopyChat.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("CheckMenu.cs setMenuBaseOnRemoveIDs" + e.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Switches between the one-to-one more menu (flag false) and the group more menu (flag
        /// true). With flag true, a huddle goes to ConversationHuddleChat. Any other group gets the
        /// settings item only if it is ad hoc, a leave item chosen by role, and a mute header, icon
        /// and banner that match conversation.mute.
        /// </summary>
        public void setMoreMenuVisibility(bool flag)
        {
            try
            {
                if (chatScreen != null)
                {
                    if (flag)
                    {
                        if (chatScreen.conversation.type == "huddle")
                        { //Just apply for Hudd conversation  type. 
                            ConversationHuddleChat();
                        }
                        else
                        {
                            chatScreen.gridMoreMenuchat.Visibility = Visibility.Collapsed;
                            chatScreen.gridMoreMenu.Visibility = Visibility.Visible;
                            // sub_type is compared exactly with "ADHOC" twice. This first test
                            // only shows or hides the group settings item; the second one below
                            // decides the leave item.
                            if (chatScreen.conversation.sub_type == "ADHOC")
                            {
                                chatScreen.mnuSetGroupSetting.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                chatScreen.mnuSetGroupSetting.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            if (chatScreen.conversation.sub_type == "ADHOC")
                            {
                                // The creator of an ad hoc group is never offered leave. Other
                                // members are offered it unless the group's is_default is "TRUE"
                                // in any case. is_default is upper-cased, so a null value throws
                                // and the catch logs it.
                                if (chatScreen.conversation.creator_id == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;

                                }
                                else
                                {
                                    if (chatScreen.conversation.is_default.ToUpper() == "TRUE")
                                    {
                                        chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        // Showing leave also shows the fourth separator. The
                                        // branches that hide leave do not touch the separator, so
                                        // it keeps whatever visibility it already had.
                                        chatScreen.mnuLeaveChat.Visibility = Visibility.Visible;
                                        chatScreen.mnuFourthSeparator.Visibility = System.Windows.Visibility.Visible;
                                    }

                                }
                            }
                            else
                            {
                                // A group that is not ad hoc gives mute the bottom style and hides
                                // leave.
                                chatScreen.mnuMuteConvo.Style = (Style)chatScreen.FindResource("SimpleBottomMenuItem");
                                chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;
                            }
                            // A muted conversation goes through ConversationMute, which shows the
                            // banner and sets the tooltip and the unmute header. Otherwise the
                            // banner is hidden, the header and icon are set for muting, and
                            // SetAfterUnMuteMenuItem resets the padding and the leave item.
                            if (chatScreen.conversation.mute)
                            {
                                ConversationMute();
                            }
                            else
                            {
                                chatScreen.gridMuteConvo.Visibility = Visibility.Collapsed;
                                // The header text also serves as the mute state. MuteConvo and the
                                // mute hover handlers compare it, ignoring case, with "Mute Group"
                                // and "Unmute Group", so it must stay one of those two phrases.
                                chatScreen.mnuMuteConvo.Header = "Mute Group".ToUpper();
                                chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/mute.png");
                                SetAfterUnMuteMenuItem();
                            }
                        }
                    }
                    else
                    {
                        // Flag false: the one-to-one more menu is shown and the group more menu
                        // hidden. No other items are changed.
                        chatScreen.gridMoreMenuchat.Visibility = Visibility.Visible;
                        chatScreen.gridMoreMenu.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("CheckMenu.cs setMenuBaseOnRemoveIDs" + e.Message, LoggingLevel.Error);
            }
        }

        //Just apply for Hudd conversation type. 
        private void ConversationHuddleChat()
        {
            try
            {

                //  Display grid menu for one huddle chat type conversation.

                chatScreen.gridMoreMenuchat.Visibility = Visibility.Collapsed;
                // Huddle layout: hides refresh, leave and mute, gives copy the single-item style
                // and shows the group more menu. Items not named here keep whatever visibility was
                // set elsewhere.
                chatScreen.mnuRefreshChat.Visibility = Visibility.Collapsed;
                chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;
                chatScreen.mnuMuteConvo.Visibility = Visibility.Collapsed;
                chatScreen.mnuCopyChat.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");
                chatScreen.gridMoreMenu.Visibility = Visibility.Visible;


            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("CheckMenu.cs ConversationHuddleChat" + e.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Puts the screen into its muted look: banner shown, "UNMUTE GROUP" header, unmute icon,
        /// and a tooltip built from conversation.mute_end_time. It then calls SetAfterMuteMenuItem
        /// for the padding and the in-memory flag. It is only reached from setMoreMenuVisibility
        /// for a muted group.
        /// </summary>
        private void ConversationMute()
        {
            try
            {
                chatScreen.gridMuteConvo.Visibility = Visibility.Visible;
                chatScreen.mnuMuteConvo.Header = "Unmute Group".ToUpper();
                chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/unmute.png");
                // The DateTime starts at the current time only as a placeholder. It is used only
                // if the parse below succeeds.
                DateTime dt = DateTime.Now;
                string muteEndTime = chatScreen.conversation.mute_end_time;
                bool isIntTypeDate = false;

                try
                {
                    // The end time is first parsed as a long and converted with
                    // Helper.GetDateTime. long.Parse throws on empty, null, non-numeric or
                    // out-of-range text. The inner catch turns that into the raw-string fallback,
                    // so the mute display carries on.
                    dt = Helper.GetDateTime(long.Parse(chatScreen.conversation.mute_end_time));
                    isIntTypeDate = true;
                }
                catch (Exception ex)
                {
                    muteEndTime = chatScreen.conversation.mute_end_time;
                }

                // The empty and "0" tests look at the raw field, not at the parse result. So "0",
                // which does parse, still gets the plain tooltip with no end time.
                if (chatScreen.conversation.mute_end_time != string.Empty && chatScreen.conversation.mute_end_time != "0")
                {
                    if (isIntTypeDate)
                    {
                        // The "MMM d, h:mm tt" format depends on the current culture. Example: a
                        // parsed value that converts to 5 March at 14:30 shows as "Mar 5, 2:30 PM"
                        // under an English culture. Text that did not parse is shown exactly as
                        // stored.
                        muteEndTime = dt.ToString("MMM d, h:mm tt");
                    }
                    else
                    {
                        muteEndTime = chatScreen.conversation.mute_end_time;
                    }
                    chatScreen.imageMute.ToolTip = string.Format("This conversation is muted until {0}", muteEndTime);
                }
                else
                {
                    chatScreen.imageMute.ToolTip = "This conversation is muted";
                }
                SetAfterMuteMenuItem();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("CheckMenu.cs ConversationMute" + e.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Builds a plain-text transcript of the chat list and copies it to the clipboard. The item
        /// collection is captured here and walked later in a callback queued with BeginInvoke, so
        /// this method returns before any copying happens. Each item is tested in turn as a sent
        /// message, received message, date separator or system message. The first type that matches
        /// writes its lines, and items of any other type add nothing.
        /// </summary>
        public void ImgCopyChat_MouseLeftButtonDown()
        {
            try
            {
                if (chatScreen != null)
                {

                    chatScreen.setTeamMemberBackground(false);
                    string strSendMessage = string.Empty;
                    string strReceiveMessage = string.Empty; ;
                    StringBuilder strCopyText = new StringBuilder();
                    ItemCollection listBoxitemCollection = chatScreen.ChatListBox.Items;
                    chatScreen.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            bool isDataAdded = false;
                            string strChildName = string.Empty;
                            string[] splitArray = null;
                            UC_ChatSendMessageControl chatSendMessage = null;
                            UC_ChatReceiveMessageControl chatReceiveMessage = null;
                            UC_ChatDateSepratorControl datetimecontrol = null;
                            UC_ChatSystemMessageControl systemMessage = null; //Creating instance of system message
                            for (int i = 0; i < listBoxitemCollection.Count; i++)
                            {
                                // Per-item state is reset at the top of every pass so that a match
                                // or split result from one item cannot carry into the next.
                                isDataAdded = false;
                                splitArray = null;
                                strChildName = string.Empty;

                                chatSendMessage = listBoxitemCollection[i] as UC_ChatSendMessageControl;
                                if (chatSendMessage != null)
                                {
                                    isDataAdded = true;
                                    // The displayed time is split on single spaces, and pieces 2
                                    // and 3 are joined with no space between them. Example: a time
                                    // text of "Today at 3:05 PM" splits into Today, at, 3:05 and
                                    // PM, which gives "3:05PM" inside the brackets.
                                    splitArray = System.Text.RegularExpressions.Regex.Split(chatSendMessage.txtchatSendTime.Text, " ");
                                    if (splitArray.Length > 1)
                                    {
                                        if (chatSendMessage.Sentmessage.body != string.Empty)
                                        {
                                            // Own messages are labelled with the current site's
                                            // user name, passed through
                                            // Helper.GetSpecialCharactersFromString. Each line
                                            // takes the form "Name [time] : body" followed by
                                            // CRLF.
                                            strSendMessage = string.Format("{0} [{1}] : {2}", Helper.GetSpecialCharactersFromString(chatScreen.MainFrameControl.CurrentSite.UserName), splitArray[2] + splitArray[3], chatSendMessage.Sentmessage.body);
                                            strCopyText.Append(strSendMessage + "\r\n");
                                        }
                                        // An attachment adds a separate line that carries mlink in
                                        // place of the body. A message with both text and a file
                                        // therefore produces two lines with the same name and
                                        // time.
                                        if (!String.IsNullOrEmpty(chatSendMessage.Sentmessage.attachmentId))
                                        {
                                            strSendMessage = string.Format("{0} [{1}] : {2}", Helper.GetSpecialCharactersFromString(chatScreen.MainFrameControl.CurrentSite.UserName), splitArray[2] + splitArray[3], chatSendMessage.Sentmessage.mlink);
                                            strCopyText.Append(strSendMessage + "\r\n");
                                        }
                                    }
                                }
                                // isDataAdded skips the remaining type tests once one cast has
                                // matched, so each list item contributes through only one branch.
                                if (!isDataAdded)
                                {
                                    chatReceiveMessage = listBoxitemCollection[i] as UC_ChatReceiveMessageControl;
                                    if (chatReceiveMessage != null)
                                    {
                                        isDataAdded = true;
                                        // Received messages are split the same way as sent ones.
                                        // The name comes from the message control's displayed user
                                        // name, not from the site user.
                                        splitArray = System.Text.RegularExpressions.Regex.Split(chatReceiveMessage.txtchatReceiveTime.Text, " ");
                                        if (chatReceiveMessage.Receivemessage.body != string.Empty)
                                        {
                                            strReceiveMessage = string.Format("{0} [{1}] : {2}", chatReceiveMessage.txtchatUseName.Text, splitArray[2] + splitArray[3], chatReceiveMessage.Receivemessage.body);
                                            strCopyText.Append(strReceiveMessage + "\r\n");
                                        }
                                        if (!String.IsNullOrEmpty(chatReceiveMessage.Receivemessage.attachmentId))
                                        {
                                            strReceiveMessage = string.Format("{0} [{1}] : {2}", chatReceiveMessage.txtchatUseName.Text, splitArray[2] + splitArray[3], chatReceiveMessage.Receivemessage.mlink);
                                            strCopyText.Append(strReceiveMessage + "\r\n");
                                        }
                                    }
                                }
                                if (!isDataAdded)
                                {
                                    datetimecontrol = listBoxitemCollection[i] as UC_ChatDateSepratorControl;
                                    if (datetimecontrol != null)
                                    {
                                        isDataAdded = true;
                                        // A date separator becomes a line of dashes on both sides
                                        // of the date shown in the control.
                                        strReceiveMessage = string.Format("-------------------{0}-------------------", datetimecontrol.tblkActualDate.Text) + "\r\n";
                                        strCopyText.Append(strReceiveMessage);
                                    }
                                }
                                if (!isDataAdded)
                                {
                                    systemMessage = listBoxitemCollection[i] as UC_ChatSystemMessageControl;
                                    if (systemMessage != null)
                                    {
                                        isDataAdded = true;
                                        // System messages are copied exactly as displayed, with no
                                        // name or time added.
                                        strReceiveMessage = systemMessage.txtblkSystemMessage.Text + "\r\n";
                                        strCopyText.Append(strReceiveMessage);
                                    }
                                }
                            }

                            // The clipboard and the confirmation banner are used only when the
                            // list holds more than one item. With zero or one item, the text built
                            // above is discarded.
                            if (listBoxitemCollection.Count > 1)
                            {
                                try
                                {
                                    // A clipboard failure, for example when another process has
                                    // the clipboard open, is swallowed. The analytics event after
                                    // it is then skipped, and the banner below is shown either
                                    // way.
                                    Clipboard.SetDataObject(strCopyText.ToString());
                                    GoogleAnalyticsLogger.LogEvent("Message", "Copy Conversation");

                                }
                                catch (Exception ex)
                                {
                                }
                                // The banner reports the copy, and the screen's hide timer is
                                // started so that it disappears later on its own.
                                chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                                chatScreen.txtChatMessage.Text = "Conversation copied to clipboard.";
                                chatScreen.setTeamMemberBackground(false);
                                chatScreen.ChatMessageGridHideTimer.Start();
                            }
                            // Drops the captured collection reference once the walk has finished.
                            listBoxitemCollection = null;
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("MenuAction.cs  ImgCopyChat_MouseLeftButtonDown Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }

                    }));
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("CheckMenu.cs imgCopyChat_MouseLeftButtonDown" + e.Message, LoggingLevel.Error);
            }
        }

        // mnuinfo_Click
        public void Mnuinfo_Click()
        {
            try
            {
                if (chatScreen != null)
                {
                    // Opens the other user's profile for any conversation type except "groupchat".
                    // The profile window is created once and kept on the main frame. Later clicks
                    // reuse it and only update its conversation id before calling ShowProfile with
                    // the conversation's userID and the name shown in the header.
                    if (chatScreen.conversation.type != "groupchat")
                    {
                        if (chatScreen.MainFrameControl.OtherUserProfileWindow == null)
                        {
                            chatScreen.MainFrameControl.OtherUserProfileWindow = new ProfileWindow(chatScreen.MainFrameControl, chatScreen.conversation.id);
                            // Closed is wired to the screen's profile_Closed only when the window
                            // is created, so reusing the window never attaches the handler twice.
                            // The window is owned by tabchatscreen.
                            chatScreen.MainFrameControl.OtherUserProfileWindow.Closed += new EventHandler(chatScreen.profile_Closed);
                            chatScreen.MainFrameControl.OtherUserProfileWindow.Owner = chatScreen.MainFrameControl.tabchatscreen;
                        }
                        chatScreen.MainFrameControl.OtherUserProfileWindow.conversationID = chatScreen.conversation.id;
                        chatScreen.MainFrameControl.OtherUserProfileWindow.ShowProfile(false, chatScreen.conversation.userID, false, false, chatScreen.txtChatUserName.Text);
                    }
                    // Resets the team-member background whatever the conversation type, including
                    // group chats that open no profile.
                    chatScreen.setTeamMemberBackground(false);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_Click" + e.Message, LoggingLevel.Error);
            }
        }

        // click to unmute the convo group
        public void GridUnMuteConvo()
        {
            try
            {
                if (chatScreen != null)
                {
                    // Starts an unmute from the muted banner. It shows the progress bar, hides the
                    // banner, the edit grid and the group more menu, and disables member controls.
                    // Then it runs UnmuteConversation asynchronously. UnmuteConversation
                    // re-enables these controls when the reply arrives, except on the logout path.
                    chatScreen.ProgressBarUpload.Visibility = Visibility.Visible;
                    //Set the visibility of grid to collapsed
                    chatScreen.gridMuteConvo.Visibility = Visibility.Collapsed;
                    chatScreen.setTeamMemberBackground(false);
                    chatScreen.gridUserEditInfo.Visibility = Visibility.Collapsed;
                    chatScreen.gridMemberMenu.IsEnabled = false;
                    chatScreen.mnuViewMembers.IsEnabled = false;
                    chatScreen.gridMoreMenu.Visibility = Visibility.Collapsed;

                    // The delegate's BeginInvoke runs UnmuteConversation off the UI thread, so the
                    // request does not freeze the screen. No EndInvoke is called, and errors are
                    // handled inside UnmuteConversation's own catch.
                    DoWorkOneArgDelegate unMuteChatHandler = new DoWorkOneArgDelegate(UnmuteConversation);
                    unMuteChatHandler.BeginInvoke(null, null);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_Click" + e.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Sends the unmute request on the calling thread, then does all UI work in a callback
        /// queued on the screen's dispatcher. Both callers start it through BeginInvoke. A reply of
        /// "OK" in any case switches the screen to the unmuted look. A reply the main frame treats
        /// as a suspension starts logout. Anything else shows an error and shows the banner again.
        /// </summary>
        public void UnmuteConversation()
        {
            try
            {
                if (chatScreen != null)
                {
                    // A new connector pointed at the current site's URL. Each action in this class
                    // builds its own connector.
                    FenroDorJsonConnector chttpConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                    string strResult = chttpConnector.SetUnMuteConvo(chatScreen.conversation.id);
                    chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            if (strResult != string.Empty)
                            {
                                // The reply is parsed into a DataSet only to look for an "error"
                                // table. It is parsed again below for the suspension check.
                                if (chttpConnector.GetDataSetFromJSON(strResult).Tables["error"] != null)
                                {
                                    System.Data.DataSet tempDataSet = chttpConnector.GetDataSetFromJSON(strResult);
                                    // checkDomainSuspendedOrUserDeActivated reads the error table.
                                    // Only when it reports a suspended domain or a deactivated
                                    // user does the method log out and return early. Other error
                                    // replies fall through to the "OK" test and get the generic
                                    // error.
                                    bool hasUserDetailsIssue = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                    if (hasUserDetailsIssue)
                                    {
                                        chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            try
                                            {
                                                // doLogout is wrapped in
                                                // UpdateNotificationUIDelegate and started through
                                                // BeginInvoke, so it runs off the dispatcher thread.
                                                // The error data set is then passed to
                                                // getErrorMessageString on the UI thread.
                                                MenuActions.UpdateNotificationUIDelegate doLogoutHandle = new MenuActions.UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                                doLogoutHandle.BeginInvoke(null, null);
                                                chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                            }
                                            catch (Exception ex)
                                            {
                                                Helper.WriteToLogFile("MenuAction.cs  UnmuteConversation Ex_" + ex.Message, LoggingLevel.Error, null, false);
                                            }
                                        }));
                                        // Returning here skips the restore steps below, so the
                                        // progress bar and the disabled controls stay as they are
                                        // while logout proceeds.
                                        return;
                                    }
                                }
                            }
                            if (strResult != null && strResult != string.Empty && strResult.ToUpper() == "OK")
                            {
                                chatScreen.gridMuteConvo.Visibility = Visibility.Collapsed;
                                chatScreen.mnuMuteConvo.Header = "Mute Group".ToUpper();
                                chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/mute.png");
                                SetAfterUnMuteMenuItem();
                            }
                            else
                            {
                                // On any reply other than "OK", the banner is shown again and the
                                // generic unexpected-error message appears. The restore steps
                                // after this still run.
                                chatScreen.gridMuteConvo.Visibility = Visibility.Visible;
                                ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                            }
                            // Restores the controls GridUnMuteConvo changed and also shows the
                            // user info and close grids. This runs after both success and failure.
                            chatScreen.ProgressBarUpload.Visibility = Visibility.Collapsed;
                            chatScreen.setTeamMemberBackground(false);
                            chatScreen.gridUserEditInfo.Visibility = Visibility.Collapsed;
                            chatScreen.gridUserInfo.Visibility = Visibility.Visible;
                            chatScreen.gridMemberMenu.IsEnabled = true;
                            chatScreen.mnuViewMembers.IsEnabled = true;
                            chatScreen.gridMoreMenu.Visibility = Visibility.Visible;
                            chatScreen.closeGrid.Visibility = Visibility.Visible;
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("MenuAction.cs  UnmuteConversation Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_Click" + e.Message, LoggingLevel.Error);
            }
        }

        // to delete the convo
        public void DeleteConv()
        {
            try
            {
                if (chatScreen != null)
                {

                    // Deletes the group after a plan check and a Yes/No confirmation. When
                    // Helper.CheckFeatureIsSupportedByDomainPlan reports that the domain plan
                    // lacks "DeleteTeam", showUpgradeToEnterpriserVersionMessage is called instead
                    // and nothing is deleted.
                    if (Helper.CheckFeatureIsSupportedByDomainPlan(chatScreen.MainFrameControl.CurrentSite.domain_plan, "DeleteTeam"))
                    {
                        bool result = false;
                        string txtdelete_message = "Deleting the group will result in all messages being deleted. This operation is irreversible. Are you sure you want to delete the group?";
                        ConnectorHelper.ShowMessage(txtdelete_message, "Office Chat", "YesNo", "Question", chatScreen.MainFrameControl.tabchatscreen);
                        // The answer is read from the static ConnectorHelper.mstrResult as soon as
                        // ShowMessage returns. Only "YES" in any case confirms; any other value
                        // cancels without a request.
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                        { result = true; }
                        if (result == true)
                        {
                            // A confirmed delete runs CalldeleteConversationServiceCall
                            // asynchronously through the delegate's BeginInvoke.
                            UpdaterDelegate remuteChatHandler = new UpdaterDelegate(CalldeleteConversationServiceCall);
                            remuteChatHandler.BeginInvoke(null, null);
                        }
                    }
                    else
                    {
                        chatScreen.MainFrameControl.showUpgradeToEnterpriserVersionMessage(chatScreen.MainFrameControl.tabchatscreen, 4);
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("MenuActions.cs DeleteConv" + e.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Sends the delete request and reacts only to failure. An error reply that the main frame
        /// treats as a suspension leads to logout. A reply without an "ms_response" table shows a
        /// retry message in the banner. A reply that has ms_response produces no UI change in this
        /// method.
        /// </summary>
        public void CalldeleteConversationServiceCall()
        {
            try
            {
                FenroDorJsonConnector chttpConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                string strResult = chttpConnector.DeleteConversation(chatScreen.conversation.id);
                // The reply is parsed once at the start for the ms_response test further down. The
                // error check parses the same text again.
                DataSet resultSet = chttpConnector.GetDataSetFromJSON(strResult);
                if (strResult != string.Empty)
                {
                    if (chttpConnector.GetDataSetFromJSON(strResult).Tables["error"] != null)
                    {
                        System.Data.DataSet tempDataSet = chttpConnector.GetDataSetFromJSON(strResult);
                        bool hasUserDetailsIssue = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (hasUserDetailsIssue)
                        {
                            // The logout path is queued on the main frame's dispatcher. The
                            // failure banner further down uses the screen's dispatcher.
                            chatScreen.MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    MenuActions.UpdateNotificationUIDelegate doLogoutHandle = new MenuActions.UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                    doLogoutHandle.BeginInvoke(null, null);
                                    chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("ChatScreen.CalldeleteConversationServiceCall 1():- " + ex.Message, LoggingLevel.Error);
                                }
                            }));
                            return;
                        }
                    }
                }
                string SuccessorErrormsg = string.Empty;

                if (resultSet.Tables["ms_response"] == null)
                {
                    SuccessorErrormsg = "Sorry! Unable to delete team conversation at this time. Please try again!";
                    // Dispatcher.Invoke is used here, not BeginInvoke, so the worker thread waits
                    // until the banner text is set and its hide timer started.
                    chatScreen.Dispatcher.Invoke(new UpdaterDelegate(delegate
                    {
                        try
                        {
                            chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                            chatScreen.txtChatMessage.Text = SuccessorErrormsg;
                            chatScreen.ChatMessageGridHideTimer.Start();
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("ChatScreen.CalldeleteConversationServiceCall 2():- " + ex.Message, LoggingLevel.Error);
                        }
                    }));
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("ChatScreen.CalldeleteConversationServiceCall():- " + e.Message, LoggingLevel.Error);
            }
        }

        // To follow the conversation
        public void FollowClick()
        {
            try
            {
                if (chatScreen != null)
                {
                    // Changes the menu before the server answers: create-group takes the bottom
                    // style and follow is hidden. A reply that has no error table and is not the
                    // success text rolls this back. An error-table reply that is not a suspension
                    // leaves the menu as set here.
                    chatScreen.SetBottomMenuItem(chatScreen._mnuCreateGroupConversation);
                    chatScreen.mnuFollow.Visibility = Visibility.Collapsed;
                    // The request runs on a new thread set to STA, not on the dispatcher. Every UI
                    // change afterwards goes back through the screen's dispatcher.
                    ThreadStart threadStart = new ThreadStart(delegate
                    {
                        FenroDorJsonConnector chttpConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                        string result = chttpConnector.setFollowUnFollowFlag(chatScreen.conversation.userID, true);
                        // The error check needs a non-empty reply. Empty replies and replies
                        // without an error table both go to the else branch and are compared with
                        // the success text.
                        if (result != string.Empty && chttpConnector.GetDataSetFromJSON(result).Tables["error"] != null)
                        {
                            System.Data.DataSet tempDataSet = chttpConnector.GetDataSetFromJSON(result);
                            bool hasUserDetailsIssue = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            if (hasUserDetailsIssue)
                            {
                                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        MenuActions.UpdateNotificationUIDelegate doLogoutHandle = new MenuActions.UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                        doLogoutHandle.BeginInvoke(null, null);
                                        chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MenuAction.cs  FollowClick Ex_" + ex.Message, LoggingLevel.Error, null, false);
                                    }
                                }));
                                return;
                            }
                        }
                        else
                        {
                            // Success is recognised only by the exact reply text "Successfully
                            // Followed!", compared case-insensitively by upper-casing both sides.
                            if (result.ToUpper() == "Successfully Followed!".ToUpper())
                            {
                                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        if (chatScreen.MainFrameControl != null && chatScreen.MainFrameControl.footerUserControl != null)
                                        {
                                            // On success it closes any colleague search, shows a
                                            // "You are now following" banner with the header name,
                                            // reloads the colleague list and asks the main frame
                                            // to update the profile window's menu for this user.
                                            chatScreen.MainFrameControl.footerUserControl.imgCancelSearch_MouseLeftButtonDown(null, null);
                                            chatScreen.MainFrameControl.isInSearchMode = false;
                                            chatScreen.txtChatMessage.Text = "You are now following " + chatScreen.txtChatUserName.Text;
                                            chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                                            chatScreen.ChatMessageGridHideTimer.Start();
                                            Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---15", LoggingLevel.Error, null, false);
                                            chatScreen.MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                                            chatScreen.MainFrameControl.updateProfileWindowMenu(chatScreen.conversation.userID, true);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MenuAction.cs  FollowClick Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                                    }
                                }));
                            }
                            else
                            {
                                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        // Rollback: restyles mnuMuteConvo as a plain item and
                                        // makes follow visible again with the bottom style.
                                        chatScreen.SetSimpleMenuItem(chatScreen.mnuMuteConvo);
                                        chatScreen.SetBottomMenuItem(chatScreen.mnuFollow);
                                        chatScreen.mnuFollow.Visibility = Visibility.Visible;
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MenuAction.cs  FollowClick Ex2_" + ex.Message, LoggingLevel.Error, null, false);
                                    }
                                }));
                            }
                        }
                    });
                    Thread thread = new Thread(threadStart);
                    // The thread is marked STA before Start. The apartment state can only be set
                    // before a thread starts.
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("MenuActions.cs FollowClick" + e.Message, LoggingLevel.Error);
            }
        }

        // to leave the converation
        public void LeaveClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {

                    //to display you want to leave the conversation
                    ConnectorHelper.ShowMessage("Are you sure you want to leave this Team conversation?", "Office Chat", "YesNo", "Question", chatScreen.MainFrameControl.tabchatscreen);
                    // The dialog's answer is stored on the screen as leaveConfirmation and then
                    // used as the gate for the request. Only "YES" in any case sets it to true.
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    { chatScreen.leaveConfirmation = true; }
                    else
                    { chatScreen.leaveConfirmation = false; }
                    //if yes then mark leave confirmation as true
                    if (chatScreen.leaveConfirmation)
                    {
                        // The leave request, its parsing and the follow-up UI run together in one
                        // callback queued on the screen's dispatcher at Background priority. They
                        // therefore run on the UI thread after pending higher-priority work such
                        // as rendering.
                        chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                FenroDorJsonConnector chttpConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                                string strLeaveGroupResult = chttpConnector.leaveConversation(chatScreen.conversation.id);

                                if (strLeaveGroupResult != string.Empty)
                                {
                                    if (chttpConnector.GetDataSetFromJSON(strLeaveGroupResult).Tables["error"] != null)
                                    {
                                        System.Data.DataSet tempDataSet = chttpConnector.GetDataSetFromJSON(strLeaveGroupResult);
                                        bool hasUserDetailsIssue = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                        if (hasUserDetailsIssue)
                                        {
                                            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                MenuActions.UpdateNotificationUIDelegate doLogoutHandle = new MenuActions.UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                                doLogoutHandle.BeginInvoke(null, null);
                                                chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                            }));
                                            return;
                                        }
                                    }
                                }
                                // After the suspension check, the reply is read again. An error
                                // table shows its first row's message. An ms_response table means
                                // the user has left. Anything else shows the default
                                // unexpected-error text.
                                DataSet resultSet = chttpConnector.GetDataSetFromJSON(strLeaveGroupResult);
                                if (resultSet.Tables["error"] != null)
                                {
                                    string errorMsg = resultSet.Tables["error"].Rows[0]["message"].ToString();
                                    ConnectorHelper.ShowMessage(errorMsg, "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                                }
                                else if (resultSet.Tables["ms_response"] != null)
                                {
                                    // After a successful leave, the screen runs its own
                                    // after-leave handling, then the inbox is refreshed quietly
                                    // and the colleague list reloaded.
                                    chatScreen.AfterLeaveGroup();
                                    chatScreen.MainFrameControl.InboxControl.SilentRefreshChatInbox();
                                    chatScreen.MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                                }
                                else
                                {
                                    ConnectorHelper.ShowMessage(Constants.STR_DEFAULT_UNEXPECTED_ERROR, "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("MenuAction.cs  LeaveClick Ex_" + ex.Message, LoggingLevel.Error, null, false);
                            }
                        }), DispatcherPriority.Background);
                    }
                    // The routed event is marked handled whether or not the user confirmed, so it
                    // does not bubble to parent menu handlers.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs LeaveClick" + ex.Message, LoggingLevel.Error);
            }
        }

        //to mute the conversation

        public void MuteConvo(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    // The clicked item's header decides the action. "Mute Group" opens the mute
                    // window and "Unmute Group" starts an unmute in the background; any other
                    // header does nothing. The sender must be a MenuItem whose Header is a string.
                    // Otherwise the casts throw and the catch logs it.
                    string strHeader = (string)((MenuItem)sender).Header;

                    if (strHeader.ToUpper() == "Mute Group".ToUpper())
                    {
                        // Only one mute window is open at a time, held in the static
                        // MainFrame.muteConvo. A second click brings the existing window forward
                        // instead of creating another.
                        if (MainFrame.muteConvo == null)
                        {
                            chatScreen.setTeamMemberBackground(false);
                            // The window gets the main frame, the conversation id, the displayed
                            // name and the screen, and is owned by tabchatscreen.
                            MainFrame.muteConvo = new WPFWindow.MuteConvo(chatScreen.MainFrameControl, chatScreen.conversation.id, chatScreen.txtChatUserName.Text, chatScreen);
                            MainFrame.muteConvo.Owner = chatScreen.MainFrameControl.tabchatscreen;
                            MainFrame.muteConvo.Show();
                        }
                        else
                        {
                            MainFrame.muteConvo.Activate();
                        }
                    }
                    else if (strHeader.ToUpper() == "Unmute Group".ToUpper())
                    {
                        // Uses the same background path as GridUnMuteConvo but skips its
                        // preparation: no progress bar is shown and no controls are hidden first.
                        // UnmuteConversation still runs its restore steps when the reply arrives.
                        DoWorkOneArgDelegate unMuteChatHandler = new DoWorkOneArgDelegate(UnmuteConversation);
                        unMuteChatHandler.BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs MuteConvo" + ex.Message, LoggingLevel.Error);
            }

        }

        //to refresh the conversation
        public void RefreshChat(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Hides the earlier-messages control if it exists, shows the please-wait grid
                    // and starts its animation timer, then reloads the conversation through the
                    // screen's RefreshChatMessages.
                    if (chatScreen.ucChatPreviousMessageControl != null)
                    {
                        chatScreen.ucChatPreviousMessageControl.Visibility = Visibility.Hidden;
                    }
                    chatScreen.gridPleaseWait.Visibility = Visibility.Visible;
                    // The new-chat flag is cleared before RefreshChatMessages runs, so the reload
                    // sees the cleared value.
                    chatScreen.tempFlagIsNewChat = false;
                    chatScreen.showPleaseWaitAnimationTimer.Start();
                    chatScreen.RefreshChatMessages();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs RefreshChat" + ex.Message, LoggingLevel.Error);
            }
        }

        //to rename the conversation
        public void RenameChat(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enters rename mode unless the conversation is muted. It swaps the name display
                // for the edit grid, copies the current name into the text box and moves the caret
                // to the end, and disables the member menus. RenameConv restores these controls
                // after a successful rename or when the name is empty or unchanged.
                if (chatScreen != null && !chatScreen.conversation.mute)
                {
                    chatScreen.gridUserEditInfo.Visibility = Visibility.Visible;
                    chatScreen.gridUserInfo.Visibility = Visibility.Collapsed;
                    //Please Set Same name in textBox
                    chatScreen.txtbxRename.Text = chatScreen.txtChatUserName.Text;
                    chatScreen.txtbxRename.Focus();
                    // Putting the caret at the end lets the user keep typing after the current
                    // name without first clicking to position it.
                    chatScreen.txtbxRename.CaretIndex = chatScreen.txtbxRename.Text.Length;
                    chatScreen.gridMemberMenu.IsEnabled = false;
                    chatScreen.mnuViewMembers.IsEnabled = false;
                    chatScreen.gridMoreMenu.Visibility = Visibility.Collapsed;
                    chatScreen.closeGrid.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs RefreshChat" + ex.Message, LoggingLevel.Error);
            }
        }
        // to set a group pcture chat
        public void SetGroupPictureChat(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Lets the user pick one image file through the JPEG, BMP, PNG and GIF filters and
                // uploads it as the group picture. Nothing happens while the conversation is
                // muted. Cancelling the dialog changes nothing except the team-member background
                // reset.
                if (chatScreen != null && !chatScreen.conversation.mute)
                {
                    chatScreen.setTeamMemberBackground(false);
                    // Network availability is read before the dialog opens, so a change while the
                    // dialog is open is not seen by the check below.
                    bool isNetworkAvailable = chatScreen.MainFrameControl.isNetworkAvailable;
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Multiselect = false;
                    openFileDialog.Filter = "JPeg Image(*.JPG)|*.jpg|Bitmap Image(*.BMP)|*.bmp|Png Image(*.PNG)|*.png|Gif Image(*.GIF)|*.gif";
                    // ShowDialog returns a nullable bool, and .Value is false when the user
                    // cancels.
                    if (openFileDialog.ShowDialog().Value)
                    {
                        string filePath = openFileDialog.FileName;
                        string userName = chatScreen.MainFrameControl.CurrentSite.UserName;

                        // FileUploadInfo carries the file path, conversation id, user id and user
                        // name across to UploadGroupProfileImage.
                        FileUploadInfo info = new FileUploadInfo(filePath, chatScreen.conversation.id, chatScreen.MainFrameControl.CurrentSite.UserPrimaryID, userName);
                        chatScreen.ProgressBarUpload.Visibility = Visibility.Visible;
                        chatScreen.gridMoreMenu.Visibility = Visibility.Collapsed;
                        if (isNetworkAvailable)
                        {
                            // The upload runs through DoWorkDownLoadImage.BeginInvoke off the UI
                            // thread. UploadGroupProfileImage hides the progress bar and shows the
                            // menu again on each outcome except the logout path.
                            DoWorkDownLoadImage uploadHandle = new DoWorkDownLoadImage(UploadGroupProfileImage);
                            uploadHandle.BeginInvoke(info, null, null);
                        }
                        else
                        {
                            // Without a network the upload is not attempted: the progress bar and
                            // menu are restored straight away and an error message is shown.
                            chatScreen.ProgressBarUpload.Visibility = Visibility.Collapsed;
                            chatScreen.gridMoreMenu.Visibility = Visibility.Visible;
                            ConnectorHelper.ShowMessage("No network available!!! Try again.", "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                        }
                    }
                    chatScreen.setTeamMemberBackground(false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs RefreshChat" + ex.Message, LoggingLevel.Error);
            }
        }
        //Upload the image
        public void UploadGroupProfileImage(FileUploadInfo info)
        {
            FenroDorJsonConnector chttpConnector = null;
            try
            {
                chttpConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                // A new BackgroundWorker with progress reporting and cancellation support is
                // stored on the screen and passed by reference to UploadImage. The screen
                // therefore holds the worker used by the current upload.
                chatScreen.uploadworker = new BackgroundWorker();
                chatScreen.uploadworker.WorkerReportsProgress = true;
                chatScreen.uploadworker.WorkerSupportsCancellation = true;
                // UploadImage runs synchronously on this background thread with the file path,
                // conversation id, user id and user name.
                string result = chttpConnector.UploadImage(info.FilePath, info.ConversationID, info.UserID, info.UserName, true, ref chatScreen.uploadworker);
                if (result != string.Empty)
                {
                    // The same suspension check as the other actions. A suspension logs out and
                    // returns without hiding the progress bar.
                    if (chttpConnector.GetDataSetFromJSON(result).Tables["error"] != null)
                    {
                        System.Data.DataSet tempDataSet = chttpConnector.GetDataSetFromJSON(result);
                        bool hasUserDetailsIssue = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (hasUserDetailsIssue)
                        {
                            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    MenuActions.UpdateNotificationUIDelegate doLogoutHandle = new MenuActions.UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                    doLogoutHandle.BeginInvoke(null, null);
                                    chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex_" + ex.Message, LoggingLevel.Error, null, false);
                                }
                            }));
                            return;
                        }

                    }
                }
                // A reply of "ERROR" in any case is treated as a failure. Any other reply is
                // converted from JSON to XML under an element named "root", and its SUCCESS child
                // is read.
                if (result.ToUpper() != "ERROR")
                {
                    // JsonConvert.DeserializeXmlNode throws on text that is not valid JSON. The
                    // outer catch then shows the generic upload error.
                    XmlDocument doc = JsonConvert.DeserializeXmlNode(result, "root");
                    XmlElement root = doc.DocumentElement;
                    // root["SUCCESS"] is null when the element is missing, and reading InnerText
                    // then throws into the same outer catch.
                    string successNode = root["SUCCESS"].InnerText;
                    // Only the exact lowercase text "true" counts as success. "True" or "1" go to
                    // the error branch.
                    if (successNode == "true")
                    {
                        chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                chatScreen.ProgressBarUpload.Visibility = Visibility.Collapsed;
                                chatScreen.gridMoreMenu.Visibility = Visibility.Visible;
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                            }
                        }));
                        // The analytics event is recorded on the background thread, after the UI
                        // restore has been queued.
                        GoogleAnalyticsLogger.LogEvent("Message", "Team Image Updated");
                    }
                    else
                    {
                        // A non-empty errorMsg element is shown to the user as it is. Without one,
                        // the generic "Unable to upload image" text is shown. Both paths first
                        // hide the progress bar and show the more menu.
                        XmlNode nodeError = root["errorMsg"];
                        if (nodeError != null && nodeError.InnerText.Length > 0)
                        {
                            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    chatScreen.ProgressBarUpload.Visibility = Visibility.Collapsed;
                                    chatScreen.gridMoreMenu.Visibility = Visibility.Visible;
                                    ConnectorHelper.ShowMessage(nodeError.InnerText, "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex2_" + ex.Message, LoggingLevel.Error, null, false);
                                }
                            }));
                        }
                        else
                        {
                            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    chatScreen.ProgressBarUpload.Visibility = Visibility.Collapsed;
                                    chatScreen.gridMoreMenu.Visibility = Visibility.Visible;
                                    ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex3_" + ex.Message, LoggingLevel.Error, null, false);
                                }
                            }));
                        }
                    }
                }
                else
                {
                    chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            chatScreen.ProgressBarUpload.Visibility = Visibility.Collapsed;
                            chatScreen.gridMoreMenu.Visibility = Visibility.Visible;
                            ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex4_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
            }
            catch (Exception e)
            {
                // Any exception, including parse failures, is logged with its stack trace. The
                // user then sees the generic upload message and the menu is restored.
                Helper.WriteToLogFile("MenuActions.cs - UploadFile - " + e.Message + " :: " + e.StackTrace, LoggingLevel.Error);
                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        chatScreen.ProgressBarUpload.Visibility = Visibility.Collapsed;
                        chatScreen.gridMoreMenu.Visibility = Visibility.Visible;
                        ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("MenuAction.cs  UploadGroupProfileImage Ex5_" + ex.Message, LoggingLevel.Error, null, false);
                    }
                }));
            }
        }

        /// <summary>
        /// Toggles the group's add-member setting between "Y" and "N", starting from the value
        /// cached on the screen as AddMemeberToGroup. GetMemberInviteSetting is called first, then
        /// a new connector sends the opposite value. All network calls and UI updates run inside
        /// one callback queued on the screen's dispatcher.
        /// </summary>
        internal void SettingInvite(Object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            chatScreen.setTeamMemberBackground(false);

                            FenroDorJsonConnector chttpConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                            chttpConnector.GetMemberInviteSetting(chatScreen.conversation.id);
                            chttpConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                            String strResult = string.Empty;
                            bool isRequestSucessfull = false;
                            // Only "N" in any case counts as off, and sends "Y". Any other value,
                            // including empty, sends "N". Example: a cached "n" sends "Y", and an
                            // ms_response reply changes the cache to "Y".
                            if (chatScreen.AddMemeberToGroup.ToUpper() == "N")
                            {
                                strResult = chttpConnector.PutIAddMemberSetting(chatScreen.conversation.id, "Y");

                                if (strResult != string.Empty)
                                {
                                    if (strResult != string.Empty)
                                    {
                                        if (chttpConnector.GetDataSetFromJSON(strResult).Tables["error"] != null)
                                        {
                                            System.Data.DataSet tempDataSet = chttpConnector.GetDataSetFromJSON(strResult);
                                            bool hasUserDetailsIssue = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                            if (hasUserDetailsIssue)
                                            {
                                                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    MenuActions.UpdateNotificationUIDelegate doLogoutHandle = new MenuActions.UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                                    doLogoutHandle.BeginInvoke(null, null);
                                                    chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                                }));
                                                // Returning from the callback on a suspension skips
                                                // the result banner and leaves logout to run.
                                                return;
                                            }
                                        }
                                    }
                                    // The cached setting changes only when the reply has an
                                    // ms_response table. Otherwise it keeps its old value and the
                                    // failure banner is shown.
                                    DataSet resultSet = chttpConnector.GetDataSetFromJSON(strResult);
                                    if (resultSet.Tables["ms_response"] != null)
                                    {
                                        chatScreen.AddMemeberToGroup = "Y";
                                        isRequestSucessfull = true;
                                    }
                                }
                            }
                            else
                            {
                                strResult = chttpConnector.PutIAddMemberSetting(chatScreen.conversation.id, "N");
                                if (strResult != string.Empty)
                                {
                                    if (strResult != string.Empty)
                                    {
                                        if (chttpConnector.GetDataSetFromJSON(strResult).Tables["error"] != null)
                                        {
                                            System.Data.DataSet tempDataSet = chttpConnector.GetDataSetFromJSON(strResult);
                                            bool hasUserDetailsIssue = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                            if (hasUserDetailsIssue)
                                            {
                                                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    MenuActions.UpdateNotificationUIDelegate doLogoutHandle = new MenuActions.UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                                    doLogoutHandle.BeginInvoke(null, null);
                                                    chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                                }));
                                                return;
                                            }

                                        }
                                    }
                                    DataSet resultSet = chttpConnector.GetDataSetFromJSON(strResult);
                                    if (resultSet.Tables["ms_response"] != null)
                                    {
                                        chatScreen.AddMemeberToGroup = "N";
                                        isRequestSucessfull = true;
                                    }
                                }
                            }
                            // isRequestSucessfull stays false for empty replies and for replies
                            // without ms_response. Either way the banner reports whether the
                            // setting was saved, and the hide timer starts.
                            if (isRequestSucessfull)
                            {
                                chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                                chatScreen.txtChatMessage.Text = "Settings saved successfully.";
                                chatScreen.ChatMessageGridHideTimer.Start();
                            }
                            else
                            {
                                chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                                chatScreen.txtChatMessage.Text = "Fail to save settings.";
                                chatScreen.ChatMessageGridHideTimer.Start();
                            }
                            chatScreen.setTeamMemberBackground(false);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("MenuAction.cs  SettingInvite Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs SettingInvite" + ex.Message, LoggingLevel.Error);
            }
        }

        // Rename the Conversation.
        public void RenameConv(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    //Checking that conversation name is different or not from the existing name.
                    String strNewConvName = chatScreen.txtbxRename.Text.Trim();
                    string oldConversationName = chatScreen.txtChatUserName.Text;
                    // The rename is sent only when the trimmed new name is non-empty and differs
                    // from the shown name ignoring case. Otherwise edit mode simply closes.
                    // Example: shown "Sales", typed " sales " trims to "sales", matches when both
                    // are upper-cased, and is not sent.
                    bool res = true;
                    if (strNewConvName == string.Empty)
                    {
                        res = false;
                    }
                    if (strNewConvName.ToUpper() == oldConversationName.ToUpper())
                    {
                        res = false;
                    }
                    if (res)
                    {
                        // The request and all of its UI work run in a callback queued on the
                        // screen's dispatcher at Background priority, so they run on the UI
                        // thread.
                        chatScreen.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            try
                            {
                                FenroDorJsonConnector chttpConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                                // The trimmed name is passed through
                                // Helper.SetSpecialCharactersFromString before sending. The copy
                                // shown in the UI is passed through GetSpecialCharactersFromString
                                // below.
                                string result = chttpConnector.renameConversation(chatScreen.conversation.id, Helper.SetSpecialCharactersFromString(strNewConvName.Trim()));
                                if (result != string.Empty)
                                {
                                    if (chttpConnector.GetDataSetFromJSON(result).Tables["error"] != null)
                                    {
                                        System.Data.DataSet tempDataSet = chttpConnector.GetDataSetFromJSON(result);
                                        bool hasUserDetailsIssue = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                        if (hasUserDetailsIssue)
                                        {
                                            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                MenuActions.UpdateNotificationUIDelegate doLogoutHandle = new MenuActions.UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                                doLogoutHandle.BeginInvoke(null, null);
                                                chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                            }));
                                            return;
                                        }

                                    }
                                }
                                strNewConvName = Helper.GetSpecialCharactersFromString(strNewConvName);
                                if (result != string.Empty)
                                {
                                    DataSet output = chttpConnector.GetDataSetFromJSON(result);
                                    // A "success" table means the rename went through. Its first
                                    // message is shown as a banner, the colleague list entry is
                                    // renamed on a new STA thread, the header label and tooltip
                                    // take the new name, and edit mode closes. Error replies leave
                                    // the edit grid open so the user can try again.
                                    if (output.Tables["success"] != null)
                                    {
                                        string strSuccess = output.Tables["success"].Rows[0]["message"].ToString();
                                        chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                                        chatScreen.txtChatMessage.Text = strSuccess;
                                        chatScreen.ChatMessageGridHideTimer.Start();
                                        // setGroupName runs on its own STA thread, so the
                                        // colleague list update does not hold up this dispatcher
                                        // callback.
                                        ThreadStart updateGroupNameThread = new ThreadStart(() =>
                                        {
                                            chatScreen.MainFrameControl.chatColleaguesListControl.setGroupName(chatScreen.conversation.id, strNewConvName);
                                        });
                                        Thread thread = new Thread(updateGroupNameThread);
                                        thread.SetApartmentState(ApartmentState.STA);
                                        thread.Start();
                                        //Set the name to converation label
                                        chatScreen.txtChatUserName.Text = strNewConvName;
                                        chatScreen.txtChatUserName.ToolTip = strNewConvName;
                                        chatScreen.gridUserEditInfo.Visibility = Visibility.Collapsed;
                                        chatScreen.gridUserInfo.Visibility = Visibility.Visible;
                                        chatScreen.gridMemberMenu.IsEnabled = true;
                                        chatScreen.mnuViewMembers.IsEnabled = true;
                                        chatScreen.gridMoreMenu.Visibility = Visibility.Visible;
                                        chatScreen.closeGrid.Visibility = Visibility.Visible;
                                    }
                                    else if (output.Tables["error"] != null)
                                    {
                                        string strError = string.Empty;
                                        if (output.Tables["error"].Columns.Contains("field"))
                                        {
                                            string strErrorField = output.Tables["error"].Rows[0]["field"].ToString();
                                        }
                                        // Shows the first error row's message, trimmed. An empty
                                        // message falls back to the generic unexpected-error text.
                                        string strErrorMessage = output.Tables["error"].Rows[0]["message"].ToString();
                                        if (strErrorMessage != string.Empty)
                                        {
                                            ConnectorHelper.ShowMessage(strErrorMessage.Trim(), "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                                        }
                                        else
                                        {
                                            ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                                        }
                                    }
                                    else
                                    {
                                        ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "Office Chat", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("MenuAction.cs  RenameConv Ex_" + ex.Message, LoggingLevel.Error, null, false);
                            }
                        }), DispatcherPriority.Background);
                    }
                    else
                    {
                        // For an empty or unchanged name, edit mode closes and the same controls
                        // as after a successful rename are restored, without any request.
                        chatScreen.gridUserEditInfo.Visibility = Visibility.Collapsed;
                        chatScreen.gridUserInfo.Visibility = Visibility.Visible;
                        chatScreen.gridMemberMenu.IsEnabled = true;
                        chatScreen.mnuViewMembers.IsEnabled = true;
                        chatScreen.gridMoreMenu.Visibility = Visibility.Visible;
                        chatScreen.closeGrid.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs SettingInvite" + ex.Message, LoggingLevel.Error);
            }
        }

        //set member size and calculate thumbnail image into grid

        public void SetMemberMenuItem(bool startDownloadThread)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Rebuilds the team member list from conversation.members in a callback queued
                    // on the dispatcher at Background priority. It then sets the add-members and
                    // view-members items from the group settings and the user's role. With
                    // startDownloadThread true, member photos are then fetched on a new thread.
                    chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // If the conversation was cleared before the callback runs, the
                            // callback ends without touching the list.
                            if (chatScreen.conversation == null)
                                return;
                            string imagePath = "pack://application:,,,/Resources/UserControl/invite.png";
                            // The list is cleared first, so each call shows exactly the current
                            // members and repeated calls add no duplicates.
                            chatScreen.btnTeamList.lbMemberList.Items.Clear();


                            UC_TeamMemberControl ucTeamMemberControl = null;
                            int i = 0;
                            foreach (UserData user in chatScreen.conversation.members)
                            {
                                try
                                {
                                    // Each row keeps its UserData as DataContext.
                                    // RefreshImageThumbnail finds a user's row later by comparing
                                    // DataContext with the list entry.
                                    ucTeamMemberControl = new UC_TeamMemberControl();
                                    ucTeamMemberControl.MainFrameControl = chatScreen.MainFrameControl;
                                    ucTeamMemberControl.chatScreenObj = chatScreen;
                                    ucTeamMemberControl.DataContext = user;
                                    // The name is unescaped from URI encoding with
                                    // Uri.UnescapeDataString, then passed through
                                    // GetSpecialCharactersFromString for display.
                                    ucTeamMemberControl.txtTeamMember.Text = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(user.name));


                                    imagePath = Helper.GetImagePath_FromTemp(user.id);
                                    // A user with has_default_photo "TRUE" in any case, or with no
                                    // image path from Helper.GetImagePath_FromTemp, gets the
                                    // coloured initials placeholder instead of a picture.
                                    if (user.has_default_photo.ToUpper() == "TRUE" || imagePath == string.Empty)
                                    {
                                        ucTeamMemberControl.gridProfileImage.Visibility = Visibility.Collapsed;
                                        ucTeamMemberControl.gridProfilePlaceHolder.Visibility = Visibility.Visible;

                                        // The placeholder brush key is
                                        // "profilePlaceHolderGridColor" followed by the number
                                        // getSumOfDigits returns for the id; for example, 6
                                        // selects key "profilePlaceHolderGridColor6". Each
                                        // possible number needs a matching resource. Otherwise
                                        // FindResource throws, and this member's own catch logs it
                                        // and the row is not added.
                                        Int64 int64ProfileUserID = (Int64)(Helper.getSumOfDigits(user.id));
                                        ucTeamMemberControl.gridProfilePlaceHolder.Background = (SolidColorBrush)chatScreen.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(int64ProfileUserID));
                                        ucTeamMemberControl.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(user.name, "chat");
                                    }
                                    else
                                    {
                                        ucTeamMemberControl.gridProfileImage.Visibility = Visibility.Visible;
                                        ucTeamMemberControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                                        // Rows with a real photo still get the color0 brush and
                                        // empty placeholder text, so every row has both properties
                                        // set.
                                        ucTeamMemberControl.gridProfilePlaceHolder.Background = (SolidColorBrush)chatScreen.FindResource("profilePlaceHolderGridColor0");
                                        ucTeamMemberControl.profilePlaceHolderName.Text = string.Empty;
                                    }


                                    // A missing path falls back to the default user picture before
                                    // the image is created.
                                    if (imagePath == null || imagePath == string.Empty)
                                    {
                                        imagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                    }
                                    try
                                    {
                                        // The image is stored on the screen's ChatImageSource as
                                        // well as set on the row. If creating it throws, the
                                        // default user picture is used instead.
                                        chatScreen.ChatImageSource = new BitmapImage(new Uri(imagePath));
                                        ucTeamMemberControl.imgTeamMember.Source = chatScreen.ChatImageSource;
                                    }
                                    catch (Exception ex)
                                    {
                                        chatScreen.ChatImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                                        ucTeamMemberControl.imgTeamMember.Source = chatScreen.ChatImageSource;
                                    }
                                    // With a presence id, the screen sets the presence image from
                                    // the id and its text. Without one, the presence image is just
                                    // made visible.
                                    if (user.presence_option_id != null)
                                    {
                                        chatScreen.setPresenceImagetoControl(ucTeamMemberControl.imgPresence, user.presence_option_id, user.presence_string);
                                    }
                                    else
                                    {
                                        ucTeamMemberControl.imgPresence.Visibility = Visibility.Visible;
                                    }
                                    chatScreen.btnTeamList.lbMemberList.Items.Add(ucTeamMemberControl);
                                    i++;
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("SetMemberMenuItem ex2::" + ex.Message, LoggingLevel.Error, null, true);
                                }
                            }

                            // Add members is offered when the group allows it ("Y" in any case),
                            // when the user created the group, or when the screen reports the user
                            // as team admin. Otherwise both the menu item and the add-member grid
                            // are hidden.
                            if (chatScreen.AddMemeberToGroup.ToUpper() == "Y" || chatScreen.conversation.creator_id == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID || chatScreen.IsTeamAdmin)
                            {
                                chatScreen.mnuAddMembers.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                chatScreen.gridAddMemberToTeam.Visibility = Visibility.Collapsed;
                                chatScreen.mnuAddMembers.Visibility = Visibility.Collapsed;
                            }
                            // View members depends on CanViewMember. "B" shows it to everyone, "G"
                            // only to the creator or a team admin, and any other value hides it.
                            // With no members, the item is left as it was.
                            if (chatScreen.conversation.members.Count > 0)
                            {
                                if (chatScreen.CanViewMember.ToUpper().Equals("B"))
                                {
                                    chatScreen.mnuViewMembers.Visibility = Visibility.Visible;
                                }
                                else if (chatScreen.CanViewMember.ToUpper().Equals("G"))
                                {
                                    if (chatScreen.conversation.creator_id.ToString().Equals(chatScreen.MainFrameControl.CurrentSite.UserPrimaryID) ||
                                        chatScreen.IsTeamAdmin.ToString().ToUpper().Equals("TRUE"))
                                    {
                                        chatScreen.mnuViewMembers.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        chatScreen.mnuViewMembers.Visibility = Visibility.Collapsed;
                                    }
                                }
                                else
                                {
                                    chatScreen.mnuViewMembers.Visibility = Visibility.Collapsed;
                                }
                            }
                            if (startDownloadThread)
                            {
                                ThreadStart updateMemberList = new ThreadStart(() =>
                                {
                                    if (chatScreen.conversation != null && chatScreen.conversation.members != null)
                                    {
                                        try
                                        {
                                            // The download loop works on the list returned by
                                            // Clone<UserData>() rather than on
                                            // conversation.members itself.
                                            IList<UserData> conversationMembers = chatScreen.conversation.members.Clone<UserData>();
                                            RefreshImageThumbnail(conversationMembers);
                                        }
                                        catch (Exception ex)
                                        {
                                            Helper.WriteToLogFile("SetMemberMenuItem RefreshImageThumbnail ex1::" + ex.Message, LoggingLevel.Error, null, true);
                                        }
                                    }
                                });
                                // This thread keeps the default apartment state and is not set to
                                // STA. It changes the UI only through Dispatcher.Invoke inside
                                // RefreshImageThumbnail.
                                Thread updateMemberListThread = new Thread(updateMemberList);
                                updateMemberListThread.Start();
                            }

                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("SetMemberMenuItem Chat Screen ex::" + ex.Message, LoggingLevel.Error, null, true);
                        }
                    }), DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs SettingInvite" + ex.Message, LoggingLevel.Error);
            }
        }

        //download member photos and update the team member list

        private void RefreshImageThumbnail(IList<UserData> list)
        {
            // Runs on a worker thread. For each user with a non-empty id and photo, it downloads
            // the image through ImageThumbnail.DownlodChatImage and uses the default picture path
            // if that throws. It then finds that user's row on the UI thread and sets the row's
            // picture. Users with a missing id or photo are skipped.
            string _id;
            string photo;
            try
            {
                _id = string.Empty;
                string Preview_URL = string.Empty;
                foreach (UserData user in list)
                {
                    try
                    {
                        photo = user.photo;
                        _id = user.id;
                        if (_id != null && _id != string.Empty && photo != null && photo != string.Empty)
                        {
                            try
                            {
                                Preview_URL = ImageThumbnail.DownlodChatImage(_id, photo);
                            }
                            catch (Exception exDownload)
                            {
                                Preview_URL = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            }
                            if (Preview_URL != null && Preview_URL != string.Empty)
                            {
                                // Invoke blocks this thread until the row is updated, so downloads
                                // and list updates alternate one user at a time in list order.
                                chatScreen.Dispatcher.Invoke(new Action(() =>
                                {
                                    try
                                    {
                                        if (chatScreen.btnTeamList != null && chatScreen.btnTeamList.lbMemberList != null)
                                        {
                                            foreach (Object item in chatScreen.btnTeamList.lbMemberList.Items)
                                            {
                                                if (item != null)
                                                {
                                                    try
                                                    {
                                                        UC_TeamMemberControl ucTeamMemberControl = item as UC_TeamMemberControl;
                                                        // A row matches when its DataContext is the same
                                                        // object reference as the user entry being
                                                        // processed.
                                                        if (ucTeamMemberControl != null && ucTeamMemberControl.DataContext == user)
                                                        {

                                                            if (Preview_URL != null || Preview_URL != string.Empty)
                                                            {
                                                                try
                                                                {
                                                                    // If the URI cannot be parsed or the image cannot be
                                                                    // created, the default picture is used and the error
                                                                    // logged.
                                                                    ucTeamMemberControl.imgTeamMember.Source = new BitmapImage(new Uri(Preview_URL));
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    ucTeamMemberControl.imgTeamMember.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                                                                    Helper.WriteToLogFile("MenuActions.cs RefreshImageThumbnail Chat Screen Ex1::" + ex.Message, LoggingLevel.Error, null, true);
                                                                }
                                                                // Stops scanning the rows after the first match, so
                                                                // each download updates at most one row.
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Helper.WriteToLogFile("MenuActions.cs RefreshImageThumbnail Dispatcher Screen ex1::" + ex.Message, LoggingLevel.Error, null, true);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MenuActions.cs RefreshImageThumbnail Dispatcher Screen ex2::" + ex.Message, LoggingLevel.Error, null, true);
                                    }
                                }));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the user id and preview URL with the error, so a failure can be
                        // traced to a member.
                        Helper.WriteToLogFile("MenuActions.cs RefreshImageThumbnail Chat Screen ex::" + _id + "::" + Preview_URL + "::" + ex.Message, LoggingLevel.Error, null, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs RefreshImageThumbnail Chat Screen outer ex::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        //for mouse hover of grid menus-------------------------------------------------------------------
        public void _mnuCreateGroupConversation_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    // The hover handlers from here to the end follow one pattern. Each builds a
                    // new Image from an absolute application resource URI, sizes it with the
                    // "Image24StyleHighQuality" style or a fixed 24 by 24, and assigns it as the
                    // Icon of one menu item. Enter uses the _onhover image and Leave the normal
                    // one.
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_addcolleague_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuCreateGroupConversation.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCreateGroupConversation_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Leave restores the normal icon. Each Enter and Leave pair must target the same control,
        /// or that item's icon stays in its hover state.
        /// </summary>
        internal void _mnuCreateGroupConversation_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_addcolleague.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuCreateGroupConversation.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCreateGroupConversation_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the underscore-prefixed copy item. That item is a separate control from
        /// mnuCopyChat and has its own handler pair.
        /// </summary>
        internal void _mnuCopyChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_copy_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuCopyChat.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCopyChat_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the normal copy icon on the underscore-prefixed item, using the shared 24-pixel
        /// style.
        /// </summary>
        internal void _mnuCopyChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_copy.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuCopyChat.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCopyChat_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// The plain copy item sizes its icon with explicit 24 by 24 width and height instead of
        /// the shared style, so the style's other setters do not apply to it.
        /// </summary>
        internal void mnuCopyChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {

                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_copy_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Width = 24;
                    icon.Height = 24;
                    chatScreen.mnuCopyChat.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCopyChat_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the plain copy item's normal icon with the same fixed 24 by 24 size as its
        /// hover counterpart.
        /// </summary>
        internal void mnuCopyChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_copy.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Width = 24;
                    icon.Height = 24;
                    chatScreen.mnuCopyChat.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCopyChat_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the delete-group item, sized at a fixed 24 by 24. The icon file is the
        /// same one used for leave-team.
        /// </summary>
        internal void mnuDeleteConv_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {

                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_menuDeleteLeaveTeam_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Width = 24;
                    icon.Height = 24;
                    chatScreen.mnuDeleteConv.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCopyChat_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the delete-group item's normal icon at 24 by 24.
        /// </summary>
        internal void mnuDeleteConv_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_menuDeleteLeaveTeam.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Width = 24;
                    icon.Height = 24;
                    chatScreen.mnuDeleteConv.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuDeleteConv_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the underscore-prefixed refresh item, which uses the shared style.
        /// </summary>
        internal void _mnuRefreshChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_menurefresh_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuRefreshChat.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuRefreshChat_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the underscore-prefixed refresh item's normal icon.
        /// </summary>
        internal void _mnuRefreshChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_menurefresh.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuRefreshChat.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuRefreshChat_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the plain refresh item. Like the plain copy item, it uses a fixed 24 by
        /// 24 size instead of the style.
        /// </summary>
        internal void mnuRefreshChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_menurefresh_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Width = 24;
                    icon.Height = 24;
                    chatScreen.mnuRefreshChat.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuRefreshChat_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the plain refresh item's normal icon.
        /// </summary>
        internal void mnuRefreshChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_menurefresh.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Width = 24;
                    icon.Height = 24;
                    chatScreen.mnuRefreshChat.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuRefreshChat_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the follow item. CheckMenu and FollowClick decide whether this item is
        /// visible at all.
        /// </summary>
        internal void mnuFollow_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnuFollow_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuFollow.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuFollow_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the follow item's normal icon.
        /// </summary>
        internal void mnuFollow_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnuFollow.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuFollow.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuFollow_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the leave item, at a fixed 24 by 24. SetAfterUnMuteMenuItem resets this
        /// item's style and opacity but not its icon.
        /// </summary>
        internal void mnuLeaveChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnuLeaveConvo_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Width = 24;
                    icon.Height = 24;
                    chatScreen.mnuLeaveChat.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuLeaveChat_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the leave item's normal icon.
        /// </summary>
        internal void mnuLeaveChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnuLeaveConvo.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Width = 24;
                    icon.Height = 24;
                    chatScreen.mnuLeaveChat.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuLeaveChat_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the underscore-prefixed info item that opens the profile through
        /// Mnuinfo_Click.
        /// </summary>
        internal void _mnuinfo_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnuViewProfile_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuinfo.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the info item's normal icon.
        /// </summary>
        internal void _mnuinfo_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnuViewProfile.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuinfo.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Chooses the hover icon from the header text. Only "Unmute Group", ignoring case, gets
        /// the unmute hover icon; any other header, such as "MUTE GROUP", gets the mute one. The
        /// screen's setMuteMenuIcon applies it.
        /// </summary>
        internal void mnuMuteConvo_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    if (string.Equals((string)chatScreen.mnuMuteConvo.Header, "Unmute Group", StringComparison.OrdinalIgnoreCase))
                    {
                        chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/unmute_onhover.png");
                    }
                    else
                    {
                        chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/mute_onhover.png");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuMuteConvo_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the mute or unmute icon by reading the header the same way, so the icon stays
        /// in line with the header set by setMoreMenuVisibility, ConversationMute or
        /// UnmuteConversation.
        /// </summary>
        internal void mnuMuteConvo_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    if (string.Equals((string)chatScreen.mnuMuteConvo.Header, "Unmute Group", StringComparison.OrdinalIgnoreCase))
                    {
                        chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/unmute.png");
                    }
                    else
                    {
                        chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/mute.png");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuMuteConvo_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Sets the mute item's icon from any absolute image URI, using the shared 24-pixel style.
        /// A relative or malformed path makes the Uri constructor throw, which is logged, and the
        /// old icon stays.
        /// </summary>
        internal void setMuteMenuIcon(string pimagePath)
        {
            try
            {
                if (chatScreen != null)
                {
                    String strIconPath = pimagePath;
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuMuteConvo.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs setMuteMenuIcon " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Opens the other user's file history in the default handler for web addresses, but only
        /// when Constants.loggedInState is 1. Any other state calls
        /// Helper.launchFenroDorClientApplication instead. The address combines the site URL, the
        /// conversation's userID and Constants.SESSION_ID as the request token.
        /// </summary>
        internal void _mnuViewFiles_Click()
        {
            try
            {
                if (chatScreen != null)
                {
                    if (Constants.loggedInState == 1)
                    {
                        string tempUrl = chatScreen.MainFrameControl.CurrentSite.URL;
                        // A site URL without a leading "http" gets the https scheme added in
                        // front. Values that already start with "http", including "https", are
                        // used as they are.
                        if (!tempUrl.StartsWith("http"))
                        {
                            tempUrl = "https://" + tempUrl;
                        }
                        System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo();
                        sInfo.FileName = string.Format("{0}/oc/users/{1}/chat_history?type=files&request_token={2}", tempUrl, chatScreen.conversation.userID, Constants.SESSION_ID);
                        try
                        {
                            // Process.Start with the address as FileName hands it to the shell to
                            // open. A failure is logged and nothing else happens.
                            System.Diagnostics.Process.Start(sInfo);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("_mnuViewFiles_Click ex_1::" + ex.Message, LoggingLevel.Error);
                        }
                    }
                    else
                    {
                        Helper.launchFenroDorClientApplication();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuViewFiles_Click " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the underscore-prefixed view-files item, which is clicked through
        /// _mnuViewFiles_Click.
        /// </summary>
        internal void _mnuViewFiles_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnufile_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuViewFiles.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuViewFiles_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the underscore-prefixed view-files item's normal icon.
        /// </summary>
        internal void _mnuViewFiles_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnufile.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuViewFiles.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuViewFiles_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the underscore-prefixed huddle item. The same images are used for the
        /// plain huddle item below.
        /// </summary>
        internal void _mnuHuddle_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/huddledefault_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuHuddle.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuHuddle_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the underscore-prefixed huddle item's normal icon.
        /// </summary>
        internal void _mnuHuddle_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/huddledefault.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuHuddle.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuHuddle_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the plain huddle item, using the shared style like its
        /// underscore-prefixed counterpart.
        /// </summary>
        internal void mnuHuddle_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/huddledefault_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));

                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuHuddle.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuHuddle_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the plain huddle item's normal icon.
        /// </summary>
        internal void mnuHuddle_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/huddledefault.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuHuddle.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuHuddle_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Switches the header into add-members mode: hides the normal header and shows the new
        /// header together with its close and tick grids.
        /// </summary>
        internal void mnuAddMembers_Click()
        {
            try
            {
                if (chatScreen != null)
                {
                    chatScreen.gridHeader.Visibility = Visibility.Collapsed;
                    chatScreen.gridNewHeader.Visibility = Visibility.Visible;
                    chatScreen.addColleaguecloseGrid.Visibility = Visibility.Visible;
                    chatScreen.addColleagueTickGrid.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuAddMembers_Click " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the add-members item. It shares its images with the create-group item.
        /// </summary>
        internal void mnuAddMembers_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_addcolleague_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuAddMembers.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuAddMembers_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the add-members item's normal icon.
        /// </summary>
        internal void mnuAddMembers_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_addcolleague.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuAddMembers.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuAddMembers_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Asks the colleagues list control to show the members of this conversation. Nothing
        /// happens if the main frame or that control is missing.
        /// </summary>
        internal void mnuViewMembers_Click()
        {
            try
            {
                if (chatScreen != null)
                {
                    if (chatScreen.MainFrameControl != null && chatScreen.MainFrameControl.chatColleaguesListControl != null)
                        chatScreen.MainFrameControl.chatColleaguesListControl.ShowViewMember(chatScreen.conversation.id);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewMembers_Click " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the view-members item, whose visibility SetMemberMenuItem decides from
        /// CanViewMember.
        /// </summary>
        internal void mnuViewMembers_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_memberMenu_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuViewMembers.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewMembers_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the view-members item's normal icon.
        /// </summary>
        internal void mnuViewMembers_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_memberMenu.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuViewMembers.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewMembers_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Group version of _mnuViewFiles_Click. The address uses the teams path with the
        /// conversation id instead of the users path with userID. The login-state check and https
        /// handling are the same.
        /// </summary>
        internal void mnuViewFiles_Click()
        {
            try
            {
                if (chatScreen != null)
                {
                    if (Constants.loggedInState == 1)
                    {
                        string tempUrl = chatScreen.MainFrameControl.CurrentSite.URL;
                        if (!tempUrl.StartsWith("http"))
                        {
                            tempUrl = "https://" + tempUrl;
                        }
                        System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo();
                        sInfo.FileName = string.Format("{0}/oc/teams/{1}/chat_history?type=files&request_token={2}", tempUrl, chatScreen.conversation.id, Constants.SESSION_ID);
                        try
                        {
                            System.Diagnostics.Process.Start(sInfo);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("mnuViewFiles_Click ex_1::" + ex.Message, LoggingLevel.Error);
                        }
                    }
                    else
                    {
                        Helper.launchFenroDorClientApplication();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewFiles_Click " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the group view-files item.
        /// </summary>
        internal void mnuViewFiles_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnufile_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuViewFiles.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewFiles_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the group view-files item's normal icon.
        /// </summary>
        internal void mnuViewFiles_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnufile.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuViewFiles.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewFiles_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the normal icon of _mnuDeleteMessage, the one-to-one delete-message item whose
        /// visibility CheckMenu sets.
        /// </summary>
        internal void _mnuDeleteMessage_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnuDeleteMessage.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuDeleteMessage.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuDeleteMessage_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the one-to-one delete-message item.
        /// </summary>
        internal void _mnuDeleteMessage_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnuDeleteMessage_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuDeleteMessage.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuDeleteMessage_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the normal icon of mnuDeleteMessage, the group delete-message item whose
        /// visibility CheckMenu sets from CheckDeleteMenuGroupSetting.
        /// </summary>
        internal void mnuDeleteMessage_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnuDeleteMessage.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuDeleteMessage.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuDeleteMessage_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for the group delete-message item.
        /// </summary>
        internal void mnuDeleteMessage_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/chat_mnuDeleteMessage_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuDeleteMessage.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuDeleteMessage_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the configure-integrations icon. Unlike the other icons, the images for this
        /// item are in a ChatScreen subfolder of the resources.
        /// </summary>
        internal void mnuConfigureIntegrations_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/ChatScreen/Configure-settings.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuConfigureIntegrations.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuConfigureIntegrations_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Hover icon for the configure-integrations item, from the same ChatScreen resource
        /// subfolder.
        /// </summary>
        internal void mnuConfigureIntegrations_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/ChatScreen/Configure-settings-hover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuConfigureIntegrations.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuConfigureIntegrations_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hover icon for mnuSetGroupSetting, the settings item that setMoreMenuVisibility shows
        /// only for ad hoc groups.
        /// </summary>
        internal void mnuSetting_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/settings_onhover.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuSetGroupSetting.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuSetting_MouseEnter " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restores the settings item's normal icon.
        /// </summary>
        internal void mnuSetting_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string strIconPath = "pack://application:,,,/Resources/UserControl/settings.png";
                    Image icon = new Image();
                    icon.Source = new BitmapImage(new Uri(strIconPath, UriKind.Absolute));
                    icon.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuSetGroupSetting.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuSetting_MouseLeave " + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        #region public properties

        /// <summary>
        /// Delegate signature that lets SetGroupPictureChat start UploadGroupProfileImage through
        /// BeginInvoke with a FileUploadInfo argument.
        /// </summary>
        private delegate void DoWorkDownLoadImage(FileUploadInfo info);
        /// <summary>
        /// delegate to handle unMute chat
        /// </summary>
        private delegate void DoWorkOneArgDelegate();
        /// <summary>
        /// delegate to update group im setting
        /// </summary>
        public delegate void GroupImSetting(string setting, bool Error);
        /// <summary>
        /// Parameterless delegate that wraps the footer control's doLogout. The suspension handling
        /// in each action creates one and starts it through BeginInvoke.
        /// </summary>
        public delegate void UpdateNotificationUIDelegate();
        /// <summary>
        /// delegate to update UI
        /// </summary>
        private delegate void UpdaterDelegate();
        #endregion
    }
}
