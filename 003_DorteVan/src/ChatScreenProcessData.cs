/*
 * Fills a chat screen's header with its name, tooltip, photo, presence and member-menu state,
 * taking the values either from a data row looked up for the chat or, when no row is found, from
 * the screen's conversation object. ChatScreenProcess picks the path: a non-empty row list goes to
 * SetchascreenData, and anything else goes to SetDefaultData. For an empty list on a conversation
 * that has an id, it also starts a background thread to build the chat list entry. Both setters
 * queue their work on a UI dispatcher with BeginInvoke, so they return before the screen changes.
 * Most failures are written to the log rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Works on the single ChatScreen passed to the constructor and reads and writes that screen's
    /// controls and its conversation directly.
    /// </summary>
    public class ChatScreenProcessData
    {
        /// <summary>
        /// Shared by all three methods; the dispatcher, conversation, tab header and menus are all
        /// reached through this reference.
        /// </summary>
        private ChatScreen chatScreen;

        /// <summary>
        /// The reference is stored as given; ChatScreenProcess is the only method here that checks
        /// it for null before using it.
        /// </summary>
        public ChatScreenProcessData(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// Decision table: a non-empty row list with a master list present shows the row data. A
        /// null master list, a null row list or a failed lookup shows the defaults. An empty row
        /// list shows the defaults and may also start the list creation thread.
        /// </summary>
        public void ChatScreenProcess()
        {
            try
            {
                if (chatScreen != null)
                {
                   
                    // Declared outside the try so that a failed lookup leaves it null, which later
                    // routes to SetDefaultData instead of aborting the method.
                    List<DataRow> datarows = null;
                    try
                    {
                        datarows = chatScreen.GetDataRowfromMasterorColleaguesList();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChatScreenProcess Ex_" + ex.Message);
                    }

                    // This check runs after the lookup; without a master list the rows are ignored
                    // and only defaults are shown.
                    if (chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                    {
                        {
                            if (datarows != null)
                            {
                                if (datarows.Count > 0)
                                {
                                    try
                                    {
                                        // Returns at once so the default path is not also queued;
                                        // if the call throws, the catch below falls back to the
                                        // defaults.
                                        SetchascreenData(datarows);
                                        return;
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("ChatScreenProcess-before SetDefaultData Ex_" + ex.Message);
                                        SetDefaultData();
                                        return;
                                    }
                                }
                                else
                                {
                                    // Defaults are queued first, so the screen shows the
                                    // conversation's own name and image while any list creation
                                    // below runs.
                                    SetDefaultData();
                                    // Conversations carrying the "#NEW#" marker in either id skip
                                    // list creation and only log.
                                    if (chatScreen.conversation.userID == "#NEW#"
                                        || chatScreen.conversation.id == "#NEW#")
                                    {
                                        Helper.WriteToLogFile("createChatList for user Constants.NEW_CHAT_ID");
                                        return;
                                    }
                                    // List creation needs at least one of the two ids to be
                                    // non-empty; when both are empty the else branch only logs.
                                    if (chatScreen.conversation.userID != string.Empty ||
                                        chatScreen.conversation.id != string.Empty)
                                    {
                                        // The thread is stored on the chat screen, and
                                        // createChatList receives the conversation type and the
                                        // screen itself.
                                        chatScreen.lthrThread =
                                            new Thread(() =>
                                                {
                                                    Helper.WriteToLogFile(
                                                        "ChatScreenProcess Not present in chatColleagueMasterList");
                                                    chatScreen.MainFrameControl.chatColleaguesListControl.createChatList(
                                                        chatScreen.conversation.type, chatScreen);
                                                });

                                        // SetApartmentState must be called before Start, because
                                        // it throws once the thread is running. STA is the
                                        // apartment WPF requires for UI objects created on that
                                        // thread.
                                        chatScreen.lthrThread.SetApartmentState(ApartmentState.STA);
                                        chatScreen.lthrThread.Start();
                                    }
                                    else
                                    {
                                        Helper.WriteToLogFile(
                                            "ChatScreenProcess Not present in userID = " +
                                            chatScreen.conversation.userID + "conversation = " +
                                            chatScreen.conversation.id);
                                    }
                                }
                            }
                            else
                            {
                                SetDefaultData();
                            }
                        }
                    }
                    else
                    {
                        SetDefaultData();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the inner handlers, for example a null
                // conversation or control in the checks above.
                Helper.WriteToLogFile("ChatScreenProcessData.cs ChatScreenProcess" + ex.Message);
            }
        }

        /// <summary>
        /// Queued on the chat screen's own dispatcher, so the caller returns before the UI changes.
        /// Everything shown comes from chatScreen.conversation, and nothing is done if it is null.
        /// </summary>
        public void SetDefaultData()
        {
            this.chatScreen.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (chatScreen.conversation != null)
                    {
                        string strUserid = string.Empty;

                        // Name label and tooltip both use the raw userName; the tab header tooltip
                        // below copies the label only when it is not empty.
                        chatScreen.txtChatUserName.Text = chatScreen.conversation.userName;
                        chatScreen.txtChatUserName.ToolTip = chatScreen.conversation.userName;

                        TabItem tiForTooltip = chatScreen.Parent as TabItem;
                        if (tiForTooltip != null)
                        {
                            TabScreenHeader tbForTooltip = tiForTooltip.Header as TabScreenHeader;
                            if (tbForTooltip != null)
                                if (chatScreen.txtChatUserName != null && chatScreen.txtChatUserName.Text != string.Empty)
                                {
                                    tbForTooltip.ToolTip = chatScreen.txtChatUserName.Text;
                                }
                        }

                        // The name stored here later gates whether the tab header photo is
                        // replaced.
                        chatScreen.txtuserorgroupname = chatScreen.conversation.userName;
                        strUserid = chatScreen.conversation.userID;

                        string filePath = Helper.GetFenroDorDataPath() + "\\Temp\\" + strUserid + ".png";

                        if (File.Exists(filePath))
                        {
                            try
                            {
                                // A file that exists but cannot be loaded as an image falls back
                                // to the default user picture here.
                                chatScreen.ChatImageSource = new BitmapImage(new Uri(filePath));
                            }
                            catch (Exception)
                            {
                                chatScreen.ChatImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                            }
                        }
                        else
                        {
                            filePath = Helper.GetFenroDorDataPath() + "\\Temp\\" + strUserid;
                            if (File.Exists(filePath))
                            {
                                // This load has no local fallback, so a failure goes to the outer
                                // catch and skips the header and presence steps below.
                                chatScreen.ChatImageSource = new BitmapImage(new Uri(filePath));
                            }
                            else
                            {
                                // Built-in images by type: "groupchat" gets the group picture,
                                // "huddle" the huddle picture, and any other type the single-user
                                // picture.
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
                                // The placeholder grid is set only when no photo file was found
                                // and the conversation does not carry the "#NEW#" user id.
                                if (chatScreen.conversation.userID != "#NEW#")
                                {
                                    TabItem currentTabitem = chatScreen.Parent as TabItem;
                                    if (currentTabitem != null)
                                    {
                                        TabScreenHeader currentTabScreenHeader =
                                            currentTabitem.Header as TabScreenHeader;
                                        chatScreen.setPlaceHolderGrid(currentTabScreenHeader, chatScreen.conversation);
                                    }
                                }

                            }
                        }
                       
                        // Copies whichever image was chosen above onto the tab header, but only if
                        // the stored name is not empty.
                        TabScreenHeader currentTabHeader = tiForTooltip.Header as TabScreenHeader;
                        if (currentTabHeader != null && chatScreen.txtuserorgroupname != string.Empty)
                        {
                            currentTabHeader.imgchatUserPhoto.Source = chatScreen.ChatImageSource;
                        }

                        // One-to-one chats have no live presence on this path, so they are shown
                        // as offline with a "0" block flag and "#" as the status text. Group and
                        // huddle chats hide the status icon and the last-active text.
                        if (chatScreen.conversation.type != "groupchat" && chatScreen.conversation.type != "huddle")
                        {
                            string isblocked= "0";
                            // The label text is unescaped with Uri.UnescapeDataString before
                            // GetSpecialCharactersFromString, and "Offline".ToLower() passes
                            // "offline".
                            chatScreen.setPresenceImage("Offline".ToLower(),
                                Helper.GetSpecialCharactersFromString(
                                    System.Uri.UnescapeDataString(chatScreen.txtChatUserName.Text)), false,isblocked,"#");
                        }
                        else
                        {
                            chatScreen.imgStatus.Visibility = Visibility.Hidden;
                            chatScreen.txtChatUserActiveAt.Visibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        Helper.WriteToLogFile("SetDefaultData Conversation null");
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ChatScreenProcessData.cs SetDefaultData" + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Only the first row is read, by fixed column positions: 1 and 9 for the image, 2 for the
        /// name, 3 for the status text, 5 for presence, 7 and 8 for group and subgroup type, and 39
        /// for the block flag. The work is queued on MainFrameControl's dispatcher, not on the chat
        /// screen's.
        /// </summary>
        public void SetchascreenData(List<DataRow> datarows)
        {
            try
            {
                // A null or empty list only logs at debug level and returns, so nothing on screen
                // changes.
                if (datarows == null || datarows.Count == 0)
                {
                    Helper.WriteToLogFile("ChatScreenProcess SetchascreenData Ex_", LoggingLevel.DEBUG);
                    return;
                }

                chatScreen.MainFrameControl.Dispatcher.BeginInvoke(new Action(
                () =>
                    {
                        try
                        {
                            // When column 1 starts with "/", column 9 is used if it is not empty,
                            // and column 1 otherwise. For example, column 1 "/a.png" with an empty
                            // column 9 loads "/a.png". A failure in that branch is only logged and
                            // the method continues with the name.
                            if (Convert.ToString(datarows[0].ItemArray[1]).StartsWith("/"))
                            {
                                try
                                {
                                    if (datarows[0].ItemArray[9].ToString() == string.Empty)
                                    {
                                        chatScreen.ChatImageSource = new BitmapImage(new Uri(Convert.ToString(datarows[0].ItemArray[1])));
                                    }
                                    else { 
                                        chatScreen.ChatImageSource = new BitmapImage(new Uri(Convert.ToString(datarows[0].ItemArray[9])));
                                    }                                    
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("ChatScreenProcessData.cs SetchascreenData" + ex.Message);
                                }
                            }
                            else
                            {
                                // Column 1 is used as the image URI directly. A failure here is
                                // caught by the outermost handler in the lambda, which skips every
                                // step below.
                                chatScreen.ChatImageSource = new BitmapImage(new Uri(Convert.ToString(datarows[0].ItemArray[1])));
                            }


                            // Column 2 is the display name. When it is empty, the tab header photo
                            // is left unchanged.
                            chatScreen.txtuserorgroupname = Convert.ToString(datarows[0].ItemArray[2]);

                            TabItem currentTabitem = chatScreen.Parent as TabItem;
                            TabScreenHeader currentTabHeader = currentTabitem != null ? currentTabitem.Header as TabScreenHeader : null;
                            if (currentTabHeader != null && chatScreen.txtuserorgroupname != string.Empty)
                            {
                                currentTabHeader.imgchatUserPhoto.Source = chatScreen.ChatImageSource;
                            }
                            try
                            {
                                if (datarows == null || datarows.Count == 0)
                                    return;
                                string userFullName = Convert.ToString(datarows[0].ItemArray[2]);
                                // Tracks whether the display name differs from the conversation's.
                                // The conversation is updated in place, so a later call with the
                                // same row sees no change.
                                bool isPhotochanged = false;
                                if (chatScreen.conversation.userName != userFullName)
                                {
                                    chatScreen.conversation.userName = userFullName;
                                    isPhotochanged = true;
                                }
                                chatScreen.txtChatUserName.Text = userFullName;
                                chatScreen.txtChatUserName.ToolTip = userFullName;
                                TabItem currentTabitemtt = chatScreen.Parent as TabItem;
                                if (currentTabitemtt != null)
                                {
                                    TabScreenHeader currentTabHeadertt =
                                        currentTabitemtt.Header as TabScreenHeader;
                                    if (currentTabHeadertt != null)
                                        if (chatScreen.txtChatUserName != null && chatScreen.txtChatUserName.Text != string.Empty)
                                        {
                                            currentTabHeadertt.ToolTip = chatScreen.txtChatUserName.Text;
                                        }

                                    // The placeholder grid is rebuilt only when the name actually
                                    // changed and the conversation is flagged as having a default
                                    // photo.
                                    if (isPhotochanged && chatScreen.conversation.has_default_photo) {
                                    chatScreen.setPlaceHolderGrid(currentTabHeadertt, chatScreen.conversation);
                                }
                                isPhotochanged = false;
                                }

                                chatScreen.groupType = datarows[0].ItemArray[7].ToString();
                                chatScreen.subgroupType = datarows[0].ItemArray[8].ToString();

                                string userStatusText = datarows[0].ItemArray[3].ToString();
                                string status1 = datarows[0].ItemArray[5].ToString();
                                // Column 39 is passed to setPresenceImage as the block flag,
                                // together with column 3 as the status text.
                                string blockuser = datarows[0].ItemArray[39].ToString();
                                if (chatScreen.conversation.type != "groupchat" &&
                                    chatScreen.conversation.type != "huddle")
                                {
                                    // The name for presence is column 2, falling back to the label
                                    // text when the column is empty.
                                    string statusName = datarows[0].ItemArray[2].ToString();
                                    if (statusName == string.Empty)
                                        statusName = chatScreen.txtChatUserName.Text;
                                    // The compare ignores case and only "online" counts as online,
                                    // which gives false as the third argument. For example,
                                    // "ONLINE" passes false and "away" passes true.
                                    if (status1.ToUpper() == "Online".ToUpper())
                                    {
                                        chatScreen.setPresenceImage(status1,
                                            Helper.GetSpecialCharactersFromString(
                                                System.Uri.UnescapeDataString(statusName)), false,blockuser,userStatusText);
                                    }
                                    else
                                    {
                                        chatScreen.setPresenceImage(status1,
                                            Helper.GetSpecialCharactersFromString(
                                                System.Uri.UnescapeDataString(statusName)), true,blockuser,userStatusText);
                                    }
                                    // One-to-one chats never show the add-member controls. A
                                    // current user of type "G" also has the chat menu disabled.
                                    chatScreen.gridAddMemberToTeam.Visibility = Visibility.Hidden;
                                    chatScreen.mnuAddMembers.Visibility = Visibility.Hidden;

                                    if (chatScreen.MainFrameControl.CurrentSite.userType == "G")
                                    {
                                        chatScreen.DisableMenu();
                                    }
                                }
                                else
                                {
                                    // From here on the chat is a group or huddle chat, so the
                                    // status icon and last-active text are hidden.
                                    chatScreen.imgStatus.Visibility = Visibility.Hidden;
                                    // Add Members is shown if AddMemeberToGroup is "Y" in any
                                    // case, if the current user created the conversation, or if
                                    // IsTeamAdmin holds. Only the hide branch touches
                                    // gridAddMemberToTeam.
                                    if (chatScreen.AddMemeberToGroup.ToUpper() == "Y" || chatScreen.conversation.creator_id == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID || chatScreen.IsTeamAdmin)
                                    {
                                        chatScreen.mnuAddMembers.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        chatScreen.gridAddMemberToTeam.Visibility = Visibility.Hidden;
                                        chatScreen.mnuAddMembers.Visibility = Visibility.Hidden;
                                    }
                                    
                                    chatScreen.txtChatUserActiveAt.Visibility = Visibility.Hidden;
                                    
                                    // With CanViewMember "B", View Members is shown to everyone.
                                    // With "G", it is shown only to the creator or a team admin.
                                    // Any other value hides it. For example, "g" with a
                                    // non-creator and IsTeamAdmin false hides the menu.
                                    if (chatScreen.CanViewMember.ToUpper().Equals("B"))
                                    {
                                        chatScreen.mnuViewMembers.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        if (chatScreen.CanViewMember.ToUpper().Equals("G"))
                                        {
                                            if (chatScreen.conversation.creator_id.ToString().Equals(chatScreen.MainFrameControl.CurrentSite.UserPrimaryID) || chatScreen.IsTeamAdmin.ToString().ToUpper().Equals("TRUE"))
                                            {
                                                chatScreen.mnuViewMembers.Visibility = Visibility.Visible;
                                            }
                                            else
                                            {
                                                chatScreen.mnuViewMembers.Visibility = Visibility.Hidden;
                                            }
                                        }
                                        else
                                        {
                                            chatScreen.mnuViewMembers.Visibility = Visibility.Hidden;
                                        }
                                    }

                                }
                                try
                                {
                                    // A debug trace of the presence and image that were applied.
                                    // It has its own catch so that a logging failure is recorded
                                    // separately.
                                    Helper.WriteToLogFile("ChatScreenProcess strPresence =" + status1 +
                                                          " userName =" + chatScreen.txtChatUserName +
                                                          "chatScreen.ChatImageSource = " +
                                                          chatScreen.ChatImageSource, LoggingLevel.DEBUG);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("ChatScreen SetchascreenData 11--ex1::" + ex.Message);
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("ChatScreen SetchascreenData--ex1::" + ex.Message);
                            }

                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("ChatScreen SetchascreenData--ex1::" + ex.Message);
                        }
                    }));
            }
            catch (Exception ex)
            {
                // Covers only the guard and the queuing call; exceptions raised inside the queued
                // lambda are handled by the handlers within it.
                Helper.WriteToLogFile("ChatScreen SetchascreenData" + ex.Message);
            }
        }

    }
}
